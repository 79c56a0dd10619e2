/*
 * Shared base for pursuit events between cops and racers, with subclasses supplying the cop, the
 * opponent and the chopper-leave rule. Initialize reads the race description to build the start
 * line and find the value-based objectives. The protected helpers build AI controllers, load cars
 * and an optional chopper. Every added driver gets a fresh health component with player or AI
 * damage tables, and OnReset and OnStartRace restore health, the chopper, the timer and the
 * opponent-direction tracking. While the local driver is a cop, InRaceCallback announces when the
 * opponent holds a reversed track direction for 2000 ms, and CheckDriverChasingOtherDriver
 * compares spline distances to judge following or fleeing.
 */
using System;
using System.Collections.Generic;
using cynovik;
using cynovik.componentsold;
using sydaro.car;
using sydaro.debug;
using sydaro.event_.description;
using sydaro.event_.objectives;
using sydaro.layers;
using sydaro.objects;
using sydaro.sound;
using sydaro.track;

namespace sydaro.event_
{
	/// <summary>
	/// Abstract race component that leaves cop, opponent and chopper decisions to subclasses; its
	/// own type is registered as a child of RaceComponent's type.
	/// </summary>
	public abstract class InterceptorBaseComponent : RaceComponent
	{
        public abstract RaycastDriver GetCop();
        public abstract bool ChopperShouldLeavePatrol();
        public abstract RaycastDriver GetOpponent();

        /// <summary>
        /// Start line built by LocateStartLine during Initialize; null until then.
        /// </summary>
        protected CrossableLine al;

        /// <summary>
        /// Set by LoadChopper only when the loader returns a chopper actor, so readers must check
        /// it for null.
        /// </summary>
        protected ChopperComponent m_ChopperComponent;     // may be null
        protected Actor            m_ChopperActor;         // may be null
        
        /// <summary>
        /// All references start null and the direction tracking starts empty, so the first callback
        /// re-samples the opponent.
        /// </summary>
        public InterceptorBaseComponent()
        {
            al = null;

            m_ChopperComponent = null;
            m_ChopperActor     = null;

            m_PlayedCriticalHealthVO = false;
            m_PlayedLowHealthVO = false;

            m_ValueBasedObjectives = null;

            m_OpponentDriver = null;
            m_OpponentDirection = TrackCarDirection.CarDirection.DIRECTION_NONE;
            m_OpponentReversedDirectionTimeMillis = 0;
        }

        /// <summary>
        /// Returns the static descriptor declared at the foot of the class; it names this class and
        /// gives RaceComponent's type as its parent.
        /// </summary>
        public static new ComponentType Type()
        {
            return result;
        }

        /// <summary>
        /// Returns the per-class descriptor, so component lookups by type resolve to this class
        /// rather than to RaceComponent.
        /// </summary>
        public override ComponentType GetType()
        {
            return Type();
        }

        /// <summary>
        /// Every driver ranks 0, so this event gives no position ordering.
        /// </summary>
        public override int GetRanking(Driver driver)
        {
            return 0;
        }

        /// <summary>
        /// The start line is located from the loader before the objectives are fetched from the
        /// same description actor and handed to SetEventObjectives.
        /// </summary>
        public override void Initialize(EventLoaderTask loader)
        {
            SetRaceDescription(loader.GetRaceDescription());

            LocateStartLine(loader);

            m_ValueBasedObjectives = loader.GetRaceDescription().GetActorUnsafe().GetComponent<ValueBasedObjectivesComponent>(ValueBasedObjectivesComponent.Type());
            SetEventObjectives(m_ValueBasedObjectives);
        }

        protected ChopperComponent GetChopperComponent()
        {
            return m_ChopperComponent;
        }

        protected Actor GetChopperActor()
        {
            return m_ChopperActor;
        }

        protected ValueBasedObjectivesComponent GetValueBasedObjectives()
        {
            return m_ValueBasedObjectives;
        }

