using GartaNix.SimpleJSON;
using UnityEngine;

/// <summary>
/// Texts by key from the tables in Resources/Localization (one JSON object per language, named
/// after the Language value). A key missing in the chosen language falls back to English, then
/// to the key itself. The choice is kept in PlayerPrefs "language" and restored at start.
/// </summary>
public class Localization : Singleton<Localization>
{
    private const string LANGUAGE_KEY = "language";

    private readonly JSONNode english;
    private JSONNode current;

    public Localization()
    {
        english = LoadTable(Language.English);
        SetLanguage((Language)PlayerPrefs.GetInt(LANGUAGE_KEY, 0), false);
    }

    /// <summary>
    /// Texts read after this call are in the new language; UI_LANGUAGUE_CHANGE tells shown texts
    /// to refresh.
    /// </summary>
    public void SetLanguage(Language language, bool save)
    {
        current = LoadTable(language);
        if (save)
        {
            PlayerPrefs.SetInt(LANGUAGE_KEY, (int)language);
        }
    }

    public string GetString(string key)
    {
        if (current.ContainsKey(key))
        {
            return current[key].Value;
        }
        if (english.ContainsKey(key))
        {
            return english[key].Value;
        }
        return key;
    }

    /// <summary>
    /// A language without a table reads as empty, so all of its keys fall back to English.
    /// </summary>
    private static JSONNode LoadTable(Language language)
    {
        TextAsset table = Resources.Load<TextAsset>("Localization/" + language);
        return table != null ? JSON.Parse(table.text) : new JSONObject();
    }
}
