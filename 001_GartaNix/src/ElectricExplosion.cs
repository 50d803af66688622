/*
 * Deals the electric skill's area damage: Setup arms the box trigger for 0.2 seconds under a fresh
 * skill tracking id, and each enemy entering it in that window is hit and counted. When the object
 * is disabled, the count can raise the profile's record for enemies hit in one action. Setup needs
 * the collider that Awake caches.
 */
using UnityEngine;

public class ElectricExplosion : AutoKillObject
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
        totalHit = 0;
        boxCollider.enabled = true;
        skillTrackingId = TrackingData.GetInstance().GetNextSkillId();
        // TurnOffCollider runs by name after 0.2 seconds, so only entries in that window count.
        Invoke("TurnOffCollider", 0.2f);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // Only a strictly larger count replaces the record, so three hits against a record of 3
        // change nothing.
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
                cachedEnemy.Hit(damage, Vector2.zero, cachedEnemy.transform.position, SkillType.ELECTRIC, false, false, skillTrackingId);
                StatEvents.ON_DAMAGE_DEALT_BY_SKILLS.Raise(damage);
                totalHit++;
            }
        }
    }
}
