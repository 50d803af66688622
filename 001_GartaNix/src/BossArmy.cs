/*
 * A boss that holds back part of its life as a pool of enemies from AddEnemy(1, ...). InitBoss
 * splits the scaled budget between the boss and that pool. Each time Hit drops the life ratio
 * below the next step, GenerateT1 spawns a fan of those enemies around the boss. The split
 * bookkeeping is kept in static fields, so every army boss shares it, and a fresh InitBoss resets
 * it.
 */
using UnityEngine;

public class BossArmy : Boss
{
    /// <summary>
    /// These fields are shared by all army bosses. Only the non-overridden InitBoss path resets the
    /// counts, while t1Hp is recomputed on every InitBoss.
    /// </summary>
    protected static double t1Hp;
    protected static double t1TotalHp;
    protected static int t1CountTotal;
    protected static int thresholdCount;
    protected static int t1CountPerSplit;

    protected override void Awake()
    {
        base.Awake();
        Type = BossType.ARMY;
    }

    public override void InitBoss(double overridedHp = -1f, double originalLife = -1f)
    {
        base.InitBoss(overridedHp, originalLife);

        // The boss is left DEAD so Hit ignores damage until InitSize sets MOVING.
        State = EnemyState.DEAD;

        var damagePerHit = towerConfig.GetAttDamageAppliedByMinSpeed(SpawnManager.Instance.CurrentWave + 1);
        t1Hp = damagePerHit * enemyConfig.GetHit(1) * PrestigeManager.Instance.DifficultyFactor * enemyConfig.BossArmy.NormalEnemyHpRate;

        if (overridedHp < 0)
        {
            hit = waveConfig.GetWaveTotalHit(SpawnManager.Instance.CurrentWave + 1);
            damagePerHit = towerConfig.GetAttDamageAppliedByMinSpeed(SpawnManager.Instance.CurrentWave + 1);
            life = totalLife * enemyConfig.BossArmy.HpFactor;
            
            SpawnManager.Instance.BossHp = life;
            
            // Example: a life of 1000 with ReservedForNormal at 0.2 puts 200 into the enemy pool
            // and leaves the boss 800.
            t1TotalHp = life * enemyConfig.BossArmy.ReservedForNormal;
            life = life * (1f - enemyConfig.BossArmy.ReservedForNormal);
            
            CurrentLife = life;
            
            // The count is truncated. A pool of 200 with t1Hp at 30 gives 6 enemies, and the
            // leftover 20 life is dropped.
            t1CountTotal = (int)(t1TotalHp / t1Hp);
            
            // Number of splits over the fight; a threshold of 0.25 gives 4 splits, and the count
            // per split is the total divided by that, truncated; the last split adds the rest.
            thresholdCount = Mathf.CeilToInt(1f / enemyConfig.BossArmy.SplitThreshold);
            t1CountPerSplit = t1CountTotal / thresholdCount;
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
        else
        {
            // Split Boss
            double ratio = CurrentLife / OriginalLife;
            // With four steps of 0.25, the checks fall at ratios 1, 0.75, 0.5 and 0.25, so the
            // first damaging hit already splits. Only one step is used per hit, even when a big
            // hit crosses several steps.
            if (ratio < thresholdCount * enemyConfig.BossArmy.SplitThreshold)
            {
                thresholdCount -= 1;
                GenerateT1();
            }
        }
    }

    protected void GenerateT1()
    {
        float distanceFromCenter = 1.25f;
        Vector2 dir = Vector2.right;
        // thresholdCount is decremented before this call, so 0 marks the last split, and that
        // split adds the remainder. Example: 10 enemies over 4 splits spawn 2, 2, 2 and then 4.
        int batch = thresholdCount > 0 ? t1CountPerSplit : t1CountPerSplit + t1CountTotal % Mathf.CeilToInt(1f / enemyConfig.BossArmy.SplitThreshold);
        // The batch is spread across 180 degrees, starting from Vector2.right at a radius of 1.25.
        // A batch of 4 places them 60 degrees apart.
        var angleDelta = 180f / (batch - 1);
        for (int i = 0; i < batch; i++)
        {
            Vector3 pos = (Vector3)this.transform.position + (Vector3)dir * distanceFromCenter;
            var newEnemy = SpawnManager.Instance.AddEnemy(1, t1Hp);
            newEnemy.transform.position = pos;
            newEnemy.InitSize();

            dir = dir.RotateDeg(-angleDelta);
        }
    }
}
