/*
 * Orbits a camera around a target actor's transform using spherical coordinates in degrees:
 * azimuth, elevation and a zoom distance. OnEvent only records the state of pointers 0 and 1. Each
 * OnUpdate then turns that state into target values in UpdateCameraInput: a drag spins and tilts,
 * a double tap toggles zoom and a two-pointer pinch zooms. UpdateCameraFreelook eases the current
 * values toward those targets, and a look-at transform is built from the target position to the
 * resulting offset. ShowroomCameraController uses the same pipeline but writes the current values
 * itself, from a timed cycle of scripted sweeps and an automatic orbit joined by black fades, and
 * hands control to the player on touch.
 */
using System;
using cynovik;
using cynovik.componentsold;
using cynovik.componentsold.transforms;
using cynovik.math;
using general.math;
using sydaro;
using Vectormath.Aos;

namespace sydaro.cameras
{
	public class FreelookCameraController : CameraController
	{
		///////////////////////////////////////////////////////////////////////////////////////////////
		//Constants///
		///////////////////////////////////////////////////////////////////////////////////////////////
		
		protected const float MIN_ZOOM             =   3.0f;
		/// <summary>
		/// Distance range for m_NextLookFromZoom. Subclasses change the upper bound through
		/// GetMaxZoom.
		/// </summary>
		protected const float MAX_ZOOM 		       =   5.0f;
		/// <summary>
		/// Limit, positive and negative, for the azimuth spin velocity set from a drag.
		/// </summary>
		protected const float MAX_VELOCITY		   =  28.6f;
		/// <summary>
		/// Elevation clamp range in degrees. Subclasses change the top end through GetMaxPitch.
		/// </summary>
		protected const float MIN_PITCH 		   =   5.0f;
		protected const float MAX_PITCH			   =  89.0f;
		
		///////////////////////////////////////////////////////////////////////////////////////////////
		//Protected Members///
		///////////////////////////////////////////////////////////////////////////////////////////////
		
		protected TransformComponent m_TargetTransformComponent = null;
		protected Vector3 m_DesiredOffset = new Vector3();
		protected Vector3 m_DefaultOffset = new Vector3();
		protected float m_VelocityFov;
		protected float m_CarMaxVelocity;
		protected float m_CarMaxAcceleration;
		protected float m_CameraStartSwitchSpeed;
		protected float m_CameraEndSwitchSpeed;
		
		///////////////////CAMERA MODE-BASED /////////
		
		// FREELOOK
		protected float m_CurrentLookFromAzimuth;
		/// <summary>
		/// Current values are what gets rendered. Except for azimuth, they are eased each frame
		/// toward the matching Next value.
		/// </summary>
		protected float m_CurrentLookFromElevation;
		protected float m_CurrentLookFromZoom;
		protected float m_CurrentLookAtAzimuth;
		protected float m_CurrentLookAtElevation;
	
		/// <summary>
		/// Next values are the targets written by input or by a subclass, then clamped.
		/// </summary>
		protected float m_NextLookFromAzimuth;
		protected float m_NextLookFromElevation;
		protected float m_NextLookFromZoom;
		protected float m_NextLookAtAzimuth;
		protected float m_NextLookAtElevation;
		
		//input
		protected float m_PointerCurrentX;
		/// <summary>
		/// Drag anchor: the pointer 0 position already consumed, so each frame's drag delta is
		/// taken against it.
		/// </summary>
		protected float m_PointerCurrentY;
		
		/// <summary>
		/// Pressed is set by events and WasPressed by the last UpdateCameraInput, so a mismatch
		/// between them marks a press or release edge.
		/// </summary>
		protected bool  m_Pointer0WasPressed;
		protected bool  m_Pointer0Pressed;
		protected float m_Pointer0PosX;
		protected float m_Pointer0PosY;
		
		protected bool  m_Pointer1WasPressed;
		protected bool  m_Pointer1Pressed;
		protected float m_Pointer1PosX;
		protected float m_Pointer1PosY;
		/// <summary>
		/// Starts at 1. A press within 250 ms of the previous press raises it, and any value above
		/// 1 is handled as a double tap and then reset to 1.
		/// </summary>
		protected int   m_Pointer0TapCount;
		
		/// <summary>
		/// Distance in pointer units between the two pointers on the previous frame, used as the
		/// pinch baseline.
		/// </summary>
		protected float m_PreviousDistance;
		/// <summary>
		/// Azimuth spin rate. Dest comes from the drag, and Current eases toward it and is
		/// integrated into the azimuth.
		/// </summary>
		protected float m_FreeLookVelocityCurrent;
		protected float m_FreeLookVelocityDest;
		
		/// <summary>
		/// Milliseconds since pointer 0 was last pressed. It stops growing at 10000 so it stays
		/// bounded.
		/// </summary>
		protected float m_Pointer0TimeSinceLastTap;
		/// <summary>
		/// Camera offset from the target, recomputed every UpdateCameraFreelook and mapped through
		/// the target's transform.
		/// </summary>
		protected Vector3  m_LookFrom;
		
		///////////////////////////////////////////////////////////////////////////////////////////////
		//Public Methods///
		///////////////////////////////////////////////////////////////////////////////////////////////
		
