/*
 * Carries the race state before and after a change, under the RACE_STATE_CHANGED id and the name
 * "_RaceStateChanged"; it only stores and returns the two state components.
 */
using System;
using cynovik;

namespace sydaro.event_
{
    public class RaceStateChangedEvent : BaseEvent
    {
        private RaceStateComponent m_PreviousState;
        private RaceStateComponent m_CurrentState;

        public RaceStateChangedEvent(RaceStateComponent previousState, RaceStateComponent currentState)
            : base(Type(), "_RaceStateChanged")
        {
            m_PreviousState = previousState;
            m_CurrentState = currentState;
        }

        /// <summary>
        /// Static so listeners can compare ids without an instance; the constructor passes this
        /// same value to the base.
        /// </summary>
        public static int Type()
        {
            return (int)sydaro.GameEvent.GameEvent.RACE_STATE_CHANGED;
        }

        public RaceStateComponent GetPreviousState()
        {
            return m_PreviousState;
        }

        public RaceStateComponent GetCurrentState()
        {
            return m_CurrentState;
        }
    }
}
