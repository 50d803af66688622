/*
 * Runs one buyable, upgradable tower slot. Awake loads its damage and speed levels from the
 * profile entry at Index, and the level setters write every change back there. Start shows the
 * first-buy panel or the armed cannon and computes stats. Each frame Update advances a reload
 * timer and, once it has elapsed and DetectTarget picks an enemy, chooses a bullet prefab and
 * calls Firing, which aims, rolls a critical hit and spawns the bullet through ShootBullet.
 * UpgradeDamage and UpgradeSpeed are the shared path for UI upgrades, first buy, prestige resets
 * and cheat levels.
 */
using System.Collections;
using ElraLix;
using ElraLix.Tweens;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Tower : MonoBehaviour
{
    public enum Characteristic
    {
        Damage,
        Speed
    }

    /// <summary>
    /// Selects this tower's entry in the profile's TowerProfiles and its shot sound; Awake reads
    /// the profile with it, so it must be valid by then.
    /// </summary>
    public int Index;

    [SerializeField]
    private SkillConfig skillConfig;

    [SerializeField]
    private TowerConfig towerConfig;

    [SerializeField]
    private TowerSkillController skillController;

    [SerializeField]
    private GameObject panelUpgrade;

    [SerializeField]
    private GameObject panelFirstBuy;

    [SerializeField]
    private UIUpgradePanel uiPanelUpgrade;

    [SerializeField]
    private TextMeshProUGUI txtTotalLevel;

    [SerializeField]
    private SpriteRenderer spriteRenderer;

    [SerializeField]
    private Image imgLoadingSkill;

    [SerializeField]
    private Sprite[] towerSprites;

    [SerializeField]
    private GameObject vfxLevelUp;

    [SerializeField]
    private Transform bulletPoint;

    [SerializeField]
    private Transform canonTr;

    [SerializeField]
    private Transform emptySlot;

    [SerializeField]
    private Animator animator;

    [SerializeField]
    public Transform TowerCanvas;

    [SerializeField]
    private UISkillNotification skillNotification;

    /// <summary>
    /// Radius in world units of the circle DetectTarget searches for enemies.
    /// </summary>
    [SerializeField]
    private float range = 6.5f;

    /// <summary>
    /// Set by DetectTarget and read by Firing in the same Update, right after a successful
    /// detection.
    /// </summary>
    private Enemy closestEnemy;

    /// <summary>
    /// Seconds between shots rather than shots per second: Update uses it directly as the reload
    /// interval, so a smaller value fires faster.
    /// </summary>
    public double speed;

    public double damage;

    /// <summary>
    /// Not set in this class; while true the interval is divided by the burst factor, burst bullets
    /// are used, dead enemies are not skipped in the search and bullets carry SkillType.BURST.
    /// </summary>
    [HideInInspector]
    public bool IsBursting;

    /// <summary>
    /// Seconds since the last shot; reset only when a target is found, so after an idle spell the
    /// first enemy in range is shot at once.
    /// </summary>
    private float currentReloadTime;

    /// <summary>
    /// Index of the next normal bullet prefab, cycling from 0 up to the cap computed in Update.
    /// </summary>
    private int currentBulletCount;

    private double reloadTime;

    private double bulletsPerSec;

    private double dmgAppliedToEnemy;

    private double excessDmgMultiplier = 1;

    /// <summary>
    /// Chosen in Update, replaced by the critical prefab in Firing on a crit, then spawned by
    /// ShootBullet.
    /// </summary>
    private GameObject toBeSpawnedBullet;

    [SerializeField]
    private GameObject[] prefabNormalBullets;

    [SerializeField]
    private GameObject prefabBurstBullet;

    [SerializeField]
    private GameObject prefabCriticalBullet;

    private long damageLevel;

    private long speedLevel;

    /// <summary>
    /// Sent with burst bullets; ShootBullet sets it to 0 whenever a non-burst bullet is shot, so a
    /// later burst needs SetSKillTrackingId again.
    /// </summary>
    private int skillTrackingId;

    /// <summary>
    /// An unbought tower has 0; the first buy raises both levels to 1, giving 2, which the level
    /// label shows as 1.
    /// </summary>
    public long TotalLevel
    {
        get
        {
            return DamageLevel + SpeedLevel;
        }
    }

    public long DamageLevel
    {
        get
        {
            return damageLevel;
        }
        // Negative values clamp to 0, and the result is written into the profile entry at Index on
        // every assignment.
        set
        {
            damageLevel = value;
            if (damageLevel < 0)
            {
                damageLevel = 0;
            }
            ProfileManager.Instance.userProfile.TowerProfiles[Index].DamageLevel = damageLevel;
        }
    }

    public long SpeedLevel
    {
        get
        {
            return speedLevel;
        }
        set
        {
            speedLevel = value;
            if (speedLevel < 0)
            {
                speedLevel = 0;
            }
            ProfileManager.Instance.userProfile.TowerProfiles[Index].SpeedLevel = speedLevel;
        }
    }

    /// <summary>
    /// Cost of the next level, e.g. DamageLevel 5 asks the config for level 6.
    /// </summary>
    public double UpgradeDamageCost
    {
        get
        {
            long nextLevel = DamageLevel + 1;
            return towerConfig.GetAttDamageCost(nextLevel);
        }
    }

    public double UpgradeSpeedCost
    {
        get
        {
            long nextLevel = SpeedLevel + 1;
            return towerConfig.GetAttSpeedCost(nextLevel);
        }
    }

    protected void Awake()
    {
        vfxLevelUp.gameObject.SetActive(false);
        // Going through the setters applies their clamp at 0 and writes the values back to the
        // profile.
        DamageLevel = ProfileManager.Instance.userProfile.TowerProfiles[Index].DamageLevel;
        SpeedLevel = ProfileManager.Instance.userProfile.TowerProfiles[Index].SpeedLevel;

        SkillLabManager.Instance.UnlockSkillLabIfPossible();
    }

    protected void Start()
    {
        // Label shows 0 for an unbought tower, otherwise one less than TotalLevel.
        if (TotalLevel == 0)
        {
            txtTotalLevel.text = TotalLevel.ToString();
        }
        else
        {
            txtTotalLevel.text = (TotalLevel - 1).ToString();
        }

        // An unbought tower shows the first-buy panel and empty slot instead of the cannon; Update
        // also skips it while TotalLevel is 0.
        if (TotalLevel <= 0)
        {
            panelFirstBuy.SetActive(true);
            panelUpgrade.SetActive(false);
            canonTr.gameObject.SetActive(false);
            emptySlot.gameObject.SetActive(true);
        }
        else
        {
            panelFirstBuy.SetActive(false);
            panelUpgrade.SetActive(true);
            canonTr.gameObject.SetActive(true);
            emptySlot.gameObject.SetActive(false);
        }

        // These getters are used only here; UpgradeSpeed derives speed and damage from the raw
        // config values and applies MinAttSpeed itself.
        damage = towerConfig.GetAttDamageAppliedByMinSpeed(DamageLevel);
        speed = towerConfig.GetAttSpeedAppliedByMinSpeed(SpeedLevel);

        // false: setting the sprite at startup plays no sound.
        UpgradeSprite(false);
    }

    /// <summary>
    /// Paired with OnDisable, so a disabled tower neither resets on prestige nor takes cheat
    /// levels.
    /// </summary>
    private void OnEnable()
    {
        GameEvents.ON_PRESTIGE_RESET += OnPrestigeReset;
        GameEvents.ON_CHEAT_UPGRADE_LEVEL += OnCheatUpgradeLevel;
    }

    private void OnDisable()
    {
        GameEvents.ON_PRESTIGE_RESET -= OnPrestigeReset;
        GameEvents.ON_CHEAT_UPGRADE_LEVEL -= OnCheatUpgradeLevel;
    }

    protected void Update()
    {
        if (TotalLevel <= 0)
        {
            return;
        }

        if (!canonTr)
        {
            return;
        }

        reloadTime = 0;
        bulletsPerSec = 1 / speed;
        // speed is the interval, so speed 0.5 reloads every half second.
        reloadTime = speed;

        // Burst shortens the interval, e.g. speed 0.5 with factor 5 gives 0.1 s.
        if (IsBursting)
        {
            reloadTime = speed / skillConfig.BurstExtraSpeedFactor;
        }

        // The reload is capped at 10 shots per second; any faster rate, burst included, becomes a
        // damage multiplier instead, e.g. 25 bullets per second gives 25 / 10 = 2.5x damage per
        // shot; under the cap the multiplier is 1.
        excessDmgMultiplier = 1;
        if (reloadTime < 0.1)
        {
            excessDmgMultiplier = 0.1 / reloadTime;
            reloadTime = 0.1;
        }

        // Time keeps accumulating while no target is found, so the check below stays true until a
        // target appears.
        currentReloadTime += Time.deltaTime;
        if (currentReloadTime > reloadTime)
        {
            if (DetectTarget())
            {
                currentReloadTime = 0;

                if (IsBursting)
                {
                    toBeSpawnedBullet = prefabBurstBullet;
                }
                else
                {
                    // The current index is used before the cap is recomputed; normal shots cycle
                    // prefabs 0 to TotalLevel / 10, clamped to the last array index, e.g.
                    // TotalLevel 25 cycles 0, 1, 2.
                    toBeSpawnedBullet = prefabNormalBullets[currentBulletCount];

                    var maxBulletIndex = (int) (TotalLevel / 10);
                    if (maxBulletIndex >= prefabNormalBullets.Length)
                    {
                        maxBulletIndex = prefabNormalBullets.Length - 1;
                    }

                    currentBulletCount++;
                    if (currentBulletCount > maxBulletIndex)
                    {
                        currentBulletCount = 0;
                    }
                }

                // Damage per shot includes the multiplier from the 10-shots-per-second cap above.
                dmgAppliedToEnemy = damage * excessDmgMultiplier;
                Firing(dmgAppliedToEnemy);
                StartCoroutine(BackToOrigin());

                // Firing clears the cannon's tweens at the start of every shot, so return tweens
                // queued by an earlier shot do not fight the new aim.
                TweenManager.Instance.DoRotationTween(EaseFunction.Linear, canonTr.gameObject, Quaternion.Euler(0, 0, 0), 0.1f, Mathf.Max((float) speed, 0.5f), true);
            }
        }
    }

    /// <summary>
    /// setTo replaces the level instead of adding to it; prestige reset uses it to put the level
    /// back to 1.
    /// </summary>
    public void UpgradeDamage(int amount = 1, bool setTo = false)
    {
        if (setTo)
        {
            DamageLevel = amount;
        }
        else
        {
            DamageLevel += amount;
        }

        damage = towerConfig.GetAttDamageAppliedByMinSpeed(DamageLevel);
        var att_speed = towerConfig.GetAttSpeedAppliedByMinSpeed(SpeedLevel);
        // Unlike Start, this always shows TotalLevel - 1.
        txtTotalLevel.text = (TotalLevel - 1).ToString();
        uiPanelUpgrade.CheckDamageBtn(GameManager.Instance.VisualCurrency);
        skillController.CheckTutoSkill();
        UpgradeSprite();
        TriggerUpgradeSFX();
        skillNotification.CheckNewSkillAvailable();
        GameEvents.ON_TOWER_UPGRADE_FINISHED.Raise(Characteristic.Damage);
        SkillLabManager.Instance.UnlockSkillLabIfPossible();
    }

    public void UpgradeSpeed(int amount = 1, bool setTo = false)
    {
        if (setTo)
        {
            SpeedLevel = amount;
        }
        else
        {
            SpeedLevel += amount;
        }

        // If the raw interval is below MinAttSpeed, speed is held at the minimum and damage scales
        // up to keep damage per second, e.g. raw 0.05 with minimum 0.1 gives speed 0.1 and double
        // damage.
        speed = towerConfig.GetAttSpeedValue(SpeedLevel);

        if (speed < towerConfig.MinAttSpeed)
        {
            damage = towerConfig.GetAttDamageValue(DamageLevel) * towerConfig.MinAttSpeed / speed;
            speed = towerConfig.MinAttSpeed;
        }

        txtTotalLevel.text = (TotalLevel - 1).ToString();
        uiPanelUpgrade.CheckSpeedBtn(GameManager.Instance.VisualCurrency);
        skillController.CheckTutoSkill();
        UpgradeSprite();
        TriggerUpgradeSFX();
        skillNotification.CheckNewSkillAvailable();
        GameEvents.ON_TOWER_UPGRADE_FINISHED.Raise(Characteristic.Speed);
        SkillLabManager.Instance.UnlockSkillLabIfPossible();
    }

    /// <summary>
    /// Charges FirstBuyCost from both currencies, then one UpgradeDamage and one UpgradeSpeed take
    /// both levels from 0 to 1, computing stats and raising the upgrade events before the panels
    /// switch to the upgrade view.
    /// </summary>
    public void OnFirstBuy()
    {
        GameEvents.ON_ANY_SKILL_PANEL_OPEN.Raise();
        GameEvents.ON_TOWER_FIRST_BUY.Raise();
        GetComponent<TowerVFX>().PlayTowerBuyVFX();
        GameManager.Instance.RealCurrency -= towerConfig.FirstBuyCost;
        GameManager.Instance.VisualCurrency -= towerConfig.FirstBuyCost;
        UpgradeDamage();
        UpgradeSpeed();
        ProfileManager.Instance.userProfile.Stats.AmountOfDamageUpgrade++;
        ProfileManager.Instance.userProfile.Stats.AmountOfSpeedUpgrade++;
        panelFirstBuy.SetActive(false);
        panelUpgrade.SetActive(true);
        canonTr.gameObject.SetActive(true);
        emptySlot.gameObject.SetActive(false);
        UpgradeSprite(false);
        TriggerFirstBuySFX();
        TrackingGameEvents.ON_CURRENCY_SPENT.Raise(TrackingEvents.TRACKING_ITEM_NAME.TRACKING_ITEM_NAME_TOWER_FIRST_BUY, towerConfig.FirstBuyCost, 1);
    }

    /// <summary>
    /// Returns false outside PLAYING or when no enemy is on screen, before any physics query.
    /// Within range on EnemyMask it skips enemies above y 4.5, dead ones unless bursting, and bomb,
    /// healer and care-package types; a BossSimple ends the search at once, otherwise the nearest
    /// wins.
    /// </summary>
    private bool DetectTarget()
    {
        if (GameManager.Instance.State != GameManager.GameState.PLAYING)
        {
            return false;
        }

        if (!SpawnManager.Instance.HasAnyEnemyOnScreen)
        {
            return false;
        }

        var hasTarget = false;

        cachedRaycasts = Physics2D.OverlapCircleAll(transform.position, range, GraphicsHelper.GetLayerMask("EnemyMask"));
        closestEnemy = null;
        float minSqrMagnitude = float.MaxValue;

        for (int i = 0; i < cachedRaycasts.Length; i++)
        {
            cachedEnemy = cachedRaycasts[i].GetComponent<Enemy>();
            if (cachedEnemy == null || cachedEnemy.transform.position.y > 4.5f)
            {
                continue;
            }

            if (!IsBursting && cachedEnemy.IsDead)
            {
                continue;
            }

            if (cachedEnemy is BossBoomBomb || cachedEnemy is BossHealedHealer || cachedEnemy is CarePackageItem)
            {
                continue;
            }

            // Breaks out of the loop, so a boss replaces any nearer enemy already seen and later
            // colliders are not checked.
            if (cachedEnemy is BossSimple)
            {
                closestEnemy = cachedEnemy;
                break;
            }

            // Squared distance orders enemies the same as distance without a square root.
            var sqrMagnitude = (cachedEnemy.transform.position - transform.position).sqrMagnitude;
            if (sqrMagnitude < minSqrMagnitude)
            {
                minSqrMagnitude = sqrMagnitude;
                closestEnemy = cachedEnemy;
            }
        }

        // A dead pick, possible only while bursting, still returns false; a valid target is told
        // which tower is chasing it.
        if (closestEnemy != null && !closestEnemy.IsDead)
        {
            hasTarget = true;
            closestEnemy.ChasingTower = this;
        }

        return hasTarget;
    }

    private void Firing(double dmg)
    {
        TweenManager.Instance.ClearTweens(canonTr.gameObject);
        // Atan2 gives the tower-to-target angle in radians; 57.29578 converts to degrees, and -90
        // makes rotation 0 face straight up, e.g. a target directly to the right gives -90.
        var angle = Mathf.Atan2(closestEnemy.transform.position.y - transform.position.y, closestEnemy.transform.position.x - transform.position.x);
        TweenManager.Instance.DoRotationTween(EaseFunction.Linear, canonTr.gameObject, Quaternion.Euler(0, 0, -90 + angle * 57.29578f), (float)speed * 0.5f, 0, true);

        var isCritical = false;
        // A uniform roll in 0 to 1 against the commander crit rate, e.g. rate 0.2 crits about one
        // shot in five.
        if (Random.Range(0f, 1f) < CommanderLevelManager.Instance.GetCritRate())
        {
            isCritical = true;
        }

        // The target hears of the damage and crit before the bullet is spawned.
        closestEnemy.PreHit(dmg, isCritical);

        // A crit overrides both the burst and the normal prefab choice.
        if (isCritical)
        {
            toBeSpawnedBullet = prefabCriticalBullet;
        }

        ShootBullet(bulletPoint.position, dmg, closestEnemy, toBeSpawnedBullet, isCritical);

        StatEvents.ON_DAMAGE_DEALT_BY_TOWERS.Raise(dmg);

        TriggerShootAnim();
        TriggerShootSFX();
    }

    /// <summary>
    /// Waits the shared quarter-second delay, then tweens the cannon back to zero rotation.
    /// </summary>
    private IEnumerator BackToOrigin()
    {
        yield return DelayUtils.Scaled.WAIT_ONE_FOURTH_SEC;
        TweenManager.Instance.DoRotationTween(EaseFunction.Linear, canonTr.gameObject, Quaternion.Euler(0, 0, 0), 0.1f, Mathf.Max((float) speed, 0.5f), true);
    }

    private void TriggerShootAnim()
    {
        if (animator.gameObject.activeSelf)
        {
            animator.SetTrigger(SHOOT_TRIGGER);
        }
    }

    private void TriggerShootSFX()
    {
        if (IsBursting)
        {
            SoundMgr.Instance.PlaySFX(SoundDefine.ID.AP_TOWER_SKILL_BURST);
        }
        else
        {
            // Only Index 0 to 3 has a shot sound; any other index plays none.
            switch (Index)
            {
                case 0:
                    SoundMgr.Instance.PlaySFX(SoundDefine.ID.AP_TOWER_SHOOT_1);
                    break;
                case 1:
                    SoundMgr.Instance.PlaySFX(SoundDefine.ID.AP_TOWER_SHOOT_2);
                    break;
                case 2:
                    SoundMgr.Instance.PlaySFX(SoundDefine.ID.AP_TOWER_SHOOT_3);
                    break;
                case 3:
                    SoundMgr.Instance.PlaySFX(SoundDefine.ID.AP_TOWER_SHOOT_4);
                    break;
            }
        }
    }

    private void TriggerFirstBuySFX()
    {
        SoundMgr.Instance.PlaySFX(SoundDefine.ID.AP_TOWER_BUY);
    }

    private void TriggerUpgradeSFX()
    {
        SoundMgr.Instance.PlaySFX(SoundDefine.ID.AP_TOWER_UPGRADE);
    }

    private void TriggerChangeShapeSFX()
    {
        SoundMgr.Instance.PlaySFX(SoundDefine.ID.AP_TOWER_CHANGE_SHAPE);
    }

    public void SetSKillTrackingId(int value)
    {
        skillTrackingId = value;
    }

    private const string SHOOT_TRIGGER = "ShootTrigger";

    private Collider2D[] cachedRaycasts;

    private Enemy cachedEnemy;

    private Bullet cachedBullet;

    public void ShootBullet(Vector3 startPos, double damage, Enemy target, GameObject toBeSpawned, bool isCritical)
    {
        // Spawn is called on the prefab; a prefab without a Bullet component spawns but is not
        // shot.
        cachedBullet = toBeSpawned.Spawn().GetComponent<Bullet>();
        if (cachedBullet != null)
        {
            var skillType = SkillType.NONE;
            if (IsBursting)
            {
                skillType = SkillType.BURST;
            }
            else
            {
                skillTrackingId = 0;
            }

            cachedBullet.Shoot(startPos, target, damage, skillType, isCritical, skillTrackingId);
        }
    }

    /// <summary>
    /// Levels go back to 1, not 0, so the tower stays bought with TotalLevel 2; the first sprites
    /// are then set directly, overriding what UpgradeSprite chose.
    /// </summary>
    public void OnPrestigeReset(long prestige)
    {
        UpgradeDamage(1, true);
        UpgradeSpeed(1, true);
        skillController.SetSkill(SkillType.NONE);
        spriteRenderer.sprite = towerConfig.towerSprites[0];
        imgLoadingSkill.sprite = towerConfig.towerLoadings[0];
    }

    protected void UpgradeSprite(bool triggerSFX = true)
    {
        if (!spriteRenderer)
        {
            return;
        }

        // max
        if (TotalLevel + 1 >= towerConfig.ChangeShapeThresholds[towerConfig.ChangeShapeThresholds.Length - 1])
        {
            // Reached once TotalLevel + 1 meets the last threshold, e.g. last threshold 100 with
            // TotalLevel 99; the sprite uses the last threshold's index.
            spriteRenderer.sprite = towerConfig.towerSprites[towerConfig.ChangeShapeThresholds.Length - 1];
            imgLoadingSkill.sprite = towerConfig.towerLoadings[towerConfig.towerLoadings.Length - 1];
            if (triggerSFX)
            {
                TriggerUpgradeSFX();
            }

            return;
        }

        // Finds the band where TotalLevel is above threshold i and at most threshold i + 1, e.g.
        // thresholds 0, 10, 30 with TotalLevel 12 pick band 1.
        for (int i = 0; i < towerConfig.ChangeShapeThresholds.Length; i++)
        {
            if (TotalLevel > towerConfig.ChangeShapeThresholds[i] && TotalLevel <= towerConfig.ChangeShapeThresholds[i + 1])
            {
                // With sound on, a band whose sprite differs from the current one plays the
                // shape-change sound, otherwise the upgrade sound.
                if (triggerSFX)
                {
                    if (spriteRenderer.sprite != towerConfig.towerSprites[i])
                    {
                        TriggerChangeShapeSFX();
                    }
                    else
                    {
                        TriggerUpgradeSFX();
                    }
                }

                spriteRenderer.sprite = towerConfig.towerSprites[i];
                // Loading images repeat every five bands.
                imgLoadingSkill.sprite = towerConfig.towerLoadings[i % 5];
                return;
            }
        }
    }

    private void OnCheatUpgradeLevel(int level)
    {
        // Integer division splits the levels, e.g. 5 gives 2 each and the remainder is dropped.
        UpgradeDamage(level / 2);
        UpgradeSpeed(level / 2);
    }

    public TowerSkillController GetTowerSkillController()
    {
        return skillController;
    }
}
