/*
 * Drives an AI opponent car by turning its track position, nearby racers and traffic, and
 * per-opponent tuning into throttle, brake, handbrake, reverse, steering and drift inputs on the
 * vehicle's input-state component each update. OnSetVehicle must run before OnUpdate: it caches
 * the car, track-position and health components, overrides grip and roll damping, and builds the
 * brake- and steering-assist controllers that OnUpdate and the helpers use. Each frame OnUpdate
 * sets pedal targets through rubber banding, pull-over and stuck handling, and lets brake assist
 * fill in braking. It moves the steering controller's lateral offset through branch prediction,
 * collision avoidance and Perlin noise, then steers toward that offset. Derived classes plug in
 * through virtual hooks for event logic, powerups, nitro timing and the rubber-banding target.
 */
namespace sydaro.car
{
    using System;
    using System.Collections.Generic;
    using general.components;
    using general.math;
    using cynovik;
    using cynovik.app;
    using cynovik.componentsold;
    using cynovik.math;
    using sydaro.debug;
    using sydaro.event_;
    using sydaro.event_.description;
    using sydaro.gamedata;
    using CareerType = sydaro.gamedata.CareerType;
    using sydaro.physics;
    using sydaro.powerups;
    using sydaro.traffic;
    using Vectormath.Aos;
    using sydaro.track;
     using tallavo;


    /// <summary>
    /// Listens for events so collision-enter events on the vehicle reach OnCarCollision. Pedal and
    /// reverse positions are held in Interpolated values: helpers set their targets, and OnUpdate
    /// advances them and writes the results to the input state.
    /// </summary>
    public class AICarController : Controller, IEventListener
    {
        /// <summary>
        /// Multiplier on throttle. The constructor sets it to 0.95 for APB events and 1.0
        /// otherwise. It is applied to acceleration targets and again to the throttle value written
        /// in OnUpdate.
        /// </summary>
        private float hackCoeffAcc=1.0f;
        /// <summary>
        /// Added to the brake input written in OnUpdate; left at zero here.
        /// </summary>
        private float hackCoeffBrake=0;

        /// <summary>
        /// trackDirection is stored as the starting direction for the assist controllers that
        /// OnSetVehicle creates later. canChangeDirection lets OnUpdate flip the travel direction
        /// when the car ends up facing the other way. By default avoidance checks traffic but
        /// ignores other racers.
        /// </summary>
        public AICarController(TrafficManager trafficManager, SteeringAssistController.TrackDirection trackDirection, bool canChangeDirection)
        {
            OnCarCollisionDelegate = new EventDispatch.DispathEventToTypeCallback(OnCarCollision);
            m_BrakeAssistController = null;
            m_SteeringAssistController = null;
            m_RaycastCarComponent = null;
            m_TrackPositionComponent = null;
            m_TrafficManager = trafficManager;
            m_NitroTimer = 0.0f;
            m_WasUsingNitro = false;
            m_FirstUpdate = true;
            m_OldGripFactor = 0.0f;
            m_OldRollDamping = 0.0f;
            m_CutsceneMode = false;
            m_CheckIfStuck = true;
            m_StuckTimer = 0.0f;
            m_IsReversing = false;
            m_PowerupTimer = 0.0f;
            m_TargetDirection = trackDirection;
            m_CanChangeDirection = canChangeDirection;
            m_IgnoreTraffic = false;
            m_IgnoreRacers = true;
            m_Difficulty = 0.5f;
            m_CorneringSpeedScale = 1.0f;
            m_DoPullOver = false;
            m_HasPulledOver = false;
            m_BranchPredictionEnabled = false;
            m_BranchPredictionRoadSide = 0;
            m_PreviousPathNode = null;
            m_ForceBraking = false ;
            m_NoiseTimer = 0.0f;
            m_AccelerateTime.SetValue(0.0f);
            m_BrakeTime.SetValue(0);
            m_HandBrakeTime.SetValue(0.0f);
            m_ReverseTime.SetValue(0.0f);
            // Uses the non-virtual setter so no subclass override runs before the subclass
            // constructor. With difficulty 0.5 the nitro wait time lands halfway between the easy
            // and hard tweak values.
            SetDifficultyFromConstructor(m_Difficulty);
            m_NoiseTimer = (float)Application.GetRandomFast().NextDouble() * 1000.0f; // Do not init in declaration

            // The race description is used only to classify the event. When quick race is active
            // outside trial mode, it is the quick-race selection. Otherwise it is the selected
            // career event, whose cop flag decides the career type.
            ProgressionManager progressionManager = Application.GetApplication().GetProgressionManager();
            RaceDescriptionComponent raceDesc = null;
            CareerType.CareerType careerType;
            if( !SYDARO.TrialMode && Application.GetApplication().GetQuickRaceEventsDescription().IsActive() )
            {
                raceDesc = Application.GetApplication().GetQuickRaceEventsDescription().GetSelectedRace();
                careerType = progressionManager.GetSelectedCareer();  
            }
            else
            {
                string selectedEventId = progressionManager.GetSelectedEventID();
                raceDesc = Application.GetApplication().GetGameDescription().GetRaceDescription(selectedEventId);
                if (raceDesc.IsCopEvent())
                {
                    careerType = CareerType.CareerType.CareerType_Cop;
                }
                else
                {
                    careerType = CareerType.CareerType.CareerType_Racer;
                }                               
            }
            
           
            // Only APB events get the reduced 0.95 throttle multiplier.
            EventStringDescription.EventType eventType = EventStringDescription.GetEventType(raceDesc.GetRaceTypeFilename(), careerType);
            if (eventType == EventStringDescription.EventType.EVENTTYPE_APB)
            {
                hackCoeffAcc = 0.95f;
            }
                            
            else
            {
                hackCoeffAcc = 1.0f;
            }
        }

        // IEventListener interface.
        public virtual bool OnEvent(Event event_)
        {
            // Sends rigid-body collision-enter events to OnCarCollision through the delegate built
            // in the constructor, and returns the dispatcher's result.
            EventDispatch eventDispatch = new EventDispatch(event_);

            eventDispatch.Dispatch<AICarController>(this, OnCarCollisionDelegate, sydaro.GameEvent.GameEvent.RIGIDBODY_OnCollisionEnter);

            return eventDispatch.GetResult();
        }

        /// <summary>
        /// Non-virtual twin of SetDifficulty for use in the constructor, where calling a virtual
        /// method would run a derived override before the derived constructor. Difficulty 0 selects
        /// the easy maximum nitro wait and 1 the hard one.
        /// </summary>
        public void SetDifficultyFromConstructor(float difficulty)
        {
            m_Difficulty = difficulty;
            m_RubberBandingController.SetDifficulty(difficulty);
            m_NitroWaitTime = MathUtilities.Lerp(difficulty, Tweaks.GetAiMaxNitroWaitTimeEasy(), Tweaks.GetAiMaxNitroWaitTimeHard());
        }

        /// <summary>
        /// Called every active frame from OnUpdate with the stored difficulty, so the nitro wait
        /// time is recomputed from the current tweak values each time.
        /// </summary>
        public virtual void SetDifficulty(float difficulty)
        {
            m_Difficulty = difficulty;
            m_RubberBandingController.SetDifficulty(difficulty);
            m_NitroWaitTime = MathUtilities.Lerp(difficulty, Tweaks.GetAiMaxNitroWaitTimeEasy(), Tweaks.GetAiMaxNitroWaitTimeHard());
        }

        /// <summary>
        /// Maps the scale onto the min/max grip tweak range for brake assist; for example, 0.5
        /// gives the midpoint. Before OnSetVehicle there is no brake assist, so only the stored
        /// scale changes. OnSetVehicle re-applies the opponent description to push the scale
        /// through.
        /// </summary>
        public void SetCorneringSpeedScale(float corneringSpeedScale)
        {
            m_CorneringSpeedScale = corneringSpeedScale;
            if (m_BrakeAssistController != null)
            {
                float corneringSpeedControllerScale = MathUtilities.Lerp(m_CorneringSpeedScale, Tweaks.GetAiMinGripBrakeAssistControllerScale(), Tweaks.GetAiMaxGripBrakeAssistControllerScale());
                m_BrakeAssistController.SetGripScale(corneringSpeedControllerScale);
            }
        }

        /// <summary>
        /// Applies the whole opponent profile: difficulty, cornering scale, engine speed scale and
        /// a fresh powerup countdown. A speed scale offset of 0.05 gives an engine scale of 1.05.
        /// The engine scale and brake-assist grip need the vehicle components, so OnSetVehicle
        /// calls this again.
        /// </summary>
        public virtual void SetOpponentDescription(OpponentsComponent.OpponentDescription opponentDesc)
        {
            m_OpponentDesc = opponentDesc;
            SetDifficulty(m_OpponentDesc.m_Difficulty);
            SetCorneringSpeedScale(opponentDesc.m_CorneringSpeedScale);
            SetSpeedScale(1 + opponentDesc.m_SpeedScaleOffset);
            m_PowerupTimer = GetTimeUntilPowerup();
        }

