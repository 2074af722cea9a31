// Stand-in for the Google Play Games plugin for Unity (GooglePlayGames): a local user is signed in at once,
// scores are kept in memory per leaderboard id for this run, and the leaderboard UI prints the board.
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        public static bool DebugLogEnabled;

        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

        private readonly Dictionary<string, List<long>> boards = new Dictionary<string, List<long>>();

        public ILocalUser localUser { get; } = new LocalUser();

        public static void InitializeInstance(PlayGamesClientConfiguration config)
        {
        }

        public static void Activate()
        {
            Social.Active = Instance;
        }

        public void ReportScore(long score, string board, System.Action<bool> callback)
        {
            if (!boards.TryGetValue(board, out List<long> scores))
            {
                boards[board] = scores = new List<long>();
            }

            scores.Add(score);
            callback(true);
        }

        public void ShowLeaderboardUI(string board)
        {
            if (boards.TryGetValue(board, out List<long> scores))
            {
                scores.Sort((a, b) => b.CompareTo(a));

                foreach (long score in scores)
                {
                    Debug.Log("Leaderboard " + board + ": " + score);
                }
            }
        }

        private class LocalUser : ILocalUser
        {
            public void Authenticate(System.Action<bool> callback)
            {
                callback(true);
            }
        }
    }
}
