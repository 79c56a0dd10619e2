/*
 * Plays an animated camera cutscene and positions cars while it runs. LoadData reads filenames,
 * locator ids, driver states and spline settings, then builds the CutscenePlayer. OnActivate sets
 * race driver states, picks the spline direction, starts the animation and snaps the camera to it,
 * then attaches racer and cop through StartCutscene and places the origin through
 * SetCutsceneOrigin. On each fixed step, if a moving origin was chosen, UpdateCutscene moves the
 * origin and the grid cars added with AddSplineOffsetCar along the path, then advances the player.
 * Finish is called once the player is missing or finished.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using cynovik.componentsold;
using cynovik.serialization;

using sydaro.cameras;
using sydaro.rendering;
using sydaro.car;
using sydaro.layers;
using sydaro.track;


namespace sydaro.event_.state
{
	public class AnimatedCutsceneComponent: CinematicComponent
	{
		static private ComponentType result = new ComponentType
				(  "AnimatedCutsceneComponent",
				     CinematicComponent.Type(),
				     new ComponentType.CreateCallback(Create),
				     new ComponentType.DeserializeCallback(Deserialize)
				);

		public static ComponentType Type()
		{
			return result;
		}

		public override ComponentType GetType()
		{
			return Type();
		}

		public static Component Create()
		{
			return new AnimatedCutsceneComponent();
		}

		/// <summary>
		/// The base data is loaded first. The CutscenePlayer is built last so it gets the filenames
		/// and locator ids just read, replacing the null left by the constructor.
		/// </summary>
		public override void LoadData(ISceneLookup sceneDeserializer, Object object_)
		{
			//	LoadData from CinematicComponent
			base.LoadData(sceneDeserializer, object_);

			m_ModelFilename = object_.GetString("ModelFilename");
			m_AnimationFilename = object_.GetString("AnimationFilename");
			m_LookAtLocatorId = object_.GetString("LookAt");
			m_LookFromLocatorId = object_.GetString("LookFrom");

			// Maps the editor DriverState to a RaceComponent.DriverStateMod value, with
			// LEAVE_ALONE stored as 0. A value that matches no case keeps the constructor default
			// of CUTSCENE_ROLLING.
			switch ((DriverState)object_.GetInt("PlayerState"))
			{
				case DriverState.DRIVER_STATE_MOVING:
					m_PlayerDriverState = (int)RaceComponent.DriverStateMod.DRIVER_STATE_CUTSCENE_ROLLING;
					break;
				case DriverState.DRIVER_STATE_STATIONARY:
					m_PlayerDriverState = (int)RaceComponent.DriverStateMod.DRIVER_STATE_CUTSCENE_STATIONARY;
					break;
				case DriverState.DRIVER_STATE_LEAVE_ALONE:
					m_PlayerDriverState = 0;
					break;
				case DriverState.DRIVER_STATE_DISABLE:
					m_PlayerDriverState = (int)RaceComponent.DriverStateMod.DRIVER_STATE_CUTSCENE_ANIMATED;
					break;
			}

			// Same mapping for the non-player drivers, stored in m_NpcDriverState.
			switch ((DriverState)object_.GetInt("NPCState"))
			{
				case DriverState.DRIVER_STATE_MOVING:
					m_NpcDriverState = (int)RaceComponent.DriverStateMod.DRIVER_STATE_CUTSCENE_ROLLING;
					break;
				case DriverState.DRIVER_STATE_STATIONARY:
					m_NpcDriverState = (int)RaceComponent.DriverStateMod.DRIVER_STATE_CUTSCENE_STATIONARY;
					break;
				case DriverState.DRIVER_STATE_LEAVE_ALONE:
					m_NpcDriverState = 0;
					break;
				case DriverState.DRIVER_STATE_DISABLE:
					m_NpcDriverState = (int)RaceComponent.DriverStateMod.DRIVER_STATE_CUTSCENE_ANIMATED;
					break;
			}

			m_RacerCarLocatorId = object_.GetString("RacerLocator");
			m_CopCarLocatorId = object_.GetString("CopLocator");
			m_AnimationName = object_.GetString("AnimationName");
			m_SplineOriginSnap = object_.GetBoolean("SplineOriginSnap");
			// Stored in the units KMHtoMS returns. SetCutsceneOrigin treats anything within 0.0001
			// of zero as a stationary origin.
			m_SplineOriginSpeed = general.math.MathUtilities.KMHtoMS(object_.GetFloat("SplineSpeed"));
			m_NextCameraFade = object_.GetBoolean("NextCameraFade");
			m_NextCameraFadeTimeSecs = object_.GetFloat("NextCameraFadeTimeSecs");
			m_CutscenePlayer = CutscenePlayer.CreateCutscenePlayer
				(m_ModelFilename,
				 m_AnimationFilename,
				 m_LookAtLocatorId,
				 m_LookFromLocatorId
				);
		}

		/// <summary>
		/// LoadData is virtual, so the override of the actual instance runs.
		/// </summary>
		public static void Deserialize(Component component, Object object_, SceneDeserializer sceneDeserializer)
		{
			AnimatedCutsceneComponent component_ = component as AnimatedCutsceneComponent;

			component_.LoadData(sceneDeserializer, object_);
		}

    /// <summary>
    /// One car driven along the path with the moving origin. splineDistanceOffset is subtracted
    /// from the origin's spline distance, splineLateralOffset shifts the car sideways, and
    /// carYOffset lifts it to chassis rest height.
    /// </summary>
    protected struct StartGridSlot
    {
      public RaycastDriver carDriver;
      public float splineDistanceOffset;
      public float splineLateralOffset;
      public float carYOffset;
    }

    protected CutscenePlayer m_CutscenePlayer;
    protected string m_ModelFilename;
    protected string m_AnimationFilename;
		protected string m_AnimationName;
    protected string m_LookFromLocatorId;
    protected string m_LookAtLocatorId;
    protected int m_PlayerDriverState;
    protected int m_NpcDriverState;
    protected string m_RacerCarLocatorId;
    protected string m_CopCarLocatorId;
    protected List<StartGridSlot> m_StartGridList = new List<StartGridSlot>();
    protected bool m_SplineOriginSnap;
    protected float m_SplineOriginSpeed;
    /// <summary>
    /// Either +1 or -1, set in OnActivate from IsPathBackwards. It flips the sign of the speed term
    /// and of the normal and tangent axes in every origin and car matrix.
    /// </summary>
    protected sbyte m_SplineOriginDirection;
    /// <summary>
    /// Non-null only when snapping to the spline with a nonzero speed. UpdateCutscene uses it as
    /// the switch for moving the origin and the grid cars.
    /// </summary>
    protected PathComponent m_SplineOriginMovingPathComponent;
    protected float m_SplineOriginStartSplineDistance;

    /// <summary>
    /// Captured from the current in-game camera at the end of OnActivate.
    /// </summary>
    protected CameraController m_NextCamera;
    protected bool m_NextCameraFade;
    protected float m_NextCameraFadeTimeSecs;


		/// <summary>
		/// The CutscenePlayer is not created here, so HasAnimation is false until LoadData runs.
		/// </summary>
		public AnimatedCutsceneComponent()
      : base()
    {
      m_ModelFilename = "/published/models/cameras/camera_events.m3g";
      m_AnimationFilename = "/published/models/cameras/camera_events.bin";
      m_LookAtLocatorId = "Look_at";
      m_LookFromLocatorId = "Look_from";
      m_PlayerDriverState = (int)RaceComponent.DriverStateMod.DRIVER_STATE_CUTSCENE_ROLLING;
      m_NpcDriverState = (int)RaceComponent.DriverStateMod.DRIVER_STATE_CUTSCENE_ROLLING;
      m_RacerCarLocatorId = "";
      m_CopCarLocatorId = "";
      m_AnimationName = "CAMERA_EVENTINTRO_INTERCEPTOR_COP";
      m_SplineOriginSnap = false;
      m_SplineOriginSpeed = 0.0f;
      m_SplineOriginDirection = 1;
      m_SplineOriginStartSplineDistance = 0.0f;
      m_NextCameraFade = false;
      m_NextCameraFadeTimeSecs = 0.0f;
    }
    
    public override void Destructor()
    {
      if (m_CutscenePlayer != null)
      {
        m_CutscenePlayer.Destructor();
      }
      m_CutscenePlayer = null;

      base.Destructor();
    }

    public virtual string GetAnimationName()
    {
      return m_AnimationName;
    }

    public virtual void SetAnimationName(string anim)
    {
      m_AnimationName = anim;
    }
    /// <summary>
    /// Finish is called on any step where there is no player or its animation has finished.
    /// </summary>
    public override void OnFixedUpdate(cynovik.Timestep timestep)
    {
			if (m_CutscenePlayer != null) UpdateCutscene(timestep);

			if (m_CutscenePlayer == null || m_CutscenePlayer.IsFinished() == true)
      {
        Finish();
      }
    }
    public override void OnDeactivate()
    {
    }
    /// <summary>
    /// Driver states are applied first, with traffic set inactive. The direction must be set before
    /// SetCutsceneOrigin, which reads it. SetCutsceneOrigin also needs a non-null player, which is
    /// why it sits inside the null check.
    /// </summary>
    public override void OnActivate()
    {
      NFSScene scene = GetOwner().GetScene();
      RaceComponent raceComponent = GetOwner().GetRaceLayer().GetRaceComponent();

      // lock racer, cop
      raceComponent.SetDriverStates((RaceComponent.DriverStateMod)m_PlayerDriverState, (RaceComponent.DriverStateMod)m_NpcDriverState, RaceComponent.TrafficState.TRAFFIC_INACTIVE);

      m_SplineOriginDirection = raceComponent.IsPathBackwards() ? (sbyte)-1 : (sbyte)1;

      // hookup camera if existing
      if (m_CutscenePlayer != null)
      {
        m_CutscenePlayer.StartCutscene(m_AnimationName);
        scene.GetCameraControllerManager().SnapTo(m_CutscenePlayer.GetCameraController());

        StartCutscene();

        SetCutsceneOrigin();
      }

      m_NextCamera = scene.GetCameraControllerManager().GetCurrentInGameCamera();
    }

    /// <summary>
    /// Also removes the cars the player was animating.
    /// </summary>
    public override void OnReset()
    {
      base.OnReset();

      if (m_CutscenePlayer != null)
      {
        m_CutscenePlayer.ClearAnimatingCars();
      }
    }

    public bool HasAnimation()
    {
      return (null != m_CutscenePlayer);
    }

    public CutscenePlayer GetCutscenePlayer()
    {
      return m_CutscenePlayer;
    }

    public string GetRacerLocatorId()
    {
      return m_RacerCarLocatorId;
    }

    public string GetCopLocatorId()
    {
      return m_CopCarLocatorId;
    }

    /// <summary>
    /// Remaining animation time, or 0 without a player. UpdateCutscene uses it as the countdown for
    /// the moving origin.
    /// </summary>
    public override float GetDurationSecs()
    {
      return m_CutscenePlayer != null ? m_CutscenePlayer.GetAnimationTimeRemaining() : 0.0f;
    }

    /// <summary>
    /// carDriver must not be null, because its chassis rest height is read. An empty list is
    /// replaced with one of capacity 8 before the slot is added.
    /// </summary>
    public void AddSplineOffsetCar(RaycastDriver carDriver, float splineDistanceOffset, float splineLateralOffset)
    {
      if (0 == m_StartGridList.Count)
      {
        m_StartGridList = new List<StartGridSlot>(8);
      }

      StartGridSlot slot = new StartGridSlot();

      slot.carDriver = carDriver;
      slot.splineDistanceOffset = splineDistanceOffset;
      slot.splineLateralOffset = splineLateralOffset;
      slot.carYOffset = carDriver.GetRaycastCarComponent().GetChassisRestHeight();

      m_StartGridList.Add(slot);
    }

    /// <summary>
    /// There are three cases. Without a snap, the origin is set once from the target's position and
    /// orientation. A snap at zero speed sets it once at the target driver's closest spline point.
    /// A snap with speed only records the path and start distance for UpdateCutscene.
    /// </summary>
    protected virtual void SetCutsceneOrigin()
    {
      // Cleared first so that a moving path from an earlier activation is not reused when this one
      // picks a static origin.
      m_SplineOriginMovingPathComponent = null;

      if (m_SplineOriginSnap == true)
      {
        if (-0.0001f <= m_SplineOriginSpeed && m_SplineOriginSpeed <= 0.0001f)
        {
          TrackPositionComponent trackPosition = GetOwner().GetTargetDriver().GetVehicleActor().GetComponent<TrackPositionComponent>(TrackPositionComponent.Type());

          TrackSplinePointInfo TSInfo = trackPosition.GetSplinePointInfo();
          // The columns are -direction times the normal, world up, and direction times the
          // tangent, so a backwards path flips both horizontal axes.
          Vectormath.Aos.Matrix3 orientation = new Vectormath.Aos.Matrix3((float)(-m_SplineOriginDirection) * TSInfo.GetNormal(), new Vectormath.Aos.Vector3(0f, 1f, 0f), (float)(m_SplineOriginDirection) * TSInfo.GetTangent());
          Vectormath.Aos.Matrix4 originTM = new Vectormath.Aos.Matrix4(orientation, TSInfo.GetClosestPointOnSpline());
          m_CutscenePlayer.SetOrigin(originTM);
        }
        else
        {
          m_SplineOriginMovingPathComponent = GetOwner().GetTargetPath(CinematicTarget.TARGET_START);
          m_SplineOriginStartSplineDistance = GetOwner().GetTargetSplineDistance(CinematicTarget.TARGET_START);
        }
      }
      else
      {
        m_CutscenePlayer.SetOrigin(GetOwner().GetTargetPosition(), GetOwner().GetTargetOrientation());
      }
    }
    /// <summary>
    /// The origin's spline distance moves to the start distance as time runs out. With start 500,
    /// speed 10, direction 1 and 4 s remaining it is 460, and it reaches 500 at 0 s; with direction
    /// -1 it is 540.
    /// </summary>
    protected void UpdateCutscene(cynovik.Timestep timestep)
    {
      if (m_SplineOriginMovingPathComponent != null)
      {
        float splineDistance = m_SplineOriginStartSplineDistance - this.GetDurationSecs() * (float)m_SplineOriginDirection * m_SplineOriginSpeed;

        foreach (StartGridSlot slot in m_StartGridList)
        {
          // With the origin at 460, a slot with distance offset 8 is placed at 452.
          TrackSplineCoordinate trackCoordinate = new TrackSplineCoordinate(splineDistance - slot.splineDistanceOffset, slot.splineLateralOffset);
          TrackSplinePointInfo splinePointInfo = m_SplineOriginMovingPathComponent.GetSplinePointInfo(trackCoordinate);

          // The tangent is flattened to the horizontal and renormalized so the car stays level,
          // with world up as its Y axis.
          Vectormath.Aos.Vector3 splinePointTangent = new Vectormath.Aos.Vector3(splinePointInfo.GetTangent().mX, 0.0f, splinePointInfo.GetTangent().mZ);
          splinePointTangent = Vectormath.Aos.Vector3.normalize(splinePointTangent);
          // Uses +direction on the normal and -direction on the tangent, the opposite signs to the
          // origin matrix.
          Vectormath.Aos.Matrix3 orient = new Vectormath.Aos.Matrix3((float)m_SplineOriginDirection * splinePointInfo.GetNormal(), new Vectormath.Aos.Vector3(0.0f, 1.0f, 0.0f), (float)(-m_SplineOriginDirection) * splinePointTangent);
          Vectormath.Aos.Matrix4 carTM = new Vectormath.Aos.Matrix4(orient, splinePointInfo.GetPosition() + new Vectormath.Aos.Vector3(0.0f, slot.carYOffset, 0.0f));

          slot.carDriver.SetCarTransform(carTM);
        }

        // Only the TARGET_START target follows the spline. Other targets take the target's
        // position and orientation on each step.
        if (CinematicTarget.TARGET_START == GetOwner().GetTarget())
        {
          TrackSplineCoordinate trackCoordinate = new TrackSplineCoordinate(splineDistance, 0.0f);
          TrackSplinePointInfo splinePointInfo = m_SplineOriginMovingPathComponent.GetSplinePointInfo(trackCoordinate);

          Vectormath.Aos.Vector3 splinePointTangent = new Vectormath.Aos.Vector3(splinePointInfo.GetTangent().mX, 0.0f, splinePointInfo.GetTangent().mZ);
          splinePointTangent = Vectormath.Aos.Vector3.normalize(splinePointTangent);
          Vectormath.Aos.Matrix3 orientation = new Vectormath.Aos.Matrix3((float)(-m_SplineOriginDirection) * splinePointInfo.GetNormal(), new Vectormath.Aos.Vector3(0f, 1f, 0f), (float)(m_SplineOriginDirection) * splinePointTangent);
          Vectormath.Aos.Matrix4 originTM = new Vectormath.Aos.Matrix4(orientation, splinePointInfo.GetClosestPointOnSpline());

          // The Y taken from the spline point is replaced by CalcGroundHeight at the same x and z.
          float tx = originTM.getTranslation().mX;
          float tz = originTM.getTranslation().mZ;
          // Fix the world height of the cutscene origin.
          originTM.setTranslation(new Vectormath.Aos.Vector3(tx, GetOwner().CalcGroundHeight(tx, tz), tz));
          m_CutscenePlayer.SetOrigin(originTM);
        }
        else
        {
          m_CutscenePlayer.SetOrigin(GetOwner().GetTargetPosition(), GetOwner().GetTargetOrientation());
        }
      }

      // Runs after the origin and cars are placed, so this step's animation uses them.
      m_CutscenePlayer.Update(timestep);
    }

    /// <summary>
    /// Each of racer and cop is handled only when it exists and its locator id is non-empty. It is
    /// then switched to CUTSCENE_ANIMATED, overriding the state set in OnActivate, and attached to
    /// its locator.
    /// </summary>
    protected void StartCutscene()
    {
    	RaceComponent raceComponent = GetOwner().GetRaceLayer().GetRaceComponent();
		
      RaycastDriver racer = GetOwner().GetRacer();
      if (null != racer && 0 < m_RacerCarLocatorId.Length)
      {
        raceComponent.SetStateForRaycastDriver(racer, RaceComponent.DriverStateMod.DRIVER_STATE_CUTSCENE_ANIMATED);
        m_CutscenePlayer.AddAnimatingCar(racer, m_RacerCarLocatorId);
      }

      RaycastDriver cop = GetOwner().GetCop();
      if (null != cop && 0 < m_CopCarLocatorId.Length)
      {
        raceComponent.SetStateForRaycastDriver(cop, RaceComponent.DriverStateMod.DRIVER_STATE_CUTSCENE_ANIMATED);
        m_CutscenePlayer.AddAnimatingCar(cop, m_CopCarLocatorId);
      }
    }
	}
}