        public OpponentsComponent.OpponentDescription GetOpponentDescription()
        {
            return m_OpponentDesc;
        }

        /// <summary>
        /// Returns the controller to a start-of-race state. It resets pedals and reverse, draws a
        /// new random nitro delay, clears stuck, pull-over and forced-braking state, and empties
        /// the input state.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            m_AccelerateTime.Reset();
            m_BrakeTime.Reset();
            m_HandBrakeTime.Reset();
            m_ReverseTime.Reset();
            m_NitroTimer = GetTimeUntilNitro();
            m_WasUsingNitro = false;
            m_IsReversing = false;
            m_StuckTimer = 0.0f;
            m_DoPullOver = false;
            m_HasPulledOver = false;
            m_ForceBraking = false;
            if (GetVehicleInputStateComponent() != null)
            {
                GetVehicleInputStateComponent().ResetInput();
                GetVehicleInputStateComponent().SetInput(VehicleInputStateComponent.InputType.SteeringAngle, 0.0f); // Need to start with some steering
            }
        }

        public bool IsInCutsceneMode()
        {
            return m_CutsceneMode;
        }

        public void SetCutsceneMode(bool cutsceneMode)
        {
            m_CutsceneMode = cutsceneMode;
        }

        public void ForceBrakes()
        {
            m_ForceBraking = true;
        }

        /// <summary>
        /// Projects the vector from this car to the driver onto the track tangent, flipped when
        /// travelling backwards. A positive result means the driver is ahead in this car's
        /// direction of travel. Example: a driver 10 m further along a unit tangent and 3 m to the
        /// side returns 10.
        /// </summary>
        public float GetSignedDistanceToDriver(RaycastDriver driver)
        {
            Vector3 driverPos = driver.GetVehicleActor().GetTransformComponent().GetWorldPosition();
            Vector3 carPos = m_Vehicle.GetTransformComponent().GetWorldPosition();
            Vector3 carTangent = GetTrackPositionComponent().GetSplinePointInfo().GetTangent();
            if (m_SteeringAssistController.GetTrackDirection() == SteeringAssistController.TrackDirection.TRACKDIRECTION_Backwards)
            {
                carTangent = -carTangent;
            }
            float dot = Vector3.dot(driverPos - carPos, carTangent);
            return dot; // distance
        }

        public void SetCanChangeDirection(bool canChangeDirection)
        {
            m_CanChangeDirection = canChangeDirection;
        }

        public SteeringAssistController GetSteeringAssistController()
        {
            return m_SteeringAssistController;
        }

        /// <summary>
        /// Only sets the flag. OnUpdate then runs OnUpdatePullOver instead of the normal AI logic
        /// until the car stops at the roadside.
        /// </summary>
        public void DoPullOver()
        {
            m_DoPullOver = true;
        }

        public void SetBranchPredictionEnabled(bool enable)
        {
            m_BranchPredictionEnabled = enable;
        }

        public TrackPositionComponent GetTrackPositionComponent()
        {
            return m_TrackPositionComponent;
        }

        public RaycastDriver GetRaycastDriver()
        {
            return m_RaycastCarComponent.GetDriver();
        }
        
        protected override void          OnActivate()
        {
        }

        /// <summary>
        /// Restores the grip factor and roll damping captured in OnSetVehicle.
        /// </summary>
        protected override void OnDeactivate()
        {
            m_RaycastCarComponent.SetGripFactor(m_OldGripFactor);
			m_RaycastCarComponent.SetRollDamping(m_OldRollDamping);
        }

        /// <summary>
        /// Must run before OnUpdate, which dereferences every component and assist controller
        /// cached here.
        /// </summary>
        protected override void OnSetVehicle()
        {
            Actor vehicle = m_Vehicle;
            m_RaycastCarComponent = vehicle.GetComponent<RaycastCarComponent>(RaycastCarComponent.Type());

            vehicle.GetComponent<EventsComponent>(EventsComponent.Type()).RegisterEvent(this);

            // Saves the car's own grip and roll damping before overriding them with the AI values,
            // so OnDeactivate can put them back.
            m_OldGripFactor = m_RaycastCarComponent.GetGripFactor();
			m_OldRollDamping = m_RaycastCarComponent.GetRollDamping();
			m_RaycastCarComponent.SetGripFactor(0.03f);
			m_RaycastCarComponent.SetRollDamping(0.8f);

            m_TrackPositionComponent = vehicle.GetComponent<TrackPositionComponent>(TrackPositionComponent.Type());

            // Both assist controllers start in m_TargetDirection and are recreated every time a
            // vehicle is set.
            m_BrakeAssistController = new BrakeAssistController(m_RaycastCarComponent, m_TrackPositionComponent, m_TargetDirection);
            m_SteeringAssistController = new SteeringAssistController(m_RaycastCarComponent, m_TrackPositionComponent, m_TargetDirection);

            // Makes the next on-track update seed the steering lateral offset from the car's
            // actual position.
            m_FirstUpdate = true;
            m_HealthComponent = vehicle.GetComponent<HealthComponent>(HealthComponent.Type());
            m_NitroTimer = GetTimeUntilNitro();

            // Re-applied now that the engine and brake assist exist; calls made before a vehicle
            // was set could not reach them.
            SetOpponentDescription(m_OpponentDesc);
        }

        protected override void OnSetTrackComponent()
        {
        }

