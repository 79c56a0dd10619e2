/*
 * Holds one event's fixed unlock requirements, set once in the constructor and read back only
 * through getters, plus two pieces of changeable state: an unlocked flag and an attached
 * serialization Object. Every instance starts locked with an empty Object, and Reset puts both
 * back into that starting state.
 */
using System;
using Object = cynovik.serialization.Object;

namespace sydaro.gamedata
{
    public class EventInfo
    {
        private String m_EventID;
        private String m_TierID;
        private bool m_IsCopEvent;
        private int m_EventsCompletedRequiredToUnlock;
        private String m_RankRequiredToUnlockID;
        private bool m_Unlocked;

        /// <summary>
        /// Starts as an empty Object so that GetObject has a value before SetObject is ever called.
        /// SetObject swaps this reference rather than filling the existing Object.
        /// </summary>
        private Object m_Object = new Object();

        public EventInfo( String eventID, String tierID, bool isCopEvent, int eventsRequiredToUnlock, String rankRequiredToUnlockID )
        {
            m_EventID = eventID;
            m_TierID = tierID;
            m_IsCopEvent = isCopEvent;
            m_EventsCompletedRequiredToUnlock = eventsRequiredToUnlock;
            m_RankRequiredToUnlockID = rankRequiredToUnlockID;
            m_Unlocked = false;
        }

        public String GetEventID()
        {
            return m_EventID;
        }

        public String GetTierID()
        {
            return m_TierID;
        }

        public int GetEventsCompletedRequiredToUnlock()
        {
            return m_EventsCompletedRequiredToUnlock;
        }

        public String GetRankRequiredToUnlockID()
        {
            return m_RankRequiredToUnlockID;
        }

        public bool IsCopEvent()
        {
            return m_IsCopEvent;
        }

        public bool IsUnlocked()
        {
            return m_Unlocked;
        }

        public void SetUnlocked( bool unlocked )
        {
            m_Unlocked = unlocked;
        }

        /// <summary>
        /// Replaces the Object with a new one instead of clearing it, so a reference handed out
        /// earlier by GetObject keeps its old contents.
        /// </summary>
        public void Reset()
        {
            m_Unlocked = false;
            SetObject( new Object() );
        }

        public void SetObject( Object object_ )
        {
            m_Object = object_;
        }

        public Object GetObject()
        {
            return m_Object;
        }
    }
}
