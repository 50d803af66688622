/*
 * Run starts a countdown from TotalTime plus an optional delay; Tick, called each frame, subtracts
 * Time.deltaTime until zero and sets IsReady.
 */
using UnityEngine;

[System.Serializable]
public class CooldownCounter
{
    public float CurrentTime;

    public float TotalTime;

    public bool IsReady = true;

    public CooldownCounter(float maxTime = 4f)
    {
        TotalTime = maxTime;
        CurrentTime = TotalTime;
        IsReady = true;
    }

    public void Tick()
    {
        if (IsReady)
        {
            return;
        }

        CurrentTime -= Time.deltaTime;
        if (CurrentTime <= 0)
        {
            IsReady = true;
        }
    }

    public void Run(float addtionalDelay = 0)
    {
        IsReady = false;
        CurrentTime = TotalTime + addtionalDelay;
    }

    /// <summary>
    /// Reports 1 while CurrentTime is at or above TotalTime; e.g. TotalTime 4 with 1 left gives
    /// 0.75.
    /// </summary>
    public float Percent
    {
        get
        {
            if (CurrentTime >= TotalTime)
            {
                return 1;
            }

            return 1 - CurrentTime / TotalTime;
        }
    }
}
