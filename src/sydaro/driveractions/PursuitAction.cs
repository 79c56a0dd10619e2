/*
 * Awards points while pursuit targets are kept close. Each update asks a track query for the
 * squared distance to each enabled target's vehicle and compares it with the squared tweak radius.
 * The timer runs while any target is inside the radius and fires OnActionTrigger once it passes
 * the minimum time, then starts again from zero. Crossing the radius plays enter or exit voice
 * lines, with at least a 30 second delay between them. The delay counts down from construction and
 * from each reset.
 */
using System;
using cynovik;
using cynovik.componentsold;
using cynovik.componentsold.transforms;
using sydaro.gamedata;
using sydaro.car;
using sydaro.layers;
using System.Collections.Generic;
using sydaro.driveractions;
using sydaro.debug;
using sydaro.event_.description;

namespace sydaro.driveractions
{
    public class PursuitAction : DriverAction
    {
        public PursuitAction(NFSScene scene, DriverActionManager manager, string name)
            : this(scene, manager, name, DriverAction.DriverActionType.DriverAction_Universal)
        {
        }

        public PursuitAction(NFSScene scene, DriverActionManager manager, string name, DriverActionType type)
            : base(scene, manager, name, "COP_ACTION_PURSUIT_STARTED", type)
        {
            // m_Pursuing starts true, so the first voice line that can play after the initial
            // delay is the "exit" line if a target is out of range.
            this.m_PursuitTimer = 0.0f;

            this.m_Pursuing = true;
            this.m_VoStartDelay = VOStartDelay;

            // Registers with the player's vehicle EventsComponent; OnEvent accepts every event and
            // does nothing with it.
            this.GetScene().GetPlayer().GetVehicleActor().GetComponent<general.components.EventsComponent>(general.components.EventsComponent.Type()).RegisterEvent(this);
        }

        protected override void OnUpdate(Timestep timestep)
        {
            // Becomes false when any enabled target is outside the radius. With no enabled targets
            // it stays true, so the timer is left as it is.
            bool playerInRadius = true;

            if (this.m_TargetsToPursuit.Count > 0)
            {
                bool anyNear = false;

                foreach (RaycastDriver target in m_TargetsToPursuit)
                {
                    if (target.GetVehicleActor().IsEnabled())
                    {
                        sydaro.queries.TrackObjectQuery trackObjectQuery = this.GetTrackObjectQuery(target.GetVehicleActor());

                        if (trackObjectQuery.GetDistanceSqrBetween() > Tweaks.GetPursuitCopCarRadius() * Tweaks.GetPursuitCopCarRadius())
                        {
                            playerInRadius = false;
                        }
                        else
                        {
                            anyNear = true;
                        }
                    }
                }

                // One target inside is enough to advance the timer, even when another target is
                // outside. The timer resets only when no enabled target is near and at least one
                // is outside.
                if (anyNear)
                {
                    this.m_PursuitTimer += timestep.GetSeconds();
                    // Example: a minimum time of 5 s at 0.016 s per frame fires after about 313
                    // frames, then counts again from zero.
                    if (this.m_PursuitTimer > Tweaks.GetPursuitMinimumTime())
                    {
                        this.m_PursuitTimer = 0.0f;
                        this.OnActionTrigger();
                    }
                }
                else if (!playerInRadius)
                {
                    this.m_PursuitTimer = 0.0f;
                }
            }

            // While the delay runs, transitions are not voiced; m_Pursuing still follows them, so
            // a crossing made during the delay never gets a line later.
            if (m_VoStartDelay > 0.0f)
            {
                m_VoStartDelay -= timestep.GetSeconds();
            }
            else if (m_Pursuing && !playerInRadius)
            {
                PlayVO(GetScene().GetPlayer(), "radius/exit_inner", CarSoundComponent.VOPriority.Chatter);
                m_VoStartDelay = VOStartDelay;
            }
            else if (!m_Pursuing)
            {
                if (playerInRadius)
                {
                    PlayVO(GetScene().GetPlayer(), "radius/enter_inner", CarSoundComponent.VOPriority.Chatter);
                    m_VoStartDelay = VOStartDelay;
                }
            }

            m_Pursuing = playerInRadius;
        }

        public override bool OnEvent(Event event_)
        {
            return true;
        }

        public override void OnReset()
        {
            base.OnReset();

            this.m_TargetsToPursuit.Clear();
            this.m_PursuitTimer = 0.0f;
            this.m_VoStartDelay = VOStartDelay;
        }

        public override int GetPointsToAward()
        {
            return Tweaks.GetPursuitPoints();
        }

        public void AddTargetToPursuit(RaycastDriver target)
        {
            // Matches by reference, so adding the same driver twice has no effect and does not
            // register its actor again.
            foreach (RaycastDriver driver in m_TargetsToPursuit)
            {
                if (driver == target)
                {
                    return;
                }
            }

            m_TargetsToPursuit.Add(target);
            AddDriverActor(target.GetVehicleActor());
        }

        public void RemoveTargetToPursuit(RaycastDriver target)
        {
            foreach (RaycastDriver driver in m_TargetsToPursuit)
            {
                if (driver == target)
                {
                    m_TargetsToPursuit.Remove(driver);
                    // The break leaves the loop right after Remove, before the enumerator would
                    // see the changed list.
                    break;
                }
            }
        }

        private float m_PursuitTimer;

        private List<RaycastDriver> m_TargetsToPursuit = new List<RaycastDriver>();

        private float m_VoStartDelay;
        private bool m_Pursuing;
        /// <summary>
        /// The delay in seconds used to refill m_VoStartDelay.
        /// </summary>
        private float VOStartDelay = 30.0f;
    }
}
