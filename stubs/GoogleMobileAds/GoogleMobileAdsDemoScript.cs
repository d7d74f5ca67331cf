// Stands in for the game's ad wrapper over Google Mobile Ads, whose ad service is absent here: no rewarded video is ever
// loaded or shown, so OnRewardComplete is never called. Only a test sets RewardBasedLoaded (and calls OnRewardComplete itself).
using System;
using UnityEngine;

public static class GoogleMobileAdsDemoScript
{
    public static bool RewardBasedLoaded;

    public static Action OnRewardComplete;

    static GoogleMobileAdsDemoScript() { EngineHost.Resetting += () => { RewardBasedLoaded = false; OnRewardComplete = null; }; }

    public static bool AD_IsRewardBasedLoaded() { return RewardBasedLoaded; }

    public static void AD_ShowRewardBasedVideo() { }
}