		public FreelookCameraController()
		{
			//cameras
			m_DesiredOffset = new Vector3(0.0f, 0.0f, 0.0f);
			m_VelocityFov = 0.0f;
			m_CarMaxVelocity = 0.0f;
			m_CarMaxAcceleration = 0.0f;
			m_CameraStartSwitchSpeed = 4.0f;
			m_CameraEndSwitchSpeed = 5.0f;
			m_TargetTransformComponent = null;
			m_DefaultOffset  = new Vector3(0.0f,0.0f,0.0f);
			
			//CAMERAMODE FREELOOK 
			m_CurrentLookFromAzimuth = 0.0f;
			m_CurrentLookFromElevation = 0.0f;
			// Midpoint zoom is (5 + 3) / 2 = 4. GetMaxZoom is virtual, and C# dispatches it to the
			// derived override even in a base constructor, so ShowroomCameraController gets (6 +
			// 3) / 2 = 4.5 here before its own constructor overwrites it.
			m_CurrentLookFromZoom = (GetMaxZoom() + MIN_ZOOM) /2;
		
			m_CurrentLookAtAzimuth = 0.0f;
			m_CurrentLookAtElevation = 45.0f;
			
			m_NextLookFromAzimuth = 0.0f;
			m_NextLookFromElevation = 0.0f;
			m_NextLookFromZoom = (GetMaxZoom() + MIN_ZOOM) / 2;
		
			m_NextLookAtAzimuth = 0.0f;
			m_NextLookAtElevation = 45.0f;
		
			m_PointerCurrentX = 0.0f;
			m_PointerCurrentY = 0.0f;
		
			m_Pointer0WasPressed = false;
			m_Pointer0Pressed = false;
			m_Pointer0PosX = 0.0f;
			m_Pointer0PosY = 0.0f;

			m_Pointer1WasPressed = false;
			m_Pointer1Pressed = false;
			m_Pointer1PosX = 0.0f;
			m_Pointer1PosY = 0.0f;
			// Starts at 1 so that the first press counts as a single tap.
			m_Pointer0TapCount = 1;
		
			m_PreviousDistance = 0.0f;
			m_FreeLookVelocityCurrent = 0.0f;
			m_FreeLookVelocityDest = 0.0f;
		
			m_LookFrom = new Vector3(0.0f, 0.0f, 0.0f);
		
			m_Pointer0TimeSinceLastTap = 0.0f;
			
			SetPosition(new Vector3(0.0f,0.0f,0.0f));
			SetRotation(Quat.identity());
			
		}
	
		public Vector3 GetLookAt()
		{
			// Requires SetCarActor to have been given a non-null actor first.
			return m_TargetTransformComponent.GetLocalPosition();
		}
		
		public void SetCarActor(Actor carActor)
		{
			// A null actor clears the target, and OnUpdate then skips all camera movement.
			if(carActor != null){
				m_TargetTransformComponent = carActor.GetTransformComponent();
			}else{
				m_TargetTransformComponent = null;
			}
		}
			
		public override void OnUpdate(Timestep timestep)
		{		
			if(m_TargetTransformComponent != null){
				//done in the input update to allow these values to be altered after the camera is initialised
				if(AllowInput()){
					// Input runs before the freelook step so that targets set this frame are eased
					// in the same frame.
					UpdateCameraInput(timestep);
				}
				UpdateCameraFreelook(timestep);
			
				// These go through virtual hooks so a subclass can move the aim point or the
				// camera position.
				Point3 lookAt = new Point3(GetLookAtPoint());
				Point3 lookFrom = new Point3(GetLookFromPoint());
								
				Matrix4 xform = Matrix4.lookAt(lookFrom,  lookAt, GetUpVector());
				SetTransform(xform);
			}
		
			// Runs even without a target. Any value of 250 or more already counts as not a double
			// tap, so the cap changes nothing else.
			if(m_Pointer0TimeSinceLastTap < 10000) 
			{
				m_Pointer0TimeSinceLastTap += timestep.GetMilliseconds();
			}
		}
		
		//returns true if consumed
		public override bool OnEvent(Event event_)
		{		
			// Only records pointer state for UpdateCameraInput and always returns false, so the
			// event keeps propagating. Pointer indices other than 0 and 1 are ignored.
			if(event_.GetType() == (int)cynovik.Event.CoreEventType.POINTER_PRESS)
			{
				PointerPressEvent pressEvent = event_ as PointerPressEvent;
				if(pressEvent != null)
				{
					if(pressEvent.GetPointer() == 0)
				    {
						m_Pointer0Pressed = true;
						// Time is measured between presses, because it is reset to 0 at each
						// press. Two presses 180 ms apart make the count 2.
						if(m_Pointer0TimeSinceLastTap < 250f)
						{
							m_Pointer0TapCount+=1;
						}
						// Moving the drag anchor to the press point keeps the first drag delta at
						// zero instead of jumping from where the last drag ended.
						m_PointerCurrentX = pressEvent.GetX();
						m_PointerCurrentY = pressEvent.GetY();
						m_Pointer0PosX = pressEvent.GetX();
						m_Pointer0PosY = pressEvent.GetY();
						m_Pointer0TimeSinceLastTap = 0f;
					} else if(pressEvent.GetPointer()==1)
					{			
						m_Pointer1Pressed = true;
						m_Pointer1PosX = pressEvent.GetX();
						m_Pointer1PosY = pressEvent.GetY();
					}
				}
			} else if(event_.GetType() == (int)cynovik.Event.CoreEventType.POINTER_MOVE)
			{
				PointerMoveEvent moveEvent = event_ as PointerMoveEvent;
				if(moveEvent != null)
				{
					if(moveEvent.GetPointer()==0)
				    {
						m_Pointer0PosX = moveEvent.GetX();
						m_Pointer0PosY = moveEvent.GetY();					
					} else if(moveEvent.GetPointer()==1)
					{			
						m_Pointer1PosX = moveEvent.GetX();
						m_Pointer1PosY = moveEvent.GetY();					
					}
				}
			} else if(event_.GetType() == (int)cynovik.Event.CoreEventType.POINTER_RELEASE){
				
				PointerReleaseEvent releaseEvent = event_ as PointerReleaseEvent;
				if(releaseEvent != null)
				{
					if(releaseEvent.GetPointer()==0)
				    {
						m_Pointer0Pressed=false;
						m_Pointer0PosX = releaseEvent.GetX();
						m_Pointer0PosY = releaseEvent.GetY();
					} else if(releaseEvent.GetPointer()==1)
					{			
						m_Pointer1Pressed = false;
						m_Pointer1PosX = releaseEvent.GetX();
						m_Pointer1PosY = releaseEvent.GetY();
					}
				}
			}
			return false;
		}
		
