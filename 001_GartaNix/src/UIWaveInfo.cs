/*
 * Plays the wave banner for wave start, restart, failure and completion. Each case sets localized
 * text with the wave number, fires the shared animator trigger and a sound, and plays a wave-out
 * sound 1.5 s later. Boss waves also get a second banner. Delayed calls go through Invoke by
 * method name, so renaming those methods stops them.
 */
using UnityEngine;
using TMPro;

public class UIWaveInfo : MonoBehaviour
{
    const string WAVE_TRIGGER = "WaveTrigger";

    [SerializeField]
    private TextMeshProUGUI txtIncomingWave;
    [SerializeField]
    private Animator animatorBoss;

    private Animator animator;

    void Awake()
    {
        animator = GetComponent<Animator>();
        // Starts the banner text white; the wave handlers never change its color.
        txtIncomingWave.color = Color.white;
    }

    void OnEnable()
    {
        GameEvents.ON_WAVE_START += OnWaveStart;
        GameEvents.ON_WAVE_FAILED += OnWaveFailed;
        GameEvents.ON_WAVE_COMPLETE += OnWaveComplete;
    }

    void OnDisable()
    {
        GameEvents.ON_WAVE_START -= OnWaveStart;
        GameEvents.ON_WAVE_FAILED -= OnWaveFailed;
        GameEvents.ON_WAVE_COMPLETE -= OnWaveComplete;
    }

    void OnWaveStart(bool isRestart)
    {
        if (isRestart)
        {
            // CurrentWave is shown plus one, so wave 0 reads as 1.
            txtIncomingWave.text = Localization.Instance.GetString("UI_WAVE_INFO_RESTARTING") + " " + (SpawnManager.Instance.CurrentWave + 1);
        }
        else
        {
            txtIncomingWave.text = Localization.Instance.GetString("UI_WAVE_INFO_WAVE") + " " + (SpawnManager.Instance.CurrentWave + 1);
        }
        
        animator.SetTrigger(WAVE_TRIGGER);
        if (isRestart)
        {
            SoundMgr.Instance.PlaySFX(SoundDefine.ID.UI_WAVE_RESTART);
        }
        else
        {
            SoundMgr.Instance.PlaySFX(SoundDefine.ID.UI_WAVE_INCOMING);
        }

        Invoke("TriggerSfxWaveOut", 1.5f);
        // The boss banner fires 2.5 s after the start, and its own wave-out sound plays 1.5 s
        // after that, at 4 s.
        if (SpawnManager.Instance.IsBossWave(-1))
            Invoke("OnBossComing", 2.5f);
    }

    void OnWaveFailed()
    {
        // The failed and completed banners show the same wave number as the start banner, followed
        // by a localized status word.
        txtIncomingWave.text = Localization.Instance.GetString("UI_WAVE_INFO_WAVE") + " "
            + (SpawnManager.Instance.CurrentWave + 1) + " " + Localization.Instance.GetString("UI_WAVE_INFO_FAILED");
        animator.SetTrigger(WAVE_TRIGGER);
        SoundMgr.Instance.PlaySFX(SoundDefine.ID.UI_WAVE_FAILED);
        Invoke("TriggerSfxWaveOut",1.5f);
    }

    void OnWaveComplete()
    {
        txtIncomingWave.text = Localization.Instance.GetString("UI_WAVE_INFO_WAVE")
            + " " + (SpawnManager.Instance.CurrentWave + 1) + " " + Localization.Instance.GetString("UI_WAVE_INFO_COMPLETED");
        animator.SetTrigger(WAVE_TRIGGER);
        SoundMgr.Instance.PlaySFX(SoundDefine.ID.UI_WAVE_COMPLETE);
        Invoke("TriggerSfxWaveOut",1.5f);
    }

    private void TriggerSfxWaveOut()
    {
        SoundMgr.Instance.PlaySFX(SoundDefine.ID.UI_WAVE_OUT);
    }

    private void OnBossComing()
    {
        animatorBoss.SetTrigger(WAVE_TRIGGER);
        SoundMgr.Instance.PlaySFX(SoundDefine.ID.UI_WAVE_INCOMING);
        Invoke("TriggerSfxWaveOut",1.5f);
    }
}
