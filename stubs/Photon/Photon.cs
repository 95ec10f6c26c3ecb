// Stand-in for the Photon network service (PUN classic): one client in this process, the service's rooms
// kept here (PhotonServer), and the other players as peers that the host adds, which run no game code.
// RPCs run the [PunRPC] methods on this client when the target includes it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PunRPC : Attribute { }

public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }

public class PhotonPlayer
{
    public int ID { get; internal set; }
    public string name { get; set; }
    public PhotonPlayer(int id, string name) { ID = id; this.name = name; }
    public override bool Equals(object other) => other is PhotonPlayer player && player.ID == ID;
    public override int GetHashCode() => ID;
}

public class TypedLobby
{
    public static readonly TypedLobby Default = new TypedLobby();
}

public class RoomOptions
{
    public bool isOpen = true;
    public bool isVisible = true;
    public byte maxPlayers;
}

public class RoomInfo
{
    internal string version;
    internal int nextActor = 1;
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();

    public string name { get; internal set; }
    public int playerCount => players.Count;
    public int maxPlayers { get; internal set; }
    public bool open { get; set; }
    public bool visible { get; set; }
    /// <summary>The lowest actor number present.</summary>
    internal PhotonPlayer master => players.OrderBy(p => p.ID).FirstOrDefault();
}

public class Room : RoomInfo { }

/// <summary>
/// Real PUN passes a PhotonMessageInfo holding the sender, timestamp and view; this stub's class
/// has no members.
/// </summary>
public class PhotonMessageInfo { }

/// <summary>Values in write order; a reading stream gives them back in the same order.</summary>
public class PhotonStream
{
    private readonly Queue<object> data;
    public bool isWriting { get; }
    public bool isReading => !isWriting;

    public PhotonStream(bool write, object[] incomingData = null)
    {
        isWriting = write;
        data = new Queue<object>(incomingData ?? new object[0]);
    }

    public void SendNext(object obj) => data.Enqueue(obj);
    public object ReceiveNext() => data.Dequeue();
    public object[] ToArray() => data.ToArray();
}

public class PhotonView : UnityEngine.MonoBehaviour
{
    public int viewID;
    public int ownerId;
    public object[] instantiationData;

    public PhotonPlayer owner => PhotonNetwork.playerList.FirstOrDefault(p => p.ID == ownerId);
    /// <summary>Own, or a scene view on the master.</summary>
    public bool isMine => ownerId == 0 ? PhotonNetwork.isMasterClient : ownerId == PhotonNetwork.player.ID;

    public void TransferOwnership(PhotonPlayer newOwner) => ownerId = newOwner.ID;

    public static PhotonView Find(int viewID) =>
        Engine.Objects.SelectMany(o => o.GetComponents<PhotonView>()).FirstOrDefault(v => v.viewID == viewID);

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        // Real PUN also sends the call to the other clients. For the ViaServer targets it runs the
        // local call only when the server echoes it back, and for the Buffered targets it keeps
        // the call for players who join later. Here the call runs on this client at once or not at
        // all, and nothing is buffered.
        if (target != PhotonTargets.Others && target != PhotonTargets.OthersBuffered && (target != PhotonTargets.MasterClient || PhotonNetwork.isMasterClient))
            Execute(methodName, parameters);
    }

    public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
    {
        if (PhotonNetwork.player.Equals(targetPlayer)) Execute(methodName, parameters);
    }

    private void Execute(string methodName, object[] parameters)
    {
        var found = false;
        foreach (var behaviour in gameObject.GetComponents<UnityEngine.MonoBehaviour>())
            found |= Engine.Call(behaviour, typeof(PunRPC), methodName, parameters);
        if (!found) Debug.LogError($"PhotonView with ID {viewID} has no method \"{methodName}\" marked with the [PunRPC] attribute.");
    }
}

public static class GameObjectExtensions
{
    public static PhotonView GetPhotonView(this GameObject gameObject) => gameObject.GetComponent<PhotonView>();
}

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        public PhotonView photonView => GetComponent<PhotonView>();
    }
}

public static class PhotonNetwork
{
    private static bool insideLobby;
    private static int lastViewID = 1000;
    // The network-instantiated objects here, with the actor number of the player who made each.
    private static readonly Dictionary<GameObject, int> instantiated = new Dictionary<GameObject, int>();

    public static bool autoJoinLobby { get; set; }
    public static bool connected { get; private set; }
    public static bool connecting => false;
    public static string gameVersion { get; private set; }
    public static Room room { get; private set; }
    public static bool inRoom => room != null;
    public static PhotonPlayer player { get; private set; } = new PhotonPlayer(-1, "");
    public static string playerName { get => player.name; set => player.name = value; }
    public static bool isMasterClient => room != null && player.Equals(room.master);
    public static PhotonPlayer[] playerList => room == null ? new[] { player } : room.players.OrderBy(p => p.ID).ToArray();

    internal static void Reset()
    {
        connected = insideLobby = false;
        room = null;
        player = new PhotonPlayer(-1, "");
        instantiated.Clear();
    }

    /// <summary>Connects at once; OnConnectedToMaster, then OnJoinedLobby with autoJoinLobby, go to every
    /// MonoBehaviour.</summary>
    public static bool ConnectUsingSettings(string version)
    {
        gameVersion = version;
        connected = true;
        Engine.Broadcast("OnConnectedToMaster");
        JoinLobby();
        return true;
    }

    private static void JoinLobby()
    {
        if (!autoJoinLobby) return;
        insideLobby = true;
        Engine.Broadcast("OnJoinedLobby");
    }

