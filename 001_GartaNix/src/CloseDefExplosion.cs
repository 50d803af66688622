/*
 * Pooled hit counter for a close-range skill object. Spawn activates it and zeroes the count, and
 * each enemy-tagged collider with an Enemy component that enters its trigger raises the
 * skill-damage event with the tower's current total DPS and adds one hit. SetAvailable then saves
 * the count as the profile record before deactivating.
 */
using UnityEngine;
using ElraLix;

public class CloseDefExplosion : PoolableObject
{
    [SerializeField] private SkillConfig skillConfig;

    private int totalHit;
    private int skillTrackingId;

    void Start()
    {
    }

    void Update()
    {
    }

    void Explode()
    {
    }

    public override bool IsAvailable()
    {
        return !gameObject.activeSelf;
    }

    public override void SetAvailable()
    {
        // Only raises the stored record: 7 hits against a record of 5 stores 7, while 3 hits
        // leaves 5.
        if(totalHit > ProfileManager.Instance.userProfile.Stats.MaxEnemiesHitInOneAction)
        {
            ProfileManager.Instance.userProfile.Stats.MaxEnemiesHitInOneAction = totalHit;
        }
        gameObject.SetActive(false);
    }

    public override void Spawn()
    {
        gameObject.SetActive(true);
        totalHit = 0;
        skillTrackingId = TrackingData.GetInstance().GetNextSkillId();
    }

    private Enemy cachedEnemy;
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("EnemyTag"))
        {
            cachedEnemy = other.GetComponent<Enemy>();
            if(cachedEnemy)
            {
                StatEvents.ON_DAMAGE_DEALT_BY_SKILLS.Raise(TowerManager.Instance.CurrentTotalDPS);
                totalHit++;
            }
            
        }
    }
}
