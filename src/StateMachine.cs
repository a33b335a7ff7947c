/*
 * Generic state machine keyed by T. The first state added becomes current without its onEnter
 * running. ChangeState runs the old state's onExit, switches, then runs the new state's onEnter,
 * and Update calls the current state's update; each callback is skipped when null.
 */
using System.Collections.Generic;

internal class StateMachine<T>
{
    public struct State
    {
        public delegate void Action();
        public Action m_update;
        public Action m_onExit;
        public Action m_onEnter;
    }

    private Dictionary<T, State> m_states = new Dictionary<T, State>();
    private State m_currentState;
    
    public void AddState(T id, State state)
    {
        // Dictionary.Add throws on a duplicate id.
        m_states.Add(id, state);

        // default(State) has all three delegates null, so this is true while no state is current,
        // and also while the current one has no callbacks.
        if (m_currentState.Equals(default(State)))
        {
            m_currentState = state;
        }
    }

    public void Update()
    {
        if (m_currentState.m_update != null)
        {
            m_currentState.m_update();
        }
    }

    public void ChangeState(T stateId)
    {
        if (m_currentState.m_onExit != null)
        {
            m_currentState.m_onExit();
        }

        // An unknown id throws KeyNotFoundException after onExit has already run.
        m_currentState = m_states[stateId];

        if (m_currentState.m_onEnter != null)
        {
            m_currentState.m_onEnter();
        }
    }

}
