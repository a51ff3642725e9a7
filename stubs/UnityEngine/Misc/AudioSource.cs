// Stand-in for UnityEngine.AudioSource (Unity engine): nothing is heard. Play plays the clip for clip.length
// seconds on the unscaled clock (for ever while loop is on) and PlayOneShot a clip beside it; isPlaying is true
// until those have ended or Stop, and only while the source is active and enabled. No clip, nothing plays.
using System;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        AudioClip m_Clip;
        bool m_Loop;
        [NonSerialized] bool m_Playing;
        [NonSerialized] float m_Start;
        [NonSerialized] float m_End;
        [NonSerialized] float m_OneShotEnd;

        public AudioClip clip
        {
            get { return m_Clip; }
            set
            {
                if (!ReferenceEquals(m_Clip, value))
                    m_Playing = false;
                m_Clip = value;
            }
        }

        public bool loop
        {
            get { return m_Loop; }
            set
            {
                Settle();
                if (m_Loop && !value && m_Playing)
                {
                    // the current round of the loop plays to its end
                    float length = m_End - m_Start;
                    float rounds = Mathf.Ceil((Time.unscaledTime - m_Start) / length);
                    m_End = m_Start + Mathf.Max(1f, rounds) * length;
                }
                m_Loop = value;
            }
        }

        public bool isPlaying
        {
            get
            {
                Settle();
                return isActiveAndEnabled && (m_Playing || Time.unscaledTime < m_OneShotEnd);
            }
        }

        public void Play()
        {
            if (!isActiveAndEnabled || m_Clip == null || m_Clip.length <= 0f)
                return;
            m_Playing = true;
            m_Start = Time.unscaledTime;
            m_End = m_Start + m_Clip.length;
        }

        public void Stop()
        {
            m_Playing = false;
            m_OneShotEnd = 0f;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (!isActiveAndEnabled || clip == null)
                return;
            m_OneShotEnd = Mathf.Max(m_OneShotEnd, Time.unscaledTime + clip.length);
        }

        void Settle()
        {
            if (m_Playing && !m_Loop && Time.unscaledTime >= m_End)
                m_Playing = false;
        }
    }
}
