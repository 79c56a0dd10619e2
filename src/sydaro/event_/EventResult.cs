/*
 * Holds one event result type: UNKNOWN when built with no argument, read by GetResult and
 * overwritten by SetEventResult.
 */
using cynovik;


namespace sydaro.event_
{
    public class EventResult
    {
        private EventResultType.EventResultType m_EventResultType;

        public EventResult() 
        {
            m_EventResultType = EventResultType.EventResultType.UNKNOWN;
        }

        public EventResult(EventResultType.EventResultType resultType) 
        {
            m_EventResultType = resultType;
        }

        public EventResultType.EventResultType GetResult()
        {
            return m_EventResultType;
        }

        public void SetEventResult(EventResultType.EventResultType resultType) 
        {
            m_EventResultType = resultType;
        }
    }
}