		///////////////////////////////////////////////////////////////////////////////////////////////
		//Methods////
		///////////////////////////////////////////////////////////////////////////////////////////////
		
		public void InitiliseFreelook(Vector3 currentCameraPos)
		{	
			if(m_TargetTransformComponent != null){
				// Converts a world camera position into spherical values around the target, the
				// inverse of UpdateCameraFreelook. For an offset of (0, 3, 4): zoom is 5, the
				// horizontal length is 4, azimuth is atan2(4, 0) = 90 and elevation is atan2(3, 4)
				// ≈ 36.87.
				Vector3 camToTarget = (currentCameraPos - m_TargetTransformComponent.GetLocalPosition());
				m_FreeLookVelocityCurrent = 0.0f;
				m_CurrentLookFromZoom = Vector3.length(camToTarget);
		
				float smallestDist = Vector2.length( new Vector2(camToTarget.mX, camToTarget.mZ) );
		
				float theta = (float)Math.Atan2(camToTarget.mZ, camToTarget.mX);
				m_CurrentLookFromAzimuth = math.degrees(theta);
				m_CurrentLookFromElevation = math.degrees((float)Math.Atan2(camToTarget.mY, smallestDist));
			
				m_FreeLookVelocityDest = 0.0f;
				// Only the Next zoom is clamped, to the fixed MIN_ZOOM..MAX_ZOOM, so the camera
				// then eases from its exact distance to the clamped one. Elevation is not clamped
				// here.
				m_NextLookFromZoom = System.Math.Max(MIN_ZOOM, System.Math.Min(MAX_ZOOM, m_CurrentLookFromZoom));
				m_NextLookFromAzimuth = m_CurrentLookFromAzimuth;
				m_NextLookFromElevation = m_CurrentLookFromElevation;
			}
		}
		
		///////////////////////////////////////////////////////////////////////////////////////////////
		//Protected Methods///
		///////////////////////////////////////////////////////////////////////////////////////////////
		
		//handle the user the pressing the screen, double taps, and pincer movements.
		protected void UpdateCameraInput(Timestep timestep)
		{		
			// Truncated to int. The later change checks compare against these values, so a
			// fractional Next value, e.g. 45.3 against 45, counts as changed and gets clamped.
			int oldAzimuth = (int)m_NextLookFromAzimuth;
			int oldElevation = (int)m_NextLookFromElevation;
			int oldZoom = (int)m_NextLookFromZoom;
			
			if(m_Pointer0WasPressed != m_Pointer0Pressed)
			{
				m_PointerCurrentX = m_Pointer0PosX;
				m_PointerCurrentY = m_Pointer0PosY;
				m_Pointer0WasPressed = m_Pointer0Pressed;
				// Runs only on the press edge. With the base midpoint of 4, a zoom of 4.5
				// truncates to 4 and goes to MIN_ZOOM 3, while 3 goes to the maximum of 5.
				if(m_Pointer0Pressed && m_Pointer0TapCount>1){
					float zoom = (GetMaxZoom()+MIN_ZOOM)/2.0f;
					if(oldZoom>= zoom)
					{
						m_NextLookFromZoom = MIN_ZOOM;
					}else{
						m_NextLookFromZoom = GetMaxZoom();
					}
					m_Pointer0TapCount = 1;
				}
				
			}
				
			// On a pointer 1 edge the pinch baseline is re-measured, so the first pinch frame does
			// not register a jump.
			if(m_Pointer1WasPressed != m_Pointer1Pressed)
			{
				int dx = (int)(m_Pointer1PosX - m_Pointer0PosX);
				int dy = (int)(m_Pointer1PosY - m_Pointer0PosY);
				m_PreviousDistance = (float)Math.Sqrt(dx*dx + dy*dy);
				m_Pointer1WasPressed = m_Pointer1Pressed;
			}
		
			if(m_Pointer0Pressed && m_Pointer1Pressed)
			{
				int dx = (int)(m_Pointer1PosX - m_Pointer0PosX);
				int dy = (int)(m_Pointer1PosY - m_Pointer0PosY);
				float currentDistance = (float)Math.Sqrt(dx*dx + dy*dy);
				
				// A shrinking gap gives a positive value and moves the camera out. From 200 apart
				// to 180 over a 16 ms frame, zoom grows by 20 / 16 = 1.25.
				float diffDistance = m_PreviousDistance - currentDistance;
				
				m_PreviousDistance = currentDistance;
				
				m_NextLookFromZoom += diffDistance / timestep.GetMilliseconds();
		
				// Moving the anchor to pointer 0 makes the drag block below see dx = dy = 0, so a
				// pinch neither spins nor tilts the camera.
				m_PointerCurrentX = m_Pointer0PosX;
				m_PointerCurrentY = m_Pointer0PosY;
				m_NextLookFromAzimuth = 0;
			}
		
			if(m_Pointer0Pressed)
			{
				// The delta is anchor minus current. Moving from x 100 to 110 in 16 ms gives dx =
				// -10 and a velocity of 240 / 16 = 15. Moving y from 100 to 104 gives +1 degree of
				// elevation.
				int dx = (int)(m_PointerCurrentX - m_Pointer0PosX);
				int dy = (int)(m_PointerCurrentY - m_Pointer0PosY);
			
				if(!m_Pointer1Pressed)
				{
					m_PointerCurrentX = m_Pointer0PosX;
					m_PointerCurrentY = m_Pointer0PosY;
				}
		
				float azimuthScale = 24.0f;
				m_FreeLookVelocityDest = -(dx * azimuthScale) / timestep.GetMilliseconds();
		
				float elevationScale = 4.0f;
				m_NextLookFromElevation += -(dy * elevationScale) / timestep.GetMilliseconds();
			}else{ 
				// With pointer 0 up the target velocity is 0, so the spin eases to a stop instead
				// of halting at once.
				m_FreeLookVelocityDest = 0f;
			}
			
			if(oldAzimuth != m_NextLookFromAzimuth || m_FreeLookVelocityDest != 0f)
			{
				// Clamps the target velocity, so 40 becomes 28.6.
				m_FreeLookVelocityDest= MathUtilities.Min(MAX_VELOCITY, Math.Max(-MAX_VELOCITY, m_FreeLookVelocityDest));
			}
			
		
			if(oldElevation != m_NextLookFromElevation)
			{
				m_NextLookFromElevation = MathUtilities.Min(GetMaxPitch(), Math.Max(MIN_PITCH, m_NextLookFromElevation));
			}
		
			if(oldZoom != m_NextLookFromZoom)
			{
				m_NextLookFromZoom = MathUtilities.Min(GetMaxZoom(), Math.Max(MIN_ZOOM, m_NextLookFromZoom));
			}
		}
		
