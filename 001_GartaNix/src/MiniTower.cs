/*
 * Runs an allied turret that, on a reload timer, picks the nearest living enemy in range, swings
 * its cannon toward it and fires a Bullet tagged ALLY. Speed and damage are recomputed every frame
 * from the SkillConfig and the owning Tower, so changes to either apply to the next shot. The id
 * set by SetSkillTrackingId goes to every bullet.
 */
using GartaNix;
using ElraLix;
using ElraLix.Tweens;
using UnityEngine;

public class MiniTower : MonoBehaviour
{
    [SerializeField] private GameObject vfx_tower_skill_fleetSpawn;
    [SerializeField] private SkillConfig skillConfig;
    [SerializeField] private Transform bulletPoint;
    [SerializeField] private Transform canonTr;
    [SerializeField] private Animator animator;
    [SerializeField] private Tower tower;
    [SerializeField] private float range = 6.5f;
    
    private Enemy closestEnemy;
    private double speed;
    private double damage;
    private float currentReloadTime;
    [SerializeField] private GameObject prefabBullet;
    private int skillTrackingId;

    private Collider2D[] cachedRaycasts;

    private void Awake()
    {
        // Spawns the fleet VFX once, as a child of this tower, on awake.
        Instantiate(vfx_tower_skill_fleetSpawn, transform);
    }

    protected void Update()
    {
        speed = skillConfig.AllySpeed;
        // With AllyDamageFactor 1, tower damage 20, tower speed 1 and AllySpeed 2, damage is 0.5 *
        // 1 * 20 / 1 * 2 = 20.
        damage = 0.5 * skillConfig.AllyDamageFactor * tower.damage / tower.speed * speed;

        currentReloadTime += Time.deltaTime;
        // AllySpeed serves as the reload time in seconds. The timer keeps growing while no target
        // is found, so the first enemy to enter range is shot at once.
        if (currentReloadTime > speed && DetectTarget())
        {
            currentReloadTime = 0f;
            closestEnemy.PreHit(damage, false);
            Firing(damage);
            // Added after Firing's aim tween, this returns the cannon to zero rotation; its last
            // float argument is floored at 0.5.
            TweenManager.Instance.DoRotationTween(EaseFunction.Linear, canonTr.gameObject,
                Quaternion.Euler(0, 0, 0), 0.1f, Mathf.Max((float)speed, 0.5f), true);
        }
    }

    private bool DetectTarget()
    {
        var foundTarget = false;
        // Only colliders on the EnemyMask layer within range are considered. The nearest one is
        // chosen by squared distance, skipping colliders without an Enemy component and dead
        // enemies.
        cachedRaycasts = Physics2D.OverlapCircleAll(transform.position, range,
            GraphicsHelper.GetLayerMask("EnemyMask"));
        closestEnemy = null;
        var closestDistanceSqr = float.MaxValue;
        for (var i = 0; i < cachedRaycasts.Length; i++)
        {
            var enemy = cachedRaycasts[i].GetComponent<Enemy>();
            if (enemy == null || enemy.IsDead)
            {
                continue;
            }

            var distSqr = (enemy.transform.position - transform.position).sqrMagnitude;
            if (distSqr < closestDistanceSqr)
            {
                closestDistanceSqr = distSqr;
                closestEnemy = enemy;
            }
        }

        // closestEnemy stays null when nothing qualified, which makes the method return false.
        if (closestEnemy != null && !closestEnemy.IsDead)
        {
            foundTarget = true;
        }

        return foundTarget;
    }

    private void Firing(double dmg)
    {
        // Clears running cannon tweens so the new aim replaces any return-to-rest rotation still
        // in progress.
        TweenManager.Instance.ClearTweens(canonTr.gameObject);
        var angle = Mathf.Atan2(
            closestEnemy.transform.position.y - transform.position.y,
            closestEnemy.transform.position.x - transform.position.x
        );
        // Atan2 gives radians, and 360 * angle / 2 / PI converts them to degrees. The -90 offset
        // means a target straight above gives zero rotation and one straight to the right gives
        // -90.
        TweenManager.Instance.DoRotationTween(EaseFunction.Linear, canonTr.gameObject,
            Quaternion.Euler(0, 0, -90 + 360 * angle / 2 / Mathf.PI), (float)speed * 0.25f, 0f, true);
        if (animator.gameObject.activeSelf)
        {
            animator.SetTrigger("ShootTrigger");
        }
        
        StatEvents.ON_DAMAGE_DEALT_BY_TOWERS.Raise(dmg);
        ShootBullet(bulletPoint.position, dmg, closestEnemy, prefabBullet);
        SoundMgr.Instance.PlaySFX(SoundDefine.ID.AP_TOWER_SKILL_ALLY);
    }

    public void ShootBullet(Vector3 startPos, double damage, Enemy target, GameObject toBeSpawned)
    {
        // A spawned object without a Bullet component is left unfired.
        var bullet = toBeSpawned.Spawn().GetComponent<Bullet>();
        if (bullet != null)
        {
            bullet.Shoot(startPos, target, damage, SkillType.ALLY, false, skillTrackingId);
        }
    }

    public void SetSkillTrackingId(int value)
    {
        Utility.Log("MiniTower SetSkillTrackingId = " + value);
        skillTrackingId = value;
    }
}