        protected override void StartMusic()
        {
            // A random composed track is picked each time the music starts.
            SoundManager.GetSoundManager().StartMusic(SoundLoader.GetRandomComposedMusicID());
        }

        /// <summary>
        /// Resolves the start line by name: the name component on the description actor is looked
        /// up in the scene, and the resulting fixed position is wrapped as a StartLine crossing
        /// line.
        /// </summary>
        protected void LocateStartLine(EventLoaderTask loader)
        {
            StartLineNameComponent startLineNameComponent = loader.GetRaceDescription().GetActorUnsafe().GetComponent<StartLineNameComponent>(StartLineNameComponent.Type());

            TrackFixedPositionComponent startLinePositionComponent = GetPositionOfLine(startLineNameComponent.GetName(), loader.GetNFSScene());
            al = new CrossableLine(startLinePositionComponent, CrossableLine.LineType.StartLine);
        }

        /// <summary>
        /// Both controller factories differ only in the AI class; each is bound to the scene's
        /// traffic manager and given the opponent description.
        /// </summary>
        protected Controller CreateCopAIController(EventLoaderTask loader, OpponentsComponent.OpponentDescription opponentDesc)
        {
            AICarController aicontroller = new InterceptorCopAIController(loader.GetNFSScene().GetTrafficManager());
            aicontroller.SetOpponentDescription(opponentDesc);
            return aicontroller;
        }

        protected Controller CreateRacerAIController(EventLoaderTask loader, OpponentsComponent.OpponentDescription opponentDesc)
        {
            AICarController aicontroller = new InterceptorRacerAIController(loader.GetNFSScene().GetTrafficManager());
            aicontroller.SetOpponentDescription(opponentDesc);
            return aicontroller;
        }

        /// <summary>
        /// Cop cars always load in white and ignore the colour argument; other cars use the colour
        /// passed in. A health component is attached unless the car is a remote cop in
        /// single-player or the local car in a tutorial. For example, an AI cop offline skips
        /// damage, while the same cop in multiplayer takes it.
        /// </summary>
        protected RaycastDriver LoadCar(EventLoaderTask loader, string debugname, CarDescriptionComponent cardesc, Controller controller, bool isLocal, Color colour)
        {
            RaycastDriver driver;

            // cop color
            if (cardesc.IsCop())
            {
                driver = LoadRaycastDriver(loader, debugname, cardesc, controller, isLocal, true, Color.WHITE);
            }
            else
            {
                driver = LoadRaycastDriver(loader, debugname, cardesc, controller, isLocal, false, colour);
            }

            if (isLocal)
            {
                // Local and remote cars get different flip flag values.
                driver.SetFlipFlags(6);
            }
            else
            {
                driver.SetFlipFlags(1);
            }

            bool disableLocalMechanicalDamageForCops = false;

            if (cardesc.IsCop() && !isLocal && !IsMultiplayer())
            {
                disableLocalMechanicalDamageForCops = true;
            }

            if (isLocal && loader.IsTutorial())
            {
                disableLocalMechanicalDamageForCops = true;
            }

            if (!disableLocalMechanicalDamageForCops)
            {
                // The HealthComponent is looked up on the vehicle actor; OnDriverAdded is where
                // this class adds one to each vehicle.
                HealthComponent healthComponent = driver.GetVehicleActor().GetComponent<HealthComponent>(HealthComponent.Type());
                driver.SetHealthComponent(healthComponent);
            }

            // The driver's current controller is stored as its in-race controller.
            driver.SetInRaceController(driver.GetController());


            return driver;
        }

