/*
 * Language toggle: Start turns the Toggle on when the PlayerPrefs "language" value (default 0)
 * matches this button, and SetLanguage applies the language, plays a sound and raises a change
 * event only when switched on.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILanguageBtn : MonoBehaviour {

	[SerializeField] private Language language;

	private void Start()
	{
		var isCurrentLanguage = PlayerPrefs.GetInt ("language", 0) == (int) language;
		GetComponent<Toggle>().isOn = isCurrentLanguage;
	}

	public void SetLanguage(bool enable)
	{
		if (enable)
		{
			Localization.Instance.SetLanguage(language, true);
			Debug.Log(language.ToString());
			
			if (SoundMgr.Instance != null)
				SoundMgr.Instance.PlaySFX(SoundDefine.ID.UI_SELECT);
			ActionExt.Raise(UIEvent.UI_LANGUAGUE_CHANGE);
		}
	}
}
