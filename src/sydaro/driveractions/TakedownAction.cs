/*
 * Awards a fixed 200 points through the base OnActionTrigger whenever an interceptor takedown or
 * crackdown takedown event reaches it. The constructor registers the action with the
 * EventsComponent on the player's vehicle actor, so the scene must already have a player with that
 * component. Dispose unregisters it from the same place. The per-frame update does nothing.
 */
using System;

using cynovik;
using cynovik.componentsold;
using cynovik.componentsold.transforms;
using cynovik.debug;
using Vectormath.Aos;
using general.components;
using sydaro.GameEvent;
using sydaro.layers;
using sydaro.car;
using sydaro.physics;
using sydaro.driveractions;

namespace sydaro.driveractions
{
    public class TakedownAction : DriverAction
    {
        private EventDispatch.DispathEventToTypeCallback OnTakedownEventDelegate;
        private EventDispatch.DispathEventToTypeCallback OnCrackdownTakedownEventDelegate;

        /// <summary>
        /// Sets the action type to universal when none is given.
        /// </summary>
        public TakedownAction(NFSScene scene, DriverActionManager manager, String name)
            : this(scene, manager, name, DriverActionType.DriverAction_Universal)
        {

        }

        public TakedownAction(NFSScene scene, DriverActionManager manager, String name, DriverActionType type)
            : base(scene, manager, name, "COP_ACTION_TAKEDOWN", type)
        {
            OnTakedownEventDelegate = new EventDispatch.DispathEventToTypeCallback(OnTakedownEvent);
            OnCrackdownTakedownEventDelegate = new EventDispatch.DispathEventToTypeCallback(OnCrackdownTakedownEvent);

            EventsComponent eventsComponent = scene.GetPlayer().GetVehicleActor().GetComponent<EventsComponent>(EventsComponent.Type());
            eventsComponent.RegisterEvent(this);

        }

        /// <summary>
        /// Looks the component up again through GetScene, so this must run before Destructor clears
        /// the scene reference.
        /// </summary>
        public void Dispose()
        {
            EventsComponent eventsComponent = GetScene().GetPlayer().GetVehicleActor().GetComponent<EventsComponent>(EventsComponent.Type());
            eventsComponent.UnregisterEvent(this);
        }

        protected override void OnUpdate(Timestep timestep)
        {

        }

        public override void OnReset()
        {
            base.OnReset();
        }

        public override int GetPointsToAward()
        {
            return 200;
        }

        /// <summary>
        /// Offers the event to both handlers and returns the dispatcher's combined result. A
        /// disabled action ignores the event and returns true.
        /// </summary>
        public override bool OnEvent(Event event_)
        {
            if (IsEnabled())
            {
                EventDispatch event_dispatch = new EventDispatch(event_);

                event_dispatch.Dispatch(this, OnTakedownEventDelegate, GameEvent.GameEvent.INTERCEPTOR_TAKEDOWN);
                event_dispatch.Dispatch(this, OnCrackdownTakedownEventDelegate, GameEvent.GameEvent.CRACKDOWN_TAKEDOWN);

                return event_dispatch.GetResult();
            }
            return true;
        }

        private bool OnTakedownEvent(Event event_)
        {
            OnActionTrigger();

            return true;
        }

        private bool OnCrackdownTakedownEvent(Event event_)
        {
            OnActionTrigger();

            return true;
        }
    }
}
