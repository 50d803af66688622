/*
 * A reusable popup with a description and up to two callbacks. Setup and SetupShowAds fill in the
 * text, store the callbacks and show Display. OnYesClick and OnNoClick hide it and then run
 * callback1 or callback2.
 */
using TMPro;
using UnityEngine;

public class PopUpControl : MonoBehaviour
{
    [SerializeField]
    private GameObject Display;

    [SerializeField]
    private TextMeshProUGUI description;

    private System.Action callback1;
    private System.Action callback2;
    private string originalDescription;

    public void Setup(string _description, System.Action _callback1, System.Action _callback2)
    {
        // A null or empty description keeps whatever text the label already shows.
        if (!string.IsNullOrEmpty(_description))
        {
            description.text = _description;
        }

        callback1 = _callback1;
        callback2 = _callback2;
        
        Display.gameObject.SetActive(true);
        SoundMgr.Instance.PlaySFX(SoundDefine.ID.UI_POPUP_OPEN);
    }

    public void Setup(string _description, System.Action _callback1)
    {
        if (!string.IsNullOrEmpty(_description))
        {
            description.text = _description;
        }

        // callback2 keeps whatever an earlier call set.
        callback1 = _callback1;

        Display.gameObject.SetActive(true);
        SoundMgr.Instance.PlaySFX(SoundDefine.ID.UI_POPUP_OPEN);
    }

    public void SetupShowAds(string _replacedText, System.Action _callback1, System.Action _callback2)
    {
        // The format string is fetched once, using the label's GameObject name as the localization
        // key, and then reused; its {0} receives _replacedText. Unlike Setup, this path plays no
        // sound.
        if(string.IsNullOrEmpty(originalDescription))
        {
            originalDescription = Localization.Instance.GetString(description.name);
        }

        description.text = string.Format(originalDescription, _replacedText);

        callback1 = _callback1;
        callback2 = _callback2;

        Display.gameObject.SetActive(true);
    }

    public void OnYesClick()
    {
        // Display is hidden before the callback runs, so a callback that calls Setup again leaves
        // the popup open.
        Display.gameObject.SetActive(false);

        if (callback1 != null)
            callback1();
    }
    public void OnNoClick()
    {
        Display.gameObject.SetActive(false);

        if (callback2 != null)
            callback2();
    }
}
