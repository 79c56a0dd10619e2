/*
 * Runs a single-player checkpoint race: it loads cinematic and result states, orders them intro,
 * in-race, outro, result, and follows the local driver along the track's main path. LoadData
 * builds the states during deserialization. Initialize loads the driver, wires the state callbacks
 * and sets the start line, and SetCheckLineList, which needs the start line, works out race
 * direction and end distance and creates the checkpoint meshes. Each fixed update, InRaceCallback
 * records the driver's previous and current main-path distance. Wrong-way detection, start-line
 * and reset-line crossings, and progress fractions are all worked out from those two values, with
 * wrap-around handled on looped tracks.
 */
using System;
using System.Collections.Generic;


using cynovik.componentsold;


using cynovik.debug;
using cynovik.app;


using sydaro.car;
using sydaro.gamedata.CareerType;
using sydaro.event_.description;
using sydaro.event_.state;
using sydaro.event_.Rating;

using sydaro.powerups;
using sydaro.multiplayer;
using sydaro.GameEvent;
using sydaro.track;
using sydaro.layers;
using sydaro.queries;
using sydaro.ui;
using sydaro.debug;


namespace sydaro.event_
{
    public class CheckpointRaceComponent : RaceComponent
    {
        public CheckpointRaceComponent()
            :base()
        {
            // Cleared so GetLocalDriverPercentComplete reports real progress until a backwards
            // start-line crossing sets it.
            m_CrossedStartBackwards = false;
        }

        /* static methods */
        public static ComponentType Type()
        {
            // Returns the static registration, which ties the type name to RaceComponent as parent
            // and to Create and Deserialize as factories.
            return result;
        }

        /* virtual methods */
        public override ComponentType GetType()
        {
            return Type();
        }

        public static Component Create()
        {
            return new CheckpointRaceComponent();
        }

        /// <summary>
        /// The in-race state is always a fresh placeholder. The intro and both outros are read from
        /// the "IntroState", "PlayerWinOutroState" and "PlayerLoseOutroState" objects, each with a
        /// placeholder fallback, and the result state is always a placeholder. This must run before
        /// Initialize, which attaches callbacks to every one of these states.
        /// </summary>
        public void LoadData(cynovik.serialization.Object object_, ISceneLookup sceneDeserializer)
        {
            // Create a set of placeholder states
            RaceStateComponent placeholderState = this.CreatePlaceholderState<InRaceStateComponent>();

            // Set the default states
            SetInRaceState(placeholderState);

            // Intro State
            CinematicStateComponent introState = this.GetRaceStateFromDatabase<CinematicStateComponent>(
                object_.GetObject("IntroState"),
                sceneDeserializer,
                CinematicStateComponent.Type());

            if (introState == null)
            {
                introState = this.CreatePlaceholderState<CinematicStateComponent>();
            }

            SetIntroState(introState);
            SetupIntroToShowEventDescription();


            // Winning Outro State
            m_WinOutroState = this.GetRaceStateFromDatabase<CinematicStateComponent>(
                object_.GetObject("PlayerWinOutroState"),
                sceneDeserializer,
                CinematicStateComponent.Type());

            if (m_WinOutroState == null)
            {
                m_WinOutroState = this.CreatePlaceholderState<CinematicStateComponent>();
                // Only fallback outros are pointed at the racer; loaded outros keep whatever
                // target their data gives.
                m_WinOutroState.SetTarget(CinematicTarget.TARGET_RACER);
            }


            // Losing Outro State
            m_LoseOutroState = this.GetRaceStateFromDatabase<CinematicStateComponent>(
                     object_.GetObject("PlayerLoseOutroState"),
                     sceneDeserializer,
                     CinematicStateComponent.Type());

            if (m_LoseOutroState == null)
            {
                m_LoseOutroState = this.CreatePlaceholderState<CinematicStateComponent>();
                m_LoseOutroState.SetTarget(CinematicTarget.TARGET_RACER);
            }

            // Result State
            m_ResultState = this.CreatePlaceholderState<ResultStateComponent>();
        }

        public static void Deserialize(
            Component component, cynovik.serialization.Object object_, SceneDeserializer sceneDeserializer)
        {

            // Base race data is read first, then this class's states are built on the same object.
            // The as cast relies on the registration's Create producing this type.
            RaceComponent.Deserialize(component, object_, sceneDeserializer);

            CheckpointRaceComponent checkpointRaceComponent = component as CheckpointRaceComponent;
            checkpointRaceComponent.LoadData(object_, sceneDeserializer);
        }

