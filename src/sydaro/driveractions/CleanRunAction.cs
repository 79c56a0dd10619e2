using System;
using Vectormath.Aos;
using cynovik;
using general.components;
using general.math;
using sydaro.car;
using sydaro.layers;

namespace sydaro.driveractions
{
    // Points each time the player drives for the clean run time above the minimum speed without touching anything;
    // a collision starts the run again.
    public class CleanRunAction : DriverAction
    {
        public CleanRunAction(NFSScene scene, DriverActionManager manager, string name)
            : this(scene, manager, name, DriverActionType.DriverAction_Universal)
        {
        }

        public CleanRunAction(NFSScene scene, DriverActionManager manager, string name, DriverActionType type)
            : base(scene, manager, name, "UNIVERSAL_ACTION_CLEANRUN", type)
        {
            OnCollisionEnterDelegate = new EventDispatch.DispathEventToTypeCallback(OnCollisionEnter);
            scene.GetPlayer().GetVehicleActor().GetComponent<EventsComponent>(EventsComponent.Type()).RegisterEvent(this);
            m_CleanTime = 0.0f;
        }

        protected override void OnUpdate(Timestep timestep)
        {
            Vector3 velocity = GetScene().GetPlayer().GetRaycastCarComponent().GetRigidBodyComponent().GetLinearVelocity();
            // Speed is taken in the XZ plane only, so vertical motion such as falling neither
            // keeps a run alive nor ends it.
            float speed = Vector2.length(new Vector2(velocity.mX, velocity.mZ));

            // The tweak is in km/h and velocity is in m/s. For example, 36 km/h becomes 10 m/s.
            if (speed < MathUtilities.KMHtoMS(sydaro.debug.Tweaks.GetCleanRunMinSpeedKPH()))
            {
                m_CleanTime = 0.0f;
                return;
            }

            m_CleanTime += timestep.GetSeconds();
            // The timer goes back to zero instead of carrying the overshoot. With a 5 s run time
            // and 5.02 s accumulated, the extra 0.02 s is lost.
            if (m_CleanTime >= sydaro.debug.Tweaks.GetCleanRunTime())
            {
                m_CleanTime = 0.0f;
                OnActionTrigger();
                GetScene().GetPlayer().PostEvent(new BaseEvent((int)GameEvent.GameEvent.DRIVERACTION_CleanRun));
            }
        }

        public override bool OnEvent(Event event_)
        {
            if (IsEnabled())
            {
                EventDispatch dispatcher = new EventDispatch(event_);
                dispatcher.Dispatch<CleanRunAction>(this, OnCollisionEnterDelegate, GameEvent.GameEvent.RIGIDBODY_OnCollisionEnter);
                return dispatcher.GetResult();
            }
            return false;
        }

        public override void OnReset()
        {
            base.OnReset();
            m_CleanTime = 0.0f;
        }

        public override int GetPointsToAward()
        {
            return sydaro.debug.Tweaks.GetCleanRunPoints();
        }

        private bool OnCollisionEnter(Event event_)
        {
            // Any collision resets the run, whatever the other body's group.
            m_CleanTime = 0.0f;
            // Reports false, and that result is what OnEvent returns for this event.
            return false;
        }

        private EventDispatch.DispathEventToTypeCallback OnCollisionEnterDelegate;
        private float m_CleanTime;
    }
}