		//updates the values of azimuth and elevation ect. based on next ones
		//then,
		//generates the position of where the camera is looking FROM (the transforms don't do it
		//for some reason
		protected void UpdateCameraFreelook(Timestep timestep)
		{
			// Each quantity uses its own smoothing factor with MathUtilities.InterpFilter over the
			// frame time.
			if(m_FreeLookVelocityCurrent!=m_FreeLookVelocityDest)
			{
				float smoothingFactor = 0.0025f;
				m_FreeLookVelocityCurrent = MathUtilities.InterpFilter(m_FreeLookVelocityCurrent, m_FreeLookVelocityDest, timestep.GetMilliseconds(), smoothingFactor);
		
			}
			if(m_CurrentLookFromElevation != m_NextLookFromElevation)
			{
				float smoothingFactor = 0.15f;
				m_CurrentLookFromElevation = MathUtilities.InterpFilter(m_CurrentLookFromElevation, m_NextLookFromElevation, timestep.GetMilliseconds(), smoothingFactor);
			}
			if(m_CurrentLookFromZoom != m_NextLookFromZoom)
			{
				float smoothingFactor = 0.0015f;
				m_CurrentLookFromZoom = MathUtilities.InterpFilter(m_CurrentLookFromZoom, m_NextLookFromZoom, timestep.GetMilliseconds(), smoothingFactor);
			}
		
			// Azimuth does not read m_NextLookFromAzimuth. It integrates the current velocity
			// times the frame milliseconds through math.radians and is wrapped by
			// normaliseAngleDegrees.
			float movement = math.radians(m_FreeLookVelocityCurrent * timestep.GetMilliseconds());
			m_CurrentLookFromAzimuth = math.normaliseAngleDegrees(m_CurrentLookFromAzimuth + movement);
		
			float azRad = math.radians(m_CurrentLookFromAzimuth);
			float elevRad = math.radians(m_CurrentLookFromElevation);
			float distance = GetLookFromDistance();
			
			// Spherical to Cartesian: y = d·sin(elev), horizontal h = d·cos(elev), z = h·sin(az),
			// x = h·cos(az). With d 4, elevation 30 and azimuth 0, this gives (≈3.46, 2, 0).
			m_LookFrom.mY = distance * (float)Math.Sin(elevRad);
			float dist = distance * (float)Math.Cos(elevRad);
			m_LookFrom.mZ = dist * (float)Math.Sin(azRad);
			m_LookFrom.mX = dist * (float)Math.Cos(azRad);
		}
		
	
		protected virtual float GetMaxZoom(){
			return MAX_ZOOM;
		}
		protected virtual float GetMaxPitch(){
			return MAX_PITCH;
		}
		/// <summary>
		/// Radius used for m_LookFrom. Overriding it changes the distance without touching the zoom
		/// state.
		/// </summary>
		protected virtual float GetLookFromDistance(){
			return m_CurrentLookFromZoom;
		}
		
		//test to see if the main camera has control
		protected virtual bool AllowInput(){
			return true;
		}
			    
		/// <summary>
		/// World up for Matrix4.lookAt.
		/// </summary>
		protected virtual Vector3 GetUpVector()
		{
			return new Vector3(0.0f,1.0f,0.0f);
		}
		
		protected virtual Point3 GetLookAtPoint()
		{
			return new Point3(m_TargetTransformComponent.GetLocalPosition());
		}
		
		/// <summary>
		/// Passes m_LookFrom through the target's TransformPoint, so the offset is in the target's
		/// own frame and follows it.
		/// </summary>
		protected virtual Point3 GetLookFromPoint()
		{
			return new Point3(m_TargetTransformComponent.TransformPoint(m_LookFrom));
		}
	}

	///////////////////////////////////////////////////////////////////////////////////////////////
	///////////////////////////////////////////////////////////////////////////////////////////////
	///////////////////////////////////////////////////////////////////////////////////////////////
	///////////////////////////////////////////////////////////////////////////////////////////////
	///////////////////////////////////////////////////////////////////////////////////////////////
	///////////////////////////////////////////////////////////////////////////////////////             
    //SHOWROOMCAMERA//
	///////////////////////////////////////////////////////////////////////////////////////////////
	///////////////////////////////////////////////////////////////////////////////////////////////
	///////////////////////////////////////////////////////////////////////////////////////////////
	///////////////////////////////////////////////////////////////////////////////////////////////
	
