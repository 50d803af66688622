using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// A normal enemy walking down the field, and the base of the bosses and the care package. Its
/// health is a number of hits of a tower whose level equals the wave, so the sum of the
/// OriginalLife of a wave's kills is the wave total SpawnManager uses.
/// </summary>
public class Enemy : MonoBehaviour
{
    /// <summary>
    /// Distance from the spawn line to the defence line, walked in the configured move time.
    /// </summary>
    protected const float FIELD_LENGTH = 7f;
    private const float KNOCKBACK_DAMPING = 5f;

    [SerializeField] protected TowerConfig towerConfig;
    [SerializeField] protected WaveConfig waveConfig;
    [SerializeField] protected EnemyConfig enemyConfig;
    [SerializeField] protected RewardConfig rewardConfig;
    [SerializeField] protected CarePackageConfig carePackageConfig;

    [SerializeField] protected GameObject display;
    [SerializeField] protected Animator animator;
    [SerializeField] protected SpriteRenderer[] renderers;
    [SerializeField] protected Gradient gradient;
    [SerializeField] protected TextMeshPro txtHp;

    [SerializeField] protected GameObject prefabHitVfx;
    [SerializeField] protected GameObject prefabHitCriticalVfx;
    [SerializeField] protected GameObject prefabDeathVfx;
    [SerializeField] protected GameObject prefabReleasedCoin;

    public Action<Enemy> OnDead;
    public Action<Enemy> OnReachedEnd;

    [HideInInspector]
    public Tower ChasingTower;

    protected double life;
    protected long hit;
    protected double reward;
    protected bool isCriticalHit;
    protected Color startColor;
    protected float fontRectScale = 1f;

    protected Vector3 targetMovement;
    protected float speed;
    protected float speedScale;
    protected float speedMultiplier;
    protected Vector3 externalForce;
    protected bool canMove;

    /// <summary>
    /// Damage of the shots already fired at this enemy and not landed yet.
    /// </summary>
    protected List<double> hitBucket = new List<double>();
    protected List<Enemy> CollidingEnemies = new List<Enemy>();

    private float freezeTime;
    private float slowdownTime;

    public int Tier { get; private set; }
    public EnemyState State { get; protected set; }
    public double CurrentLife { get; set; }
    public double OriginalLife { get { return life; } }
    public double FullLife { get { return life; } }

    public virtual float Size { get { return 0.6f + 0.15f * Tier; } }

    /// <summary>
    /// Also true when the damage in flight will kill it, so towers pick another target.
    /// </summary>
    public virtual bool IsDead
    {
        get
        {
            double incoming = 0;
            for (int i = 0; i < hitBucket.Count; i++)
            {
                incoming += hitBucket[i];
            }
            return State == EnemyState.DEAD || CurrentLife <= incoming;
        }
    }

    protected virtual void Awake()
    {
    }

    protected virtual void Start()
    {
    }

    protected virtual void OnEnable()
    {
        freezeTime = 0;
        slowdownTime = 0;
        GameEvents.ON_SKILL_FREEZE_ACTIVATED += FreezeMovement;
        GameEvents.ON_SKILL_ELECTRIC_ACTIVATED += FreezeMovement;
        GameEvents.ON_SKILL_PUSH_ACTIVATED += OnPush;
        GameEvents.ON_SKILL_TIME_BUBBLE_ACTIVATED += OnTimeBubble;
    }

    protected virtual void OnDisable()
    {
        GameEvents.ON_SKILL_FREEZE_ACTIVATED -= FreezeMovement;
        GameEvents.ON_SKILL_ELECTRIC_ACTIVATED -= FreezeMovement;
        GameEvents.ON_SKILL_PUSH_ACTIVATED -= OnPush;
        GameEvents.ON_SKILL_TIME_BUBBLE_ACTIVATED -= OnTimeBubble;
    }

    protected virtual void Update()
    {
        if (freezeTime > 0)
        {
            freezeTime -= Time.deltaTime;
            canMove = freezeTime <= 0;
        }
        if (slowdownTime > 0)
        {
            slowdownTime -= Time.deltaTime;
            if (slowdownTime <= 0)
            {
                speedMultiplier = 1;
            }
        }
        Move();
    }

    protected virtual void Move()
    {
        if (State != EnemyState.MOVING || !canMove)
        {
            return;
        }
        transform.position += (targetMovement * speed * speedScale * speedMultiplier + externalForce) * Time.deltaTime;
        externalForce = Vector3.Lerp(externalForce, Vector3.zero, KNOCKBACK_DAMPING * Time.deltaTime);
    }

    /// <summary>
    /// A negative overridedHp gives full health; a revived enemy keeps its full life as
    /// OriginalLife and restarts with the health it had left.
    /// </summary>
    public void Init(int tier, double overridedHp = -1)
    {
        Tier = tier;
        hit = enemyConfig.GetFullHit(tier);
        life = towerConfig.GetAttDamageAppliedByMinSpeed(SpawnManager.Instance.CurrentWave) * hit * PrestigeManager.Instance.DifficultyFactor;
        CurrentLife = overridedHp < 0 ? life : overridedHp;

        InitValues();
        InitSpeed();
    }

