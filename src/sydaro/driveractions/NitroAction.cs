/*
 * Scores nitro use as an accumulative driver action. Each update checks the player's power-up
 * manager, beginning the action when nitro becomes active and ending it when nitro stops. As a
 * result, points accrue in the base update only while nitro runs, with amounts and intervals taken
 * from Tweaks.
 */
namespace sydaro.driveractions
{
  using sydaro.layers;
  using sydaro.powerups;
  using cynovik;

  public class NitroAction : DriverActionAccumulative
  {
    public NitroAction(NFSScene scene, DriverActionManager manager, string name) :
      this(scene, manager, name, DriverActionType.DriverAction_Universal)
    {
    }

    public NitroAction(NFSScene scene, DriverActionManager manager, string name, DriverActionType type) :
      base(scene, manager, name, "UNIVERSAL_ACTION_NITRO", type)
    {
      m_UsingNitro = false;
      m_PowerUpManager = scene.GetPlayer().GetPowerUpManager();
    }

    protected override void OnUpdate(Timestep timestep)
    {
      if (m_PowerUpManager.IsPowerUpActive(PowerUpID.Nitro))
      {
        if (!m_UsingNitro)
        {
          OnBeginAction();
          m_UsingNitro = true;
        }
      }
      else
      {
        if (m_UsingNitro)
        {
          OnEndAction();
          m_UsingNitro = false;
        }
      }

      // The base update runs after the edge checks, so the frame where nitro starts already counts
      // toward the award timer.
      base.OnUpdate(timestep);
    }

    public override bool OnEvent(Event event_)
    {
      return false;
    }

    public override void OnReset()
    {
      base.OnReset();
      // Clears the edge flag so the next update begins the action again if nitro is still active.
      m_UsingNitro = false;
    }

    public override int GetPointsToAward()
    {
      return sydaro.debug.Tweaks.GetNitroPointsPerIteration();
    }

    public override float GetPointsIterationTime()
    {
      return sydaro.debug.Tweaks.GetNitroPointsIterationTime();
    }
    public override bool IsNitroAction()
    {
      return true;
    }

    private PowerUpManager m_PowerUpManager;
    private bool m_UsingNitro;
  }
}
