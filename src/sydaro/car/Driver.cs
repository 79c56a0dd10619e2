/*
 * Abstract base for a race driver that ties one vehicle actor, one track component and a current
 * controller together, and hands each tick and each frame to subclass hooks once both vehicle and
 * track are set. SetController, SetVehicleActor and SetTrackComponent each push whatever vehicle,
 * track and power-up manager are already held into the current controller, so these can be set in
 * any order. Power-up callbacks become events sent to the registered listeners, flagged by whether
 * this driver is the race's local driver. It also builds a hemisphere-map texture transform from
 * the vehicle's world transform and the camera, using static scratch storage shared by all
 * drivers.
 */
using System;
using System.Collections.Generic;
using cynovik.componentsold;
using cynovik;
using microedition.m3g;
using sydaro.track;
using sydaro.physics;
using sydaro.powerups;

namespace sydaro.car
{
    public abstract class Driver
    {
        protected TrackComponent m_TrackComponent;
        protected cynovik.componentsold.Actor m_VehicleActor;
        protected Controller m_InRaceController;
        protected Controller m_IntroOutroController;
        protected Controller m_CutsceneController;
    	/// <summary>
    	/// The controller in use; it may be the in-race, intro/outro or cutscene controller, or any
    	/// other passed to SetController.
    	/// </summary>
    	protected Controller m_Controller;
        protected Texture2D m_HemisphereMap;
    	/// <summary>
    	/// Looked up from the actor in SetVehicleActor and destroyed in Destructor.
    	/// </summary>
    	protected RigidBodyComponent m_RigidBodyComponent;	// rigid body in vehicle's actor
        protected PowerUpManager		m_PowerUpManager;
        protected float					m_Speed;

        /// <summary>
        /// Only assigned through SetTrackPositionComponent; nothing in this class creates it.
        /// </summary>
        TrackPositionComponent m_TrackPositionComponent;

        /// <summary>
        /// PostEvent notifies these in insertion order; AddEventListener keeps each listener in the
        /// list at most once.
        /// </summary>
        List<IEventListener> m_EventListeners;

        public Driver()
        {
            m_TrackComponent = null;
            m_VehicleActor = null;
            m_InRaceController = null;
            m_IntroOutroController = null;
	    	m_CutsceneController	=  null;
            m_Controller = null;
            m_HemisphereMap = null;
            m_TrackPositionComponent = null;
            m_Speed = 0;

            m_EventListeners = new List<IEventListener>();
        }

        public abstract float GetSpeed();
        public abstract float GetScaledSpeed();

        /// <summary>
        /// Destroys the power-up manager and rigid body and drops the vehicle and track-position
        /// references; controllers, track component, hemisphere map and listeners are kept.
        /// </summary>
        public virtual void Destructor()
        {
            if(m_PowerUpManager != null)
            {
                m_PowerUpManager.Destructor();
            }
            m_PowerUpManager = null;

            m_VehicleActor		=  null;
            m_TrackPositionComponent 	=  null;

            if  (m_RigidBodyComponent != null) { m_RigidBodyComponent.Destructor(); }   m_RigidBodyComponent	=  null;
        }

        protected abstract void OnUpdate(Timestep timestep);

        /// <summary>
        /// Does nothing until both a vehicle actor and a track component are set; the controller is
        /// updated before the subclass's OnUpdate within the same step.
        /// </summary>
        public void Update(Timestep timestep)
        {
            if(m_VehicleActor != null && m_TrackComponent != null)
            {
                if(m_Controller != null)
                {
                    m_Controller.Update(timestep);
                }

                OnUpdate(timestep);
            }
            
        }

        public void FrameUpdate(Timestep timestep)
        {
            if(m_VehicleActor != null && m_TrackComponent != null)
            {
                OnFrameUpdate(timestep);
            }
        }
        /// <summary>
        /// Combines the vehicle's world transform with the inverse camera transform and writes the
        /// result to the map; skipped while no map is set.
        /// </summary>
        public void UpdateHemisphereMap(Vectormath.Aos.Matrix4 cameraTransform)
        {
            if (m_HemisphereMap != null)
            {
                Vectormath.Aos.Matrix4 trans = m_VehicleActor.GetTransformComponent().GetWorldTransform();
                TransformHemisphereMap(ref trans, Vectormath.Aos.Matrix4.inverse(cameraTransform));
                m_HemisphereMap.SetTransformTo(trans);
            }
        }

