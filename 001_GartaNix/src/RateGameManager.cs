/*
 * Decides when to ask for a game rating. Each completed wave checks CanShowRateGame, which stays
 * false once the player has rated or chosen not to be asked again, and otherwise passes on a fixed
 * wave cycle. A qualifying wave opens the platform review when LoopWrapper allows it, or else the
 * custom popup through UI_SHOW_RATE_GAME. rateStep is saved in PlayerPrefs, and remote config from
 * CromManager can replace the wave and denial settings.
 */
using GartaNix.SimpleJSON;
using UnityEngine;

public class RateGameManager : MonoBehaviour
{
    /// <summary>
    /// Saved as its integer value, so reordering members changes what saved games read back.
    /// </summary>
    enum RateStep
    {
        INITIAL = 0,
        DELAY,
        SUBSEQUENT,
        RATED,
        NOT_AGAIN
    }

    /// <summary>
    /// Set in Awake; the last instance to wake replaces any earlier one.
    /// </summary>
    public static RateGameManager Instance;

    private RateStep rateStep;

    [SerializeField] private int waveIndexStartShow = 11;
    [SerializeField] private int waveLoop = 5;
    [SerializeField] private int maxDeniedTimes = 2;

    void Awake()
    {
        Instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        // Loads the saved step (0, INITIAL, on first run) before subscribing, so the first wave
        // check sees it.
        rateStep = (RateStep)PlayerPrefs.GetInt("RATEGAME_rateStep", 0);
        CromManager.ON_CROM_UPDATE += OnCromUpdate;
        GameEvents.ON_WAVE_COMPLETE += CheckRateGameCondition;
    }

    private void OnDestroy()
    {
        CromManager.ON_CROM_UPDATE -= OnCromUpdate;
        GameEvents.ON_WAVE_COMPLETE -= CheckRateGameCondition;
    }

    private void CheckRateGameCondition()
    {
        if (CanShowRateGame())
        {
            ShowRatePopUp();
        }
    }

    public bool CanShowRateGame()
    {
        if (rateStep == RateStep.RATED || rateStep == RateStep.NOT_AGAIN)
        {
            return false;
        }

        // With start 11 and loop 5, shows on waves 14, 19, 24...
        long wave = SpawnManager.Instance.CurrentWave - waveIndexStartShow + 1;
        // With CurrentWave 15, wave is 15 - 11 + 1 = 5 and 5 % 5 is 0, so this returns true.
        // CurrentWave 10 gives 0, which also passes because zero is allowed. CurrentWave 9 gives
        // -1 and fails.
        bool result = wave >= 0 && wave % waveLoop == 0;
        return result;
    }

    private void ShowGameReview()
    {
        rateStep = RateStep.RATED;
        PlayerPrefs.SetInt("RATEGAME_rateStep", (int)rateStep);
        GartaNix.LoopWrapper.Instance.ShowGameReview(true);
    }

    private void ShowRatePopUp()
    {
        if (GartaNix.LoopWrapper.Instance.CanUseSystemRateGameFunction())
        {
            // rateStep is left unchanged on this path, so later qualifying waves can request the
            // review again.
            GartaNix.LoopWrapper.Instance.ShowGameReview(true);
        }
        else
        {
            int deniedTimes = PlayerPrefs.GetInt("RATEGAME_deniedCount", 0);
            // The last argument is true once the stored denial count reaches maxDeniedTimes, for
            // example 2 of 2.
            UIEvent.UI_SHOW_RATE_GAME.Raise(null, ShowGameReview, OnDenied, deniedTimes >= maxDeniedTimes);
        }
    }

    private void OnDenied(bool isNotAgainChecked)
    {
        // Only the first denial changes state, from INITIAL to SUBSEQUENT; neither step stops
        // CanShowRateGame.
        if (rateStep == RateStep.INITIAL)
        {
            rateStep = RateStep.SUBSEQUENT;
            PlayerPrefs.SetInt("RATEGAME_rateStep", (int)rateStep);
        }
    }

    private void OnCromUpdate()
    {
        if (CromManager.Instance == null)
            return;

        JSONNode rateGameJson = CromManager.Instance.CRM_HEAD["RateGame"];

        // A missing, empty or JSON null section leaves all three settings as they are.
        if (rateGameJson == null || rateGameJson.Count == 0 || rateGameJson is JSONNull)
        {
            return;
        }

        waveIndexStartShow = rateGameJson["waveIndexStartShow"].AsInt;
        // A missing or zero loop keeps the current one, as the % in CanShowRateGame needs one.
        if (rateGameJson["waveLoop"].AsInt > 0)
        {
            waveLoop = rateGameJson["waveLoop"].AsInt;
        }
        maxDeniedTimes = rateGameJson["maxDeniedTimes"].AsInt;
    }
}
