/*
 * Runs one networked match through Photon. The master client starts it only in a full room where
 * no match is running: it closes and hides the room, spawns the shared player ship, then sends two
 * server-routed RPCs. These make every client mark the match started, create its own Character and
 * build the map from one random seed. Winning or losing is settled on the master, which destroys
 * the ships and every player's objects and broadcasts OnGameEnded so each client clears its lists
 * and map. originallyVisible carries the room's visibility from StartGame to EndGame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameManager : Photon.MonoBehaviour
{
    /// <summary>
    /// Set by the first GameManager to run Start; later instances leave it unchanged.
    /// </summary>
    public static GameManager ST;

    public bool GameStarted
    {
        get; private set;
    }

    private bool originallyVisible;

    private readonly List<GameObject> EnemyShips = new List<GameObject>();

    private void Start()
    {
        if (ST == null)
        {
            ST = this;
        }
    }
    
    private void Update()
    {
        // A started match needs all three players; once the room drops below three, or this client
        // is no longer in it, the match is ended and a disconnect message is shown.
        if (!GameStarted || PhotonNetwork.inRoom && PhotonNetwork.room.playerCount >= NetworkManager.PlayerCount)
        {
            return;
        }

        EndGame();
        MenuChanger.ST.DisconnectedMessage();
    }

    public void StartGame()
    {
        if (!PhotonNetwork.isMasterClient)
        {
            return;
        }

        // The room must be at its maximum player count, e.g. 3 of 3; with any fewer the call does
        // nothing.
        if (PhotonNetwork.room == null || PhotonNetwork.room.playerCount < PhotonNetwork.room.maxPlayers)
        {
            return;
        }
        
        if (GameStarted)
        {
            return;
        }

        // Closed and hidden so nobody joins mid-match; the prior visibility is saved here and put
        // back by EndGame.
        PhotonNetwork.room.open = false;
        originallyVisible = PhotonNetwork.room.visible;
        PhotonNetwork.room.visible = false;

        SpawnPlayerShip();
        // Both RPCs go via the server, so every client, this one included, gets OnNewGameStarted
        // before SpawnMap and builds the map from the same seed.
        photonView.RPC("OnNewGameStarted", PhotonTargets.AllViaServer);

        MapGenerator.ST.photonView.RPC("SpawnMap", PhotonTargets.AllViaServer, Random.Range(int.MinValue, int.MaxValue));
    }

    [PunRPC]
    private void OnNewGameStarted()
    {
        if (MenuChanger.ST != null)
        {
            MenuChanger.ST.StartedGame();
        }
        
        Jukebox.ST.NextTrack();
        
        GameStarted = true;
        // Each client instantiates its own Character, so it belongs to that player and is removed
        // by DestroyPlayerObjects when the match ends.
        PhotonNetwork.Instantiate("Prefabs/Game/Ship/Character", Vector3.zero, Quaternion.identity, 0);
    }

    private void SpawnPlayerShip()
    {
        if (!PhotonNetwork.isMasterClient)
        {
            return;
        }

        // Instantiation data true marks the player ship; SpawnEnemyShip passes false for AI ships.
        object[] data = { true };
        PhotonNetwork.Instantiate("Prefabs/Game/Ship/Ship", Vector3.zero, Quaternion.identity, 0, data);
    }

    public void SpawnEnemyShip(Vector3 pos)
    {
        if (!PhotonNetwork.isMasterClient)
        {
            return;
        }

        object[] data = { false };
        // Kept in EnemyShips so EndGame can destroy them later.
        EnemyShips.Add(PhotonNetwork.Instantiate("Prefabs/Game/AI/AIShip", pos, Quaternion.Euler(0, 0, Random.Range(0f, 360f)), 0, data));
    }

    public void WinGame()
    {
        if (!PhotonNetwork.isMasterClient)
        {
            return;
        }
        
        EndGame();
	    photonView.RPC("OnGameWon", PhotonTargets.All);
    }

    public void LoseGame()
    {
        if (!PhotonNetwork.isMasterClient)
        {
            return;
        }

        if (!GameStarted)
        {
            return;
        }

        // Cleared here, so a second call while the loss plays out is blocked above.
        GameStarted = false;
        StartCoroutine(LoseGameCoroutine());
    }

    private IEnumerator LoseGameCoroutine()
    {
        if (!PhotonNetwork.isMasterClient)
        {
            yield break;
        }

        photonView.RPC("SpawnDeathParticleSystem", PhotonTargets.All, ShipBrain.PlayerShip.transform.position);
        // This client takes ownership before the networked destroy, as EndGame also does.
        ShipBrain.PlayerShip.photonView.TransferOwnership(PhotonNetwork.player);
        PhotonNetwork.Destroy(ShipBrain.PlayerShip.gameObject);
        ShipBrain.PlayerShip = null;

        // The four-second pause lets the death effect play before EndGame clears ships and map.
        yield return new WaitForSeconds(4f);

        EndGame();
        photonView.RPC("OnGameLost", PhotonTargets.All);
    }

    private void EndGame()
    {
        if (!PhotonNetwork.isMasterClient)
        {
            // Another client, or this one out of the room, only ends the match here.
            OnGameEnded();
            return;
        }
        
        // clean up
        if (ShipBrain.PlayerShip != null)
        {
            ShipBrain.PlayerShip.photonView.TransferOwnership(PhotonNetwork.player);
            PhotonNetwork.Destroy(ShipBrain.PlayerShip.gameObject);
        }
        ShipBrain.PlayerShip = null;

        // Entries already destroyed compare equal to null and are skipped.
        foreach (var enemyShip in EnemyShips)
        {
            if (enemyShip == null)
            {
                continue;
            }

            enemyShip.GetPhotonView().TransferOwnership(PhotonNetwork.player);
            PhotonNetwork.Destroy(enemyShip);
        }
        
        // Removes each player's own networked objects, such as the Characters spawned in
        // OnNewGameStarted.
        foreach (var player in PhotonNetwork.playerList)
        {
            PhotonNetwork.DestroyPlayerObjects(player);
        }
        
        // Sent to All, so the master runs the same local reset as everyone else.
        photonView.RPC("OnGameEnded", PhotonTargets.All);

        PhotonNetwork.room.open = true;
        PhotonNetwork.room.visible = originallyVisible;
    }

    [PunRPC]
    private void OnGameEnded()
    {
        GameStarted = false;

        // Static and singleton lists are emptied on every client so the next match starts with
        // none.
        CharacterBrain.Brains.Clear();
        EnemyShips.Clear();
        FireController.ST.FireObjectsList.Clear();
                
        MapGenerator.ST.DestroyMap();

        Jukebox.ST.NextTrack();
    }

    [PunRPC]
    private void OnGameWon()
    {
        MenuChanger.ST.ShowWonGame();
    }

    [PunRPC]
    private void OnGameLost()
    {
        MenuChanger.ST.ShowLostGame();
    }

    [PunRPC]
    public void SpawnDeathParticleSystem(Vector3 position)
    {
        Instantiate(Resources.Load<GameObject>("Prefabs/Game/Ship/DeathSystem"), position, Quaternion.identity);
    }
}
