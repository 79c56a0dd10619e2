/*
 * Adds no behaviour of its own; it passes 1081 and its class name to BaseEvent.
 */
using cynovik;


namespace sydaro.event_
{
    public class InterceptorTakedownEvent : BaseEvent
    {
        public InterceptorTakedownEvent() : base(1081, "InterceptorTakedownEvent")
        {
        }
    }
}
