/*
 * A boss that spawns a ring of healer minions around itself each time its health drops past
 * another fixed fraction of its original life. InitBoss works out the boss's life, the amount
 * restored per heal and how many thresholds remain. Hit subtracts damage and checks the next
 * threshold, and GenerateHealers places the healers and parents them to the boss. Each healer
 * calls GiveHp on a timer. OnDisable kills any healers still alive. The heal amount and threshold
 * count are static, so all BossHealed instances share them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BossHealed : Boss
{
    /// <summary>
    /// Set only by a fresh InitBoss (no HP override). A restored boss keeps whatever an earlier
    /// init left here.
    /// </summary>
    protected static double hpToBeHealed;
    /// <summary>
    /// Counts the thresholds not yet crossed. The cast truncates: a threshold of 0.25 gives 4, and
    /// 0.3 gives 3.33, so 3.
    /// </summary>
    protected static int thresholdCount;

    [SerializeField] GameObject prefabHealer;
    /// <summary>
    /// Filled by GenerateHealers and emptied by InitBoss and OnDisable.
    /// </summary>
    public List<BossHealedHealer> HealerList = new List<BossHealedHealer>();

    WaitForSeconds disappearDelay;

    protected override void Awake()
    {
        base.Awake();
        Type = BossType.HEALED;
    }

    protected override void Start()
    {
        base.Start();
        disappearDelay = new WaitForSeconds(enemyConfig.BossBoom.BombAliveTime);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // Setting DEAD first makes Hit ignore any damage that arrives while the boss shuts down.
        State = EnemyState.DEAD;
        for (int i = 0; i < HealerList.Count; i++)
        {
            // The null and IsDead checks skip healers that are already gone, so only living ones
            // are killed.
            if (HealerList[i] != null && !HealerList[i].IsDead)
            {
                HealerList[i].gameObject.Kill();
            }
        }
        HealerList.Clear();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Called by each living healer once per interval. For example, with life 1000 and a healing
    /// rate of 0.05, each call adds 50, so 980 would become 1030 and is clamped back to 1000.
    /// </summary>
    public void GiveHp()
    {
        CurrentLife += hpToBeHealed;
        if (CurrentLife > life)
            CurrentLife = life;
    }

    public override void InitBoss(double overridedHp = -1, double originalLife = -1)
    {
        base.InitBoss(overridedHp, originalLife);
        State = EnemyState.DEAD;
        HealerList.Clear();

        // A negative overridedHp means a fresh spawn, with stats derived from the next wave
        // (CurrentWave + 1).
        if (overridedHp < 0)
        {
            double attackDamage = towerConfig.GetAttDamageAppliedByMinSpeed(SpawnManager.Instance.CurrentWave + 1);
            hit = waveConfig.GetWaveTotalHit(SpawnManager.Instance.CurrentWave + 1);
            life = totalLife * enemyConfig.BossHealed.HpFactor;
            CurrentLife = life;
            SpawnManager.Instance.BossHp = life;

            // The heal amount comes from the full life, so each heal restores the same fixed slice
            // of it.
            hpToBeHealed = life * enemyConfig.BossHealed.HealerHealingRate;
            thresholdCount = (int)(1f / enemyConfig.BossHealed.ThresholdToSpawnHealer);
        }
        else
        {
            // The restore path keeps the given current HP and replaces life only when a positive
            // originalLife is passed.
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

        // A critical hit doubles the damage after the critical effect has been chosen, so both the
        // effect and the damage reflect it.
        var hitVfx = isCritical ? prefabHitCriticalVfx.Spawn() : prefabHitVfx.Spawn();
        hitVfx.transform.position = hitPos;
        if (isCritical)
            damage *= 2;
        hitBucket.Remove(damage);

        // The killing flag compares the damage against HP before the subtraction below.
        if (damage >= CurrentLife)
            TrackingGameEvents.ON_ENEMY_HIT.Raise(damage, true, skillType, isTap, skillTrackingId);
        else
            TrackingGameEvents.ON_ENEMY_HIT.Raise(damage, false, skillType, isTap, skillTrackingId);

        AddReward(damage, isCritical);
        ResizeBoss();
        CurrentLife -= damage;
        // A remainder strictly between 0 and 1 is raised to 1, so a boss that survives never shows
        // or holds a fractional HP.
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
            // At most one threshold is handled per hit. With a threshold of 0.25 and a count of 4,
            // the first damaging hit leaves the fraction below 1.0, so healers spawn and the count
            // becomes 3. The next spawn waits for the fraction to fall below 0.75. A hit that
            // skips several steps consumes only one, and the rest fire on later hits.
            if (percent < thresholdCount * enemyConfig.BossHealed.ThresholdToSpawnHealer)
            {
                thresholdCount--;
                GenerateHealers();
            }
        }
    }

    protected void GenerateHealers()
    {
        // The random start direction and the single spin direction are shared by every healer in
        // this batch.
        Vector2 direction = UnityEngine.Random.insideUnitCircle.normalized;
        bool clockwise = UnityEngine.Random.Range(0f, 1f) < 0.5f ? true : false;
        for (int i = 0; i < enemyConfig.BossHealed.HealerCount; i++)
        {
            float spawnDistance = 1.25f;
            var newHealer = prefabHealer.Spawn().GetComponent<BossHealedHealer>();
            // InitBoss starts the healer's heal coroutine, but that coroutine waits one interval
            // before its first GiveHp, so Setup still assigns the boss in time.
            newHealer.InitBoss();
            newHealer.InitSize();
            newHealer.Setup(this, clockwise);
            newHealer.transform.position = this.transform.position + (Vector3)direction * spawnDistance;
            // Parenting makes the healers follow the boss, and their Move orbits the parent's
            // position.
            newHealer.transform.parent = this.transform.transform;
            // Spaces the healers evenly around the circle: with 3 healers, each is placed 120
            // degrees after the previous one.
            direction = direction.RotateDeg(360f / enemyConfig.BossHealed.HealerCount);

            HealerList.Add(newHealer);
        }
    }
}
