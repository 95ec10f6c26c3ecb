/*
 * Keeps the client connected to Photon and wraps room handling for the menus. The first instance
 * becomes ST, enables running in the background and joins the lobby automatically; any later
 * instance destroys its own GameObject. Each frame it reconnects when neither connected nor
 * connecting. RoomInfos caches the room list, refreshed on reaching the master server or lobby and
 * by MainMenuManager.
 */
using FrigateFramework;
using UnityEngine;

public class NetworkManager : Photon.MonoBehaviour
{
    /// <summary>
    /// Used both as each room's maxPlayers and as the capacity shown in the browser rows.
    /// </summary>
    public const byte PlayerCount = 3;

    public static NetworkManager ST;

    public bool DebugInfo = true;

    /// <summary>
    /// Starts as an empty array so RoomInfos.Length reads 0 before the first update.
    /// </summary>
    private static RoomInfo[] roomInfos = new RoomInfo[0];
    public static RoomInfo[] RoomInfos { get { return roomInfos; } private set { roomInfos = value; } }

    private void Start()
    {
        if (ST == null)
        {
            Application.runInBackground = true;
            PhotonNetwork.autoJoinLobby = true; // to get additional room info
            ST = this;
        }
        else if (ST != this)
        {
            Destroy(gameObject);
        }
    }

    private void Update()
    {
        if (PhotonNetwork.connecting == false && PhotonNetwork.connected == false)
        {
            DebugLog("Joining the network...");
            // The game hash in hexadecimal is the game version, so only clients with the same hash
            // share rooms; for example, 255 becomes FF.
            PhotonNetwork.ConnectUsingSettings(GameData.Hash.ToString("X"));
        }
    }

    public virtual void OnConnectedToMaster()
    {
        UpdateRoomList();
    }

    public virtual void OnJoinedLobby()
    {
        UpdateRoomList();
    }

    public static void UpdateRoomList()
    {
        RoomInfos = PhotonNetwork.GetRoomList();
        DebugLog("Updated room list. " + RoomInfos.Length + " rooms.");
    }

    public static void JoinOrCreateRoom(RoomInfo roomInfo)
    {
        JoinOrCreateRoom(roomInfo.name);
    }

    public static void JoinOrCreateRoom(string room, bool isVisible = true)
    {
        DebugLog("Joining or creating room " + room + " as " + (isVisible ? "visible" : "invisible") + ".");
        var roomOptions = new RoomOptions
        {
            isOpen = true,
            isVisible = isVisible,
            maxPlayers = PlayerCount,
        };

        PhotonNetwork.JoinOrCreateRoom(room, roomOptions, TypedLobby.Default);
    }

    public virtual void OnJoinedRoom()
    {
        DebugLog("OnJoinedRoom() called by PUN.");
    }

    private static void DebugLog(string msg)
    {
        // Logging stays silent until an instance has registered as ST.
        if (ST == null || ST.DebugInfo == false)
        {
            return;
        }

        UnityEngine.Debug.Log("NetworkManager: " + msg);
    }
}
