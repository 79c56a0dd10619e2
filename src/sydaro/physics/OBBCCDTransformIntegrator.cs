/*
 * Advances rigid bodies for one physics step using continuous collision detection between oriented
 * boxes. Update builds a pooled State for each body in a CCD collision group, recording its start
 * transform, predicted transform and displacement over the step. CalculateImpactTimes then
 * repeatedly finds the earliest pairwise impact fraction below 1 and stamps it on both bodies.
 * Active collided bodies are moved to that point, the other CCD bodies proceed to their predicted
 * transform, and non-CCD dynamic bodies use Bullet's own prediction. At the end, states return to
 * the pool and the lookup is cleared.
 */
namespace sydaro.physics
{
	using System;
	using System.Collections.Generic;
	using bullet;
	using Vectormath.Aos;

	using cynovik;
	using general;
	using general.math;
	using microedition;
	using microedition.m3g;
	using debug;

	using collisionGroup = sydaro.CollisionGroup.collisionGroup;

	public class OBBCCDTransformIntegrator : IPhysicsWorldTransformIntegrator
	{
		public override void Update( bullet.btDiscreteDynamicsWorld world, cynovik.Timestep timestep )
		{
			List< btRigidBody > rigidBodies = world.getNonStaticRigidBodies();
			int statesNeeded = 0;
			int rotor = 0;
			foreach( btRigidBody rigidBody in rigidBodies )
			{
				// The user pointer is cast to RigidBodyComponent, so bodies without one get no
				// State and are skipped in the second pass.
				if( rigidBody != null && rigidBody.getUserPointer() != null )
				{
					RigidBodyComponent rigidBodyComponent = (RigidBodyComponent)rigidBody.getUserPointer();
					if( RequiresCCD( (collisionGroup)rigidBodyComponent.GetCollisionGroup() ) )
					{
						State state = CreateState( rigidBodyComponent, timestep );
						m_StateLookup[ rigidBody ] = state;
						m_StateCollection.Add( m_StateLookup[ rigidBody ] );
						++statesNeeded;
					}
				}
				++rotor;
			}

			// Per-step counters: s_Aborted counts pairs rejected by the mask or proximity check,
			// and s_Tested counts pairs that reach a time-of-impact test.
			s_Aborted = 0;
			s_Tested = 0;

			CalculateImpactTimes( m_StateCollection, timestep );

			btTransform predictedTransform = new btTransform();
			predictedTransform.Constructor();
			foreach( btRigidBody rigidBody in rigidBodies )
			{
				// Inactive bodies are left where they are.
				if( rigidBody != null && rigidBody.isActive() )
				{
					RigidBodyComponent rigidBodyComponent = (RigidBodyComponent)rigidBody.getUserPointer();
					if( rigidBodyComponent != null && RequiresCCD( (collisionGroup)rigidBodyComponent.GetCollisionGroup() ) )
					{
						State state;
						bool found = m_StateLookup.TryGetValue( rigidBody, out state );
						if( found )
						{
							State s = state;
							if( s.HasCollided() )
							{
								// Velocity is the displacement over the whole step, so the impact
								// point is start + t·velocity. For example, start (0,0,0),
								// velocity (10,0,0) and t = 0.25 give (2.5,0,0).
								Vector3 position = s.GetTransform().getTranslation() + s.GetCollisionTime() * s.GetVelocity();
								s.GetRigidBodyComponent().SetPosition( position );
								s.GetRigidBodyComponent().ForceBroadphaseUpdate();
							}
							else
							{
								s.GetRigidBodyComponent().ProceedToTransform( new Matrix4( s.GetPredictedTransform() ) );
							}
							// SetCollisionTime wrote the impact fraction into the component, and
							// it is reset to 1 here after being applied.
							s.GetRigidBodyComponent().SetHitFraction( 1.0f );
						}
					}
					else
					{
						if( !rigidBody.isStaticOrKinematicObject() )
						{
							// Non-CCD dynamic bodies follow Bullet's usual path: predict, proceed,
							// then sync the motion state.
							rigidBody.predictIntegratedTransform( timestep.GetSeconds(), ref predictedTransform );
							rigidBody.proceedToTransform( predictedTransform );
							world.synchronizeSingleMotionState( rigidBody );
						}
					}
				}
			}

			foreach( var state in m_StateCollection )
			{
				m_StatePool.returnState( state );
			}
			m_StateCollection.Clear();
			m_StateLookup.Clear();
		}

