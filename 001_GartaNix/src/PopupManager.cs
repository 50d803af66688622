/*
 * Connects the question and OK popups to their UI events for the object's lifetime. Awake adds
 * each PopUpControl's Setup, using the overload that matches each event's delegate type, and
 * OnDestroy removes them.
 */
using UnityEngine;

public class PopupManager : MonoBehaviour
{
    [SerializeField] private PopUpControl popupQuestion;
    [SerializeField] private PopUpControl popupOK;

    void Awake()
    {
        UIEvent.UI_SHOW_QUESTION_POPUP += popupQuestion.GetComponent<PopUpControl>().Setup;
        UIEvent.UI_SHOW_OK_POPUP += popupOK.GetComponent<PopUpControl>().Setup;
        UIEvent.UI_SHOW_LOADING += ShowLoading;
    }

    private void OnDestroy()
    {
        // Removal works with a newly made delegate because delegates compare equal by target and
        // method.
        UIEvent.UI_SHOW_QUESTION_POPUP -= popupQuestion.GetComponent<PopUpControl>().Setup;
        UIEvent.UI_SHOW_OK_POPUP -= popupOK.GetComponent<PopUpControl>().Setup;
        UIEvent.UI_SHOW_LOADING -= ShowLoading;
    }

    private void ShowLoading(bool isShow)
    {
    }
}
