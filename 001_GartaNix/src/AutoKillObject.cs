/*
 * Each time the object is enabled, it schedules KillObject after aliveTime seconds; disabling
 * cancels the pending call.
 */
using UnityEngine;

public class AutoKillObject : MonoBehaviour {

    [SerializeField]
    protected float aliveTime = 2f;

    protected virtual void OnEnable()
    {
        Invoke("KillObject", aliveTime);
    }

    protected virtual void OnDisable()
    {
        CancelInvoke("KillObject");
    }

    public virtual void KillObject()
    {
        gameObject.Kill();
    }
}
