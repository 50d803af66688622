/*
 * Builds and auto-scrolls the about/credits screen. On ABOUT_SHOW it resets the scroll position,
 * then Setup clones the title and content Text templates into container. The first content block
 * holds the game name, version, data center and SDK version, followed by one clone per localized
 * UI_ABOUT_n string. Update keeps pushing the container's top offset upward. OnHide destroys the
 * clones but leaves the container's first child in place.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class CreditsLoader : MonoBehaviour
{
    [SerializeField]
    private GameObject Display;

    [SerializeField]
    private RectTransform container;

    [SerializeField]
    private ScrollRect scrollView;

    [SerializeField]
    private Text title;

    [SerializeField]
    private Text content;

    private Vector2 curPos;
    /// <summary>
    /// First UI_ABOUT_ index from which entries alternate between title and content styling.
    /// </summary>
    private int NAME_START_CONTENT = 3;

    private string GetGameVersion()
    {
        return GartaNix.LoopWrapper.Instance.GetLoopConfig().version;
    }

    private void Awake()
    {
        UIEvent.ABOUT_SHOW += OnShow;
    }

    private void OnEnable()
    {
    }

    private void Setup()
    {
        StringBuilder sb = new System.Text.StringBuilder();

        sb.Remove(0, sb.Length);
        sb.AppendFormat("{0}\n", Localization.Instance.GetString("UI_ABOUT_GAME_NAME"));
        // The localized UI_ABOUT_VERSION text is used as the format string, with the version
        // filling its {0}.
        sb.AppendFormat(Localization.Instance.GetString("UI_ABOUT_VERSION"), GetGameVersion());
        sb.AppendLine();
        sb.AppendLine();

        sb.AppendFormat("{0}: {1}",
            Localization.Instance.GetString("UI_ABOUT_DATA_CENTER_STRING"),
            GartaNix.LoopWrapper.Instance.GetDataCenter());
        sb.AppendLine();

        sb.AppendFormat(Localization.Instance.GetString("UI_ABOUT_SDK_VERSION"),
            GartaNix.LoopWrapper.GetGartaNixVersion());

        sb.AppendLine();
        AppendText(content, sb);
        sb.Length = 0;

        // There is no upper bound: i runs 1, 2, 3… until a lookup returns text containing
        // "UI_ABOUT_". Index 1 becomes content and 2 a title. From 3 on, odd indexes are titles
        // and even ones content; for example, i = 4 gives (4 - 3) % 2 = 1, so content.
        for (int i = 1; ; ++i)
        {
            System.Text.StringBuilder key = new System.Text.StringBuilder();

            key.AppendFormat("UI_ABOUT_{0}", i);

            string str = Localization.Instance.GetString(key.ToString());
            if (str.Contains("UI_ABOUT_"))
                break;

            sb.AppendFormat("{0}", str);
            if (i == 2)
            {
                sb.AppendFormat("\n");
                AppendText(title, sb);
            }
            else if (i >= NAME_START_CONTENT)
            {
                if ((i - NAME_START_CONTENT) % 2 == 0)
                {
                    AppendText(title, sb);
                }
                else
                {
                    sb.AppendFormat("\n");
                    AppendText(content, sb);
                }
            }
            else
            {
                sb.AppendFormat("\n");
                AppendText(content, sb);
            }
            sb.Remove(0, sb.Length);
        }

        // sb was emptied at the end of the last pass, so this adds one more content clone with
        // empty text.
        AppendText(content, sb);
    }

    private void AppendText(Text template, StringBuilder sb)
    {
        // Each call clones the template under container, so every show adds children until OnHide
        // removes them.
        Text t = Instantiate(template, container);
        t.gameObject.SetActive(true);
        t.text = sb.ToString();
    }

    private void OnDestroy()
    {
        UIEvent.ABOUT_SHOW -= OnShow;
    }

    private void Update()
    {
        // Raises the top edge by 200 units per second of real time, independent of Time.timeScale;
        // at 60 fps that is about 3.3 units per frame.
        curPos = new Vector2(container.offsetMax.x, container.offsetMax.y + 200 * Time.unscaledDeltaTime);
        container.offsetMax = curPos;
    }

    private void OnShow()
    {
        // The scrollbar goes back to 1 and the offset to zero before the new text is built, so
        // each show starts from the same position.
        scrollView.verticalScrollbar.value = 1;
        container.offsetMax = Vector2.zero;
        Setup();
        Display.SetActive(true);
    }

    public void OnHide()
    {
        // Starts at 1, so child 0 of container is kept.
        for (int i = 1; i < container.childCount; ++i)
        {
            Destroy(container.GetChild(i).gameObject);
        }
    }
}
