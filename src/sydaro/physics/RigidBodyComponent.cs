/*
 * Wraps a Bullet btRigidBody as an actor component. When the body is added to a physics world, it
 * collects each ColliderComponent in the actor's hierarchy into one btCompoundShape. A private
 * MotionState copies each body transform change back into the actor's TransformComponent. Mass,
 * inertia, collision filter group and mask, activation and kinematic state are kept here and
 * pushed to the body and to its broadphase proxy when one exists. Enabling or disabling the actor
 * switches the filter group between the stored value and 0. CollisionInfo and the Enter, Stay and
 * Exit events carry contact data between two such bodies, including their absolute relative speed
 * along the normal.
 */
using System;
using System.Collections.Generic;
using cynovik.componentsold;
using cynovik.app;
using cynovik.componentsold.transforms;
using bullet;
using cynovik.physics;
using general.components;
using general.math;
using Vectormath.Aos;
using cynovik;

namespace sydaro.physics
{
	public class RigidBodyComponent : Component
	{
		/// <summary>
		/// Registered once for the class; Create and Deserialize are the factory and loader hooks,
		/// and both Type() and GetType() return this same instance.
		/// </summary>
		static ComponentType result = new ComponentType( "RigidBodyComponent", Component.Type(), Create,Deserialize );

		// collision groups by role (2: cars)
		public enum CollisionGroup
		{
			/// <summary>
			/// Bullet pairs two proxies only when each one's group ANDed with the other's mask is
			/// nonzero, so group 0 gets no pairs; the same value is written when the actor is
			/// disabled.
			/// </summary>
			CLSN_GRP_NONE = 0,
			CLSN_GRP_RACE_OPPONENT = 2
		}

		private PhysicsWorld		m_PhysicsWorld;
		private btCompoundShape		m_CompoundShape;
		private MotionState			m_MotionState;
		/// <summary>
		/// Public so other code can reach the raw Bullet body; the body's user pointer points back
		/// to this component.
		/// </summary>
		public btRigidBody			m_Body;
		private List<ColliderComponent>	m_Colliders;
		private float				m_Mass;
		private btVector3			m_Inertia = new btVector3();
		/// <summary>
		/// -1 has all 16 bits set, so by default the body is tested against every group.
		/// </summary>
		private short				m_CollisionMask;
		/// <summary>
		/// Kept even while the actor is disabled; the broadphase proxy only receives it when the
		/// actor is enabled.
		/// </summary>
		private short				m_CollisionGroup;
		// delegate functions
		public delegate void		CollisionCallback( RigidBodyComponent NamelessParameter );
		private CollisionCallback	m_CollisionCallback;
		private EventsComponent m_EventsComponent;
		/// <summary>
		/// Keys are the bodies currently touching this one. Only key presence is read here, never
		/// the int value, and nothing in this class adds entries.
		/// </summary>
		public Dictionary<RigidBodyComponent,int>	m_CollidingBodies;
		/// <summary>
		/// True after SetCustomInertia; while it is set, adding colliders keeps the custom inertia
		/// instead of recomputing it from the shape.
		/// </summary>
		private bool				m_CustomInertia;
		// ccd
		private BoundingBox			m_CcdBoundingBox;
		/// <summary>
		/// Body pose at the start of a physics step; it is also reset whenever the body is moved to
		/// the actor's transform.
		/// </summary>
		private Matrix4				m_PhysicsStepInitialTransform;


		// constructor
		public RigidBodyComponent()
		{
			m_PhysicsWorld = null;
			m_CompoundShape = null;
			m_MotionState = null;
			m_Body = null;
			m_Colliders = new List<ColliderComponent>();
			m_Mass = 1.0f;
			m_Inertia = new btVector3( 0.0f, 0.0f, 0.0f );
			// Both start at -1 (all bits) until LoadData or the setters replace them.
			m_CollisionMask = -1;
			m_CollisionGroup = -1;
			m_CustomInertia = false;
			m_CcdBoundingBox = new BoundingBox(new Vector3(0f), new Vector3(0f));
			m_PhysicsStepInitialTransform = new Matrix4();
			m_CollisionCallback = null;
			m_EventsComponent = null;
			m_CollidingBodies = new Dictionary<RigidBodyComponent,int>();

			// create rigid body

			m_MotionState = new MotionState( this );
			// The compound shape starts empty and receives its children in OnAddedToPhysicsWorld.
			// The mass of 1 passed below is replaced once SetMass or CalculateLocalInertia calls
			// setMassProps.
			m_CompoundShape = new btCompoundShape();
			btRigidBody.btRigidBodyConstructionInfo constructionInfo = new btRigidBody.btRigidBodyConstructionInfo( 1.0f, m_MotionState, m_CompoundShape );
			// No bounce and full friction by default; damping is zeroed too, so the body loses no
			// velocity to damping unless SetDamping is called.
			constructionInfo.m_restitution = 0.0f;
			constructionInfo.m_friction = 1.0f;
			m_Body = new btRigidBody( constructionInfo );
			m_Body.setDamping( 0.0f, 0.0f );

			// we don't use ccd, who should?!=)
			m_Body.setCcdSweptSphereRadius( 0.0f );
			// A motion threshold of 0 keeps Bullet's continuous collision detection off;
			// SetCCDMotionThreshold can switch it on later.
			m_Body.setCcdMotionThreshold( 0.0f );

			// store pointer to ourself in the btRigidBody
			m_Body.setUserPointer( this );
			// enable custom material 
			EnableCustomMaterialCallback();
		}


