/*
 * Serializable scale-sync settings: an on/off flag, an interpolation mode, and a speed for each
 * mode.
 */
using UnityEngine;

[System.Serializable()]
public class PhotonTransformViewScaleModel {
    public bool SynchronizeEnabled;
    public InterpolateOptions InterpolateOption;
    public float InterpolateLerpSpeed;
    public float InterpolateMoveTowardsSpeed = 1;

    public enum InterpolateOptions {
        Disabled,
        MoveTowards ,
        Lerp
    }
}
