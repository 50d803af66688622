/*
 * Shows a consent panel on start, then hides it again when the loop config is null or its version
 * equals the version stored in PlayerPrefs at the last Accept. Accept hides the panel and stores
 * the current config version, and the remaining public methods open policy pages in the browser.
 */
using atlas;
using UnityEngine;

public class ConsentPopUp : MonoBehaviour
{
    [SerializeField]
    private GameObject Display;

    private void Start()
    {
        Display.gameObject.SetActive(true);

        string savedVersion = PlayerPrefs.GetString("ConsentVersion", string.Empty);

        GameConfig gameConfig = Singleton<GartaNix.LoopWrapper>.Instance.GetLoopConfig();
        if (gameConfig == null || savedVersion == gameConfig.version)
        {
            Display.gameObject.SetActive(false);
        }
    }

    public void PP()
    {
        Application.OpenURL("https://www.publisher.example/en/pp/");
    }

    public void TOS()
    {
        Application.OpenURL("https://www.publisher.example/en/tos/");
    }
    public void EULA()
    {
        Application.OpenURL("https://www.publisher.example/en/eula/");
    }

    public void Accept()
    {
        Display.gameObject.SetActive(false);
        PlayerPrefs.SetString("ConsentVersion", Singleton<GartaNix.LoopWrapper>.Instance.GetLoopConfig().version);
    }
}