        public Controller GetIntroOutroController() 
        { 
            return m_IntroOutroController; 
        }
        public Controller GetCutsceneController() 
        { 
            return m_CutsceneController; 
        }
        public Controller GetInRaceController() 
        { 
            return m_InRaceController; 
        }
        public Controller GetController() 
        { 
            return m_Controller; 
        }
        public Texture2D GetHemisphereMap() 
        { 
            return m_HemisphereMap; 
        }

        public void SetIntroOutroController(Controller controller)
        {
            m_IntroOutroController = controller;
        }

	/// <summary>
	/// The cutscene controller is created on the first call and reused on later calls, then made
	/// current.
	/// </summary>
	public void	CreateCutsceneControllerAndSetCurrent()
	{
	  if (m_CutsceneController == null) { m_CutsceneController = new CutsceneCarController(); }
	  SetController(m_CutsceneController);
	}

        public void SetInRaceController(Controller controller)
        {
            m_InRaceController = controller;
        }

        /// <summary>
        /// The previous controller is deactivated first. The new one receives the vehicle, track
        /// and power-up manager held so far, is activated, and then the OnSetController hook runs.
        /// Passing null leaves no controller and skips the hook.
        /// </summary>
        public void SetController(Controller controller)
        {
            if(m_Controller != null)
            {
                m_Controller.SetActive(false);
            }
            m_Controller = controller;
            if(m_Controller != null)
            {
                if(m_VehicleActor != null)
                {
                    m_Controller.SetVehicle(m_VehicleActor);
                }
                if(m_TrackComponent != null)
                {
                    m_Controller.SetTrackComponent(m_TrackComponent);
                }

                if(m_PowerUpManager != null)
                {
                    controller.SetPowerUpManager(m_PowerUpManager);
                }
                controller.SetActive(true); 
                OnSetController();
            }
        }

        protected virtual void OnFrameUpdate(Timestep timestep)
        {
        }

        protected virtual void OnUpdateSounds(Timestep timestep)
        {
        }
        protected virtual void OnSetController()
        {
        }

        protected virtual void OnSetTrackComponent()
        {
        }

        protected virtual void OnSetVehicle()
        {
        }

        protected virtual void OnUpdateHemisphereMap()
        {
        }

        public void SetHemisphereMap(Texture2D map)
        {
            m_HemisphereMap = map;
        }

        /// <summary>
        /// Passing null clears the track and skips both the controller update and the hook, so the
        /// controller keeps its previous track.
        /// </summary>
        public void SetTrackComponent(TrackComponent trackComponent)
        {
            m_TrackComponent = trackComponent;
            if(m_TrackComponent != null)
            {
                if(m_Controller != null)
                {
                    m_Controller.SetTrackComponent(m_TrackComponent);
                }
                OnSetTrackComponent();
            }
        }

        public Actor GetVehicleActor()
        {
            return m_VehicleActor;
        }

        /// <summary>
        /// The rigid body is fetched again from the new actor, or cleared when the actor is null.
        /// </summary>
        public void SetVehicleActor(Actor vehicleActor)
        {
            m_VehicleActor = vehicleActor;
		        m_RigidBodyComponent = m_VehicleActor != null ? m_VehicleActor.GetComponent<RigidBodyComponent>(RigidBodyComponent.Type()) : null;
            if(m_VehicleActor != null)
            {
                if(m_Controller != null)
                {
                    m_Controller.SetVehicle(m_VehicleActor);
                }
                OnSetVehicle();
            }
        }

        public bool HasVehicleActor()
        {
            return m_VehicleActor != null;
        }


        public virtual void OnCollision( RigidBodyComponent otherColObj) {}
        public virtual void SetVisibility(bool visible) {}

         /// <summary>
         /// Multiplies the two matrices into the shared scratch transform, scales it by 0.5, and
         /// rewrites its 16 floats. Elements 8 to 10 move into 4 to 6 and are then zeroed. Elements
         /// 3 and 7 become 0.5 and element 11 becomes 0. Where 3 and 7 act as offsets next to the
         /// 0.5 scale, a value of -1 maps to -1*0.5+0.5 = 0 and 1 maps to 1. The scratch fields are
         /// overwritten on every call.
         /// </summary>
         public static void TransformHemisphereMap(ref Vectormath.Aos.Matrix4 hemispheretrans, Vectormath.Aos.Matrix4 cameraTransform)
        {
            local.SetMatrix(hemispheretrans * cameraTransform);
            float p = .5f;
            local.PostScale(p,p,p);
            local.Get(ref mat);

            mat[4] = mat[8];
            mat[5] = mat[9];
            mat[6] = mat[10];
            mat[8] = 0; mat[9] = 0; mat[10] = 0; 

            mat[3] = .5f; 
            mat[7] = .5f; 
            mat[11] = 0;

            local.Set(mat);
            hemispheretrans = local.GetMatrix();
        }