		/// <summary>
		/// Destroys the compound shape, then the body, then lets the base component clean up. The
		/// fields are nulled, so ForceBroadphaseUpdate, which checks m_Body, does nothing
		/// afterwards.
		/// </summary>
		public override void Destructor()
		{
			m_MotionState = null;

			if( m_CompoundShape != null )
			{
				m_CompoundShape.Destructor();
			}
			m_CompoundShape = null;

			if( m_Body != null )
			{
				m_Body.Destructor();
			}
			m_Body = null;
			base.Destructor();
		}


		public static new ComponentType		Type()
		{
			return result;
		}


		/// <summary>
		/// Returns the same descriptor as the static Type(), so instance and static lookups agree.
		/// </summary>
		public override ComponentType		GetType()
		{
			return result;
		}


		/// <summary>
		/// Factory registered in the ComponentType; the Bullet body and compound shape are built
		/// right away by the constructor.
		/// </summary>
		public static new Component		Create()
		{
			return new RigidBodyComponent();
		}


		/// <summary>
		/// Reached through Deserialize. Mass is set first, which recomputes inertia. The collision
		/// group is narrowed from int to short, so values outside the short range wrap.
		/// </summary>
		public override void LoadData( cynovik.componentsold.ISceneLookup lookup, cynovik.serialization.Object obj )
		{
			SetMass( obj.GetFloat( "Mass" ) );
			SetCollisionGroup( ( short )obj.GetInt( "CollisionGroup" ) );
		}


		/// <summary>
		/// Makes sure the actor has a TransformComponent for pose sync, and keeps its
		/// EventsComponent, which GetEventsComponent returns.
		/// </summary>
		public override void AddRequiredComponents( Actor actor )
		{
			base.AddRequiredComponents( actor );
			actor.AddRequiredComponent<TransformComponent>( TransformComponent.Type() );
			m_EventsComponent = actor.AddRequiredComponent<EventsComponent>( EventsComponent.Type() );
		}


		/// <summary>
		/// Puts the actor's transform into world space as soon as the actor enters a scene;
		/// OnActorReset does this again if the setting was changed.
		/// </summary>
		public override void OnActorAddedToScene( cynovik.componentsold.Scene scene )
		{
			base.OnActorAddedToScene( scene );//this is important

			TransformComponent transformComponent = this.GetActorUnsafe().GetTransformComponent();
			transformComponent.SetWorldSpace( true,true );
		}


		/// <summary>
		/// Moves the body to the actor's current world transform and zeroes both velocities. The
		/// step start transform is reset as well, so it does not keep the pose from before the
		/// reset.
		/// </summary>
		public override void OnActorReset()
		{
			base.OnActorReset();
			TransformComponent transformComponent = GetActorUnsafe().GetTransformComponent();
			if( !transformComponent.GetWorldSpace() )
			{
				transformComponent.SetWorldSpace( true,true );
			}
			SetTransform( transformComponent.GetWorldTransform() );
			SetAngularVelocity( new Vector3( 0.0f, 0.0f, 0.0f ) );
			SetLinearVelocity( new Vector3( 0.0f, 0.0f, 0.0f ) );
			m_PhysicsStepInitialTransform = transformComponent.GetWorldTransform();
		}


		public override void OnActorEnabled()
		{
			// Restores the group that OnActorDisabled replaced with 0 on the proxy, then forces
			// the body awake. The forced variant is needed because setActivationState will not
			// leave DISABLE_SIMULATION.
			SetCollisionGroup( m_CollisionGroup );
			ForceActive();
		}


		public override void OnActorDisabled()
		{
			// Group 0 removes the body from all broadphase pairs, while m_CollisionGroup keeps its
			// value for re-enabling; simulation is then suspended.
			btBroadphaseProxy broadphaseProxy = m_Body.getBroadphaseProxy();
			if( broadphaseProxy != null )
			{
				broadphaseProxy.m_collisionFilterGroup = 0;
			}

			DisableSimulation();
		}


		public override void OnActorDestroyed()
		{
			// Detaches each collider, so each one gets OnRemovedFromRigidBody.
			RemoveColliders();
		}


		// Physics World specific
		public void						OnAddedToPhysicsWorld( PhysicsWorld physicsWorld )
		{
			// Builds the compound shape from every ColliderComponent found under the actor. The
			// colliders must already be in the hierarchy at this point, since nothing shown adds
			// them later.
			List<ColliderComponent> colliders = new List<ColliderComponent>();
			// gather colliders in actor hierarchy and add them to the collider
			GetActorUnsafe().GetComponentsInChildren( colliders );

			foreach( ColliderComponent collider in colliders )
			{
				AddCollider( collider );
			}

			// Needs m_Colliders filled by the loop above; this is the only place the CCD box is
			// computed.
			CalculateCCDBoundingBox();

			TransformComponent transformComponent = GetActorUnsafe().GetTransformComponent();
			// Brings the body and the step start pose in line with the actor before the first
			// step.
			SetTransform( transformComponent.GetWorldTransform() );
			m_PhysicsStepInitialTransform = transformComponent.GetWorldTransform();

			// The proxy may not exist yet. When it does, the filter is written directly, with
			// group 0 for a disabled actor, just as OnActorDisabled would set.
			btBroadphaseProxy broadphaseProxy = m_Body.getBroadphaseProxy();
			if( broadphaseProxy != null )
			{
				broadphaseProxy.m_collisionFilterMask = m_CollisionMask;
				if( GetActorUnsafe().IsEnabled() )
				{
					broadphaseProxy.m_collisionFilterGroup = m_CollisionGroup;
				} else
				{
					broadphaseProxy.m_collisionFilterGroup = 0;
				}
			}
			// Set last, so GetPhysicsWorld stays null while the setup above runs.
			m_PhysicsWorld = physicsWorld;
		}


