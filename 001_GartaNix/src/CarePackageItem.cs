/*
 * A care package that flies along a Way, point to point, on quadratic Bezier arcs until the player
 * hits it or it runs off the end. A hit calls OnDeath, which reports acceptance to
 * CarePackageManager, hands out the reward for its type and raises a tracking event. Leaving the
 * last point reports a refusal instead. The manager spawns it and calls SetWay and SetType before
 * it moves, and the item removes itself with Kill in both outcomes.
 */
using GartaNix;
using UnityEngine;

public class CarePackageItem : Enemy
{
    [SerializeField] private GameObject prefabVfxCpExplosion;
    [SerializeField] private GameObject prefabVfxCpCritic;
    [SerializeField] private GameObject prefabVfxCpFreeze;
	[SerializeField] GameObject prefabVfxCpBooster;

    [SerializeField] SpriteRenderer iconRenderer;
    [SerializeField] Sprite[] icons;

    private CarePackageType carePackageType;
    private Way currentWay;
    private int targetPointIndex;
    private Vector3 peak,
                    start,
                    end;
    private float timer;

    //ENTRY POINTS######
    protected override void OnEnable()
    {
        // SetWay places the item on point 0, so the first target is point 1.
        targetPointIndex = 1;
        State = EnemyState.MOVING;
    }

    protected override void OnDisable()
    {
        State = EnemyState.DEAD;
    }

    /// <summary>
    /// Reports alive even after OnDisable sets State to DEAD.
    /// </summary>
    public override bool IsDead { get { return false; } }

    //EXIT POINTS########

    protected override void Update()
    {
        // A target index past the last point ends the flight as a refusal before any point is
        // read.
        if (targetPointIndex >= currentWay.MaxPointCount)
        {
            CarePackageManager.Instance.OnRefuseCP();
            TrackingGameEvents.ON_CARE_PACKAGE.Raise(false, carePackageType);
            gameObject.Kill();
            return;
        }

        var direction = currentWay.points[targetPointIndex].transform.position - transform.position;

        // A squared distance under 0.1, about 0.32 units, counts as arriving. Until then the
        // position follows the arc, with timer in scaled seconds.
        if (Vector3.SqrMagnitude(direction) >= 0.1f)
        {
            timer += Time.deltaTime;
            // A duration of 4 means each leg reaches t = 1 after 4 seconds of scaled time.
            transform.position = SimpleBezier(start, end, peak, timer, 4);
        }
        else
        {
            // The next leg starts from wherever the item stands now, which is within the arrival
            // tolerance of the point it just reached.
            targetPointIndex++;

            if (targetPointIndex >= currentWay.MaxPointCount)
            {
                CarePackageManager.Instance.OnRefuseCP();
                TrackingGameEvents.ON_CARE_PACKAGE.Raise(false, carePackageType);
                gameObject.Kill();
                return;
            }
            InitTrajectory();
        }
    }

    public void SetWay(Way way)
    {
        this.currentWay = way;
        transform.position = currentWay.points[0].transform.position;
        InitTrajectory();
    }

    public void SetType(CarePackageType type)
    {
        carePackageType = type;
        // icons[0] belongs to the type whose value is 1. The manager filters out NONE before
        // calling this.
        iconRenderer.sprite = icons[(int)carePackageType - 1];
    }

    /// <summary>
    /// Builds one leg from the current position to the target point, bowed sideways by 2 units. It
    /// resets timer so SimpleBezier starts at t = 0.
    /// </summary>
    private void InitTrajectory()
    {
        start = transform.position;
        end = currentWay.points[targetPointIndex].transform.position;
        Vector3 mid = (start + end) / 2;
        Vector3 dir = (start - end).normalized;
        // dir turned a quarter turn (x and y swapped, the new x negated) and z dropped. Direction
        // (1,0) gives (0,1), so the peak sits 2 units above the midpoint.
        Vector3 normal = new Vector3(-dir.y, dir.x);
        peak = mid + normal * 2;
        timer = 0;
    }

