/// <summary>
/// Where a loaded leaderboard page starts.
/// </summary>
public enum SPStartPosition
{
    TopScores,
    PlayerCentered,
}
