/*
 * Spins its object about the Z axis at DegreesPerSecond, scaled by frame time.
 */
using UnityEngine;

public class RotatingObject : MonoBehaviour {
    [HideInInspector]
    public float DegreesPerSecond;

    private void Start() {

    }

    private void Update() {
        transform.Rotate(0, 0, DegreesPerSecond * Time.deltaTime);
    }
}
