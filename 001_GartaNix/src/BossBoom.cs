/*
 * A boss that keeps surrounding itself with rings of orbiting bombs once it has moved down far
 * enough. Destroying a bomb makes the bomb call HitByBomb, which damages this boss. InitBoss sets
 * the life and the per-bomb damage, then starts GenerateBombs, which spawns bombs only while the
 * boss is MOVING. Both PreHit and Hit divide incoming damage by DamageDeductionFactor, so the
 * queued hit-bucket entries match.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BossBoom : Boss
{
    /// <summary>
    /// This field is shared across BossBoom instances and keeps its last value when InitBoss runs
    /// with an overridden hp.
    /// </summary>
    private static double damageDealtByBomb;
    [SerializeField]
    private GameObject prefabBomb;
    public List<BossBoomBomb> BombList = new List<BossBoomBomb>();

    protected override void Awake()
    {
        base.Awake();
        Type = BossType.BOOM;
    }
    /// <summary>
    /// Kills every bomb that is still alive so none outlive the boss, then empties the list.
    /// </summary>
    protected override void OnDisable()
    {
        base.OnDisable();

        State = EnemyState.DEAD;
        for (int i = 0; i < BombList.Count; i++)
        {
            if (BombList[i] != null && !BombList[i].IsDead)
            {
                BombList[i].gameObject.Kill();
            }
        }
        BombList.Clear();
        gameObject.SetActive(false);
    }


    public void HitByBomb()
    {
        // Hit divides by DamageDeductionFactor again, so the two cancel and the boss loses exactly
        // damageDealtByBomb.
        Hit(damageDealtByBomb * enemyConfig.BossBoom.DamageDeductionFactor, Vector3.zero, this.transform.position);
    }
    public override void InitBoss(double overridedHp = -1f, double originalLife = -1f)
    {
        base.InitBoss(overridedHp, originalLife);

        State = EnemyState.DEAD;
        BombList.Clear();

        if (overridedHp < 0)
        {
            var damagePerHit = towerConfig.GetAttDamageAppliedByMinSpeed(SpawnManager.Instance.CurrentWave + 1);
            hit = waveConfig.GetWaveTotalHit(SpawnManager.Instance.CurrentWave + 1);
            life = totalLife * enemyConfig.BossBoom.HpFactor;
            CurrentLife = life;
            
            SpawnManager.Instance.BossHp = life;

            // Each bomb's damage is a fixed share of the starting life. With a BombDamageFactor of
            // 0.1, ten bomb kills take a fresh boss from full life to zero.
            damageDealtByBomb = life * enemyConfig.BossBoom.BombDamageFactor;
        }
        else
        {
            CurrentLife = overridedHp;
            if (originalLife > 0)
            {
                life = originalLife;
            }
        }

        InitValues();
        InitSpeed();

        StartCoroutine(GenerateBombs());
    }

    public override void PreHit(double damage, bool isCritical = false)
    {
        if (IsDead)
        {
            return;
        }
        isCriticalHit = isCritical;
        if (isCriticalHit)
        {
            damage *= 2;
        }
        // This must match Hit's scaling exactly, because Hit removes the bucket entry by its
        // value.
        damage /= enemyConfig.BossBoom.DamageDeductionFactor;
        hitBucket.Add(damage);
    }

    public override void Hit(double damage, Vector2 repulseForce, Vector3 hitPos, SkillType skillType = SkillType.NONE, bool isTap = false, bool isCritical = false, int skillTrackingId = 0)
    {
        if (State == EnemyState.REACHED_END || State == EnemyState.DEAD)
        {
            return;
        }
        GameObject hitVfx = isCritical ? prefabHitCriticalVfx.Spawn() : prefabHitVfx.Spawn();
        hitVfx.transform.position = hitPos;

        if (isCritical)
        {
            damage *= 2;
        }
        
        damage /= enemyConfig.BossBoom.DamageDeductionFactor;

        hitBucket.Remove(damage);

        if (damage >= CurrentLife)
        {
            TrackingGameEvents.ON_ENEMY_HIT.Raise(damage, true, skillType, isTap, skillTrackingId);
        }
        else
        {
            TrackingGameEvents.ON_ENEMY_HIT.Raise(damage, false, skillType, isTap, skillTrackingId);
        }

        AddReward(damage, isCritical);
        ResizeBoss();

        CurrentLife -= damage;

        if (CurrentLife <= 0)
        {
            CurrentLife = 0;
        }
        else if (CurrentLife > 0 && CurrentLife < 1)
        {
            CurrentLife = 1;
        }

        txtHp.text = LargeNumberDisplayer.NumberToString(CurrentLife > 0 && CurrentLife < 1 ? 1 : CurrentLife);

        if (animator.gameObject.activeSelf)
        {
            animator.SetTrigger("HitTrigger");
        }

        SoundMgr.Instance.PlaySFX(SoundDefine.ID.AP_ENEMY_HIT);

        if (CurrentLife <= 0)
        {
            OnDeath();
        }
    }

    protected IEnumerator GenerateBombs()
    {
        // The two-second wait and the y > 4 loop hold back the first ring until the boss's y has
        // dropped to 4 or below.
        yield return DelayUtils.Scaled.WAIT_TWO_SEC;

        var spawnDelay = new WaitForSeconds(enemyConfig.BossBoom.BombAppearInterval);

        while (transform.position.y > 4.0f)
        {
            yield return null;
        }

        // If InitSize has not set MOVING by the time this loop is reached, the coroutine ends
        // without spawning any bombs. The loop also stops as soon as the boss leaves MOVING.
        while (State == EnemyState.MOVING)
        {
            Vector2 dir = UnityEngine.Random.insideUnitCircle.normalized;
            // One direction is drawn per ring, so all bombs in a ring orbit the same way.
            bool isClockwise = UnityEngine.Random.Range(0f, 1f) < 0.5f ? true : false;
            for (int i = 0; i < enemyConfig.BossBoom.BombCount; i++)
            {
                float distanceFromCenter = 1.25f;
                var boomBomb = prefabBomb.Spawn().GetComponent<BossBoomBomb>();
                boomBomb.InitBoss();
                boomBomb.InitSize();
                boomBomb.Setup(this, isClockwise);
                boomBomb.transform.position =
                    this.transform.position + (Vector3)dir * distanceFromCenter;
                // Parenting makes the bombs follow the boss, and BossBoomBomb.Move orbits each
                // bomb around this parent's position.
                boomBomb.transform.parent = this.transform.transform;

                // The bombs are spaced evenly. A BombCount of 4 places them 90 degrees apart on a
                // radius of 1.25.
                dir = dir.RotateDeg(360f / enemyConfig.BossBoom.BombCount);
                BombList.Add(boomBomb);
            }
            yield return spawnDelay;
        }
    }
}
