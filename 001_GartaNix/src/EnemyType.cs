/// <summary>
/// Enemy tiers, by tier number.
/// </summary>
public enum EnemyType
{
    SIMPLE = 1
}