		public void						OnRemovedFromPhysicsWorld()
		{
			m_PhysicsWorld = null;
		}


		public PhysicsWorld				GetPhysicsWorld()
		{
			return m_PhysicsWorld;
		}


		public EventsComponent	GetEventsComponent() { return m_EventsComponent; }


		// Collision Setup
		public float					GetMass()
		{
			return m_Mass;
		}


		public void						SetMass( float mass )
		{
			// Inertia is recomputed from the compound shape, which also drops any inertia set by
			// SetCustomInertia.
			m_Mass = mass;
			CalculateLocalInertia();
		}


		public Vector3					GetInverseLocalInertia()
		{
			// Bullet keeps the inverse diagonal inertia in body space. A zero entry comes from
			// zero inertia on that axis, which Bullet treats as unable to rotate; mass 0 gives all
			// zeros.
			return BulletConversion.BulletToAos( m_Body.getInvInertiaDiagLocal() );
		}


		public void SetCCDMotionThreshold( float threshold ) { m_Body.setCcdMotionThreshold( threshold ); }
		/// <summary>
		/// Computed once in OnAddedToPhysicsWorld and not updated when colliders change afterwards.
		/// </summary>
		public BoundingBox GetCCDBoundingBox() { return m_CcdBoundingBox; }
		// physics intern functions
		public Vector3					GetGravity()
		{
			return BulletConversion.BulletToAos( m_Body.getGravity() );
		}


		public void SetPosition( Vector3 position )
		{
			m_Body.m_worldTransform.setOrigin( BulletConversion.AosToBullet( position ) );	//don't worry, its copied deeper in the stack
			// The motion state copies m_worldTransform, not its argument, into the actor's
			// transform, so the edited origin reaches the actor.
			m_Body.getMotionState().setWorldTransform( m_Body.m_worldTransform );

		}


		public Vector3	GetPosition()
		{
			return BulletConversion.BulletToAos( m_Body.m_worldTransform.getOrigin() );
		}


		public void SetRotation( Quat rotation )
		{
			m_Body.m_worldTransform.setRotation( BulletConversion.AosToBullet( rotation ) );	//don't worry, its copied deeper in the stack
			m_Body.getMotionState().setWorldTransform( m_Body.m_worldTransform );
		}


		public Quat		GetRotation()
		{
			return BulletConversion.BulletToAos( m_Body.m_worldTransform.getRotation() );
		}


		public Matrix4	GetTransform()
		{
			return BulletConversion.BulletToAos( ref m_Body.m_worldTransform );
		}


		public Matrix4	GetPhysicsStepInitialTransform()
		{
			// Holds the pose last saved by OnStartPhysicsStep, OnActorReset, OnAddedToPhysicsWorld
			// or SetInitialPhysicsStepTransform.
			return m_PhysicsStepInitialTransform;
		}


		public void SetAngularFactor( float angularFactor )
		{
			m_Body.setAngularFactor( angularFactor );
		}


		public Vector3 GetLinearFactor() { return BulletConversion.BulletToAos( m_Body.getLinearFactor() ); }
		/// <summary>
		/// The scalar overload uses one factor on all three axes: 0 locks linear motion and 1
		/// leaves it free.
		/// </summary>
		public void SetLinearFactor( float linearFactor ) { m_Body.setLinearFactor( new btVector3( linearFactor, linearFactor, linearFactor ) ); }
		public void SetLinearFactor( Vector3 linearFactor ) { m_Body.setLinearFactor( BulletConversion.AosToBullet( linearFactor ) ); }
		public void ApplyForce( Vector3 force )
		{
			// Every force, impulse and velocity setter wakes the body first, so a sleeping body
			// does not ignore it; forces add up until ClearForces.
			ForceActive();
			m_Body.applyCentralForce( BulletConversion.AosToBullet( force ) );
		}


		// worldPosition has to be world, our body has to be centerOfMass
		public void ApplyForce( Vector3 force,Vector3 worldPosition )
		{
			ForceActive();
			// Bullet takes the point of application relative to the center of mass. A force at
			// world (5,0,0) on a body centered at (4,0,0) therefore acts at offset (1,0,0) and
			// also adds torque.
			m_Body.applyForce( BulletConversion.AosToBullet( force ),BulletConversion.AosToBullet( worldPosition ) - m_Body.getCenterOfMassPosition() );
		}


