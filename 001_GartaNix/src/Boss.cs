/*
 * Base for the boss enemies. InitBoss turns the wave's numbers into a life budget in totalLife,
 * and each subclass scales that budget by its own factor before it runs InitValues and InitSpeed.
 * InitSize then switches the boss to MOVING. While the boss lives, each hit pays coins through
 * AddReward and shrinks it through ResizeBoss. OnDeath plays the effects, updates the kill record
 * and hands off to DelayBossDeath.
 */
using System;
using UnityEngine;

public abstract class Boss : Enemy
{
    protected double totalLife;

    public float StartSize = 1f;

    public override float Size { get { return 1.4f; } }
    [HideInInspector]
    public BossType Type;

    private int releaseCount;
    [SerializeField]
    protected GameObject prefabVfxBossDeath;

    /// <summary>
    /// A negative overridedHp means a fresh boss. The budget grows with the wave's total hits, the
    /// next wave's per-hit damage, and the boss's move time relative to normal enemy speed, so
    /// twice the move time gives twice the life. This method does not set life or CurrentLife; each
    /// subclass does.
    /// </summary>
    public virtual void InitBoss(double overridedHp = -1, double originalLife = -1f)
    {
        if (overridedHp < 0)
        {
            hit = waveConfig.GetWaveTotalHit(SpawnManager.Instance.CurrentWave + 1);
            var damagePerHit = towerConfig.GetAttDamageAppliedByMinSpeed(SpawnManager.Instance.CurrentWave + 1);
            totalLife = damagePerHit * hit * PrestigeManager.Instance.DifficultyFactor * enemyConfig.GetBossMoveTime(Type) / enemyConfig.NormalT1EnemySpeed;
        }
    }

    /// <summary>
    /// CurrentLife must already be set, because the hp label is drawn from it. Subclasses call this
    /// after they assign life.
    /// </summary>
    protected override void InitValues()
    {
        ChasingTower = null;
        hitBucket.Clear();
        CollidingEnemies.Clear();
        releaseCount = 0;

        animator.speed = UnityEngine.Random.Range(0.6f, 1f);
        animator.SetBool("ReachedEnd", false);

        startColor = gradient.Evaluate(UnityEngine.Random.value);
        renderers[1].color = startColor;
        renderers[2].color = startColor;

        txtHp.text = LargeNumberDisplayer.NumberToString(CurrentLife);
    }
    protected override void InitSpeed()
    {
        targetMovement = Vector3.down;

        speedScale = 1f;
        speedMultiplier = 1;
        externalForce = Vector3.zero;
        speed = 7 / enemyConfig.GetBossMoveTime(Type);
    }

    /// <summary>
    /// Hit ignores damage while the state is DEAD, and the subclasses' InitBoss leave it DEAD, so
    /// setting MOVING here is what makes the boss hittable.
    /// </summary>
    public override void InitSize()
    {
        transform.localScale = Vector3.one;
        State = EnemyState.MOVING;
        canMove = true;
    }

    protected override void OnDeath()
    {
        var vfx = prefabVfxBossDeath.Spawn();
        vfx.transform.position = transform.position;

        CameraScreenShaker.Instance.StartScreenShakeOneShot(shakeTime: 0.1f, magnitude: Mathf.Sqrt(fontRectScale) / 50, smoothFlag: true, reducingFlag: true);

        OnDead?.Invoke(this);

        SoundMgr.Instance.PlaySFX(SoundDefine.ID.AP_BOSS_DEATH);

        StatEvents.ON_ENEMY_KILLED.Raise(this.Tier);
        if (life > ProfileManager.Instance.userProfile.Stats.BiggestEnemyKilledHp)
            ProfileManager.Instance.userProfile.Stats.BiggestEnemyKilledHp = life;

        DelayBossDeath();
    }


    /// <summary>
    /// The multipliers stack. With a BonusFactor of 1.5, a critical coin and an ad boost of 2, the
    /// factor is 1.5 × 2 × 2 = 6, so 100 damage pays 600.
    /// </summary>
    protected virtual void AddReward(double damage, bool isCriticalCoin =false)
    {
        var bonusFactor = PrestigeManager.Instance.BonusFactor;
        if (isCriticalCoin)
        {
            bonusFactor *= 2;
        }

        if (GameManager.Instance.IsInBoostAdEffect)
        {
            bonusFactor *= rewardConfig.BoosterMultiplier;
        }

        if (GameManager.Instance.IsInBoostCpEffect)
        {
            bonusFactor *= carePackageConfig.cpBooster.BoosterFactor;
        }

        reward = damage * bonusFactor;

        var releasedCoin = prefabReleasedCoin.Spawn().GetComponent<ReleasedCoin>();
        releasedCoin.currency = reward;
        releasedCoin.transform.position = transform.position + (Vector3)UnityEngine.Random.insideUnitCircle;

        //reward display control
        releaseCount++;
        // Only every third coin since InitValues shows its amount.
        if(releaseCount % 3 == 0)
        {
            releaseCount = 0;
            releasedCoin.ShowDisplay(true, isCriticalCoin);
        }
        else
        {
            releasedCoin.ShowDisplay(false, isCriticalCoin);
        }

        GameManager.Instance.UpdateWithReward(reward);
        TrackingData.GetInstance().AddCoin(reward);
    }

    protected virtual void ResizeBoss()
    {
        // The scale runs linearly from BossMinScale at zero life to StartSize at full life. With
        // StartSize 1, a minimum of 0.5 and a ratio of 0.4, the scale is 0.7. The clamps catch
        // ratios outside 0..1.
        float newScale = (float)(CurrentLife / OriginalLife) * (StartSize - enemyConfig.BossMinScale) + enemyConfig.BossMinScale;

        if (newScale >= StartSize)
        {
            newScale = StartSize;
        }
        if (newScale <= enemyConfig.BossMinScale)
        {
            newScale = enemyConfig.BossMinScale;
        }
        transform.localScale = Vector3.one * newScale;
    }

}