    /// <summary>The visible rooms of this client's version.</summary>
    public static RoomInfo[] GetRoomList() =>
        insideLobby ? PhotonServer.Rooms.Where(r => r.visible && r.version == gameVersion).ToArray<RoomInfo>() : new RoomInfo[0];

    public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if (!connected || inRoom)
        {
            Debug.LogError("JoinOrCreateRoom failed: not connected, or already in a room.");
            return false;
        }
        var existing = PhotonServer.Find(roomName);
        // In Photon a maxPlayers of 0 means no limit, but this check treats a room made with 0 as
        // full for anyone joining.
        if (existing != null && (!existing.open || existing.playerCount >= existing.maxPlayers || existing.version != gameVersion))
        {
            Debug.LogError("JoinOrCreateRoom failed: room " + roomName + " is closed or full.");
            return false;
        }
        // Real PUN sends OnCreatedRoom before OnJoinedRoom when it makes the room, and it reports
        // a failed join through a callback. This stub broadcasts only OnJoinedRoom and signals
        // failure by returning false with a logged error.
        room = existing ?? PhotonServer.Create(roomName, roomOptions, gameVersion);
        player.ID = room.nextActor++;
        room.players.Add(player);
        insideLobby = false;
        Engine.Broadcast("OnJoinedRoom");
        return true;
    }

    /// <summary>Destroys the network-instantiated objects here and goes back to the lobby.</summary>
    public static bool LeaveRoom()
    {
        // Real PUN sends OnLeftRoom after leaving; this stub broadcasts nothing for the leave,
        // only OnJoinedLobby when autoJoinLobby is set.
        if (room == null) return false;
        foreach (var obj in instantiated.Keys) UnityEngine.Object.Destroy(obj);
        instantiated.Clear();
        PhotonServer.Remove(room, player);
        room = null;
        player.ID = -1;
        JoinLobby();
        return true;
    }

    /// <summary>Clones the prefab at that resource path; its PhotonViews get new view IDs, this player as
    /// owner and the data.</summary>
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group, object[] data = null)
    {
        var prefab = Resources.Load<GameObject>(prefabName);
        if (!inRoom || prefab == null)
        {
            Debug.LogError("PhotonNetwork.Instantiate failed for " + prefabName + ": not in a room, or no such prefab.");
            return null;
        }
        var obj = Engine.Clone(prefab, position, rotation, copy =>
        {
            foreach (var view in copy.GetComponentsInChildren<PhotonView>(true))
            {
                view.viewID = ++lastViewID;
                view.ownerId = player.ID;
                view.instantiationData = data;
            }
        });
        instantiated[obj] = player.ID;
        return obj;
    }

    public static void Destroy(PhotonView targetView) => Destroy(targetView.gameObject);

    /// <summary>For the owner or the master.</summary>
    public static void Destroy(GameObject targetGo)
    {
        var view = targetGo.GetPhotonView();
        if (view == null || !(view.isMine || isMasterClient))
        {
            Debug.LogError("PhotonNetwork.Destroy failed for " + targetGo.name + ": not yours.");
            return;
        }
        instantiated.Remove(targetGo);
        UnityEngine.Object.Destroy(targetGo);
    }

    public static void DestroyPlayerObjects(PhotonPlayer targetPlayer)
    {
        foreach (var pair in instantiated.Where(p => p.Value == targetPlayer.ID).ToList()) Destroy(pair.Key);
    }
}

/// <summary>The service's side: its rooms, and the peers that the host opens, joins and leaves rooms with.</summary>
public static class PhotonServer
{
    public static readonly List<Room> Rooms = new List<Room>();

    /// <summary>A new service with no rooms, and this client disconnected.</summary>
    public static void Reset()
    {
        Rooms.Clear();
        PhotonNetwork.Reset();
    }

    internal static Room Find(string name) => Rooms.FirstOrDefault(r => r.name == name);

    internal static Room Create(string name, RoomOptions options, string version)
    {
        var room = new Room { name = name, open = options.isOpen, visible = options.isVisible, maxPlayers = options.maxPlayers, version = version };
        Rooms.Add(room);
        return room;
    }

    internal static void Remove(Room room, PhotonPlayer player)
    {
        room.players.Remove(player);
        if (room.playerCount == 0) Rooms.Remove(room);
    }

    /// <summary>A peer opens a visible room for three of that version.</summary>
    public static bool PeerOpen(string roomName, string playerName, string version) =>
        Find(roomName) == null && PeerJoin(Create(roomName, new RoomOptions { maxPlayers = 3 }, version), playerName);

    public static bool PeerJoin(string roomName, string playerName)
    {
        var room = Find(roomName);
        return room != null && room.open && room.playerCount < room.maxPlayers && PeerJoin(room, playerName);
    }

    /// <summary>
    /// Photon tells the clients in a room about a player joining or leaving through
    /// OnPhotonPlayerConnected and OnPhotonPlayerDisconnected; peers added or removed here trigger
    /// neither callback.
    /// </summary>
    private static bool PeerJoin(Room room, string playerName)
    {
        room.players.Add(new PhotonPlayer(room.nextActor++, playerName));
        return true;
    }

    public static bool PeerLeave(string roomName, string playerName)
    {
        var room = Find(roomName);
        var peer = room?.players.FirstOrDefault(p => p.name == playerName && !p.Equals(PhotonNetwork.player));
        if (peer == null) return false;
        Remove(room, peer);
        return true;
    }
}
