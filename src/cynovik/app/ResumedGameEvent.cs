/*
 * Defines an event type that hands its base the fixed id 1143 and its class name.
 */
using cynovik;
namespace cynovik.app
{
    
    public class ResumedGameEvent : BaseEvent
    {
        public ResumedGameEvent()
            : base(1143, "ResumedGameEvent")
        {
        }
    }
}
