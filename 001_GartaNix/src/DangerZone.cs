/*
 * Tracks enemies inside this zone's trigger and drives the animator blend from the nearest one's
 * height above the zone. When a tracked enemy drops below the zone's y position, it calls ReachEnd
 * on that enemy, sets the activate flag and stops detecting. Detection resumes with an emptied
 * list on wave start or revive. Bombs, healers and care packages are never tracked. Each tracked
 * enemy's OnDead handler removes it when it dies.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class DangerZone : MonoBehaviour
{
    bool canDetectEnemy = false;
    const string STRING_BLEND = "Blend";
    const string ACTIVATE_BOOL = "ActivateBool";
    const int spriteSize = 800;
    const int pixelPerUnit = 100;

    [SerializeField] Transform shield;

    List<Enemy> pendingEnemies = new List<Enemy>();

    Animator animator;
    BoxCollider2D collider;

    void Awake()
    {
        animator = GetComponent<Animator>();
        collider = GetComponent<BoxCollider2D>();
    }

    void Start()
    {
        // Subscribed in Start and removed in OnDestroy, so the handlers live as long as the
        // object.
        GameEvents.ON_WAVE_START += EnemySpawnerOnRestart;
        GameEvents.ON_WAVE_REVIVE += OnWaveRevive;
    }

    void OnDestroy()
    {
        GameEvents.ON_WAVE_START -= EnemySpawnerOnRestart;
        GameEvents.ON_WAVE_REVIVE -= OnWaveRevive;
    }

    void Update()
    {
        if (!canDetectEnemy)
            return;

        // With no live pending enemy, the distance stays at float.MaxValue and the blend receives
        // a very large value.
        float minDistToReveal = float.MaxValue;
        if (pendingEnemies.Count > 0)
        {
            for (int i = 0; i < pendingEnemies.Count; i++)
            {
                if (pendingEnemies[i].IsDead)
                    continue;
                // Only the vertical offset counts. A negative value means the enemy is below the
                // zone's pivot.
                var dist = pendingEnemies[i].transform.position.y - transform.position.y;
                if (dist < minDistToReveal)
                {
                    minDistToReveal = dist;
                    if (dist < 0f)
                    {
                        minDistToReveal = 0f;
                        pendingEnemies[i].ReachEnd();
                        canDetectEnemy = false;
                        animator.SetBool(ACTIVATE_BOOL, true);
                        // Only one enemy triggers per detection period, and detection stays off
                        // until the next wave start or revive.
                        break;
                    }
                }
            }
        }

        // Normalises by the collider height: an enemy 2 units above the zone with a collider 4
        // units tall gives a blend of 0.5.
        animator.SetFloat(STRING_BLEND, minDistToReveal / this.collider.size.y);
    }

    /// <summary>
    /// The restart flag is ignored, so a restart and a new wave reset the zone in the same way.
    /// </summary>
    void EnemySpawnerOnRestart(bool isRestart)
    {
        pendingEnemies.Clear();
        canDetectEnemy = true;
    }

    void OnWaveRevive()
    {
        pendingEnemies.Clear();
        canDetectEnemy = true;
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("EnemyTag"))
        {
            var enemy = collision.GetComponent<Enemy>();

            // These enemy types are never tracked, so they can never trigger ReachEnd here.
            if (enemy is BossBoomBomb || enemy is BossHealedHealer || enemy is CarePackageItem)
                return;

            // The OnDead subscription lets a dead enemy leave the list even if it never exits the
            // trigger.
            enemy.OnDead += EnemyOnDead;
            pendingEnemies.Add(enemy);
        }
    }

    void EnemyOnDead(Enemy e)
    {
        RemoveEnemy(e);
    }

    void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("EnemyTag"))
        {
            var enemy = collision.GetComponent<Enemy>();

            if (enemy is BossBoomBomb || enemy is BossHealedHealer || enemy is CarePackageItem)
                return;

            RemoveEnemy(enemy);
        }
    }

    /// <summary>
    /// RemoveEnemy both unsubscribes the handler and drops the enemy from the list, so an enemy
    /// that exits or dies stops being tracked.
    /// </summary>
    void RemoveEnemy(Enemy enemy)
    {
        enemy.OnDead -= EnemyOnDead;
        pendingEnemies.Remove(enemy);
    }
}
