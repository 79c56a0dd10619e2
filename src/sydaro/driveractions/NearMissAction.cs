/*
 * Tracks, for each registered driver, whether the player has near-missed it, with a small state
 * machine per driver keyed by the driver's vehicle actor. Every update reads the squared distance
 * to each enabled driver through a track object query kept per actor. Coming within the entry
 * distance at enough speed arms the check, and leaving past the exit distance while still fast
 * enough counts as a near miss, which posts a success event and triggers the action. Slowing down,
 * losing closing speed or a hard enough collision fails it. States return to none once the driver
 * is beyond the reset distance, is disabled, or on reset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using general.components;
using cynovik;
using cynovik.componentsold;
using cynovik.componentsold.transforms;
using sydaro.car;
using sydaro.debug;
using sydaro.layers;
using sydaro.physics;
using sydaro.queries;
using sydaro.traffic;
using Vectormath.Aos;
using Event = cynovik.Event;

namespace sydaro.driveractions
{
    /// <summary>
    /// Awards a near miss when the player passes close to a tracked driver at speed without hitting it.
    /// Drivers are added with AddDriver; collisions with them make the near miss fail.
    /// </summary>
    public class NearMissAction : DriverAction
    {
        public NearMissAction(NFSScene scene, DriverActionManager manager, string name)
			: this(scene, manager, name, DriverAction.DriverActionType.DriverAction_Universal)
		{
        }

        /// <summary>
        /// Progress for one driver: None moves to PassedEntryDistanceCheck and then NearMissed, or
        /// to Failed from either of the first two. A collision can set Failed from any state, and
        /// the state drops back to None on reset, on disabling or at the reset distance.
        /// </summary>
        public class NearMissInfo
        {
            public enum NearMissState
            {
                NearMissState_None,
                NearMissState_PassedEntryDistanceCheck,
                NearMissState_NearMissed,
                NearMissState_Failed,
            }

            public NearMissInfo(Driver driver)
            {
                m_Driver = driver;
                m_NearMissState = NearMissState.NearMissState_None;
            }

            public void Reset()
            {
                m_NearMissState = NearMissState.NearMissState_None;
            }

            public Driver GetDriver()
            {
                return m_Driver;
            }

            public NearMissState GetNearMissState()
            {
                return m_NearMissState;
            }

            public void SetNearMissState(NearMissState state)
            {
                m_NearMissState = state;
            }

            public bool HasPassedEntryDistanceCheck()
            {
                return m_NearMissState == NearMissState.NearMissState_PassedEntryDistanceCheck;
            }

            public bool HasNearMissed()
            {
                return m_NearMissState == NearMissState.NearMissState_NearMissed;
            }

            public bool HasFailed()
            {
                return m_NearMissState == NearMissState.NearMissState_Failed;
            }

            // Private variables
            private Driver m_Driver;
            private NearMissState m_NearMissState;
        }

		public NearMissAction(NFSScene scene, DriverActionManager manager, string name, DriverAction.DriverActionType type)
            : base(scene, manager, name, "UNIVERSAL_ACTION_NEARMISS", type)
		{
            this.OnDriverCollisionEnterDelegate = new EventDispatch.DispathEventToTypeCallback(OnDriverCollisionEnter);
			scene.GetPlayer().GetVehicleActor().GetComponent<EventsComponent>(EventsComponent.Type()).RegisterEvent(this);
        }

        /// <summary>
        /// A query is created on the first request for an actor and cached, so each tracked actor
        /// gets one query from the manager. Only this cache is added to, never m_NearMissInfos, so
        /// the method can be called from inside the loop over m_NearMissInfos.
        /// </summary>
        public TrackObjectQuery GetTrackObjectQuery(Actor otherActor)
        {
            TrackObjectQuery trackObjectQuery;
            if (m_TrackObjectQueries.TryGetValue(otherActor, out trackObjectQuery) && trackObjectQuery != null)
            {
                return trackObjectQuery;
            }

            // add query on the fly
            trackObjectQuery = GetScene().GetTrackObjectQueryManager().GetQuery(GetScene().GetPlayer().GetVehicleActor(), otherActor);
            m_TrackObjectQueries.Add(otherActor, trackObjectQuery);
            return trackObjectQuery;
        }

        protected override void OnUpdate(Timestep timestep)
        {
            if (GetScene().GetPlayer().HasVehicleActor())
            {
                // Evaluate the Near Miss Conditionals every frame.
                RaycastDriver playerDriver = GetScene().GetPlayer();
                TransformComponent transformComponent = playerDriver.GetVehicleActor().GetTransformComponent();
                Vector3 playerPosition = transformComponent.GetWorldPosition();
                float playerSpeed = playerDriver.GetRaycastCarComponent().GetSpeed();

                foreach (NearMissInfo nearMissInfo in m_NearMissInfos.Values)
                {
                    Driver driver = nearMissInfo.GetDriver();

                    // The radius is 2 for drivers other than traffic drivers; traffic drivers
                    // supply their own radius, which widens or narrows both the entry and exit
                    // rings.
                    float meshRadius = 2.0f;
                    TrafficDriver trafficDriver = driver as TrafficDriver;
                    if (trafficDriver != null)
                    {
                        meshRadius = trafficDriver.GetRadius();
                    }

                    if (!driver.HasVehicleActor() || !driver.GetVehicleActor().IsEnabled())
                    {
                        nearMissInfo.SetNearMissState(NearMissInfo.NearMissState.NearMissState_None);
                        continue;
                    }

                    TrackObjectQuery trackObjectQuery = GetTrackObjectQuery(driver.GetVehicleActor());

                    // Getting values from the chasers (player).
                    float distanceChasers = trackObjectQuery.GetDistanceSqrBetween();

                    // reset once the driver is far enough away
                    float sdkDistance = Tweaks.GetNearMissResetDistance();
                    // Distances are compared squared, so each threshold is squared as well; with a
                    // reset distance of 30, a squared distance of 900 or more returns the driver
                    // to None and arms it again.
                    if (distanceChasers >= sdkDistance * sdkDistance)
                    {
                        nearMissInfo.SetNearMissState(NearMissInfo.NearMissState.NearMissState_None);
                        continue;
                    }

                    // Finished results stay as they are until the reset distance, so a single pass
                    // can't award twice.
                    if (nearMissInfo.HasNearMissed() || nearMissInfo.HasFailed())
                    {
                        continue;
                    }

                    float relativeSpeed = trackObjectQuery.GetQueriedObject1().GetRelativeVelocityLocalForward();
                    float minSpeed = Tweaks.GetNearMissMinSpeed();
                    // The relative forward velocity must stay below the negated tweak: with a
                    // tweak of 20 the limit is -20, so -30 passes while -10 fails, and so does a
                    // player speed below the minimum.
                    float minRelativeSpeedKPH = -Tweaks.GetNearMissMinRelativeSpeed();
                    bool nearMissed = false;

                    // Once the entry distance check has passed, check for fail or success.
                    if (nearMissInfo.HasPassedEntryDistanceCheck())
                    {
                        // Attempting check for FailCondition 1 & 2
                        if (playerSpeed < minSpeed || relativeSpeed > minRelativeSpeedKPH)
                        {
                            nearMissInfo.SetNearMissState(NearMissInfo.NearMissState.NearMissState_Failed);
                            continue;
                        }

                        // Attempting check for NearMissed success condition.
                        float exitDist = Tweaks.GetNearMissExitDistanceThreshold();
                        // Success is judged on leaving the wider ring: with radius 2, entry 1.5
                        // and exit 3, the check arms inside 3.5 units (12.25 squared) and succeeds
                        // beyond 5 units (25 squared).
                        if (distanceChasers > (meshRadius + exitDist) * (meshRadius + exitDist))
                        {
                            nearMissInfo.SetNearMissState(NearMissInfo.NearMissState.NearMissState_NearMissed);
                            nearMissed = true;
                        }
                    }
                    else
                    {
                        // Attempting check for EntryDistance criteria
                        float entryDist = Tweaks.GetNearMissEntryDistanceThreshold();
						if (distanceChasers <= (meshRadius + entryDist) * (meshRadius + entryDist))
                        {
                            // Entering the ring too slowly fails at once, so a slow approach can't
                            // later succeed on the same pass.
                            bool failed = playerSpeed < minSpeed || relativeSpeed > minRelativeSpeedKPH;
                            if (failed)
                            {
                                nearMissInfo.SetNearMissState(NearMissInfo.NearMissState.NearMissState_Failed);
                            }
                            else
                            {
                                nearMissInfo.SetNearMissState(NearMissInfo.NearMissState.NearMissState_PassedEntryDistanceCheck);
                            }
                        }
                    }

                    if (nearMissed)
                    {
                        // The success event is posted before OnActionTrigger, once per driver per
                        // pass.
                        GetScene().GetPlayer().PostEvent(new BaseEvent((int)GameEvent.GameEvent.DRIVERACTION_Success));
                        OnActionTrigger();
                        continue;
                    }
                }
            }
        }

        /// <summary>
        /// Only collision-enter events reach the handler, and only while the action is enabled;
        /// otherwise the method returns true.
        /// </summary>
        public override bool OnEvent(Event @event)
        {
            if (IsEnabled())
            {
                EventDispatch eventDispatch = new EventDispatch(@event);
                eventDispatch.Dispatch<NearMissAction>(this, this.OnDriverCollisionEnterDelegate, GameEvent.GameEvent.RIGIDBODY_OnCollisionEnter);
                return eventDispatch.GetResult();
            }
            return true;
        }

        // fail the near miss if the player hits a tracked driver hard enough
        private bool OnDriverCollisionEnter(Event e)
        {
            OnCollisionEnterEvent onCollEnterEvent = e as OnCollisionEnterEvent;
            CollisionInfo collisionInfo = onCollEnterEvent.GetCollisionInfo();
            RigidBodyComponent otherRBComponent = collisionInfo.GetOtherRigidBodyComponent();
            Vector3 normal = collisionInfo.GetNormal();

            // find the driver in our Near Miss driver list
            NearMissInfo nearMissInfo;
            // The lookup uses the collided body's actor, so only collisions with vehicle actors
            // registered through AddDriver count.
            if (m_NearMissInfos.TryGetValue(otherRBComponent.GetActor(), out nearMissInfo) && nearMissInfo != null)
            {
                Driver driver = nearMissInfo.GetDriver();
                if (!driver.GetVehicleActor().IsEnabled())
                {
                    return true;
                }

                TrackObjectQuery trackObjectQuery = GetTrackObjectQuery(otherRBComponent.GetActor());
                QueryObject queryObject = trackObjectQuery.GetQueriedObject1();
                // Only the part of the relative velocity along the contact normal counts, so a
                // glancing scrape can stay under the nudge threshold where a head-on hit at the
                // same speed would not.
                float relativeVelocity = System.Math.Abs(Vector3.dot(queryObject.GetRelativeVelocityWorld(), normal));

                if (relativeVelocity >= Tweaks.GetNudgeCollisionMin())
                {
                    // This can also overwrite NearMissed, but the success event was already posted
                    // in the update that set it.
                    nearMissInfo.SetNearMissState(NearMissInfo.NearMissState.NearMissState_Failed);
                }
            }
            return true;
        }

        public override void OnReset()
        {
            base.OnReset();
            // Returns every tracked driver to None; the cached track object queries are kept.
            foreach (NearMissInfo nirMissInfo in m_NearMissInfos.Values)
            {
                nirMissInfo.Reset();
            }
        }

        public override int GetPointsToAward()
        {
            return Tweaks.GetNearMissPoints();
        }

        public void AddDriver(Driver driver)
        {
            // The driver must already have a vehicle actor, and Dictionary.Add throws
            // ArgumentException if the same vehicle actor is added twice.
            m_NearMissInfos.Add(driver.GetVehicleActor(), new NearMissInfo(driver));
            AddDriverActor(driver.GetVehicleActor());
        }

        // Near miss infos, vehicle actor -> NearMissInfo
        private Dictionary<Actor, NearMissInfo> m_NearMissInfos = new Dictionary<Actor, NearMissInfo>();

        // Track object queries
        private Dictionary<Actor, TrackObjectQuery> m_TrackObjectQueries = new Dictionary<Actor, TrackObjectQuery>();

        // Hand crafted reactions
        private EventDispatch.DispathEventToTypeCallback OnDriverCollisionEnterDelegate;
	}
}
