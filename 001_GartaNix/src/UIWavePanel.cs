/*
 * Shows the current and next wave, switching to a boss panel on boss waves, plus a slider driven
 * by wave HP. Refresh redraws the panel on wave start, on a cheat wave change, on prestige reset
 * and once a second after Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIWavePanel : MonoBehaviour
{
    [SerializeField]
    private GameObject panelNormal;
    [SerializeField]
    private GameObject panelBoss;

    [SerializeField]
    private Sprite[] spriteHolders;

    [SerializeField]
    private TMPro.TextMeshProUGUI txtCurrentWave;
    [SerializeField]
    private TMPro.TextMeshProUGUI txtNextWave;

    [SerializeField]
    private Image imgHolder;

    [SerializeField]
    private TMPro.TextMeshProUGUI txtBossWave;

    [SerializeField]
    private Slider slider;

    // Use this for initialization
    void Start()
    {
        GameEvents.ON_WAVE_START += UpdateWaveText;
        GameEvents.ON_CHEAT_INCREASE_WAVE_ID += UpdateWaveText;
        GameEvents.ON_PRESTIGE_RESET += OnPrestigeReset;
        UIEvent.UI_WAVE_HP_CHANGE += UpdateSlider;
        slider.minValue = 0;
        slider.maxValue = 1;
        // The slider starts full; the delayed Refresh then sets it to 0.
        slider.value = 1;

        Invoke("Refresh", 1.0f);
    }

    void OnDestroy()
    {
        GameEvents.ON_WAVE_START -= UpdateWaveText;
        GameEvents.ON_CHEAT_INCREASE_WAVE_ID -= UpdateWaveText;
        GameEvents.ON_PRESTIGE_RESET -= OnPrestigeReset;
        UIEvent.UI_WAVE_HP_CHANGE -= UpdateSlider;
    }

    /// <summary>
    /// Ignores isRestart, so restarts redraw the same way as new waves.
    /// </summary>
    public void UpdateWaveText(bool isRestart)
    {
        Refresh();
    }

    private void OnPrestigeReset(long prestigeLvl)
    {
        Refresh();
    }

    private void Refresh()
    {
        slider.value = 0;
        long waveInb4 = SpawnManager.Instance.CurrentWave;
        long waveComing = SpawnManager.Instance.CurrentWave + 1;
        if (SpawnManager.Instance.IsBossWave(waveInb4))
        {
            panelBoss.SetActive(true);
            panelNormal.SetActive(false);
            txtBossWave.text = (waveInb4 + 1).ToString();
        }
        else
        {
            panelBoss.SetActive(false);
            panelNormal.SetActive(true);

            // Holder sprite index 1 marks that the next wave is a boss and index 0 marks any other
            // wave, so the array needs at least two entries.
            if (SpawnManager.Instance.IsBossWave(waveComing))
                imgHolder.sprite = spriteHolders[1];
            else
                imgHolder.sprite = spriteHolders[0];

            // Numbers are shown plus one: a CurrentWave of 9 displays 10 and 11.
            txtCurrentWave.text = (waveInb4 + 1).ToString();
            txtNextWave.text = (waveComing + 1).ToString();
        }
    }

    private void UpdateSlider(float percent)
    {
        // The slider is inverted: a percent of 0.25 leaves it at 0.75.
        slider.value = 1 - percent;
    }

}
