/*
 * Declares two parameterless event types that pass fixed ids 1081 and 1082 and their names to
 * BaseEvent.
 */
using cynovik.componentsold;
using cynovik.componentsold.transforms;
using Vectormath.Aos;
using microedition.m3g;

namespace sydaro.event_
{
    public class HotPursuitTakedownEvent : cynovik.BaseEvent
    {
        public HotPursuitTakedownEvent()
            : base(1081, "HotPursuitTakedownEvent")
        {
        }
    }

    public class HotPursuitCopTakedownEvent : cynovik.BaseEvent
    {
        public HotPursuitCopTakedownEvent()
            : base(1082, "HotPursuitCopTakedownEvent")
        {
        }
    }
}
