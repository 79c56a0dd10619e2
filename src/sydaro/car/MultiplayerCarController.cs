/*
 * Drives a remote opponent's car from network packets instead of local input. While active, the
 * controller listens on the connection manager and turns packets from its own peer into car
 * updates. Each update's timestamp is compared with local race time, which feeds a running average
 * of the lag and a count of consecutive desynced packets. Packets ahead of race time get a
 * configurable response that may queue them, and OnUpdate later applies queued packets and can
 * push race time forward when the local race lags. OnSetVehicle must run before activation,
 * because OnActivate builds the simulator from the car component it stores.
 */
using System.Collections.Generic;

namespace sydaro.car
{
  using cynovik;
  using global::multiplayer;
  using global::multiplayer.event_;
  using sydaro.multiplayer;
  using sydaro.GameEvent;
  using Settings = sydaro.multiplayer.Settings;

  public class MultiplayerCarController : Controller, IEventListener
  {
    // Construct a controller for the given multiplayer opponent
    public MultiplayerCarController(Opponent opponent)
    {
      // Both callbacks are built once here and reused by every OnEvent dispatch.
      OnMultiplayerDataReceivedDelegate = new EventDispatch.DispathEventToTypeCallback(this.OnMultiplayerDataReceived);
      OnSynchronisationFailedDelegate = new EventDispatch.DispathEventToTypeCallback(this.OnSynchronisationFailed);

      m_Peer = opponent.GetPeer();
      m_RaycastCarComponent = null;
      m_RaycastCarSimulator = null;
      m_WaitingUpdates = new List<RaycastCarUpdate>();

      m_DesyncedPacketCount = 0;
      m_AverageTimestepValue = 0;
      m_TimeSkipTimer = 0.0f;
    }

    /// <summary>
    /// While the controller is inactive every event is ignored and false is returned.
    /// </summary>
    public virtual bool OnEvent(Event event_)
    {
      if (GetActive())
      {
        EventDispatch dispatch = new EventDispatch(event_);
        dispatch.Dispatch<MultiplayerCarController>(this, OnMultiplayerDataReceivedDelegate, GameEvent.MULTIPLAYER_BACKEND_PEER_DATA_RECEIVED);
        dispatch.Dispatch<MultiplayerCarController>(this, OnSynchronisationFailedDelegate, GameEvent.MULTIPLAYER_SYNC_FAILED);

        return dispatch.GetResult();
      }

      return false;
    }

    public bool OnMultiplayerDataReceived(Event event_)
    {
      PeerDataEvent peerDataEvent = event_ as PeerDataEvent;

      // Check the event was for this peer
      if (peerDataEvent.GetPeer() == m_Peer)
      {
        // Only packets with header type 1001 are decoded as car updates; other packet types from
        // this peer fall through and return false.
        if (peerDataEvent.GetPacket().GetHeader().type == 1001u)
        {
          RaycastCarUpdate raycastCarUpdate = peerDataEvent.GetPacket().GetData<RaycastCarUpdate>();
          OnRaycastCarUpdateReceived(raycastCarUpdate);
          return true;
        }
      }

      return false;
    }

    public bool OnSynchronisationFailed(Event event_)
    {
      // Clears the queue and lag tracking only; the simulator and the car state are left as they
      // are.
      Reset();
      return false;
    }

    public override void Reset()
    {
      m_WaitingUpdates.Clear();

      m_DesyncedPacketCount = 0;
      m_AverageTimestepValue = 0;
      m_TimeSkipTimer = 0.0f;
    }

    protected override void OnActivate()
    {
      // Registers for connection events so OnEvent receives peer data; OnDeactivate removes the
      // registration.
      ConnectionManager.GetConnectionManager().AddListener(this, "MultiplayerCarController");

      // A new simulator is created on each activation around the car component stored by
      // OnSetVehicle, and OnPreSimulateStep is hooked so power-ups advance with each simulated
      // step.
      m_RaycastCarSimulator = new RaycastCarSimulator(m_RaycastCarComponent);
      m_RaycastCarSimulator.SetPreSimulateCallback(OnPreSimulateStep);

      // Average speed sampling stays off while the car is network-driven and is turned back on in
      // OnDeactivate.
      m_RaycastCarComponent.EnableAverageSpeedSampling(false);
    }

    protected override void OnDeactivate()
    {
      m_RaycastCarComponent.EnableAverageSpeedSampling(true);
      ConnectionManager.GetConnectionManager().RemoveListener(this);
      Reset();
    }

    protected override void OnSetVehicle()
    {
      m_RaycastCarComponent = m_Vehicle.GetComponent<RaycastCarComponent>(RaycastCarComponent.Type());
    }

    protected override void OnSetTrackComponent()
    {
    }

