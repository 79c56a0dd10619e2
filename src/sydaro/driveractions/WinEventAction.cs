/*
 * Awards a fixed number of points when the player's vehicle raises a WIN_EVENT game event. The
 * constructor registers the action with the vehicle's EventsComponent, and OnEvent passes matching
 * events to OnWinEvent, which calls OnActionTrigger. The point value comes from Tweaks, and
 * per-frame updates do nothing.
 */
using System;

using cynovik.componentsold;
using sydaro.event_;

namespace sydaro.driveractions
{
    public class WinEventAction : DriverAction
    {
        private cynovik.EventDispatch.DispathEventToTypeCallback OnWinEventDelegate;

        public WinEventAction(sydaro.layers.NFSScene scene, DriverActionManager manager, string name)
            : this(scene, manager, name, DriverActionType.DriverAction_Universal)
        {}

        public WinEventAction(sydaro.layers.NFSScene scene, DriverActionManager manager, string name, DriverActionType type)
            : base(scene, manager, name, "UNIVERSAL_ACTION_WINEVENT", type)
        {
            OnWinEventDelegate = new cynovik.EventDispatch.DispathEventToTypeCallback(OnWinEvent);
            scene.GetPlayer().GetVehicleActor().GetComponent<general.components.EventsComponent>(general.components.EventsComponent.Type()).RegisterEvent(this);
        }

        protected override void OnUpdate(cynovik.Timestep timestep)
        {
        }

        /// <summary>
        /// When the action is disabled, this returns true without dispatching, so the win is not
        /// counted.
        /// </summary>
        public override bool OnEvent(cynovik.Event event_)
        {
            if (IsEnabled())
            {
                cynovik.EventDispatch eventDispatch = new cynovik.EventDispatch(event_);

                eventDispatch.Dispatch<WinEventAction>(
                    this, OnWinEventDelegate, sydaro.GameEvent.GameEvent.WIN_EVENT);

                return eventDispatch.GetResult();
            }

            return true;
        }

        public override void OnReset()
        {
            base.OnReset();
        }

        public override int GetPointsToAward()
        {
            return sydaro.debug.Tweaks.GetWinEventPoints();
        }

        /// <summary>
        /// Each WIN_EVENT received while enabled triggers the action once.
        /// </summary>
        private bool OnWinEvent(cynovik.Event event_)
        {
            OnActionTrigger();

            return true;
        }
    }
}
