/*
 * Moves a networked player character around a ship. The owning client reads movement keys in
 * FixedUpdate and runs the rudder or navigator mode in Update. It streams local position, rotation
 * and state through OnPhotonSerializeView, and remote copies ease toward the values they receive.
 * PlayerInteraction switches State into Rudder or Navigator, and this class switches it back to
 * Normal. The static PlayerBrain and Brains let other scripts find the local character and see
 * which stations are taken.
 */
using System.Collections.Generic;
using FrigateFramework;
using UnityEngine;

public class CharacterBrain : Photon.MonoBehaviour {
    public static CharacterBrain PlayerBrain;
    public static List<CharacterBrain> Brains = new List<CharacterBrain>();
    public BrainState State;
    public float Speed = 5;
    public float PosInterpolationTime = 5;
    public float RotInterpolationTime = 15;
    Vector3 newDirection = Vector3.zero;
    private Vector3 targetPosition;
    private Quaternion targetRotation;
    private Rigidbody2D rigidbody2d;
    public float MaxDistanceFromShip = 21;
    private bool exitingNavigator;
    public PlayerInteraction PlayerInteraction { get; private set; }

    void Start() {
        State = BrainState.Normal;
        if (photonView.isMine) {
            PlayerBrain = this;
        }
        Brains.Add(this);
        PlayerInteraction = GetComponent<PlayerInteraction>();
        rigidbody2d = GetComponent<Rigidbody2D>();
    }

    void FixedUpdate() {
        if (!photonView.isMine) {
            
        }
        else {
            switch (State) {
                case BrainState.Normal:

                    NormalStateFixedUpdate();
                    break;
            }
        }

    }

    void Update() {
        if (!photonView.isMine) {
            // Remote copies move a share of the remaining gap each frame: with
            // PosInterpolationTime 5 at 60 fps, that is about 5/60, or 8%, of the distance to
            // targetPosition.
            transform.localPosition = Vector3.Lerp(transform.localPosition, targetPosition, Time.deltaTime * PosInterpolationTime);
            transform.localRotation = Quaternion.Lerp(transform.localRotation, targetRotation, Time.deltaTime * RotInterpolationTime);
            transform.localRotation = targetRotation;

        }
        else {
            switch (State) {

                case BrainState.Rudder:
                    RudderStateUpdate();
                    break;
                case BrainState.Navigator:
                    NavigatorUpdate();
                    break;

            }

            // If the owner drifts past MaxDistanceFromShip from the parent origin, it snaps back
            // there. Squared lengths are compared, so 21 becomes 441.
            if (transform.localPosition.sqrMagnitude >= MaxDistanceFromShip*MaxDistanceFromShip) {
                transform.localPosition = Vector3.zero;
            }
        }
        
    }

   

    /// <summary>
    /// Keys checked later win: Right overrides Left and Down overrides Up. The vector is
    /// normalized, so a diagonal (1,1) still moves Speed units per second, and Translate works in
    /// the parent's space so the movement follows the ship.
    /// </summary>
    void NormalStateFixedUpdate() {
        newDirection = Vector3.zero;
        if (FrigateFramework.Controls.CheckKey("Left")) {
            newDirection.x = -1;
        }
        if (FrigateFramework.Controls.CheckKey("Right")) {
            newDirection.x = 1;
        }
        if (FrigateFramework.Controls.CheckKey("Up")) {
            newDirection.y = 1;
        }
        if (FrigateFramework.Controls.CheckKey("Down")) {
            newDirection.y = -1;
        }
        UpdateRotation();
        // The body is fully frozen when there is no input and only rotation-locked while moving.
        MovementConstraint(newDirection.sqrMagnitude <= 0.0001f);
        transform.Translate(newDirection.normalized * Speed * Time.fixedDeltaTime, transform.parent);

    }
    public void MovementConstraint(bool val)
    {
        if (rigidbody2d == null) return;
        if(val)
        {
            rigidbody2d.constraints =  RigidbodyConstraints2D.FreezeAll;
        }
        else
        {
            rigidbody2d.constraints =  RigidbodyConstraints2D.FreezeRotation;
        }

    }
    /// <summary>
    /// Each frame the ship is not owned by the local player, ownership is claimed before steering.
    /// Down returns to Normal, Left rotates by +1 and Right by -1.
    /// </summary>
    void RudderStateUpdate() {
        if (ShipBrain.PlayerShip != null && !ShipBrain.PlayerShip.photonView.owner.Equals(PhotonNetwork.player)) {
            ShipBrain.PlayerShip.photonView.TransferOwnership(PhotonNetwork.player);

        }
        if (FrigateFramework.Controls.CheckKey("Down")) {
            State = BrainState.Normal;


        }
        if (FrigateFramework.Controls.CheckKey("Left")) {
            ShipBrain.PlayerShip.Rotate(1);
        }
        if (FrigateFramework.Controls.CheckKey("Right")) {
            ShipBrain.PlayerShip.Rotate(-1);
        }

    }

    /// <summary>
    /// The map camera is re-enabled every frame. Leaving needs a Use key-down and then a key-up
    /// with Use held in between; the flag is cleared whenever Use is not held.
    /// </summary>
    void NavigatorUpdate() {
        MapCamera.SetCameraState(true);
        if (FrigateFramework.Controls.CheckKeyDown("Use")) {
            exitingNavigator = true;
        }
        if (FrigateFramework.Controls.CheckKeyUp("Use") && exitingNavigator) {
            exitingNavigator = false;
            MapCamera.SetCameraState(false);
            State = BrainState.Normal;

        }
        if (!FrigateFramework.Controls.CheckKey("Use")) {
            exitingNavigator = false;
        }
    }

    /// <summary>
    /// The read order must match the write order: position, rotation, then state. Remote copies
    /// take their State from the owner.
    /// </summary>
    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
        if (stream.isWriting) {
            stream.SendNext(transform.localPosition);
            stream.SendNext(transform.localRotation);
            stream.SendNext(State);
        }
        else {
            targetPosition = (Vector3)stream.ReceiveNext();
            targetRotation = (Quaternion)stream.ReceiveNext();
            State = (BrainState)stream.ReceiveNext();
        }
    }
    private void UpdateRotation() {
        if (newDirection == Vector3.zero) return;
        // The 90° offset makes up map to zero: (0,1) gives atan2 = 90°, so the rotation is 0;
        // (1,0) gives -90°.
        float angle = Mathf.Atan2(newDirection.y, newDirection.x) * Mathf.Rad2Deg;
        transform.localRotation = Quaternion.Euler(0f, 0f, angle - 90f);
    }
}
