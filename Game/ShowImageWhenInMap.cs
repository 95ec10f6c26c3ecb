using UnityEngine;
using UnityEngine.UI;

public class ShowImageWhenInMap : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		image = GetComponent<Image> ();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (image != null) {
			// Shown only while the player brain is in the Navigator state.
			image.enabled = CharacterBrain.PlayerBrain.State == BrainState.Navigator;
		}
	}

	private Image image;
}
