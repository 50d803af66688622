/// <summary>
/// Static events that report damage dealt by towers, taps and skills, critical tap activations and
/// enemy kills.
/// </summary>
public static class StatEvents
{
    public static System.Action<double> ON_DAMAGE_DEALT_BY_TOWERS;
    public static System.Action<double> ON_DAMAGE_DEALT_BY_TAPS;
    public static System.Action<double> ON_DAMAGE_DEALT_BY_SKILLS;

    public static System.Action ON_CRITICAL_TAP_ACTIVATED;
    public static System.Action<int> ON_ENEMY_KILLED;                //CURRENCY
}