        /// <summary>
        /// Every added vehicle gets a new health component with a maximum of 100. The local driver
        /// uses the player damage tables and is always marked single-player. Other drivers use the
        /// AI tables and are marked multiplayer only when the event is multiplayer.
        /// </summary>
        protected override void OnDriverAdded(Driver driver)
        {
            base.OnDriverAdded(driver);

            Actor driverVehicle = driver.GetVehicleActor();

            /* Add a health component */
            HealthComponent healthComponent = new HealthComponent();
            healthComponent.SetMaxHealth(100.0f);
            driverVehicle.AddComponent(healthComponent);

            if (driver == GetLocalDriver())
            {
                healthComponent.SetCarDamageAmountCollection(Tweaks.GetPlayerCarDamageAmountCollection());
                healthComponent.SetTrafficDamageAmountCollection(Tweaks.GetPlayerTrafficDamageAmountCollection());
                healthComponent.SetWallDamageAmountCollection(Tweaks.GetPlayerWallDamageAmountCollection());
                healthComponent.SetMultiplayer(false);
                healthComponent.SetIsPlayer(true);
            }
            else
            {
                healthComponent.SetCarDamageAmountCollection(Tweaks.GetAICarDamageAmountCollection());
                healthComponent.SetTrafficDamageAmountCollection(Tweaks.GetAITrafficDamageAmountCollection());
                healthComponent.SetWallDamageAmountCollection(Tweaks.GetAIWallDamageAmountCollection());

                if (IsMultiplayer())
                {
                    healthComponent.SetMultiplayer(true);
                }

                healthComponent.SetIsPlayer(false);
            }

            // Power-ups are loaded for the driver cast to RaycastDriver.
            LoadPowerUps(driver as RaycastDriver, false);
        }

        /// <summary>
        /// Restores health on every driver whose vehicle carries a health component and clears both
        /// voice-over flags. It resets the chopper when one was loaded and clears the reversal
        /// tracking.
        /// </summary>
        protected override void OnReset()
        {
            base.OnReset();

            List<Driver> drivers = GetDrivers();

            // reset cars
            foreach (Driver d in drivers)
            {
                HealthComponent healthComponent = d.GetVehicleActor().GetComponent<HealthComponent>(HealthComponent.Type());
                if (healthComponent != null)
                {
                    healthComponent.Reset();
                }
            }

            m_PlayedLowHealthVO             = false;
            m_PlayedCriticalHealthVO        = false;

            if (GetChopperComponent() != null)
            {
                GetChopperComponent().ResetChopper();
            }

            // reset timer

            m_OpponentReversedDirectionTimeMillis = 0;
            // The opponent reference is kept, so the next callback with the same opponent takes
            // the no-direction branch and re-samples its heading.
            m_OpponentDirection = TrackCarDirection.CarDirection.DIRECTION_NONE;
        }


        /// <summary>
        /// The race timer is stopped and set to zero before the race runs, then each RaycastDriver
        /// is reset; drivers of other types are skipped.
        /// </summary>
        protected override void OnStartRace()
        {
            base.OnStartRace();

            // reset timer, simple as that!
            GetRaceTimer().Disable();
            GetRaceTimer().SetSeconds(0f);

            List<Driver> drivers = GetDrivers();

            foreach (Driver d in drivers)
            {
                RaycastDriver raydriver = d as RaycastDriver;
                if (raydriver != null)
                {
                    raydriver.Reset();
                }
            }
        }

        /// <summary>
        /// The chopper is optional: when the loader returns null both chopper fields stay null.
        /// Otherwise the actor is added to the scene as a root actor and its ChopperComponent is
        /// cached.
        /// </summary>
        protected void LoadChopper(EventLoaderTask loader)
        {
            m_ChopperActor = loader.LoadChopper();
            if (m_ChopperActor != null)
            {
                this.m_NfsScene.AddRootActor(m_ChopperActor);
                m_ChopperComponent = m_ChopperActor.GetComponent<ChopperComponent>(ChopperComponent.Type());
            }
        }

