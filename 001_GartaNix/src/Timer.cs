/*
 * A persistent UI timer that survives scene loads and empties its text at start. Stop clears a
 * static running flag that all instances share.
 */
using GartaNix;
using UnityEngine;
using UnityEngine.UI;

public class Timer : MonoBehaviour
{
    public Text timerText;
    /// <summary>
    /// Static, so Stop can change it without an instance reference.
    /// </summary>
    private static bool isRunning = true;

    private void Awake()
    {
        DontDestroyOnLoad(this);
    }

    private void Start()
    {
        timerText.text = string.Empty;
    }

    private void Update()
    {
    }

    public static void Stop()
    {
        Utility.Log("TIMER STOP");
        isRunning = false;
    }
}