        /// <summary>
        /// Runs once per frame, and the order of steps matters. First the AI sets pedal targets.
        /// Then the Interpolated values are advanced and written, and brake assist may replace
        /// braking. Stuck handling then picks reverse, and only after that are steering, drift
        /// weight and damage state computed.
        /// </summary>
        protected override void OnUpdate(Timestep timestep)
        {
            VehicleInputStateComponent inputState = GetVehicleInputStateComponent();

            // An inactive controller writes nothing except forced full braking.
            if (!GetActive())
            {
                // HACK: allow the AI to have some control over brakes during the end of the
                // race even if it is turned off.
                if (m_ForceBraking)
                {
                    inputState.SetInput(VehicleInputStateComponent.InputType.Throttle, 0.0f);
                    inputState.SetInput(VehicleInputStateComponent.InputType.Brake, 1.0f);
                    inputState.SetInput(VehicleInputStateComponent.InputType.Handbrake, 1.0f);
                }
                return;
            }

            SetDifficulty(m_Difficulty);

            // Once a pull-over is requested or finished, rubber banding, nitro, powerups,
            // avoidance and stuck handling are all skipped.
            bool notInControl = m_DoPullOver || m_HasPulledOver;
            if (!m_CutsceneMode && !DebugOptions.UseSimpleAiOnly() && !notInControl)
            {
                if (m_TrackPositionComponent.IsOnTrack())
                {
                    // Seeds the steering target with the car's current lateral offset, so steering
                    // starts from where the car actually is.
                    if (m_FirstUpdate)
                    {
                        m_FirstUpdate = false;

                        m_TrackPositionComponent.UpdateFromTransformComponent();
                        TrackSplineCoordinate trackSplineCoordinate = m_TrackPositionComponent.GetSplineCoordinate();
                        float lateralOffset = trackSplineCoordinate.GetLateralOffset();
                        m_SteeringAssistController.SetLateralOffset(lateralOffset);
                    }

                    // Rubber banding sets the acceleration target every on-track frame, so it
                    // replaces any target set earlier.
                    OnUpdateRubberBanding(timestep);
                    OnUpdateNitro(timestep);
                }
                // The powerup countdown runs even off track. When it expires, a new random delay
                // is drawn before OnUsePowerup is called.
                m_PowerupTimer -= timestep.GetSeconds();

                if (m_PowerupTimer <= 0.0f)
                {
                    m_PowerupTimer = GetTimeUntilPowerup();
                    OnUsePowerup();
                }
            }
            else if (!notInControl)
            {
                // Default acceleration/braking if NOT on track
                m_AccelerateTime.SetTarget(1.0f*hackCoeffAcc);
                // Reached when cutscene mode or the simple-AI debug option is on and no pull-over
                // is active.
                m_AccelerateTime.SetRateOfChange(128.0f);
            }

            // Forced braking replaces the interpolated pedals; the Interpolated values are not
            // advanced while it is set.
            if (m_ForceBraking)
            {
                inputState.SetInput(VehicleInputStateComponent.InputType.Throttle, 0.0f);
                inputState.SetInput(VehicleInputStateComponent.InputType.Brake, 1.0f);
                inputState.SetInput(VehicleInputStateComponent.InputType.Handbrake, 1.0f);
            }
            else
            {
                m_AccelerateTime.Update(timestep);
                inputState.SetInput(VehicleInputStateComponent.InputType.Throttle, m_AccelerateTime.GetCurrentValue()*hackCoeffAcc);

                // hackCoeffBrake is added on top of the interpolated brake value.
                m_BrakeTime.Update(timestep);
                inputState.SetInput(VehicleInputStateComponent.InputType.Brake, m_BrakeTime.GetCurrentValue()+hackCoeffBrake);

                m_HandBrakeTime.Update(timestep);
                inputState.SetInput(VehicleInputStateComponent.InputType.Handbrake, m_HandBrakeTime.GetCurrentValue());
            }


            // Brake assist is updated every active frame, including in cutscenes and while pulling
            // over.
            m_BrakeAssistController.Update(timestep);
            if (!m_CutsceneMode)
            {
                // Brake assist takes over only when the AI's own brake value is not positive; any
                // positive m_BrakeTime value wins. In cutscene mode braking is set to zero even if
                // forced braking set it to 1 above.
                if (m_BrakeTime.GetCurrentValue() <= 0.0f)
                {
                    inputState.SetInput(VehicleInputStateComponent.InputType.Brake, m_BrakeAssistController.GetBrakePosition());
                }
            }
            else
            {
                // Attempt to disable braking during cutscenes
                inputState.SetInput(VehicleInputStateComponent.InputType.Brake, 0.0f);
            }

            // Can only update stuck action if not pulling over
            if (!notInControl)
            {
                OnUpdateStuckAction(timestep);
            }

            // Reverse is advanced and written every active frame, so a reverse target set by stuck
            // handling or pull-over takes effect whichever branch ran above.
            m_ReverseTime.Update(timestep);
            inputState.SetInput(VehicleInputStateComponent.InputType.Reverse, m_ReverseTime.GetCurrentValue());
            
            if (m_TrackPositionComponent.IsOnTrack() && !m_HasPulledOver)
            {
                // Catches the first on-track frame when the seeding block above was skipped
                // (cutscene, simple-AI debug mode or a pending pull-over), so the lateral offset
                // is still seeded once.
                if (m_FirstUpdate)
                {
                    m_FirstUpdate = false;

                    m_TrackPositionComponent.UpdateFromTransformComponent();
                    float lateralOffset = m_TrackPositionComponent.GetSplineCoordinate().GetLateralOffset();
                    m_SteeringAssistController.SetLateralOffset(lateralOffset);
                }

                // Check to see if car is facing the right way
                Vector3 carLook = -m_Vehicle.GetTransformComponent().GetWorldTransform().mCol2.getXYZ();
                // The tangent is flipped for backwards travel, so dot measures alignment with the
                // intended direction. With unit vectors it is the cosine of the angle between the
                // car's heading and the travel direction.
                Vector3 tangent = GetTrackPositionComponent().GetSplinePointInfo().GetTangent();
                if (GetSteeringAssistController().GetTrackDirection() == SteeringAssistController.TrackDirection.TRACKDIRECTION_Backwards)
                {
                    tangent = -tangent;
                }
                float dot = Vector3.dot(carLook, tangent);
                
                // Only do rest of AI logic if cruising on track. Also handles correctly determining when high speed turns cause the AI to get turned around or sideways
                if (!m_CutsceneMode && dot > Math.Cos(math.radians(45.0f)) && !DebugOptions.UseSimpleAiOnly())
                {
                    // The enclosing check needs the heading within 45 degrees of the travel
                    // direction (dot above about 0.707). This snapshot is taken before branch
                    // prediction, avoidance and event logic, so it can show afterwards whether any
                    // of them moved the target offset.
                    float currentOffset = m_SteeringAssistController.GetLateralOffset();

                    if (!m_DoPullOver) // If we're not pulling over, do the brain stuff. If we are pulling over, don't do this stuff
                    {
                        if (m_BranchPredictionEnabled)
                        {
                            OnUpdateBranchPrediction(timestep);
                        }

                        // Subclass pre-traffic logic runs before avoidance, and the post-traffic
                        // hook runs after it, so the post-traffic hook sees the offset avoidance
                        // chose.
                        OnUpdateEventLogicPreTraffic(timestep);

                        OnUpdateCarAvoidance(timestep);
                    }
                    else
                    {
                        OnUpdatePullOver(timestep);
                    }
                    
                    if (!m_DoPullOver)
                    {
                        OnUpdateEventLogicPostTraffic(timestep);
                    }
                                        
                    // Exact equality means noise is added only on frames where none of the steps
                    // above wrote a different offset.
                    if (currentOffset == m_SteeringAssistController.GetLateralOffset())
                    {
                        // The car avoidance has not altered this - so add natural noise
                        OnUpdateLateralOffsetNoise(timestep);
                    }
                }

                // Change direction?
                if (m_CanChangeDirection && dot < 0.0f)
                {
                    // A dot below zero means the car faces more than 90 degrees away from the
                    // travel direction. The travel direction is then switched to match the way the
                    // car now faces.
                    if (GetSteeringAssistController().GetTrackDirection() == SteeringAssistController.TrackDirection.TRACKDIRECTION_Backwards)
                    {
                        m_TargetDirection = SteeringAssistController.TrackDirection.TRACKDIRECTION_Forwards;
                        GetSteeringAssistController().SetTrackDirection(SteeringAssistController.TrackDirection.TRACKDIRECTION_Forwards);
                    }
                    else
                    {
                        m_TargetDirection = SteeringAssistController.TrackDirection.TRACKDIRECTION_Backwards;
                        GetSteeringAssistController().SetTrackDirection(SteeringAssistController.TrackDirection.TRACKDIRECTION_Backwards);
                    }
                    
                }

                // Steer towards target
                float desiredSteeringAngle = m_SteeringAssistController.SteerTowardsCenterLine(timestep.GetSeconds());
                // The steering limit starts from the angle of maximum tyre force. The desired
                // angle from the steering controller is clamped to plus or minus this limit.
                float currentSteeringAngle = m_RaycastCarComponent.GetMaxTyreForceSteeringAngle();

                float speed = Math.Abs(m_RaycastCarComponent.GetSpeed());
                float minSteerSpeed = 0.5f;

                if (Math.Abs(speed) > minSteerSpeed) // if you're not moving, steering isn't very helpful
                {
                    // Example: at speed 50 the limit is halfway between 45 degrees and the
                    // tyre-force angle. At 100 and above, the tyre-force angle is used unchanged.
                    if (speed < 100.0f)
                    {
                        // allow the car to turn sharper at slower speeds; this approximates the handling benefits
                        // of a tip slide without complex mechanics or needing to tweak thresholds
                        currentSteeringAngle = MathUtilities.Lerp(speed / 100.0f, math.radians(45.0f), currentSteeringAngle);
                    }

                    if (speed < 0.0f)
                    {
						desiredSteeringAngle = -desiredSteeringAngle;
                    }

                    // Clamped in radians, then converted to degrees for the input state. At speeds
                    // of 0.5 or below no steering input is written, so the previous value stays.
                    desiredSteeringAngle = math.clamp(desiredSteeringAngle, -currentSteeringAngle, currentSteeringAngle);
                    inputState.SetInput(VehicleInputStateComponent.InputType.SteeringAngle, math.degrees(desiredSteeringAngle));
                }
            }


            // determine if the car's in control
            float trackSpeed = m_RaycastCarComponent.GetAverageSpeed();

            // Speeds below the in-control tweak count as not in control, which blocks turning
            // damage off further down.
            if (Math.Abs(trackSpeed) < Tweaks.GetAiInControlSpeed())
            {
                m_InControl = false;
            }
            else
            {
                m_InControl = true;
            }

            // Calcules Drift Component
            const float threshold = 7.0f;
            // Drift weight is 1 between 1 and 14 speed units while throttling without braking,
            // then fades linearly to 0 at 30. For example, speed 22 gives 1 - 0.5 = 0.5. Every
            // other case, including a pulled-over car, writes 0.
            float acc = 0.0f;
            float moveSpeed = m_RaycastCarComponent.GetSpeed();
            const float min_acc_speed = 1.0f;
            const float max_acc_speed = 14.0f;
            const float drift_max_speed = 30.0f;

            if (!m_HasPulledOver && moveSpeed > min_acc_speed && inputState.GetInput(VehicleInputStateComponent.InputType.Throttle) > 0.0f && inputState.GetInput(VehicleInputStateComponent.InputType.Brake) == 0.0f)
            {
                if (moveSpeed < max_acc_speed)
                {
                    acc = 1.0f;
                }
                else if (moveSpeed >= max_acc_speed && moveSpeed < drift_max_speed)
                {
                    acc = 1.0f - MathUtilities.Normalize(max_acc_speed, drift_max_speed, moveSpeed);
                }
            }
            inputState.SetInput(VehicleInputStateComponent.InputType.DriftWeight, acc);

            // Handle collision damage logic: Reset the timer if the car is on track AND near the local player OR near a powerup
            if (m_HealthComponent != null)
            {
                // This is the race driver looked up for this AI's own vehicle. Its full-damage
                // timer is reset whenever the car is near the local player, an active roadblock or
                // a spike strip.
                RaycastDriver localDriver = Application.GetApplication().GetRaceLayer().GetRaceComponent().GetRaycastDriver(m_Vehicle);

                // If the player is "close" to the AI, we shouldn't turn on damage
                if (GetTrackPositionComponent().IsOnTrack() &&
                    Math.Abs(GetSignedDistanceToDriver(Application.GetApplication().GetRaceLayer().GetRaceComponent().GetLocalDriver())) <= Tweaks.GetAiMaxPowerupDistanceDamage())
                {
                    localDriver.ResetFullDamageTimer();
                }

                // Check to see if the AI driver is "close" to an active roadblock
                SpecialObjectManager specialObjectManager = Application.GetApplication().GetSpecialObjectManager();
                // Roadblocks are compared by distance along the main path, using this car's
                // main-path distance.
                PathComponent path = GetTrackPositionComponent().GetPath();
                if (specialObjectManager.AreRoadBlocksActive())
                {
                    for (uint i = 0; i < specialObjectManager.GetActiveRoadBlockCount(); i++)
                    {
                        if (path.GetAbsoluteDistance(specialObjectManager.GetRoadBlock(i).GetRoadblockDistance(),
                                                     GetTrackPositionComponent().GetMainPathDistance()) <= Tweaks.GetAiMaxPowerupDistanceDamage())
                        {
                            localDriver.ResetFullDamageTimer();
                        }
                    }
                }

                // Do the same thing for spike strips
                if (specialObjectManager.AreSpikeStripsActive())
                {
                    // Spike strips are compared in world space using squared distances, so the
                    // tweak distance is squared once (30 becomes 900) and no square root is needed
                    // per strip. The loop stops at the first strip in range because one reset is
                    // enough.
                    Vector3 driverPos = localDriver.GetCarPosition();
                    float maxPowerupDistanceDamage = Tweaks.GetAiMaxPowerupDistanceDamage() * Tweaks.GetAiMaxPowerupDistanceDamage();

                    for (uint i = 0; i < specialObjectManager.GetActiveSpikeStripCount(); i++)
                    {
                        Vector3 spikePos = specialObjectManager.GetSpikeStrip(i).GetWorldPosition();
                        float currentDistance = Vector3.lengthSqr(driverPos - spikePos);

                        if (currentDistance <= maxPowerupDistanceDamage)
                        {
                            localDriver.ResetFullDamageTimer();
                            break; // No need to check any more spike strips
                        }
                    }
                }

                // Set the AI car's damage
                if (localDriver.GetFullDamageTimer() <= Tweaks.GetAiCollisionDamageTime())
                {
                    // Damage is on while the timer is within the collision-damage window after a
                    // reset. Outside the window, damage is turned off only when the car is in
                    // control, so a slow or spun car keeps damage on.
                    m_HealthComponent.SetDamageEnabled(true);
                }
                else if (m_HealthComponent.GetDamageEnabled() && m_InControl)
                {
                    m_HealthComponent.SetDamageEnabled(false);
                }
            }
        }

