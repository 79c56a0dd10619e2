/*
 * Defines an event type that passes the fixed id 1021 and an empty name to its base.
 */
namespace sydaro.car
{
using cynovik;

    public class ClutchPushEvent : BaseEvent
    {
        public ClutchPushEvent()
            : base(1021, "")
        {
            return;
        }
    }
}