		public void ApplyImpulse( Vector3 impulse )
		{
			ForceActive();
			m_Body.applyCentralImpulse( BulletConversion.AosToBullet( impulse ) );
		}


		// worldPosition has to be world, our body has to be centerOfMass
		public void ApplyImpulse( Vector3 impulse,Vector3 worldPosition )
		{
			ForceActive();
			// Same conversion as the force overload: the world point minus the center of mass
			// gives Bullet's relative position.
			btVector3 relPos = new btVector3( BulletConversion.AosToBullet( worldPosition ) - m_Body.getCenterOfMassPosition() );
			m_Body.applyImpulse( BulletConversion.AosToBullet( impulse ),relPos );
		}


		public void ApplyLocalImpulse( Vector3 impulse,Vector3 localPosition )
		{
			ApplyLocalImpulse( impulse,localPosition,true );
		}


		/// <summary>
		/// Unlike the world point overload, localPosition goes to Bullet unchanged, so it is taken
		/// as the offset from the center of mass. Passing forceActive false applies the impulse
		/// without waking a sleeping body.
		/// </summary>
		public void ApplyLocalImpulse( Vector3 impulse,Vector3 localPosition,bool forceActive )
		{
			if( forceActive )
			{
				ForceActive();
			}
			m_Body.applyImpulse( BulletConversion.AosToBullet( impulse ),BulletConversion.AosToBullet( localPosition ) );
		}


		public void		SetCustomInertia( Vector3 inertiaScale )
		{
			// Inertia is the scale times the current mass: mass 1000 with scale (1,2,1) gives
			// (1000,2000,1000). A later SetMass or CalculateLocalInertia replaces it.
			m_CustomInertia = true;
			m_Inertia.m_floats0 = inertiaScale.mX * m_Mass;
			m_Inertia.m_floats1 = inertiaScale.mY * m_Mass;
			m_Inertia.m_floats2 = inertiaScale.mZ * m_Mass;
			m_Body.setMassProps( m_Mass, m_Inertia );
		}


		public void		CalculateLocalInertia()
		{
			// The compound shape derives inertia from its child shapes for m_Mass, and
			// setMassProps hands both mass and inertia to Bullet.
			m_CustomInertia = false;
			m_CompoundShape.calculateLocalInertia( m_Mass, ref m_Inertia );
			m_Body.setMassProps( m_Mass, m_Inertia );
		}


		public Vector3 GetWorldPointVelocity( Vector3 point )
		{
			// The world point is first turned into an offset from the center of mass;
			// GetLocalPointVelocity skips that step and expects such an offset.
			return BulletConversion.BulletToAos( m_Body.getVelocityInLocalPoint( BulletConversion.AosToBullet( point ) - m_Body.getCenterOfMassPosition() ) );
		}


		public Vector3 GetLocalPointVelocity( Vector3 point )
		{
			return BulletConversion.BulletToAos( m_Body.getVelocityInLocalPoint( BulletConversion.AosToBullet( point ) ) );
		}


		public Vector3	GetAngularVelocity()
		{
			return BulletConversion.BulletToAos( m_Body.getAngularVelocity() );
		}


		public void SetAngularVelocity( Vector3 velocity )
		{
			ForceActive();
			m_Body.setAngularVelocity( new btVector3( velocity.mX, velocity.mY, velocity.mZ ) );
		}


		public void SetDamping( float linearDamping, float angularDamping ) { m_Body.setDamping( linearDamping, angularDamping ); }
		public float GetAngularDamping() { return m_Body.getAngularDamping(); }
		public void SetAngularFactor( Vector3 factor ) { m_Body.setAngularFactor( BulletConversion.AosToBullet( factor ) ); }
		public void SetLinearVelocity( Vector3 velocity )
		{
			ForceActive();
			m_Body.setLinearVelocity( new btVector3( velocity.mX, velocity.mY, velocity.mZ ) );
		}


		public void SetTransform( Matrix4 transform )
		{
			// Moves the body at once. It sets the center of mass pose, copies it to the actor
			// through the motion state, and forces the broadphase to refresh its bounds at the new
			// place.
			btTransform bulletTransform = BulletConversion.AosToBullet( transform );
			m_Body.setCenterOfMassTransform( bulletTransform );
			m_MotionState.setWorldTransform( bulletTransform );
			m_Body.getBroadphaseProxy().forceBroadphaseUpdate();
		}


		public Vector3 GetLinearVelocity()
		{
			return BulletConversion.BulletToAos( m_Body.getLinearVelocity() );
		}


		public void EnableCustomMaterialCallback()
		{
			// ORs the flag in and keeps the other collision flags; Bullet then runs its global
			// contact-added callback for contacts involving this body.
			m_Body.setCollisionFlags( m_Body.getCollisionFlags() | (int)btCollisionObject.btCollisionFlags.CF_CUSTOM_MATERIAL_CALLBACK );
		}


		public Matrix4 PredictTransform( float timeStep )
		{
			// Only reads the body: Bullet computes where the current velocities would carry it
			// after timeStep, and the body itself is unchanged.
			Matrix4 transform = new Matrix4();
			btTransform bulletTransform = new btTransform();
			bulletTransform.Constructor();
			m_Body.predictIntegratedTransform( timeStep, ref bulletTransform );
			BulletConversion.BulletToAos( ref bulletTransform,ref transform );
			return transform;
		}


