using UnityEngine;

/// <summary>
/// One medal per prestige level; levels past the last medal keep the last one.
/// </summary>
public class MedalsConfig : ScriptableObject
{
    public Sprite[] medals;

    public Sprite GetCurrentMedal()
    {
        return GetMedal(PrestigeManager.Instance.CurrentPrestigeLevel);
    }

    public Sprite GetNextMedal()
    {
        return GetMedal(PrestigeManager.Instance.CurrentPrestigeLevel + 1);
    }

    private Sprite GetMedal(long prestigeLevel)
    {
        return medals[Mathf.Min((int)prestigeLevel, medals.Length - 1)];
    }
}
