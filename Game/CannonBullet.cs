/*
 * Moves a networked cannonball forward along its local up axis every frame, and only the owning
 * client destroys it once LifeLength has passed. The first instantiation-data entry marks a
 * player's ball, which sets the trail colour here and decides which hit handlers accept it.
 */
using UnityEngine;

public class CannonBullet : Photon.MonoBehaviour
{
    public float BulletSpeed = 40f;

    public float LifeLength = 1.2f;

    public Color EnemyColor = Color.red;
    public Color PlayerColor = new Color(0, 1, 1, 1);

    private float despawnTime;

    public bool IsPlayerCannonBall
    {
        // False when no instantiation data was passed, so a ball spawned without data counts as an
        // enemy ball.
        get { return photonView.instantiationData != null && photonView.instantiationData.Length > 0 && (bool) photonView.instantiationData[0]; }
    }

    private TrailRenderer trailRenderer;
    private SpriteRenderer spriteRenderer;

    private void Start()
    {
        despawnTime = Time.time + LifeLength;
        
        SoundEffectPlayer.PlaySoundHere("Cannon", transform.position);

        trailRenderer = GetComponent<TrailRenderer>();
        spriteRenderer = GetComponent<SpriteRenderer>();

        if (trailRenderer != null)
        {
            trailRenderer.material.color = IsPlayerCannonBall ? PlayerColor : EnemyColor;

            if (spriteRenderer != null)
            {
                // Copies the sprite's sorting so the trail draws in the same layer and order as
                // the ball.
                trailRenderer.sortingOrder = spriteRenderer.sortingOrder;
                trailRenderer.sortingLayerName = spriteRenderer.sortingLayerName;
                Debug.Log(trailRenderer.sortingLayerName + " (" + trailRenderer.sortingLayerID + "), " + trailRenderer.sortingOrder);
            }
        }
    }

    private void Update()
    {
        // Movement
        transform.Translate(Vector3.up * BulletSpeed * Time.deltaTime, Space.Self);

        // Lifetime
        if (photonView.isMine && Time.time > despawnTime)
        {
            // Only the owner may network-destroy; other clients keep moving their copy until the
            // destroy reaches them.
            PhotonNetwork.Destroy(photonView);
        }
    }
}
