/*
 * Generic finite-state machine holding one entity plus a current and previous State; ChangeState
 * exits the old state, then enters and runs the new one.
 */
using System;
using UnityEngine;

/// <summary>
/// Runs the current state's Execute each Update. The CurrentState and PreviousState properties
/// read and write the fields this class uses.
/// </summary>
public sealed class FSM<T> where T : new()
{
    private T entity;
    private State<T> currentState;
    private State<T> previousState;

    public FSM(T entity)
    {
        this.entity = entity;
    }

    public State<T> CurrentState { get { return currentState; } set { currentState = value; } }

    public State<T> PreviousState { get { return previousState; } set { previousState = value; } }

    public void SetEntity(T entity)
    {
        this.entity = entity;
    }

    public void Update()
    {
        if (currentState != null)
            currentState.Execute(entity);
    }

    public void ChangeState(State<T> newState)
    {
        if (newState == null)
            throw new Exception("FSM<T>.ChangeState( State<T> newState ): newState is null.");

        // The outgoing state becomes previous even when null, and reverting to a null previous
        // throws. Two reverts in a row swap back and forth between the same two states.
        previousState = currentState;

        if (currentState != null)
            currentState.Exit(entity);

        currentState = newState;
        currentState.Enter(entity);
        // Execute also runs here, so the new state acts once immediately, before the next Update.
        currentState.Execute(entity);
    }

    public void RevertToPreviousState()
    {
        ChangeState(previousState);
    }

    public bool IsInState(State<T> state)
    {
        return currentState == state;
    }
}
