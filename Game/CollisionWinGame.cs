using UnityEngine;

/// <summary>
/// On the master client, touching a Goal-tagged trigger wins the game.
/// </summary>
public class CollisionWinGame : Photon.MonoBehaviour
{
    private void Start()
    {
        
    }

    private void Update()
    {
        
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        // Only the master decides, so the win fires once.
        if (!PhotonNetwork.isMasterClient)
        {
            return;
        }

        // Colliding with another trigger that was tagged with Goal.
        if (other.transform.tag == "Goal")
        {
            // The master client proceeds to send the RPC that wins the game.
            GameManager.ST.WinGame();
        }
    }
}