		/// <summary>
		/// Takes the larger of the X and Z components and ignores Y; used with positive half
		/// extents as a horizontal radius.
		/// </summary>
		public static float MaxElementXZ( Vector3 vector )
		{
			return Math.Max( vector.mX, vector.mZ );
		}

		public static float MaxElement( Vector3 vector )
		{
			return Math.Max( vector.mX, Math.Max( vector.mY, vector.mZ ) );
		}

		#region Private Functions

		/// <summary>
		/// Each pass scans every unordered pair whose A has no impact yet and keeps the earliest
		/// impact time found. That time is stamped on both states, and the scan repeats. Every
		/// successful pass marks a new A as collided, so the loop ends after at most states.Count
		/// passes.
		/// </summary>
		private void CalculateImpactTimes( List< State > states, cynovik.Timestep timestep )
		{
			int lastImpactStateA = 0;
			int lastImpactStateB = 0;
			bool runAnotherPass = true;

			float seconds = timestep.GetSeconds();
			while( runAnotherPass )
			{
				runAnotherPass = false;
				// Reset to 1 each pass, so only impacts strictly inside the step count, and each
				// recorded time makes HasCollided true.
				float firstCollisionTime = 1.0f;
				for( int stateIdxA = 0; stateIdxA < states.Count - 1; ++stateIdxA )
				{
					State stateA = states[ stateIdxA ];
					if( stateA.HasCollided() )
					{
						continue;
					}

					for( int stateIdxB = stateIdxA + 1; stateIdxB < states.Count; ++stateIdxB )
					{
						State stateB = states[ stateIdxB ];

						const bool NeedsCheck = true;
						// Only pairs involving a CollisionGroup_Car body are examined. For
						// example, traffic against a roadblock is never tested, nor is a pair that
						// is already in contact.
						bool isCollidingWithPlayer = stateA.GetCollisionGroup() == collisionGroup.CollisionGroup_Car
									  || stateB.GetCollisionGroup() == collisionGroup.CollisionGroup_Car;
						if( NeedsCheck && isCollidingWithPlayer && !IsColliding( stateA, stateB ) )
						{
							if( !NeedsCollision( stateA, stateB ) || !CollisionPossible( stateA, stateB, seconds ) )
							{
								++s_Aborted;
								continue;
							}

							float collisionTime;
							bool collisionResult = false;
							++s_Tested;
							if( stateB.HasCollided() )
							{
								// StaticCollisionTest always returns false, so a pair whose B
								// already has an impact time never produces a new one.
								collisionResult = StaticCollisionTest( stateA, stateB, out collisionTime );
							}
							else
							{
								collisionResult = DynamicCollisionTest( stateA, stateB, out collisionTime );
								if( collisionResult && collisionTime == 0.0f )
								{
									string actorNameA = stateA.GetRigidBodyComponent().GetActorUnsafe().GetName();
									string actorNameB = stateB.GetRigidBodyComponent().GetActorUnsafe().GetName();
								}
							}

							if( collisionResult == true )
							{
								if( collisionTime < firstCollisionTime )
								{
									firstCollisionTime = collisionTime;
									lastImpactStateA = stateIdxA;
									lastImpactStateB = stateIdxB;
									runAnotherPass = true;
								}
							}
						}
					}
				}

				if( runAnotherPass == true )
				{
					State applyA = states[ lastImpactStateA ];
					State applyB = states[ lastImpactStateB ];
					applyA.SetCollisionTime( firstCollisionTime );
					// B keeps an earlier impact time if it already has one.
					if( !applyB.HasCollided() )
					{
						applyB.SetCollisionTime( firstCollisionTime );
					}
				}
			}
		}

		/// <summary>
		/// Static and kinematic bodies have already been moved this step, so they sweep from the
		/// step's initial transform to the current one. Dynamic bodies sweep from the current
		/// transform to the transform predicted for this step.
		/// </summary>
		private State CreateState( RigidBodyComponent rigidBodyComponent, cynovik.Timestep timestep )
		{
			State state;
			if( rigidBodyComponent.IsStaticOrKinematic() )
			{
				state = m_StatePool.getState( rigidBodyComponent, rigidBodyComponent.GetPhysicsStepInitialTransform(), rigidBodyComponent.GetTransform() );
			}
			else
			{
				state = m_StatePool.getState( rigidBodyComponent, rigidBodyComponent.GetTransform(), rigidBodyComponent.PredictTransform( timestep.GetSeconds() ) );
			}
			return state;
		}

