/*
 * Deals continuous trap damage to every enemy inside its trigger until the timer started by Setup
 * kills it. Each enable draws a fresh tracking id.
 */
using System.Collections;
using UnityEngine;

public class DamageField : MonoBehaviour
{
    private double damage;
    private float duration;
    private Enemy cachedEnemy;
    private int skillTrackingId;

    public void Setup(double dmg, float duration)
    {
        damage = dmg;
        this.duration = duration;
        StartCoroutine(DestroyWithDelay());
    }

    protected void OnDisable()
    {
        // Ends the pending self-kill coroutine when the object is disabled.
        StopAllCoroutines();
    }

    protected void OnEnable()
    {
        skillTrackingId = TrackingData.GetInstance().GetNextSkillId();
    }

    private void OnTriggerStay2D(Collider2D other)
    {
        if (other.CompareTag("EnemyTag"))
        {
            cachedEnemy = other.GetComponent<Enemy>();
            if (cachedEnemy)
            {
                // Damage is a per-second rate applied per physics step: damage 10 with
                // fixedDeltaTime 0.02 gives 0.2 per step, or 10 per second for each enemy.
                cachedEnemy.Hit(damage * Time.fixedDeltaTime, Vector3.zero, cachedEnemy.transform.position, SkillType.TRAP,
                    false, false, skillTrackingId);
            }
        }
    }

    private IEnumerator DestroyWithDelay()
    {
        yield return new WaitForSeconds(duration);
        gameObject.Kill();
    }
}
