/*
 * Adds an optional display name to the core event, which ToString returns in place of the base
 * text whenever it is set.
 */
namespace cynovik
{
    public class BaseEvent : Event
    {
        public string EventName;

        /// <summary>
        /// The name stays null here, so ToString falls back to the base text.
        /// </summary>
        public BaseEvent(int EventType_)
            : this(EventType_, null)
        {
        }

        public BaseEvent(sydaro.GameEvent.GameEvent EventType_)
            : this((int)EventType_, null)
        {
        }

        public BaseEvent(int EventType_, string EventName_)
            : base(EventType_)
        {
            EventName = EventName_;
        }

        public override string ToString()
        {
            if (EventName != null)
                return EventName;
            return base.ToString();
        }
    }
}
