/*
 * Awards a nudge to the player for a glancing collision with a registered driver. A collision
 * entered fast enough, with a moderate impact speed along the normal, opens a pending window, and
 * leaving contact while that window still runs counts as the nudge. Each registered vehicle actor
 * maps to a NudgeInfo holding a state and two timers. Collision events drive that state, and
 * OnUpdate ticks the timers and clears the state once the other car is far enough away. A nudge
 * triggers the action and posts a near-miss event to the player.
 */
using System;
using System.Collections.Generic;
using cynovik;
using cynovik.componentsold;
using Vectormath.Aos;
using sydaro.car;
using sydaro.GameEvent;
using sydaro.physics;
using sydaro.queries;
using sydaro.layers;

using general.components;

namespace sydaro.driveractions
{
    public class NudgeAction : DriverAction
    {
        public NudgeAction(NFSScene scene, DriverActionManager manager, String name) : this(scene, manager, name, DriverActionType.DriverAction_Universal) { }
        public NudgeAction(NFSScene scene, DriverActionManager manager, String name, DriverActionType type) : base(scene, manager, name, "UNIVERSAL_ACTION_NUDGE", type) 
        {
            // The callbacks are built once here and reused by every OnEvent dispatch.
            OnDriverCollisionEnterDelegate = new EventDispatch.DispathEventToTypeCallback(OnDriverCollisionEnter);
            OnDriverCollisionStayDelegate = new EventDispatch.DispathEventToTypeCallback(OnDriverCollisionStay);
            OnDriverCollisionExitDelegate = new EventDispatch.DispathEventToTypeCallback(OnDriverCollisionExit);
            // Registers this action with the EventsComponent on the player's vehicle actor.
            scene.GetPlayer().GetVehicleActor().GetComponent<EventsComponent>(EventsComponent.Type()).RegisterEvent(this);
        }

        protected override void OnUpdate(Timestep timestep)
        {
            // Timers tick before the distance check, so an entry can expire to Failed and then be
            // reset to None in the same frame.
            foreach (NudgeInfo nudgeInfo in m_NudgeInfos.Values)
            {
                nudgeInfo.OnUpdate(timestep);

                TrackObjectQuery trackObjectQuery = GetTrackObjectQuery(nudgeInfo.GetDriver().GetVehicleActor());
                float distance = trackObjectQuery.GetDistanceSqrBetween();
                // Squared distances are compared, which avoids a square root: a reset distance of
                // 20 gives a threshold of 400. Only the state goes back to None while running
                // timers continue, so a pending window that later expires still marks the entry
                // Failed.
                if (distance >= debug.Tweaks.GetNearMissResetDistance() * debug.Tweaks.GetNearMissResetDistance())
                {
                    nudgeInfo.SetNudgeState(NudgeInfo.NudgeState.NudgeState_None);
                }
            }
        }

        public override void OnReset()
        {
            base.OnReset();
            
            foreach (NudgeInfo nudgeInfo in m_NudgeInfos.Values)
            {
                nudgeInfo.Reset();
            }
        }

        public override int GetPointsToAward() { return debug.Tweaks.GetNudgePoints(); }

        public override bool OnEvent(Event event_)
        {
            // A disabled action returns true without dispatching the event.
            if (IsEnabled())
            {
                EventDispatch dispatcher = new EventDispatch(event_);
                dispatcher.Dispatch<NudgeAction>(this, OnDriverCollisionEnterDelegate, GameEvent.GameEvent.RIGIDBODY_OnCollisionEnter);
                dispatcher.Dispatch<NudgeAction>(this, OnDriverCollisionStayDelegate, GameEvent.GameEvent.RIGIDBODY_OnCollisionStay);
                dispatcher.Dispatch<NudgeAction>(this, OnDriverCollisionExitDelegate, GameEvent.GameEvent.RIGIDBODY_OnCollisionExit);
                return dispatcher.GetResult();
            }
            else
            {
                return true;
            }
        }

        bool OnDriverCollisionEnter(Event e)
        {
            OnCollisionEnterEvent enterEvent = e as OnCollisionEnterEvent;

            CollisionInfo collision = enterEvent.GetCollisionInfo();
            
            RigidBodyComponent otherDriver = collision.GetOtherRigidBodyComponent();
            Vector3 collisionNormal = collision.GetNormal();


            NudgeInfo nudgeInfo;
            // Collisions with actors never passed to AddDriver are ignored.
            if (m_NudgeInfos.TryGetValue(otherDriver.GetActor(), out nudgeInfo) && nudgeInfo != null)
            {
                Driver driver = nudgeInfo.GetDriver();
                if (!driver.GetVehicleActor().IsEnabled())
                {
                    return true;
                }

                // A resolved entry is ignored until its cooldown or a distance reset returns it to
                // None.
                if (nudgeInfo.HasNudged() || nudgeInfo.HasFailed())
                {
                    return true;
                }

                RaycastDriver player = GetScene().GetPlayer();
                float speed = player.GetRaycastCarComponent().GetSpeed();


                // Being too slow on contact fails the entry at once. No cooldown starts, so Failed
                // persists until the cars separate past the reset distance or OnReset runs.
                if (speed < debug.Tweaks.GetNearMissMinSpeed())
                {
                    nudgeInfo.SetNudgeState(NudgeInfo.NudgeState.NudgeState_Failed);
                    return true;
                }

                TrackObjectQuery query = GetTrackObjectQuery(otherDriver.GetActor());
                QueryObject queryObject = query.GetQueriedObject1();

                // Impact strength is the absolute component of the queried object's relative
                // velocity along the normal. For example, (3, 0, 4) against normal (0, 0, 1) gives
                // 4, which opens a pending window only if 4 lies within the inclusive min-to-soft
                // range; any other strength leaves the state untouched.
                float collisionDot = Math.Abs(Vector3.dot(queryObject.GetRelativeVelocityWorld(), collisionNormal));

                if (collisionDot >= debug.Tweaks.GetNudgeCollisionMin() && collisionDot <= debug.Tweaks.GetNudgeCollisionStrengthSoft())
                {
                    nudgeInfo.SetNudgeState(NudgeInfo.NudgeState.NudgeState_Pending);
                    // While Pending, the entry is neither nudged nor failed, so a later enter
                    // refills the timer.
                    nudgeInfo.StartPendingTime();
                }
            }
            return true;
        }

