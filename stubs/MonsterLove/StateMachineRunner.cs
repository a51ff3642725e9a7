// Stand-in for MonsterLove.StateMachine.StateMachineRunner (MonsterLove StateMachine v3): the component that
// makes state machines for a component and, each frame, calls the Update/LateUpdate/FixedUpdate methods of the
// current state of each machine it runs (not while a transition is running, nor while the component is
// disabled). Enter/Exit coroutines of the machines run on this runner, so destroying it stops them.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MonsterLove.StateMachine
{
    public class StateMachineRunner : MonoBehaviour
    {
        [NonSerialized] readonly List<IStateMachine> m_Machines = new List<IStateMachine>();

        public StateMachine<T> Initialize<T>(MonoBehaviour component) where T : struct, IConvertible
        {
            var fsm = new StateMachine<T>(this, component);
            m_Machines.Add(fsm);
            return fsm;
        }

        void FixedUpdate() { Run(s => s.FixedUpdate); }

        void Update() { Run(s => s.Update); }

        void LateUpdate() { Run(s => s.LateUpdate); }

        void Run(Func<StateMapping, Action> pick)
        {
            foreach (var fsm in m_Machines.ToArray())
            {
                if (!fsm.IsInTransition && fsm.Component != null && fsm.Component.enabled)
                    pick(fsm.CurrentStateMap)?.Invoke();
            }
        }
    }
}
