/*
 * Awards a fixed 250 points when one of the player's power-ups succeeds. It listens to events from
 * the player object. For each POWERUP_SUCCESS event for any power-up except nitro, it picks a
 * display text ID by power-up type and triggers the action.
 */
namespace sydaro.driveractions
{
  using GameEvent = sydaro.GameEvent.GameEvent;
  using sydaro.layers;
  using sydaro.powerups;
  using cynovik;

  public class PowerupAction : DriverAction
  {
    #region CTOR

    public PowerupAction(NFSScene scene, DriverActionManager manager, string name) :
      this(scene, manager, name, DriverActionType.DriverAction_Universal)
    {
    }

    public PowerupAction(NFSScene scene, DriverActionManager manager, string name, DriverActionType type) :
      base(scene, manager, name, "", type)
    {
      // Only player powerups are required and this way
      // we only have to listen for events from the single
      // player power up manager, not all power up managers
      OnPowerupSuccessDelegate = new EventDispatch.DispathEventToTypeCallback(this.OnPowerupSuccess);
      scene.GetPlayer().AddEventListener(this);
    }

    #endregion //CTOR

    protected override void OnUpdate(Timestep timestep)
    {
    }

    public override bool OnEvent(Event event_)
    {
      EventDispatch dispatch = new EventDispatch(event_);
      // Only POWERUP_SUCCESS is routed to a handler; any other event is left to the dispatcher's
      // result.
      dispatch.Dispatch<PowerupAction>(this, OnPowerupSuccessDelegate, GameEvent.POWERUP_SUCCESS);

      return dispatch.GetResult();
    }

    bool OnPowerupSuccess(Event e)
    {
      PowerupSuccessEvent powerupEvent = e as PowerupSuccessEvent;

      // Nitro successes are consumed without triggering the action.
      if (powerupEvent.m_PowerUpID != PowerUpID.Nitro)
      {
        switch (powerupEvent.m_PowerUpID)
        {
          case PowerUpID.Overdrive:
            SetDisplayTextID("PU_PLAYER_HIT_ROADBLOCK_IN_OVERDRIVE");
            break;
          case PowerUpID.OilSlick:
            SetDisplayTextID("PU_OPPONENT_HIT_BY_OILSLICK");
            break;
          case PowerUpID.Jammer:
            SetDisplayTextID("PU_OPPONENT_HIT_BY_JAMMER");
            break;
          case PowerUpID.Roadblock:
            SetDisplayTextID("PU_OPPONENT_HIT_BY_ROADBLOCK");
            break;
          case PowerUpID.SpikeStrip:
            SetDisplayTextID("PU_OPPONENT_HIT_BY_SPIKESTRIP");
            break;
          case PowerUpID.EMP:
            SetDisplayTextID("PU_OPPONENT_HIT_BY_EMP");
            break;
          // An unlisted power-up keeps whichever display text ID was set before, but still
          // triggers the action.
          default:
            break;
        }

        OnActionTrigger();
      }

      // Every success event is reported as handled, nitro included.
      return true;
    }

    public override void OnReset()
    {
      base.OnReset();
    }

    public override int GetPointsToAward()
    {
      return 250;
    }

    private cynovik.EventDispatch.DispathEventToTypeCallback OnPowerupSuccessDelegate;

  }
}
