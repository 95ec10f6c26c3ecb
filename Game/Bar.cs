using FrigateFramework;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A progress bar: Fill's anchorMax.x is the done part, Label the text; either may be left unset.
/// </summary>
public class Bar : MonoBehaviour {
    public RectTransform Fill;
    public Text Label;

    public void Display(float current, float max, string text) {
        if (Fill != null) {
            Fill.anchorMax = new Vector2(max > 0 ? current / max : 1f, Fill.anchorMax.y);
        }
        if (Label != null) {
            Label.text = text;
        }
    }

    public void Display(LoadingStatus status) {
        Display(status.Current, status.Max, status.String);
    }
}