        /// <summary>
        /// Tracks how long the current opponent has driven opposite to its recorded direction. For
        /// example, with 16 ms steps, 125 steps of reversed travel reach 2000 ms: the HUD message
        /// and voice-over fire, and the new direction becomes the baseline. Turning back then needs
        /// another 2000 ms and announces again. Returning to the recorded direction clears the
        /// count.
        /// </summary>
        protected virtual void InRaceCallback(Timestep timestep)
        {
            // we only want the check if the local driver is a cop - lets save on the processor
            if (GetLocalDriver().IsCop())
            {
                // every couple of seconds we should check if the opponent has reverse direction on the road... For every 2 seconds
                // the opponent is driving in one direction we will call out 'racer turned around'... 

                RaycastDriver opp = GetOpponent();

                // Reference comparison: when GetOpponent returns a different driver, the else
                // branch restarts tracking for that driver instead of counting time.
                if (opp == m_OpponentDriver)
                {
                    if (opp != null)
                    {
                        TrackCarDirection.CarDirection direction = opp.GetTrackPositionComponent().GetDirection();

                        // no direction yet
                        if (m_OpponentDirection == TrackCarDirection.CarDirection.DIRECTION_NONE)
                        {
                            m_OpponentReversedDirectionTimeMillis = 0;
                            m_OpponentDirection = direction;
                        }
                        else if (m_OpponentDirection == direction)
                        {
                            // we are driving forward again, so reset the time
                            m_OpponentReversedDirectionTimeMillis = 0;
                        }
                        else
                        {
                            // if the opponent is driving the reverse direction, keep track of the time.
                            // after two seconds we will fire the hud and play the vo
                            m_OpponentReversedDirectionTimeMillis += timestep.GetMilliseconds();
                            // The threshold is inclusive, so exactly 2000 accumulated milliseconds
                            // triggers the announcement.
                            if (2000 <= m_OpponentReversedDirectionTimeMillis)
                            {
                                // Adopting the reversed direction as the new baseline stops the
                                // announcement repeating every frame while the opponent keeps
                                // going that way.
                                m_OpponentReversedDirectionTimeMillis = 0;
                                m_OpponentDirection = direction;

                                HUDMessageOptions options = new HUDMessageOptions("COP_NOTIFY_RACERTURNEDAROUND", 0);
                                cynovik.app.Application.GetApplication().GetRaceLayer().GetHUDLayer().PostEventMessage(options);
                                GetLocalDriver().GetSounds().PlayVOCareer("racer_uturn/uturn", CarSoundComponent.VOPriority.Notification);
                            }
                        }
                    }
                }
                else
                {
                    // the opponents switched - start reset everything related to that
                    m_OpponentDriver = opp;
                    m_OpponentReversedDirectionTimeMillis = 0;
                    // When the new opponent is null, the previously recorded direction is left as
                    // it was.
                    if (opp != null)
                    {
                        m_OpponentDirection = opp.GetTrackPositionComponent().GetDirection();
                    }
                }
            }
        }

        /// <summary>
        /// Result of CheckDriverChasingOtherDriver; INDETERMINATE covers null drivers, unrelated
        /// side paths and positions between a side path's junctions.
        /// </summary>
        protected enum DriverChasingReturn
        {
            CHASING_FOLLOWING,
            CHASING_FLEEING,
            CHASING_INDETERMINATE
        }

        /// <summary>
        /// Which junction of a child path a main-path position lies nearest, or MIDDLE when it lies
        /// between them.
        /// </summary>
        private enum SplineSideReturnCodes
        {
            SPLINE_SIDE_START,
            SPLINE_SIDE_MIDDLE,
            SPLINE_SIDE_END
        }

