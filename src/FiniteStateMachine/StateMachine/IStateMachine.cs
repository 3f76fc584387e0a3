/*
 * Contract exposing a state machine's host component, current state mapping and transition flag,
 * plus the transition modes.
 */
using UnityEngine;

namespace FiniteStateMachine.StateMachine
{
    public interface IStateMachine
    {
        MonoBehaviour Component { get; }
        StateMapping CurrentStateMap { get; }
        bool IsInTransition { get; }
    }

    public enum StateTransition
    {
        Safe = 0,
        Overwrite = 1,
    }
}