		public void ProceedToTransform( Matrix4 transform )
		{
			// Commits a pose, such as one from PredictTransform, to the body and then to the actor
			// through the motion state.
			btTransform bulletTransform = BulletConversion.AosToBullet( transform );
			m_Body.proceedToTransform( bulletTransform );
			m_MotionState.setWorldTransform( bulletTransform );
		}


		public void SetHitFraction( float hitFraction ) { m_Body.setHitFraction( hitFraction ); }
		public void SetCollisionMask( short collisionMask )
		{
			// The mask is always stored. It reaches the proxy now only if one exists; otherwise
			// OnAddedToPhysicsWorld applies it later.
			m_CollisionMask = collisionMask;
			if( m_Body.getBroadphaseProxy() != null )
			{
				m_Body.getBroadphaseProxy().m_collisionFilterMask = m_CollisionMask;
				m_Body.getBroadphaseProxy().forceBroadphaseUpdate();
			}

		}


		public short GetCollisionMask() { return m_CollisionMask; }
		public void SetCollisionGroup( short collisionGroup )
		{
			// Pushed to the proxy only while the actor is enabled; a disabled actor keeps group 0
			// there and gets this value back in OnActorEnabled.
			m_CollisionGroup = collisionGroup;
			if( GetActorUnsafe().IsEnabled() && m_Body.getBroadphaseProxy() != null )
			{
				m_Body.getBroadphaseProxy().m_collisionFilterGroup = m_CollisionGroup;
				m_Body.getBroadphaseProxy().forceBroadphaseUpdate();
			}
		}


		public short GetCollisionGroup()
		{
			// Reports 0 for a disabled actor, which matches what the broadphase proxy holds;
			// without an actor the stored value is returned.
			if( GetActorUnsafe() == null ) return m_CollisionGroup;
			if( GetActorUnsafe().IsEnabled() == false ) return 0;
			return m_CollisionGroup;
		}


		/// <summary>
		/// Both checks use key presence in m_CollidingBodies only; the stored counts are never
		/// read.
		/// </summary>
		public bool IsColliding() { return m_CollidingBodies.Count > 0; }
		public bool IsCollidingWith( RigidBodyComponent rigidBodyComponent )
		{
			int a = 0;//dont care about this Int32
			return m_CollidingBodies.TryGetValue( rigidBodyComponent, out a );
		}


		public bool IsActive()
		{
			return m_Body.isActive();
		}


		public void ForceActive()
		{
			// forceActivationState overrides any state, including DISABLE_DEACTIVATION and
			// DISABLE_SIMULATION, so this also resumes a body stopped by DisableSimulation.
			m_Body.forceActivationState( (int)btCollisionObject.btCollisionObjectTypes.ACTIVE_TAG );
		}


		public void	DisableSimulation()
		{
			// setActivationState leaves the state alone if it is DISABLE_DEACTIVATION, so a body
			// kept awake by DisableDeactivation is not suspended by this call.
			m_Body.setActivationState( (int)btCollisionObject.btCollisionObjectTypes.DISABLE_SIMULATION );
		}


		public void	EnableDeactivation()
		{
			// Forced, so it also clears DISABLE_DEACTIVATION and lets the body fall asleep again.
			m_Body.forceActivationState( (int)btCollisionObject.btCollisionObjectTypes.WANTS_DEACTIVATION );
		}


		public void	DisableDeactivation()
		{
			// Keeps the body awake indefinitely; since it is not forced, it does not bring a body
			// out of DISABLE_SIMULATION.
			m_Body.setActivationState( (int)btCollisionObject.btCollisionObjectTypes.DISABLE_DEACTIVATION );
		}


		/// <summary>
		/// These change only the kinematic bit; the mass set by SetMass stays as it is.
		/// </summary>
		public void EnableKinematic() { m_Body.setCollisionFlags( m_Body.getCollisionFlags() | (int)btCollisionObject.btCollisionFlags.CF_KINEMATIC_OBJECT ); }
		public void DisableKinematic() { m_Body.setCollisionFlags( m_Body.getCollisionFlags() & ~(int)btCollisionObject.btCollisionFlags.CF_KINEMATIC_OBJECT ); }
		public bool IsKinematic() { return ( m_Body.getCollisionFlags() & (int)btCollisionObject.btCollisionFlags.CF_KINEMATIC_OBJECT ) != 0; }
		public bool IsStaticOrKinematic() { return m_Body.isStaticOrKinematicObject(); }
		public void SetCollisionCallback( CollisionCallback callback )
		{
			// Setting a callback also turns the custom material flag on; the callback itself runs
			// only through NotifyCollisionCallback.
			m_CollisionCallback = callback;
			m_Body.setCollisionFlags( m_Body.getCollisionFlags() | (int)btCollisionObject.btCollisionFlags.CF_CUSTOM_MATERIAL_CALLBACK );
		}


		public void RemoveCollisionCallback()
		{
			// Clears the custom material flag too, including the one the constructor set, so
			// Bullet stops running its contact-added callback for this body.
			m_CollisionCallback = null;
			m_Body.setCollisionFlags( m_Body.getCollisionFlags() & ~(int)btCollisionObject.btCollisionFlags.CF_CUSTOM_MATERIAL_CALLBACK );
		}


