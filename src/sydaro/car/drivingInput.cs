/*
 * Defines the driving input events. Each one carries a game event id, a name string and one float
 * value. A common base stores the value and hands the id as an int and the name to the engine's
 * base event. Each subclass fixes its own id and name, and its parameterless constructor chains
 * with a value of 0, so callers only choose the value.
 */
using System;
using sydaro.GameEvent;


namespace sydaro.car
{
    /// <summary>
    /// Shared base: the event id and name come from the subclass, and the float is the only
    /// payload.
    /// </summary>
    public class DrivingInputEvent : cynovik.BaseEvent
    {
        /// <summary>
        /// Public and also settable through SetValue, so the value can change after the event is
        /// built.
        /// </summary>
        public float m_Value;

        /// <summary>
        /// Chains with a value of 0.
        /// </summary>
        public DrivingInputEvent(GameEvent.GameEvent Type, string Name)
            : this(Type, Name, 0.0f)
        {
        }
        /// <summary>
        /// The enum is cast to int for the base event, so ids are compared as plain integers.
        /// </summary>
        public DrivingInputEvent(GameEvent.GameEvent Type, string Name, float value)
            : base((int)Type, Name)
        {
            m_Value = value;
        }

        /// <summary>
        /// Changes only the payload; id and name stay as built.
        /// </summary>
        public void SetValue(float value) { m_Value = value; }

    };


    //Acceleration Events
    public class StartAcceleratingEvent : DrivingInputEvent
    {
        /// <summary>
        /// Like every event below, the parameterless form chains to the float form with 0.
        /// </summary>
        public StartAcceleratingEvent()
            : this(0.0f)
        {
        }
        /// <summary>
        /// Pairs with StopAcceleratingEvent; the two carry separate ids, and no state links them
        /// here.
        /// </summary>
        public StartAcceleratingEvent(float value)
            : base(GameEvent.GameEvent.DRIVINGINPUT_StartAccelerating, "_StartAcceleratingEvent", value)
        {
        }
    };

    public class StopAcceleratingEvent : DrivingInputEvent
    {
        /// <summary>
        /// Same pattern: a fixed id and name, value 0 unless given.
        /// </summary>
        public StopAcceleratingEvent()
            : this(0.0f)
        {
        }
        public StopAcceleratingEvent(float value)
            : base(GameEvent.GameEvent.DRIVINGINPUT_StopAccelerating, "_StopAcceleratingEvent", value)
        {
        }
    };

    // Braking Events
    public class StartBrakingEvent : DrivingInputEvent
    {
        /// <summary>
        /// Start and stop braking are separate ids, as with acceleration.
        /// </summary>
        public StartBrakingEvent()
            : this(0.0f)
        {
        }
        public StartBrakingEvent(float value)
            : base(GameEvent.GameEvent.DRIVINGINPUT_StartBraking, "_StartBrakingEvent", value)
        {
        }
    };

    public class StopBrakingEvent : DrivingInputEvent
    {
        public StopBrakingEvent()
            : this(0.0f)
        {
        }
        public StopBrakingEvent(float value)
            : base(GameEvent.GameEvent.DRIVINGINPUT_StopBraking, "_StopBrakingEvent", value)
        {
        }
    };

    // Handbraking Events
    public class StartHandBrakingEvent : DrivingInputEvent
    {
        /// <summary>
        /// Handbrake events keep their own ids, apart from normal braking.
        /// </summary>
        public StartHandBrakingEvent()
            : this(0.0f)
        {
        }
        public StartHandBrakingEvent(float value)
            : base(GameEvent.GameEvent.DRIVINGINPUT_StartHandBraking, "_StartHandBrakingEvent", value)
        {
        }
    };

    public class StopHandBrakingEvent : DrivingInputEvent
    {
        public StopHandBrakingEvent()
            : this(0.0f)
        {
        }
        public StopHandBrakingEvent(float value)
            : base(GameEvent.GameEvent.DRIVINGINPUT_StopHandBraking, "_StopHandBrakingEvent", value)
        {
        }
    };

    // Reversing Events
    public class StartReversingEvent : DrivingInputEvent
    {
        /// <summary>
        /// Reversing has its own start and stop ids, separate from braking.
        /// </summary>
        public StartReversingEvent()
            : this(0.0f)
        {
        }
        public StartReversingEvent(float value)
            : base(GameEvent.GameEvent.DRIVINGINPUT_StartReversing, "_StartReversingEvent", value)
        {
        }
    };