    private Vector3 SimpleBezier(Vector3 startPoint, Vector3 endPoint, Vector3 peakPoint, float time, float duration)
    {
        // Uses t = time / duration. Example: time 2 and duration 4 give t 0.5 and the point
        // 0.25·start + 0.5·peak + 0.25·end. t is not clamped.
        float t_norm = time / duration;
        float omt = 1 - t_norm;
        return omt * omt * startPoint + 2 * omt * t_norm * peakPoint + t_norm * t_norm * endPoint;
    }

    public override void Hit(double damage, Vector2 repulseForce, Vector3 hitPos, SkillType skillType = SkillType.NONE, bool isTap = false, bool isCritical = false, int skillTrackingId = 0)
    {
        // Damage, force and skill are ignored, so a single hit while the package is moving accepts
        // it.
        if (State == EnemyState.REACHED_END || State == EnemyState.DEAD)
        {
            return;
        }

        var vfx = prefabHitCriticalVfx.Spawn();
        vfx.transform.position = hitPos;

        OnDeath();
    }

    protected override void OnDeath()
    {
        // On acceptance the manager restarts its cooldown with the accept delay, then the reward
        // for carePackageType is handed out.
        CarePackageManager.Instance.OnAcceptCP();
        GiveRewards();
        TrackingGameEvents.ON_CARE_PACKAGE.Raise(true, carePackageType);
        gameObject.Kill();
    }

    /// <summary>
    /// Gives one reward matching the type, and a type not listed gives none. Example for EXPLOSION:
    /// best DPS 200 and damage factor 3 give 600 damage. COINS pays the highest upgrade cost.
    /// </summary>
    private void GiveRewards()
    {
        if (carePackageType == CarePackageType.EXPLOSION)
        {
            CpExplosionVFX cpExplosionVfx = prefabVfxCpExplosion.Spawn().GetComponent<CpExplosionVFX>();
            double explosionDamage = TowerManager.Instance.TowerBestDPS * carePackageConfig.cpExplosion.ExplosionDamageFactor;
            cpExplosionVfx.Setup(explosionDamage);
            cpExplosionVfx.transform.position = transform.position;
            SoundMgr.Instance.PlaySFX(SoundDefine.ID.AP_TRAP_EXPLODE);
        }
        else if (carePackageType == CarePackageType.CRITIC_TAP)
        {
            TapManager.Instance.ActivateCpCritic(carePackageConfig.cpCriticTap.CriticTapAmount);
            SoundMgr.Instance.PlaySFX(SoundDefine.ID.AP_TAP_CRITIC);

            var vfx = prefabVfxCpCritic.Spawn();
            vfx.transform.position = transform.position;
        }
        else if (carePackageType == CarePackageType.COINS)
        {
			double upgradeCost = (double)TowerManager.Instance.HighestUpgradeCost;
			CoinVFX.Instance.CreateCoinVfx(transform.position);
            GameManager.Instance.UpdateWithReward(upgradeCost, true);
            SoundMgr.Instance.PlaySFX(SoundDefine.ID.AP_COIN_COLLECT);
        }
		else if (carePackageType == CarePackageType.BOOSTER)
		{
			GameManager.Instance.TriggerBoosterCpEffect();
			SoundMgr.Instance.PlaySFX(SoundDefine.ID.AP_TOWER_SKILL_RECYCLE);

			var vfx = prefabVfxCpBooster.Spawn();
			vfx.transform.position = transform.position;
		}
        else if (carePackageType == CarePackageType.FREEZE)
        {
            CpFreezeVFX boss_freeze = prefabVfxCpFreeze.Spawn().GetComponent<CpFreezeVFX>();
            boss_freeze.Setup (carePackageConfig.cpFreeze.FreezeDuration);
            boss_freeze.transform.position = transform.position;
            SoundMgr.Instance.PlaySFX (SoundDefine.ID.AP_TOWER_SKILL_FREEZE);
        }
    }
}
