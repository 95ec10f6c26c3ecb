using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Attached to each room-list entry; clicking it joins the room whose name is on the entry.
/// </summary>
public class ServerInfoSender : MonoBehaviour
{
    // here we will store the prev sctipt that controls the scenes switch
    private GameObject scriptmaster;

    // Use this for initialization
    private void Start()
    {
        // Assing the event to the button 
        GetComponent<Button>().onClick.AddListener(OnButtonClick);

        // Find the gameObject that has all the script and switch mentods
        scriptmaster = GameObject.Find("ScriptMaster");
    }

    private void OnButtonClick()
    {
        // get name of the "name"
        var roomName = gameObject.GetComponentInChildren<Text>().text;

        scriptmaster.GetComponent<MenuChanger>().ShowLobby();
        NetworkManager.JoinOrCreateRoom(roomName);
    }
}
