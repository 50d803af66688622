using System.Collections;
using UnityEngine;

/// <summary>
/// Sits on the main camera. Shakes it for a while and puts it back where it was; a new shake
/// replaces a running one. The shake runs in real time, so it also ends while the game is paused.
/// </summary>
public class CameraScreenShaker : MonoBehaviour
{
    public static CameraScreenShaker Instance;

    private Vector3 restPosition;
    private Coroutine shaking;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// smoothFlag eases the camera toward each new offset instead of jumping; reducingFlag fades
    /// the magnitude to zero over shakeTime.
    /// </summary>
    public void StartScreenShakeOneShot(float shakeTime, float magnitude, bool smoothFlag, bool reducingFlag)
    {
        if (shaking != null)
        {
            StopCoroutine(shaking);
            transform.localPosition = restPosition;
        }
        shaking = StartCoroutine(Shake(shakeTime, magnitude, smoothFlag, reducingFlag));
    }

    private IEnumerator Shake(float shakeTime, float magnitude, bool smoothFlag, bool reducingFlag)
    {
        restPosition = transform.localPosition;
        for (float elapsed = 0f; elapsed < shakeTime; elapsed += Time.unscaledDeltaTime)
        {
            float strength = reducingFlag ? magnitude * (1f - elapsed / shakeTime) : magnitude;
            Vector3 target = restPosition + new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0f) * strength;
            transform.localPosition = smoothFlag ? Vector3.Lerp(transform.localPosition, target, 0.5f) : target;
            yield return null;
        }
        transform.localPosition = restPosition;
        shaking = null;
    }
}
