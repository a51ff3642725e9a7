// Stand-in for UnityEngine.SocialPlatforms.Local and Impl.LocalUser (Unity engine, the default social platform
// and its user): signing in succeeds at once as the local test user ("local-test-user", "Test Player");
// achievements and scores are logged and answered with whether the user is signed in.
using System;

namespace UnityEngine.SocialPlatforms.Impl
{
    public class LocalUser : ILocalUser
    {
        internal const string TestUserId = "local-test-user";
        internal const string TestUserName = "Test Player";

        public string id { get; private set; } = "0";
        public string userName { get; private set; } = "Uninitialized";
        public bool authenticated { get; private set; }

        public void Authenticate(Action<bool> callback)
        {
            id = TestUserId;
            userName = TestUserName;
            authenticated = true;
            if (callback != null)
                callback(true);
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public class Local : ISocialPlatform
    {
        readonly Impl.LocalUser m_LocalUser = new Impl.LocalUser();

        public ILocalUser localUser { get { return m_LocalUser; } }

        public void ShowAchievementsUI() { Debug.Log("Social: ShowAchievementsUI"); }

        public void ShowLeaderboardUI() { Debug.Log("Social: ShowLeaderboardUI"); }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Debug.Log("Social: ReportProgress " + achievementID + " " + progress);
            if (callback != null)
                callback(m_LocalUser.authenticated);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            Debug.Log("Social: ReportScore " + board + " " + score);
            if (callback != null)
                callback(m_LocalUser.authenticated);
        }
    }
}
