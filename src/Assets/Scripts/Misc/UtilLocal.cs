/// <summary>
/// Looks up text by id from LocalManager and fills {0}-style placeholders only when arguments are
/// given.
/// </summary>
public static class UtilLocal
{
    public static string Get(int id, params object[] args)
    {
        string text = LocalManager.Instance.GetText(id);

        if (args != null && args.Length > 0)
        {
            return string.Format(text, args);
        }

        return text;
    }
}
