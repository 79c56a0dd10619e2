/*
 * Race state used while the race is running. Activation puts the player in game, applies the
 * stored NPC and traffic states to the race component and snaps to the in-game camera.
 * Deactivation and Dispose save the options if they changed.
 */
namespace sydaro.event_.state
{
  using cynovik;
  using cynovik.serialization;
  using cynovik.componentsold;
  using cynovik.app;

  public class InRaceStateComponent : RaceStateComponent
  {
    public InRaceStateComponent()
    {
      m_NpcState = RaceComponent.DriverStateMod.DRIVER_STATE_INGAME;
      m_TrafficState = RaceComponent.TrafficState.TRAFFIC_ACTIVE;
    }

    public InRaceStateComponent(RaceComponent.DriverStateMod npcState)
    {
      // Only the NPC state is set, so the traffic state keeps the enum default until
      // SetTrafficState is called.
      m_NpcState = npcState;
    }

    public void Dispose()
    {
      Application.GetApplication().GetSaveGame().SaveIfOptionsChanged();
    }

    public static new ComponentType Type()
    {
      return result;
    }

    public override ComponentType GetType()
    {
      return Type();
    }

    public static Component Create()
    {
      return new InRaceStateComponent();
    }

    /// <summary>
    /// Reads nothing from serialized data; both states come from the constructors and setters.
    /// </summary>
    public static void Deserialize(Component component, Object object_, SceneDeserializer sceneDeserializer)
    {
    }

    protected override void OnFixedUpdate(Timestep timestep)
    {
    }

    public override bool OnEvent(Event event_)
    {
      return false;
    }

    protected override void OnActivate()
    {
      // The stored states are read here, so setter calls take effect on the next activation.
      m_RaceLayer.GetRaceComponent().SetDriverStates(RaceComponent.DriverStateMod.DRIVER_STATE_INGAME, m_NpcState, m_TrafficState);
      m_RaceLayer.GetNFSScene().GetCameraControllerManager().SnapToInGameCamera();
    }

    protected override void OnDeactivate()
    {
      base.OnDeactivate();
      Application.GetApplication().GetSaveGame().SaveIfOptionsChanged();
    }

    protected override bool EnableHorizonTilt()
    {
      return true;
    }

    // Accessors
    public void SetNPCState(RaceComponent.DriverStateMod npcState)
    {
      m_NpcState = npcState;
    }

    public void SetTrafficState(RaceComponent.TrafficState trafficState)
    {
      m_TrafficState = trafficState;
    }

    private RaceComponent.DriverStateMod m_NpcState;
    private RaceComponent.TrafficState m_TrafficState;

    private static ComponentType result = new ComponentType("InRaceStateComponent", RaceStateComponent.Type(), Create, Deserialize);
  }
}
