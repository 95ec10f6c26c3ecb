/*
 * On the master client only, spawns enemy ships at random times, 150 units from the player ship.
 * The first wait is 5–10 seconds; later waits are 60–100 seconds.
 */
using UnityEngine;

public class EnemyShipSpawner : MonoBehaviour {
    public float MinTimeFirst = 5;
    public float MaxTimeFirst = 10;
    public float MinTime = 60;
    public float MaxTime = 100;
    public float EnemyShipDistance = 150;
    float nextSpawnTime;
    bool canSpawn { get { return Time.time > nextSpawnTime; } }
    // Use this for initialization
    void Start() {
        ResetTime(true);
    }

    void ResetTime(bool first) {
        nextSpawnTime = Time.time + Random.Range((first) ? MinTimeFirst : MinTime, (first) ? MaxTimeFirst : MaxTime);
    }

    // Update is called once per frame
    void Update() {
        SpawnUpdate();
    }

    void SpawnUpdate() {

        if (!PhotonNetwork.isMasterClient) return;
        if (!canSpawn) return;
        // Before the game starts, the timer keeps re-arming with the short range and nothing
        // spawns.
        ResetTime(!GameManager.ST.GameStarted);
        if (!GameManager.ST.GameStarted) return;
 
        if (ShipBrain.PlayerShip == null) return;
        // Random.value lies in [0,1] on both axes, so the offset always points into the +x/+y
        // quadrant.
        Vector3 pos = ShipBrain.PlayerShip.transform.position + new Vector3(Random.value, Random.value).normalized * EnemyShipDistance;
        GameManager.ST.SpawnEnemyShip(pos);
    }

}
