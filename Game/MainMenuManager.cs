/*
 * Drives the server browser. While not in a room, it rebuilds the room list every RefreshFrequency
 * seconds by destroying the old rows and cloning ServerListPlaceholder once for each RoomInfo
 * cached by NetworkManager. Each row's Text children show the room name and player count. The
 * create and join handlers pass typed names to NetworkManager.JoinOrCreateRoom.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class MainMenuManager : MonoBehaviour
{
    public GameObject MainMenuUI;
    public GameObject ServerBrowser;
    public GameObject CreateRoomWindow;
    public GameObject ServerListPlaceholder;
    public GameObject ListOfServers;
    public GameObject Lobby;

    public Text ServerListName;
    public Text CountOfPlayers;

    public Toggle IsVisible;
    public InputField RoomName;

    public InputField JoinRoomName;

    private float refreshTime;

    public float RefreshFrequency = 3.0f;

    private readonly List<GameObject> SpawnedServers = new List<GameObject>();

    private void Update()
    {
        // Update broadcast.
        if (!PhotonNetwork.inRoom && Time.time > refreshTime)
        {
            Refresh();
            refreshTime = Time.time + RefreshFrequency;
        }
    }

    public void Refresh()
    {
        const float offset = 35;
        // Pulls the latest list first so the rows built below reflect it.
        NetworkManager.UpdateRoomList();

        // Clear all servers
        foreach (var obj in SpawnedServers)
        {
            Destroy(obj);
        }

        // Clearing after the destroy loop keeps stale references out of the next refresh.
        SpawnedServers.Clear();

        // Rows stack downward from about 30% of screen height, 35 units apart. Screen.height/100
        // is integer division, so a 1080-pixel screen gives 10*30 = 300: row 0 sits at y=300 and
        // row 2 at y=230.
        for (var i = 0; i < NetworkManager.RoomInfos.Length; i++)
        {
            // create new one
            var ServerSpawn = Instantiate(ServerListPlaceholder);

            // move to the list of servers
            ServerSpawn.transform.SetParent(ListOfServers.transform, false);

            // Actually set the position
            ServerSpawn.GetComponent<RectTransform>().localPosition = new Vector2(0, (Screen.height/100*30)+i * -offset);


            foreach (var comp in ServerSpawn.GetComponentsInChildren<Text>())
            {

                // Only a child named Name gets the room name. Every other Text shows the count,
                // for example 2/3.
                if (comp.name == "Name")
                {
                    comp.text = NetworkManager.RoomInfos[i].name;
                }
                else
                {
                    // Every Text child not named "Name" gets the count out of NetworkManager.PlayerCount.
                    comp.text = NetworkManager.RoomInfos[i].playerCount + "/" + NetworkManager.PlayerCount;
                }
            }


            // Add to the list of spawned servers.
            SpawnedServers.Add(ServerSpawn);
        }
    }

    public void CreateRoom()
    {
        // A missing visibility toggle creates an invisible room.
        NetworkManager.JoinOrCreateRoom(RoomName.text, IsVisible != null && IsVisible.isOn);
    }

    public void JoinRoomButton()
    {
        // Uses the default visible flag, so a typed name that matches no room creates a new
        // visible one.
        NetworkManager.JoinOrCreateRoom(JoinRoomName.text);

    }

    public void Quit()
    {
        Application.Quit();
    }
}
