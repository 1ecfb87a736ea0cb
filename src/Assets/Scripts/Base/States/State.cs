/*
 * Init runs once for each state when its machine is built; after that, Enter gets the queued
 * parameter, Update runs while the state is current, and Exit comes before the next state's Enter.
 */
using UnityEngine;

// A state of an actor's state machine.
public abstract class State<T> where T : Component
{
    protected T m_actor;
    protected StateMachine<T> m_stateMachine;

    public abstract string id { get; }

    public virtual void Init(StateMachine<T> stateMachine, T actor)
    {
        m_stateMachine = stateMachine;
        m_actor = actor;
    }

    public virtual void Enter(object param)
    {
    }

    public virtual void Exit()
    {
    }

    public virtual void Update(float dt)
    {
    }
}
