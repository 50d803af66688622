/*
 * Drives a tower's single equipped skill. A cooldown counter exists for each configured skill type
 * and is ticked every frame, and the equipped skill's progress is drawn on an icon and a button.
 * Activation spawns effects and raises game events, scaled by an enhance factor plus skill-lab
 * upgrades. The equipped choice is read from and written back to the tower's profile entry. Two
 * static actions link all enabled controllers, so one tower's RELOAD resets the others' cooldowns
 * and its ENHANCE queues timed grants on them, each consumed by the next activation.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static TrackingEvents;

public class TowerSkillController : MonoBehaviour
{
    [SerializeField]
    private GameObject prefabDamageField;

    [SerializeField]
    private GameObject prefabMine;

    [SerializeField]
    private GameObject prefabShockwave;

    [SerializeField]
    private GameObject prefabElectricWave;

    [SerializeField]
    private GameObject prefabPush;

    [SerializeField]
    private GameObject prefabFreeze;

    [SerializeField]
    private GameObject prefabReload;

    [SerializeField]
    private GameObject prefabTimewave;

    [SerializeField]
    private Tower tower;

    [SerializeField]
    private SkillConfig skillConfig;

    [SerializeField]
    private Transform cannonTr;

    public SkillType CurrentSkill = SkillType.NONE;

    [SerializeField]
    private UISkillBtn btnActivateSkill;

    [SerializeField]
    private Image imgCurrentSkill;

    [SerializeField]
    private Image imgLoadingSkill;

    [SerializeField]
    private Laser laser;

    [SerializeField]
    private GameObject[] allies;

    [SerializeField]
    private GameObject tutoStep3;

    [SerializeField]
    private GameObject tutoStep4;

    [SerializeField]
    private GameObject vfxEnhance;

    /// <summary>
    /// Holds one counter per skill type listed in skillConfig, keyed by type; every lookup for the
    /// equipped skill indexes into this map.
    /// </summary>
    private Dictionary<SkillType, CooldownCounter> cooldownCounters;
    private Transform skillTransform;
    /// <summary>
    /// Records the wall-clock moment the app lost focus, read back when focus returns to work out
    /// the time spent away.
    /// </summary>
    private DateTime timeWhenLostFocus;
    /// <summary>
    /// Holds the visible width of the orthographic camera in world units, used to spread TRAP mines
    /// across the screen.
    /// </summary>
    private float screenWidth;

    /// <summary>
    /// These actions are static, so every enabled controller subscribes in OnEnable, and raising
    /// one from any tower reaches all of them, including the raiser.
    /// </summary>
    public static Action OnReloadSkillActivated;
    public static Action OnEnhanceSkillActivated;

    /// <summary>
    /// Each entry is the remaining seconds of one enhance grant; grants stack as separate entries,
    /// and any entry makes IsEnhance true.
    /// </summary>
    private List<float> enhanceDurations;
    /// <summary>
    /// Holds a snapshot of the counter keys taken once in Start, iterated whenever every counter
    /// has to be adjusted.
    /// </summary>
    private List<SkillType> cachedSkillKeys;

    TowerVFX m_towerVFXController;

    private void Start()
    {
        enhanceDurations = new List<float>();

        // World width is 2 × orthographic size × aspect ratio; for example, size 5 at 1920×1080
        // gives 2 × 5 × 1.778 ≈ 17.8 units.
        screenWidth = 2.0f * Camera.main.orthographicSize * Screen.width / Screen.height;

        m_towerVFXController = GetComponent<TowerVFX>();

        cooldownCounters = new Dictionary<SkillType, CooldownCounter>();
        // Dictionary.Add throws if the config lists the same skill type twice.
        for (int i = 0; i < skillConfig.skills.Length; i++)
        {
            cooldownCounters.Add(skillConfig.skills[i].Type, new CooldownCounter(skillConfig.skills[i].CooldownTime));
        }

        skillTransform = btnActivateSkill.gameObject.transform;
        // The profile stores the skill as an int, which is cast back to the enum; NONE here leaves
        // both images hidden.
        CurrentSkill = (SkillType)ProfileManager.Instance.userProfile.TowerProfiles[tower.Index].Skill;

        cachedSkillKeys = new List<SkillType>(cooldownCounters.Keys);

        RefreshDisplay();
        // Applies lab upgrades to the RELOAD and ENHANCE cooldowns, which must happen after the
        // counters have been built above.
        UpdateCooldownSkills();
    }

    /// <summary>
    /// Every subscription here is mirrored in OnDisable, so a disabled controller stops reacting to
    /// the shared static actions and game events.
    /// </summary>
    public void OnEnable()
    {
        VFXEvents.TOWER_DESTROY_VFX += OnDeath;

        OnReloadSkillActivated += ReloadSkillActivated;
        OnEnhanceSkillActivated += EnhanceSkillActivated;

        GameEvents.ON_CHEAT_RELOAD_ALL_SKILLS += OnCheatReloadAll;

        GameEvents.ON_SKILL_LAB_UPGRADED += OnSkillUpgraded;
    }
    public void OnDisable()
    {

        VFXEvents.TOWER_DESTROY_VFX -= OnDeath;

        OnReloadSkillActivated -= ReloadSkillActivated;
        OnEnhanceSkillActivated -= EnhanceSkillActivated;

        GameEvents.ON_CHEAT_RELOAD_ALL_SKILLS -= OnCheatReloadAll;

        GameEvents.ON_SKILL_LAB_UPGRADED -= OnSkillUpgraded;
    }

    private void Update()
    {
        // Counters tick before FillUpSkill reads them, so the button reflects this frame's
        // progress.
        RunCounters();
        FillUpSkill();

        UpdateSkillTransform();

        UpdateEnhanceDuration();
    }


    private void OnDeath()
    {
        // Cancelling first drops any long-delay turn-off queued by an ALLY or BURST activation, so
        // only the 0.1 s shutdown runs after the destroy effect.
        this.CancelInvoke("TurnOffAllies");
        this.Invoke("TurnOffAllies", 0.1f);

        this.CancelInvoke("TurnOffBursting");
        this.Invoke("TurnOffBursting", 0.1f);
    }


    private void UpdateSkillTransform()
    {
        // Keeps the skill button aligned with the cannon's rotation every frame.
        skillTransform.rotation = cannonTr.rotation;
    }

    public void SetSkill(SkillType type)
    {
        // Re-selecting the equipped skill does nothing, so its counter is not restarted.
        if (CurrentSkill == type)
        {
            return;
        }

        CurrentSkill = type;
        if (CurrentSkill != SkillType.NONE)
        {
            // Calls Run(0) on the newly chosen skill's counter, the same call most activations
            // make; NONE has no counter and is skipped.
            cooldownCounters[CurrentSkill].Run(0);
        }

        // Persists the choice so that Start restores it later.
        ProfileManager.Instance.userProfile.TowerProfiles[tower.Index].Skill = (int)CurrentSkill;

        RefreshDisplay();
    }

    public void RefreshDisplay()
    {
        // With no skill, both images are hidden. Otherwise the icon is set white and the overlay
        // takes the skill's loading colour, and FillUpSkill greys the icon while the counter is
        // not ready.
        if (CurrentSkill == SkillType.NONE)
        {
            imgCurrentSkill.enabled = false;
            imgLoadingSkill.enabled = false;
        }
        else
        {
            SkillConfig.Skill current = skillConfig.GetSkill(CurrentSkill);
            imgCurrentSkill.enabled = true;
            imgLoadingSkill.enabled = true;
            imgCurrentSkill.sprite = current.Icon;
            imgCurrentSkill.color = Color.white;
            imgLoadingSkill.color = current.LoadingColor;
        }
    }

    public void ActivateSkill()
    {
        // Readiness is not checked here; the button is only made interactable when FillUpSkill
        // finds the counter ready.
        if (CurrentSkill == SkillType.NONE)
        {
            return;
        }

        m_towerVFXController.PlaySkill( CurrentSkill );
        VFXEvents.GLOBAL_SKILL_VFX.Raise(CurrentSkill);

        // Creates the usage entry at 0 on first use, so the increment below never reads a missing
        // key.
        if (!ProfileManager.Instance.userProfile.Stats.SkillUsageCounter.ContainsKey((int)CurrentSkill))
        {
            ProfileManager.Instance.userProfile.Stats.SkillUsageCounter.Add((int)CurrentSkill, 0);
        }
        ProfileManager.Instance.userProfile.Stats.SkillUsageCounter[(int)CurrentSkill] = ProfileManager.Instance.userProfile.Stats.SkillUsageCounter[(int)CurrentSkill] + 1;

        StopAllCoroutines();
        if (CurrentSkill == SkillType.FREEZE)
        {
            // Most branches build a multiplier from the enhance factor (or 1) plus the lab
            // increment as a fraction. For example, EnhanceFactor 1.5 and DurationIncrement 20
            // give 1.7, so a 4 s freeze lasts 6.8 s; without enhance the multiplier is 1.2.
            float enhanceFactor = IsEnhance ? skillConfig.EnhanceFactor : 1;
            enhanceFactor += SkillLabManager.Instance.GetCurrentTotalSkillUpgrade(SkillType.FREEZE).DurationIncrement / 100f;
            GameEvents.ON_SKILL_FREEZE_ACTIVATED.Raise(skillConfig.FreezeDuration * enhanceFactor);

            GameObject go = prefabFreeze.Spawn();
            go.transform.position = Vector3.zero;

            SoundMgr.Instance.PlaySFX(SoundDefine.ID.AP_TOWER_SKILL_FREEZE);
            cooldownCounters[CurrentSkill].Run(0);
        }
        else if (CurrentSkill == SkillType.LASER)
        {
            laser.gameObject.SetActive(true);
            float enhanceFactor = IsEnhance ? skillConfig.EnhanceFactor : 1;
            enhanceFactor += SkillLabManager.Instance.GetCurrentTotalSkillUpgrade(SkillType.LASER).DamageIncrement / 100f;
            // Laser damage is tower damage × LaserDamageFactor × multiplier, while LaserDuration
            // is used unscaled.
            laser.Setup(tower.damage * skillConfig.LaserDamageFactor * enhanceFactor);
            // Cancelling first means a re-activation restarts the full laser duration instead of
            // leaving an earlier shutdown pending.
            this.CancelInvoke("TurnOffLaser");
            this.Invoke("TurnOffLaser", skillConfig.LaserDuration);

            SoundMgr.Instance.PlaySFX(SoundDefine.ID.AP_TOWER_SKILL_LASER);
            GameEvents.ON_SKILL_LASER_ACTIVATED.Raise();
            cooldownCounters[CurrentSkill].Run(0);
        }
        else if (CurrentSkill == SkillType.PUSH)
        {
            float enhanceFactor = IsEnhance ? skillConfig.EnhanceFactor : 1;
            enhanceFactor += SkillLabManager.Instance.GetCurrentTotalSkillUpgrade(SkillType.PUSH).DamageIncrement / 100f;
            // PUSH scales its magnitude with the lab damage increment, not a duration increment.
            GameEvents.ON_SKILL_PUSH_ACTIVATED.Raise(skillConfig.PushMagnitude * enhanceFactor);

            GameObject go = prefabPush.Spawn();
            go.transform.position = new Vector3(0, 1, 0);

            SoundMgr.Instance.PlaySFX(SoundDefine.ID.AP_TOWER_SKILL_PUSH);
            cooldownCounters[CurrentSkill].Run(0);
        }
        else if (CurrentSkill == SkillType.SHOCKWAVE)
        {
            ShockwaveExplosion explosion = prefabShockwave.Spawn().GetComponent<ShockwaveExplosion>();
            float enhanceFactor = IsEnhance ? skillConfig.EnhanceFactor : 1;
            enhanceFactor += SkillLabManager.Instance.GetCurrentTotalSkillUpgrade(SkillType.SHOCKWAVE).DamageIncrement / 100f;
            explosion.transform.position = Vector3.zero;
            explosion.Setup(tower.damage * skillConfig.ShockwaveDamageFactor * enhanceFactor);

            SoundMgr.Instance.PlaySFX(SoundDefine.ID.AP_TOWER_SKILL_SHOCKWAVE);
            GameEvents.ON_SKILL_SHOCKWAVE_ACTIVATED.Raise();
            cooldownCounters[CurrentSkill].Run(0);
        }
        else if (CurrentSkill == SkillType.ALLY)
        {
            // All allies spawned by this activation share one tracking id.
            int skillId = TrackingData.GetInstance().GetNextSkillId();
            for (int i = 0; i < allies.Length; i++)
            {
                allies[i].SetActive(true);

                MiniTower mt = allies[i].GetComponent<MiniTower>();
                if (mt != null)
                {
                    mt.SetSkillTrackingId(skillId);
                }
            }

            float enhanceFactor = IsEnhance ? skillConfig.EnhanceFactor : 1;
            enhanceFactor += SkillLabManager.Instance.GetCurrentTotalSkillUpgrade(SkillType.ALLY).DurationIncrement / 100f;
            this.CancelInvoke("TurnOffAllies");
            // Allies switch off after AllyTime × multiplier, and the same span is passed to Run,
            // whereas most skills pass 0.
            this.Invoke("TurnOffAllies", skillConfig.AllyTime * enhanceFactor);

            GameEvents.ON_SKILL_ALLY_ACTIVATED.Raise();

            cooldownCounters[CurrentSkill].Run(skillConfig.AllyTime * enhanceFactor);
        }
        else if (CurrentSkill == SkillType.BURST)
        {
            int skillId = TrackingData.GetInstance().GetNextSkillId();
            // IsBursting stays set until TurnOffBursting fires, BurstDuration × multiplier seconds
            // later, and that span also goes to Run.
            tower.SetSKillTrackingId(skillId);
            m_towerVFXController.PlayBurstSkillVFX( true );
            tower.IsBursting = true;

            this.CancelInvoke("TurnOffBursting");
            float enhanceFactor = IsEnhance ? skillConfig.EnhanceFactor : 1;
            enhanceFactor += SkillLabManager.Instance.GetCurrentTotalSkillUpgrade(SkillType.BURST).DurationIncrement / 100f;
            this.Invoke("TurnOffBursting", skillConfig.BurstDuration * enhanceFactor);

            GameEvents.ON_SKILL_BURST_ACTIVATED.Raise();
            cooldownCounters[CurrentSkill].Run(skillConfig.BurstDuration * enhanceFactor);
        }
        else if (CurrentSkill == SkillType.TIME_BUBBLE)
        {
            float enhanceFactor = IsEnhance ? skillConfig.EnhanceFactor : 1;
            enhanceFactor += SkillLabManager.Instance.GetCurrentTotalSkillUpgrade(SkillType.TIME_BUBBLE).DurationIncrement / 100f;
            GameEvents.ON_SKILL_TIME_BUBBLE_ACTIVATED.Raise(skillConfig.TimeBubbleSlowdownDuration * enhanceFactor, skillConfig.TimeBubbleSlowdownFactor);

            GameObject go = prefabTimewave.Spawn();
            go.transform.position = Vector3.zero;

            SoundMgr.Instance.PlaySFX(SoundDefine.ID.AP_TOWER_SKILL_BUBBLE);
            cooldownCounters[CurrentSkill].Run(0);
        }
        else if (CurrentSkill == SkillType.ELECTRIC)
        {
            ElectricExplosion explosion = prefabElectricWave.Spawn().GetComponent<ElectricExplosion>();
            float enhanceFactor = IsEnhance ? skillConfig.EnhanceFactor : 1;
            // Damage and duration increments are added to the enhance factor separately. With
            // EnhanceFactor 1, DamageIncrement 10 and DurationIncrement 50, damage scales by 1.1
            // and the freeze duration by 1.5.
            float enhanceFactorDmg = SkillLabManager.Instance.GetCurrentTotalSkillUpgrade(SkillType.ELECTRIC).DamageIncrement / 100f;
            float enhanceFactorDuration = SkillLabManager.Instance.GetCurrentTotalSkillUpgrade(SkillType.ELECTRIC).DurationIncrement / 100f;
            explosion.transform.position = Vector3.zero;
            explosion.Setup(tower.damage * skillConfig.ElectricDamageFactor * (enhanceFactor + enhanceFactorDmg));

            SoundMgr.Instance.PlaySFX(SoundDefine.ID.AP_TOWER_SKILL_ELECTRIC);
            GameEvents.ON_SKILL_ELECTRIC_ACTIVATED.Raise(skillConfig.ElectricFreezeDuration * (enhanceFactor + enhanceFactorDuration));
            cooldownCounters[CurrentSkill].Run(0);
        }
        else if (CurrentSkill == SkillType.TRAP)
        {
            int skillId = TrackingData.GetInstance().GetNextSkillId();

            float enhanceFactor = IsEnhance ? skillConfig.EnhanceFactor : 1;
            // Enhance multiplies the mine count and the result is truncated, so TrapCount 5 × 1.5
            // = 7.5 gives 7 mines.
            int trapCount = (int)(skillConfig.TrapCount * enhanceFactor);
            // Mines share 80% of the screen width. With a width of 10 and 4 mines, range is 2 and
            // the slots are 2, 4, 6 and 8 minus 5, giving −3, −1, 1 and 3, each jittered by up to
            // ±0.8.
            float range = (screenWidth * 0.8f) / trapCount;
            for (int i = 0; i < trapCount; i++)
            {
                MineTrap mine = prefabMine.Spawn().GetComponent<MineTrap>();
                float xPos = range * (i + 1) + UnityEngine.Random.Range(-range / 2.5f, range / 2.5f) - screenWidth / 2.0f;
                float yPos = UnityEngine.Random.Range(-1f, 3);
                // Each mine starts at the tower, and Setup receives the computed point, with y
                // between −1 and 3.
                mine.transform.position = this.transform.position;

                // Trap damage uses TrapDamageFactor plus the lab increment and ignores enhance.
                double damage = tower.damage * (skillConfig.TrapDamageFactor + SkillLabManager.Instance.GetCurrentTotalSkillUpgrade(SkillType.TRAP).DamageIncrement / 100f);
                mine.Setup(new Vector3(xPos, yPos), damage, skillConfig.TrapDelayDuration);
                mine.SetSkillTrackingId(skillId);
            }

            SoundMgr.Instance.PlaySFX(SoundDefine.ID.AP_TOWER_SKILL_TRAP);
            cooldownCounters[CurrentSkill].Run(0);
        }
        else if (CurrentSkill == SkillType.DAMAGE_FIELD)
        {
            GameObject go = prefabDamageField.Spawn();
            DamageField field = go.GetComponent<DamageField>();
            field.transform.position = Vector3.zero;

            float enhanceFactor = IsEnhance ? skillConfig.EnhanceFactor : 1;
            // Here the lab increment is added to 1 rather than to the enhance factor, so
            // DurationIncrement 25 gives 1.25× duration with or without enhance.
            float durationFactor = 1 + SkillLabManager.Instance.GetCurrentTotalSkillUpgrade(SkillType.DAMAGE_FIELD).DurationIncrement / 100f;

            field.transform.position = Vector3.zero;
            // The lab duration increment lengthens the field; enhance raises its damage.
            field.Setup(tower.damage * skillConfig.DmgFieldDamageFactor * enhanceFactor, skillConfig.DmgFieldDuration * durationFactor);

            SoundMgr.Instance.PlaySFX(SoundDefine.ID.AP_TOWER_SKILL_FIELD);
            cooldownCounters[CurrentSkill].Run(0);
        }
        else if (CurrentSkill == SkillType.RELOAD)
        {
            // Every enabled controller receives this and resets its own equipped skill's counter;
            // this controller returns early because its skill is RELOAD.
            OnReloadSkillActivated.Raise();

            SoundMgr.Instance.PlaySFX(SoundDefine.ID.AP_TOWER_SKILL_RELOAD);
            cooldownCounters[CurrentSkill].Run(0);
        }
        else if (CurrentSkill == SkillType.ENHANCE)
        {
            // Other controllers each add an EnhanceDuration entry, while this one skips itself
            // because its skill is ENHANCE.
            OnEnhanceSkillActivated.Raise();

            SoundMgr.Instance.PlaySFX(SoundDefine.ID.AP_TOWER_SKILL_ENHANCE);
            cooldownCounters[CurrentSkill].Run(0);
        }

        // Every activation, RELOAD and ENHANCE included, consumes the oldest pending grant, so
        // each grant boosts at most one use before it expires.
        if (enhanceDurations.Count!=0) {
            enhanceDurations.RemoveAt(0);
        }
        TrackingGameEvents.ON_SKILL_USED.Raise(CurrentSkill);
    }

    public bool IsEnhance {
        get {
            return enhanceDurations.Count != 0;
        }
    }
    
    /// <summary>
    /// Shows the enhance VFX while grants are pending and hides it once none remain. Each grant is
    /// counted down by Time.deltaTime, which follows the time scale, and a grant is removed once it
    /// reaches 0.
    /// </summary>
    private void UpdateEnhanceDuration()
    {
        if ( enhanceDurations.Count != 0 ) {
            if (!vfxEnhance.activeSelf) {
                vfxEnhance.gameObject.SetActive(true);
            }
        } else {
            if (vfxEnhance.activeSelf) {
                vfxEnhance.gameObject.SetActive(false);
            }
            return;
        }

        for (int i = 0; i < enhanceDurations.Count; i++) {
            enhanceDurations[i] = enhanceDurations[i] - Time.deltaTime;

            if ( enhanceDurations[i] <= 0 ) {
                enhanceDurations.RemoveAt(i);
            }
        }
    }

    private void EnhanceSkillActivated()
    {
        // The controller that raised ENHANCE gets no grant of its own.
        if (CurrentSkill == SkillType.ENHANCE)
        {
            return;
        }
        enhanceDurations.Add( skillConfig.EnhanceDuration );
    }

    private void ReloadSkillActivated()
    {
        // RELOAD does not reset itself, and NONE has no counter to reset.
        if (CurrentSkill == SkillType.RELOAD || CurrentSkill == SkillType.NONE) 
        {
            return;
        }
        // Setting CurrentTime to 0 is the same step the cheat handler and the laser tutorial apply
        // to a counter.
        cooldownCounters[CurrentSkill].CurrentTime = 0;

        GameObject go = prefabReload.Spawn();
        go.transform.position = this.transform.position;
    }

    /// <summary>
    /// This method, TurnOffLaser and TurnOffAllies are also called by name through Invoke, so the
    /// strings in ActivateSkill and OnDeath must match their names.
    /// </summary>
    public void TurnOffBursting() {
        tower.IsBursting = false;
        VFXEvents.STOP_GLOBAL_SKILL_VFX.Raise(SkillType.BURST);
        m_towerVFXController.PlayBurstSkillVFX( false );
    }

    private void TurnOffLaser()
    {
        laser.gameObject.SetActive(false);
        VFXEvents.STOP_GLOBAL_SKILL_VFX.Raise(SkillType.LASER);
    }

    private void TurnOffAllies()
    {
        VFXEvents.STOP_GLOBAL_SKILL_VFX.Raise(SkillType.ALLY);
        for (int i = 0; i < allies.Length; i++)
        {
            allies[i].SetActive(false);
        }
    }

    private void RunCounters()
    {
        // Every counter is ticked, not only the equipped skill's.
        foreach (KeyValuePair<SkillType, CooldownCounter> entry in cooldownCounters)
        {
            entry.Value.Tick();
        }
    }

    public void FillUpSkill()
    {
        if (CurrentSkill == SkillType.NONE)
        {
            return;
        }

        // Runs every frame from Update. A ready counter shows a full fill, a white icon and an
        // active button; otherwise the fill follows Percent, with a grey icon and a locked button.
        if (cooldownCounters[CurrentSkill].IsReady)
        {
            imgLoadingSkill.fillAmount = 1f;
            imgCurrentSkill.color = Color.white;
            btnActivateSkill.Interactable = true;
        }
        else
        {
            imgLoadingSkill.fillAmount = cooldownCounters[CurrentSkill].Percent;
            imgCurrentSkill.color = Color.gray;
            btnActivateSkill.Interactable = false;
        }
    }

    public void CheckTutoSkill()
    {
        // The check matches only the exact level one above the laser unlock level, and at that
        // level it equips LASER. On the first time only, it also zeroes the laser counter, shows
        // tutorial step 3 and marks it as seen.
        if (tower.TotalLevel == skillConfig.GetSkill(SkillType.LASER).LvlToUnlock + 1)
        {
            SetSkill(SkillType.LASER);
            if (!ProfileManager.Instance.userProfile.Tutos.SeenStep3)
            {
                cooldownCounters[CurrentSkill].CurrentTime = 0;

                tutoStep3.SetActive(true);
                ProfileManager.Instance.userProfile.Tutos.SeenStep3 = true;

                TrackingGameEvents.ON_TUTORIAL_INTERACTION.Raise(
                        TRACKING_TUTORIAL_ACTION.TRACKING_TUTORIAL_ACTION_TUTORIAL_STARTED,
                        TRACKING_TUTORIAL_PROGRESS.TRACKING_TUTORIAL_PROGRESS_USE_FIRST_SKILL);
            }
        }


        // Step 4 is shown once at its level and leaves the equipped skill unchanged.
        if (tower.TotalLevel == skillConfig.GetSkill(SkillType.ELECTRIC).LvlToUnlock + 1)
        {
            if (!ProfileManager.Instance.userProfile.Tutos.SeenStep4)
            {
                tutoStep4.SetActive(true);
                ProfileManager.Instance.userProfile.Tutos.SeenStep4 = true;

                TrackingGameEvents.ON_TUTORIAL_INTERACTION.Raise(
                        TRACKING_TUTORIAL_ACTION.TRACKING_TUTORIAL_ACTION_TUTORIAL_STARTED,
                        TRACKING_TUTORIAL_PROGRESS.TRACKING_TUTORIAL_PROGRESS_OPEN_SKILL_PANEL);
            }
        }
    }

    void OnApplicationFocus(bool focus)
    {
        // Focus changes before the game has started are ignored, so no away time is recorded or
        // applied.
        if (!GameManager.Instance.Started)
        {
            return;
        }

        if (!focus)
        {
            timeWhenLostFocus = DateTime.Now;
        }
        else
        {
            // Away time comes from the system clock, so 90 s away lowers every counter's
            // CurrentTime by 90.
            double focusTime = (DateTime.Now - timeWhenLostFocus).TotalSeconds;

            foreach (SkillType skill in cachedSkillKeys)
            {
                cooldownCounters[skill].CurrentTime -= (float)focusTime;
            }
        }
    }

    private void OnCheatReloadAll()
    {
        foreach (SkillType skill in cachedSkillKeys)
        {
            cooldownCounters[skill].CurrentTime = 0;
        }
    }

    public bool IsSkillReady()
    {
        // NONE reports not ready instead of looking up a counter that does not exist.
        if ( CurrentSkill == SkillType.NONE ) {
            return false;
        }
        return cooldownCounters[ CurrentSkill ].IsReady;
    }

    private void OnSkillUpgraded(SkillType type)
    {
        // Only RELOAD and ENHANCE lab upgrades change cooldowns; the other skills read their
        // increments at activation.
        if (type == SkillType.RELOAD || type == SkillType.ENHANCE)
        {
            UpdateCooldownSkills();
        }
    }

    private void UpdateCooldownSkills()
    {
        for (int i = 0; i < skillConfig.skills.Length; i++)
        {
            SkillType type = skillConfig.skills[i].Type;
            if (type == SkillType.RELOAD || type == SkillType.ENHANCE)
            {
                SkillConfig.Skill skill = skillConfig.GetSkill(type);
                // For these two skills DurationIncrement shortens the cooldown: 30 gives 0.7 ×
                // CooldownTime, so 60 s becomes 42 s, and from 100 upward Max clamps the factor to
                // 0.
                float reduce = Mathf.Max(0, 1f - SkillLabManager.Instance.GetCurrentTotalSkillUpgrade(type).DurationIncrement / 100f);
                // Only TotalTime is replaced, and CurrentTime is left untouched.
                cooldownCounters[type].TotalTime = skill.CooldownTime * reduce;
            }
        }
    }
}