        /// <summary>
        /// The default collision handler reports the event as handled; subclasses override it to
        /// react to collisions.
        /// </summary>
        protected virtual bool OnCarCollision(Event event_)
        {
            return true;
        }

        protected void SetIgnoreTraffic(bool ignoreTraffic)
        {
            m_IgnoreTraffic = ignoreTraffic;
        }

        protected bool IsIgnoringTraffic()
        {
            return m_IgnoreTraffic;
        }

        protected void SetIgnoreRacers(bool ignoreRacers)
        {
            m_IgnoreRacers = ignoreRacers;
        }

        protected bool IsIgnoringRacers()
        {
            return m_IgnoreRacers;
        }

        /// <summary>
        /// Also clears any stuck reversal in progress and the accumulated stuck time.
        /// </summary>
        protected void SetCheckIfStuck(bool checkIfStuck)
        {
            // Reset
            m_IsReversing = false;
            m_StuckTimer = 0.0f;

            m_CheckIfStuck = checkIfStuck;
        }

        /// <summary>
        /// The target is scaled by hackCoeffAcc before being stored. GetAccelerationPosition
        /// returns the current interpolated value, not the target.
        /// </summary>
        protected void SetAccelerationPosition(float acceleration)
        {
            m_AccelerateTime.SetTarget(acceleration*hackCoeffAcc);
            m_AccelerateTime.SetRateOfChange(128.0f);
        }

        protected float GetAccelerationPosition()
        {
            return m_AccelerateTime.GetCurrentValue();
        }

        protected void SetBrakePosition(float brakePosition)
        {
            m_BrakeTime.SetTarget(brakePosition);
            m_BrakeTime.SetRateOfChange(128.0f);
        }

        /// <summary>
        /// Updates the stored direction and both assist controllers. Controllers that do not exist
        /// yet pick up m_TargetDirection when OnSetVehicle creates them.
        /// </summary>
        protected void SetTrackDirection(SteeringAssistController.TrackDirection trackDirection)
        {
            m_TargetDirection = trackDirection;
            if (m_SteeringAssistController != null)
            {
                m_SteeringAssistController.SetTrackDirection(trackDirection);
            }
            if (m_BrakeAssistController != null)
            {
                m_BrakeAssistController.SetTrackDirection(trackDirection);
            }
        }

        /// <summary>
        /// Both cars' spline distances are mapped onto the main path, so cars on different branches
        /// can be compared. The signed gap is flipped for backwards travel and turned into a speed
        /// factor by the rubber-banding controller. A positive factor is scaled up when the target
        /// boosts, and acceleration is set to 1 + factor: 0.2 targets 1.2, and -0.3 targets 0.7.
        /// </summary>
        protected virtual void OnUpdateRubberBanding(Timestep timestep)
        {
            RaycastDriver rubberBandingTarget = GetRubberBandingTarget();

            if ((m_TrackPositionComponent.GetPath() != null))
            {
                TrackSplineCoordinate targetSplineCoord = rubberBandingTarget.GetTrackPositionComponent().GetSplineCoordinate();
                float targetDistToNode = targetSplineCoord.GetDistance();

                TrackSplineCoordinate aiSplineCoord = m_TrackPositionComponent.GetSplineCoordinate();
                float aiDistToNode = aiSplineCoord.GetDistance();

                targetDistToNode = rubberBandingTarget.GetTrackPositionComponent().GetPath().MapCurrentPathToMainPath(targetDistToNode);
                aiDistToNode = m_TrackPositionComponent.GetPath().MapCurrentPathToMainPath(aiDistToNode);

                float signedDistance = m_TrackPositionComponent.GetPath().GetSignedDistance(aiDistToNode, targetDistToNode);

                if (GetSteeringAssistController().GetTrackDirection() == SteeringAssistController.TrackDirection.TRACKDIRECTION_Backwards)
                {
                    signedDistance = -signedDistance;
                }

                float maxSpeedFactor = m_RubberBandingController.GetSpeedFactor(signedDistance);
                if( maxSpeedFactor > 0.0f && IsTargetCarBoosting() )
                {
                    maxSpeedFactor *= Tweaks.GetAiRacerRubberBandingBoostingScale();
                }
                float rubberBandingAcceleration = 1.0f + maxSpeedFactor;
                SetAccelerationPosition(rubberBandingAcceleration);
            }
        }

        /// <summary>
        /// Virtual so subclasses can chase a different driver; by default the target is the local
        /// player's driver.
        /// </summary>
        protected virtual RaycastDriver GetRubberBandingTarget()
        {
            return Application.GetApplication().GetRaceLayer().GetRaceComponent().GetLocalDriver();
        }

        protected virtual void SetMaxNitroWaitTime(float maxTime)
        {
            m_NitroWaitTime = maxTime;
        }