		/// <summary>
		/// Both directions must match: A's group against B's mask, and B's group against A's mask.
		/// Example: A in group 1 with mask 1, and B in group 2 with mask 1, fails the second check.
		/// </summary>
		private bool NeedsCollision( State stateA, State stateB )
		{
			RigidBodyComponent componentA = stateA.GetRigidBodyComponent();
			RigidBodyComponent componentB = stateB.GetRigidBodyComponent();

			bool needsCollision = ( componentA.GetCollisionGroup() & componentB.GetCollisionMask() ) != 0;
			needsCollision = needsCollision &&
							 ( componentB.GetCollisionGroup() & componentA.GetCollisionMask() ) != 0;
			return needsCollision;
		}

		private bool RequiresCCD( CollisionGroup.collisionGroup collisionGroup )
		{
			switch( collisionGroup )
			{
				case CollisionGroup.collisionGroup.CollisionGroup_Car:
				case CollisionGroup.collisionGroup.CollisionGroup_Traffic:
				case CollisionGroup.collisionGroup.CollisionGroup_TrackCollidable:
				case CollisionGroup.collisionGroup.CollisionGroup_Roadblock:
					return true;
			}
			return false;
		}

		/// <summary>
		/// A cheap proximity test. B is treated as fixed and A moves by the relative displacement d
		/// over the step, and the closest approach of the two origins is compared with the summed
		/// horizontal radii. If p·d ≤ 0, the closest point is the start; if p·d ≥ |d|², it is the
		/// end; otherwise it is the perpendicular distance |p|² − (p·d)²/|d|². Example: p =
		/// (10,0,0) and d = (20,0,0) give 100 − 40000/400 = 0. A zero d always takes the first
		/// branch, so there is no division by zero.
		/// </summary>
		private bool CollisionPossible( State stateA, State stateB, float seconds )
		{
			Vector3 positionA = stateA.GetTransform().getTranslation();
			Vector3 positionB = positionA + ( stateA.GetVelocity() - stateB.GetVelocity() );
			Vector3 positionC = stateB.GetTransform().getTranslation();

			BoundingBox a = stateA.GetRigidBodyComponent().GetCCDBoundingBox();
			float radiiSquared = MaxElementXZ( a.GetHalfExtents() ) + MaxElementXZ( stateB.GetRigidBodyComponent().GetCCDBoundingBox().GetHalfExtents() );
			// The sum of radii is squared here; for example, 2 + 3 = 5 becomes 25.
			radiiSquared *= radiiSquared;
			Vector3 velocity_delta = stateA.GetVelocity() - stateB.GetVelocity();
			Vector3 positionToTarget = positionC - positionA;
			Vector3 futurePositionToTarget = positionToTarget - ( stateA.GetVelocity() - stateB.GetVelocity() );
			float numerator = Vector3.dot( positionToTarget, velocity_delta );
			if( numerator <= 0.0f )
			{
				return radiiSquared > Vector3.dot( positionToTarget, positionToTarget );
			}
			else
			{
				float denominator = Vector3.dot( velocity_delta, velocity_delta );
				if( numerator >= denominator )
				{
					return radiiSquared > Vector3.dot( futurePositionToTarget, futurePositionToTarget );
				}
				else
				{
					return radiiSquared > Vector3.dot( positionToTarget, positionToTarget ) - ( numerator * numerator ) / denominator;
				}

			}
		}

		private bool DynamicCollisionTest( State stateA, State stateB, out float time )
		{
			// Each box centre is its CCD bounding-box centre carried through the body's start
			// transform, and the box keeps the start orientation.
			Point3 positionA = stateA.GetTransform() * new Point3( stateA.GetRigidBodyComponent().GetCCDBoundingBox().GetCenterPosition() );
			Transform3 transformA = new Transform3( stateA.GetTransform().getUpper3x3(), new Vector3( positionA ) );
			Point3 positionB = stateB.GetTransform() * new Point3( stateB.GetRigidBodyComponent().GetCCDBoundingBox().GetCenterPosition() );
			Transform3 transformB = new Transform3( stateB.GetTransform().getUpper3x3(), new Vector3( positionB ) );

			// Preset before it is passed by ref to the swept test, which supplies the impact
			// fraction.
			time = 0.0f;
			return SweptOBBCollisionAlgorithm.CalculateTimeOfImpact( stateA.GetHalfExtents(), transformA, stateA.GetVelocity(),
					stateB.GetHalfExtents(), transformB, stateB.GetVelocity(), ref time );
		}

