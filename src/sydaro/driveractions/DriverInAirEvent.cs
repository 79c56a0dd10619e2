/*
 * A base event tagged with the driver-in-air gameplay id.
 */
using cynovik;

namespace sydaro.driveractions
{
    public class DriverInAirEvent : BaseEvent
    {
        public DriverInAirEvent() : base((int)GameEvent.GameEvent.GAMEPLAYEVENT_DRIVERINAIR, "") { }
    }
}
