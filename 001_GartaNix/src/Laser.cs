/*
 * Tower laser beam that hits each enemy tagged EnemyTag that its 2D trigger touches, using the
 * damage passed to Setup. Each enable starts a new activation with a fresh skill tracking id and a
 * zero hit count. Each disable writes that count into the profile's record of most enemies hit in
 * one action, but only when the count beats the record.
 */
using UnityEngine;

public class Laser : MonoBehaviour
{
    [SerializeField] private Tower tower;
    [SerializeField] private SkillConfig skillConfig;
    [SerializeField] private GameObject vfx_tower_skill_laserBeam_prefab;

    private int skillTrackingId = 0;
    private int totalHit = 0;
    public double damage;
    private Enemy cachedEnemy;

    private void Awake()
    {
        // The beam visual is spawned once as a child, so it moves with this object and is shown
        // and hidden with it.
        Instantiate(vfx_tower_skill_laserBeam_prefab, transform);
    }

    private void OnEnable()
    {
        totalHit = 0;
        skillTrackingId = TrackingData.GetInstance().GetNextSkillId();
    }

    private void OnDisable()
    {
        if (totalHit > ProfileManager.Instance.userProfile.Stats.MaxEnemiesHitInOneAction)
        {
            ProfileManager.Instance.userProfile.Stats.MaxEnemiesHitInOneAction = totalHit;
        }
    }

    public void Setup(double dmg)
    {
        damage = dmg;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("EnemyTag"))
        {
            cachedEnemy = other.GetComponent<Enemy>();

            double totalDamage = tower.damage * skillConfig.LaserDamageFactor;
            if (cachedEnemy)
            {
                cachedEnemy.Hit(damage, Vector2.zero, cachedEnemy.transform.position, SkillType.LASER, false, false, skillTrackingId);
                ++totalHit;
                // This event is raised only after a hit lands, so the skill damage stat gets one
                // event for each enemy struck.
                ActionExt.Raise(StatEvents.ON_DAMAGE_DEALT_BY_SKILLS, totalDamage);
            }
        }
    }
}