		private bool StaticCollisionTest( State stateA, State stateB, out float time )
		{
			time = 0.0f;
			return false;
		}

		private bool IsColliding( State stateA, State stateB )
		{
			return stateA.GetRigidBodyComponent().IsCollidingWith( stateB.GetRigidBodyComponent() );
		}

		#endregion

		private List< State > m_StateCollection = new List<State>();
		private Dictionary< btRigidBody, State > m_StateLookup = new Dictionary<btRigidBody,OBBCCDTransformIntegrator.State>();
		private StatePool m_StatePool = new StatePool();

		public static int s_Aborted;
		public static int s_Tested;

		/// <summary>
		/// Per-body CCD data for one step. A collision time of 1 means no impact, and a value below
		/// 1 is the fraction of the step at which the impact happens.
		/// </summary>
		private class State
		{
			public State( RigidBodyComponent rigidBodyComponent, Matrix4 transform, Matrix4 predictedTransform )
			{
				m_RigidBodyComponent = rigidBodyComponent;
				m_CollisionTime = 1.0f;
				m_Transform = new Transform3( transform.getUpper3x3(), transform.getTranslation() );
				m_PredictedTransform = new Transform3( predictedTransform.getUpper3x3(), predictedTransform.getTranslation() );
				// Displacement over the whole step, not per second; for example, moving from
				// (0,0,0) to (3,0,4) gives (3,0,4).
				m_Velocity = m_PredictedTransform.getTranslation() - m_Transform.getTranslation();
			}

			/// <summary>
			/// Re-initialises every field, so a pooled State carries nothing over from its previous
			/// body.
			/// </summary>
			public void Init( RigidBodyComponent rigidBodyComponent, Matrix4 transform, Matrix4 predictedTransform)
			{
				m_RigidBodyComponent = rigidBodyComponent;
				m_CollisionTime = 1.0f;
				m_Transform = new Transform3( transform.getUpper3x3(), transform.getTranslation() );
				m_PredictedTransform = new Transform3( predictedTransform.getUpper3x3(), predictedTransform.getTranslation() );
				m_Velocity = m_PredictedTransform.getTranslation() - m_Transform.getTranslation();
			}

			public RigidBodyComponent GetRigidBodyComponent()
			{
				return m_RigidBodyComponent; 
			}

			public CollisionGroup.collisionGroup GetCollisionGroup()
			{
				return (CollisionGroup.collisionGroup)m_RigidBodyComponent.GetCollisionGroup();
			}

			public Vector3 GetHalfExtents()
			{
				return m_RigidBodyComponent.GetCCDBoundingBox().GetHalfExtents();
			}

			public Transform3 GetTransform()
			{
				return m_Transform;
			}

			public Transform3 GetPredictedTransform()
			{
				return m_PredictedTransform;
			}

			public Vector3 GetVelocity()
			{
				return m_Velocity; 
			}

			public float GetCollisionTime()
			{
				return m_CollisionTime; 
			}

			public bool HasCollided()
			{
				return m_CollisionTime < 1.0f; 
			}

			/// <summary>
			/// Also mirrors the fraction into the component's hit fraction, which Update later
			/// resets to 1.
			/// </summary>
			public void SetCollisionTime( float collisionTime )
			{
				m_CollisionTime = collisionTime;
				m_RigidBodyComponent.SetHitFraction( m_CollisionTime );
			}

			private RigidBodyComponent m_RigidBodyComponent;
			private Transform3 m_Transform;
			private Transform3 m_PredictedTransform;
			private Vector3 m_Velocity;
			private float m_CollisionTime;
		}

		private class StatePool
		{
			/// <summary>
			/// Reuses the front pooled State when one exists and allocates a new one only when the
			/// pool is empty.
			/// </summary>
			public State getState( RigidBodyComponent rigidBodyComponent, Matrix4 transform, Matrix4 predictedTransform )
			{
				State state;
				if( m_State.Count > 0 )
				{
					state = m_State[ 0 ];
					m_State.RemoveAt( 0 );
					state.Init( rigidBodyComponent, transform, predictedTransform );
				}
				else
				{
					state = new State( rigidBodyComponent, transform, predictedTransform );
				}
				return state;
			}

			public void returnState( State state )
			{
				m_State.Add( state );
			}

			private List<State> m_State = new List<State>();
		}
	}
}
