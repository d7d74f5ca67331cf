using System;

/// <summary>
/// A page of leaderboard scores, as the native side sends it (JSON); nothing reads its contents.
/// </summary>
[Serializable]
public class SPLeaderboardScoreData
{
}
