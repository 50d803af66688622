/*
 * Settings popup with sound and music toggles. Half a second after Start it reads the saved
 * volumes, sets each toggle, mutes the sound manager to match and writes localized On/Off labels.
 * The toggle handlers mute or unmute and relabel. A language change relabels both lines from the
 * toggles' current state. It subscribes in Start and unsubscribes in OnDestroy, so it keeps
 * listening while inactive.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UISettingsPopup : MonoBehaviour
{
    [SerializeField] private GameObject content;
    [SerializeField] private Toggle btnSound;
    [SerializeField] private Toggle btnMusic;
    [SerializeField] private Button btnAbout;
    [SerializeField] private TextMeshProUGUI txtMusicOnOff;
    [SerializeField] private TextMeshProUGUI txtSoundOnOff;

    void Start()
    {
        // Init is delayed 0.5 s through Invoke by name, while the handlers below are subscribed at
        // once, so Show can run before the toggles are set.
        Invoke("Init", 0.5f);

        UIEvent.UI_OPEN_SETTINGS_POPUP += Show;
        UIEvent.UI_LANGUAGUE_CHANGE += OnLanguageChange;
    }

    void OnDestroy()
    {
        UIEvent.UI_OPEN_SETTINGS_POPUP -= Show;
        UIEvent.UI_LANGUAGUE_CHANGE -= OnLanguageChange;
    }

    public void Show()
    {
        content.SetActive(true);
        SoundMgr.Instance.PlaySFX(SoundDefine.ID.UI_POPUP_OPEN);
        TrackingGameEvents.ON_BUTTON_CLICKED.Invoke(TrackingEvents.TRACKING_BUTTON_NAME.TRACKING_BUTTON_NAME_SETTINGS);
    }

    void Init()
    {
        // Only a saved value of exactly 1 counts as on. A missing key defaults to 1, so both
        // toggles start on for a new player.
        bool soundOn = PlayerPrefs.GetFloat("SFXVolume", 1) == 1;
        btnSound.isOn = soundOn;
        SoundMgr.Instance.SetSFXMute(!soundOn);
        txtSoundOnOff.text = soundOn ? Localization.Instance.GetString("UI_SETTINGS_ON") : Localization.Instance.GetString("UI_SETTINGS_OFF");
        //Start Music
        bool musicOn = PlayerPrefs.GetFloat("MusicVolume", 1) == 1;
        btnMusic.isOn = musicOn;
        SoundMgr.Instance.SetMusicMute(!musicOn);
        txtMusicOnOff.text = musicOn ? Localization.Instance.GetString("UI_SETTINGS_ON") : Localization.Instance.GetString("UI_SETTINGS_OFF");
    }

    public void OnBtnSoundClicked(bool enable)
    {
        SoundMgr.Instance.SetSFXMute(!enable);
        txtSoundOnOff.text = enable ? Localization.Instance.GetString("UI_SETTINGS_ON") : Localization.Instance.GetString("UI_SETTINGS_OFF");
    }

    public void OnBtnMusicClicked(bool enable)
    {
        SoundMgr.Instance.SetMusicMute(!enable);
        txtMusicOnOff.text = enable ? Localization.Instance.GetString("UI_SETTINGS_ON") : Localization.Instance.GetString("UI_SETTINGS_OFF");
    }

    public void OnBtnAboutClicked()
    {
        UIEvent.ABOUT_SHOW.Raise();
        TrackingGameEvents.ON_BUTTON_CLICKED.Raise(TrackingEvents.TRACKING_BUTTON_NAME.TRACKING_BUTTON_NAME_ABOUT);
    }

    void OnLanguageChange()
    {
        this.txtSoundOnOff.text = btnSound.isOn ? Localization.Instance.GetString ("UI_SETTINGS_ON") : Localization.Instance.GetString ("UI_SETTINGS_OFF");
        this.txtMusicOnOff.text = btnMusic.isOn ? Localization.Instance.GetString ("UI_SETTINGS_ON") : Localization.Instance.GetString ("UI_SETTINGS_OFF");
    }
}
