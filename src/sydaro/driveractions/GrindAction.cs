/*
 * Turns sustained, fast contact between the player's vehicle and registered driver vehicles into a
 * scored grind action. Collision-stay events from the player's vehicle mark a driver's GrindInfo
 * as grinding when the player's speed is at least the grind minimum, and collision-exit clears
 * that flag. Each update advances every GrindInfo's contact timer. The action begins once any
 * driver has been grinding longer than the nudge maximum time, and ends when none has. Reset
 * empties the driver table, so drivers must be added again through AddDriver afterwards.
 */
using cynovik;
using System;
using System.Collections.Generic;
using sydaro.layers;
using general.components;
using cynovik.componentsold;
using sydaro.physics;
using sydaro.GameEvent;
using sydaro.debug;
using sydaro.car;

namespace sydaro.driveractions
{
    public class GrindAction : DriverActionAccumulative
    {
        /// <summary>
        /// Per-driver contact state: a grinding flag plus how long it has stayed set without a
        /// break.
        /// </summary>
        public class GrindInfo
        {
            private Driver m_Driver;
            private bool m_Grinding;
            private float m_GrindTime;

            public GrindInfo(Driver driver)
            {
                m_Driver = driver;
                m_Grinding = false;
                m_GrindTime = 0.0f;
            }

            /// <summary>
            /// The timer measures only unbroken contact: with 0.1 s steps, five grinding updates
            /// give 0.5 s, and a single update with the flag cleared drops it back to 0.
            /// </summary>
            public void OnUpdate(Timestep timestep)
            {
                float seconds = timestep.GetSeconds();

                if (IsGrinding())
                {
                    m_GrindTime += seconds;
                }
                else
                {
                    m_GrindTime = 0.0f;
                }
            }

            public Driver GetDriver()
            {
                return m_Driver;
            }

            public void SetGrinding(bool grinding)
            {
                m_Grinding = grinding;
            }

            public bool IsGrinding()
            {
                return m_Grinding;
            }

            public float GetGrindTime()
            {
                return m_GrindTime;
            }
        }

        private bool m_Grinding;

        /// <summary>
        /// Keyed by the driver's vehicle actor so a collision's other rigid body actor can be
        /// looked up directly; Dictionary.Add throws if the same vehicle is added twice.
        /// </summary>
        Dictionary<Actor, GrindInfo> m_GrindInfos = new Dictionary<Actor, GrindInfo>();

        EventDispatch.DispathEventToTypeCallback OnDriverCollisionEnterDelegate;

        EventDispatch.DispathEventToTypeCallback OnDriverCollisionStayDelegate;

        EventDispatch.DispathEventToTypeCallback OnDriverCollisionExitDelegate;

        public GrindAction(NFSScene scene, DriverActionManager manager, string name) : this(scene, manager, name, DriverActionType.DriverAction_Universal)
        {

        }

        public GrindAction(NFSScene scene, DriverActionManager manager, string name, DriverActionType type) : base(scene, manager, name, "UNIVERSAL_ACTION_GRIND", type)
        {

            OnDriverCollisionEnterDelegate = new EventDispatch.DispathEventToTypeCallback(OnDriverCollisionEnter);

            OnDriverCollisionStayDelegate = new EventDispatch.DispathEventToTypeCallback(OnDriverCollisionStay);

            OnDriverCollisionExitDelegate = new EventDispatch.DispathEventToTypeCallback(OnDriverCollisionExit);

            m_Grinding = false;

            // Only the player's vehicle is subscribed, so only collisions involving the player
            // reach OnEvent; this happens once here and is not repeated on reset.
            scene.GetPlayer().GetVehicleActor().GetComponent<EventsComponent>(EventsComponent.Type()).RegisterEvent(this);
        }

        public void AddDriver(Driver driver)
        {
            m_GrindInfos.Add(driver.GetVehicleActor(), new GrindInfo(driver));

            AddDriverActor(driver.GetVehicleActor());
        }

