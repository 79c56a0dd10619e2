/*
 * Plain data types and callback signatures for multiplayer race state. HostUpdate pairs a
 * timestamp with race-wide state, and RaycastCarUpdate pairs a timestamp with one car's inputs,
 * physics, engine, scoring and powerup state. Powerup state is a running count plus a
 * byte-overlapping block whose meaning depends on which powerup it belongs to. NFSState and
 * ReadyState name the session phase and readiness level.
 */
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using multiplayer.data;
using sydaro.multiplayer.NFSState;
using sydaro.multiplayer.ReadyState;
using sydaro.track;
using sydaro.physics;

namespace sydaro.multiplayer
{
  public delegate void PostRaceCallback();
  public delegate void PostRaceToMenuCallback(int screenTo);
  public delegate void ReadyStateCallback(ReadyState.ReadyState rs);
  public delegate void SessionCallback();
  public delegate void SynchroniseCallback();

  public struct HostResult
  {
    public int hostResult;
    public int hostRanking;
    public int clientResult;
    public int clientRanking;
  };

  public struct LobbyCarData
  {
    public NetworkStringStruct id;
    public bool isCop;
    public uint colourARGB;
  };

  public struct LobbyRaceData
  {
    public NetworkStringStruct eventID;
  };

  public struct LobbyBountyData
  {
    public int cop;
    public int racer;
  };

  public struct HostUpdate
  {
    public int timestamp;
    public RaceUpdate raceState;
  };

  /// <summary>
  /// Explicit layout puts the interceptor state at byte 0, so any field later given offset 0 would
  /// share those same bytes.
  /// </summary>
  [StructLayout(LayoutKind.Explicit)]
  public struct RaceUpdate
  {
    [FieldOffset(0)] public InterceptorUpdate interceptor;
  };

  public struct PowerupStateUpdate
  {
    public int activationState;
    /// <summary>
    /// activationState sits outside the overlapping block below, so it stays valid whichever
    /// powerup owns the extra state.
    /// </summary>
    public PowerupUpdate powerup;
  };

  public struct PowerupUpdate
  {
    public int activationCount;
    public PowerupExtraState extraState;
  }

  /// <summary>
  /// A byte-level union: every powerup's group starts at byte 0, so only the group of the owning
  /// powerup is meaningful. Writing emp_effectTimer = 2.5f makes overdrive_oldSpeedScale also read
  /// 2.5f, since both are floats at offset 0.
  /// </summary>
  [StructLayout(LayoutKind.Explicit)]
  public struct PowerupExtraState
  {
    //  <nitro>
    //   no state needed...
    //  </nitro>

    //  <overdrive>
    [FieldOffset(0)] public float overdrive_oldSpeedScale;
    [FieldOffset(4)] public float overdrive_oldAccelerationScale;
    [FieldOffset(8)] public float overdrive_elapsedTime;
    //  </overdrive>

    //  <spikestrip>
    [FieldOffset(0)] public bool spikestrip_deployed;
    /// <summary>
    /// The spike strip positions begin at byte 1, just after the bool at byte 0, and run through
    /// byte 12, overlapping roadblock_deployedIndex and the overdrive and EMP fields.
    /// </summary>
    [FieldOffset(1)] public float spikestrip_deployPosition0;
    [FieldOffset(5)] public float spikestrip_deployPosition1;
    [FieldOffset(9)] public float spikestrip_deployPosition2;
    //  </spikestrip>

    //  <roadblock>
    [FieldOffset(0)] public bool roadblock_deployed;
    [FieldOffset(1)] public uint roadblock_deployedIndex;
    //  </roadblock>

    //  <oilslick>
    //   nothing. internal state only or deployed by default.
    //  </oilslick>

    //  <emp>
    [FieldOffset(0)] public float emp_effectTimer;
    /// <summary>
    /// This int shares bytes 4–7 with overdrive_oldAccelerationScale, so reading one after writing
    /// the other reinterprets the bits rather than converting the value.
    /// </summary>
    [FieldOffset(4)] public int emp_lockOnCount;
    [FieldOffset(8)] public uint emp_lockOnTimer;
    //  </emp>
  };

  public struct InterceptorUpdate
  {
    public float countDownTimer;
    public bool countDownTimerEnabled;

    public float raceTimer;

    public bool isOutsideRadius;
    public bool finalCountdown;
  };

  public struct RaycastCarUpdate
  {
    public int timestamp;
    public InputState inputs;

    public PhysicsState physicsState;
    public EngineState engineState;
    public ScoringState scoringState;
    public PowerupManagerUpdate powerupState;
  };

  public struct ClutchState
  {
    public int clutchAction;
    public float value;
    public float holdTime;
    public float actionTime;
  };

  public struct EngineState
  {
    public ClutchState clutch;
    public int currentGear;
    public int targetGear;
  };

  public struct InputState
  {
    public float steeringAngle;
    public float throttle;
    public float brake;
    public float handbrake;
    public float reverse;
    public float driftWeight;
  };

  public struct ScoringState
  {
    public float health;
  };
}

namespace sydaro.multiplayer.NFSState
{
  /// <summary>
  /// NONE is listed first, so a default-initialised value reads as NONE.
  /// </summary>
  public enum NFSState
  {
    NONE,

    LOBBY,
    LOADING,
    PREGAME,
    INGAME,
    POSTGAME,
    RESTART,
    LOADOUT,
  };
}

namespace sydaro.multiplayer.ReadyState
{
  public enum ReadyState
  {
    UNREADY,

    READY,
    ALL,
    COMPLETE
  };
}
