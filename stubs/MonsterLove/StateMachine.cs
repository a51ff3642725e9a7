// Stand-in for MonsterLove.StateMachine.StateMachine<T> (MonsterLove StateMachine v3): the methods named
// <State>_Enter, _Exit, _Finally, _Update, _LateUpdate and _FixedUpdate (private too, declared on the component's
// type or its base types) are bound to the states of the enum. ChangeState runs Exit (and Finally) of the old
// state, then Enter of the new one; changing to the current state does nothing, as in v3. An IEnumerator
// Enter/Exit makes the change a transition run as a coroutine on the runner: during it the state's Update
// methods are not called, a Safe change asked while entering waits until the Enter coroutine ends, and an
// Overwrite change stops the transition and changes at once. State before the first change throws, as in v3.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace MonsterLove.StateMachine
{
    public enum StateTransition { Overwrite, Safe }

    internal interface IStateMachine
    {
        MonoBehaviour Component { get; }
        StateMapping CurrentStateMap { get; }
        bool IsInTransition { get; }
    }

    internal sealed class StateMapping
    {
        public readonly object state;
        public Action Enter, Exit, Finally, Update, LateUpdate, FixedUpdate;
        public Func<IEnumerator> EnterRoutine, ExitRoutine;

        public StateMapping(object state) { this.state = state; }
    }

    public class StateMachine<T> : IStateMachine where T : struct, IConvertible
    {
        readonly StateMachineRunner m_Engine;
        readonly MonoBehaviour m_Component;
        readonly Dictionary<T, StateMapping> m_Lookup = new Dictionary<T, StateMapping>();
        StateMapping m_Current = new StateMapping(null);
        StateMapping m_Destination;
        bool m_InTransition;
        IEnumerator m_Transition, m_ExitRoutine, m_EnterRoutine, m_Queued;

        public StateMachine(StateMachineRunner engine, MonoBehaviour component)
        {
            m_Engine = engine;
            m_Component = component;
            foreach (T value in Enum.GetValues(typeof(T)))
                m_Lookup[value] = new StateMapping(value);
            for (var type = component.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                foreach (var method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    Bind(method, component);
            }
        }

        void Bind(MethodInfo method, MonoBehaviour component)
        {
            if (method.IsDefined(typeof(CompilerGeneratedAttribute), true) || method.IsGenericMethodDefinition || method.GetParameters().Length > 0)
                return;
            var names = method.Name.Split('_');
            if (names.Length <= 1 || !Enum.TryParse(names[0], false, out T key) || !m_Lookup.TryGetValue(key, out var map))
                return;
            bool routine = method.ReturnType == typeof(IEnumerator);
            if (!routine && method.ReturnType != typeof(void))
                return;
            switch (names[1])
            {
                case "Enter":
                    if (map.Enter == null && map.EnterRoutine == null)
                    {
                        if (routine)
                            map.EnterRoutine = (Func<IEnumerator>)method.CreateDelegate(typeof(Func<IEnumerator>), component);
                        else
                            map.Enter = (Action)method.CreateDelegate(typeof(Action), component);
                    }
                    break;
                case "Exit":
                    if (map.Exit == null && map.ExitRoutine == null)
                    {
                        if (routine)
                            map.ExitRoutine = (Func<IEnumerator>)method.CreateDelegate(typeof(Func<IEnumerator>), component);
                        else
                            map.Exit = (Action)method.CreateDelegate(typeof(Action), component);
                    }
                    break;
                case "Finally":
                    map.Finally = map.Finally ?? Bound(method, routine, component);
                    break;
                case "Update":
                    map.Update = map.Update ?? Bound(method, routine, component);
                    break;
                case "LateUpdate":
                    map.LateUpdate = map.LateUpdate ?? Bound(method, routine, component);
                    break;
                case "FixedUpdate":
                    map.FixedUpdate = map.FixedUpdate ?? Bound(method, routine, component);
                    break;
            }
        }

        static Action Bound(MethodInfo method, bool routine, MonoBehaviour component)
        {
            return routine ? null : (Action)method.CreateDelegate(typeof(Action), component);
        }

        public T State { get { return (T)m_Current.state; } }

        MonoBehaviour IStateMachine.Component { get { return m_Component; } }
        StateMapping IStateMachine.CurrentStateMap { get { return m_Current; } }
        bool IStateMachine.IsInTransition { get { return m_InTransition; } }

        public void ChangeState(T newState) { ChangeState(newState, StateTransition.Safe); }

        public void ChangeState(T newState, StateTransition transition)
        {
            if (!m_Lookup.TryGetValue(newState, out var next))
                throw new Exception("No state with the name " + newState + " can be found. Please make sure you are called the correct type the statemachine was initialized with");
            if (m_Current == next)
                return;

            if (m_Queued != null)
            {
                m_Engine.StopCoroutine(m_Queued);
                m_Queued = null;
            }

            if (transition == StateTransition.Safe && m_InTransition)
            {
                if (m_ExitRoutine != null)
                {
                    m_Destination = next;
                    return;
                }
                if (m_EnterRoutine != null)
                {
                    m_Queued = WaitForPreviousTransition(next);
                    m_Engine.StartCoroutine(m_Queued);
                    return;
                }
            }
            else if (transition == StateTransition.Overwrite)
            {
                if (m_Transition != null)
                    m_Engine.StopCoroutine(m_Transition);
                if (m_ExitRoutine != null)
                    m_Engine.StopCoroutine(m_ExitRoutine);
                if (m_EnterRoutine != null)
                    m_Engine.StopCoroutine(m_EnterRoutine);
                m_Transition = m_ExitRoutine = m_EnterRoutine = null;
            }

            if (m_Current.ExitRoutine != null || next.EnterRoutine != null)
            {
                m_InTransition = true;
                m_Transition = ChangeToNewStateRoutine(next, transition);
                m_Engine.StartCoroutine(m_Transition);
            }
            else
            {
                m_Current.Exit?.Invoke();
                m_Current.Finally?.Invoke();
                m_Current = next;
                m_Current.Enter?.Invoke();
                m_InTransition = false;
            }
        }

        IEnumerator ChangeToNewStateRoutine(StateMapping next, StateTransition transition)
        {
            m_Destination = next;
            if (m_Current.ExitRoutine != null)
            {
                m_ExitRoutine = m_Current.ExitRoutine();
                if (m_ExitRoutine != null && transition != StateTransition.Overwrite)
                    yield return m_Engine.StartCoroutine(m_ExitRoutine);
                m_ExitRoutine = null;
            }
            else
            {
                m_Current.Exit?.Invoke();
            }
            m_Current.Finally?.Invoke();

            m_Current = m_Destination;

            if (m_Current.EnterRoutine != null)
            {
                m_EnterRoutine = m_Current.EnterRoutine();
                if (m_EnterRoutine != null)
                    yield return m_Engine.StartCoroutine(m_EnterRoutine);
                m_EnterRoutine = null;
            }
            else
            {
                m_Current.Enter?.Invoke();
            }
            m_InTransition = false;
        }

        IEnumerator WaitForPreviousTransition(StateMapping next)
        {
            while (m_InTransition)
                yield return null;
            ChangeState((T)next.state);
        }
    }
}
