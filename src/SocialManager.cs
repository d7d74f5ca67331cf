/*
 * Wraps an ISocialBase backend behind a lazily created singleton that gates leaderboard,
 * achievement and score calls on login state. Login starts authentication only when Unity's
 * Social.localUser is unauthenticated and no attempt is running, then sets isLogined and fires
 * OnLoginSuccess. The forwarding calls return silently while a login runs or while isLogined is
 * false, and their callbacks are then never invoked. ShowLeaderboardUI instead logs in first
 * through LoginCheck.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;


public class SocialManager
{
    /// <summary>
    /// Created on the first read of Instance, which also runs the constructor and activates the
    /// backend.
    /// </summary>
    static SocialManager _instance;
    public static SocialManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new SocialManager();
            }

            return _instance;
        }
    }

    ISocialBase active;

    /// <summary>
    /// True from the start of active.Login until its callback runs, and every public call except
    /// ShowLeaderboardUI and Init returns early meanwhile.
    /// </summary>
    bool isLoginProcess = false;
    bool isLogined = false;

    public Action OnLoginSuccess = null;
    public SocialManager()
    {
        active = new SocialPlayformDummy();
        active.Activate();
    }

    public void Login(Action<bool> callback, bool isSilentLogin = false)
    {
        Debug.Log("isLoginProcess" + isLoginProcess);
        if (isLoginProcess || active == null)
        {
            return;
        }

        // When the user is already authenticated nothing happens and callback is never called,
        // which is why LoginCheck handles that case itself.
        if (Social.localUser.authenticated == false)
        {
            isLoginProcess = true;
            active.Login((success) =>
            {
                isLoginProcess = false;

                // isLogined follows Social.localUser.authenticated, not the success value the
                // backend passes back, though callback still receives that value.
                if (Social.localUser.authenticated)
                {
                    Debug.Log("OnLoginSuccess");
                    isLogined = true;

                    if (OnLoginSuccess != null)
                    {
                        OnLoginSuccess();
                    }
                }
                else
                {
                    Debug.Log("OnLoginFail");
                }

				if (callback != null)
				{
					callback(success);
				}

            }, isSilentLogin);
        }
    }

    public void LoginCheck(Action<bool> onCallback)
    {
        if (isLoginProcess || active == null)
        {
            return;
        }

        if (Social.localUser.authenticated == false)
        {
            // The wrapper overwrites isLogined with the backend's success flag after Login's own
            // callback has set it from authenticated, so here the backend's flag wins.
            Login((success) =>
            {
                isLogined = success;
                isLoginProcess = false;

                if (onCallback != null)
                {
                    onCallback(success);
                }
            }, false);
        }
        else
        {
            // Already authenticated, so the backend is not called and the result is reported as
            // true at once.
            isLogined = true;
            if (onCallback != null)
            {
                onCallback(true);
            }
        }
    }

    public void LoadMoreScores(object token, int rowCount, Action<SPLeaderboardScoreData> onLoadComplete)
    {
        if (isLoginProcess || active == null)
        {
            return;
        }

        if (isLogined)
        {
            active.LoadMoreScores(token, rowCount, onLoadComplete);
        }
    }

    public void LoadScore(string leaderboardID, SPStartPosition start, int rowCount, UserScope collection, TimeScope timespan, Action<SPLeaderboardScoreData> onLoadComplete, int centerRank = 1)
    {
        if (isLoginProcess || active == null)
        {
            return;
        }

        if (isLogined)
        {
            active.LoadScore(leaderboardID, start, rowCount, collection, timespan, onLoadComplete, centerRank);
        }
    }

    public void LoadAchievements(Action<IAchievement[]> callback)
    {
        if (isLoginProcess || active == null)
        {
            return;
        }

        if (isLogined)
        {
            active.LoadAchievements(callback);
        }
    }

    public void ReportLeaderBoard(long score, string leaderboardID, string metadata = null)
    {
        if (isLoginProcess || active == null)
        {
            return;
        }

        if (isLogined)
        {
            // The report's result is discarded, so a failed score upload goes unnoticed by
            // callers.
            active.ReportScore(score, leaderboardID, metadata, (a) => { });
        }
    }

    public void ReportProgress(string achievementID, double progress, Action<bool> callback)
    {
        if (isLoginProcess || active == null)
        {
            return;
        }

        if (isLogined)
        {
            active.ReportProgress(achievementID, progress, callback);
        }
    }

    public void ShowAchievementsUI()
    {
        if (isLoginProcess || active == null)
        {
            return;
        }

        if (isLogined)
        {
            Social.ShowAchievementsUI();
        }
    }

    public void ShowLeaderboardUI()
    {
        if (active == null)
        {
            return;
        }


        // If a login is already running, LoginCheck returns without calling back, so the
        // leaderboard is simply not shown.
        LoginCheck((success) =>
        {
            if (success)
            {
                
                active.ShowLeaderboard();
            }
        }
        );
    }

    public void Init()
    {
        
    }

    public static string GetLeaderBoardID(int idx)
    {
        // Returns an empty string for every idx.
        return string.Empty;
    }
}
