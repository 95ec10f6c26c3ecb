/*
 * On the owning client, catches enemy cannonballs entering this trigger. It takes ownership of
 * each ball so it can network-destroy it, spawns a fire through FireController, and plays an
 * impact sound on every client by RPC.
 */
using UnityEngine;

public class CannonBallFire : Photon.MonoBehaviour
{
    private void Start()
    {

    }

    private void Update()
    {

    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (!photonView.isMine)
        {
            return;
        }

        var bullet = other.GetComponent<CannonBullet>();

        if (bullet != null && !bullet.IsPlayerCannonBall)
        {
            bullet.photonView.TransferOwnership(PhotonNetwork.player);
            PhotonNetwork.Destroy(bullet.photonView);

            FireController.ST.SpawnMethod();
            photonView.RPC("PlaySound", PhotonTargets.All);
        }
    }

    [PunRPC]
    private void PlaySound()
    {
        SoundEffectPlayer.PlaySoundHere("Impact", transform.position);
    }
}
