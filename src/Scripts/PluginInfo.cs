/// <summary>
/// Tracks Facebook and Google Play login state as two flags, both false until a caller sets them.
/// </summary>
public class PluginInfo
{
    bool m_IsFacebookLogin = false;
    bool m_IsGooglePlayLogin = false;

    public bool isFacebookLogin
    {
        get { return m_IsFacebookLogin; }
        set { m_IsFacebookLogin = value; }
    }

    public bool isGooglePlayLogin
    {
        get { return m_IsGooglePlayLogin; }
        set { m_IsGooglePlayLogin = value; }
    }
}
