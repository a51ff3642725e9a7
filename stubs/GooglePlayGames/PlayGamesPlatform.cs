// Stand-in for GooglePlayGames.PlayGamesPlatform and PlayGamesLocalUser (Google Play Games plugin ≤ 0.10, the
// sign-in service): Activate makes it Social.Active; signing in succeeds at once as the local test user
// ("local-test-user", "Test Player", no avatar); the achievement and leaderboard screens are logged; progress
// and scores are logged and answered with whether the user is signed in; saved games go to files (SavedGame.cs).
using System;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;

namespace GooglePlayGames
{
    public class PlayGamesLocalUser : LocalUser
    {
        /// <summary>
        /// Always empty here, where the real plugin gives the signed-in player's avatar URL.
        /// </summary>
        public string AvatarURL { get { return ""; } }
    }

    public class PlayGamesPlatform : ISocialPlatform
    {
        static PlayGamesPlatform s_Instance;

        readonly PlayGamesLocalUser m_LocalUser = new PlayGamesLocalUser();
        readonly ISavedGameClient m_SavedGameClient;
        internal readonly PlayGamesClientConfiguration Configuration;

        static PlayGamesPlatform()
        {
            EngineLoop.OnReset += () =>
            {
                s_Instance = null;
                DebugLogEnabled = false;
            };
        }

        PlayGamesPlatform(PlayGamesClientConfiguration configuration)
        {
            Configuration = configuration;
            m_SavedGameClient = new FileSavedGameClient(this);
        }

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (s_Instance == null)
                    InitializeInstance(new PlayGamesClientConfiguration.Builder().Build());
                return s_Instance;
            }
        }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            if (s_Instance != null && s_Instance.Configuration.Equals(configuration))
            {
                Log("PlayGamesPlatform already initialized. Ignoring this call.");
                return;
            }
            s_Instance = new PlayGamesPlatform(configuration);
        }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser { get { return m_LocalUser; } }

        public ISavedGameClient SavedGame { get { return m_SavedGameClient; } }

        public void ShowAchievementsUI()
        {
            if (!m_LocalUser.authenticated)
            {
                Debug.LogError("ShowAchievementsUI can only be called after authentication.");
                return;
            }
            // Only logs; the real plugin opens the Play Games achievements screen.
            Debug.Log("GooglePlayGames: achievements screen shown");
        }

        public void ShowLeaderboardUI()
        {
            if (!m_LocalUser.authenticated)
            {
                Debug.LogError("ShowLeaderboardUI can only be called after authentication.");
                return;
            }
            // Only logs; no leaderboard screen is shown as in the real plugin.
            Debug.Log("GooglePlayGames: leaderboard screen shown");
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            // Nothing is sent: the callback runs at once with the sign-in state, where the real
            // plugin waits for the server's answer.
            Log("ReportProgress " + achievementID + " " + progress);
            if (callback != null)
                callback(m_LocalUser.authenticated);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            Log("ReportScore " + board + " " + score);
            if (callback != null)
                callback(m_LocalUser.authenticated);
        }

        internal static void Log(string message)
        {
            if (DebugLogEnabled)
                Debug.Log("GooglePlayGames: " + message);
        }
    }
}
