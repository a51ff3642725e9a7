// Stand-in for UnityEngine.Animator and AnimatorStateInfo (Unity engine, Mecanim): no controller or clips exist
// here, so a trigger starts a state named after it that plays for one second of animator time (game time times
// speed); then the animator rests in the state the trigger leads to. The controller that would name that rest
// state is not part of the project, so a resting animator (also before any trigger) answers IsName for any name,
// and a playing one only for its trigger. Nothing is drawn.
using System;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        const float StateLength = 1f;

        [NonSerialized] string m_State;
        [NonSerialized] float m_Elapsed;
        [NonSerialized] float m_Clock;
        [NonSerialized] float m_Speed = 1f;

        public float speed
        {
            get { return m_Speed; }
            set
            {
                Advance();
                m_Speed = value;
            }
        }

        public void SetTrigger(string name)
        {
            m_State = name;
            m_Elapsed = 0f;
            m_Clock = Time.time;
        }

        /// <summary>Leaves recorder playback mode; the recorder is not modelled, so there is nothing to stop.</summary>
        public void StopPlayback() { }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Advance();
            return new AnimatorStateInfo(m_State);
        }

        void Advance()
        {
            m_Elapsed += (Time.time - m_Clock) * m_Speed;
            m_Clock = Time.time;
            if (m_State != null && m_Elapsed >= StateLength)
                m_State = null;
        }
    }

    public struct AnimatorStateInfo
    {
        readonly string m_Name;

        internal AnimatorStateInfo(string name) { m_Name = name; }

        /// <summary>A playing state answers to its own name; a rest state (unnamed here) to any name.</summary>
        public bool IsName(string name) { return m_Name == null || m_Name == name; }
    }
}
