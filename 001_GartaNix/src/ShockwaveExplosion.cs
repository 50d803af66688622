/*
 * Deals the shockwave skill's area damage in the same way as the electric blast, tagging hits as
 * SHOCKWAVE. Setup opens a 0.2 second trigger window with a new tracking id and resets the hit
 * count. Disabling the object compares that count with the stored record.
 */
using UnityEngine;

public class ShockwaveExplosion : AutoKillObject
{
    private BoxCollider2D boxCollider;

    protected void Awake()
    {
        boxCollider = GetComponent<BoxCollider2D>();
    }

    private int totalHit;
    private int skillTrackingId;
    private double damage;

    public void Setup(double dmg)
    {
        damage = dmg;
        boxCollider.enabled = true;
        totalHit = 0;
        // A new id per Setup groups the hits of one blast under one tracking id.
        skillTrackingId = TrackingData.GetInstance().GetNextSkillId();
        Invoke("TurnOffCollider", 0.2f);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        if (totalHit > ProfileManager.Instance.userProfile.Stats.MaxEnemiesHitInOneAction)
        {
            ProfileManager.Instance.userProfile.Stats.MaxEnemiesHitInOneAction = totalHit;
        }
    }

    void TurnOffCollider()
    {
        boxCollider.enabled = false;
    }

    private Enemy cachedEnemy;

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("EnemyTag"))
        {
            cachedEnemy = other.GetComponent<Enemy>();
            if (cachedEnemy)
            {
                cachedEnemy.Hit(damage, Vector2.zero, cachedEnemy.transform.position, SkillType.SHOCKWAVE, false, false, skillTrackingId);
                StatEvents.ON_DAMAGE_DEALT_BY_SKILLS.Raise(damage);
                // This counts trigger entries, so an enemy that leaves and re-enters within the
                // window is hit and counted twice.
                totalHit++;
            }
        }
    }
}