    protected override void OnUpdate(Timestep timestep)
    {
      // Time skip code in case the player is too far behind
      if (Settings.UseTimeSkip() && m_AverageTimestepValue < -Settings.GetTimeSkipThreshold())
      {
        m_TimeSkipTimer += timestep.GetSeconds();
        // Race time is advanced only after the lag has lasted the configured skip time;
        // OnRaycastCarUpdateReceived clears the timer whenever the lag returns within the
        // threshold.
        if (m_TimeSkipTimer > Settings.GetTimeSkipTime())
        {
          sydaro.layers.RaceLayer raceLayer = cynovik.app.Application.GetApplication().GetRaceLayer();
          raceLayer.SetRaceTime(raceLayer.GetRaceTime() + (int) Settings.GetTimeSkipValue());

          m_TimeSkipTimer = 0.0f;
          // The average is raised by the same amount because race time has just moved that far
          // toward the packet timestamps; race time gets the skip value truncated to int, the
          // average gets it in full.
          m_AverageTimestepValue += Settings.GetTimeSkipValue();
        }
      }

      // Use the wait list for the appropriate network settings behaviour
      if (Settings.GetRaycastCarFuturePacketResponse() == Settings.FuturePacketResponse.FUTURE_PACKET_QUEUE ||
          Settings.GetRaycastCarFuturePacketResponse() == Settings.FuturePacketResponse.FUTURE_PACKET_SIMULATE_AND_QUEUE)
      {
        ProcessWaitingRaycastCarUpdate();
      }
    }

    private void OnRaycastCarUpdateReceived(RaycastCarUpdate raycastCarUpdate)
    {
      sydaro.layers.RaceLayer raceLayer = cynovik.app.Application.GetApplication().GetRaceLayer();

      if (raceLayer == null)
      {
        // Ignore and reset if the race layer is not active
        Reset();
        return;
      }

      int raceTime = raceLayer.GetRaceTime();
      // Positive means the packet is from the past; negative means it stamps a time the local race
      // has not reached yet.
      Timestep dataTimestep = new Timestep(raceTime - raycastCarUpdate.timestamp);

      // Calculate a running average of the timestep between updates
      float averageFraction = Settings.GetRaycastAverageFraction();
      float inverseAverageFraction = 1.0f - averageFraction;

      // Exponential moving average weighted by the settings fraction; e.g. with fraction 0.9, an
      // average of 0 and a packet difference of -100 ms, the new average is -100 * 0.1 + 0 * 0.9 =
      // -10.
      m_AverageTimestepValue = dataTimestep.GetMilliseconds() * inverseAverageFraction + m_AverageTimestepValue * averageFraction;

      // Reset the time skip timer if the packets are back to normal range
      float timeSkipThreshold = -Settings.GetTimeSkipThreshold();
      // Either a recovered average or a single in-range packet is enough to restart the skip
      // countdown.
      if (m_AverageTimestepValue > timeSkipThreshold || dataTimestep.GetMilliseconds() > timeSkipThreshold)
        m_TimeSkipTimer = 0.0f;

      // Update the desynchronised packet count and break out if still desynced.
      if (UpdateDesynchronised(dataTimestep))
      {
        return;
      }

      // The player is up to date with the opponent
      if (raceTime >= raycastCarUpdate.timestamp)
      {
        // A packet at or before race time supersedes anything queued for the future, so the wait
        // list is discarded first.
        m_WaitingUpdates.Clear();
        ApplyRaycastCarUpdate(raycastCarUpdate);
      }
      // The race is at an earlier time than the update
      else
      {
        // With SIMULATE_AND_QUEUE the packet is applied now and applied again from the wait list
        // once race time reaches its timestamp; IGNORE and unknown values drop it.
        switch (Settings.GetRaycastCarFuturePacketResponse())
        {
          case Settings.FuturePacketResponse.FUTURE_PACKET_APPLY:

            ApplyRaycastCarUpdate(raycastCarUpdate, false);
            break;

          case Settings.FuturePacketResponse.FUTURE_PACKET_QUEUE:

            m_WaitingUpdates.Add(raycastCarUpdate);
            break;

          case Settings.FuturePacketResponse.FUTURE_PACKET_SIMULATE:

            ApplyRaycastCarUpdate(raycastCarUpdate, true);
            break;

          case Settings.FuturePacketResponse.FUTURE_PACKET_SIMULATE_AND_QUEUE:

            ApplyRaycastCarUpdate(raycastCarUpdate, true);
            m_WaitingUpdates.Add(raycastCarUpdate);
            break;

          case Settings.FuturePacketResponse.FUTURE_PACKET_IGNORE:
          default:
            break;
        }
      }
    }

    /// <summary>
    /// Returns true when the packet should be dropped. During a race, each packet beyond the
    /// threshold increments the count, and once the count exceeds the allowed number every further
    /// such packet fails synchronisation. Any in-threshold packet, or any packet outside a race,
    /// resets the count to zero. E.g. with an allowed count of 3, the fourth consecutive bad packet
    /// calls FailSynchronisation.
    /// </summary>
    private bool UpdateDesynchronised(Timestep dataTimestep)
    {
      // Update the desynchronised packet count
      if (System.Math.Abs(dataTimestep.GetMilliseconds()) > Settings.GetRaycastCarDesyncThreshold())
      {
        sydaro.event_.RaceComponent raceRes = cynovik.app.Application.GetApplication().GetRaceLayer().GetRaceComponent();
        if (raceRes != null && raceRes.IsInRace())
        {
          m_DesyncedPacketCount++;
          if (m_DesyncedPacketCount > Settings.GetRaycastCarDesyncCount())
          {
            ConnectionManager.GetConnectionManager().FailSynchronisation();
          }

          return true;
        }
      }
      m_DesyncedPacketCount = 0;
      return false;
    }