	///////////////////////////////////////////////////////////////////////////////////////////////

	
	public class ShowroomCameraController : FreelookCameraController
	{
		///////////////////////////////////////////////////////////////////////////////////////////////
		//Protected Members///
		///////////////////////////////////////////////////////////////////////////////////////////////
		
		protected State m_State;
		/// <summary>
		/// Seconds since the current state was entered. The sweeps derive their progress from it as
		/// pct = timer / duration.
		/// </summary>
		protected float m_StateTimer;
		/// <summary>
		/// Fade position in seconds. Alpha is 255 × timer / FADETRANSITION_TIME.
		/// </summary>
		protected float m_TransitionTimer;
		protected TransitionState m_TransitionState;
		/// <summary>
		/// State that is entered once the fade-in reaches full black.
		/// </summary>
		protected State m_TargetState;
		/// <summary>
		/// Black quad drawn over the scene. While it is null, OnUpdate skips the state machine
		/// entirely.
		/// </summary>
		protected sydaro.layers.SFXQuadLayer m_FadeLayer;
		/// <summary>
		/// Seconds left before player control reverts to Orbit. Each pointer press or move sets it
		/// back to 3.
		/// </summary>
		protected float m_Timer;		
		
		/// <summary>
		/// Orbit distance as a fraction of GetMaxZoom: 6 × 0.8 = 4.8.
		/// </summary>
		public float ORBIT_ZOOM_PCT = 0.8f;
		/// <summary>
		/// Length of each half of a fade. Each sweep starts its fade this long before its duration
		/// ends.
		/// </summary>
		public float FADETRANSITION_TIME = 0.5f;
		public float SWEEPFRONT_TIME = 6.0f;
		public float SWEEPBACK_TIME = 6.0f;
		public float SWEEPSIDE_TIME = 6.0f;
		public float SWEEPBACK2_TIME = 6.0f;
		/// <summary>
		/// Scales every sweep distance.
		/// </summary>
		public float ZOOM_FACTOR = 1.0f;
		
		/// <summary>
		/// In is fading to black, Out is fading back, None is no fade.
		/// </summary>
		protected enum TransitionState
		{
			TransitionIn,
			TransitionOut,
			TransitionNone
		}

		/// <summary>
		/// The automatic cycle is SweepFront, SweepBack, SweepSide, SweepBack2, Orbit, then
		/// SweepFront again. PlayerControl interrupts it.
		/// </summary>
		protected enum State
		{
			PlayerControl,
			Orbit,
			SweepFront,
			SweepSide,
			SweepBack,
			SweepBack2
		};
		
		///////////////////////////////////////////////////////////////////////////////////////////////
		//Public Methods///
		///////////////////////////////////////////////////////////////////////////////////////////////
		
		public ShowroomCameraController()
		{
			m_State = State.Orbit;
			m_FadeLayer = null;
			m_TransitionState = TransitionState.TransitionNone;
			SetPosition(new Vector3(0.0f,0.0f,0.0f));
			SetRotation(Quat.identity());
			
			m_Timer = 0.0f;
			// 6 × 0.8 = 4.8, because GetMaxZoom returns 5 × 1.2 here.
			m_CurrentLookFromZoom = GetMaxZoom() * ORBIT_ZOOM_PCT;
			m_NextLookFromZoom = GetMaxZoom() * ORBIT_ZOOM_PCT;
			m_CurrentLookFromElevation = 15.0f;
			m_NextLookFromElevation = 15.0f;
			m_CurrentLookFromAzimuth = 0.0f;
			m_NextLookFromAzimuth = 0.0f;
			
			// Moves straight to the first shot without a fade.
			TransitionToState(State.SweepFront, false);
			OnUpdate(new Timestep(0));
			// Starts fully dark with the full fade-out still to run, so once SetShowroomLayer adds
			// the layer the first shot fades in from black.
			m_TransitionState = TransitionState.TransitionOut;
			m_TransitionTimer = FADETRANSITION_TIME;
		}

