/*
 * Binds the UI_SET_TUTO1_ACTIVE event straight to SetActive on the step 1 object, from Awake until
 * destruction.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITutoStep1Container : MonoBehaviour
{
	[SerializeField]
	private GameObject uiTutoStep1;

	// Use this for initialization
	void Awake ()
	{
		UIEvent.UI_SET_TUTO1_ACTIVE += uiTutoStep1.SetActive;
	}

	void OnDestroy()
	{
		UIEvent.UI_SET_TUTO1_ACTIVE -= uiTutoStep1.SetActive;
	}
}
