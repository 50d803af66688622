/*
 * Moves a projectile from a launch point toward an optional Enemy and applies its damage through
 * Enemy.Hit when it reaches the target, touches a matching enemy trigger, or leaves the play
 * bounds. Shoot sets the launch data after spawning, Update steers and checks arrival each frame,
 * and OnDisable spawns a burst explosion for BURST shots.
 */
using ElraLix;
using UnityEngine;

public class Bullet : MonoBehaviour
{
    /// <summary>
    /// Scales the unit travel direction into the knockback vector passed to every Hit call.
    /// </summary>
    private const float REPULSE_FORCE = 0.4f;

    [SerializeField] private GameObject prefabBurstRocketVfx;
    [SerializeField] private float speed;
    [SerializeField] private float maxX;
    [SerializeField] private float maxY;
    [SerializeField] private GameObject criticalHalo;
    [SerializeField] private TrailRenderer trailRenderer;
    [SerializeField] private Enemy target;
    
    private Vector3 from;
    private Vector3 direction;
    private double damage;
    private SkillType skillType;
    private int skillTrackingId;
    private bool isCritical;
    private float displayTimer;
    private Enemy cachedEnemy;

    private void Update()
    {
        UpdateDisplay();
        // A targeted shot that flies out of bounds still deals its damage to the target, while an
        // untargeted shot just vanishes.
        if (transform.position.y > maxY || transform.position.x < -maxX || transform.position.x > maxX)
        {
            if (target != null)
            {
                target.Hit(damage, direction * REPULSE_FORCE, transform.position, skillType,
                    false, isCritical, skillTrackingId);
            }

            gameObject.Kill();
            return;
        }

        if (target != null)
        {
            // The direction is recomputed each frame from the launch point, not from the bullet's
            // current position, toward where the target is now.
            direction = (target.transform.position - from).normalized;
        }

        transform.AddPosition(direction * speed * Time.deltaTime);
        if (target == null)
        {
            return;
        }

        // Arrival compares distances from the launch point. With from at (0,0) and a target at
        // (0,3), dSqrToTarget is 9, so once the bullet has travelled 3 units dSqrCurrent reaches 9
        // and the hit fires. Passing above the target's y also counts as arrival.
        var dSqrToTarget = (from - target.transform.position).sqrMagnitude;
        var dSqrCurrent = (transform.position - from).sqrMagnitude;
        
        if (dSqrCurrent >= dSqrToTarget || transform.position.y > target.transform.position.y)
        {
            // The bullet must have left its start point, so a target sitting exactly at from (both
            // squares 0) is not hit while there has been no movement.
            if (transform.position != from && target != null)
            {
                // Snaps onto the target so the hit point reported to Hit is the enemy's position.
                transform.position = target.transform.position;
                target.Hit(damage, direction * REPULSE_FORCE, transform.position, skillType,
                    false, isCritical, skillTrackingId);
                gameObject.Kill();
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("EnemyTag"))
        {
            cachedEnemy = other.GetComponent<Enemy>();
            // Only the assigned target takes damage, or any enemy when there is no target; other
            // enemies in the path are passed through.
            if (cachedEnemy == target || target == null)
            {
                cachedEnemy.Hit(damage, direction * REPULSE_FORCE, transform.position, skillType,
                    false, isCritical, skillTrackingId);
                gameObject.Kill();
            }
        }
    }

    protected void OnEnable()
    {
        // Clearing the trail on enable and on disable keeps a reactivated object from drawing a
        // streak from its previous position.
        if (trailRenderer)
        {
            trailRenderer.Clear();
        }
    }

    protected void OnDisable()
    {
        // OnDisable runs whenever the object is deactivated or destroyed, so a BURST bullet spawns
        // its explosion, with the same damage, however its flight ended.
        if (skillType == SkillType.BURST)
        {
            var explosion = prefabBurstRocketVfx.Spawn().GetComponent<BurstRocketExplosion>();
            explosion.transform.position = transform.position;
            explosion.Init(damage);
        }

        if (trailRenderer)
        {
            trailRenderer.Clear();
        }
    }

    /// <summary>
    /// Call right after spawning. A null target leaves direction at its current value, so the
    /// bullet flies in a straight line.
    /// </summary>
    public void Shoot(Vector3 from, Enemy target, double damage, SkillType skillType, bool isCritical, int skillTrackingId=0)
    {
        this.from = from;
        this.target = target;
        transform.position = from;
        this.damage = damage;
        this.skillType = skillType;
        this.isCritical = isCritical;
        this.skillTrackingId = skillTrackingId;
    }

    private void UpdateDisplay()
    {
    }
}
