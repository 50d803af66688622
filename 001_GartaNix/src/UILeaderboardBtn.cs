/*
 * Leaderboard button. OnClicked does nothing offline, shows the leaderboard when the game service
 * is logged in, and otherwise starts a login whose callback shows it on success; SetInteractible
 * greys the button out.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using GartaNix;

public class UILeaderboardBtn : MonoBehaviour
{
    [SerializeField] private Button button;
    [SerializeField] private Image icon;
    [SerializeField] private TextMeshProUGUI text;
    

    public void OnClicked()
    {
        if (!Singleton<LoopWrapper>.Instance.IsOnline)
        {
            Utility.Log("[UILeaderboardBtn] OnClicked() IsOnline:False -> Return");
            return;
        }
        
        if (Singleton<LoopWrapper>.Instance.IsGameServiceLoggedIn())
        {
        
            Utility.Log("[UILeaderboardBtn] OnClicked() IsGameServiceLoggedIn:True --> Show");
            Singleton<LoopWrapper>.Instance.ShowGameServiceLeaderboard(LoopWrapper.LeaderboardID, null);
        }
        else
        {
            Utility.Log("[UILeaderboardBtn] OnClicked() IsGameServiceLoggedIn:False --> Log in");
            Singleton<LoopWrapper>.Instance.LogInGameService(LogInCallback);
        }
        
        // The click is tracked after either branch, whether the leaderboard opened or a login
        // started; the offline return skips tracking.
        ActionExt.Raise(TrackingGameEvents.ON_BUTTON_CLICKED, TrackingEvents.TRACKING_BUTTON_NAME.TRACKING_BUTTON_NAME_LEADERBOARD);
    }
    
    /// <summary>
    /// Passed to LogInGameService as its callback; only isLoggedIn is checked, and resultCode and
    /// msg are not used.
    /// </summary>
    private void LogInCallback(LoopWrapper.SocialResultCode resultCode, bool isLoggedIn, string msg)
    {
        if (isLoggedIn)
        {
            Utility.Log("[UILeaderboardBtn] LogInCallback() isLoggedIn:True --> Show");
            Singleton<LoopWrapper>.Instance.ShowGameServiceLeaderboard(LoopWrapper.LeaderboardID, null);
        }
        else
        {
            Utility.Log("[UILeaderboardBtn] LogInCallback() isLoggedIn:False -> Nothing");
        }
    }

    /// <summary>
    /// The enabled state shows a white icon and text and the disabled state grey, alongside
    /// Button.interactable.
    /// </summary>
    public void SetInteractible(bool isInteractible)
    {
        button.interactable = isInteractible;

        if (isInteractible)
        {
            icon.color = Color.white;
            text.color = Color.white;
        }
        else
        {
            icon.color = Color.gray;
            text.color = Color.gray;
        }
    }
    
}
