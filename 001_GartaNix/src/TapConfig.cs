using UnityEngine;

/// <summary>
/// When a field of this type is unset, Resources path Configs/TapConfig fills it.
/// </summary>
public class TapConfig : ScriptableObject
{
    public int MaxTap;
    public int CriticMaxRocket;
    public float RocketSpeed;
    public float RocketDamageFactor;
}
