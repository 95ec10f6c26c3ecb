using UnityEngine;
using UnityEngine.UI;

public class ShipConditionBar : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		rectTransform = GetComponent<RectTransform> ();
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Right anchor follows condition fraction, or 0 with no player ship; y stays.
		rectTransform.anchorMax = new Vector2 (
			ShipBrain.PlayerShip == null ? 0 : ShipBrain.PlayerShip.ShipCondition.CurrentConditionFraction,
			rectTransform.anchorMax.y
		);
	}

	private RectTransform rectTransform;
}
