/*
 * Drives a component through named states found by reflection. Each state is up to three
 * parameterless methods, named with the state plus a suffix, found on the component's type or its
 * bases. An enter or exit method that returns IEnumerator runs as a coroutine on the component,
 * and the transition waits for it; void methods run at once. A StateMachineRunner shared by all
 * machines on the GameObject calls each machine's Update every frame and clears pending
 * transitions when disabled. StateMachine<T> wraps the string machine for enum states.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace WelsaLor.StatesKit
{
    public enum StateTransition
    {
        Safe,
        Overwrite
    }

    /// <summary>
    /// A state machine whose states are a component's <State>_Enter, <State>_Update and <State>_Exit methods.
    /// </summary>
    public class StateMachine
    {
        /// <summary>
        /// DeclaredOnly, together with the base-type loop in Methods, makes the most derived
        /// declaration win and lets private methods of base classes be found.
        /// </summary>
        private const BindingFlags Lookup = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        /// <summary>
        /// Their positions 0, 1 and 2 are the kind indexes used by Run and Update.
        /// </summary>
        private static readonly string[] Suffixes = { "_Enter", "_Update", "_Exit" };

        internal readonly MonoBehaviour _component;
        private readonly StateMachineRunner _runner;
        /// <summary>
        /// Cache per state name, including null slots for missing methods, so each name is searched
        /// only once.
        /// </summary>
        private readonly Dictionary<string, MethodInfo[]> _states = new Dictionary<string, MethodInfo[]>();
        /// <summary>
        /// Methods of the current state; set to null during an exit so the old _Update stops being
        /// called.
        /// </summary>
        private MethodInfo[] _methods;
        /// <summary>
        /// Coroutine following the pending enter or exit, compared by reference to tell whether a
        /// finish still belongs to the current transition.
        /// </summary>
        private IEnumerator _routine;
        private string _next;
        private bool _busy;

        public event Action<string> Changed;

        public string State { get; private set; }
        internal StateMachine(MonoBehaviour component)
        {
            _component = component;
            // One runner per GameObject, shared by every machine on it.
            _runner = component.GetComponent<StateMachineRunner>() ?? component.gameObject.AddComponent<StateMachineRunner>();
            _runner._machines.Add(this);
        }

        public static StateMachine Initialize(MonoBehaviour component, string startState)
        {
            StateMachine machine = new StateMachine(component);
            // Entering by Overwrite runs no exit, since there is no previous state.
            machine.ChangeState(startState, StateTransition.Overwrite);
            return machine;
        }

        public void CreateState(string state)
        {
            // Only fills the method cache; the state does not change.
            Methods(state);
        }

        public void ChangeState(string state)
        {
            ChangeState(state, StateTransition.Safe);
        }

        // Safe: the old state's exit runs (and is waited for), then the newest requested state is entered.
        // Overwrite: a pending exit or enter is stopped and the state is entered at once.
        public void ChangeState(string state, StateTransition transition)
        {
            // Always recorded, so a Safe request made while busy is picked up when the running
            // transition ends. For example, in A, ChangeState(B) starts A_Exit; a ChangeState(C)
            // during it means C is entered and B is skipped.
            _next = state;
            if (transition == StateTransition.Overwrite)
            {
                if (_routine != null)
                {
                    _component.StopCoroutine(_routine);
                }
                Interrupted();
                Enter(false);
                return;
            }
            // Requesting the current state while idle does nothing.
            if (_busy || state == State)
            {
                return;
            }
            _busy = true;
            Exit();
        }

        private void Exit()
        {
            MethodInfo[] old = _methods;
            _methods = null;
            // Run returns false when nothing needs waiting for, and the enter then follows at
            // once.
            if (!Run(old, 2, Entering))
            {
                Entering();
            }
        }

        private void Entering()
        {
            Enter(true);
        }

        private void Enter(bool safe)
        {
            // State is set before _Enter runs, so _Enter and the Changed handlers already see the
            // new state.
            State = _next;
            _methods = Methods(_next);
            // Overwrite passes no follow-up, so _busy stays false and no queued request is checked
            // after the enter.
            bool waiting = Run(_methods, 0, safe ? Entered : (Action)null);
            if (Changed != null)
            {
                Changed(State);
            }
            if (safe && !waiting)
            {
                Entered();
            }
        }

        private void Entered()
        {
            // A different state requested during the enter causes the just-entered state to exit
            // again.
            if (_next != State)
            {
                Exit();
            }
            else
            {
                _busy = false;
            }
        }

        private bool Run(MethodInfo[] methods, int kind, Action then)
        {
            MethodInfo method = methods != null ? methods[kind] : null;
            // Invoking an iterator method only creates it, and its body runs when stepped. On an
            // inactive GameObject it is never started, and the transition carries on without it.
            IEnumerator routine = method != null ? method.Invoke(_component, BindingFlags.DoNotWrapExceptions, null, null, null) as IEnumerator : null;
            if (routine == null || !_component.gameObject.activeInHierarchy)
            {
                return false;
            }
            IEnumerator follow = _routine = Follow(routine, then);
            Coroutine coroutine = _component.StartCoroutine(follow);
            // StartCoroutine steps Follow up to its first yield. If the routine ends without
            // yielding, Done has already cleared _routine or replaced it through the next Run, so
            // no Watch is needed.
            if (_routine == follow)
            {
                // Runs on the runner so it still notices when the component stops its own
                // coroutines.
                _runner.StartCoroutine(Watch(coroutine, follow, then));
            }
            return true;
        }

        private IEnumerator Follow(IEnumerator routine, Action then)
        {
            yield return routine;
            Done(then);
        }

        // A coroutine stopped by its component (StopAllCoroutines) counts as finished.
        private IEnumerator Watch(Coroutine coroutine, IEnumerator follow, Action then)
        {
            yield return coroutine;
            // Skipped when Follow already finished or an Overwrite or interruption replaced
            // _routine, so a transition never completes twice.
            if (_routine == follow)
            {
                Done(then);
            }
        }

        private void Done(Action then)
        {
            // Cleared before the follow-up so that it can start a new Run.
            _routine = null;
            if (then != null)
            {
                then();
            }
        }

        private MethodInfo[] Methods(string state)
        {
            if (state == null)
            {
                return null;
            }
            if (!_states.TryGetValue(state, out MethodInfo[] methods))
            {
                _states[state] = methods = new MethodInfo[3];
                for (int i = 0; i < 3; i++)
                {
                    // Walks from the component's type up to, but not including, MonoBehaviour,
                    // stopping at the first type that declares the method.
                    for (Type t = _component.GetType(); methods[i] == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    {
                        methods[i] = t.GetMethod(state + Suffixes[i], Lookup, null, Type.EmptyTypes, null);
                    }
                }
            }
            return methods;
        }

        internal void Update()
        {
            if (_methods != null && _methods[1] != null)
            {
                // Any return value is ignored.
                _methods[1].Invoke(_component, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
        }

        // Deactivation stops the component's coroutines, so a pending transition will not finish.
        internal void Interrupted()
        {
            _routine = null;
            _busy = false;
        }
    }

    public class StateMachine<T> where T : struct, Enum
    {
        private readonly StateMachine _machine;

        public event Action<T> Changed;

        /// <summary>
        /// Before any state has been entered this reports default(T); names come only from T's
        /// members, so parsing them back succeeds.
        /// </summary>
        public T State { get { return _machine.State == null ? default(T) : Enum.Parse<T>(_machine.State); } }

        private StateMachine(MonoBehaviour component, T startState)
        {
            _machine = new StateMachine(component);
            // The wrapper's Changed has no subscribers yet during construction, so the start state
            // is never reported through it.
            _machine.Changed += (state) =>
            {
                if (Changed != null)
                {
                    Changed(Enum.Parse<T>(state));
                }
            };
            _machine.ChangeState(startState.ToString(), StateTransition.Overwrite);
        }

        public static StateMachine<T> Initialize(MonoBehaviour component, T startState)
        {
            return new StateMachine<T>(component, startState);
        }

        public void ChangeState(T state)
        {
            _machine.ChangeState(state.ToString(), StateTransition.Safe);
        }
    }

    internal class StateMachineRunner : MonoBehaviour
    {
        internal readonly List<StateMachine> _machines = new List<StateMachine>();

        private void Update()
        {
            // Unity's null check on a destroyed component drops machines whose component has been
            // destroyed.
            _machines.RemoveAll((machine) => machine._component == null);
            // A snapshot, so an _Update that creates a machine on this GameObject cannot change
            // the list while it is being enumerated.
            foreach (StateMachine machine in _machines.ToArray())
            {
                if (machine._component.isActiveAndEnabled)
                {
                    machine.Update();
                }
            }
        }

        private void OnDisable()
        {
            // The runner is disabled along with its GameObject, so every machine on it loses its
            // pending coroutines at the same time.
            foreach (StateMachine machine in _machines)
            {
                machine.Interrupted();
            }
        }
    }
}
