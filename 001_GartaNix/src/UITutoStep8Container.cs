/*
 * Binds the UI_SET_TUTO8_ACTIVE event straight to SetActive on the step 8 object, from Awake until
 * destruction.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITutoStep8Container : MonoBehaviour
{
	[SerializeField]
	private GameObject uiTutoStep8;

	// Use this for initialization
	void Awake ()
	{
		UIEvent.UI_SET_TUTO8_ACTIVE += uiTutoStep8.SetActive;
	}

	void OnDestroy()
	{
		UIEvent.UI_SET_TUTO8_ACTIVE -= uiTutoStep8.SetActive;
	}
}
