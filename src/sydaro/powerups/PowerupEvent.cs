/*
 * Defines the events raised around power-ups. PowerUpEvent carries the power-up id and the player
 * flag and passes a numeric event type and a name to BaseEvent. Each subclass fixes both the type
 * and the name, so callers supply only the id and the flag. The last two subclasses form a
 * separate side-effect group, covering power-up disabling and the minimap.
 */
using cynovik;

namespace sydaro.powerups
{
    //-----------------------------------------------
    // PowerUp Events
    //-----------------------------------------------
    public class PowerUpEvent : BaseEvent
    {
        /// <summary>
        /// The GameEvent value is cast to int for BaseEvent, so handlers see the enum's underlying
        /// number.
        /// </summary>
        public PowerUpEvent(GameEvent.GameEvent EventType_, string EventName_,
            PowerUpID powerUpID, bool fromPlayer)
            : base((int)EventType_, EventName_)
        {
            m_PowerUpID = powerUpID;
            m_FromPlayer = fromPlayer;
        }

        /// <summary>
        /// Public and writable; the constructor sets it from its argument.
        /// </summary>
        public PowerUpID m_PowerUpID;
        /// <summary>
        /// Passed through unchanged from each subclass constructor.
        /// </summary>
        public bool m_FromPlayer;
    }

    public class PowerUpActivatedEvent : PowerUpEvent
    {
        /// <summary>
        /// Pairs POWERUP_ACTIVATED with "_ActivatedPowerUpEvent". Every other subclass uses its own
        /// class name with a leading underscore; only this one and the deactivated event reorder
        /// the words.
        /// </summary>
        public PowerUpActivatedEvent(PowerUpID powerUpID, bool fromPlayer)
            : base(GameEvent.GameEvent.POWERUP_ACTIVATED, "_ActivatedPowerUpEvent", powerUpID, fromPlayer)
        {
        }
    }

    public class PowerUpDeactivatedEvent : PowerUpEvent
    {
        public PowerUpDeactivatedEvent(PowerUpID powerUpID, bool fromPlayer)
            : base(GameEvent.GameEvent.POWERUP_DEACTIVATED, "_DeactivatedPowerUpEvent", powerUpID, fromPlayer)
        {
        }
    }

    public class BecamePowerupTargetEvent : PowerUpEvent
    {
        public BecamePowerupTargetEvent(PowerUpID powerUpID, bool fromPlayer)
            : base(GameEvent.GameEvent.POWERUP_BECAME_TARGET, "_BecamePowerupTargetEvent", powerUpID, fromPlayer)
        {

        }
    }

    public class StoppedBeingPowerUpTargetEvent : PowerUpEvent
    {
        public StoppedBeingPowerUpTargetEvent(PowerUpID powerUpID, bool fromPlayer)
            : base(GameEvent.GameEvent.POWERUP_STOPPED_BEING_TARGET, "_StoppedBeingPowerUpTargetEvent", powerUpID, fromPlayer)
        {
        }
    }

    public class EvadedPowerupEvent : PowerUpEvent
    {
        public EvadedPowerupEvent(PowerUpID powerUpID, bool fromPlayer)
            : base(GameEvent.GameEvent.POWERUP_EVADED, "_EvadedPowerupEvent", powerUpID, fromPlayer)
        {
        }
    }

    public class HitByPowerupEvent : PowerUpEvent
    {
        public HitByPowerupEvent(PowerUpID powerUpID, bool fromPlayer)
            : base(GameEvent.GameEvent.POWERUP_HIT, "_HitByPowerupEvent", powerUpID, fromPlayer)
        {
        }
    }

    public class PowerupSuccessEvent : PowerUpEvent
    {
        public PowerupSuccessEvent(PowerUpID powerUpID, bool fromPlayer)
            : base(GameEvent.GameEvent.POWERUP_SUCCESS, "_PowerupSuccessEvent", powerUpID, fromPlayer)
        {
        }
    }

    public class PowerupFailureEvent : PowerUpEvent
    {
        public PowerupFailureEvent(PowerUpID powerUpID, bool fromPlayer)
            : base(GameEvent.GameEvent.POWERUP_FAILURE, "_PowerupFailureEvent", powerUpID, fromPlayer)
        {
        }
    }

    //--------------------------------------------------------
    //Power up side-effect events
    //--------------------------------------------------------

    public class PowerUpDisablePowerUpsEvent : PowerUpEvent
    {
        public PowerUpDisablePowerUpsEvent(PowerUpID powerUpID, bool fromPlayer)
            : base(GameEvent.GameEvent.POWERUP_DISABLE_POWERUPS, "_PowerUpDisablePowerUpsEvent", powerUpID, fromPlayer)
        {
        }
    }

    public class PowerUpDisableMiniMapEvent : PowerUpEvent
    {
        public PowerUpDisableMiniMapEvent(PowerUpID powerUpID, bool fromPlayer)
            : base(GameEvent.GameEvent.POWERUP_DISABLE_MINIMAP, "_PowerUpDisableMiniMapEvent", powerUpID, fromPlayer)
        {
        }
    }
}
