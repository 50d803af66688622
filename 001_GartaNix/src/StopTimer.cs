/*
 * Waits one frame after starting, then calls Timer.Stop to clear its shared running flag.
 */
using UnityEngine;

public class StopTimer : MonoBehaviour
{
    private System.Collections.IEnumerator Start()
    {
        for (int i = 0; i < 1; i++)
        {
            yield return null;
        }
        Timer.Stop();
    }

    private void Update()
    {
    }
}
