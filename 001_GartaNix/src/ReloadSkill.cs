/*
 * Pooled timed effect: Spawn activates it and schedules SetAvailable by name, which deactivates it
 * one second later.
 */
using UnityEngine;
using ElraLix;

public class ReloadSkill : PoolableObject
{
    public override bool IsAvailable()
    {
        return !gameObject.activeSelf;
    }

    public override void SetAvailable()
    {
        gameObject.SetActive(false);
    }

    public override void Spawn()
    {
        gameObject.SetActive(true);
        Invoke("SetAvailable", 1.0f);
    }
}
