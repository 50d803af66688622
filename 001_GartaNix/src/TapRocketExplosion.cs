/*
 * Self-removing tap rocket blast that hits each enemy tagged EnemyTag that enters its 2D trigger.
 * Each enable gets a new tap tracking id and resets the hit count to zero. On disable, that count
 * updates both the profile's per-tap record and its per-action hit record, each only when the
 * count is higher than the stored record.
 */
using UnityEngine;

public class TapRocketExplosion : AutoKillObject
{
    [SerializeField] private TapConfig tapConfig;

    private int totalHit = 0;
    private int skillTrackingId = 0;

    private Enemy cachedEnemy;

    protected override void OnDisable()
    {
        base.OnDisable();

        if (totalHit > ProfileManager.Instance.userProfile.Stats.MaxEnemiesHitInOneTap)
        {
            ProfileManager.Instance.userProfile.Stats.MaxEnemiesHitInOneTap = totalHit;
        }

        if (totalHit > ProfileManager.Instance.userProfile.Stats.MaxEnemiesHitInOneAction)
        {
            ProfileManager.Instance.userProfile.Stats.MaxEnemiesHitInOneAction = totalHit;
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        totalHit = 0;
        skillTrackingId = TrackingData.GetInstance().GetNextTapId();
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("EnemyTag"))
        {
            cachedEnemy = other.GetComponent<Enemy>();

            if (cachedEnemy)
            {
                // Damage is worked out at each hit from the current total DPS. For example, 50 DPS
                // with a factor of 0.01 gives 0.5, which is then raised to the floor of 1.
                double damage = TowerManager.Instance.CurrentTotalDPS * tapConfig.RocketDamageFactor;
                if (damage < 1) damage = 1;

                cachedEnemy.Hit(damage, Vector2.zero, cachedEnemy.transform.position, SkillType.NONE, true, false, skillTrackingId);
                ActionExt.Raise(StatEvents.ON_DAMAGE_DEALT_BY_TAPS, damage);
                ++totalHit;
            }
        }
    }
}
