/*
 * A boss that vanishes at set life steps and comes back with decoy copies. Each Hit that drops the
 * life ratio below the next step starts Disappear. Disappear makes the boss blink and ignore
 * damage for DisappearDuration, moves it to a random spot above where it stood, and spawns
 * BossClonedFake copies that hold its current life. OnDeath cancels any vanish in progress and
 * makes sure the boss is visible again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BossCloned : Boss
{
    protected static double clonedHp;
    protected static int t1CountTotal;
    /// <summary>
    /// This field is shared by every BossCloned and BossClonedFake. Only the non-overridden
    /// InitBoss path resets it.
    /// </summary>
    protected static int thresholdCount;

    protected Vector3 lastPosition; // Cuz by the time the vfx start, he have move from hit position -> position = vec3.zero

    private bool isInvulnerable;

    protected override void Awake()
    {
        base.Awake();
        Type = BossType.CLONED;
    }


    public override void InitBoss(double overridedHp = -1f, double originalLife = -1f)
    {
        base.InitBoss(overridedHp, originalLife);

        State = EnemyState.DEAD;
        // Cleared on every init, because a Disappear that OnDeath stops never resets it.
        isInvulnerable = false;

        var damagePerHit = towerConfig.GetAttDamageAppliedByMinSpeed(SpawnManager.Instance.CurrentWave + 1);

        if (overridedHp < 0)
        {
            hit = waveConfig.GetWaveTotalHit(SpawnManager.Instance.CurrentWave + 1);
            damagePerHit = towerConfig.GetAttDamageAppliedByMinSpeed(SpawnManager.Instance.CurrentWave + 1);
            life = totalLife * enemyConfig.BossCloned.HpFactor;
            CurrentLife = life;
            
            SpawnManager.Instance.BossHp = life;
            
            // One step less than BossArmy's rounded-up count, so the first step lies below full
            // health: a threshold of 0.3 gives 3 steps, 0.5 gives 1.
            thresholdCount = Mathf.CeilToInt(1f / enemyConfig.BossCloned.SplitThreshold) - 1;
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
    /// <summary>
    /// Hits that land while isInvulnerable is set during the vanish only clear their queued damage.
    /// </summary>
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
        if (isInvulnerable)
        {
            return;
        }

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
            // With a threshold of 0.3, the steps fall at ratios 0.9, 0.6 and 0.3. Once
            // thresholdCount reaches 0, the check becomes ratio < 0, so no further vanish can
            // start.
            if (ratio < thresholdCount * enemyConfig.BossCloned.SplitThreshold)
            {
                thresholdCount -= 1;
                StartCoroutine(Disappear());
            }
        }
    }

    protected IEnumerator Disappear()
    {
        // A speedScale of 0 halts the boss for the whole vanish. It goes back to 1 just before the
        // clones appear.
        speedScale = 0;
        lastPosition = transform.position;
        if (this.IsDead || this.CurrentLife <= 0)
        {
            this.OnDeath();
            yield break;
        }

        isInvulnerable = true; //make the boss cannot be hit while disappear
        StartCoroutine(Blink());
        yield return new WaitForSeconds(enemyConfig.BossCloned.DisappearDuration);

        transform.position = GetRandomPos(lastPosition);

        isInvulnerable = false; //make the boss can be hit after disappear 

        speedScale = 1;

        GenerateClones();
    }

    protected override void OnDeath()
    {
        // Stops Disappear and Blink so they cannot hide the boss again or spawn clones after its
        // death.
        StopAllCoroutines();
        display.SetActive(true); //avoid the enemy have been dead when he is disappearing
        base.OnDeath();
    }

    /// <summary>
    /// Each loop hides and then shows the display for 0.1 s each, counting 0.2 s in total, so a
    /// duration of 1 gives five blinks. The boss always ends visible.
    /// </summary>
    private IEnumerator Blink()
    {
        float time = 0f;
        while (time < enemyConfig.BossCloned.DisappearDuration)
        {
            display.SetActive(false);
            yield return DelayUtils.Scaled.WAIT_ONE_TENTH_SEC;
            time += 0.1f;
            display.SetActive(true);
            yield return DelayUtils.Scaled.WAIT_ONE_TENTH_SEC;
            time += 0.1f;
        }
        display.SetActive(true); //avoid the enemy disappear
    }

    protected void GenerateClones()
    {
        for(int i = 0; i < enemyConfig.BossCloned.ClonedCount; i++)
        {
            // Each clone starts with the boss's current life, not its original life.
            var cloned = SpawnManager.Instance.AddBoss(BossType.CLONED_FAKE, CurrentLife) as BossClonedFake;
            cloned.InitSize();
            // This is set after InitSize, which resets the scale to one. The clone therefore takes
            // the boss's already shrunk size as the upper limit for its own resizing.
            cloned.StartSize = transform.localScale.x;
            cloned.transform.localScale = cloned.StartSize * Vector3.one;
            cloned.transform.position = GetRandomPos(lastPosition);
        }
    }

    private Vector3 GetRandomPos(Vector3 lastPos)
    {
        // x stays within 40% of MaxPosX on either side of the centre, e.g. -2..2 for a MaxPosX of
        // 5. y is 1 to 2 above the last position.
        float x = Random.Range(-SpawnManager.Instance.MaxPosX * 0.4f, SpawnManager.Instance.MaxPosX * 0.4f);
        float y = lastPos.y + Random.Range(1.0f, 2.0f);
        return new Vector3(x, y);
    }
}
