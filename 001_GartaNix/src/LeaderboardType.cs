/// <summary>
/// Leaderboard kinds with explicit values that start at TOP = 1, not 0.
/// </summary>
public enum LeaderboardType
{
    TOP = 1,
    AROUNDME = 2,
    FRIENDS = 3,
    LOCATION = 4,
}
