/*
 * Runs an age and gender gate, shown at Start when Coppa's flow is UNKNOWN, SHOW_AGEGATE or
 * BLOCKED. Accepting validates the input, passes age and gender to Coppa and then waits for a
 * compliance result. When offline or when LoopWrapper is not initialized, the result comes at once
 * from local state; otherwise it comes from OnSetAgeCallback, with a five-second fallback. A
 * BLOCKED outcome hides Accept and shows the under-age panel; any other outcome hides the gate and
 * resumes the game.
 */
using GartaNix;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MenuAgeGate : MonoBehaviour
{
    [SerializeField]
    private GameObject display;

    [SerializeField]
    private TMP_InputField inputAge;

    [SerializeField]
    private Toggle genderMale;

    [SerializeField]
    private Toggle genderFemale;

    [SerializeField]
    private GameObject underAge;

    [SerializeField]
    private GameObject buttonAccept;

    [SerializeField]
    private GameObject ageCheckmark;

    [SerializeField]
    private TextMeshProUGUI enterGender;

    [SerializeField]
    private TextMeshProUGUI blockDescription;

    [SerializeField]
    private UnityEngine.UI.Slider ageSlider;

    private int gender;
    private int age;
    /// <summary>
    /// Set by whichever of OnSetAgeCallback or the timeout job finishes first, so only that one
    /// acts; cleared on each accepted submit.
    /// </summary>
    private bool isDone = false;
    private static System.Action tc;

    void Start()
    {
        if (ageCheckmark != null)
        {
            ageCheckmark.SetActive(false);
        }
        if (Coppa.GetCoppaFlow() == Coppa.COPPA_FLOW.UNKNOWN
            || Coppa.GetCoppaFlow() == Coppa.COPPA_FLOW.SHOW_AGEGATE || Coppa.GetCoppaFlow() == Coppa.COPPA_FLOW.BLOCKED)
        {
            display.SetActive(true);
            // The pause is raised half a second later through JobScheduler, not at once.
            JobScheduler.AddJobs(() =>
            {
                GameEvents.ON_GAME_PAUSED.Raise();
            }, 0.5f);
        }
        else
        {
            display.SetActive(false);
        }
        if (Coppa.GetCoppaFlow() == Coppa.COPPA_FLOW.BLOCKED)
        {
            // A blocked player sees the age LoopWrapper already holds; an age of 0 leaves the
            // checkmark off.
            uint age = LoopWrapper.Instance.GetAge();
            buttonAccept.SetActive(false);
            inputAge.text = age.ToString();
            ShowUnderAge();
            if (age > 0 && ageCheckmark != null)
            {
                ageCheckmark.SetActive(true);
            }
        }
        enterGender.text = Localization.Instance.GetString("UI_ENTER_GENDER");
    }

    private void ShowUnderAge()
    {
        var minValue = Coppa.GetMinAge();
        // Swaps the literal "13" in the current text for Coppa's minimum, for example 16; after
        // that, later calls find no "13" unless the minimum is 13.
        blockDescription.text = blockDescription.text.Replace("13", minValue.ToString());
        underAge.SetActive(true);
    }

    private void Enable()
    {
        buttonAccept.SetActive(true);
        underAge.SetActive(false);

    }
    public void OnPolicyPressed()
    {
        Application.OpenURL("https://www.publisher.example/en/pp/");
    }

    public void OnTermOfUsePressed()
    {
        Application.OpenURL("https://www.publisher.example/en/tos/");
    }

    public void OnAgreementPressed()
    {
        Application.OpenURL("https://www.publisher.example/en/eula/");
    }

    public void OnAcceptPressed()
    {
        // Empty text, text that int.Parse rejects (letters or overflow), an age of 0 or below, or
        // no gender toggle all end in the error popup.
        if (inputAge.text.Length > 0)
        {
            try
            {
                age = int.Parse(inputAge.text);
            }
            catch
            {
                Utility.Log("Exception: age parse error");
                ShowErrorPopup();
                return;
            }

            if (age > 0)
            {
                if (genderMale.isOn || genderFemale.isOn)
                {
                    // Cleared so this attempt's callback or timeout can complete it.
                    isDone = false;
                    // Registered before the age is set; OnSetAgeCallback unregisters itself when
                    // it runs.
                    Singleton<LoopWrapper>.Instance.RegisterSetAgeCallback(OnSetAgeCallback);

                    if (genderMale.isOn)
                    {
                        Coppa.SetAgeAndGender((uint)age, LoopWrapper.Gender.MALE);
                        // Gender code sent with tracking: 1 for male, 2 for female.
                        gender = 1;
                    }
                    else if (genderFemale.isOn)
                    {
                        Coppa.SetAgeAndGender((uint)age, LoopWrapper.Gender.FEMALE);
                        gender = 2;
                    }
                    else
                    {
                        Coppa.SetAgeAndGender((uint)age, LoopWrapper.Gender.UNSPECIFIED);
                        gender = 0;
                    }
                    // When offline, or when LoopWrapper is not initialized, the outcome is decided
                    // at once from Coppa's current flow.
                    if (!Singleton<LoopWrapper>.Instance.IsOnline || !Singleton<LoopWrapper>.Instance.IsGaiaInit())
                    {
                        CheckCoppaOffline();
                    }
                    else
                    {
                        UIEvent.UI_SHOW_LOADING.Invoke(true);
                        // Fallback: if no callback has set isDone within 5 seconds, the loading
                        // overlay is closed and the local flow decides.
                        JobScheduler.AddJobs(() =>
                        {
                            if (!isDone)
                            {
                                UIEvent.UI_SHOW_LOADING.Invoke(false);
                                CheckCoppaOffline();
                            }

                        }, 5f);
                    }

                    return;
                }
            }

            ShowErrorPopup();

        }
        else
        {
            ShowErrorPopup();
        }
    }

    private void CheckCoppaOffline()
    {
        // Marks the attempt as done, so a late OnSetAgeCallback only unregisters and returns.
        isDone = true;
        if (Coppa.GetCoppaFlow() == Coppa.COPPA_FLOW.BLOCKED)
        {
            buttonAccept.SetActive(false);
            ShowUnderAge();
        }
        else
        {
            display.SetActive(false);
            GameEvents.ON_GAME_RESUMED.Raise();
        }
    }

    private void ShowErrorPopup()
    {
        var errorMsg = Localization.Instance.GetString("UI_AGE_GENDER_ERROR");
        UIEvent.UI_SHOW_OK_POPUP.Invoke(errorMsg, null);
    }

    public void OnQuitPressed()
    {
        // Restores Accept and hides the under-age panel so the player can enter another age.
        buttonAccept.SetActive(true);
        underAge.SetActive(false);
    }

    private void OnBackPressed()
    {
        Utility.ShowCannotGoBack();
    }

    public void OnAgeSliderValueChanged()
    {
        // The slider value is cast to int, so 17.9 writes "17"; the end-edit handler then syncs
        // the checkmark and slider.
        inputAge.text = ((int)ageSlider.value).ToString();
        OnAgeValueEndEdit();
    }

    public void OnAgeValueEndEdit()
    {
        if (inputAge.text.Length == 0)
        {
            if (ageCheckmark != null)
            {
                ageCheckmark.SetActive(false);
            }
            return;
        }
        int value = 0;
        try
        {
            value = int.Parse(inputAge.text);
        }
        catch
        {
            if (ageCheckmark != null)
            {
                ageCheckmark.SetActive(false);
            }
            Utility.Log("Exception: age parse error");
            return;
        }
        // Moves the slider to the typed value; the slider keeps it within its own range while the
        // text keeps what was typed.
        ageSlider.value = value;
        // The checkmark shows only for a positive parsed age; 0 or a negative age clears it.
        if (value > 0)
        {
            if (ageCheckmark != null)
            {
                ageCheckmark.SetActive(true);
            }

        }
        else
        {
            if (ageCheckmark != null)
            {
                ageCheckmark.SetActive(false);
            }
        }
    }

    private void OnSetAgeCallback(LoopWrapper.COMPLIANT_TYPE compliant)
    {
        // Unregistered before the isDone check, so even a result that arrives after the timeout
        // leaves no handler behind.
        Singleton<LoopWrapper>.Instance.UnRegisterSetAgeCallback(OnSetAgeCallback);
        if (isDone)
        {
            return;
        }
        isDone = true;
        // Compliance is stored before GetCoppaFlow is read below.
        Coppa.SetIsCompliant(compliant);
        Coppa.SendTrackingDemographicsInfo(compliant, (uint)age, gender);

        if (Coppa.GetCoppaFlow() == Coppa.COPPA_FLOW.BLOCKED)
        {
            UIEvent.UI_SHOW_LOADING.Invoke(false);
            buttonAccept.SetActive(false);
            ShowUnderAge();
        }
        else
        {
            UIEvent.UI_SHOW_LOADING.Invoke(false);
            display.SetActive(false);
            GameEvents.ON_GAME_RESUMED.Raise();
        }
    }
}
