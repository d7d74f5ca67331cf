/*
 * Declares the calls a social back end must answer. Activate returns the instance to use, and
 * Login reports success through a callback and can run silently. Score and achievement loads and
 * reports deliver their results asynchronously through callbacks, not through return values.
 */
using System;
using UnityEngine.SocialPlatforms;

/// <summary>
/// A platform's leaderboard and achievement service, as SocialManager drives it.
/// </summary>
public interface ISocialBase
{
    ISocialBase Activate();
    void Login(Action<bool> callback, bool isSilentLogin = false);
    void Logout();
    void LoadAchievements(Action<IAchievement[]> callback);
    void LoadMoreScores(object token, int rowCount, Action<SPLeaderboardScoreData> callback);
    void LoadScore(string leaderboardID, SPStartPosition start, int rowCount, UserScope collection, TimeScope timespan,
        Action<SPLeaderboardScoreData> onLoadComplete, int centerRank = 1);
    void ReportProgress(string achievementID, double progress, Action<bool> callback);
    void ReportScore(long score, string board, string metadata, Action<bool> callback);
    void ShowAchievements();
    void ShowLeaderboard();
    void ShowLeaderboard(string leaderboardID);
}