    /// <summary>
    /// Applies only the latest queued update that race time has reached and discards it along with
    /// every earlier entry. The scan stops at the first entry still in the future. E.g. timestamps
    /// 100, 200, 300 with race time 250 apply the 200 update and leave only 300; with race time 50,
    /// indexToProcess stays at Count and nothing changes.
    /// </summary>
    private void ProcessWaitingRaycastCarUpdate()
    {
      if (m_WaitingUpdates.Count > 0)
      {
        int raceTime = cynovik.app.Application.GetApplication().GetRaceLayer().GetRaceTime();

        int indexToProcess = m_WaitingUpdates.Count;
        for (int i = 0; i < m_WaitingUpdates.Count; ++i)
        {
          if (m_WaitingUpdates[i].timestamp > raceTime)
            break;

          indexToProcess = i;
        }

        if (indexToProcess != m_WaitingUpdates.Count)
        {
          ApplyRaycastCarUpdate(m_WaitingUpdates[indexToProcess]);
          // The pre-increment turns the index into a count, so the applied entry is removed too.
          m_WaitingUpdates.RemoveRange(0, ++indexToProcess);
        }
      }
    }

    private void ApplyRaycastCarUpdate(RaycastCarUpdate raycastCarUpdate)
    {
      ApplyRaycastCarUpdate(raycastCarUpdate, false);
    }

    /// <summary>
    /// Copies the six packet inputs into the vehicle input component, then lets the simulator adopt
    /// the packet state. When race time minus the timestamp is positive, power-up state is applied
    /// and the simulator runs forward by that amount. When it is zero or negative, the simulator
    /// runs only if simulate is true. Interpolate is called in every case.
    /// </summary>
    private void ApplyRaycastCarUpdate(RaycastCarUpdate raycastCarUpdate, bool simulate)
    {
      VehicleInputStateComponent inputComponent = GetVehicleInputStateComponent();
      inputComponent.SetInput(VehicleInputStateComponent.InputType.Throttle, raycastCarUpdate.inputs.throttle);
      inputComponent.SetInput(VehicleInputStateComponent.InputType.Brake, raycastCarUpdate.inputs.brake);
      inputComponent.SetInput(VehicleInputStateComponent.InputType.Handbrake, raycastCarUpdate.inputs.handbrake);
      inputComponent.SetInput(VehicleInputStateComponent.InputType.Reverse, raycastCarUpdate.inputs.reverse);
      inputComponent.SetInput(VehicleInputStateComponent.InputType.SteeringAngle, raycastCarUpdate.inputs.steeringAngle);

      inputComponent.SetInput(VehicleInputStateComponent.InputType.DriftWeight, raycastCarUpdate.inputs.driftWeight);

      int raceTime = cynovik.app.Application.GetApplication().GetRaceLayer().GetRaceTime();
      Timestep updateTimestep = new Timestep(raceTime - raycastCarUpdate.timestamp);

      // Only apply powerups if we should be simulating forward (ie it's not a stale packet)
      bool simulateForward = (updateTimestep.GetMilliseconds() > 0);
      if (simulateForward)
      {
        m_PowerUpManager.ApplyUpdate(raycastCarUpdate.powerupState);
      }

      m_RaycastCarSimulator.Apply(raycastCarUpdate);
      if (simulateForward || simulate)
      {
        // Force at least one simulation step only to update things
        // even if we're at the right simulation
        m_RaycastCarSimulator.Simulate(updateTimestep);
      }
      m_RaycastCarSimulator.Interpolate();
    }

    private void OnPreSimulateStep(Timestep timestep, Timestep remaining)
    {
      // Zero or negative steps do not advance power-ups.
      if (timestep.GetMilliseconds() > 0)
        m_PowerUpManager.Update(timestep);
    }

    private EventDispatch.DispathEventToTypeCallback OnMultiplayerDataReceivedDelegate;
    private EventDispatch.DispathEventToTypeCallback OnSynchronisationFailedDelegate;

    private Peer m_Peer;

    private RaycastCarComponent m_RaycastCarComponent;
    private RaycastCarSimulator m_RaycastCarSimulator;

    /// <summary>
    /// Updates stamped ahead of race time, in arrival order, waiting for
    /// ProcessWaitingRaycastCarUpdate.
    /// </summary>
    private List<RaycastCarUpdate> m_WaitingUpdates;
    private int m_DesyncedPacketCount;
    /// <summary>
    /// Running average of race time minus packet timestamp, in milliseconds; negative means local
    /// race time is behind.
    /// </summary>
    private float m_AverageTimestepValue;
    private float m_TimeSkipTimer;
  }
}