        public TrackPositionComponent GetTrackPositionComponent()
        {
            return m_TrackPositionComponent;
        }

        public RigidBodyComponent GetRigidBodyComponent()
        {
            return m_RigidBodyComponent;
        }

        public void SetTrackPositionComponent(TrackPositionComponent trackPositionComponent)
        {
            m_TrackPositionComponent = trackPositionComponent;
        }

        public PowerUpManager GetPowerUpManager()
        {
            return m_PowerUpManager;
        }

        /// <summary>
        /// Makes this driver the manager's parent; the manager only reaches a controller on a later
        /// SetController call.
        /// </summary>
        protected void SetPowerUpManager(PowerUpManager manager)
        {
            m_PowerUpManager = manager;
            m_PowerUpManager.SetParentDriver(this);
        }

        /// <summary>
        /// Success and failure events carry IsPlayer(), whereas the target, hit and evade events
        /// carry its negation.
        /// </summary>
        public virtual void OnPowerUpSuccessful(PowerUpID powerUpID)
        {
            PostEvent(new PowerupSuccessEvent(powerUpID, IsPlayer()));
        }

        public virtual void OnPowerUpFailure(PowerUpID powerUpID)
        {
            PostEvent(new PowerupFailureEvent(powerUpID, IsPlayer()));
        }

        public virtual void OnBecameTargetForPowerUp(PowerUpID powerUpID)
        {
            PostEvent(new BecamePowerupTargetEvent(powerUpID, !IsPlayer()));
        }
        
        /// <summary>
        /// The hit event is sent only when the driver is not already affected by that power-up; the
        /// base IsAffectedByPowerUp returns false, so the base class always sends it.
        /// </summary>
        public virtual void OnHitByPowerUp(PowerUpID powerUpID)
        {
            if(!IsAffectedByPowerUp(powerUpID))
            {
                PostEvent(new HitByPowerupEvent(powerUpID, !IsPlayer()));
            }
        }
        
        public virtual void OnEvadedPowerUp(PowerUpID powerUpID)
        {
            PostEvent(new EvadedPowerupEvent(powerUpID, !IsPlayer()));
        }

        public virtual void OnCancelPowerUp(PowerUpID powerUpID)
        {
        }

        public virtual bool IsAffectedByPowerUp(PowerUpID powerUpID)
        {
            return false;
        }

        /// <summary>
        /// Compares references with the local driver held by the application's race component.
        /// </summary>
        public bool IsPlayer()
        {
            RaycastDriver localDriver = cynovik.app.Application.GetApplication().GetRaceLayer().GetRaceComponent().GetLocalDriver();
            return (object)this == (object)localDriver;
        }

        public virtual bool IsTraffic()
        {
            return false;
        }

        public virtual bool IsEnabled()
        {
            return true;
        }
        
        /// <summary>
        /// Sound updates run only while IsEnabled() is true, which the base class always returns.
        /// </summary>
        public void UpdateSounds(Timestep timestep)
        {
            if(IsEnabled())
            {
                OnUpdateSounds(timestep);
            }
        }
        
        /// <summary>
        /// Removing first means a listener added twice is still notified once per event.
        /// </summary>
        public void AddEventListener(IEventListener listener)
        {
            RemoveEventListener(listener);
            m_EventListeners.Add(listener);
        }

        public void RemoveEventListener(IEventListener listener)
        {
            m_EventListeners.Remove(listener);
        }
        
        /// <summary>
        /// A listener must not add or remove listeners inside OnEvent, because List enumeration
        /// throws when the list changes.
        /// </summary>
        public void PostEvent(Event event_)
        {
            foreach(IEventListener e in m_EventListeners)
            {
                e.OnEvent(event_);
            }
        }

		/// <summary>
		/// Static scratch used by TransformHemisphereMap, shared across all drivers to avoid
		/// allocating on each call.
		/// </summary>
		private static Transform local = new Transform ();
		private static float[] mat = new float[16];
    }
}