		public override void OnUpdate(Timestep timestep)
		{	
			// Until SetShowroomLayer supplies a layer, only the base update runs, and states and
			// timers do not advance.
			if(m_FadeLayer==null) {
				base.OnUpdate(timestep);
				return;
			}
				
			// Kept so that each sweep can detect the single frame in which its timer crosses
			// duration minus fade time.
			float oldTimer = m_StateTimer;
			m_StateTimer+=timestep.GetSeconds();
			// The fade is updated first. If a fade-in completes here, m_State and m_StateTimer are
			// already switched, and the branches below run the new state.
			UpdateStateTransition(timestep);
			if(IsInPlayerControl())
			{
				// Entering Orbit from PlayerControl keeps the player's view, and the Orbit branch
				// then eases it back.
				m_Timer -= timestep.GetSeconds();
				if(m_Timer <= 0.0f)
				{
					TransitionToState(State.Orbit, false);
				}
			}else if(m_State==State.Orbit)
			{
				// Elevation closes the gap to 15 at the rate of the gap per second and snaps to 15
				// if it overshoots. From 45 with a 0.016 s frame it moves to 44.52.
				float diff = 15.0f - m_CurrentLookFromElevation;
				m_CurrentLookFromElevation+=(diff) * timestep.GetSeconds() * 1.0f;
				if(m_CurrentLookFromElevation <15.0f && diff<0)
				{
					m_CurrentLookFromElevation = 15.0f;
				}
				if(m_CurrentLookFromElevation>15.0f && diff>0)
				{
					m_CurrentLookFromElevation = 15.0f;
				}
				
				// Zoom moves toward 4.8 at 0.2 units per second, and Min and Max stop it
				// overshooting.
				if(m_CurrentLookFromZoom < GetMaxZoom() * ORBIT_ZOOM_PCT)
				{
					m_CurrentLookFromZoom = Math.Min(timestep.GetSeconds() * 0.2f + m_CurrentLookFromZoom, 
						GetMaxZoom() * ORBIT_ZOOM_PCT);
				}
				if(m_CurrentLookFromZoom > GetMaxZoom() * ORBIT_ZOOM_PCT)
				{
					m_CurrentLookFromZoom = Math.Max(timestep.GetSeconds() * -0.2f + m_CurrentLookFromZoom,
						GetMaxZoom() * ORBIT_ZOOM_PCT);
				}
				
				// Next is matched to Current so the base easing does not pull the values anywhere
				// else.
				m_NextLookFromZoom = m_CurrentLookFromZoom;
				
				m_NextLookFromElevation = m_CurrentLookFromElevation;
				
				float oldAzimuth = m_CurrentLookFromAzimuth;
				// Turns at 7.5 degrees per second, written directly rather than through the
				// velocity.
				m_CurrentLookFromAzimuth += timestep.GetSeconds() * 7.5f;
				
				// The left alternative already requires m_StateTimer > 15, so the test reduces to
				// more than 15 s in Orbit with no fade-in running. The second check stops the fade
				// from being restarted every frame.
				if((oldAzimuth<-10.0f && m_CurrentLookFromAzimuth>=-10.0f && m_StateTimer > 15.0f || m_StateTimer > 15.0f 
					) &&
					m_TransitionState!=TransitionState.TransitionIn)
				{
					BeginStateTransition(State.SweepFront);
				
				}
			}else if(m_State == State.SweepFront){
				// At 6 − 0.5 = 5.5 s the fade to SweepBack begins and the timer is pinned to 5.5.
				// The timer keeps running during the 0.5 s fade-in, so pct ends near 1 when the
				// cut happens.
				if(oldTimer < SWEEPFRONT_TIME-this.FADETRANSITION_TIME && m_StateTimer >= SWEEPFRONT_TIME-this.FADETRANSITION_TIME)
				{
					m_StateTimer = SWEEPFRONT_TIME-this.FADETRANSITION_TIME;
					BeginStateTransition(State.SweepBack);
				}
				float pct = (m_StateTimer/SWEEPFRONT_TIME);
								
				// pct 0 to 1 moves azimuth from -120 to -100, distance from 4.2 to 3.6 (with
				// ZOOM_FACTOR 1) and elevation from 10 to 8. At pct 0.5 these are -110, 3.9 and 9.
				float azimuth = -120.0f + 20.0f*pct;
				float distance = GetMaxZoom()* (0.7f - 0.1f*pct)*this.ZOOM_FACTOR;
				float elevation = 10.0f - pct* 2.0f;
				
				m_CurrentLookFromElevation = elevation;
				m_CurrentLookFromZoom = distance;
				m_CurrentLookFromAzimuth = azimuth;
				
				m_NextLookFromZoom = m_CurrentLookFromZoom;
				m_NextLookFromElevation = m_CurrentLookFromElevation;
			}else if(m_State == State.SweepBack){
				if(oldTimer < SWEEPBACK_TIME-this.FADETRANSITION_TIME && m_StateTimer >= SWEEPBACK_TIME-this.FADETRANSITION_TIME)
				{
					m_StateTimer = SWEEPBACK_TIME-this.FADETRANSITION_TIME;
					BeginStateTransition(State.SweepSide);
				}
				float pct = (m_StateTimer/SWEEPBACK_TIME);
				
				float azimuth = 100.0f + 55.0f*pct;
				// Azimuth runs from 100 to 155 and elevation from 19 to 21. Distance starts at 6 ×
				// 0.65 = 3.9 and ends at about 6 × (0.65 − 0.081 + 0.032) ≈ 3.61.
				float distance = GetMaxZoom()* (0.65f - (float)Math.Sin(pct*Math.PI * 0.7f) * 0.1f + Math.Max(0.0f, pct - 0.6f) * 0.08f)*this.ZOOM_FACTOR;
				
				float elevation =  19.0f + pct*2.0f;

				m_CurrentLookFromElevation = elevation;
				m_CurrentLookFromZoom = distance;
				m_CurrentLookFromAzimuth = azimuth;
				
				m_NextLookFromZoom = m_CurrentLookFromZoom;
				m_NextLookFromElevation = m_CurrentLookFromElevation;
			}else if(m_State == State.SweepSide){
				
				if(oldTimer < SWEEPSIDE_TIME-this.FADETRANSITION_TIME && m_StateTimer >= SWEEPSIDE_TIME-this.FADETRANSITION_TIME)
				{
					m_StateTimer = SWEEPSIDE_TIME-this.FADETRANSITION_TIME;
					BeginStateTransition(State.SweepBack2);
				}
				
				float pct = (m_StateTimer/SWEEPSIDE_TIME);
				
				// Azimuth runs from 220 back to 135. Distance dips to 3.6 at pct 0.5, and
				// elevation peaks there at 2.5 before returning to 0.5.
				float azimuth = 220.0f - 85.0f*pct;
				float distance = GetMaxZoom()* (0.7f - (float)Math.Sin(pct*Math.PI)*0.1f)*this.ZOOM_FACTOR;
				float elevation = 0.5f + (float)Math.Sin(pct * Math.PI) * 2.0f;
				m_CurrentLookFromElevation = elevation;
				m_CurrentLookFromZoom = distance;
				m_CurrentLookFromAzimuth = azimuth;
				
				m_NextLookFromZoom = m_CurrentLookFromZoom;
				m_NextLookFromElevation = m_CurrentLookFromElevation;
			}else if(m_State == State.SweepBack2){
				if(oldTimer < SWEEPBACK2_TIME-this.FADETRANSITION_TIME && m_StateTimer >= SWEEPBACK2_TIME-this.FADETRANSITION_TIME)
				{
					m_StateTimer = SWEEPBACK2_TIME-this.FADETRANSITION_TIME;
					BeginStateTransition(State.Orbit);
				}
				
				float pct = (m_StateTimer/SWEEPBACK2_TIME);
				
				// Azimuth runs from 60 to 115 and elevation from 15 to 5.
				float azimuth = 60.0f + 55.0f*pct;
				
				float zoomdiff = 0.0f;
				// Both pieces are 0 at pct 0.5, so distance stays continuous. It dips to 6 × 0.65
				// = 3.9 at pct 0.25 and reaches 6 × 0.775 = 4.65 at pct 1.
				if(pct<0.5f)
				{
					zoomdiff = (float)(-Math.Sin((pct) * Math.PI * 2.0f)) * 0.05f;
				}else{
					zoomdiff = (pct-0.5f)*0.15f;
				}
				
				float distance = GetMaxZoom()* (0.7f + zoomdiff)*this.ZOOM_FACTOR;		
				
				float elevation = 15.0f - pct*10.0f;
				m_CurrentLookFromElevation = elevation;
				m_CurrentLookFromZoom = distance;
				m_CurrentLookFromAzimuth = azimuth;
				
				m_NextLookFromZoom = m_CurrentLookFromZoom;
				m_NextLookFromElevation = m_CurrentLookFromElevation;
			}
			
			
			
			
			// The base update runs after the state logic, so it builds m_LookFrom and the
			// transform from the values just set.
			base.OnUpdate(timestep);
			
			if(m_State != State.Orbit && m_State != State.PlayerControl)
			{
				// Sweep shots get a fixed extra roll of 0.174 about the z axis, about 10 degrees
				// since Vectormath takes radians, applied after the base transform is set.
				SetRotation(GetRotation() * Quat.rotation(0.174f,new Vector3(0.0f,0.0f,1.0f)));
			}
		}
		
