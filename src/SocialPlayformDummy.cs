/*
 * Social platform implementation that does no work: login and reporting answer false, achievements
 * come back as an empty array, score queries yield null, and logout and the show calls do nothing.
 * Callbacks run at once, on the caller's thread, and null callbacks are skipped.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class SocialPlayformDummy : ISocialBase
{
    /// <summary>
    /// Returns itself, so activation needs no setup.
    /// </summary>
    public ISocialBase Activate()
    {
        return this;
    }

    public void Login(Action<bool> callback, bool isSilentLogin = false)
    {
        callback?.Invoke(false);
    }

    public void Logout()
    {
       
    }

    public void LoadAchievements(Action<IAchievement[]> callback)
    {
        callback?.Invoke(new IAchievement[0]);
    }

    public void LoadMoreScores(object token, int rowCount, Action<SPLeaderboardScoreData> callback)
    {
        // Callers get null rather than empty score data and must check for it.
        callback?.Invoke(null);
    }

    public void LoadScore(string leaderboardID, SPStartPosition start, int rowCount, UserScope collection, TimeScope timespan,
        Action<SPLeaderboardScoreData> onLoadComplete, int centerRank = 1)
    {
        onLoadComplete?.Invoke(null);
    }

    public void ReportProgress(string achievementID, double progress, Action<bool> callback)
    {
        callback?.Invoke(false);
    }

    public void ReportScore(long score, string board, string metadata, Action<bool> callback)
    {
        callback?.Invoke(false);
    }

    public void ShowAchievements()
    {
       
    }

    public void ShowLeaderboard()
    {
       
    }

    public void ShowLeaderboard(string leaderboardID)
    {
        
    }
}
