/*
 * Throws a mine to a target point and detonates it after a delay. Setup resets the transform,
 * starts move, spin and grow tweens, and schedules ExplodeWithDelay. That coroutine spawns a
 * MineTrapExplosion carrying the stored damage and tracking id, plays a sound, and kills the mine.
 */
using System.Collections;
using ElraLix;
using ElraLix.Tweens;
using UnityEngine;

public class MineTrap : MonoBehaviour
{
    [SerializeField] private GameObject prefabMineExplosion;
    
    private Vector3 targetPos;
    private double damage;
    private float delay;
    private int skillTrackingId;

    protected void OnDisable()
    {
        StopAllCoroutines();
    }

    public void Setup(Vector3 target, double dmg, float delayTime)
    {
        targetPos = target;
        damage = dmg;
        delay = delayTime;
        // Resets rotation and scale so every throw starts from the same pose before tweening to
        // 180 degrees and a scale of 1.25.
        transform.rotation = Quaternion.identity;
        transform.localScale = Vector3.one * 0.75f;
        
        // The move always finishes in 0.5 seconds, while the spin and growth last the whole delay.
        // With a delay of 2, the mine sits at the target for 1.5 seconds while still turning.
        TweenManager.Instance.DoMoveTween(EaseFunction.QuadOut, gameObject, targetPos, 0.5f);
        TweenManager.Instance.DoRotationTween(EaseFunction.CubicOut, gameObject, Quaternion.Euler(0, 0, 180), delay);
        TweenManager.Instance.DoScaleTween(EaseFunction.CubicOut, gameObject, Vector3.one * 1.25f, delay);
        StartCoroutine(ExplodeWithDelay());
    }

    private IEnumerator ExplodeWithDelay()
    {
        yield return new WaitForSeconds(delay);
        var explosion = prefabMineExplosion.Spawn().GetComponent<MineTrapExplosion>();
        
        explosion.transform.position = transform.position;
        explosion.Setup(damage);
        explosion.SetSkillTrackingId(skillTrackingId);
        SoundMgr.Instance.PlaySFX(SoundDefine.ID.AP_TRAP_EXPLODE);
        gameObject.Kill();
    }

    /// <summary>
    /// The id is read only when the explosion spawns, so it can be set at any time before the delay
    /// elapses.
    /// </summary>
    public void SetSkillTrackingId(int value)
    {
        skillTrackingId = value;
    }
}
