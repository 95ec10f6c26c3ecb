using UnityEngine;

/// <summary>
/// Receives the "Shake" RPC on the main camera and jolts it by the amount given, settling back over
/// the next frames.
/// </summary>
public class CameraShake : Photon.MonoBehaviour
{
    public float Damping = 5f;

    private float shake;
    private Vector3 offset;

    [PunRPC]
    public void Shake(float amount)
    {
        shake = amount;
    }

    private void Update()
    {
        transform.localPosition -= offset;
        offset = Vector3.zero;
        if (shake < 0.001f)
        {
            return;
        }

        offset = new Vector3(Random.Range(-shake, shake), Random.Range(-shake, shake), 0f);
        transform.localPosition += offset;
        shake = Mathf.Lerp(shake, 0f, Damping * Time.deltaTime);
    }
}