		public void SetContactProcessingThreshold( float threshold ) { m_Body.setContactProcessingThreshold( threshold ); }
		public void ApplyGravity() { m_Body.applyGravity(); }
		public void Simulate( Timestep timestep )
		{
			// Steps this body on its own. First velocities are updated from the forces collected
			// so far, then damping is applied, then the new pose is found from those velocities.
			// The prediction reads the damped velocities, so this order matters.
			m_Body.integrateVelocities( timestep.GetSeconds() );

			m_Body.applyDamping( timestep.GetSeconds() );

			btTransform predictedTransform = new btTransform();
			predictedTransform.Constructor();
			m_Body.predictIntegratedTransform( timestep.GetSeconds(), ref predictedTransform );
			m_Body.proceedToTransform( predictedTransform );
		}


		/// <summary>
		/// Forces and torques collected by the Apply methods stay on the body until this is called.
		/// </summary>
		public void ClearForces() { m_Body.clearForces(); }
		public void SetInitialPhysicsStepTransform( Matrix4 transform ) { m_PhysicsStepInitialTransform = transform; }
		public void	ForceBroadphaseUpdate()
		{
			// The null checks make this do nothing after Destructor or while the body has no
			// broadphase proxy.
			if( m_Body != null && m_Body.getBroadphaseProxy() != null )
			{
				m_Body.getBroadphaseProxy().forceBroadphaseUpdate();
			}
		}


		private void					AddCollider( ColliderComponent collider )
		{
			// A collider without an actor is skipped and not recorded.
			Actor actor = collider.GetActor();
			if( actor != null )
			{
				m_Colliders.Contains( collider );
				TransformComponent thisTransformComponent = GetActorUnsafe().GetTransformComponent();
				TransformComponent colliderTransformComponent = actor.GetTransformComponent();
				// The collider's pose relative to this actor becomes its child transform in the
				// compound shape, split into rotation (upper 3x3) and translation.
				Matrix4 relatieTransform = thisTransformComponent.CalculateRelativeTransformTo( colliderTransformComponent.GetWorldTransform() );

				btTransform colliderContainerTransform = new btTransform( BulletConversion.AosToBullet( relatieTransform.getUpper3x3() ), BulletConversion.AosToBullet( relatieTransform.getTranslation() ) );
				btCollisionShape colliderShape = collider.GetCollisionShape();
				if( m_CompoundShape.getUserPointer() == null && colliderShape.getUserPointer() != null )
				{
					// set the tag of the compoundshape to the tag of the child shape
					// this fixes the problem with the debug drawer, which only draws compunds
					m_CompoundShape.setUserPointer( colliderShape.getUserPointer() );
				}
				m_CompoundShape.addChildShape( ref colliderContainerTransform, collider.GetCollisionShape() );

				// Adding a shape changes the inertia, so it is recomputed unless SetCustomInertia
				// fixed it.
				if( m_CustomInertia == false )
				{
					CalculateLocalInertia();
				}

				m_Colliders.Add( collider );
				// The collider learns its owning body only after it is listed.
				collider.OnAddedToRigidBody( this );
			}
		}


		private void					RemoveCollider( ColliderComponent collider )
		{
			m_Colliders.Contains( collider );
			collider.OnRemovedFromRigidBody();
			m_Colliders.Remove( collider );
		}


		private void					RemoveColliders()
		{
			// Removes index 0 until the list is empty; RemoveCollider takes the entry out of the
			// list, so each pass shrinks it by one.
			while( m_Colliders.Count > 0 )
			{
				RemoveCollider( m_Colliders[0] );
			}
		}


		private void					CalculateCCDBoundingBox()
		{
			// X and Z start inverted and grow to the union of all collider boxes. Y starts as the
			// full float range and is narrowed to the overlap of their Y ranges.
			TransformComponent goTransfomComponent = GetActorUnsafe().GetTransformComponent();
			// calculate a ccd bounding box from bounding boxes of all the colliders attached to this rigid body
			Vector3 min = new Vector3( float.MaxValue, float.MinValue, float.MaxValue );
			Vector3 max = new Vector3( float.MinValue, float.MaxValue, float.MinValue );
			foreach( ColliderComponent collider in m_Colliders )
			{
				// A collider that is not a BoxColliderComponent ends the method early and leaves
				// m_CcdBoundingBox as it was.
				BoxColliderComponent boxCollider = collider as BoxColliderComponent;
				if( boxCollider == null ) return;
				TransformComponent tmpTransformComponent = boxCollider.GetActorUnsafe().GetTransformComponent();
				Matrix4 transform = goTransfomComponent.CalculateRelativeTransformTo( tmpTransformComponent.GetWorldTransform() );
				Vector3 tmpMin = new Vector3();
				Vector3 tmpMax = new Vector3();
				boxCollider.CalculateMinAndMaxPoints( transform, ref tmpMin, ref tmpMax );
				// Y takes the overlap: ranges [0,2] and [1,3] leave [1,2]. X and Z take the union
				// through minPerElem and maxPerElem.
				float minY = Math.Max( min.mY, tmpMin.mY );
				float maxY = Math.Min( max.mY, tmpMax.mY );
				min = Vector3.minPerElem( min, tmpMin );
				max = Vector3.maxPerElem( max, tmpMax );
				min.mY = minY;
				max.mY = maxY;
			}
			// The result is shrunk by 0.05 on every side, so a Y range of [1,2] becomes
			// [1.05,1.95].
			Vector3 delta = new Vector3( 0.05f );
			m_CcdBoundingBox = BoundingBox.CreateFromMinMaxPoints( min + delta, max - delta );
		}


