/*
 * Each frame on the owning client, finds Deck-layer colliders within InteractionDistance, nearest
 * first, and sets the cannon, crow's-nest and ready flags. When Use is pressed, it runs the
 * handler matched by tag for every collider in range. The handlers put out fires, toggle sails,
 * take the rudder or navigator station, or activate a cannon.
 */
using System;
using UnityEngine;
using FrigateFramework;
using System.Collections.Generic;
using System.Linq;

public class PlayerInteraction : Photon.MonoBehaviour {
    public float InteractionDistance = 1.0f;
    public bool CannonMode { get; private set; }

    public bool CrowsNest { get; private set; }

    public Transform CurrentCannon { get; private set; }
    /// <summary>
    /// Maps collider tags to handlers. Start fills it, and adding the same tag twice would throw.
    /// </summary>
    readonly Dictionary<string, InteractionDelegate> tagInteractions = new Dictionary<string, InteractionDelegate>();
    public bool ReadyToUse { get; private set; }

    void Start() {
        tagInteractions.Add("Fire", FireControls);
        tagInteractions.Add("Sail", SailControls);
        tagInteractions.Add("Rudder", RudderControls);
        tagInteractions.Add("Navigator", NavigatorControls);
        tagInteractions.Add("Cannon", CannonControls);
    }

    void Update() {
        CheckInteraction();
    }

    void CheckInteraction() {
        if (photonView.isMine) {
            // Turns the layer index into a single-bit mask.
            var deckMask = 1 << LayerMask.NameToLayer("Deck");
            var hits = Physics2D.OverlapCircleAll(transform.position, InteractionDistance, deckMask);


            // Sorting nearest first makes CurrentCannon the closest cannon.
            hits = hits.OrderBy(hit => (transform.position - hit.transform.position).sqrMagnitude).ToArray();

            CannonMode = hits.Any(obj => obj.tag == "Cannon");
            CrowsNest = hits.Any(obj => obj.tag == "CrowsNest");

            CurrentCannon = CannonMode ? hits.First(obj => obj.tag == "Cannon").transform : null;


            ReadyToUse = hits.Any(obj => tagInteractions.Any(tag => obj.tag == tag.Key));
            // Every tagged hit in range is handled, not just the nearest, so one press can douse
            // two nearby fires.
            if (Controls.CheckKeyDown("Use") && hits.Length > 0) {
                foreach (Collider2D hit in hits) {
                    foreach (var tag in tagInteractions) {
                        if (tag.Key == hit.tag) {
                            tag.Value(hit.gameObject);
                            break;
                        }
                    }
                }
            }
        }

    }
    void CannonControls(GameObject interactableObject)
    {
        interactableObject.GetComponent<CannonBrain>().Activated();
    }

    delegate void InteractionDelegate(GameObject obj);

    void FireControls(GameObject interactableObject) {
        interactableObject.gameObject.GetComponent<FireBehavior>().PutOutFireMethod();
    }

    void SailControls(GameObject interactableObject) {
        // The object name minus its "Sail" prefix is the sail number: "Sail3" toggles sail 3.
        var id = interactableObject.name.Remove(0, "Sail".Length);
        ShipBrain.PlayerShip.ToggleSail(Converter.StringToInt(id));
        // Every client plays one of three creaks at this character.
        photonView.RPC("CreakingSound", PhotonTargets.All);

    }

    [PunRPC]
    public void CreakingSound() {
        string[] sounds = {"Creaking1", "Creaking2", "Creaking3"};
        SoundEffectPlayer.PlaySoundHere(sounds[UnityEngine.Random.Range(0, sounds.Length)], transform);
    }

    void RudderControls(GameObject interactableObject) {
        // Only one character across Brains may hold the rudder; taking it also claims ownership of
        // the ship.
        if (CharacterBrain.Brains.Any(brain => brain.State == BrainState.Rudder)) {
            return;
        }
        CharacterBrain.PlayerBrain.State = BrainState.Rudder;
        ShipBrain.PlayerShip.photonView.TransferOwnership(PhotonNetwork.player);

    }

    void NavigatorControls(GameObject interactableObject) {
        // Only one character may hold the navigator station at a time.
        if (CharacterBrain.Brains.Any(brain => brain.State == BrainState.Navigator)) {
            return;
        }
        CharacterBrain.PlayerBrain.State = BrainState.Navigator;

    }
}
