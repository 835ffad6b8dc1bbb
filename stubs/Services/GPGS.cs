// Stand-in for Google Play Games (GPGSHelper, GPGSIds): sign-in succeeds, reported scores and achievements are kept in memory, boards are logged.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every call answers success at once, inside the call.
/// </summary>
public static class GPGSHelper
{
    public delegate void Callback(bool success);

    /// <summary>Last score reported to each leaderboard.</summary>
    public static readonly Dictionary<string, long> Scores = new Dictionary<string, long>();

    /// <summary>Last progress (0-100) reported for each achievement.</summary>
    public static readonly Dictionary<string, double> AchievementProgress = new Dictionary<string, double>();

    /// <summary>Steps added so far to each incremental achievement.</summary>
    public static readonly Dictionary<string, int> AchievementSteps = new Dictionary<string, int>();

    public static void Activate()
    {
        Debug.Log("GPGSHelper.Activate");
    }

    public static void Authenticate(Callback callback)
    {
        Debug.Log("GPGSHelper.Authenticate");
        Social.localUser.authenticated = true;
        callback(true);
    }

    public static void ReportScore(long score, string leaderboardId, Callback callback)
    {
        Debug.Log("GPGSHelper.ReportScore: " + leaderboardId + " " + score);
        Scores[leaderboardId] = score;
        callback(true);
    }

    public static void ShowLeaderboardUI()
    {
        Debug.Log("GPGSHelper.ShowLeaderboardUI");
    }

    public static void ReportProgress(string achievementId, Callback callback, double progress)
    {
        Debug.Log("GPGSHelper.ReportProgress: " + achievementId + " " + progress);
        AchievementProgress[achievementId] = progress;
        callback(true);
    }

    public static void IncrementAchievement(string achievementId, int steps, Callback callback)
    {
        Debug.Log("GPGSHelper.IncrementAchievement: " + achievementId + " +" + steps);
        int current;
        AchievementSteps.TryGetValue(achievementId, out current);
        AchievementSteps[achievementId] = current + steps;
        callback(true);
    }

    public static void ShowAchievementsUI()
    {
        Debug.Log("GPGSHelper.ShowAchievementsUI");
    }
}

/// <summary>
/// Achievement ids the game reports (made-up ids for the stand-in).
/// </summary>
public static class GPGSIds
{
    public const string achievement_fatty_piggy = "achievement_fatty_piggy";
    public const string achievement_happy_pig = "achievement_happy_pig";
    public const string achievement_oink_or_oink = "achievement_oink_or_oink";
    public const string achievement_king_of_oink = "achievement_king_of_oink";
    public const string achievement_punch_pig = "achievement_punch_pig";
    public const string achievement_gangnam_pig = "achievement_gangnam_pig";
}