		public void						OnStartPhysicsStep()
		{
			// Records the current body pose as the starting pose of the step.
			m_PhysicsStepInitialTransform = GetTransform();
		}


		public void						NotifyCollisionCallback( RigidBodyComponent otherColObj )
		{
			// Does nothing when no callback is set.
			if( m_CollisionCallback != null )
			{
				m_CollisionCallback.Invoke( otherColObj );
			}
		}


		//custom typing
		public static void				Deserialize( Component component, cynovik.serialization.Object obj, SceneDeserializer sceneDeserializer )
		{
			RigidBodyComponent rigidBodyComponent = component as RigidBodyComponent;
			// Forwards to LoadData, with the scene deserializer acting as the lookup.
			rigidBodyComponent.LoadData( sceneDeserializer, obj );
		}


		public void ApplyTorque( Vector3 torque)
		{
		    ForceActive();
		    m_Body.applyTorqueImpulseDebug(BulletConversion.AosToBullet(torque));
		}


		/// <summary>
		/// Links Bullet and the actor. Bullet reads the starting pose through getWorldTransform,
		/// and each setWorldTransform call copies the body's pose into the actor's
		/// TransformComponent.
		/// </summary>
		private class MotionState : btMotionState
		{
			private RigidBodyComponent	m_Owner;
			private btTransform			m_Transform;

			// constructor
			public MotionState( RigidBodyComponent owner )
			{
				m_Owner = owner;
				m_Transform = new btTransform();
				m_Transform.Constructor();
				// Stays at identity until the first setWorldTransform.
				m_Transform.setIdentity();
			}

			public override void getWorldTransform( ref btTransform transform )
			{
				// Hands out a copy, so Bullet cannot change m_Transform through the ref.
				transform = new btTransform( m_Transform );
			}


			public override void setWorldTransform( btTransform transform )
			{
				// Reads the body's m_worldTransform, not the argument; SetPosition and SetRotation
				// edit that field in place and rely on this.
				m_Transform = new btTransform( m_Owner.m_Body.m_worldTransform );

				Actor actor = m_Owner.GetActorUnsafe();
				// Without an actor, only the kept transform is updated.
				if( actor != null )
				{
					TransformComponent transformComponent = actor.GetTransformComponent();
					// Written as local position and rotation; the component switches the actor's
					// transform to world space in OnActorAddedToScene and OnActorReset.
					transformComponent.SetLocalPosition( BulletConversion.BulletToAos( m_Transform.getOrigin() ) );
					transformComponent.SetLocalRotation( BulletConversion.BulletToAos( m_Transform.getRotation() ) );
				}
			}
		}
	}


	public class CollisionEvent : BaseEvent
	{
		/// <summary>
		/// Null when the event was built with a parameterless constructor, until SetCollisionInfo
		/// is called.
		/// </summary>
		private CollisionInfo m_CollisionInfo;


		// constructor
		public CollisionEvent( int EventType,string EventName,CollisionInfo collisionInfo ) : base( EventType, EventName )
		{
			m_CollisionInfo = collisionInfo;
		}


		// collision info
		public void			SetCollisionInfo( CollisionInfo collisionInfo ) { m_CollisionInfo = collisionInfo; }
		public CollisionInfo	GetCollisionInfo() { return m_CollisionInfo; }
	}


	public class CollisionInfo
	{
		private RigidBodyComponent	m_RigidBodyComponent;
		private RigidBodyComponent	m_OtherRigidBodyComponent;
		private Vector3				m_Normal;
		/// <summary>
		/// Count as passed to SetRawContactPoints, which may be larger than the four stored slots.
		/// </summary>
		private int					m_RawContactCount;
		private float				m_Depth;
		/// <summary>
		/// Absolute speed of the two bodies along m_Normal; it stays 0 until both bodies are set.
		/// </summary>
		private float				m_CollisionRelativeNormalVelocity;
		private Vector3				m_Position;
		/// <summary>
		/// Four fixed slots; SetRawContactPoints fills at most these.
		/// </summary>
		private Vector3[]			m_Contacts = new Vector3[4];
		private Vector3[]			m_Normals = new Vector3[4];

		// constructors
		public CollisionInfo()
		{
			m_RigidBodyComponent = null;
			m_OtherRigidBodyComponent = null;
			m_Normal = new Vector3( 0.0f );
			m_Depth = 0.0f;
			m_CollisionRelativeNormalVelocity = 0.0f;
			m_Position = new Vector3( 0.0f );
			m_RawContactCount = 0;
		}


		public CollisionInfo( Vector3 normal,float depth,Vector3 position )
		{
			m_RigidBodyComponent = null;
			m_OtherRigidBodyComponent = null;
			m_Normal = normal;
			m_Depth = depth;
			m_CollisionRelativeNormalVelocity = 0.0f;
			m_Position = position;
			m_RawContactCount = 0;
		}


