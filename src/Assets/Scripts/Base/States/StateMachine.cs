using System.Collections.Generic;
using UnityEngine;

// Runs one state of an actor at a time; the states to come wait in a queue with their parameters.
public abstract class StateMachine<T> where T : Component
{
    private T m_actor;
    private Dictionary<string, State<T>> m_states = new Dictionary<string, State<T>>();
    private Queue<KeyValuePair<string, object>> m_queue = new Queue<KeyValuePair<string, object>>();
    private State<T> m_current;

    public StateMachine(T actor, string initialStateID, object initialStateParam)
    {
        m_actor = actor;

        CreateStates();

        foreach (State<T> state in m_states.Values)
        {
            state.Init(this, actor);
        }

        Enqueue(initialStateID, initialStateParam);
        Dequeue();
    }

    protected abstract void CreateStates();

    protected void AddState(State<T> state)
    {
        m_states.Add(state.id, state);
    }

    public void Enqueue(string id, object param = null)
    {
        m_queue.Enqueue(new KeyValuePair<string, object>(id, param));
    }

    // Leaves the current state for the next one in the queue.
    public void Dequeue()
    {
        if (m_queue.Count == 0)
        {
            return;
        }

        KeyValuePair<string, object> next = m_queue.Dequeue();

        if (m_current != null)
        {
            m_current.Exit();
        }

        m_current = m_states[next.Key];

        Debug.LogFormat("{0}: state {1}", m_actor.name, m_current.id);

        m_current.Enter(next.Value);
    }

    public void Clear()
    {
        m_queue.Clear();
    }

    // Leaves the current state for this one at once, forgetting the queue.
    public void Set(string id)
    {
        Clear();
        Enqueue(id);
        Dequeue();
    }

    public void Update(float dt)
    {
        if (m_current != null)
        {
            m_current.Update(dt);
        }
    }

    // Leaves the current state, so that none of its handlers outlives the actor.
    public void Dispose()
    {
        Clear();

        if (m_current != null)
        {
            m_current.Exit();
            m_current = null;
        }
    }
}
