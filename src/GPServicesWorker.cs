/*
 * Sets up Google Play Games in Awake, signs in the local user, and exposes a static instance so
 * other scripts can open the leaderboard and post scores.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;

public class GPServicesWorker : MonoBehaviour
{
    public static GPServicesWorker instance;

    private const string LeaderboardId = "YOUR_LEADERBOARD_ID";

    private void Awake()
    {
        instance = this;
        var config = new PlayGamesClientConfiguration.Builder()
            .EnableSavedGames()
            .RequestEmail()
            .RequestServerAuthCode(false)
            .RequestIdToken()
            .Build();
        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.DebugLogEnabled = true;
        PlayGamesPlatform.Activate();
        Social.localUser.Authenticate((bool success) => { });
    }

    public void ShowLeaderboard()
    {
        PlayGamesPlatform.Instance.ShowLeaderboardUI(LeaderboardId);
    }

    public void SetLeaderboardScore(int score)
    {
        // Activate routes Unity's Social API to Play Games, so the score goes there, and a failed
        // report is dropped without notice.
        Social.ReportScore(score, LeaderboardId,
            success => { });
    }
}
