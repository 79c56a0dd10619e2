/*
 * Tracks the player vehicle's air time as an accumulative driver action, driven by events from the
 * vehicle's EventsComponent. OnEvent routes in-air, on-ground and rigid-body collision events to
 * private handlers. An in-air event starts the action through OnBeginAction, and contact with
 * collision group 24, 2, 4 or 8 can end it through OnEndAction. The handlers share m_InAir and
 * m_CollidingWithTrack: the second flag blocks a new start while the car still touches group 24,
 * and only a group-24 exit clears it. OnUpdate only counts m_AirTimeCooldown down while the car is
 * grounded.
 */
using System;

using cynovik.componentsold;

using sydaro.physics;

namespace sydaro.driveractions
{
    public class AirTimeAction : DriverActionAccumulative
    {
        /// <summary>
        /// Each handler is wrapped in a delegate once and kept in a field, so every OnEvent call
        /// reuses the same five delegates. Registering with the player's vehicle EventsComponent is
        /// how vehicle events reach OnEvent. Without that call the action would never start.
        /// </summary>
        public AirTimeAction(sydaro.layers.NFSScene scene, DriverActionManager manager, string name, DriverActionType type)
            : base(scene, manager, name, "UNIVERSAL_ACTION_JUMP", type)
        {
            OnDriverInAirDelegate = new cynovik.EventDispatch.DispathEventToTypeCallback(OnDriverInAir);
            OnDriverOnGroundDelegate = new cynovik.EventDispatch.DispathEventToTypeCallback(OnDriverOnGround);
            OnDriverCollisionEnterDelegate = new cynovik.EventDispatch.DispathEventToTypeCallback(OnDriverCollisionEnter);
            OnDriverCollisionStayDelegate = new cynovik.EventDispatch.DispathEventToTypeCallback(OnDriverCollisionStay);
            OnDriverCollisionExitDelegate = new cynovik.EventDispatch.DispathEventToTypeCallback(OnDriverCollisionExit);

            // State starts grounded, with no track contact and no cooldown, matching what OnReset
            // restores.
            m_InAir = false;
            m_CollidingWithTrack = false;
            m_AirTimeCooldown = 0.0f;

            GetScene().GetPlayer().GetVehicleActor().GetComponent<general.components.EventsComponent>(general.components.EventsComponent.Type()).RegisterEvent(this);
        }

        protected override void OnUpdate(cynovik.Timestep timestep)
        {
            float dt = timestep.GetSeconds();

            // The cooldown runs down only while grounded and only while it is positive. For
            // example, 0.5 with dt 0.016 drops to 0.484 in one frame and can end slightly below
            // zero.
            if (!InAir() && m_AirTimeCooldown > 0.0f)
            {                
                m_AirTimeCooldown -= dt;
            }
        }

        /// <summary>
        /// When the action is disabled, no handler runs and false is returned. Otherwise all five
        /// Dispatch calls are tried in turn against the one event, and each takes effect only when
        /// the event matches its GameEvent id. The dispatcher's result is returned.
        /// </summary>
        public override bool OnEvent(cynovik.Event event_)
        {
            if (IsEnabled())
            {
                cynovik.EventDispatch eventDispatch = new cynovik.EventDispatch(event_);

                eventDispatch.Dispatch<AirTimeAction>(this, OnDriverInAirDelegate, sydaro.GameEvent.GameEvent.DRIVERACTIONS_DRIVER_IN_AIR);
                eventDispatch.Dispatch<AirTimeAction>(this, OnDriverOnGroundDelegate, sydaro.GameEvent.GameEvent.DRIVERACTIONS_DRIVER_ON_GROUND);
                eventDispatch.Dispatch<AirTimeAction>(this, OnDriverCollisionEnterDelegate, sydaro.GameEvent.GameEvent.RIGIDBODY_OnCollisionEnter);
                eventDispatch.Dispatch<AirTimeAction>(this, OnDriverCollisionStayDelegate, sydaro.GameEvent.GameEvent.RIGIDBODY_OnCollisionStay);
                eventDispatch.Dispatch<AirTimeAction>(this, OnDriverCollisionExitDelegate, sydaro.GameEvent.GameEvent.RIGIDBODY_OnCollisionExit);

                return eventDispatch.GetResult();
            }

            return false;
        }

        /// <summary>
        /// A new air phase begins only if the car is not already airborne and is not touching group
        /// 24. Repeated in-air events therefore call OnBeginAction once per phase.
        /// </summary>
        private bool OnDriverInAir(cynovik.Event e)
        {
            if (!m_InAir && !m_CollidingWithTrack)
            {
                SetInAir(true);
                OnBeginAction();
            }

            return true;
        }

        /// <summary>
        /// Clears the airborne flag without calling OnEndAction. A later collision handler's
        /// OnEndAction is what ends the action.
        /// </summary>
        private bool OnDriverOnGround(cynovik.Event e)
        {
            if (InAir())
            {
                SetInAir(false);
            }

            return true;
        }

