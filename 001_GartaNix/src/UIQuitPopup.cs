/*
 * Escape toggles a quit-confirmation panel that starts hidden. It plays a back sound on closing
 * and an open sound on opening. The quit button raises the application-quit event before calling
 * Application.Quit.
 */
using UnityEngine;

public class UIQuitPopup : MonoBehaviour
{
    [SerializeField] private GameObject panel;
    bool isShowing;

    // Use this for initialization
    void Start()
    {
        panel.SetActive(false);
    }

    void OnEnable()
    {
    }

    void OnDisable()
    {
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (panel.activeSelf)
            {
                SoundMgr.Instance.PlaySFX(SoundDefine.ID.UI_BACK);
            }
            else
            {
                SoundMgr.Instance.PlaySFX(SoundDefine.ID.UI_POPUP_OPEN);
            }
            // The sound above is picked from the state before this flip.
            panel.SetActive(!panel.activeSelf);
        }
    }

    public void OnQuitBtnClicked()
    {
        GameEvents.ON_APPLICATION_QUIT.Raise();
        Application.Quit();
    }
}
