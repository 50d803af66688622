/*
 * A short-lived bomb enemy that orbits its BossBoom parent. InitBoss gives it its own small life
 * and starts a timer; when the timer runs out, the bomb vanishes without effect. Setup must be
 * called to link the boss and choose the orbit direction. Killing the bomb through Hit makes it
 * explode and call HitByBomb on the linked boss. Its hits pay no coins and do not resize it.
 */
using System.Collections;
using UnityEngine;

public class BossBoomBomb : Boss
{
    protected bool isClockwise;
    protected BossBoom bossBoom;
    [SerializeField]
    private GameObject prefabVfxBombExplosion;
    private WaitForSeconds disappearDelay;

    protected override void Awake()
    {
        base.Awake();
        Type = BossType.BOOM_BOMB;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        State = EnemyState.DEAD;
        gameObject.SetActive(false);
    }

    public void Setup(BossBoom boss, bool cw)
    {
        isClockwise = cw;
        bossBoom = boss;
    }

    /// <summary>
    /// This does not call Boss.InitBoss. Life is the current wave's per-hit damage (not the next
    /// wave's) times enemyConfig.GetHit(2) and the difficulty factor, with no move-time scaling.
    /// </summary>
    public override void InitBoss(double overridedHp = -1f, double originalLife = -1f)
    {
        State = EnemyState.DEAD;

        if (overridedHp < 0)
        {
            var damagePerHit = towerConfig.GetAttDamageAppliedByMinSpeed(SpawnManager.Instance.CurrentWave);
            hit = enemyConfig.GetHit(2);
            life = damagePerHit * hit * PrestigeManager.Instance.DifficultyFactor;
            CurrentLife = life;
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

        // The bomb is removed once BombAliveTime has passed, unless it dies first.
        disappearDelay = new WaitForSeconds(enemyConfig.BossBoom.BombAliveTime);
        StartCoroutine(Disappear());
    }

    public override void Hit(double damage, Vector2 repulseForce, Vector3 hitPos, SkillType skillType = SkillType.NONE, bool isTap = false, bool isCritical = false, int skillTrackingId = 0)
    {
        if (State == EnemyState.REACHED_END || State == EnemyState.DEAD)
        {
            return;
        }
        GameObject hitVfx = isCritical ? prefabHitCriticalVfx.Spawn() : prefabHitVfx.Spawn();
        hitVfx.transform.position = hitPos;

        if (hitVfx != null)
        {
            hitVfx.transform.position = hitPos;
        }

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
    /// <summary>
    /// Unlike the boss version, this hides the hp label and leaves the renderer colours and the
    /// coin counter untouched.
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
        var vfx = prefabVfxBombExplosion.Spawn();
        vfx.transform.position = transform.position;

        CameraScreenShaker.Instance.StartScreenShakeOneShot(shakeTime: 0.1f, magnitude: Mathf.Sqrt(fontRectScale) / 50, smoothFlag: true, reducingFlag: true);

        OnDead?.Invoke(this);

        SoundMgr.Instance.PlaySFX(SoundDefine.ID.AP_ENEMY_DESTROYED);

        // Setup must have linked bossBoom before this runs. This call is how killing a bomb hurts
        // its boss.
        bossBoom.HitByBomb();


        State = EnemyState.DEAD;
        this.gameObject.Kill();
    }

    /// <summary>
    /// A timed-out bomb is killed without OnDeath, so it neither explodes nor damages the boss.
    /// </summary>
    protected IEnumerator Disappear()
    {
        yield return disappearDelay;
        State = EnemyState.DEAD;
        gameObject.Kill();
    }

    /// <summary>
    /// The guards skip rotation while the game is paused, once the bomb is dead or has reached the
    /// end, or while movement is off.
    /// </summary>
    protected override void Move()
    {
        if (Time.timeScale <= 0 || Time.deltaTime <= 0)
        {
            return;
        }

        if (State == EnemyState.DEAD || State == EnemyState.REACHED_END)
        {
            return;
        }

        if (!canMove)
        {
            return;
        }

        // This needs a parent, which BossBoom sets when spawning. The sign picks the orbit
        // direction, at BombRotationSpeed degrees per second.
        transform.RotateAround(
            transform.parent.position,
            Vector3.forward,
            ((isClockwise) ? -1f : 1f) * enemyConfig.BossBoom.BombRotationSpeed * Time.deltaTime);
    }
}