		//returns true if consumed
		public override bool OnEvent(Event event_)
		{
			base.OnEvent(event_);
            // Release does not refresh the countdown; only a press or move does.
            if (event_.GetType()==(int)cynovik.Event.CoreEventType.POINTER_PRESS || event_.GetType()==(int)cynovik.Event.CoreEventType.POINTER_MOVE) {
                m_Timer = 3.0f;   
                TransitionToState(State.PlayerControl, true);
            }
            return false;
		}
		
		public void SetShowroomLayer(cynovik.Layer layer)
		{
			// Black quad starting fully transparent, placed above the given layer in that layer's
			// stack.
			m_FadeLayer = new sydaro.layers.SFXQuadLayer();
			m_FadeLayer.SetColour(0.0f,0.0f,0.0f);
			m_FadeLayer.SetAlpha(0.0f);
			m_FadeLayer.SetBlending(64);
			layer.GetLayerStack().InsertAbove(layer, m_FadeLayer);
			// Applies the pending fade at once. After construction this is a fade-out at full
			// timer, giving alpha 255, so the first frame is black.
			UpdateStateTransition(new Timestep(0));
		}		
		
		///////////////////////////////////////////////////////////////////////////////////////////////
		//Protected Methods///
		///////////////////////////////////////////////////////////////////////////////////////////////
		
		protected override float GetMaxZoom(){
			// 5 × 1.2 = 6. This bound is used by input clamping, the double-tap toggle, orbit
			// distance and the sweep distances.
			return base.GetMaxZoom() * 1.2f;
		}
		/// <summary>
		/// Used both for input clamping and by GetLookFromDistance.
		/// </summary>
		protected override float GetMaxPitch(){
			return 70.0f;
		}
		/// <summary>
		/// Pulls the camera in as elevation rises above 30% of the 70 pitch limit, never closer
		/// than MIN_ZOOM. At 15 degrees it returns the zoom unchanged. At 45 degrees with zoom 4.8
		/// it returns 4.8 − 3.2 × 0.343 ≈ 3.7.
		/// </summary>
		protected override float GetLookFromDistance(){
			return System.Math.Max(MIN_ZOOM, m_CurrentLookFromZoom - 0.8f*4.0f*(System.Math.Max(0.0f, m_CurrentLookFromElevation / GetMaxPitch() - 0.3f)) );
			
		}
		
		//test to see if the main camera has control
		protected override bool AllowInput(){
			// Drag, double tap and pinch only apply in PlayerControl.
			return IsInPlayerControl();
		}
			    
		protected override Vector3 GetUpVector()
		{
			return new Vector3(0.0f,1.0f,0.0f);
		}
		
		protected override Point3 GetLookAtPoint()
		{
			Point3 lookAt = new Point3(m_TargetTransformComponent.GetLocalPosition());
			// Each sweep offsets the aim point using the same pct as OnUpdate. SweepFront moves x
			// from -0.2 to 1.0, SweepBack moves x from 1.5 to 0.5 and z from 0.8 to 0, SweepSide
			// moves z from -1.5 to 0.5 with y at 0.1, and SweepBack2 moves x and y from 0.5 and 1
			// down to 0.
			if(m_State == State.SweepFront)
			{
				float pct = (m_StateTimer/SWEEPFRONT_TIME);
				
				lookAt = new Point3(lookAt + new Vector3(-0.2f + 1.2f * pct, 0.0f, 0.0f));
			}else if(m_State == State.SweepBack){
				float pct = (m_StateTimer/SWEEPBACK_TIME);
				lookAt = new Point3(lookAt + new Vector3(0.5f + (1.0f-pct), 0.0f, 0.8f*(1.0f-pct)));
			}else if(m_State == State.SweepSide){
				float pct = (m_StateTimer/SWEEPSIDE_TIME);
				lookAt = new Point3(lookAt + new Vector3(0.0f, 0.1f, -1.5f + 2.0f * pct));
			}else if(m_State == State.SweepBack2){
				float pct = (m_StateTimer/SWEEPBACK2_TIME);
				lookAt = new Point3(lookAt + new Vector3(0.5f * (1.0f-pct), 1.0f * (1.0f - pct), 0.0f));
			}
			return lookAt;
		}
		
