/*
 * A fire on the player ship. Once a second the master client rolls to spread it, and the chance
 * grows after each failed roll. A successful roll asks FireController for a nearby fire unless the
 * area is crowded. PutOutFireMethod lowers health on the owner, health is synced to others, and
 * scale shrinks with it.
 */
using UnityEngine;
using FrigateFramework;

public class FireBehavior : Photon.MonoBehaviour {
    /// <summary>
    /// The spread chance is this value times ticksSinceLastSpawn: tick 1 ≈ 5.6%, tick 10 ≈ 55.7%,
    /// and from tick 18 (≈1.002) spreading is certain.
    /// </summary>
    private const float spreadCoeffecient = 0.05567f;

    private int ticksSinceLastSpawn;

    private float spreadChance;

    public float SpreadRadius;

    private float radius;

    private int nearbyFires;

    private float TimerThreshhold;

    public GameObject FireControlObject;

    public int Health = 5;
    private int health;

    // Use this for initialization
    void Start() {
        if (ShipBrain.PlayerShip != null) {
            transform.parent = ShipBrain.PlayerShip.transform;
        }
        else if (photonView.isMine){
            Die();
        }

        transform.localRotation = Quaternion.identity;
        ticksSinceLastSpawn = 1;
        TimerThreshhold = Time.time + 1;
        // radius holds the squared SpreadRadius so it can be compared with squared distances
        // without a square root.
        radius = Mathf.Pow(SpreadRadius, 2);
        health = Health;
    }

    // Update is called once per frame
    void Update() {
        if (PhotonNetwork.isMasterClient) {
            // Whether or not the roll succeeds, the next check is set one second later.
            if (Time.time >= TimerThreshhold && SpreadChanceMethod(spreadCoeffecient, ticksSinceLastSpawn)) {
                if (DistanceCheckMethod()) {

                    FireController.ST.SpawnMethod(gameObject.transform.position);
                }

                TimerThreshhold = Time.time + 1;
            }
            else if (Time.time >= TimerThreshhold) {
                TimerThreshhold = Time.time + 1;
            }

            // A fire more than 21 units from the ship origin is removed.
            if (transform.localPosition.sqrMagnitude > 21f * 21f) {
                Die();
            }
        }
        // The float cast avoids integer division: health 3 of 5 gives scale 0.6, not 0.
        transform.localScale = Vector3.one * ((float)health/Health);
    }


    /// <summary>
    /// With fewer than 5 listed fires, spreading is always allowed. Otherwise it counts listed
    /// fires within SpreadRadius in world x/y and refuses once five are found, resetting the
    /// counter on both exits.
    /// </summary>
    bool DistanceCheckMethod() {
        if (FireController.ST.FireObjectsList.Count < 5) {
            return true;
        }
        foreach (GameObject target in FireController.ST.FireObjectsList) {
            if (Mathf.Pow(target.transform.position.x - gameObject.transform.position.x, 2) + Mathf.Pow(target.transform.position.y - gameObject.transform.position.y, 2) < radius) {
                nearbyFires++;
                if (nearbyFires >= 5) {
                    nearbyFires = 0;
                    return false;
                }
            }
        }
        nearbyFires = 0;
        return true;

    }

    bool SpreadChanceMethod(float coeffecient, int ticks) {
        spreadChance = coeffecient * ticks;
        if (Random.Range(0.0f, 1.0f) < spreadChance) {
            ticksSinceLastSpawn = 1;
            return true;
        }
        ticksSinceLastSpawn++;
        return false;
    }

    /// <summary>
    /// A non-owner forwards the call to the owner, so only the owner changes health. The fire dies
    /// when health reaches exactly 0.
    /// </summary>
    [PunRPC]
    public void PutOutFireMethod() {
        if (!photonView.isMine) {
            photonView.RPC("PutOutFireMethod", photonView.owner);
            return;
        }

        health -= 1;
        if(health == 0)
        {
            Die();
        }
    }

    public void Die() {
        // Only the owner unlists and network-destroys the fire.
        if (!photonView.isMine) return;
        FireController.ST.FireObjectsList.Remove(gameObject);
        PhotonNetwork.Destroy(gameObject);
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
        if (stream.isWriting) {
            stream.SendNext(health);
        }
        else {
            health = (int)stream.ReceiveNext();
        }
    }
}
