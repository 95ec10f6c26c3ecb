/*
 * A singleton that spawns fire objects on the master client. Calls from other clients are
 * forwarded as an RPC to the master. The master tries up to 100 random points in a square of
 * ±SpawnDistance around the position and keeps the first where a HitRadius circle overlaps nothing
 * on LayerMask. It then lists the new fire and names it with a running counter; after 100 failed
 * tries nothing spawns.
 */
using UnityEngine;
using System.Collections.Generic;
using FrigateFramework;

public class FireController : Photon.MonoBehaviour {

    public static FireController ST;
    public int FireAmount;
    public LayerMask LayerMask;
    public List<GameObject> FireObjectsList = new List<GameObject>();
    public float SpawnDistance = 2.5f;

    public float HitRadius = 0.7f;

    // Use this for initialization
    void Start() {
        // The first instance becomes ST; later ones are network-destroyed.
        if (ST == null) {
            ST = this;
        }
        else if (ST != this) {
            PhotonNetwork.Destroy(gameObject);
        }

    }

    [PunRPC]
    public void SpawnMethod(Vector3 position) {

        if (!PhotonNetwork.isMasterClient) {
            photonView.RPC("SpawnMethod", PhotonTargets.MasterClient, position);
            return;
        }
        for (int i = 0; i < 100; i++) {
            float x = Random.Range(-SpawnDistance, SpawnDistance);
            float y = Random.Range(-SpawnDistance, SpawnDistance);
            Vector3 newVector = new Vector3(position.x + x, position.y + y, 0);

            // A zero direction with a 0.1 distance makes the cast act as an overlap test at
            // newVector.
            var hit = Physics2D.CircleCastAll(newVector, HitRadius, new Vector2(0.0f, 0.0f), 0.1f, LayerMask);
            if (hit.Length < 1) {
                var fireObject = PhotonNetwork.Instantiate("Prefabs/Game/Ship/FireObject", newVector, Quaternion.identity, 0);
                fireObject.name = "FireObject" + FireAmount;
                FireObjectsList.Add(fireObject);
                FireAmount++;
                break;
            }
        }
    }

    /// <summary>
    /// This overload spawns at a position supplied by the player ship.
    /// </summary>
    public void SpawnMethod() {

        SpawnMethod(ShipBrain.PlayerShip.RandomFirePosition());
    }
}