        /// <summary>
        /// Nitro needs a powerup manager, an opponent allowed to use it and no nitro already
        /// running. When a nitro run ends, a new random delay is drawn. The delay counts down while
        /// ShouldUpdateNitroTimer allows, and nitro fires once it is negative, the car exceeds the
        /// minimum nitro speed and ShouldUseNitro agrees.
        /// </summary>
        protected virtual void OnUpdateNitro(Timestep timestep)
        {
            if ( m_PowerUpManager != null && !m_OpponentDesc.m_CannotNitro && !IsUsingNitro() )
            {
                if (m_WasUsingNitro)
                {
                    m_NitroTimer = GetTimeUntilNitro();
                    m_WasUsingNitro = false;
                }

                if (ShouldUpdateNitroTimer())
                {
                    m_NitroTimer -= timestep.GetSeconds();
                }
                float speed = m_RaycastCarComponent.GetSpeed();

                // The minimum speed tweak is in km/h and is converted to m/s before the comparison
                // with the car speed.
                if( m_NitroTimer < 0.0f && speed > MathUtilities.KMHtoMS( Tweaks.GetAiMinNitroSpeedKPH() ) && ShouldUseNitro() )
                {
                    // m_WasUsingNitro is set only if activation succeeds, so a refused activation
                    // is retried on later frames while the timer stays negative.
                    if( m_PowerUpManager.ActivatePowerUp( PowerUpID.Nitro ) )
                    {
                        m_WasUsingNitro = true;
                    }
                }
            }
        }

        protected bool IsUsingNitro()
        {
            return m_PowerUpManager.IsPowerUpActive(PowerUpID.Nitro);
        }

        /// <summary>
        /// A null target, or one without an engine component, counts as not boosting. Either nitro
        /// or overdrive counts as boosting.
        /// </summary>
        protected bool IsTargetCarBoosting()
        {
            RaycastDriver target = GetRubberBandingTarget();
            bool isBoosting = false;
            if (target != null)
            {
                EngineComponent engineComp = target.GetRaycastCarComponent().GetEngineComponent();
                if (engineComp != null)
                {
                    isBoosting = engineComp.IsNitroActive() || engineComp.IsOverdriveActive();
                }
            }
            return isBoosting;
        }

        protected virtual bool ShouldUseNitro()
        {
            return true;
        }

        /// <summary>
        /// Uniform between half and all of m_NitroWaitTime; with a wait time of 10 seconds the
        /// result lies between 5 and 10.
        /// </summary>
        protected virtual float GetTimeUntilNitro()
        {
            return (float)(rng.NextDouble() * 0.5f + 0.5f) * m_NitroWaitTime;
        }

        protected virtual bool ShouldUpdateNitroTimer()
        {
            return true;
        }

        protected virtual bool OnUsePowerup()
        {
            // default behaviour
            return false;
        }

        /// <summary>
        /// Uniform between the opponent's minimum and maximum powerup times. With 5 and 15 and a
        /// random draw of 0.3 it returns 8.
        /// </summary>
        protected virtual float GetTimeUntilPowerup()
        {
            return (float)rng.NextDouble() * (m_OpponentDesc.m_PowerupTimerMax - m_OpponentDesc.m_PowerupTimerMin) +
                m_OpponentDesc.m_PowerupTimerMin;
        }

        /// <summary>
        /// Moves the steering target toward a Perlin noise value. The noise amplitude is the
        /// narrower road side times the noise scale, clamped to 80% of each road edge. The target
        /// moves by strength times the gap per second: strength 2, a 1 m gap and a 0.016 s frame
        /// move it 0.032 m. The random starting timer keeps cars from weaving in step.
        /// </summary>
        protected virtual void OnUpdateLateralOffsetNoise(Timestep timestep)
        {
            m_NoiseTimer += Tweaks.GetAISteeringNoiseSpeed() * timestep.GetSeconds();

            TrackSplinePointInfo info = m_TrackPositionComponent.GetSplinePointInfo();
            float roadWidthMin = info.GetRoadWidthMin();
            float roadWidthMax = m_TrackPositionComponent.GetSplinePointInfo().GetRoadWidthMax();
            float minMax = (Math.Min(Math.Abs(roadWidthMin), roadWidthMax)) * Tweaks.GetAISteeringNoiseScale();
            float safetyOffset = 0.8f;

            float noise = PerlinNoise.Noise1(m_NoiseTimer) * minMax;
            noise = math.clamp(noise, roadWidthMin * safetyOffset, roadWidthMax * safetyOffset);

            float lateralOffset = m_SteeringAssistController.GetLateralOffset();
            float diff = noise - lateralOffset;

            float change = Tweaks.GetAISteeringNoiseAligningStrength() * diff * timestep.GetSeconds();

            // Update offset
            m_SteeringAssistController.SetLateralOffset(lateralOffset + change);
        }
        
        /// <summary>
        /// Tests the car's actual lateral offset for the nearest collision. If there is one, it
        /// tries one offset on each side of the obstacle, taking the first clear one, or else the
        /// one whose collision comes latest. The chosen offset is blended in more strongly the
        /// sooner the first collision is due.
        /// </summary>
        protected virtual void OnUpdateCarAvoidance(Timestep timestep)
        {
            float originalOffset = m_TrackPositionComponent.GetSplineCoordinate().GetLateralOffset();

            TrackSplinePointInfo info = m_TrackPositionComponent.GetSplinePointInfo();
            float trackWidthMin = info.GetTrackWidthMin();
            float trackWidthMax = m_TrackPositionComponent.GetSplinePointInfo().GetTrackWidthMax();
            CollisionInfo collisionInfo = new CollisionInfo();

            float scanResolution = 0.5f;
            float bestOffset = m_SteeringAssistController.GetLateralOffset();
            float longestTimeToCollision = 0.0f;

            // Add an offset so that we try and avoid the objects, not just get to their lateral offset
            if (GetNearestCollisionForOffset(originalOffset, ref collisionInfo))
            {
                // Clearance from the obstacle centre is its radius plus the car width plus one
                // scan step; radius 1 gives 2.75. This value and collisionOffset are kept in
                // locals because collisionInfo is overwritten by the later calls.
                float minimumOffset = collisionInfo.radius + CAR_WIDTH + scanResolution;
                float firstCollisionTime = collisionInfo.time;
                longestTimeToCollision = collisionInfo.time;

                float collisionOffset = collisionInfo.offset;

                const int pathsToCheck = 2; // Left + Right

                // Tries first the side of the obstacle the car is already on. A car below the
                // obstacle offset tries the negative side first; equal offsets try the positive
                // side first.
                float leftOrRight = 1.0f;
                if (originalOffset < collisionOffset)
                    leftOrRight = -1.0f;

                for (int i = 0; i < pathsToCheck; ++i)
                {
                    float offset = collisionOffset + minimumOffset * leftOrRight;

                    // Candidates outside the track width are skipped, but the side is still
                    // flipped. If neither side collides later than the first collision, bestOffset
                    // stays at the steering controller's current offset.
                    if (offset > trackWidthMin && offset < trackWidthMax)
                    {
                        if (GetNearestCollisionForOffset(offset, ref collisionInfo))
                        {
                            // Check if we found a larger timeToCollision, store it
                            if (collisionInfo.time > longestTimeToCollision)
                            {
                                longestTimeToCollision = collisionInfo.time;
                                bestOffset = offset;
                            }
                        }
                        else // No collision here, use it
                        {
                            longestTimeToCollision = float.MaxValue; // Just so that we can derive the proper time weighting after
                            bestOffset = offset;
                            break; // Found a valid offset, exit loop
                        }
                    }
                    leftOrRight *= -1.0f; // Try the other direction next
                }

                float maxLookAheadTime = Tweaks.GetAiCollisionLookAheadTime();
                float minLookAheadTime = 0.2f;
                float weight = 1.0f;
                if( firstCollisionTime > maxLookAheadTime)
                {
                    weight = 0.0f;
                }
                else
                {
                    // Weight is 1 for collisions within 0.2 s and falls linearly to 0 at the
                    // look-ahead time. For example, with a 1.2 s look-ahead, a collision in 0.7 s
                    // gives weight 0.5, which puts the target halfway between the original and
                    // best offsets.
                    weight = 1.0f - math.clamp((firstCollisionTime - minLookAheadTime) / (maxLookAheadTime - minLookAheadTime), 0.0f, 1.0f);
                }

                float adjustedOffset = MathUtilities.Lerp(weight, originalOffset, bestOffset);
                m_SteeringAssistController.SetLateralOffset(adjustedOffset); 
            }
        }

