// Stand-in for GoogleMobileAds.Api basics (Google Mobile Ads Unity plugin v6, classic API): MobileAds.Initialize
// answers at once; ad requests, load errors and rewards as the plugin hands them.
using System;

namespace GoogleMobileAds.Api
{
    public class InitializationStatus
    {
    }

    public static class MobileAds
    {
        public static void Initialize(Action<InitializationStatus> initCompleteAction)
        {
            if (initCompleteAction != null)
                initCompleteAction(new InitializationStatus());
        }
    }

    public class AdRequest
    {
        AdRequest() { }

        public class Builder
        {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    public class LoadAdError
    {
        readonly int m_Code;
        readonly string m_Message;

        internal LoadAdError(int code, string message)
        {
            m_Code = code;
            m_Message = message;
        }

        public string GetMessage() { return m_Message; }
        public override string ToString() { return "Code: " + m_Code + ", Message: " + m_Message; }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public LoadAdError LoadAdError { get; internal set; }
    }
}