        public override void Initialize(EventLoaderTask loader)
        {
            // Drivers are loaded first so that base.Initialize and the InitializeCinematic calls
            // below can use GetLocalDriver.
            LoadDrivers(loader);

            base.Initialize(loader);

            GetIntroState().SetOnCompleteCallback(OnIntroComplete);
            m_WinOutroState.SetOnCompleteCallback(OnOutroComplete);
            m_LoseOutroState.SetOnCompleteCallback(OnOutroComplete);
            GetInRaceState().SetOnFixedUpdateCallback(InRaceCallback);
            m_ResultState.SetOnCompleteCallback(OnResultStateComplete);

            // The intro is only queued here; it becomes current when the state machine advances,
            // through OnStartRace.
            SetNextState(GetIntroState());

            CheckpointRaceDescriptionComponent descriptionComponent = loader.GetRaceDescription().GetActorUnsafe().GetComponent<CheckpointRaceDescriptionComponent>
                (CheckpointRaceDescriptionComponent.Type());

            CheckLineComponent checkLine = loader.GetNFSScene().GetCheckLine(descriptionComponent.GetStartLineName());
            // The start line must be set before InitializeCinematic, which reads m_StartLine.
            // SetCheckLineList also needs it.
            SetStartLine(checkLine);

            InitializeCinematic(GetIntroState());
            InitializeCinematic(m_WinOutroState);
            InitializeCinematic(m_LoseOutroState);

            // m_Reversed is cleared here; SetCheckLineList is the only place that sets it to true.
            m_Reversed = false;
        }

        public override void InitializeMultiplayer(EventLoaderTask loader)
        {
            base.InitializeMultiplayer(loader);
        }

        public RaycastDriver GetDriver()
        {
            return this.GetLocalDriver();
        }

        public void ResetDriver(RaycastDriver driver)
        {
            // Copies the start line's spline point and faces the car along its tangent, negated on
            // reversed races. Velocity is then zeroed, and the track position is refreshed from
            // the new transform so the next track distance read matches the teleported car.
            m_StartPointInfo = new TrackSplinePointInfo(m_StartLine.GetTrackFixedPositionComponent().GetSplinePointInfo());
            if (IsReversed())
            {
                driver.SetCarToFaceDown(-m_StartPointInfo.GetTangent());
            }
            else
            {
                driver.SetCarToFaceDown(m_StartPointInfo.GetTangent());
            }

            driver.SetCarPosition(m_StartPointInfo.GetPosition());
            driver.SetCarVelocity(new Vectormath.Aos.Vector3(0.0f, 0.0f, 0.0f));
            driver.GetTrackPositionComponent().UpdateFromTransformComponent();
        }


        public override void PrepareMultiplayerUpdate(RaceUpdate raceState)
        {
        }

        public override void ApplyMultiplayerUpdate(RaceUpdate raceState, cynovik.Timestep delta)
        {

        }