        /// <summary>
        /// Heads for the outer edge on the side the car is already on, using the wider of the track
        /// and road bounds. Until the car is within 2 m of that edge, it accelerates, sets the
        /// brake-assist target speed to 40 and steers to the edge. Once within 2 m, it sets full
        /// brake and zero throttle and reverse, and marks the car pulled over, which ends AI
        /// control in OnUpdate.
        /// </summary>
        protected virtual void OnUpdatePullOver(Timestep timestep)
        {
            TrackSplineCoordinate trackSplineCoordinate = m_TrackPositionComponent.GetSplineCoordinate();
            TrackSplinePointInfo info = m_TrackPositionComponent.GetSplinePointInfo();

            float lateralOffset = trackSplineCoordinate.GetLateralOffset();
            float lateralDestination = 0.0f;

            bool stopTime = false;
            float inBetween = 2.0f;

            float leftHandSide = Math.Min(info.GetTrackWidthMin(), info.GetRoadWidthMin());
            float rightHandSide = Math.Max(info.GetTrackWidthMax(), info.GetRoadWidthMax());

            if (lateralOffset < 0.0f) // Left hand side
            {
                lateralDestination = leftHandSide;
                // Example: with a left edge of -6, an offset of -4.5 is inside -4 and stops the
                // car, while -3.5 keeps driving. An offset of exactly 0 counts as the right-hand
                // side.
                if (lateralOffset < leftHandSide + inBetween)
                {
                    stopTime = true;
                }
            }
            else // Right hand side
            {
                lateralDestination = rightHandSide;
                if (lateralOffset > rightHandSide - inBetween)
                {
                    stopTime = true;
                }
            }

            if (stopTime)
            {
                m_AccelerateTime.SetTarget(0.0f);
                m_BrakeTime.SetTarget(1.0f);
                m_ReverseTime.SetTarget(0.0f);

                m_HasPulledOver = true;
            }
            else
            {
                m_AccelerateTime.SetTarget(1.0f*hackCoeffAcc);
                m_BrakeAssistController.SetTargetSpeed(40.0f);

                m_SteeringAssistController.SetLateralOffset(lateralDestination);
            }

        }

        /// <summary>
        /// Combines the traffic and racer searches for one lateral offset. Time is reset to
        /// MaxValue first. Traffic is searched first and writes its result unconditionally, while
        /// the racer search replaces a result only when its own hit is earlier, so the earliest hit
        /// wins. Returns true if either search found something.
        /// </summary>
        protected bool GetNearestCollisionForOffset(float lateralOffset, ref CollisionInfo outCollisionInfo)
        {
            bool foundAnything = false;

            outCollisionInfo.time = float.MaxValue;

            if (!m_IgnoreTraffic)
            {
                foundAnything |= GetNearestTrafficCollisionForOffset(lateralOffset, ref outCollisionInfo);
            }

            if (!m_IgnoreRacers)
            {
                foundAnything |= GetNearestRacerCollisionForOffset(lateralOffset, ref outCollisionInfo);
            }

            return foundAnything;
        }

        /// <summary>
        /// Scans traffic ahead of the car within the track width. It returns the earliest closing
        /// time under 5 s among drivers whose lateral offset is within their radius plus CAR_WIDTH
        /// of the tested offset.
        /// </summary>
        protected bool GetNearestTrafficCollisionForOffset(float lateralOffset, ref CollisionInfo outCollisionInfo)
        {
            if (m_TrafficManager == null)
            {
                return false;
            }

            float trackWidthMin = m_TrackPositionComponent.GetSplinePointInfo().GetTrackWidthMin();
            float trackWidthMax = m_TrackPositionComponent.GetSplinePointInfo().GetTrackWidthMax();

            List<TrafficDriver> drivers = m_TrafficManager.GetTrafficDrivers();
            Vector3 carPos = m_TrackPositionComponent.GetActorUnsafe().GetTransformComponent().GetWorldPosition();
            Vector3 trackTangent = m_TrackPositionComponent.GetSplinePointInfo().GetTangent();
            if (m_SteeringAssistController.GetTrackDirection() == SteeringAssistController.TrackDirection.TRACKDIRECTION_Backwards)
            {
                trackTangent = -trackTangent;
            }
            Vector3 trackNormal = m_TrackPositionComponent.GetSplinePointInfo().GetNormal();
            TrafficDriver hitDriver = null;
            float timeOfImpact = 5.0f;
            foreach (TrafficDriver driver in drivers)
            {

                Vector3 otherPos = driver.GetTransformComponent().GetWorldPosition();

                // Forward distance along the travel-direction tangent; negative means behind.
                float dot = Vector3.dot(trackTangent, otherPos - carPos);

                // Ignore drivers behind us
                if (dot < 0.0f)
                {
                    continue;
                }

                // Sideways distance along the track normal, compared with the track width bounds.
                float pointOnLine = Vector3.dot(trackNormal, otherPos - carPos);

                // Make sure the target is somewhat on the track
                if (pointOnLine < trackWidthMin || pointOnLine > trackWidthMax)
                {
                    continue;
                }

                float speed = m_RaycastCarComponent.GetSpeed();

                float otherSpeed = driver.GetSpeed();

                if (m_TrackPositionComponent.GetDirection() != driver.GetDirection())
                {
                    otherSpeed = -otherSpeed; // Negative speed if going in opposite directions
                }

                // Closing speed. Traffic moving away or at the same speed is skipped, which also
                // rules out a division by zero below.
                float diffSpeed = speed - otherSpeed;

                if (diffSpeed <= 0.0f)
                {
                    continue;
                }

                // Example: traffic 20 m ahead, with this car at 30 and the traffic at 20 in the
                // same direction, gives 20 / 10 = 2 s.
                float timeToIntersection = dot / diffSpeed;
                float diffLateralOffset = Math.Abs(driver.GetOffset() - lateralOffset);

                bool timeIsValid = timeToIntersection < timeOfImpact;
                bool inRange = diffLateralOffset < driver.GetRadius() + CAR_WIDTH;

                if (timeIsValid)
                {
                    if (inRange)
                    {
                        hitDriver = driver;
                        timeOfImpact = timeToIntersection;
                    }
                }

            }

            // Only the earliest in-range hit is reported; its speed is the raw traffic speed,
            // without the direction sign.
            if (hitDriver != null)
            {
                outCollisionInfo.radius = hitDriver.GetRadius();
                outCollisionInfo.offset = hitDriver.GetOffset();
                outCollisionInfo.speed = hitDriver.GetSpeed();
                outCollisionInfo.time = timeOfImpact;
                return true;
            }
            return false;

        }

        /// <summary>
        /// Sweeps this car, placed at the tested lateral offset on the spline with its own
        /// rotation, against every other enabled racer. Both use oriented boxes of CAR_SIZE and
        /// velocities scaled by the look-ahead time. Heights and vertical velocity are zeroed so
        /// the test is flat.
        /// </summary>
        protected bool GetNearestRacerCollisionForOffset(float lateralOffset, ref CollisionInfo outCollisionInfo)
        {
            Actor carActor = m_Vehicle;

            List<Driver> drivers = Application.GetApplication().GetRaceLayer().GetRaceComponent().GetDrivers();

            float lookAheadTime = Tweaks.GetAiCollisionLookAheadTime();
            Vector3 carVelocity = m_RaycastCarComponent.GetRigidBodyComponent().GetLinearVelocity() * lookAheadTime;

            TrackSplineCoordinate trackSplineCoordinate = new TrackSplineCoordinate(m_TrackPositionComponent.GetSplineCoordinate());
            trackSplineCoordinate.SetLateralOffset(lateralOffset);

            TrackSplinePointInfo info = m_TrackPositionComponent.GetPath().GetSplinePointInfo(trackSplineCoordinate);
            Vector3 trackPos = info.GetPosition();

            Vector3 trackTangent = info.GetTangent();
            if (m_SteeringAssistController.GetTrackDirection() == SteeringAssistController.TrackDirection.TRACKDIRECTION_Backwards)
            {
                trackTangent = -trackTangent;
            }
            trackPos.mY = 0.0f;
            carVelocity.mY = 0.0f;

            Matrix4 carMatrix = carActor.GetTransformComponent().GetWorldTransform();
            Transform3 carTransform = new Transform3(carMatrix.getUpper3x3(), trackPos);

            bool foundParty = false;

            foreach (Driver curDriver in drivers)
            {
                if( !curDriver.IsEnabled() )
                {
                    continue;
                }

                Actor otherCarActor = curDriver.GetVehicleActor();

                if (otherCarActor == m_RaycastCarComponent.GetActorUnsafe())
                {
                    continue;
                }

                TrackPositionComponent trackPosition = curDriver.GetTrackPositionComponent();
                RigidBodyComponent rigidBodyComponent = curDriver.GetRigidBodyComponent();

                Vector3 otherCarVelocity = rigidBodyComponent.GetLinearVelocity() * lookAheadTime;

                Vector3 otherCarPos = otherCarActor.GetTransformComponent().GetWorldPosition();
                Vector3 otherCarLook = -otherCarActor.GetTransformComponent().GetWorldTransform().mCol2.getXYZ();
                Vector3 otherCarOrthogonal = otherCarActor.GetTransformComponent().GetWorldTransform().mCol0.getXYZ();

                otherCarVelocity.mY = 0.0f;

                otherCarPos.mY = 0.0f;

                otherCarLook.mY = 0.0f;
                otherCarOrthogonal.mY = 0.0f;
                otherCarLook = Vector3.normalize(otherCarLook);
                otherCarOrthogonal = Vector3.normalize(otherCarOrthogonal);

                Matrix4 otherCarMatrix = otherCarActor.GetTransformComponent().GetWorldTransform();
                Transform3 otherCarTransform = new Transform3(otherCarMatrix.getUpper3x3(), otherCarPos);


                // Check if the other car is in front (dot product > 0);
                bool otherCarInFront = Vector3.dot(otherCarPos - trackPos, otherCarLook) > 0.0f;

                // The other car counts as ahead only when the tested point lies behind it along
                // the other car's own heading.
                float timeToIntersection = float.MaxValue;

                if (otherCarInFront &&
                    SweptOBBCollisionAlgorithm.CalculateTimeOfImpact(CAR_SIZE * 0.5f, carTransform, carVelocity,
                                                                     CAR_SIZE * 0.5f, otherCarTransform, otherCarVelocity,
                                                                     ref timeToIntersection))
                {
                    if (timeToIntersection < outCollisionInfo.time)
                    {
                        // Offset and speed describe the other racer. The radius is the full
                        // CAR_SIZE width, 2.0, and the speed divides the look-ahead scaling back
                        // out.
                        outCollisionInfo.offset = trackPosition.GetSplineOffset();
                        outCollisionInfo.radius = CAR_SIZE.mX;
                        outCollisionInfo.speed = Vector3.length(otherCarVelocity / lookAheadTime);
                        outCollisionInfo.time = timeToIntersection;

                        foundParty = true;
                    }
                }
            }

            return foundParty;
        }
        
