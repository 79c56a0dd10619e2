using cynovik;

namespace sydaro.driveractions
{
    public class DriverInAirEvent : BaseEvent
    {
        public DriverInAirEvent() : base(GameEvent.GameEvent.GAMEPLAYEVENT_DRIVERINAIR, "") { }
    }
}
