/*
 * Drives a tower's visual effects and its visibility. Awake builds the particle systems once and
 * subscribes to the static wave start, revive and tower destroy events; OnDestroy removes those
 * subscriptions. A destroy event plays the death effect and hides the tower body and the children
 * of the skill button. Wave start or revive shows them again. The public Play methods fire the
 * upgrade, burst, buy and skill effects.
 */
using UnityEngine;

public class TowerVFX : MonoBehaviour
{
    [SerializeField] private Tower tower;
    [SerializeField] private GameObject MainTowerRenderer;
    [SerializeField] private Animator TowerDisplayAnimator;
    [SerializeField] private GameObject tower_skill_btn;

    [SerializeField] private GameObject vfx_tower_death_prefab;
    [SerializeField] private GameObject vfx_tower_upgrade_DMG;
    [SerializeField] private GameObject vfx_tower_upgrade_SPD;
    [SerializeField] private GameObject vfx_tower_skill_burst;
    [SerializeField] private GameObject vfx_tower_bought;

    private ParticleSystem m_towerDeathVFX;
    private ParticleSystem m_tower_upgrade_DMG_vfx;
    private ParticleSystem m_tower_upgrade_DMG_Child_vfx;
    private ParticleSystem m_tower_upgrade_SPD_vfx;
    private ParticleSystem m_tower_upgrade_SPD_Child_vfx;
    private ParticleSystem m_vfx_tower_skill_burst;
    private ParticleSystem m_vfx_tower_bought;

    private void Awake()
    {
        // Static events outlive this object, so each subscription made here is paired with a
        // removal in OnDestroy.
        GameEvents.ON_WAVE_START += OnWaveStart;
        GameEvents.ON_WAVE_REVIVE += OnWaveRevive;

        VFXEvents.TOWER_DESTROY_VFX += OnTowerDeath;
        Init();
    }

    private void OnDestroy()
    {
        GameEvents.ON_WAVE_START -= OnWaveStart;
        GameEvents.ON_WAVE_REVIVE -= OnWaveRevive;

        VFXEvents.TOWER_DESTROY_VFX -= OnTowerDeath;
    }

    private void Init()
    {
        // This is parented to this object, not to the tower body, so the death effect still shows
        // after HideTowerDisplay deactivates the renderer.
        m_towerDeathVFX = Instantiate(vfx_tower_death_prefab, transform).GetComponent<ParticleSystem>();

        m_tower_upgrade_DMG_vfx = Instantiate(vfx_tower_upgrade_DMG, transform).GetComponent<ParticleSystem>();
        // The prefab must have a child named TextDMG; otherwise Find returns null and the
        // GetComponent call throws.
        m_tower_upgrade_DMG_Child_vfx = m_tower_upgrade_DMG_vfx.transform.Find("TextDMG").GetComponent<ParticleSystem>();

        m_tower_upgrade_SPD_vfx = Instantiate(vfx_tower_upgrade_SPD, transform).GetComponent<ParticleSystem>();
        // Same rule here: the speed prefab must have a child named TextSPD.
        m_tower_upgrade_SPD_Child_vfx = m_tower_upgrade_SPD_vfx.transform.Find("TextSPD").GetComponent<ParticleSystem>();

        // This is parented to the tower body, so deactivating MainTowerRenderer also hides the
        // burst effect.
        m_vfx_tower_skill_burst = Instantiate(vfx_tower_skill_burst, MainTowerRenderer.transform).GetComponent<ParticleSystem>();
    }

    private void OnTowerDeath()
    {
        // A tower whose TotalLevel is zero or less gets no death effect, no sound and no hiding.
        if (tower.TotalLevel <= 0)
            return;

        m_towerDeathVFX.Play();
        SoundMgr.Instance.PlaySFX(SoundDefine.ID.AP_TOWER_DIE);

        HideTowerDisplay();
    }

    private void OnWaveRevive()
    {
        ShowTowerDisplay();
    }

    private void OnWaveStart(bool isRestart)
    {
        ShowTowerDisplay();
    }

    private void HideTowerDisplay()
    {
        MainTowerRenderer.SetActive(false);
        // IsHiding is set together with deactivating every child of the button, and
        // ShowTowerDisplay reverses both.
        tower_skill_btn.GetComponent<UISkillBtn>().IsHiding = true;
        for (int i = 0; i < tower_skill_btn.transform.childCount; ++i)
        {
            tower_skill_btn.transform.GetChild(i).gameObject.SetActive(false);
        }
    }

    private void ShowTowerDisplay()
    {
        MainTowerRenderer.SetActive(true);
        tower_skill_btn.GetComponent<UISkillBtn>().IsHiding = false;
        for (int i = 0; i < tower_skill_btn.transform.childCount; ++i)
        {
            tower_skill_btn.transform.GetChild(i).gameObject.SetActive(true);
        }
    }

    public void PlayUpgradeDamageVFX()
    {
        m_tower_upgrade_DMG_vfx.Play();
        // Emit(1) adds a single particle from the text child at once, next to the parent system's
        // own playback.
        m_tower_upgrade_DMG_Child_vfx.Emit(1);
    }

    public void PlayUpgradeSpeedVFX()
    {
        m_tower_upgrade_SPD_vfx.Play();
        m_tower_upgrade_SPD_Child_vfx.Emit(1);
    }

    public void PlayBurstSkillVFX(bool isPlay)
    {
        if (isPlay)
            m_vfx_tower_skill_burst.Play();
        else
            m_vfx_tower_skill_burst.Stop();

        // The Burst animator bool follows isPlay, so a call with false both stops the particles
        // and clears the bool.
        TowerDisplayAnimator.SetBool("Burst", isPlay);
    }

    public void PlayTowerBuyVFX()
    {
        // Each call creates a new instance under the tower body; the field keeps only the latest
        // one.
        m_vfx_tower_bought = Instantiate(vfx_tower_bought, MainTowerRenderer.transform).GetComponent<ParticleSystem>();
        m_vfx_tower_bought.Play();
    }

    public void PlaySkill(SkillType skillType)
    {
        switch (skillType)
        {
            // BURST and NONE skip the UseSkill animation; burst visuals come through
            // PlayBurstSkillVFX instead.
            case SkillType.BURST:
            case SkillType.NONE:
                break;

            default:
                TowerDisplayAnimator.Play("UseSkill");
                break;
        }
    }
}
