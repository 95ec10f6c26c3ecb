/*
 * Runs one networked ship cannon. Activation asks every cannon in the same group on the parent
 * ship to fire, through an RPC sent to each cannon's owner. The owner checks the cooldown and,
 * after a short delay, spawns a bullet and shakes the camera for everyone.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class CannonBrain : Photon.MonoBehaviour
{
    public Sprite OnSprite, OffSprite;

    private SpriteRenderer spriteRenderer;

    public ShipBrain Parent;
    private float shootTime;
    public float ShootCooldown = 5;

    public int CannonGroup = -1;

    public bool CanFire
    {
        // shootTime is the absolute time when the cooldown ends. Firing at 10 s with a 5 s
        // cooldown makes the cannon ready just after 15 s.
        get { return Time.time > shootTime; }
    }

    void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    void Update()
    {
        if (spriteRenderer != null)
        {
            var sprite = CanFire ? OnSprite : OffSprite;
            if (sprite != null)
            {
                spriteRenderer.sprite = sprite;
            }
        }
    }

    [PunRPC]
    public void FireCanon()
    {
        // Don't let other people activate your cannons
        if (!photonView.isMine)
        {
            return;
        }

        if (shootTime > Time.time)
        {
            return;
        }

        shootTime = Time.time + ShootCooldown;

        StartCoroutine(SpawnCannon());
    }

    public void Activated()
    {
        // The group includes this cannon itself, and all cannons left at -1 fire together.
        var all = Parent.Cannons.Where(cannon => cannon.CannonGroup == this.CannonGroup);
        foreach (var photonCannon in all)
        {
            // Send RPC saying to fire cannon
            var owner = photonCannon.photonView.owner;

            photonCannon.photonView.RPC("FireCanon", owner);
        }
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            // The owner sends the remaining time, not the absolute end time.
            stream.SendNext(shootTime - Time.time);
        }
        else
        {
            // The owner streams the cooldown left, read against the local clock, so other clients'
            // icons show the same ready state.
            shootTime = Time.time + (float) stream.ReceiveNext();
        }
    }

    IEnumerator SpawnCannon()
    {
        // A random delay of up to 0.1 s staggers the bullets when a whole group fires at once.
        yield return new WaitForSeconds(Random.Range(0, 0.1f));

        // The bullet receives whether its parent is the player ship.
        object[] instantiationData = new object[]
        {
            Parent.IsPlayerShip
        };

        PhotonNetwork.Instantiate("Prefabs/Game/Ship/CannonBullet", this.gameObject.transform.position,
            transform.rotation, 0, instantiationData);

        Camera.main.gameObject.GetPhotonView().RPC("Shake", PhotonTargets.All, 0.2f);
    }
}