        /// <summary>
        /// On a shared path both raw spline distances are compared. On different paths, the driver
        /// on the main path keeps its distance, and the other driver is placed at its path's start
        /// or end distance, whichever junction is nearer. The result is FOLLOWING when "chasing is
        /// behind" matches "chasing drives forward". For example, chasing at 100 and other at 150
        /// with chasing forward gives true == true, so FOLLOWING. With chasing reversed it gives
        /// FLEEING.
        /// </summary>
        protected DriverChasingReturn CheckDriverChasingOtherDriver(Driver chasingDriver, Driver otherDriver)
        {
            // if any input is null, just return indeterminate,
            // the caller is then responsible for checking for null
            if (chasingDriver == null || otherDriver == null)
            {
                return DriverChasingReturn.CHASING_INDETERMINATE;
            }

            TrackPositionComponent chasingPosition  = chasingDriver.GetTrackPositionComponent();
            PathComponent          chasingPath      = chasingPosition.GetPath();

            TrackPositionComponent otherPosition    = otherDriver.GetTrackPositionComponent();
            PathComponent          otherPath        = otherPosition.GetPath();

            float chasingDistance = 0.0f;
            float otherDistance   = 0.0f;

            // Paths are compared by reference.
            if (chasingPath == otherPath)
            {
                // on the same spline - compare them
                TrackSplineCoordinate coords = chasingPosition.GetSplineCoordinate();
                chasingDistance = coords.GetDistance();

                TrackSplineCoordinate coords2 = otherPosition.GetSplineCoordinate();
                otherDistance = coords2.GetDistance();
            }
            else
            {
                // both on main paths, and are part of separate paths... consider the points
                // where the child paths begin and end on the main path.
                // For points within the start/end lines consider if both are on the same side
                // of the line, otherwise reject it.
                // For points not within the start/end line consider them following iff they are
                // on the same side of line - then use line to determine which way is forward

                if (chasingPath.IsMainPath())
                {
                    TrackSplineCoordinate chasingCoords = chasingPosition.GetSplineCoordinate();
                    float chasingDistanceFromPathSplinePoint = chasingCoords.GetDistance();

                    SplineSideReturnCodes side = CheckDriverChasingOtherDriverFromSplinePoints(chasingDistanceFromPathSplinePoint, chasingPath, otherPath);
                    if (side == SplineSideReturnCodes.SPLINE_SIDE_START)
                    {
                        TrackSplineCoordinate coords = chasingPosition.GetSplineCoordinate();
                        chasingDistance = coords.GetDistance();

                        // The other driver is treated as if it sat at the junction where its child
                        // path starts.
                        otherDistance = otherPath.GetStartDistance();
                    }
                    else if (side == SplineSideReturnCodes.SPLINE_SIDE_MIDDLE)
                    {
                        return DriverChasingReturn.CHASING_INDETERMINATE;
                    }
                    else if (side == SplineSideReturnCodes.SPLINE_SIDE_END)
                    {
                        TrackSplineCoordinate coords = chasingPosition.GetSplineCoordinate();
                        chasingDistance = coords.GetDistance();

                        otherDistance = otherPath.GetEndDistance();
                    }
                }
                else if (otherPath.IsMainPath())
                {
                    TrackSplineCoordinate otherCoords = otherPosition.GetSplineCoordinate();
                    float otherDistancefromPathSplinePoint = otherCoords.GetDistance();

                    // The arguments are swapped so the main-path driver supplies the point
                    // distance and the chasing driver's path is the child.
                    SplineSideReturnCodes side = CheckDriverChasingOtherDriverFromSplinePoints(otherDistancefromPathSplinePoint, otherPath, chasingPath);
                    if (side == SplineSideReturnCodes.SPLINE_SIDE_START)
                    {
                        chasingDistance = chasingPath.GetStartDistance();

                        otherDistance = otherDistancefromPathSplinePoint;
                    }
                    else if (side == SplineSideReturnCodes.SPLINE_SIDE_MIDDLE)
                    {
                        return DriverChasingReturn.CHASING_INDETERMINATE;
                    }
                    else if (side == SplineSideReturnCodes.SPLINE_SIDE_END)
                    {
                        chasingDistance = chasingPath.GetEndDistance();

                        otherDistance = otherDistancefromPathSplinePoint;
                    }
                }
                else
                {
                    // neither path is the main path
                    return DriverChasingReturn.CHASING_INDETERMINATE;
                }

            }


            // compare apples with apples...
            if ((chasingDistance < otherDistance) == (chasingPosition.GetDirection() == TrackCarDirection.CarDirection.DIRECTION_FORWARD))
            {
                return DriverChasingReturn.CHASING_FOLLOWING;
            }

            return DriverChasingReturn.CHASING_FLEEING;
        }

