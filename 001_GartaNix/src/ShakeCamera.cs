/*
 * Starts one screen shake with fixed parameters through CameraScreenShaker when OnShakeCamera is
 * called.
 */
using UnityEngine;

public class ShakeCamera : MonoBehaviour
{
    public void OnShakeCamera()
    {
        CameraScreenShaker.Instance.StartScreenShakeOneShot(0.5f, 0.1f, true, true);
    }
}
