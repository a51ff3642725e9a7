public static class Global
{
    private const string KeyRestore = "BowlingKing_Restore";

    public static void LogError(string msg)
    {
        UnityEngine.Debug.LogError(msg);
    }

    /// <summary>iOS keychain key of the restore backup.</summary>
    public static string GetKeyRestore()
    {
        return KeyRestore;
    }
}
