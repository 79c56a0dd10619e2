/*
 * Declares multiplayer command events. Each is a CloneableBaseEvent that passes a fixed type id
 * (1025 to 1029, or 1031) and a qualified name string to BaseEvent.
 */
using cynovik;

namespace multiplayer.event_
{
    public class CloneableBaseEvent : BaseEvent
    {
        public CloneableBaseEvent(int type, string name) : base(type, name) {
	    }

        /// <summary>
        /// The copy is built from GetType() and base.ToString() and is a CloneableBaseEvent rather
        /// than the subclass, so receivers of a clone should tell events apart by type id.
        /// </summary>
        public override cynovik.Event Clone() {
            return new CloneableBaseEvent(GetType(), base.ToString());
        }
    }


    public class CommandHostEvent : CloneableBaseEvent
    {
        public CommandHostEvent() : base(1025, "multiplayer::CommandHostEvent") {
	    }
    }

    public class CommandBrowseEvent : CloneableBaseEvent
    {
        public CommandBrowseEvent()
            : base(1026, "multiplayer::CommandBrowseEvent") {
	    }
    }

    public class CommandStopEvent : CloneableBaseEvent
    {
        public CommandStopEvent() : base(1027, "multiplayer::CommandStopEvent") {
	    }
    }

    public class CommandQuitEvent : CloneableBaseEvent
    {
        public CommandQuitEvent() : base(1028, "multiplayer::CommandQuitEvent") {
	    }
    }

    public class CommandTickEvent : CloneableBaseEvent
    {
        public CommandTickEvent() : base(1029, "multiplayer::CommandTickEvent") {
	    }
    }

    public class BackendShutdownEvent : CloneableBaseEvent
    {
        public BackendShutdownEvent() : base(1031, "multiplayer::BackendShutdownEvent") {
	    }
    }
}
