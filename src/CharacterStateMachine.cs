/*
 * Holds a character's current state and raises the exit event and then the enter event on each
 * change.
 */
using System;
using UnityEngine;

public class CharacterStateMachine : MonoBehaviour
{
    public event Action<CharacterState> OnEnterState;
    public event Action<CharacterState> OnExitState;

    private CharacterState currentState;

    public void SetState(CharacterState state)
    {
        // Dead is final: every later SetState, including ResetCurrentState, is ignored and raises
        // no events. Setting the same state again still fires both events.
        if (currentState == CharacterState.Dead)
        {
            return;
        }
        if (OnExitState != null)
        {
            OnExitState(currentState);
        }
        currentState = state;
        if (OnEnterState != null)
        {
            OnEnterState(currentState);
        }
    }

    public void ResetCurrentState()
    {
        SetState(CharacterState.Idle);
    }

    public CharacterState GetCurrentState()
    {
        return currentState;
    }
}