    public class StopReversingEvent : DrivingInputEvent
    {
        public StopReversingEvent()
            : this(0.0f)
        {
        }
        public StopReversingEvent(float value)
            : base(GameEvent.GameEvent.DRIVINGINPUT_StopReversing, "_StopReversingEvent", value)
        {
        }
    };

    // Nitro Events
    public class StartNitroEvent : DrivingInputEvent
    {
        /// <summary>
        /// Nitro has start and stop ids plus a separate toggle id below.
        /// </summary>
        public StartNitroEvent()
            : this(0.0f)
        {
        }
        public StartNitroEvent(float value)
            : base(GameEvent.GameEvent.DRIVINGINPUT_StartNitro, "_StartNitroEvent", value)
        {
        }
    };

    public class StopNitroEvent : DrivingInputEvent
    {
        public StopNitroEvent()
            : this(0.0f)
        {
        }
        public StopNitroEvent(float value)
            : base(GameEvent.GameEvent.DRIVINGINPUT_StopNitro, "_StopNitroEvent", value)
        {
        }
    };

    /// <summary>
    /// A single id, apart from start and stop; this class doesn't define how it relates to them.
    /// </summary>
    public class ToggleNitroEvent : DrivingInputEvent
    {
        public ToggleNitroEvent()
            : this(0.0f)
        {
        }
        public ToggleNitroEvent(float value)
            : base(GameEvent.GameEvent.DRIVINGINPUT_ToggleNitro, "_ToggleNitroEvent", value)
        {
        }
    };

    // Overdrive Events
    public class StartOverdriveEvent : DrivingInputEvent
    {
        /// <summary>
        /// Only a start id is defined for overdrive.
        /// </summary>
        public StartOverdriveEvent()
            : this(0.0f)
        {
        }
        public StartOverdriveEvent(float value)
            : base(GameEvent.GameEvent.DRIVINGINPUT_StartOverdrive, "_StartOverdriveEvent", value)
        {
        }
    };

    // Counter-measures Events
    public class StartOilSlickEvent : DrivingInputEvent
    {
        /// <summary>
        /// Each countermeasure below has only a start id.
        /// </summary>
        public StartOilSlickEvent()
            : this(0.0f)
        {
        }
        public StartOilSlickEvent(float value)
            : base(GameEvent.GameEvent.DRIVINGINPUT_StartOilSlick, "_StartOilSlickEvent", value)
        {
        }
    };

    public class StartJammerEvent : DrivingInputEvent
    {
        public StartJammerEvent()
            : this(0.0f)
        {
        }
        public StartJammerEvent(float value)
            : base(GameEvent.GameEvent.DRIVINGINPUT_StartJammer, "_StartJammerEvent", value)
        {
        }
    };

    public class StartRoadblockEvent : DrivingInputEvent
    {
        public StartRoadblockEvent()
            : this(0.0f)
        {
        }
        public StartRoadblockEvent(float value)
            : base(GameEvent.GameEvent.DRIVINGINPUT_StartRoadblock, "_StartRoadblockEvent", value)
        {
        }
    };

    public class StartSpikeStripEvent : DrivingInputEvent
    {
        public StartSpikeStripEvent()
            : this(0.0f)
        {
        }
        public StartSpikeStripEvent(float value)
            : base(GameEvent.GameEvent.DRIVINGINPUT_StartSpikeStrip, "_StartSpikeStripEvent", value)
        {
        }
    };

    /// <summary>
    /// Only a start id; both constructors have empty bodies.
    /// </summary>
    public class StartEMPEvent : DrivingInputEvent
    {
        public StartEMPEvent()
            : this(0.0f)
        {

        }
        public StartEMPEvent(float value)
            : base(GameEvent.GameEvent.DRIVINGINPUT_StartEMP, "_StartEMPEvent", value)
        {

        }
    };

    // Steering Event
    public class SteeringEvent : DrivingInputEvent
    {
        /// <summary>
        /// Chains with a value of 0, like the others.
        /// </summary>
        public SteeringEvent()
            :this(0.0f)
        {
        }
        public SteeringEvent(float value)
            : base(GameEvent.GameEvent.DRIVINGINPUT_Steering, "_SteeringEvent", value)
        {
        }
        /// <summary>
        /// The only event here with a static Type, returning the same int id its constructor passes
        /// to the base, so callers can match it without building an instance.
        /// </summary>
        public static int Type()
        {
            return (int)GameEvent.GameEvent.DRIVINGINPUT_Steering;
        }
    };

}
