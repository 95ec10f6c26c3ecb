/*
 * Moves one networked ship and holds its cannon and fire-corner references. The number of open
 * sails indexes the speed and turn-rate tables. Update eases the current speed and turn rate
 * toward those values, and FixedUpdate turns by the direction passed to Rotate and moves forward.
 * The owner streams position, rotation and sails, and other clients lerp toward the received pose.
 * Sail changes go through ToggleSail, which forwards to the owner by RPC. A ship whose first
 * instantiation-data entry is true becomes the static PlayerShip.
 */
using System.Linq;
using UnityEngine;

public class ShipBrain : Photon.MonoBehaviour
{
    public static ShipBrain PlayerShip;

    [HideInInspector]
    public bool[] SailArray = new bool[3];

    /// <summary>
    /// More open sails mean more speed but slower turning. With 0 sails, speed is 2 and the turn
    /// rate is 10 degrees per second; with 3 sails, speed is 20 and the turn rate is 4.
    /// </summary>
    private float[] speeds = new[] { 2f, 5f, 10f, 20f };
    private float[] rotations = new[] { 10f, 8f, 6f, 4f };

    public bool IsPlayerShip { get { return InstantiationData(0, false); } }

    public int SailCount { get { return SailArray.Count(sail => sail); } } // Count how many sails are open.
    public CannonBrain[] Cannons { get; private set; }
    public Transform FireCorner1 { get; private set; }
    public Transform FireCorner2 { get; private set; }

    public CollisionFire CollisionFire { get; private set; }
    public ShipCondition ShipCondition { get; private set; }

    private Vector3 targetPosition;
    private Quaternion targetRotation;

    public float MaxRotation
    {
        get { return rotations[SailCount]; }
    }

    public float MaxSpeed
    {
        get { return speeds[SailCount]; }
    }

    private float rotationDirection;

    private float lerpedSpeed;
    private float lerpedRotation;
    public float CurrentRotation { get { return lerpedRotation; } }
    public float CurrentSpeed { get { return lerpedSpeed; } }

    private void Start()
    {
        if (IsPlayerShip)
        {
            // Player ships start with one sail open, giving speed 5 and turn rate 8.
            SailArray[1] = true;
            PlayerShip = this;

            if (photonView.isMine)
            {
                // Only the owner picks a random spawn pose, then sends it to every client so all
                // copies start in the same place.
                photonView.RPC("TeleportShip", PhotonTargets.All, MapGenerator.ST.RandomPosition(35), Quaternion.Euler(0, 0, Random.Range(0f, 360f)));
            }

            // Play ambience.
            SoundEffectPlayer.PlaySoundHere("Ambience", transform);
        }

        // Record components.
        Cannons = GetComponentsInChildren<CannonBrain>();
        foreach (var cannon in Cannons)
        {
            cannon.Parent = this;
        }

        FireCorner1 = transform.FindChild("FireCorner1");
        FireCorner2 = transform.FindChild("FireCorner2");

        CollisionFire = GetComponent<CollisionFire>();
        ShipCondition = GetComponent<ShipCondition>();
    }

    private void Update()
    {
        // Lerp with factor deltaTime closes a fraction of the gap each frame. At 60 fps, easing
        // from speed 2 toward 5 moves about 0.05 to 2.05 on the first frame.
        lerpedRotation = Mathf.Lerp(lerpedRotation, MaxRotation, Time.deltaTime);
        lerpedSpeed = Mathf.Lerp(lerpedSpeed, MaxSpeed, Time.deltaTime);

        TransformSync();
    }

    private void FixedUpdate()
    {
        if (photonView.isMine)
        {
            // The reset means the ship stops turning unless Rotate is called again before the next
            // physics step.
            transform.Rotate(new Vector3(0, 0, 1) * rotationDirection * CurrentRotation * Time.fixedDeltaTime);
            rotationDirection = 0;
        }

        // Every client moves the ship forward locally; on non-owners, TransformSync pulls it
        // toward the streamed pose.
        transform.Translate(Vector3.up * CurrentSpeed * Time.fixedDeltaTime, Space.Self);
    }


    private T InstantiationData<T>(int index, T defaultValue)
    {
        // Returns the default when the index is past the data, so a ship spawned without data is
        // not a player ship.
        if (photonView == null || photonView.instantiationData == null || photonView.instantiationData.Length <= index)
        {
            return defaultValue;
        }

        return (T)photonView.instantiationData[index];
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            stream.SendNext(transform.position);
            stream.SendNext(transform.rotation);

            // Sails are written in array order after the pose. The reader takes the same count in
            // the same order, so both sides need equal SailArray lengths.
            foreach (var sail in SailArray)
            {
                stream.SendNext(sail);
            }
        }
        else
        {
            targetPosition = (Vector3)stream.ReceiveNext();
            targetRotation = (Quaternion)stream.ReceiveNext();

            for (var i = 0; i < SailArray.Length; i++)
            {
                SailArray[i] = (bool)stream.ReceiveNext();
            }
        }
    }

    public void TransformSync()
    {
        if (photonView.isMine)
        {
            return;
        }

        // A factor of 7*deltaTime closes about 12% of the gap per frame at 60 fps.
        transform.rotation = Quaternion.Lerp(transform.rotation, targetRotation, 7 * Time.deltaTime);
        transform.position = Vector3.Lerp(transform.position, targetPosition, 7 * Time.deltaTime);
    }

    public void Rotate(float rotation)
    {
        if (!photonView.isMine)
        {
            return;
        }

        rotationDirection = rotation;
    }


    [PunRPC]
    public void ToggleSail(int sailNumber)
    {
        if (!photonView.isMine)
        {
            // A non-owner does not change the array itself; it asks the owner, and the owner's
            // change reaches everyone through the streamed sail states.
            photonView.RPC("ToggleSail", photonView.owner, sailNumber);
            return;
        }

        SailArray[sailNumber] = !SailArray[sailNumber];
    }

    [PunRPC]
    public void TeleportShip(Vector3 pos, Quaternion rot)
    {
        transform.position = pos;
        transform.rotation = rot;
    }

    public Vector3 RandomFirePosition()
    {
        var localCorner1 = FireCorner1.localPosition;
        var localCorner2 = FireCorner2.localPosition;

        // Picks a point in the local rectangle spanned by the two fire corners, keeping the first
        // corner's z. It then converts the point to world space so it follows the ship's position
        // and rotation.
        var localRandom = new Vector3(
                                Random.Range(localCorner1.x, localCorner2.x),
                                Random.Range(localCorner1.y, localCorner2.y),
                                localCorner1.z);
        return transform.TransformPoint(localRandom);
    }
}
