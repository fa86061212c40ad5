/*
 * Base state for FSM with a protected constructor, so only subclasses are created; Enter and Exit
 * log the concrete type name and Execute does nothing.
 */
using UnityEngine;

public class State<T>
{
    protected State()
    {
    }

    public virtual void Enter(T entity)
    {
        Debug.Log("Enter " + GetType());
    }

    public virtual void Execute(T entity)
    {
    }

    public virtual void Exit(T entity)
    {
        Debug.Log("Exit" + GetType());
    }
}
