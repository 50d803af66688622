/*
 * A boss that holds back part of its HP pool as simple enemies and releases them in batches as its
 * health falls past split thresholds. InitBoss divides the pool between the boss's own life and
 * the minions and works out the batch sizes. Hit subtracts damage and, on crossing a threshold,
 * starts GenerateT1. GenerateT1 spawns that batch through SpawnManager over several frames. The
 * sizing values are static, so all BossSimple instances share them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BossSimple : Boss
{
    protected static double t1Hp;
    protected static double t1TotalHp;
    protected static int t1CountTotal;
    protected static int thresholdCount;
    protected static int t1CountPerSplit;

    protected override void Awake()
    {
        base.Awake();
        Type = BossType.SIMPLE;
    }

    public override void InitBoss(double overridedHp = -1, double originalLife = -1)
    {
        base.InitBoss(overridedHp, originalLife);
        State = EnemyState.DEAD;

        double attackDamage = towerConfig.GetAttDamageAppliedByMinSpeed(SpawnManager.Instance.CurrentWave + 1);
        // Each minion's HP is worked out on both init paths, including a restore with an HP
        // override.
        t1Hp = attackDamage * enemyConfig.GetHit((int)EnemyType.SIMPLE) * PrestigeManager.Instance.DifficultyFactor * enemyConfig.BossSimple.NormalEnemyHpRate;

        if (overridedHp < 0)
        {
            hit = waveConfig.GetWaveTotalHit(SpawnManager.Instance.CurrentWave + 1);
            attackDamage = towerConfig.GetAttDamageAppliedByMinSpeed(SpawnManager.Instance.CurrentWave + 1);

            life = totalLife * enemyConfig.BossSimple.HpFactor;
            // SpawnManager receives the full pool, before part of it is reserved for minions.
            SpawnManager.Instance.BossHp = life;

            // For example, a pool of 1000 with a reserve of 0.2 gives 200 for minions and leaves
            // 800 as the boss's own life.
            t1TotalHp = life * enemyConfig.BossSimple.ReservedForNormal;
            life = life * (1 - enemyConfig.BossSimple.ReservedForNormal);
            CurrentLife = life;

            // Truncated, so 200 / 30 gives 6 minions and the leftover HP is never spawned.
            t1CountTotal = (int)(t1TotalHp / t1Hp);

            // Rounds up, unlike BossHealed's truncation: a threshold of 0.3 gives 4 splits.
            thresholdCount = Mathf.CeilToInt(1f / enemyConfig.BossSimple.SplitThreshold);
            // Integer division leaves a remainder, e.g. 7 minions over 4 splits gives 1 per
            // split; the last split releases the 3 left over with its own.
            t1CountPerSplit = t1CountTotal / thresholdCount;
        }
        else
        {
            CurrentLife = overridedHp;
            if (originalLife > 0f)
            {
                life = originalLife;
            }
        }

        InitValues();
        InitSpeed();
    }

    public override void Hit(double damage, Vector2 repulseForce, Vector3 hitPos, SkillType skillType = SkillType.NONE, bool isTap = false, bool isCritical = false, int skillTrackingId = 0)
    {
        if (State == EnemyState.REACHED_END || State == EnemyState.DEAD)
            return;

        var hitVfx = isCritical ? prefabHitCriticalVfx.Spawn() : prefabHitVfx.Spawn();
        hitVfx.transform.position = hitPos;
        if (isCritical)
            damage *= 2;
        // The damage taken from the hit bucket is the doubled amount when the hit is critical.
        hitBucket.Remove(damage);

        if (damage >= CurrentLife)
            TrackingGameEvents.ON_ENEMY_HIT.Raise(damage, true, skillType, isTap, skillTrackingId);
        else
            TrackingGameEvents.ON_ENEMY_HIT.Raise(damage, false, skillType, isTap, skillTrackingId);

        AddReward(damage, isCritical);
        ResizeBoss();
        CurrentLife -= damage;
        // A remainder between 0 and 1 becomes 1, so the boss survives with whole HP.
        if (CurrentLife <= 0)
            CurrentLife = 0;
        else if (CurrentLife > 0 && CurrentLife < 1)
            CurrentLife = 1;

        txtHp.text = LargeNumberDisplayer.NumberToString(CurrentLife > 0 && CurrentLife < 1 ? 1 : CurrentLife);
        if (animator.gameObject.activeSelf)
            animator.SetTrigger("HitTrigger");
        SoundMgr.Instance.PlaySFX(SoundDefine.ID.AP_ENEMY_HIT);

        if (CurrentLife <= 0)
        {
            OnDeath();
        }
        else
        {
            double percent = CurrentLife / OriginalLife;
            // Checks the fraction of OriginalLife that remains. Only one split is handled per hit,
            // and each crossed split decrements the shared count before the coroutine starts.
            if (percent < thresholdCount * enemyConfig.BossSimple.SplitThreshold)
            {
                thresholdCount--;
                StartCoroutine(GenerateT1());
            }
        }
    }

    protected IEnumerator GenerateT1()
    {
        float radius = 2f;
        int count = 0;
        WaitForEndOfFrame eof = new WaitForEndOfFrame();
        // The count has already been decremented by the time this runs, so 0 marks the last split.
        // That split adds the remainder, recomputed from the config rather than from the
        // decremented count.
        int batch = thresholdCount > 0 ? t1CountPerSplit : t1CountPerSplit + t1CountTotal % Mathf.CeilToInt(1f / enemyConfig.BossSimple.SplitThreshold);
        for (int i = 0; i < batch; i++)
        {
            // Each minion is placed at a random point within 2 units of the boss.
            var releasePos = transform.position + (Vector3)UnityEngine.Random.insideUnitCircle * radius;
            var newInstance = SpawnManager.Instance.AddEnemy((int)EnemyType.SIMPLE, t1Hp);
            newInstance.transform.position = releasePos;
            newInstance.InitSize();
            count++;
            // Yields after every sixth spawn, spreading a large batch across frames.
            if (count > 5)
            {
                count = 0;
                yield return eof;
            }
        }
    }
}