        override protected void OnUpdate(Timestep timestep)
        {
            bool grinding = false;

            foreach (GrindInfo grindInfo in m_GrindInfos.Values)
            {
                grindInfo.OnUpdate(timestep);

                // Contact must last strictly longer than the nudge maximum time, so shorter
                // touches never start the action.
                if (grindInfo.IsGrinding()
                    && grindInfo.GetGrindTime() > Tweaks.GetNudgeMaximumTime())
                {
                    grinding = true;
                }
            }

            // Begin and end fire only when the combined state changes, not on every frame, and
            // both run before the base update for this frame.
            if (m_Grinding)
            {
                if (!grinding)
                {
                    OnEndAction();
                }
            }
            else
            {
                if (grinding)
                {
                    OnBeginAction();
                }
            }

            m_Grinding = grinding;

            base.OnUpdate(timestep);
        }

        public override void OnReset()
        {
            base.OnReset();

            // With the table empty, no collision matches a driver until AddDriver is called again.
            m_GrindInfos.Clear();
            m_Grinding = false;
        }

        public override int GetPointsToAward()
        {
            return Tweaks.GetGrindPointsPerIteration();
        }

        public override float GetPointsIterationTime()
        {
            return Tweaks.GetGrindPointsIterationTime();
        }

        override public bool OnEvent(Event event_)
        {
            // While disabled, the event is reported as handled without being dispatched, so no
            // grinding flags change.
            if(!IsEnabled())
            {
                return true;
            }

            EventDispatch ed = new EventDispatch(event_);

            ed.Dispatch<GrindAction>(this, OnDriverCollisionEnterDelegate, GameEvent.GameEvent.RIGIDBODY_OnCollisionEnter);
            ed.Dispatch<GrindAction>(this, OnDriverCollisionStayDelegate, GameEvent.GameEvent.RIGIDBODY_OnCollisionStay);
            ed.Dispatch<GrindAction>(this, OnDriverCollisionExitDelegate, GameEvent.GameEvent.RIGIDBODY_OnCollisionExit);

            return ed.GetResult();
        }

        /// <summary>
        /// Contact start is ignored; the grinding flag is driven only by stay and exit events.
        /// </summary>
        private bool OnDriverCollisionEnter(Event e)
        {
            return true;
        }

        private bool OnDriverCollisionStay(Event e)
        {
            OnCollisionStayEvent event_ = e as OnCollisionStayEvent;

            CollisionInfo ci = event_.GetCollisionInfo();

            RigidBodyComponent otherRigidBody = ci.GetOtherRigidBodyComponent();

            GrindInfo grindInfo = null;

            // Collisions with actors that were never added are ignored. The speed tested is the
            // player's, not the other driver's, so slowing below the minimum while still touching
            // clears the flag and resets the timer on the next update.
            if (m_GrindInfos.TryGetValue(otherRigidBody.GetActor(), out grindInfo))
            {
                RaycastDriver player = GetScene().GetPlayer();

                float kph = player.GetRaycastCarComponent().GetSpeed();

                if (kph < Tweaks.GetGrindMinSpeed())
                {
                    grindInfo.SetGrinding(false);
                }
                else
                {
                    grindInfo.SetGrinding(true);
                }
            }

            return true;
        }

        private bool OnDriverCollisionExit(Event e)
        {
            OnCollisionExitEvent event_ = e as OnCollisionExitEvent;

            CollisionInfo ci = event_.GetCollisionInfo();

            RigidBodyComponent otherRigidBody = ci.GetOtherRigidBodyComponent();

            GrindInfo grindInfo = null;

            if(m_GrindInfos.TryGetValue(otherRigidBody.GetActor(), out grindInfo))
            {
                if (grindInfo != null)
                {
                    grindInfo.SetGrinding(false);
                }
            }
            
            return true;
        }
    }
}
