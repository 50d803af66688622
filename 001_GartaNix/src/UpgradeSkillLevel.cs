/// <summary>
/// One skill upgrade step: damage and duration increments plus the price.
/// </summary>
[System.Serializable]
public class UpgradeSkillLevel
{
    public float DamageIncrement;
    public float DurationIncrement;
    public long Price;
}