        bool OnDriverCollisionStay(Event e)
        {
            return true;
        }

        bool OnDriverCollisionExit(Event e)
        {
            OnCollisionExitEvent exitEvent = e as OnCollisionExitEvent;

            CollisionInfo collision = exitEvent.GetCollisionInfo();
    
            RigidBodyComponent otherDriver = collision.GetOtherRigidBodyComponent();

            NudgeInfo nudgeInfo;
            if (m_NudgeInfos.TryGetValue(otherDriver.GetActor(), out nudgeInfo) && nudgeInfo != null)
            {
                if (nudgeInfo.HasNudged() || nudgeInfo.HasFailed())
                {
                    return true;
                }

                // Only the timer is checked here. Leaving contact while the window still runs is
                // the nudge; a window that has run out was already turned into Failed by
                // NudgeInfo.OnUpdate.
                if (nudgeInfo.GetPendingTime() > 0.0f)
                {
                    OnActionTrigger();
                    GetScene().GetPlayer().PostEvent(new BaseEvent((int)GameEvent.GameEvent.GAMEPLAYEVENT_NEARMISS));
                    nudgeInfo.SetNudgeState(NudgeInfo.NudgeState.NudgeState_Nudged);
                    // Cooldown zeroes the pending timer and later returns the state to None, so
                    // the same driver can be nudged again.
                    nudgeInfo.StartCooldownTime();
                }
            }

            return true;
        }

        public void AddDriver(Driver driver)
        {
            // Dictionary.Add throws on a duplicate key, so each vehicle actor can be added only
            // once.
            m_NudgeInfos.Add(driver.GetVehicleActor(), new NudgeInfo(driver));
            AddDriverActor(driver.GetVehicleActor());
        }

        Dictionary<Actor, NudgeInfo> m_NudgeInfos = new Dictionary<Actor, NudgeInfo>();

        EventDispatch.DispathEventToTypeCallback OnDriverCollisionEnterDelegate;
        EventDispatch.DispathEventToTypeCallback OnDriverCollisionStayDelegate;
        EventDispatch.DispathEventToTypeCallback OnDriverCollisionExitDelegate;

        /// <summary>
        /// Per-driver record holding the state, a pending timer that ends in Failed if contact
        /// lasts too long, and a cooldown timer that ends in None.
        /// </summary>
        public class NudgeInfo
        {
            public enum NudgeState
            {
                NudgeState_None,
                NudgeState_Pending,
                NudgeState_Nudged,
                NudgeState_Failed
            }

            public NudgeInfo(Driver driver)
            {
                m_Driver = driver;
                m_NudgeState = NudgeState.NudgeState_None;
                m_NudgePendingTimer = 0.0f;
                m_NudgeCooldownTimer = 0.0f;


            }

            public void OnUpdate(Timestep timestep)
            {
                // Worked trace: a 0.5 s pending timer with 0.2 s steps goes to 0.3, then 0.1, then
                // −0.1, which marks Failed and starts cooldown. The cooldown block below then
                // subtracts the same step at once, so the cooldown loses one step.
                float time = timestep.GetSeconds();
                if (m_NudgePendingTimer > 0.0f)
                {
                    m_NudgePendingTimer -= time;
                    if (m_NudgePendingTimer <= 0.0f)
                    {
                        SetNudgeState(NudgeState.NudgeState_Failed);
                        StartCooldownTime();
                    }
                }

                if (m_NudgeCooldownTimer  > 0.0f)
                {
                    m_NudgeCooldownTimer -= time;
                    if (m_NudgeCooldownTimer <= 0.0f)
                    {
                        m_NudgeState = NudgeState.NudgeState_None;
                        // Zeroed so the timer doesn't stay negative and the block is skipped until
                        // StartCooldownTime runs again.
                        m_NudgeCooldownTimer = 0.0f;
                    }
                }
            }

            public void Reset()
            {
                m_NudgeState = NudgeState.NudgeState_None;
                m_NudgePendingTimer = 0.0f;
                m_NudgeCooldownTimer = 0.0f;
            }

            public Driver GetDriver()
            {
                return m_Driver;
            }

            public NudgeState GetNudgeState()
            {
                return m_NudgeState;
            }

            public void SetNudgeState(NudgeState state)
            {
                m_NudgeState = state;
            }

            public bool HasNudged()
            {
                return m_NudgeState == NudgeState.NudgeState_Nudged;
            }

            public bool HasFailed()
            {
                return m_NudgeState == NudgeState.NudgeState_Failed;
            }

            public float GetPendingTime()
            {
                return m_NudgePendingTimer;
            }

            public void StartPendingTime()
            {
                m_NudgePendingTimer = debug.Tweaks.GetNudgeMaximumTime();
            }
        
            public void StartCooldownTime()
            {
                // Clearing the pending timer stops a running window from later expiring into
                // Failed.
                m_NudgePendingTimer = 0.0f;
                m_NudgeCooldownTimer = debug.Tweaks.GetNudgeCooldownTime();
            }

            private Driver m_Driver;
            private NudgeState m_NudgeState;
            private float m_NudgePendingTimer;
            private float m_NudgeCooldownTimer;
        }
    }
}
