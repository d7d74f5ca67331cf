/*
 * Persistent receiver that turns string results for leaderboard score loads and score reports into
 * calls on static callbacks; Instance creates it on first use.
 */
using System;
using UnityEngine;

public class GameCenterReceiver : MonoBehaviour
{
    public static Action<SPLeaderboardScoreData> onScoreLoadCompleted;
    public static Action<bool> onReportScoreCompleted;

        private static GameCenterReceiver _instance = null;
    public static GameCenterReceiver Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject oGameCenter = new GameObject("GameCenterReceiver");
                _instance = oGameCenter.AddComponent<GameCenterReceiver>();
            }
            return _instance;
        }
    }

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    public void OnScoreLoaded(string data)
    {
        Debug.Log(data);
        // Parsed even when no callback is set; data must be JSON matching the fields of
        // SPLeaderboardScoreData.
        SPLeaderboardScoreData scoreData = JsonUtility.FromJson<SPLeaderboardScoreData>(data);
        if (onScoreLoadCompleted != null)
            onScoreLoadCompleted(scoreData);
    }

    public void OnReportScoreCompleted(string data)
    {
        Debug.Log(data);
        if (onReportScoreCompleted != null)
        {
            // Only the exact string "true" counts as success; "True", empty or any other text
            // reports false.
            if (data == "true")
                onReportScoreCompleted(true);
            else
                onReportScoreCompleted(false);
        }
    }
}
