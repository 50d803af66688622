/*
 * A minion that orbits its parent boss and heals it on a fixed interval. Setup links it to the
 * BossHealed that spawned it and picks the orbit direction. InitBoss sets the minion's health and
 * starts the healing coroutine. Move rotates it around its parent each frame. Hit and OnDeath
 * handle damage and removal without the reward and resize steps the bosses use.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BossHealedHealer : Boss
{
    protected bool isClockwise;
    protected BossHealed bossHealed;

    protected override void Awake()
    {
        base.Awake();
        Type = BossType.HEALED_HEALER;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        State = EnemyState.DEAD;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The heal coroutine reads bossHealed after its first wait, so this must run before that wait
    /// ends.
    /// </summary>
    public void Setup(BossHealed boss, bool cw)
    {
        isClockwise = cw;
        bossHealed = boss;
    }

    /// <summary>
    /// Unlike BossHealed, this override does not call base.InitBoss. Fresh health is the tower
    /// damage for the current wave times the hit count for index 2 times the difficulty factor. For
    /// example, 10 × 3 × 1.5 = 45.
    /// </summary>
    public override void InitBoss(double overridedHp = -1, double originalLife = -1)
    {
        State = EnemyState.DEAD;

        if (overridedHp < 0)
        {
            double attackDamage = towerConfig.GetAttDamageAppliedByMinSpeed(SpawnManager.Instance.CurrentWave);
            hit = enemyConfig.GetHit(2);
            life = attackDamage * hit * PrestigeManager.Instance.DifficultyFactor;
            CurrentLife = life;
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

        // The coroutine runs on this object, so it stops when the object is deactivated.
        StartCoroutine(GiveHealthToMainBoss());
    }

    /// <summary>
    /// Waits one full interval before the first heal. It then heals once per interval and checks
    /// the state only between ticks, so healing stops at the first tick after the state becomes
    /// DEAD or REACHED_END.
    /// </summary>
    public IEnumerator GiveHealthToMainBoss()
    {
        WaitForSeconds delay = new WaitForSeconds(enemyConfig.BossHealed.HealerHealingInterval);
        yield return delay;

        while(this.State != EnemyState.REACHED_END && this.State != EnemyState.DEAD)
        {
            bossHealed.GiveHp();
            yield return delay;
        }
    }

    public override void Hit(double damage, Vector2 repulseForce, Vector3 hitPos, SkillType skillType = SkillType.NONE, bool isTap = false, bool isCritical = false, int skillTrackingId = 0)
    {
        if (State == EnemyState.REACHED_END || State == EnemyState.DEAD)
            return;

        var hitVfx = isCritical ? prefabHitCriticalVfx.Spawn() : prefabHitVfx.Spawn();
        hitVfx.transform.position = hitPos;
        if (isCritical)
            damage *= 2;
        hitBucket.Remove(damage);

        if (damage >= CurrentLife)
            TrackingGameEvents.ON_ENEMY_HIT.Raise(damage, true, skillType, isTap, skillTrackingId);
        else
            TrackingGameEvents.ON_ENEMY_HIT.Raise(damage, false, skillType, isTap, skillTrackingId);

        // Unlike the bosses' Hit, this grants no reward and does not resize.
        CurrentLife -= damage;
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
    }

    /// <summary>
    /// Replaces the base setup. The HP text stays hidden, and a random animation speed between 0.6
    /// and 1 keeps healers from animating in sync.
    /// </summary>
    protected override void InitValues()
    {
        ChasingTower = null;
        hitBucket.Clear();
        CollidingEnemies.Clear();
        animator.speed = UnityEngine.Random.Range(0.6f, 1f);
        animator.SetBool("ReachedEnd", false);
        txtHp.enabled = false;
    }

    protected override void OnDeath()
    {
        var deathVFx = prefabDeathVfx.Spawn();
        deathVFx.transform.localScale = Vector3.one * this.Size;
        deathVFx.transform.position = this.transform.position;

        CameraScreenShaker.Instance.StartScreenShakeOneShot(0.1f, Mathf.Sqrt(fontRectScale) / 50, true, true);

        // OnDead fires before Kill, so listeners can unsubscribe while the object is still live.
        OnDead?.Invoke(this);
        SoundMgr.Instance.PlaySFX(SoundDefine.ID.AP_ENEMY_DESTROYED);
        // Setting DEAD ends the heal loop at its next check and makes Hit ignore further damage.
        State = EnemyState.DEAD;
        gameObject.Kill();
    }

    protected override void Move()
    {
        // Skips the orbit while the game is paused or the frame has no elapsed time.
        if (Time.timeScale <= 0 || Time.deltaTime <= 0)
            return;

        if (State == EnemyState.DEAD || State == EnemyState.REACHED_END)
            return;

        if (!canMove)
            return;
        // Needs a parent, which GenerateHealers assigns. The angle is in degrees per second about
        // the z axis, and clockwise uses a negative angle.
        this.transform.RotateAround(
            this.transform.parent.position,
            new Vector3(0, 0, 1),
            (isClockwise ? -1f : 1f) * enemyConfig.BossHealed.HealerRotationSpeed * Time.deltaTime);
    }
}
