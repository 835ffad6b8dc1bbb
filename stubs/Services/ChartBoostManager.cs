// Stand-in for the Chartboost ads manager: a rewarded video is always available and counts as watched at once; more apps are logged.
using System;
using UnityEngine;

public class ChartBoostManager
{
    public static ChartBoostManager Instance { get; } = new ChartBoostManager();

    public bool HasRewardedVideo()
    {
        return true;
    }

    public void ShowRewardedVideo(Action onRewarded)
    {
        Debug.Log("ChartBoostManager.ShowRewardedVideo");
        onRewarded();
    }

    public bool HasMoreApps()
    {
        return true;
    }

    public void ShowMoreApps()
    {
        Debug.Log("ChartBoostManager.ShowMoreApps");
    }
}