		/// <summary>
		/// Same as the three-argument constructor but reuses this instance; only the count is
		/// zeroed, and the contact arrays keep their old values.
		/// </summary>
		public void Init( Vector3 normal,float depth,Vector3 position )
		{
			m_RigidBodyComponent = null;
			m_OtherRigidBodyComponent = null;
			m_Normal = normal;
			m_Depth = depth;
			m_CollisionRelativeNormalVelocity = 0.0f;
			m_Position = position;
			m_RawContactCount = 0;
		}


		public void Reset()
		{
			// Like Init, this leaves m_Contacts and m_Normals as they were.
			m_RigidBodyComponent = null;
			m_OtherRigidBodyComponent = null;
			m_Normal = new Vector3( 0.0f );
			m_Depth = 0.0f;
			m_CollisionRelativeNormalVelocity = 0.0f;
			m_Position = new Vector3( 0.0f );
			m_RawContactCount = 0;
		}


		public void CopyOf( CollisionInfo ci )
		{
			m_RigidBodyComponent = ci.m_RigidBodyComponent;
			m_OtherRigidBodyComponent = ci.m_OtherRigidBodyComponent;
			m_Normal = ci.m_Normal;
			// The arrays are cloned, so the copy and its source do not share contact slots.
			m_Contacts = ( Vector3[] )ci.m_Contacts.Clone();
			m_Normals = ( Vector3[] )ci.m_Normals.Clone();
			m_RawContactCount = ci.m_RawContactCount;
			m_Depth = ci.m_Depth;
			m_CollisionRelativeNormalVelocity = ci.m_CollisionRelativeNormalVelocity;
			m_Position = ci.m_Position;
		}


		// rigid bodies
		public void SetRigidBodyComponents( RigidBodyComponent rigidBodyComponent,RigidBodyComponent otherRigidBodyComponent )
		{
			// Call this after Init or a constructor: the speed is computed from m_Normal as set
			// there, and Init clears the bodies again.
			m_RigidBodyComponent = rigidBodyComponent;
			m_OtherRigidBodyComponent = otherRigidBodyComponent;
			// Uses the bodies' linear velocities at the moment of this call.
			CalculateCollisionRelativeNormalVelocity();
		}


		public RigidBodyComponent GetRigidBodyComponent()
		{
			return m_RigidBodyComponent;
		}


		public RigidBodyComponent GetOtherRigidBodyComponent()
		{
			return m_OtherRigidBodyComponent;
		}


		// collision data
		public Vector3 GetNormal() { return m_Normal; }
		public Vector3 GetWorldPosition() { return m_Position; }
		public float GetDepth() { return m_Depth; }
		public float GetCollisionRelativeNormalVelocity() { return m_CollisionRelativeNormalVelocity; }
		public void SetRawContactPoints( int count,Vector3[] contacts,Vector3[] normals )
		{
			// Copies at most four entries even when count is larger, while m_RawContactCount keeps
			// count as given.
			for( int i = 0; i < 4 && i < count; i++ )
			{
				m_Contacts[i] = contacts[i];
				m_Normals[i] = normals[i];
			}
			m_RawContactCount = count;
		}


		public int GetRawContactCount() { return m_RawContactCount; }
		public Vector3[] GetRawContacts() { return m_Contacts; }
		public Vector3[] GetRawNormals() { return m_Normals; }
		private void CalculateCollisionRelativeNormalVelocity()
		{
			// Keeps the previous value when either body is missing.
			if( m_RigidBodyComponent == null || m_OtherRigidBodyComponent == null )
			{
				return;
			}
			Vector3 bodyVelocity1 = m_RigidBodyComponent.GetLinearVelocity();
			Vector3 bodyVelocity2 = m_OtherRigidBodyComponent.GetLinearVelocity();
			Vector3 relativeVelocity = bodyVelocity1 - bodyVelocity2;
			// Math.Abs drops direction: v1 (3,0,0), v2 (-1,0,0) and normal (1,0,0) give relative
			// (4,0,0) and a result of 4; swapping the bodies also gives 4.
			m_CollisionRelativeNormalVelocity = Math.Abs( Vector3.dot( relativeVelocity, m_Normal ) );
		}
	}


	public class OnCollisionEnterEvent : CollisionEvent
	{
		// constructor
		public OnCollisionEnterEvent() : this( null ) { }
		/// <summary>
		/// Enter, Stay and Exit differ only in the type id and name passed to BaseEvent; the
		/// parameterless form passes null info.
		/// </summary>
		public OnCollisionEnterEvent( CollisionInfo collisionInfo ) : base( 0x0433, "OnCollisionEnterEvent", collisionInfo ) { }
	}


	public class OnCollisionStayEvent : CollisionEvent
	{
		// constructor
		public OnCollisionStayEvent() : this( null ) { }
		public OnCollisionStayEvent( CollisionInfo collisionInfo ) : base( 0x0434, "OnCollisionStayEvent", collisionInfo ) { }
	}


	public class OnCollisionExitEvent : CollisionEvent
	{
		// constructor
		public OnCollisionExitEvent() : this( null ) { }
		public OnCollisionExitEvent( CollisionInfo collisionInfo ) : base( 0x0435, "OnCollisionExitEvent", collisionInfo ) { }
	}
}
