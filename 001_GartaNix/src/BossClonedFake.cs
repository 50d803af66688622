/*
 * A decoy copy spawned by BossCloned. It uses the life it is given as both life and CurrentLife,
 * and it scales every hit by ClonedDamageFactor in both PreHit and Hit. Unlike the real boss, it
 * never vanishes or spawns clones, and it is removed right away on death with the standard enemy
 * death effect.
 */
using System.Collections.Generic;
using UnityEngine;

public class BossClonedFake : BossCloned
{
    protected override void Awake()
    {
        base.Awake();
        Type = BossType.CLONED_FAKE;
    }


    /// <summary>
    /// This skips the base InitBoss, so no budget or thresholds are computed here. GenerateClones
    /// passes the real boss's CurrentLife as overridedHp.
    /// </summary>
    public override void InitBoss(double overridedHp = -1f, double originalLife = -1f)
    {
        State = EnemyState.DEAD;

        life = overridedHp;
        CurrentLife = life;

        InitValues();
        InitSpeed();
    }
    public override void PreHit(double damage, bool isCritical = false)
    {
        if (IsDead)
        {
            return;
        }
        if (isCritical)
        {
            damage *= 2;
        }

        // PreHit and Hit must scale the same way so that Hit's Remove finds the entry PreHit
        // added. With a factor of 2, a critical hit of 50 counts as 200.
        damage *= enemyConfig.BossCloned.ClonedDamageFactor;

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

        damage *= enemyConfig.BossCloned.ClonedDamageFactor;
        hitBucket.Remove(damage);


        if (damage >= CurrentLife)
        {
            TrackingGameEvents.ON_ENEMY_HIT.Raise(damage, true, skillType, isTap, skillTrackingId);
        }
        else
        {
            TrackingGameEvents.ON_ENEMY_HIT.Raise(damage, false, skillType, isTap, skillTrackingId);
        }

        // The critical flag is not passed, so the coin is never marked critical, although the
        // doubled damage still raises the reward.
        AddReward(damage);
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
    protected override void OnDeath()
    {
        var vfx = prefabDeathVfx.Spawn();
        // Size is a fixed 1.4 from Boss, so the effect does not follow the clone's shrunk scale.
        vfx.transform.localScale = Vector3.one * this.Size;
        vfx.transform.position = this.transform.position;
        CameraScreenShaker.Instance.StartScreenShakeOneShot(shakeTime: 0.1f, magnitude: Mathf.Sqrt(fontRectScale) / 50, smoothFlag: true, reducingFlag: true);

        OnDead?.Invoke(this);

        SoundMgr.Instance.PlaySFX(SoundDefine.ID.AP_ENEMY_DESTROYED);

        StatEvents.ON_ENEMY_KILLED.Raise(this.Tier);
        if (life > ProfileManager.Instance.userProfile.Stats.BiggestEnemyKilledHp)
            ProfileManager.Instance.userProfile.Stats.BiggestEnemyKilledHp = life;

        // The clone is removed immediately, not through DelayBossDeath as the real boss is.
        this.gameObject.Kill();

    }
}
