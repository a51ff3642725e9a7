/// <summary>
/// Holds a player's option settings in memory through plain get/set properties, with no validation,
/// change notification or saving in this class.
/// </summary>
public class Option
{
    public enum SpinType
    {
        Touch,
        Gyro,
    }

    /// <summary>
    /// A new instance starts in touch spin mode with music, sound effects, vibration and push all
    /// enabled.
    /// </summary>
    SpinType m_SpinType = SpinType.Touch;

    bool m_BgmEnable = true;
    bool m_SfxEnable = true;
    bool m_VibrationEnable = true;
    bool m_Push = true;

    public Option.SpinType spinType
    {
        get { return m_SpinType; }
        set { m_SpinType = value; }
    }

    public bool bgmEnable
    {
        get { return m_BgmEnable; }
        set { m_BgmEnable = value; }
    }

    public bool sfxEnable
    {
        get { return m_SfxEnable; }
        set { m_SfxEnable = value; }
    }

    public bool vibrationEnable
    {
        get { return m_VibrationEnable; }
        set { m_VibrationEnable = value; }
    }

    public bool pushEnable
    {
        get { return m_Push; }
        set { m_Push = value; }
    }
}
