/*
 * While the owner's trigger overlaps an object tagged with one of Tags, it spawns a fire at most
 * once per ImmunityTime seconds and sets Colliding until the object leaves. The immunity deadline
 * and Colliding are streamed to other clients through OnPhotonSerializeView.
 */
using System.Linq;
using UnityEngine;

public class CollisionFire : Photon.MonoBehaviour
{
    private float immuneUntil;
    public float ImmunityTime = 0.4f;

    public string[] Tags = {"WorldObject", "Ship"};

    private void Start()
    {

    }

    private void Update()
    {

    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            // The read side must take values in this same order: immuneUntil first, then
            // Colliding.
            stream.SendNext(immuneUntil);
            stream.SendNext(Colliding);
        }
        else if (stream.isReading)
        {
            immuneUntil = (float)stream.ReceiveNext();
            Colliding = (bool)stream.ReceiveNext();
        }
    }

    private bool HitTag(string hitTag)
    {
        return Tags.Any(tag => tag == hitTag);
    }


    public bool Colliding { get; private set; }
    private void OnTriggerStay2D(Collider2D other)
    {
        if (!photonView.isMine)
        {
            return;
        }

        if (HitTag(other.transform.tag))
        {
            Colliding = true;

            if (Time.time > immuneUntil)
            {
                // With ImmunityTime 0.4, staying in contact from t=1.0 spawns fires at about 1.0,
                // 1.4, 1.8 and so on.
                immuneUntil = Time.time + ImmunityTime;
                FireController.ST.SpawnMethod();
            }
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (!photonView.isMine)
        {
            return;
        }

        if (HitTag(other.transform.tag))
        {
            Colliding = false;
        }
    }
}
