/*
 * Shows the rank-up panel on UI_OPEN_RANK_UP_POPUP, with the current medal beside the next one,
 * and pauses the game. On exit it resumes play and confirms the prestige through PrestigeManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class RankUpPopup : MonoBehaviour
{
    [SerializeField] private GameObject Panel;
    [SerializeField] private MedalsConfig medalsSprites;
    [SerializeField] private Image OldMedal;
    [SerializeField] private Image NewMedal;
    void Awake()
    {
        
    }

    private void OnEnable()
    {
        UIEvent.UI_OPEN_RANK_UP_POPUP += OpenRankUpPopup;
    }
    private void OnDisable()
    {
        UIEvent.UI_OPEN_RANK_UP_POPUP -= OpenRankUpPopup;
    }

    private void OpenRankUpPopup()
    {
        // Read before OnConfirmPrestige runs, so OldMedal shows the rank being left.
        OldMedal.sprite = medalsSprites.GetCurrentMedal();
        NewMedal.sprite = medalsSprites.GetNextMedal();

        GameEvents.ON_GAME_PAUSED.Raise();
        Panel.SetActive(true);
        SoundMgr.Instance.PlaySFX(SoundDefine.ID.UI_PRESTIGE);
    }

    public void OnExitRankedPopup()
    {
        GameEvents.ON_GAME_RESUMED.Raise();
        PrestigeManager.Instance.OnConfirmPrestige();
    }

    public void ShakeCamera()
    {
        CameraScreenShaker.Instance.StartScreenShakeOneShot(0.5f, 0.1f, true, true);
    }
}
