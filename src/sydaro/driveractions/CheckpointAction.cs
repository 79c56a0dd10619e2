/*
 * A driver action that fires each time the player's vehicle crosses a track check line and awards
 * the checkpoint points from the tweaks. The constructor subscribes it to the events component of
 * the player's vehicle, so it is driven by events instead of by updates.
 */
using cynovik;
using sydaro.layers;
using general.components;

namespace sydaro.driveractions
{
	public class CheckpointAction : DriverAction
	{
		/// <summary>
		/// Kept in a field so the dispatch delegate is created once rather than on every event.
		/// </summary>
		EventDispatch.DispathEventToTypeCallback OnCheckpointEventDelegate;

		public CheckpointAction(NFSScene scene, DriverActionManager manager, string name)
			: this( scene, manager, name, DriverActionType.DriverAction_Universal )
		{
		}

		public CheckpointAction(NFSScene scene, DriverActionManager manager, string name, DriverActionType type)
			: base( scene, manager, name, "UNIVERSAL_ACTION_CHECKPOINT", type )
		{
			OnCheckpointEventDelegate = OnCheckpointEvent;

			// The scene must already have a player whose vehicle actor carries an EventsComponent
			// when this action is built.
			EventsComponent eventsComponent = scene.GetPlayer().GetVehicleActor().GetComponent<EventsComponent>( EventsComponent.Type() );
			eventsComponent.RegisterEvent( this );
		}

		protected override void OnUpdate(Timestep timestep)
		{
			// NOTE: Intentionally do nothing here
		}

		/// <summary>
		/// While disabled, every event is passed over with true. While enabled, only check-line
		/// events reach OnCheckpointEvent, and the dispatcher's result is returned.
		/// </summary>
		public override bool OnEvent(Event event_)
		{
			if ( IsEnabled() )
			{
				EventDispatch eventDispatch = new EventDispatch( event_ );
				eventDispatch.Dispatch<CheckpointAction>( this, OnCheckpointEventDelegate, GameEvent.GameEvent.TRACK_CROSSED_CHECK_LINE );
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
			return debug.Tweaks.GetCheckpointPoints();
		}

		public bool OnCheckpointEvent( Event e )
		{
			OnActionTrigger();
			return true;
		}
	}
}
