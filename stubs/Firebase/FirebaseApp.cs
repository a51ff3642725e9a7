// Stand-in for Firebase App (Firebase SDK core): the dependency check completes at once with Available; the
// default app has no google-services config here, so Options.DatabaseUrl is null; the editor-only database URL
// setter does nothing.
using System;
using System.Threading.Tasks;

namespace Firebase
{
    public enum DependencyStatus
    {
        Available
    }

    public sealed class AppOptions
    {
        public Uri DatabaseUrl { get; set; }
    }

    public sealed class FirebaseApp
    {
        static readonly FirebaseApp s_Default = new FirebaseApp();

        public static FirebaseApp DefaultInstance { get { return s_Default; } }

        public AppOptions Options { get; } = new AppOptions();

        public static Task<DependencyStatus> CheckAndFixDependenciesAsync()
        {
            return Task.FromResult(DependencyStatus.Available);
        }
    }
}

namespace Firebase.Unity.Editor
{
    public static class FirebaseEditorExtensions
    {
        public static void SetEditorDatabaseUrl(this FirebaseApp app, Uri databaseUrl)
        {
        }
    }
}