        private bool OnDriverCollisionEnter(cynovik.Event e)
        {
            // The other body's collision group decides the outcome. The switch has only a default
            // branch, so all the logic sits in the if/else chain on the group value.
            OnCollisionEnterEvent collisionEnterEvent = e as OnCollisionEnterEvent;

            CollisionInfo collisionInfo = collisionEnterEvent.GetCollisionInfo();
            RigidBodyComponent thisRigidBody = collisionInfo.GetOtherRigidBodyComponent();
            short group = thisRigidBody.GetCollisionGroup();

            switch (group)
            {
                default:
                    {
                        // With group 24, the track-contact flag is set when grounded, or when
                        // airborne with no wheel grounded; the cooldown is restarted only in the
                        // airborne case. Landing airborne with a wheel already grounded leaves the
                        // flag untouched. In every group-24 case the action is then ended.
                        if (thisRigidBody.GetCollisionGroup() == 24)
                        {
                            // If we're in the air, then we touched the ground, end air time
                            if (InAir())
                            {
                                // But only if we aren't landing on two wheels
                                if (!GetScene().GetPlayer().GetRaycastCarComponent().IsOneWheelGrounded())
                                {
                                    m_CollidingWithTrack = true;
                                    m_AirTimeCooldown = sydaro.debug.Tweaks.GetAirTimeCooldown();
                                }
                            }
                            else
                            {
                                m_CollidingWithTrack = true;
                            }

                            SetInAir(false);
                            OnEndAction();
                        }
                        else if (thisRigidBody.GetCollisionGroup() == 2 ||
                                 thisRigidBody.GetCollisionGroup() == 4)
                        {
                            // Are we in the air?
                            if (InAir())
                            {
                                // End air time
                                SetInAir(false);
                                // Groups 2 and 4 end the action only if the car was airborne;
                                // contact while grounded changes nothing.
                                OnEndAction();
                            }
                        }
                        break;
                    }
            }

            return true;
        }

        private bool OnDriverCollisionStay(cynovik.Event e)
        {
            // Applies the group-24 landing rules to an ongoing group-8 contact. Here OnEndAction
            // is called before SetInAir(false), the reverse of the enter handler. Other groups are
            // ignored.
            OnCollisionStayEvent collisionStayEvent = e as OnCollisionStayEvent;

            CollisionInfo collisionInfo = collisionStayEvent.GetCollisionInfo();
            RigidBodyComponent thisRigidBody = collisionInfo.GetOtherRigidBodyComponent();

            switch (thisRigidBody.GetCollisionGroup())
            {
                case 8:
                    {
                        if (InAir())
                        {
                            if (!GetScene().GetPlayer().GetRaycastCarComponent().IsOneWheelGrounded())
                            {
                                m_CollidingWithTrack = true;
                                m_AirTimeCooldown = sydaro.debug.Tweaks.GetAirTimeCooldown();
                            }
                        }
                        else
                        {
                            m_CollidingWithTrack = true;
                        }

                        OnEndAction();
                        SetInAir(false);
                    }
                    break;
            }

            return true;
        }

        private bool OnDriverCollisionExit(cynovik.Event e)
        {
            // Only leaving group 24 clears the track-contact flag. A flag set by a group-8 stay
            // therefore remains set until a group-24 exit arrives, and until then OnDriverInAir
            // cannot start a new phase.
            OnCollisionExitEvent collisionExitEvent = e as OnCollisionExitEvent;

            CollisionInfo collisionInfo = collisionExitEvent.GetCollisionInfo();
            RigidBodyComponent thisRigidBody = collisionInfo.GetOtherRigidBodyComponent();

            short group = thisRigidBody.GetCollisionGroup();
            switch (group)
            {
                default:
                {
                    if (thisRigidBody.GetCollisionGroup() == 24)
                    {
                        m_CollidingWithTrack = false;
                    }
                    break;
                }
            }

            return true;
        }

        /// <summary>
        /// Resets the airborne flag and cooldown after the base reset. m_CollidingWithTrack is not
        /// touched here.
        /// </summary>
        public override void OnReset()
        {
            base.OnReset();
            SetInAir(false);
            m_AirTimeCooldown = 0.0f;
        }

        /// <summary>
        /// Points and iteration time both come from the debug Tweaks settings, so tuning happens
        /// there rather than in this class.
        /// </summary>
        public override int GetPointsToAward()
        {
            return sydaro.debug.Tweaks.GetAirTimePointsPerIteration();
        }

        public override float GetPointsIterationTime()
        {
            return sydaro.debug.Tweaks.GetAirTimeIterationTime();
        }

        public bool InAir()
        {
            return m_InAir;
        }

        public void SetInAir(bool inAir)
        {
            m_InAir = inAir;
        }

        /// <summary>
        /// Set by the in-air handler and cleared by ground and collision handlers; read through
        /// InAir().
        /// </summary>
        private bool m_InAir;
        /// <summary>
        /// True while the car is taken to be in contact with group 24; it gates OnDriverInAir.
        /// </summary>
        private bool m_CollidingWithTrack;
        /// <summary>
        /// Seconds loaded from Tweaks on an airborne landing; OnUpdate reduces it while grounded.
        /// </summary>
        private float m_AirTimeCooldown;

        private cynovik.EventDispatch.DispathEventToTypeCallback OnDriverInAirDelegate;
        private cynovik.EventDispatch.DispathEventToTypeCallback OnDriverOnGroundDelegate;
        private cynovik.EventDispatch.DispathEventToTypeCallback OnDriverCollisionEnterDelegate;
        private cynovik.EventDispatch.DispathEventToTypeCallback OnDriverCollisionStayDelegate;
        private cynovik.EventDispatch.DispathEventToTypeCallback OnDriverCollisionExitDelegate;
    }
}
