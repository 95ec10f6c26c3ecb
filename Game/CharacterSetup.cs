/*
 * Gives each networked character a sprite from the "Character" game data, chosen by its owner's
 * rank in the player list sorted by ID. Every frame it also keeps the character parented to the
 * player ship. For example, the owner with the second-lowest ID gets charId 2, sprite entry 2, and
 * local x 0.
 */
using System.Linq;
using UnityEngine;
using FrigateFramework;

public class CharacterSetup : Photon.MonoBehaviour {
    SpriteRenderer spriteRenderer;
    int charId;

    // Use this for initialization
    void Start() {
        var characters = GameData.GetType("Character");
        // If the owner is not found in the list, the character falls back to entry 1.
        charId = 1;
        PhotonPlayer[] players = PhotonNetwork.playerList.OrderBy(player => player.ID).ToArray();
        for (int i = 0; i < players.Length; i++)
        {
            if(players[i].ID == photonView.owner.ID)
            {
                charId = i + 1;
                break;
            }
        }

        Sprite characterSprite = characters[charId].Get<Sprite>("sprite");
        spriteRenderer = GetComponent<SpriteRenderer>();
        spriteRenderer.sprite = characterSprite;
    }

    void Update() {
        SetupParent();
    }

    private void SetupParent() {

        if (ShipBrain.PlayerShip != null && transform.parent != ShipBrain.PlayerShip.transform) {
            transform.parent = ShipBrain.PlayerShip.transform;
            transform.localPosition = new Vector3(-2 + charId, 0);
        }
    }
}