        /// <summary>
        /// Decides which junction of the child path a main-path distance is closer to, measuring
        /// the gap the short way round the main path. Example: main length 1000, child from 200 to
        /// 300. A point at 250 is MIDDLE. A point at 900 is 700 from the start, folded to 300, and
        /// 600 from the end, folded to 400, so START.
        /// </summary>
        private SplineSideReturnCodes CheckDriverChasingOtherDriverFromSplinePoints(float splinePointDistance, PathComponent pointPath, PathComponent childPath)
        {
            float childDistanceAtStart = childPath.GetStartDistance();
            float childDistanceAtEnd   = childPath.GetEndDistance();

            // account for wrap around...
            if (childDistanceAtEnd < childDistanceAtStart)
            {
                // When the end distance is below the start, the child's length is added to the end
                // before the range test.
                childDistanceAtEnd += childPath.GetLength();
            }

            // if the point is within the child path, then apart from both will be on the same spline
            if (childDistanceAtStart <= splinePointDistance && splinePointDistance <= childDistanceAtEnd)
            {
                return SplineSideReturnCodes.SPLINE_SIDE_MIDDLE;
            }

            // work out wrap distance on the main path, as we are bothering to work out the distance from
            // the spline point, that we may as well do it accurately
            float mainPathLength = pointPath.GetLength();
            float mainPathHalfLength = mainPathLength * 0.5f;

            // go from start
            float distanceFromCoord = Math.Abs(splinePointDistance - childDistanceAtStart);
            // Gaps longer than half the main path are measured around the other way instead.
            if (mainPathHalfLength < distanceFromCoord)
            {
                distanceFromCoord = mainPathLength - distanceFromCoord;
            }

            // tock from end...
            float distanceToCoord = Math.Abs(splinePointDistance - childDistanceAtEnd);
            if (mainPathHalfLength < distanceToCoord)
            {
                distanceToCoord = mainPathLength - distanceToCoord;
            }

            // works out which one is closest, as there will be no spline point midway between...
            return distanceFromCoord < distanceToCoord ? SplineSideReturnCodes.SPLINE_SIDE_START : SplineSideReturnCodes.SPLINE_SIDE_END;
        }

		/// <summary>
		/// Static descriptor returned by Type(); it is created at type initialization, so it is set
		/// before any call to Type().
		/// </summary>
		private static ComponentType result = new ComponentType(
			"InterceptorBaseComponent",
			RaceComponent.Type()
		);

        /// <summary>
        /// Opponent whose direction is being watched; a change of opponent restarts the count.
        /// </summary>
        private RaycastDriver m_OpponentDriver;
        /// <summary>
        /// Baseline direction; DIRECTION_NONE means the next callback records the opponent's
        /// current direction.
        /// </summary>
        private TrackCarDirection.CarDirection m_OpponentDirection;
        /// <summary>
        /// Milliseconds the opponent has spent opposite the baseline; reset to 0 on a match, on an
        /// announcement, on an opponent change and on reset.
        /// </summary>
        private int m_OpponentReversedDirectionTimeMillis;

        /// <summary>
        /// Voice-over flags cleared by the constructor and OnReset; nothing in this class sets
        /// them.
        /// </summary>
        protected bool m_PlayedLowHealthVO;
        protected bool m_PlayedCriticalHealthVO;

        /// <summary>
        /// Objectives component fetched from the race description in Initialize.
        /// </summary>
        protected ValueBasedObjectivesComponent m_ValueBasedObjectives;
	}
}
