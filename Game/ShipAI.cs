using System.Linq;
using UnityEngine;

/// <summary>
/// Owner-side AI for an enemy ship: steers toward a point near the player, fires when aligned and
/// dies on zero HP or when far away.
/// </summary>
public class ShipAI : Photon.MonoBehaviour 
{
    private ShipBrain shipBrain;

    private Vector3 targetPoint;

    public float HP = 15;

    public float TargetDistanceFromPlayer = 50f;

    public float LookAheadRaycast = 60f;
    public float CannonRaycastDistance = 30f;

    public float MaxDistanceFromTarget = 300f;

    public float FastChaseXMargin = 10f;

	// Use this for initialization
	private void Start () 
    {
        shipBrain = GetComponent<ShipBrain>();
        targetPoint = Vector3.zero;
	}
	
	// Update is called once per frame
	private void Update () 
    {
        AILogic();
	}

    private void AILogic()
    {
        if (!photonView.isMine)
        {
            return;
        }

        //
        // Target and steering.
        //
        if (ShipBrain.PlayerShip != null)
        {
            // Get the last position as our target point, taking our current vector away from the target as a direction towards the expected position.
            var playerPosition = ShipBrain.PlayerShip.transform.position;
            // Target sits TargetDistanceFromPlayer units from the player on our side; a ship at
            // (100,0) and player at origin targets (50,0).
            targetPoint = playerPosition + (transform.position - playerPosition).normalized * TargetDistanceFromPlayer;
        }

        // Ray casting in our forward vector to see if we are within any World objects.
        var forward = Physics2D.RaycastAll(transform.position, transform.TransformDirection(Vector3.up), LookAheadRaycast,
                        LayerMask.GetMask("World"));

        // Raycast to see if the vector to our target protrudes within any World objects.
        var toTarget = Physics2D.RaycastAll(transform.position, targetPoint - transform.position, LookAheadRaycast,
                        LayerMask.GetMask("World"));

        // Find the direction towards our target.
        var localDir = transform.InverseTransformDirection(targetPoint - transform.position);

        //
        // Steering.
        //
        if (forward.Any(raycast => raycast.collider.tag == "WorldObject") || localDir.sqrMagnitude < TargetDistanceFromPlayer*TargetDistanceFromPlayer)
        {
            SetSails(0);

            shipBrain.Rotate(1.0f);
        }
        else if (toTarget.All(raycast => raycast.collider.tag != "WorldObject"))
        {
            var angle = Vector3.Angle(localDir, Vector3.up);

            // Target on the right (positive x) gives -1, turning clockwise toward it.
            var sign = Mathf.Sign(localDir.x) * -1;

            // If it's 0, it's either way we go so let's assume 1
            if (Mathf.Abs(sign) <= 0.01f)
            {
                sign = 1;
            }

            // Within FastChaseXMargin degrees of the target all sails open; otherwise all
            // close to turn tighter.
            SetSails(angle < FastChaseXMargin ? shipBrain.SailArray.Length : 0);

            shipBrain.Rotate(sign);
        }
        else
        {
            // Path to target blocked: one sail to keep moving without turning.
            SetSails(1);
        }

        //
        // Cannonball ordering.
        //
        foreach (var cannon in shipBrain.Cannons)
        {
            if (!cannon.CanFire || ShipBrain.PlayerShip == null)
            {
                continue;
            }

            var hits = Physics2D.RaycastAll(cannon.transform.position, cannon.transform.TransformDirection(Vector2.up), CannonRaycastDistance, LayerMask.GetMask("World"));

            // Fires only when the ray along the cannon hits the player ship.
            if (hits.Any(raycast => raycast.transform == ShipBrain.PlayerShip.transform))
            {
                cannon.Activated();
            }
        }

        //
        // Sinking.
        //
        if (HP <= 0.0001f)
        {
            Die();
            return;
        }

        // Way too far.
        if ((targetPoint - transform.position).sqrMagnitude > MaxDistanceFromTarget*MaxDistanceFromTarget)
        {
            Die();
        }
    }

    private void Die()
    {
        if (!photonView.isMine)
        {
            return;
        }

        // Particles play on all clients before the network destroy removes the ship.
        GameManager.ST.photonView.RPC("SpawnDeathParticleSystem", PhotonTargets.All, transform.position);
        PhotonNetwork.Destroy(photonView);
    }

    private void SetSails(int sails)
    {
        for (var i = 0; i < shipBrain.SailArray.Length; i++)
        {
            // Opens the first "sails" sails and closes the rest; 0 closes all, 3 opens all.
            var shouldBeOpen = i < sails;

            if (shipBrain.SailArray[i] != shouldBeOpen)
            {
                // Toggles only changed sails, as ToggleSail flips state rather than setting it.
                shipBrain.ToggleSail(i);
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (!photonView.isMine)
        {
            return;
        }

        var bullet = other.GetComponent<CannonBullet>();

        if (bullet != null && bullet.IsPlayerCannonBall)
        {
            // The ball belongs to whoever fired it, so ownership is taken before destroying.
            bullet.photonView.TransferOwnership(PhotonNetwork.player); // This is a fix, since AI doesn't destroy the bullets that it instantiates.
            PhotonNetwork.Destroy(bullet.photonView);

            HP--;

            // Passes the view ID so the fire can find the ship it belongs to.
            PhotonNetwork.Instantiate("Prefabs/Game/AI/FakeFire", shipBrain.RandomFirePosition(), Quaternion.identity, 0, new object[] { photonView.viewID });
            photonView.RPC("PlayImpactSound", PhotonTargets.All);
        }
    }

    [PunRPC]
    private void PlayImpactSound()
    {
        SoundEffectPlayer.PlaySoundHere("Impact", transform.position);
    }
}
