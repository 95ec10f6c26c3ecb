/*
 * Runs the lobby screen each frame. It redraws the player name list when the room's player count
 * changes, and it shows the launch button only to the master client, enabled when the room holds
 * exactly NetworkManager.PlayerCount players. Launching hands off to GameManager.StartGame. The
 * player name is kept in PlayerPrefs, and a random pirate-style name is made the first time.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class LobbyBehavior : Photon.MonoBehaviour
{
    /// <summary>
    /// Room size seen last frame; a difference triggers a rebuild of the list.
    /// </summary>
    private int oldPlayerRoomCount;
    public GameObject PlayerInfo;
    public GameObject PlayerList;
    public GameObject Lobby;
    public Button LaunchButton;
    public InputField NewNameInput;
    private readonly List<GameObject> SpawnedPlayers = new List<GameObject>();

    private void Start() 
    {
        GenerateRandomName();
        NewNameInput.text = PhotonNetwork.playerName;
    }

    private void Update() 
    {
        ListPlayers();
        LaunchButtonBehavior();
    }

    public void OnJoinedLobby() 
    {
    }

    private void ListPlayers() 
    {
        var jump = 30f;

        // Rebuilt only when the count changes, so a rename with an unchanged count is not redrawn.
        if (PhotonNetwork.room != null && oldPlayerRoomCount != PhotonNetwork.room.playerCount)
        {
            foreach (var spawnedPlayer in SpawnedPlayers) 
            {
                Destroy(spawnedPlayer);
            }
            SpawnedPlayers.Clear();

            for (var i = 0; i < PhotonNetwork.room.playerCount; i++)
            {
                // New list item object!
                var newPlayer = Instantiate(PlayerInfo);
                newPlayer.transform.SetParent(PlayerList.transform, false);
                // Rows step down 30 units from a top at 35% of screen height, using integer
                // division: with a height of 1080, 1080 / 100 = 10, so row 0 sits at y 350 and row
                // 2 at 290.
                newPlayer.GetComponent<RectTransform>().localPosition = new Vector2(-15f, Screen.height / 100 * 35 + (i * -jump));
                newPlayer.GetComponent<Text>().text = PhotonNetwork.playerList[i].name;
                SpawnedPlayers.Add(newPlayer);
            }
        }

        // Reset to 0 outside a room so the first room joined always triggers a rebuild.
        oldPlayerRoomCount = PhotonNetwork.room != null ? PhotonNetwork.room.playerCount : 0;
    }

    public void ChangePlayerName()
    {
        ChangeName(NewNameInput.text);
    }

    private void ChangeName(string newName)
    {
        PhotonNetwork.playerName = newName;
        PlayerPrefs.SetString("SolarSailors_Name", newName);
    }

    private void LaunchButtonBehavior()
    {
        if (PhotonNetwork.isMasterClient)
        {
            LaunchButton.gameObject.SetActive(true);
        }
        else
        {
            LaunchButton.gameObject.SetActive(false);
        }

        // The room's full player count is what GameManager requires for a match.
        if (PhotonNetwork.isMasterClient && PhotonNetwork.room.playerCount == NetworkManager.PlayerCount) 
        {
            LaunchButton.interactable = true;
        }
        else if (PhotonNetwork.isMasterClient && PhotonNetwork.room.playerCount != NetworkManager.PlayerCount) 
        {
            LaunchButton.interactable = false;
        }
    }

    public void LaunchGame() 
    {
        GameManager.ST.StartGame();
    }

    private void GenerateRandomName()
    {
        if (PlayerPrefs.HasKey("SolarSailors_Name"))
        {
            PhotonNetwork.playerName = PlayerPrefs.GetString("SolarSailors_Name");
        }
        else
        {
            var prefixes = new[] {"Raider", "Pirate", "Corsair", "Rover", "Buccaneer", "Landlubber", "Marauder", "Freebooter", "Privateer", "Filibuster"};
            var rand = Random.Range(0, prefixes.Length);
            // Picks 0 to 999 and pads to three digits, so 7 becomes "007".
            var suffix = Random.Range(0, 1000).ToString("000");
            // Going through ChangeName stores the name, so later sessions reuse it.
            ChangeName(prefixes[rand] + suffix);
        }
    }
}