        protected BrakeAssistController GetBrakeAssistController()
        {
            return m_BrakeAssistController;
        }

        protected RaycastCarComponent GetRaycastCarComponent()
        {
            return m_RaycastCarComponent;
        }

        /// <summary>
        /// Turns the car 180 degrees about its vertical axis and stops its spin. It halves the
        /// linear velocity without changing the velocity's direction, swaps the steering
        /// controller's travel direction and cancels nitro.
        /// </summary>
        protected void DoInstantTurn()
        {
            RigidBodyComponent rigidBodyComponent = m_RaycastCarComponent.GetRigidBodyComponent();
            Quat rotation = rigidBodyComponent.GetRotation();
            Quat addedRotation = Quat.rotationY((float)Math.PI);
            Quat newRotation = rotation * addedRotation;
            rigidBodyComponent.SetRotation(newRotation);
            rigidBodyComponent.SetAngularVelocity(new Vector3(0.0f));
            rigidBodyComponent.SetLinearVelocity(rigidBodyComponent.GetLinearVelocity() * 0.5f);

            if (m_SteeringAssistController.GetTrackDirection() == SteeringAssistController.TrackDirection.TRACKDIRECTION_Forwards)
            {
                m_SteeringAssistController.SetTrackDirection(SteeringAssistController.TrackDirection.TRACKDIRECTION_Backwards);
            }
            else
            {
                m_SteeringAssistController.SetTrackDirection(SteeringAssistController.TrackDirection.TRACKDIRECTION_Forwards);
            }

            if (m_PowerUpManager != null)
            {
                m_PowerUpManager.DeactivatePowerUp(PowerUpID.Nitro);
            }
        }

        /// <summary>
        /// For each car, checks whether it faces against its own track tangent; returns true when
        /// both cars do or neither does.
        /// </summary>
        protected bool IsGoingSameDirectionAsDriver(RaycastDriver driver)
        {
            Vector3 otherCarLook = -driver.GetVehicleActor().GetTransformComponent().GetWorldTransform().mCol2.getXYZ();
            Vector3 otherTrackTangent = driver.GetTrackPositionComponent().GetSplinePointInfo().GetTangent();
            float otherDot = Vector3.dot(otherCarLook, otherTrackTangent);

            Vector3 ourCarLook = -m_Vehicle.GetTransformComponent().GetWorldTransform().mCol2.getXYZ();
            Vector3 ourTrackTangent = GetTrackPositionComponent().GetSplinePointInfo().GetTangent();
            float ourDot = Vector3.dot(ourCarLook, ourTrackTangent);

            return (otherDot < 0.0f) == (ourDot < 0.0f);
        }

        protected virtual void OnUpdateEventLogicPreTraffic(Timestep timestep)
        {
            // default behaviour: don't do anyty
        }

        protected virtual void OnUpdateEventLogicPostTraffic(Timestep timestep)
        {
            // default behaviour: don't do anyty
        }

        /// <summary>
        /// Stuck time accumulates while the car is nearly stopped but brake assist wants more than
        /// the stuck speed. Past the stuck threshold, active nitro is cancelled. The car reverses
        /// if that cancellation succeeds or if neither nitro nor overdrive was running, and
        /// m_StuckTimer is reused as the reverse countdown. Active overdrive blocks reversing, so
        /// the check repeats every frame until it ends.
        /// </summary>
        protected void OnUpdateStuckAction(Timestep timestep)
        {
            // Car has been disabled for stuck actions
            if (!m_CheckIfStuck)
            {
                return;
            }

            // If you're reversing because stuck now
            if (m_IsReversing)
            {
                m_StuckTimer -= timestep.GetSeconds();
                if (m_StuckTimer <= 0.0f)
                {
                    m_IsReversing = false;
                    m_ReverseTime.SetTarget(0.0f);
                    m_ReverseTime.SetRateOfChange(128.0f);
                }

                return;
            }

            float speed = m_RaycastCarComponent.GetSpeed();
            // The -0.1 lower bound excludes a car already rolling backwards. Requiring brake
            // assist's target above the stuck speed means a car whose brake assist targets a low
            // speed is not counted as stuck.
            if (speed > -0.1f && speed < Tweaks.GetAiMinStuckSpeed() && m_BrakeAssistController.GetTargetSpeed() > Tweaks.GetAiMinStuckSpeed())
            {
                m_StuckTimer += timestep.GetSeconds();

                if (m_StuckTimer > Tweaks.GetAiStuckTimer())
                {
                    // If you're using nitro (or powerup), first step is to cancel those
                    bool wentThroughCrappyFallBack = true;
                    if (m_PowerUpManager != null)
                    {
                        if (m_PowerUpManager.IsPowerUpActive(PowerUpID.Nitro))
                        {
                            // If deactivation fails, there is no reverse this frame; the timer
                            // stays above the threshold, so the check runs again next frame.
                            wentThroughCrappyFallBack = m_PowerUpManager.DeactivatePowerUp(PowerUpID.Nitro);
                        }
                        else if (m_PowerUpManager.IsPowerUpActive(PowerUpID.Overdrive))
                        {
                            // Can't turn off overdrive, let the player go through that ;) Win for us...
                            wentThroughCrappyFallBack = false;
                        }
                    }

                    // Now check if we had to get to the crappy fall back
                    // this means we are reversing for X seconds
                    if (wentThroughCrappyFallBack)
                    {
                        m_ReverseTime.SetTarget(1.0f);
                        m_ReverseTime.SetRateOfChange(128.0f);
                        m_StuckTimer = Tweaks.GetAiStuckReverseTimer();
                        // A new nitro delay is drawn, so the nitro countdown starts over when
                        // reversing begins.
                        m_NitroTimer = GetTimeUntilNitro();
                        m_IsReversing = true;
                    }
                }
            }
            else
            {
                m_StuckTimer = 0.0f;
            }
        }