        /// <summary>
        /// Only the local driver, and only while on track during the race, can be going the wrong
        /// way. Of the raw delta and the delta shifted by plus or minus one main-path length, the
        /// one with the smallest magnitude is used, which absorbs the loop seam. For example, with
        /// a total of 1000, previous 990 and current 10, the raw delta is -980 and the shifted one
        /// is 20, so 20 is kept. On a forward race only a negative delta is wrong; a zero delta
        /// never is.
        /// </summary>
        public override bool DriverGoingWrongWay(Driver driver)
        {
            if (IsInRace() == false)
            {
                return false;
            }

            if (driver == GetLocalDriver())
            {
                if (driver.GetTrackPositionComponent().IsOnTrack())
                {
                    float distance1 = (m_LocalDriverCurrentPosition - m_LocalDriverPreviousPosition);
                    float distance2 = (m_LocalDriverCurrentPosition + m_MainPathTotalSize - m_LocalDriverPreviousPosition);

                    if (Math.Abs(distance2) < Math.Abs(distance1))
                    {
                        distance1 = distance2;
                    }

                    distance2 = (m_LocalDriverCurrentPosition - m_MainPathTotalSize - m_LocalDriverPreviousPosition);
                    if (Math.Abs(distance2) < Math.Abs(distance1))
                    {
                        distance1 = distance2;
                    }

                    if (m_Reversed)
                    {
                        return distance1 > 0.0f;
                    }
                    else
                    {
                        return distance1 < 0.0f;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Counts mesh map entries, one per checkline including the finish line.
        /// </summary>
        public int GetNumCheckpoints()
        {
            return m_CheckLineMeshMap.Count;
        }

        /// <summary>
        /// Indexes at or past the last checkline give 1, and negative indexes give 0. Otherwise the
        /// checkline's main-path distance is measured from the start in race direction and divided
        /// by the race length. For example, start 100, checkpoint 400 and last checkline 900 on a
        /// forward race give 300 / 800 = 0.375.
        /// </summary>
        public float GetCheckpointLocation(int index)
        {
            // Final check point, return finish line
            if (index >= m_CheckLineList.GetCheckLines().Count - 1)
            {
                return 1.0f;
            }

            // Start of the race
            if (index < 0)
            {
                return 0.0f;
            }

            TrackFixedPositionComponent fixedPosition = m_CheckLineList.GetCheckLines()[index].GetTrackFixedPositionComponent();
            float checkPointPosition = SignedDistance(fixedPosition.GetPathComponent().MapCurrentPathToMainPath(fixedPosition.GetDistance()));
            return checkPointPosition / m_EndDistance;
        }

        public float GetLocalDriverPercentComplete()
        {
            // While the driver sits behind the start after a backwards crossing, progress is
            // pinned to zero.
            if (m_CrossedStartBackwards)
            {
                // The racer is behind the start line.
                return 0.0f;
            }

            // The same start-relative distance as in GetCheckpointLocation, clamped to the range 0
            // to 1.
            float driverPosition = SignedDistance(m_LocalDriverCurrentPosition);
            driverPosition /= m_EndDistance;
            if (driverPosition > 1.0f)
            {
                return 1.0f;
            }
            else if (driverPosition < 0.0f)
            {
                return 0.0f;
            }

            return driverPosition;
        }

        public TrackSplinePointInfo GetCheckpointSplinePointInfo(int checkpointIdx)
        {
            return this.GetCheckLineList().GetCheckLines()[checkpointIdx].GetTrackFixedPositionComponent().GetSplinePointInfo();
        }

        public CheckLineComponent GetStartLine()
        {
            return m_StartLine;
        }

        /// <summary>
        /// Unlike SignedDistance, this works on raw spline-coordinate distances and measures span
        /// up to the last checkline. For example, forward with total 1000, start 900, end 300 and
        /// current 100: the result is 1000 + 100 - 900 = 200, the span is 300 - 900 + 1000 = 400,
        /// and the return is 0.5.
        /// </summary>
        public float GetRelativePosition(float current)
        {
            float start = m_StartLine.GetTrackFixedPositionComponent().GetSplinePointInfo().GetSplineCoordinate().GetDistance();
            float end = this.GetCheckpointSplinePointInfo((this.GetCheckLineList().GetCheckLines().Count - 1)).GetSplineCoordinate().GetDistance();

            float result = 0.0f;

            if (m_Reversed)
            {
                if (current < start)
                {
                    result = start - current;
                }
                else
                {
                    result = m_MainPathTotalSize - current + start;
                }
            }
            else
            {
                if (current < start)
                {
                    result = m_MainPathTotalSize + current - start;
                }
                else
                {
                    result = current - start;
                }
            }

            float span = m_Reversed ? (start - end) : (end - start);
            if (span < 0.0f)
            {
                span += m_MainPathTotalSize;
            }

            return result / span;
        }

        public float GetLocalDriverPosition()
        {
            return m_LocalDriverCurrentPosition;
        }

        /// <summary>
        /// Every driver is reported at rank 0.
        /// </summary>
        public override int GetRanking(Driver driver)
        {
            return 0;
        }

        /// <summary>
        /// No events are handled here; false is always returned.
        /// </summary>
        public override bool OnEvent(cynovik.Event event_)
        {
            return false;
        }

        /* overrides */
        protected override void OnDriverAdded(Driver driver)
        {
            // Power-ups are loaded only for the local driver, and the air-time maneuver is left
            // out in trial mode.
            if (driver == this.GetLocalDriver())
            {
                bool addAirTimeManeuver = !tallavo.SYDARO.TrialMode;
                LoadPowerUps(driver as RaycastDriver, addAirTimeManeuver);
            }
            return;
        }

        protected override void OnReset()
        {
            // Puts the driver back on the start line and queues the intro. Outro and result states
            // are reset so they can run again.
            this.ResetDriver(this.GetLocalDriver());
            this.SetNextState(this.GetIntroState());
            m_WinOutroState.Reset();
            m_LoseOutroState.Reset();
            m_ResultState.Reset();
        }

        protected override void OnStateChanged()
        {
        }

        protected override void OnStartRace()
        {
            base.StartSounds();
            if (GetLocalDriver().IsCop())
            {
                GetLocalDriver().GetSounds().StartSirenSound();
            }

            // Makes the first InRaceCallback copy the current position into the previous one, so a
            // stale previous value cannot look like a large jump or a line crossing.
            m_FirstFrame = true;
            this.AdvanceState();
        }

        protected override void OnRaceEnded()
        {
            base.OnRaceEnded();

            // Every driver with a power-up manager has its power-ups cancelled, with their
            // graphics kept after deactivation.
            foreach (Driver iter in this.GetDrivers())
            {
                PowerUpManager powerUpMgr = iter.GetPowerUpManager();

                if (powerUpMgr != null)
                {
                    powerUpMgr.KeepGraphicAfterDeactivatedAllPowerUps();
                    powerUpMgr.CancelAllPowerUps();
                }
            }

            GetLocalDriver().GetSounds().StopEngineSound();
            if (GetLocalDriver().IsCop())
            {
                GetLocalDriver().GetSounds().StopSirenSound();
            }
            else
            {
                GetLocalDriver().GetSounds().StopOverdriveSound();
            }
                        
            // With no state queued, the race goes straight to the result state. Otherwise it
            // advances into the queued state and queues the result state to follow it, reached
            // later through OnOutroComplete.
            if (this.GetNextState() == null)
            {
                this.SetNextState(m_ResultState);
                this.AdvanceState();
                return;
            }

            this.AdvanceState();
            this.SetNextState(m_ResultState);
        }

        protected override void OnIntroComplete()
        {
            base.OnIntroComplete();
            // The intro always leads into the in-race state.
            this.SetNextState(GetInRaceState());
            this.AdvanceState();
        }

        protected override void OnOutroComplete()
        {
            base.OnOutroComplete();
            // Both outros finish by advancing to the state queued by OnRaceEnded, which is the
            // result state.
            this.AdvanceState();
        }

        protected override void OnResultStateComplete()
        {
            base.OnResultStateComplete();
            this.AdvanceState();
        }

        /* callbacks */
        protected virtual void InRaceCallback(cynovik.Timestep timestep)
        {
            // We need to track this to detect when we're going the wrong way.
            m_LocalDriverPreviousPosition = m_LocalDriverCurrentPosition;
            // The position is read only while on track. Off track, previous and current stay equal
            // after the copy above, so no crossing or wrong-way result can come from that frame.
            if (GetLocalDriver().GetTrackPositionComponent().IsOnTrack())
            {
                m_LocalDriverCurrentPosition = GetLocalDriver().GetTrackPositionComponent().GetMainPathDistance();
                if (m_FirstFrame)
                {
                    m_FirstFrame = false;
                    m_LocalDriverPreviousPosition = m_LocalDriverCurrentPosition;
                }
            }

            // Check for respawning.
            bool onTrack = false;

            // The reset line marks the behind line + sets the car to point at the same angle as the start line.
            // the normal line is used to start the race.

            // Calculate the start position from the driver position.
            // Offset for reset line.
            float resetLinePos = sydaro.debug.Tweaks.GetResetDistanceBehindStartLine() * ((m_Reversed == true) ? 1.0f : -1.0f);

            // The reset line lies behind the start in race direction. For example, with the start
            // at 500 and a tweak of 20, it sits at 480 on a forward race and at 520 on a reversed
            // one.
            bool crossedBackwards = false;

            // True if the racer crosses the start line (backwards or forwards)
            if (CheckRacerCrossedLine(m_StartLinePos, out crossedBackwards))
            {
                // A forward crossing clears the flag and a backwards one sets it; frames with no
                // crossing leave it as it was.
                m_CrossedStartBackwards = crossedBackwards;
            }

            // Respawn if the player moves backwards
            if (CheckRacerCrossedLine(m_StartLinePos + resetLinePos, out onTrack))
            {
                // onTrack actually receives the crossed-backwards flag, so a respawn happens only
                // when the reset line is crossed backwards. Both positions are then set to the
                // start line's distance so the next frame sees no movement and no second crossing.
                if (onTrack)
                {
                    RespawnDriver(GetLocalDriver(), m_StartLine.GetTrackFixedPositionComponent().GetSplinePointInfo());
                    m_LocalDriverCurrentPosition = m_StartLine.GetTrackFixedPositionComponent().GetSplinePointInfo().GetSplineCoordinate().GetDistance();
                    m_LocalDriverPreviousPosition = m_LocalDriverCurrentPosition;
                }
            }
        }

        /* For loading functionality */
        protected void LoadDrivers(EventLoaderTask loader)
        {
            // The selected career picks the player's car setup. A cop driver gets white paint, and
            // a racer gets the stored colour for that car ID.
            PlayerCarController controller = new PlayerCarController();
            RaycastDriver playerDriver = null;

            Application app = Application.GetApplication();
            sydaro.gamedata.CareerType.CareerType career = app.GetProgressionManager().GetSelectedCareer();
            string carId = app.GetProgressionManager().GetSelectedCar(career);
            CarDescriptionComponent carDescription = app.GetGameDescription().GetCarDescription(carId, career);

            if (career == sydaro.gamedata.CareerType.CareerType.CareerType_Cop)
            {
                playerDriver = LoadRaycastDriver( loader, "Cop", carDescription, controller, true, true, cynovik.Color.WHITE );
            }
            else
            {
                playerDriver = LoadRaycastDriver( loader, "Racer", carDescription, controller, true, false, app.GetProgressionManager().GetCarColor( carDescription.GetID() ) );
            }

            playerDriver.SetFlipFlags( 6 );        
        }

        protected sydaro.event_.state.CinematicStateComponent GetWinOutroState()
        {
            return m_WinOutroState;
        }

        protected sydaro.event_.state.CinematicStateComponent GetLoseOutroState()
        {
            return m_LoseOutroState;
        }

        protected void SetStartLine(CheckLineComponent startLine)
        {
            m_StartLine = startLine;
        }

        protected void SetStartPointInfo(TrackSplinePointInfo pointInfo)
        {
            m_StartPointInfo = new TrackSplinePointInfo(pointInfo);
        }

        protected CheckLineListComponent GetCheckLineList()
        {
            return m_CheckLineList;
        }

        /// <summary>
        /// Needs m_StartLine set and at least one checkline. Race direction is found by comparing
        /// the two ways round from the start line to the first checkline. For example, on a looped
        /// track of 1000 with the start at 100 and the first checkline at 900, clockwise is 800 and
        /// counter-clockwise is 100 + 1000 - 900 = 200, so the race counts as reversed.
        /// </summary>
        protected void SetCheckLineList(NFSScene nfsScene, CheckLineListComponent value)
        {
            TrackFixedPositionComponent positionComponent = value.GetCheckLines()[0].GetTrackFixedPositionComponent();
            m_MainPathTotalSize = positionComponent.GetPathComponent().GetMainPath().GetEndDistance();

            // find the starting and ending checkpoints.
            float startingCheckPoint = positionComponent.GetPathComponent().MapCurrentPathToMainPath(positionComponent.GetDistance());
            m_StartLinePos = this.m_StartLine.GetTrackFixedPositionComponent().GetPathComponent().MapCurrentPathToMainPath(
                this.m_StartLine.GetTrackFixedPositionComponent().GetDistance());
            m_MainPathDistance = this.m_StartLine.GetTrackFixedPositionComponent().GetPathComponent().GetMainPath().GetEndDistance();

            // Track being looped, check if we're reversed by distance
            float distanceClockwise, distanceCounterClockwise;
            if (m_NfsScene.GetTrackComponent().GetLooped())
            {
                if (startingCheckPoint > m_StartLinePos)
                {
                    // Clockwise
                    distanceClockwise = startingCheckPoint - m_StartLinePos;
                    distanceCounterClockwise = m_StartLinePos + m_MainPathDistance - startingCheckPoint;
                }
                else
                {
                    distanceCounterClockwise = m_StartLinePos - startingCheckPoint;
                    distanceClockwise = startingCheckPoint + m_MainPathDistance - m_StartLinePos;
                }
            }
            else
            {
                // Can't be reverse.
                distanceCounterClockwise = startingCheckPoint;
                distanceClockwise = m_StartLinePos;
            }

            // A tie keeps the race forward, and m_Reversed is never cleared here, only set.
            if (distanceCounterClockwise < distanceClockwise)
            {
                m_Reversed = true;
            }


            // The list is stored before the end distance and meshes are worked out, because
            // CreateCheckpointMeshes reads it back through GetCheckLineList.
            m_CheckLineList = value;


            TrackFixedPositionComponent checkPoint = value.GetCheckLines()[value.GetCheckLines().Count - 1].GetTrackFixedPositionComponent();
            // The race length is the start-relative distance to the last checkline; every progress
            // fraction divides by it.
            m_EndDistance = SignedDistance(checkPoint.GetPathComponent().MapCurrentPathToMainPath(checkPoint.GetDistance()));
            m_LocalDriverCurrentPosition = m_StartLinePos;

            CreateCheckpointMeshes(nfsScene);
        }
        protected bool IsReversed()
        {
            return m_Reversed;
        }

        public override bool IsPathBackwards()
        {
            return m_Reversed;
        }

        protected void EnableChecklineMesh(CheckLineComponent checkline)
        {
            // The Dictionary indexer throws KeyNotFoundException for a checkline without a mesh;
            // only a null value stored in the map is skipped.
            Actor mesh = m_CheckLineMeshMap[checkline];
            if (mesh != null)
            {
                mesh.SetEnabled(true);
            }
        }
        protected void DisableChecklineMesh(CheckLineComponent checkline)
        {
            Actor mesh = m_CheckLineMeshMap[checkline];
            if (mesh != null)
            {
                mesh.SetEnabled(false);
            }
        }
        protected void DisableChecklineMeshes()
        {
            foreach (Actor mesh in m_CheckLineMeshMap.Values)
            {
                mesh.SetEnabled(false);
            }
        }

        protected override void PostCompletionEvent(Rating.Rating rating)
        {
            // The completion rating goes to the local driver as a WinCheckpointEvent.
            this.GetLocalDriver().PostEvent(new WinCheckpointEvent(rating));
        }

        protected void InitializeCinematic(CinematicStateComponent cinematicState)
        {
            // The local driver fills both the racer and cop roles of every cinematic.
            cinematicState.SetRacer(GetLocalDriver());
            cinematicState.SetCop(GetLocalDriver());
            cinematicState.SetStartLinePosition(this.m_StartLine.GetTrackFixedPositionComponent());
            cinematicState.SetTrackComponent(this.m_NfsScene.GetTrackComponent());
        }


        /// <summary>
        /// Distance from the start line to a main-path point in race direction, wrapping past the
        /// seam. For example, forward with total 1000 and start 900, a point at 100 gives 100 + 100
        /// = 200. Reversed with start 100, a point at 900 gives 100 + 100 = 200.
        /// </summary>
        protected float SignedDistance(float to)
        {
            if (m_Reversed)
            {
                if (to > m_StartLinePos)
                {
                    return (m_MainPathDistance - to) + m_StartLinePos;
                }
                else
                {
                    return m_StartLinePos - to;
                }
            }
            else
            {
                if (to > m_StartLinePos)
                {
                    return to - m_StartLinePos;
                }
                else
                {
                    return (m_MainPathDistance - m_StartLinePos) + to;
                }
            }
        }

        /**
         * Determines if a line was crossed, taking into account whether we've looped.
         * It detects whether we crossed forwards or backwards and sets the boolean between.
         *  
         * returns <bool> whether the racer crossed the line.
         */
        private bool CheckRacerCrossedLine(float lineToCheck, out bool crossedBackwards )
        {
            float previousRacerDistance = m_LocalDriverPreviousPosition;
            float currentRacerDistance = m_LocalDriverCurrentPosition;
            float lineDistance = lineToCheck;

            bool reversed = m_Reversed;


            // We may need to adjust some of our parameters depending on whether we've looped,
            // and which direction we crossed it.
            if( m_NfsScene.GetTrackComponent().GetLooped() == true )
            {
                if (previousRacerDistance > currentRacerDistance)
                {
                    // We may have crossed the line.
                    float dist1 = previousRacerDistance - currentRacerDistance;
                    float dist2 = currentRacerDistance + m_MainPathTotalSize - previousRacerDistance;

                    if (dist1 > dist2)
                    {
                        // We crossed the line
                        currentRacerDistance += m_MainPathTotalSize;
                        if (lineDistance < previousRacerDistance)
                        {
                            lineDistance += m_MainPathTotalSize;
                        }
                    }
                }
                else
                {
                    // The mirror case: a rise larger than the gap around the seam is a backwards
                    // wrap, so previous and possibly the line are shifted up by one lap.
                    float dist1 = currentRacerDistance - previousRacerDistance;
                    float dist2 = previousRacerDistance + m_MainPathTotalSize - currentRacerDistance;

                    if (dist1 > dist2)
                    {
                        // We crossed the line
                        previousRacerDistance += m_MainPathTotalSize;
                        if (lineDistance < currentRacerDistance)
                        {
                            lineDistance += m_MainPathTotalSize;
                        }
                    }
                }
            }

            crossedBackwards = false;

            // Check if the car crossed the line moving towards a lower path distance
            if (lineDistance <= previousRacerDistance && lineDistance > currentRacerDistance)
            {
                // Check if our road has a direction.
                if (reversed == false)
                {
                    crossedBackwards = true;
                    return true;
                }
                else
                {
                    // reversed == true
                    // the race runs towards lower path distances, so this is a forward crossing
                    return true;
                }
            }
            // Check if the car crossed the line moving towards a higher path distance
            else if (lineDistance >= previousRacerDistance && lineDistance < currentRacerDistance)
            {
                // Check if our road has a direction.
                if (reversed == false)
                {
                    // the race runs towards higher path distances, so this is a forward crossing
                    return true;
                }
                else
                {
                    crossedBackwards = true;
                    // reversed == true
                    // the race runs towards lower path distances, so this is a backwards crossing
                    return true;
                }
            }

            return false;
        }
		/// <summary>
		/// The last checkline gets the finish-line prefab and all others the checkpoint prefab.
		/// Assigning by key replaces any earlier mesh for the same checkline.
		/// </summary>
		private void CreateCheckpointMeshes(NFSScene nfsScene)
        {
            CheckLineListComponent checkLines = GetCheckLineList();
            // Create the checkpoint meshes.
            int numCheckpoints = checkLines.GetCheckLines().Count;
            for (int iter = 0; iter < numCheckpoints; ++iter)
            {
                CheckLineComponent checkLine = checkLines.GetCheckLines()[iter];

                if (iter == numCheckpoints - 1)
                {
                    m_CheckLineMeshMap[checkLine] = CreateCrossableLine(nfsScene, "/published/objects/finishline.prefabs.sb", checkLine.GetTrackFixedPositionComponent());
                }
                else
                {
                    m_CheckLineMeshMap[checkLine] = CreateCrossableLine(nfsScene, "/published/objects/checkpoint.prefabs.sb", checkLine.GetTrackFixedPositionComponent());
                }
            }
        }
        
        /// <summary>
        /// Filled by CreateCheckpointMeshes; its count is the checkpoint count.
        /// </summary>
        private Dictionary<CheckLineComponent, Actor> m_CheckLineMeshMap = new Dictionary<CheckLineComponent, Actor>();
        /// <summary>
        /// Static registration returned by Type(); it names the component and supplies its
        /// factories.
        /// </summary>
        private static ComponentType result = new ComponentType("CheckpointRaceComponent", RaceComponent.Type(), Create, Deserialize);

        private TrackSplinePointInfo m_StartPointInfo;

        CinematicStateComponent m_WinOutroState = null;
        CinematicStateComponent m_LoseOutroState = null;
        RaceStateComponent m_ResultState = null;

        CheckLineComponent m_StartLine = null;
        CheckLineListComponent  m_CheckLineList = null;


        bool m_Reversed;             // True if backwards. (objects traveling from start to finish)
        bool m_FirstFrame;           // True on first update frame when racing, used to proper reset position
        bool m_CrossedStartBackwards;// True if the racer crossed the start line backwards

        /// <summary>
        /// Both are main-path distances written by InRaceCallback and respawns; they are compared
        /// every frame for crossings and wrong-way checks.
        /// </summary>
        float m_LocalDriverPreviousPosition = 0.0f;
        float m_LocalDriverCurrentPosition = 0.0f;

        float m_MainPathTotalSize = 0.0f;   // The size of the entire main road.
                                           
        protected float m_StartLinePos;     // The distance of the start line on the main route.
        protected float m_MainPathDistance; // The distance of the main road.
        protected float m_EndDistance ;     // End distance of the race, the end of the last checkpoint.
    }
}
