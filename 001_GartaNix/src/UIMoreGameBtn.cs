/*
 * Controls the more-games button. UIMainMenu toggles its new-games icon. A click hides the banner,
 * logs a tracking event and opens the IGP screen through LoopWrapper.
 */
using GartaNix;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIMoreGameBtn : MonoBehaviour
{
    [SerializeField]
    GameObject _notificationIcon;

    public void EnableNewGamesStatus(bool thereIsNewGames)
    {
        _notificationIcon.SetActive(thereIsNewGames);
    }

    public void OnClick()
    {
        Singleton<LoopWrapper>.Instance.HideBanner();
        TrackingGameEvents.ON_BUTTON_CLICKED.Raise(TrackingEvents.TRACKING_BUTTON_NAME.TRACKING_BUTTON_NAME_MORE_GAMES);
        Singleton<LoopWrapper>.Instance.ShowIGP();
    }
}