		protected bool IsInPlayerControl()
		{
			return m_State == State.PlayerControl;
		}
		
		protected void TransitionToState(State newState, bool fromEvent)
		{
			// With fromEvent set, input in PlayerControl is ignored. From Orbit, any fade is
			// reversed and the switch happens at once. From a sweep, OnEvent has just set m_Timer
			// to 3, so a fade to PlayerControl starts instead. Repeated input during that fade
			// recomputes the timer from the current alpha, so the fade carries on rather than
			// restarting.
			if(fromEvent)
			{
				if(m_State==State.PlayerControl)
				{
					return;
				}
				if(m_State == State.Orbit && newState == State.PlayerControl)
				{
					AbortStateTransition();
				}else if(newState == State.PlayerControl && m_Timer>0.0f){
					BeginStateTransition(State.PlayerControl);
					return;
				}
			}
			
			m_StateTimer = 0.0f;
			
			State oldState = m_State;
			
			m_State = newState;
				
			// Coming from a sweep, Orbit resets to distance 4.8, elevation 15 and azimuth 0.
			if(m_State == State.Orbit && oldState!=State.PlayerControl)
			{		
				m_CurrentLookFromZoom = GetMaxZoom() * ORBIT_ZOOM_PCT;
				m_NextLookFromZoom = GetMaxZoom() * ORBIT_ZOOM_PCT;
				m_CurrentLookFromElevation = 15.0f;
				m_NextLookFromElevation = 15.0f;
				m_CurrentLookFromAzimuth = 0.0f;
			}		
			
			// Coming from a sweep, the player starts from the orbit framing. Coming from Orbit,
			// the view carries over unchanged.
			if(m_State == State.PlayerControl && oldState!=State.Orbit)
			{		
				m_CurrentLookFromZoom = GetMaxZoom() * ORBIT_ZOOM_PCT;
				m_NextLookFromZoom = GetMaxZoom() * ORBIT_ZOOM_PCT;
				m_CurrentLookFromElevation = 15.0f;
				m_NextLookFromElevation = 15.0f;
				m_CurrentLookFromAzimuth = 0.0f;
			}
			
			// 45 for orbit and player control, 55 for sweeps.
			if(m_State == State.Orbit || m_State == State.PlayerControl)
			{
				SetFov(45.0f);
			}else{
				SetFov(55.0f);
			}
			
		}
		protected void BeginStateTransition(State target)
		{
			m_TransitionState = TransitionState.TransitionIn;
			m_TargetState = target;
			if(m_FadeLayer!=null){
			
				// The timer starts from the current darkness, so alpha 127.5 gives 0.25 s and the
				// fade takes only 0.25 s more to reach full black.
				float transitionDiff = (m_FadeLayer.GetAlpha() / 255.0f);
				m_TransitionTimer = this.FADETRANSITION_TIME * transitionDiff;
			}else{
				m_TransitionTimer = 0.0f;
			}
		}
		
		protected void UpdateStateTransition(Timestep timestep)
		{
			if(m_FadeLayer==null) return;
			
			// Alpha moves linearly, e.g. 51 per 0.1 s frame when FADETRANSITION_TIME is 0.5.
			// Clamping pins it to exactly 255 once the timer reaches FADETRANSITION_TIME, and at
			// that point the state switches and the fade-out starts from full.
			if(m_TransitionState == TransitionState.TransitionIn)
			{
				m_TransitionTimer += timestep.GetSeconds();
				float a = 255.0f * (m_TransitionTimer / this.FADETRANSITION_TIME);
				m_FadeLayer.SetAlpha( math.clamp(a, 0.0f, 255.0f));
				
				if(m_FadeLayer.GetAlpha() == 255.0f)
				{
					TransitionToState(m_TargetState, false);
					m_TransitionState = TransitionState.TransitionOut;
					m_TransitionTimer = this.FADETRANSITION_TIME;
				}
			}else if(m_TransitionState == TransitionState.TransitionOut){
				m_TransitionTimer -= timestep.GetSeconds();
				float a = 255.0f * (m_TransitionTimer / this.FADETRANSITION_TIME);
				m_FadeLayer.SetAlpha( math.clamp(a, 0.0f, 255.0f));
				
				if(m_FadeLayer.GetAlpha() == 0.0f)
				{
					m_TransitionState = TransitionState.TransitionNone;	
					m_TransitionTimer = 0.0f;
				}
			}else{
				// With no fade running, alpha is held at 0.
				m_FadeLayer.SetAlpha(0.0f);
			}
		}
		
		protected void AbortStateTransition()
		{
			// Reverses a running fade into a fade-out from the current alpha. m_TargetState and
			// m_State are left unchanged.
			if(m_TransitionState == TransitionState.TransitionNone) return;
			
			m_TransitionState = TransitionState.TransitionOut;
			
			float transitionDiff = (m_FadeLayer.GetAlpha() / 255.0f);
			m_TransitionTimer = this.FADETRANSITION_TIME * transitionDiff;		
		}
		
		protected bool TransitioningToPlayerControl()
		{
			// True only while fading to black on the way to PlayerControl.
			return m_TransitionState == TransitionState.TransitionIn &&
					m_TargetState == State.PlayerControl;
		}
	}
}
