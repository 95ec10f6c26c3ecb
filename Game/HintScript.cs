using UnityEngine;

/// <summary>
/// Shows the hint icon only when the parent player can interact, and keeps it facing the main
/// camera.
/// </summary>
public class HintScript : MonoBehaviour {
    PlayerInteraction playerInteraction;
    // Use this for initialization
    void Start() {
        // Null when no PlayerInteraction is found, which keeps the icon hidden.
        playerInteraction = GetComponentInParent<PlayerInteraction>();

    }

    // Update is called once per frame
    void Update() {
        //set the scale of the hint icon depending on if the player is in range
        transform.localScale = (playerInteraction != null && playerInteraction.ReadyToUse) ? Vector3.one : Vector3.zero;
        //rotate the icon to face the Player's camera.
        transform.rotation = Camera.main.transform.rotation;
    }
}