    protected virtual void InitValues()
    {
        ChasingTower = null;
        hitBucket.Clear();
        CollidingEnemies.Clear();
        isCriticalHit = false;

        animator.speed = UnityEngine.Random.Range(0.6f, 1f);
        animator.SetBool("ReachedEnd", false);

        // Higher tiers take the warmer end of the gradient.
        startColor = gradient.Evaluate((Tier - 1) / 3f);
        for (int i = 0; i < renderers.Length; i++)
        {
            renderers[i].color = startColor;
        }

        txtHp.text = LargeNumberDisplayer.NumberToString(CurrentLife);
    }

    protected virtual void InitSpeed()
    {
        targetMovement = Vector3.down;
        speedScale = 1f;
        speedMultiplier = 1f;
        externalForce = Vector3.zero;
        speed = FIELD_LENGTH / enemyConfig.GetMoveTime(Tier);
    }

    public virtual void InitSize()
    {
        transform.localScale = Vector3.one * Size;
        fontRectScale = Size;
        State = EnemyState.MOVING;
        canMove = true;
    }

    /// <summary>
    /// Records a shot on its way; Hit removes the same value when it lands.
    /// </summary>
    public virtual void PreHit(double damage, bool isCritical = false)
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
        hitBucket.Add(damage);
    }

    public virtual void Hit(double damage, Vector2 repulseForce, Vector3 hitPos, SkillType skillType = SkillType.NONE, bool isTap = false, bool isCritical = false, int skillTrackingId = 0)
    {
        if (State == EnemyState.REACHED_END || State == EnemyState.DEAD)
        {
            return;
        }
        var hitVfx = isCritical ? prefabHitCriticalVfx.Spawn() : prefabHitVfx.Spawn();
        hitVfx.transform.position = hitPos;

        if (isCritical)
        {
            damage *= 2;
        }
        hitBucket.Remove(damage);

        TrackingGameEvents.ON_ENEMY_HIT.Raise(damage, damage >= CurrentLife, skillType, isTap, skillTrackingId);

        GiveReward(damage, isCritical);

        CurrentLife -= damage;
        if (CurrentLife <= 0)
        {
            CurrentLife = 0;
        }
        else if (CurrentLife < 1)
        {
            CurrentLife = 1;
        }
        txtHp.text = LargeNumberDisplayer.NumberToString(CurrentLife);

        externalForce += (Vector3)repulseForce;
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
    /// Every hit pays its damage in coins, times the prestige bonus and the active boosters.
    /// </summary>
    private void GiveReward(double damage, bool isCritical)
    {
        var bonusFactor = PrestigeManager.Instance.BonusFactor;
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
        releasedCoin.transform.position = transform.position;
        releasedCoin.ShowDisplay(true, isCritical);

        GameManager.Instance.UpdateWithReward(reward);
        TrackingData.GetInstance().AddCoin(reward);
    }

    protected virtual void OnDeath()
    {
        State = EnemyState.DEAD;

        var vfx = prefabDeathVfx.Spawn();
        vfx.transform.localScale = Vector3.one * Size;
        vfx.transform.position = transform.position;
        CameraScreenShaker.Instance.StartScreenShakeOneShot(shakeTime: 0.1f, magnitude: Mathf.Sqrt(fontRectScale) / 50, smoothFlag: true, reducingFlag: true);

        OnDead?.Invoke(this);

        SoundMgr.Instance.PlaySFX(SoundDefine.ID.AP_ENEMY_DESTROYED);
        StatEvents.ON_ENEMY_KILLED.Raise(Tier);
        if (life > ProfileManager.Instance.userProfile.Stats.BiggestEnemyKilledHp)
        {
            ProfileManager.Instance.userProfile.Stats.BiggestEnemyKilledHp = life;
        }

        gameObject.Kill();
    }

    /// <summary>
    /// Removes the enemy at once, with no death effects and no reward.
    /// </summary>
    public void ForceKill()
    {
        State = EnemyState.DEAD;
        gameObject.Kill();
    }

    public void ClearHitBucket()
    {
        hitBucket.Clear();
    }

    public void ReachEnd()
    {
        State = EnemyState.REACHED_END;
        animator.SetBool("ReachedEnd", true);
        OnReachedEnd?.Invoke(this);
    }

    public void FreezeMovement(float duration)
    {
        freezeTime = Mathf.Max(freezeTime, duration);
        canMove = false;
    }

    private void OnPush(float magnitude)
    {
        externalForce += Vector3.up * magnitude;
    }

    private void OnTimeBubble(float duration, float factor)
    {
        speedMultiplier = factor;
        slowdownTime = duration;
    }

    /// <summary>
    /// Sets DEAD at once so nothing hits or targets the boss any more, then returns it to its
    /// pool once the death animation has played.
    /// </summary>
    protected void DelayBossDeath()
    {
        State = EnemyState.DEAD;
        animator.SetTrigger("DeathTrigger");
        StartCoroutine(KillAfterDeathAnimation());
    }

    private IEnumerator KillAfterDeathAnimation()
    {
        yield return DelayUtils.Scaled.WAIT_A_SEC;
        gameObject.Kill();
    }
}
