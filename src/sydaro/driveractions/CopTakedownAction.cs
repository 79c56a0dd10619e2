/*
 * Turns cop takedown game events on the player's vehicle into a driver action. The constructor
 * registers the action with the vehicle's events component, and OnEvent forwards COP_TAKEDOWN to
 * OnCopTakedownEvent while the action is enabled. That handler triggers the action and posts a
 * DRIVERACTION_CopTakedown event on the player, and Dispose unregisters the action.
 */
using System;
using general.components;
using cynovik;
using sydaro.debug;
using sydaro.layers;
using Event = cynovik.Event;

namespace sydaro.driveractions
{
    /// <summary>
    /// This driver action listens for cop takedown events on the player and awards the takedown bounty.
    /// </summary>
    public class CopTakedownAction : DriverAction
    {
        public CopTakedownAction(NFSScene scene, DriverActionManager manager, string name)
            : this(scene, manager, name, DriverAction.DriverActionType.DriverAction_Universal)
        {
        }

        public CopTakedownAction(NFSScene scene, DriverActionManager manager, string name, DriverAction.DriverActionType type)
            : base(scene, manager, name, "RACER_ACTION_COPTAKEDOWN", type)
        {
            this.OnCopTakedownEventDelegate = new EventDispatch.DispathEventToTypeCallback(OnCopTakedownEvent);
            // Registration needs the player's vehicle actor to exist when the action is built.
            scene.GetPlayer().GetVehicleActor().GetComponent<EventsComponent>(EventsComponent.Type()).RegisterEvent(this);
        }

        /// <summary>
        /// Looks up the events component again, so the player must still have the same vehicle
        /// actor for the unregister to reach it.
        /// </summary>
        public void Dispose()
        {
            GetScene().GetPlayer().GetVehicleActor().GetComponent<EventsComponent>(EventsComponent.Type()).UnregisterEvent(this);
        }

        protected override void OnUpdate(Timestep timestep)
        {
        }

        public override bool OnEvent(Event @event)
        {
            if (IsEnabled())
            {
                EventDispatch eventDispatch = new EventDispatch(@event);
                eventDispatch.Dispatch<CopTakedownAction>(this, OnCopTakedownEventDelegate, GameEvent.GameEvent.COP_TAKEDOWN);
                return eventDispatch.GetResult();
            }
            // A disabled action returns true without dispatching anything.
            return true;
        }

        public override void OnReset()
        {
            base.OnReset();
        }

        public override int GetPointsToAward()
        {
            // The tweak value is cast to int, which drops any fractional part, so 250.9 becomes
            // 250.
            return (int)Tweaks.GetCopTakedownBountyValue();
        }

        public bool OnCopTakedownEvent(Event e)
        {
            OnActionTrigger();
            GetScene().GetPlayer().PostEvent(new BaseEvent((int)GameEvent.GameEvent.DRIVERACTION_CopTakedown));
            return true;
        }

        private EventDispatch.DispathEventToTypeCallback OnCopTakedownEventDelegate;
    }
}
