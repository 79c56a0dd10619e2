/*
 * Awards points when the player has stayed away from every tracked, enabled opponent for long
 * enough. Targets are added and removed by reference through AddTargetToEvade and
 * RemoveTargetToEvade. Each update measures the squared distance to each enabled target. Any
 * target within the radius resets a timer; otherwise the timer grows until it passes the minimum
 * time, then OnActionTrigger fires and the timer restarts. OnEvent ignores every event and returns
 * true.
 */
using System;
using System.Collections.Generic;

using cynovik.componentsold;

using sydaro.car;
using sydaro.queries;

namespace sydaro.driveractions
{
    public class EvadeAction : DriverAction
    {
        public EvadeAction(sydaro.layers.NFSScene scene, DriverActionManager manager, string name)
            : this(scene, manager, name, DriverActionType.DriverAction_Universal)
        {}

        public EvadeAction(sydaro.layers.NFSScene scene, DriverActionManager manager, string name, DriverActionType type)
            : base(scene, manager, name, "RACER_ACTION_EVASION_STARTED", type)
        {
            m_EvasionTimer = 0;
            GetScene().GetPlayer().GetVehicleActor().GetComponent<general.components.EventsComponent>(general.components.EventsComponent.Type()).RegisterEvent(this);
        }

        /// <summary>
        /// Duplicates are dropped by reference comparison, so a target is stored and registered
        /// through AddDriverActor once at most.
        /// </summary>
        public void AddTargetToEvade(RaycastDriver target)
        {
            foreach (RaycastDriver iter in m_TargetsToEvade)
            {
                if (iter == target)
                {
                    return;
                }
            }

            m_TargetsToEvade.Add(target);

            AddDriverActor(target.GetVehicleActor());
        }

        protected override void OnUpdate(cynovik.Timestep timestep)
        {
            // anyActive lets the timer change only when at least one target is non-null and
            // enabled; with none, the timer neither resets nor advances.
            if (m_TargetsToEvade.Count > 0)
            {
                bool anyActive = false;
                bool anyNear = false;

                foreach (RaycastDriver targetToEvade in m_TargetsToEvade)
                {
                    if (targetToEvade != null && targetToEvade.IsEnabled())
                    {
                        anyActive = true;

                        TrackObjectQuery trackObjectQuery = GetTrackObjectQuery(targetToEvade.GetVehicleActor());

                        // Squared distance is compared against the squared radius so no square
                        // root is needed. For example, a radius of 50 compares against 2500.
                        if (trackObjectQuery.GetDistanceSqrBetween() < (sydaro.debug.Tweaks.GetEvadeCopCarRadius()*sydaro.debug.Tweaks.GetEvadeCopCarRadius()))
                        {
                            anyNear = true;
                        }
                    }
                }

                if (anyActive)
                {
                    if (anyNear)
                    {
                        m_EvasionTimer = 0f;
                    }
                    else
                    {
                        m_EvasionTimer += timestep.GetSeconds();

                        // The comparison is strict, so the timer must pass the minimum rather than
                        // reach it. Resetting it before triggering starts the next evasion count
                        // from zero.
                        if (m_EvasionTimer > sydaro.debug.Tweaks.GetEvadeMinimumTime())
                        {
                            m_EvasionTimer = 0f;

                            OnActionTrigger();
                        }
                    }
                }
            }
        }

        public override bool OnEvent(cynovik.Event event_)
        {
            return true;
        }

        /// <summary>
        /// Reset empties the target list, so callers must add targets again after a reset.
        /// </summary>
        public override void OnReset()
        {
            base.OnReset();
            m_TargetsToEvade.Clear();
            m_EvasionTimer = 0;
        }

        public override int GetPointsToAward()
        {
            return sydaro.debug.Tweaks.GetEvadePoints();
        }

        /// <summary>
        /// Returns right after Remove, because continuing a foreach over a List after changing it
        /// throws an InvalidOperationException. Only the first match is removed, which is enough
        /// since AddTargetToEvade prevents duplicates.
        /// </summary>
        public void RemoveTargetToEvade(RaycastDriver target)
        {
            foreach (RaycastDriver iter in m_TargetsToEvade)
            {
                if (iter == target)
                {
                    m_TargetsToEvade.Remove(iter);
                    return;
                }
            }
        }

        public override bool IsDisabledInTutorial()
        {
            return true;
        }

        private List<RaycastDriver> m_TargetsToEvade = new List<RaycastDriver>();
        private float m_EvasionTimer;
    }
}
