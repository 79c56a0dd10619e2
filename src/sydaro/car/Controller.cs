/*
 * Abstract base for whatever drives a vehicle. It holds the vehicle actor, that vehicle's
 * input-state component, a track component and an optional power-up manager. Subclasses supply the
 * per-frame driving through OnUpdate and the set-up hooks. Update does nothing until both
 * SetVehicle and SetTrackComponent have received non-null values. PrepareUpdate copies the six
 * current inputs into an outgoing InputState, and deactivation zeroes them.
 */
using System;
using cynovik;
using cynovik.componentsold;
using sydaro.track;
using sydaro.powerups;
using sydaro.multiplayer;


namespace sydaro.car
{
	public abstract class Controller
	{
		protected Actor m_Vehicle;
		protected PowerUpManager m_PowerUpManager;
		protected bool m_InControl;

		public Controller()
		{
			m_Active = false;
			m_VehicleInputStateComponent = null;
			m_Vehicle = null;
			m_TrackComponent = null;
			m_InControl = true;
		}
	
		/// <summary>
		/// A hook fires only when the state actually changes, so repeated calls with the same value
		/// do nothing. Deactivating also zeroes every input on the input component, which requires
		/// that a vehicle was set first.
		/// </summary>
		public void SetActive( bool active )
		{
			if(  active != m_Active )
			{
				m_Active = active;
				if( m_Active )
				{
					OnActivate();
				}
				else
				{
					OnDeactivate();
					//clear the inputs
					m_VehicleInputStateComponent.ResetInput();	   
				}
			}
		}

		public bool GetActive()
		{
			return m_Active;
		}

		public void Update( Timestep timestep )
		{
			// OnUpdate runs even while inactive; only the power-up manager tick depends on the
			// active flag.
			if( m_Vehicle != null && m_TrackComponent != null )
			{
				if( m_PowerUpManager != null && m_Active )
				{
					m_PowerUpManager.Update( timestep );
				}

				OnUpdate( timestep );	   
			}
		}

		public void SetVehicle( Actor vehicle )
		{
			m_Vehicle = vehicle;
			// A null vehicle keeps the previously fetched input component and skips OnSetVehicle.
			if( m_Vehicle != null )
			{
			  m_VehicleInputStateComponent = m_Vehicle.GetComponent<VehicleInputStateComponent>( VehicleInputStateComponent.Type() );
			  OnSetVehicle();
			}
		}

		public void SetTrackComponent( TrackComponent trackComponent )
		{
			m_TrackComponent = trackComponent;
			if( trackComponent != null )
			{
			  OnSetTrackComponent();
			}
		}

		public PowerUpManager GetPowerUpManager()
		{
			return m_PowerUpManager;
		}

		public void SetPowerUpManager( PowerUpManager manager )
		{
			m_PowerUpManager = manager;
		}

		public virtual void Reset()
		{}

		/**
		 * Called to set the actual input values which we want to send over the network.
		 * This is different on the AI and the player. This is mostly so that we're not 
		 * trying to set the vehicle's input state at the same time as we're also trying 
		 * to apply those input states to the vehicle.
		 */
		public virtual void PrepareUpdate( InputState inputUpdate )
		{
			// The values come from the vehicle's input component, so SetVehicle must have been
			// given a vehicle before this is called.
			inputUpdate.steeringAngle = m_VehicleInputStateComponent.GetInput( VehicleInputStateComponent.InputType.SteeringAngle );
			inputUpdate.throttle = m_VehicleInputStateComponent.GetInput( VehicleInputStateComponent.InputType.Throttle );
			inputUpdate.brake = m_VehicleInputStateComponent.GetInput( VehicleInputStateComponent.InputType.Brake );
			inputUpdate.handbrake = m_VehicleInputStateComponent.GetInput( VehicleInputStateComponent.InputType.Handbrake );
			inputUpdate.reverse = m_VehicleInputStateComponent.GetInput( VehicleInputStateComponent.InputType.Reverse );
			inputUpdate.driftWeight = m_VehicleInputStateComponent.GetInput( VehicleInputStateComponent.InputType.DriftWeight );
		}

		public bool GetInControl()
		{
			return m_InControl;
		}

		//brake all wheels
		public void ApplyBrake()
		{
			// Full brake is 1.0, and the value stays until the next SetInput or ResetInput on the
			// component.
			m_VehicleInputStateComponent.SetInput( VehicleInputStateComponent.InputType.Brake, 1.0f );
		}

		public virtual void SetTarget( RaycastDriver target )
		{}

		protected abstract void OnUpdate(Timestep timestep);
		protected abstract void OnSetVehicle();
		protected abstract void OnSetTrackComponent();
		protected virtual void OnActivate() {}
		protected virtual void OnDeactivate() {}
		
		protected VehicleInputStateComponent GetVehicleInputStateComponent()
		{
			return m_VehicleInputStateComponent;
		}
	
		protected TrackComponent GetTrackComponent()
		{
			return m_TrackComponent;
		}

		private VehicleInputStateComponent m_VehicleInputStateComponent;
		private TrackComponent m_TrackComponent;
		private bool m_Active;
	}//Controller

}//namespace
