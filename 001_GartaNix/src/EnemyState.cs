/// <summary>
/// Move runs only in MOVING; Hit ignores DEAD and REACHED_END.
/// </summary>
public enum EnemyState
{
    MOVING,
    DEAD,
    REACHED_END,
}