        /// <summary>
        /// When the car enters a new path node with more than one successor in the travel
        /// direction, this finds the main and an alternative branch. It projects the alternative's
        /// end node position minus the main one's onto the main track normal and stores the side as
        /// -1 or +1. Afterwards, every frame pushes the steering target toward that side at 5 per
        /// second (about 0.083 in a 60 Hz frame).
        /// </summary>
        protected void OnUpdateBranchPrediction(Timestep timestep)
        {
            if (m_TrackPositionComponent.GetPathNodeComponent() != null && m_TrackPositionComponent.GetPathNodeComponent() != m_PreviousPathNode)
            {
                // We're in a new path node. We need to examine which is the branch path and what is the main path
                m_BranchPredictionRoadSide = 0; // Reset
                m_PreviousPathNode = m_TrackPositionComponent.GetPathNodeComponent();

                // NOTE:We don't do anything about alternative paths here
                bool goingForward = m_SteeringAssistController.GetTrackDirection() == SteeringAssistController.TrackDirection.TRACKDIRECTION_Forwards;

                // Forward travel examines the next nodes and backward travel the previous ones.
                // With several alternative paths, only the last one seen is used.
                List<PathNodeComponent> nodeToExamine = goingForward ? m_PreviousPathNode.GetNextNodeList() : m_PreviousPathNode.GetPreviousNodeList();
                if (nodeToExamine.Count > 1)
                {
                    TrackSplineNode mainTrackNode = null;
                    TrackSplineNode alternativeTrackNode = null;
                    TrackSplineComponent mainSpline = null;
                    TrackSplineComponent alternativeSpline = null;
                    bool isNode0ANode1B = false;

                    foreach (PathNodeComponent node in nodeToExamine)
                    {
                        PathComponent path = node.GetPath();
                        if (path != path.GetMainPath()) // this is not a main path
                        {
                            alternativeSpline = node.GetSpline();
                            if (goingForward)
                            {
                                // Going forward, the branch's last spline node is used; going
                                // backward, its first.
                                alternativeTrackNode = alternativeSpline.GetNodes()[alternativeSpline.GetNodes().Length - 1].m_Node;
                            }
                            else
                            {
                                alternativeTrackNode = alternativeSpline.GetNodes()[0].m_Node;
                            }

                            // Determining if the alternative node is actually a0 (should be a0,b1 if it isn't)
                            // Situation   | Backward | Forward
                            //  a0 --> b1  |    + D   |   - D
                            //  b1 --> a0  |    - D   |   + D
                            float lengthBetweenNodes = path.GetEndMainPathDistance() - path.GetStartMainPathDistance();

                            if (path.GetLength() < lengthBetweenNodes) // a1 --> b0
                            {
                                isNode0ANode1B = true;
                            }
                            else  //a0 -> b1
                            {
                                isNode0ANode1B = false;
                            }
                        }
                        else
                        {
                            mainSpline = node.GetSpline();
                            if (goingForward)
                            {
                                mainTrackNode = mainSpline.GetNodes()[mainSpline.GetNodes().Length - 1].m_Node;
                            }
                            else
                            {
                                mainTrackNode = mainSpline.GetNodes()[0].m_Node;
                            }
                        }
                    }
                    if (mainTrackNode != null && alternativeTrackNode != null)
                    {
                        Vector3 desiredDirection = alternativeTrackNode.GetPosition() - mainTrackNode.GetPosition();
                        Vector3 trackNormal = TrackSplineComponent.getNormalFromTangent(mainTrackNode.GetTangent());
                        
                        // Corner case triggers if a main track node and alternative branch node are at the same position
                        if (Vector3.length(desiredDirection) < 0.01f)
                        {
                            // Get another sample of the path more deeply inside the path to find the branch
                            TrackSplinePointInfo mainInfo = mainSpline.CalculateSplineInfo(new TrackSplineCoordinate(mainSpline.GetLength() * 0.5f, 0.0f));
                            TrackSplinePointInfo alternativeInfo = alternativeSpline.CalculateSplineInfo(new TrackSplineCoordinate(alternativeSpline.GetLength() * 0.5f, 0.0f));

                            desiredDirection = alternativeInfo.GetPosition() - mainInfo.GetPosition();
                            trackNormal = mainInfo.GetNormal();
                        }

                        // A negative projection on the main normal gives side -1, otherwise +1.
                        // The sign is then inverted when isNode0ANode1B is false.
                        if (Vector3.dot(trackNormal, desiredDirection) < 0.0f)
                        {
                            m_BranchPredictionRoadSide = -1;
                        }
                        else
                        {
                            m_BranchPredictionRoadSide = 1;
                        }

                        if (!isNode0ANode1B) // We have to invert it
                        {
                            m_BranchPredictionRoadSide = -m_BranchPredictionRoadSide;
                        }
                    }
                }
            }

            if (m_BranchPredictionRoadSide != 0)
            {
                float lateralOffset = m_TrackPositionComponent.GetSplineCoordinate().GetLateralOffset();
                float amount = 5.0f * timestep.GetSeconds();

                // The limits use the car's actual offset, not the steering target, so the push
                // stops once the car itself is 2 m or more out on that side.
                if (m_BranchPredictionRoadSide > 0 && lateralOffset < 2.0f) // Right
                {
                    m_SteeringAssistController.SetLateralOffset(m_SteeringAssistController.GetLateralOffset() + amount);
                }
                else if (m_BranchPredictionRoadSide < 0 && lateralOffset > -2.0f) // Left
                {
                    m_SteeringAssistController.SetLateralOffset(m_SteeringAssistController.GetLateralOffset() - amount);
                }
            }
        }

        /// <summary>
        /// Does nothing until a vehicle is set; SetOpponentDescription is called again from
        /// OnSetVehicle to apply it.
        /// </summary>
        private void SetSpeedScale(float speedScale)
        {
            if (m_RaycastCarComponent != null)
            {
                m_RaycastCarComponent.GetEngineComponent().SetSpeedScale(speedScale);
            }
        }

        /// <summary>
        /// Full car dimensions. They are halved as box extents in the racer sweep, and the X width
        /// is used as the racer collision radius.
        /// </summary>
        public static Vector3 CAR_SIZE = new Vector3(2.0f, 1.13f, 4.65f);

        /// <summary>
        /// Shared by all AI controllers for nitro and powerup delays.
        /// </summary>
        private static Random rng = new Random();

        /// <summary>
        /// Result of a collision search: time until impact, the obstacle's lateral offset and
        /// radius, and its speed.
        /// </summary>
        public struct CollisionInfo
        {
            public float time;
            public float offset;
            public float radius;
            public float speed;
        }

        /// <summary>
        /// Default description until SetOpponentDescription supplies the real one; OnSetVehicle
        /// applies whichever is current.
        /// </summary>
        private OpponentsComponent.OpponentDescription m_OpponentDesc = new OpponentsComponent.OpponentDescription();

        private RubberBandingController m_RubberBandingController = new RubberBandingController();
        // Callbacks
        private EventDispatch.DispathEventToTypeCallback OnCarCollisionDelegate;

        /// <summary>
        /// Lateral clearance added to obstacle radii in the avoidance and traffic range checks.
        /// </summary>
        public const float CAR_WIDTH = 1.25f;

        // Components
        private Interpolated m_AccelerateTime;
        /// <summary>
        /// Brake pedal value; while it is above zero, the brake-assist output is not used.
        /// </summary>
        private Interpolated m_BrakeTime;
        private Interpolated m_HandBrakeTime;
        /// <summary>
        /// Reverse value, driven to 1 while backing out of a stuck position.
        /// </summary>
        private Interpolated m_ReverseTime;
        /// <summary>
        /// Set by ForceBrakes and cleared only by Reset. While set, OnUpdate writes full brake and
        /// handbrake even when the controller is inactive.
        /// </summary>
        private bool m_ForceBraking;
        private float m_Difficulty;
        private float m_CorneringSpeedScale;
        private RaycastCarComponent m_RaycastCarComponent;
        private TrackPositionComponent m_TrackPositionComponent;
        private BrakeAssistController m_BrakeAssistController;
        private SteeringAssistController m_SteeringAssistController;
        private TrafficManager m_TrafficManager;
        private HealthComponent m_HealthComponent;
        private float m_NitroWaitTime = 0.0f;
        /// <summary>
        /// Counts down to the next nitro use; nitro may fire once it is negative.
        /// </summary>
        private float m_NitroTimer = 0.0f;
        private bool m_WasUsingNitro = false;
        private float m_PowerupTimer = 0.0f;
        /// <summary>
        /// True until the first on-track update seeds the steering lateral offset; set again
        /// whenever a vehicle is set.
        /// </summary>
        private bool m_FirstUpdate = true;
        private float m_OldGripFactor = 0.0f;
        private float m_OldRollDamping = 0.0f;
        private bool m_CutsceneMode;
        private bool m_CheckIfStuck;
        /// <summary>
        /// Counts up while the car is stuck, then is reused as the countdown of the reverse
        /// manoeuvre.
        /// </summary>
        private float m_StuckTimer;
        private bool m_IsReversing;
        /// <summary>
        /// Travel direction given to the assist controllers when they are created; also updated
        /// when the car flips direction.
        /// </summary>
        private SteeringAssistController.TrackDirection m_TargetDirection;
        private bool m_CanChangeDirection;
        private bool m_IgnoreTraffic;
        private bool m_IgnoreRacers;
        private bool m_DoPullOver;
        /// <summary>
        /// Set once the car reaches the roadside. From then on, OnUpdate leaves it braking and
        /// skips steering.
        /// </summary>
        private bool m_HasPulledOver;
        private bool m_BranchPredictionEnabled = false;
        /// <summary>
        /// Side of the predicted branch: -1, +1, or 0 for none. Kept until the next path node is
        /// entered.
        /// </summary>
        private int m_BranchPredictionRoadSide = 0;
        // Branch Prediciton History
        private PathNodeComponent m_PreviousPathNode = null;

        /// <summary>
        /// Perlin noise input; starts at a random value in the constructor and advances with time.
        /// </summary>
        private float m_NoiseTimer;
    }
}
