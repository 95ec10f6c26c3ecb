/*
 * Each frame, shows the open or closed sail sprite according to the parent ShipBrain's SailArray
 * entry at Index. It skips the update when either component is missing or Index is out of range.
 */
using UnityEngine;

public class SailSpriteController : MonoBehaviour
{
    public Sprite OpenSprite;
    public Sprite ClosedSprite;

    public int Index;

    private SpriteRenderer spriteRenderer;
    private ShipBrain shipBrain;

	// Use this for initialization
	private void Start ()
	{
        spriteRenderer = GetComponent<SpriteRenderer>();

        shipBrain = GetComponentInParent<ShipBrain>();
	}
	
	// Update is called once per frame
	private void Update ()
	{
	    if (spriteRenderer != null && shipBrain != null && Index >= 0 && Index < shipBrain.SailArray.Length)
	    {
	        spriteRenderer.sprite = shipBrain.SailArray[Index] ? OpenSprite : ClosedSprite;
	    }
	}
}
