// Stands in for Bullet's dynamics world in the C# port the game was built on: fixed sub-steps with the
// port's hooks (pre-tick, post-collision-detection, pre/post/custom transform integration), gravity,
// a sequential impulse contact solver with friction and restitution, and deactivation of resting bodies.
using System;
using System.Collections.Generic;

namespace bullet
{
	/// <summary>
	/// Declares no members in this stub, unlike Bullet's btConstraintSolver, which declares the
	/// virtual solver calls such as solveGroup and reset.
	/// </summary>
	public abstract class btConstraintSolver
	{
	}

	public class btSequentialImpulseConstraintSolver : btConstraintSolver
	{
		/// <summary>
		/// Fixed here, while Bullet reads the iteration count from the world's btContactSolverInfo,
		/// whose default is 10 and which can be changed through getSolverInfo().
		/// </summary>
		private const int Iterations = 10;
		private const float Erp = 0.2f;

		private class SolverContact
		{
			public btRigidBody m_bodyA, m_bodyB;
			public btVector3 m_rA, m_rB, m_normal, m_tangent0, m_tangent1;
			public float m_scaleLinearA, m_scaleAngularA, m_scaleLinearB, m_scaleAngularB;
			public float m_massNormal, m_massTangent0, m_massTangent1;
			public float m_target, m_friction;
			public float m_normalImpulse, m_tangentImpulse0, m_tangentImpulse1;
		}

		private static btRigidBody Dynamic(btCollisionObject obj)
		{
			btRigidBody body = btRigidBody.upcast(obj);
			return body != null && !body.isStaticOrKinematicObject() && body.getInvMass() != 0.0f ? body : null;
		}

		private static btVector3 Velocity(btCollisionObject obj, btVector3 r)
		{
			btRigidBody body = btRigidBody.upcast(obj);
			return body == null ? new btVector3(0.0f, 0.0f, 0.0f) : body.getVelocityInLocalPoint(r);
		}

		private static float EffectiveMass(SolverContact c, btVector3 axis)
		{
			float k = 0.0f;
			if (c.m_bodyA != null)
			{
				btVector3 ra = c.m_rA.cross(axis);
				k += c.m_bodyA.getInvMass() * c.m_scaleLinearA + (c.m_bodyA.getInvInertiaTensorWorld() * ra).dot(ra) * c.m_scaleAngularA;
			}
			if (c.m_bodyB != null)
			{
				btVector3 rb = c.m_rB.cross(axis);
				k += c.m_bodyB.getInvMass() * c.m_scaleLinearB + (c.m_bodyB.getInvInertiaTensorWorld() * rb).dot(rb) * c.m_scaleAngularB;
			}
			return k > 0.0f ? 1.0f / k : 0.0f;
		}

		private static void Apply(SolverContact c, btVector3 impulse)
		{
			if (c.m_bodyA != null)
			{
				c.m_bodyA.setLinearVelocity(c.m_bodyA.getLinearVelocity() + impulse * (c.m_bodyA.getInvMass() * c.m_scaleLinearA));
				c.m_bodyA.setAngularVelocity(c.m_bodyA.getAngularVelocity() + c.m_bodyA.getInvInertiaTensorWorld() * c.m_rA.cross(impulse) * c.m_scaleAngularA);
			}
			if (c.m_bodyB != null)
			{
				c.m_bodyB.setLinearVelocity(c.m_bodyB.getLinearVelocity() - impulse * (c.m_bodyB.getInvMass() * c.m_scaleLinearB));
				c.m_bodyB.setAngularVelocity(c.m_bodyB.getAngularVelocity() - c.m_bodyB.getInvInertiaTensorWorld() * c.m_rB.cross(impulse) * c.m_scaleAngularB);
			}
		}

		private static btVector3 RelativeVelocity(SolverContact c)
		{
			btVector3 va = c.m_bodyA != null ? c.m_bodyA.getVelocityInLocalPoint(c.m_rA) : new btVector3(0.0f, 0.0f, 0.0f);
			btVector3 vb = c.m_bodyB != null ? c.m_bodyB.getVelocityInLocalPoint(c.m_rB) : new btVector3(0.0f, 0.0f, 0.0f);
			return va - vb;
		}

		/// <summary>
		/// Solves only contact manifolds and starts every contact's impulses at zero each step,
		/// whereas Bullet also solves typed constraints such as joints and, by default, warm-starts
		/// contacts with the previous step's impulses.
		/// </summary>
		internal void solveGroup(List<btPersistentManifold> manifolds, float timeStep)
		{
			List<SolverContact> contacts = new List<SolverContact>();
			foreach (btPersistentManifold manifold in manifolds)
			{
				btCollisionObject obj0 = manifold.m_body0, obj1 = manifold.m_body1;
				if (!obj0.hasContactResponse() || !obj1.hasContactResponse())
				{
					continue;
				}
				btRigidBody a = Dynamic(obj0), b = Dynamic(obj1);
				if (a == null && b == null)
				{
					continue;
				}
				foreach (btManifoldPoint cp in manifold.m_points)
				{
					SolverContact c = new SolverContact();
					c.m_bodyA = a;
					c.m_bodyB = b;
					c.m_rA = cp.m_fudgeCollisionResponse ? new btVector3(0.0f, 0.0f, 0.0f) : obj0.m_worldTransform.getBasis() * cp.m_localPointA;
					c.m_rB = obj1.m_worldTransform * cp.m_localPointB - obj1.m_worldTransform.getOrigin();
					c.m_normal = cp.m_normalWorldOnB;
					c.m_scaleLinearA = cp.m_linearVelocityScaleA / cp.m_massScaleA;
					c.m_scaleAngularA = cp.m_angularVelocityScaleA / cp.m_massScaleA;
					c.m_scaleLinearB = cp.m_linearVelocityScaleB / cp.m_massScaleB;
					c.m_scaleAngularB = cp.m_angularVelocityScaleB / cp.m_massScaleB;
					// plane space of the normal
					btVector3 n = c.m_normal;
					if (Math.Abs(n.m_floats2) > 0.7071f)
					{
						float k = 1.0f / (float)Math.Sqrt(n.m_floats1 * n.m_floats1 + n.m_floats2 * n.m_floats2);
						c.m_tangent0 = new btVector3(0.0f, -n.m_floats2 * k, n.m_floats1 * k);
					}
					else
					{
						float k = 1.0f / (float)Math.Sqrt(n.m_floats0 * n.m_floats0 + n.m_floats1 * n.m_floats1);
						c.m_tangent0 = new btVector3(-n.m_floats1 * k, n.m_floats0 * k, 0.0f);
					}
					c.m_tangent1 = n.cross(c.m_tangent0);
					c.m_massNormal = EffectiveMass(c, n);
					c.m_massTangent0 = EffectiveMass(c, c.m_tangent0);
					c.m_massTangent1 = EffectiveMass(c, c.m_tangent1);
					c.m_friction = cp.m_combinedFriction;
					// Bullet's target: restitution of the approach speed plus a push out of the penetration
					float approach = RelativeVelocity(c).dot(n);
					float restitution = Math.Max(0.0f, -approach * cp.m_combinedRestitution);
					float push = cp.m_distance1 < 0.0f ? -cp.m_distance1 * Erp / timeStep : 0.0f;
					c.m_target = restitution + push;
					contacts.Add(c);
				}
			}

			for (int iteration = 0; iteration < Iterations; iteration++)
			{
				foreach (SolverContact c in contacts)
				{
					float vn = RelativeVelocity(c).dot(c.m_normal);
					float impulse = Math.Max(0.0f, c.m_normalImpulse + (c.m_target - vn) * c.m_massNormal);
					float delta = impulse - c.m_normalImpulse;
					c.m_normalImpulse = impulse;
					Apply(c, c.m_normal * delta);

					float limit = c.m_friction * c.m_normalImpulse;
					float vt0 = RelativeVelocity(c).dot(c.m_tangent0);
					float t0 = Math.Max(-limit, Math.Min(limit, c.m_tangentImpulse0 - vt0 * c.m_massTangent0));
					Apply(c, c.m_tangent0 * (t0 - c.m_tangentImpulse0));
					c.m_tangentImpulse0 = t0;
					float vt1 = RelativeVelocity(c).dot(c.m_tangent1);
					float t1 = Math.Max(-limit, Math.Min(limit, c.m_tangentImpulse1 - vt1 * c.m_massTangent1));
					Apply(c, c.m_tangent1 * (t1 - c.m_tangentImpulse1));
					c.m_tangentImpulse1 = t1;
				}
			}
		}
	}

	public abstract class btDynamicsWorld : btCollisionWorld
	{
		public delegate void btInternalTickCallback(btDynamicsWorld world, float timeStep);

		protected btInternalTickCallback m_internalTickCallback;
		protected btInternalTickCallback m_internalPreTickCallback;
		protected btInternalTickCallback m_postCollisionDetectionCallback;
		protected object m_worldUserInfo;

		protected btDynamicsWorld(btDispatcher dispatcher, btBroadphaseInterface broadphase, btCollisionConfiguration collisionConfiguration)
			: base(dispatcher, broadphase, collisionConfiguration)
		{
		}

		public void setInternalTickCallback(btInternalTickCallback cb, object worldUserInfo, bool isPreTick)
		{
			if (isPreTick)
			{
				m_internalPreTickCallback = cb;
			}
			else
			{
				m_internalTickCallback = cb;
			}
			m_worldUserInfo = worldUserInfo;
		}

		public object getWorldUserInfo() { return m_worldUserInfo; }

		// the port's hook, called after the contacts of a step are found
		public void setPostCollisionDetectionCallback(btInternalTickCallback cb) { m_postCollisionDetectionCallback = cb; }
	}

	public class btDiscreteDynamicsWorld : btDynamicsWorld
	{
		public delegate void btUpdateCallback(btDiscreteDynamicsWorld world, float timeStep);
		public delegate void btCustomIntegrateTransformsCallback(btDiscreteDynamicsWorld world, float timeStep);

		private btSequentialImpulseConstraintSolver m_constraintSolver;
		private List<btRigidBody> m_nonStaticRigidBodies = new List<btRigidBody>();
		private btVector3 m_gravity = new btVector3(0.0f, -10.0f, 0.0f);
		private float m_localTime;
		private btUpdateCallback m_preIntegrateTransformsCallback;
		private btUpdateCallback m_postIntegrateTransformsCallback;
		private btCustomIntegrateTransformsCallback m_customIntegrateTransformsCallback;

		public btDiscreteDynamicsWorld(btDispatcher dispatcher, btBroadphaseInterface pairCache, btConstraintSolver constraintSolver, btCollisionConfiguration collisionConfiguration)
			: base(dispatcher, pairCache, collisionConfiguration)
		{
			// Bullet accepts any solver and creates its own sequential impulse solver when given
			// null, but here any other subclass throws InvalidCastException, and null is stored
			// and only fails when a step reaches solveGroup.
			m_constraintSolver = (btSequentialImpulseConstraintSolver)constraintSolver;
		}

		public void setPreIntegrateTransformsCallback(btUpdateCallback cb) { m_preIntegrateTransformsCallback = cb; }
		public void setPostIntegrateTransformsCallback(btUpdateCallback cb) { m_postIntegrateTransformsCallback = cb; }
		public void setCustomIntegrateTransformsCallback(btCustomIntegrateTransformsCallback cb) { m_customIntegrateTransformsCallback = cb; }

		// bounding boxes are found anew each step, whatever this says
		public void setForceUpdateAllAabbs(bool forceUpdateAllAabbs) { }

		public List<btRigidBody> getNonStaticRigidBodies() { return m_nonStaticRigidBodies; }

		public void setGravity(btVector3 gravity)
		{
			m_gravity = gravity;
			foreach (btRigidBody body in m_nonStaticRigidBodies)
			{
				if (body.isActive())
				{
					body.setGravity(gravity);
				}
			}
		}

		public btVector3 getGravity() { return m_gravity; }

		public void addRigidBody(btRigidBody body)
		{
			if (!body.isStaticOrKinematicObject())
			{
				body.setGravity(m_gravity);
			}
			if (!body.isStaticObject())
			{
				m_nonStaticRigidBodies.Add(body);
			}
			bool isDynamic = !body.isStaticOrKinematicObject();
			addCollisionObject(body, (short)(isDynamic ? 1 : 2), (short)(isDynamic ? -1 : -1 ^ 2));
		}

		public void removeRigidBody(btRigidBody body)
		{
			m_nonStaticRigidBodies.Remove(body);
			removeCollisionObject(body);
		}

		public void synchronizeSingleMotionState(btRigidBody body)
		{
			if (body.getMotionState() != null && !body.isStaticOrKinematicObject())
			{
				// Writes the last stepped transform, while Bullet interpolates the motion state's
				// transform forward by the leftover m_localTime when it synchronizes.
				body.getMotionState().setWorldTransform(body.m_worldTransform);
			}
		}

		private void synchronizeMotionStates()
		{
			foreach (btRigidBody body in m_nonStaticRigidBodies)
			{
				if (body.isActive())
				{
					synchronizeSingleMotionState(body);
				}
			}
		}

		public int stepSimulation(float timeStep, int maxSubSteps, float fixedTimeStep)
		{
			int numSimulationSubSteps = 0;
			if (maxSubSteps != 0)
			{
				m_localTime += timeStep;
				if (m_localTime >= fixedTimeStep)
				{
					numSimulationSubSteps = (int)(m_localTime / fixedTimeStep);
					m_localTime -= numSimulationSubSteps * fixedTimeStep;
				}
			}
			else
			{
				fixedTimeStep = timeStep;
				m_localTime = timeStep;
				numSimulationSubSteps = maxSubSteps = Math.Abs(timeStep) < 1.192092896e-07f ? 0 : 1;
			}

			if (numSimulationSubSteps != 0)
			{
				int clampedSimulationSteps = Math.Min(numSimulationSubSteps, maxSubSteps);
				saveKinematicState(fixedTimeStep * clampedSimulationSteps);
				applyGravity();
				for (int i = 0; i < clampedSimulationSteps; i++)
				{
					internalSingleStepSimulation(fixedTimeStep);
					synchronizeMotionStates();
				}
			}
			else
			{
				synchronizeMotionStates();
			}
			foreach (btRigidBody body in m_nonStaticRigidBodies)
			{
				body.clearForces();
			}
			return numSimulationSubSteps;
		}

		private void saveKinematicState(float timeStep)
		{
			foreach (btRigidBody body in m_nonStaticRigidBodies)
			{
				if (body.getActivationState() != (int)btCollisionObject.btCollisionObjectTypes.ISLAND_SLEEPING && body.isKinematicObject())
				{
					body.saveKinematicState(timeStep);
				}
			}
		}

		private void applyGravity()
		{
			foreach (btRigidBody body in m_nonStaticRigidBodies)
			{
				if (body.isActive())
				{
					body.applyGravity();
				}
			}
		}

		private void internalSingleStepSimulation(float timeStep)
		{
			if (m_internalPreTickCallback != null)
			{
				m_internalPreTickCallback(this, timeStep);
			}
			foreach (btRigidBody body in m_nonStaticRigidBodies)
			{
				if (!body.isStaticOrKinematicObject() && body.isActive())
				{
					body.integrateVelocities(timeStep);
					body.applyDamping(timeStep);
				}
			}
			performDiscreteCollisionDetection();
			if (m_postCollisionDetectionCallback != null)
			{
				m_postCollisionDetectionCallback(this, timeStep);
			}
			m_constraintSolver.solveGroup(m_dispatcher1.m_manifolds, timeStep);
			if (m_preIntegrateTransformsCallback != null)
			{
				m_preIntegrateTransformsCallback(this, timeStep);
			}
			if (m_customIntegrateTransformsCallback != null)
			{
				m_customIntegrateTransformsCallback(this, timeStep);
			}
			else
			{
				integrateTransforms(timeStep);
			}
			if (m_postIntegrateTransformsCallback != null)
			{
				m_postIntegrateTransformsCallback(this, timeStep);
			}
			updateActivationState(timeStep);
			if (m_internalTickCallback != null)
			{
				m_internalTickCallback(this, timeStep);
			}
		}

		private void integrateTransforms(float timeStep)
		{
			btTransform predictedTrans = new btTransform();
			predictedTrans.Constructor();
			foreach (btRigidBody body in m_nonStaticRigidBodies)
			{
				body.setHitFraction(1.0f);
				if (body.isActive() && !body.isStaticOrKinematicObject())
				{
					// Moves bodies straight to the predicted transform; Bullet first sweeps bodies
					// that have a CCD motion threshold and clamps them at the first hit.
					body.predictIntegratedTransform(timeStep, ref predictedTrans);
					body.proceedToTransform(predictedTrans);
				}
			}
		}

		// a body slow for two seconds goes to sleep, unless it touches a moving body
		private void updateActivationState(float timeStep)
		{
			foreach (btRigidBody body in m_nonStaticRigidBodies)
			{
				body.updateDeactivation(timeStep);
				int state = body.getActivationState();
				bool wantsSleeping = state != (int)btCollisionObject.btCollisionObjectTypes.DISABLE_DEACTIVATION
					&& (state == (int)btCollisionObject.btCollisionObjectTypes.ISLAND_SLEEPING || state == (int)btCollisionObject.btCollisionObjectTypes.WANTS_DEACTIVATION || body.m_deactivationTime > btRigidBody.DeactivationTime);
				if (wantsSleeping)
				{
					body.setActivationState((int)(body.isStaticOrKinematicObject() ? btCollisionObject.btCollisionObjectTypes.ISLAND_SLEEPING : btCollisionObject.btCollisionObjectTypes.WANTS_DEACTIVATION));
				}
				else if (state != (int)btCollisionObject.btCollisionObjectTypes.DISABLE_DEACTIVATION)
				{
					body.setActivationState((int)btCollisionObject.btCollisionObjectTypes.ACTIVE_TAG);
				}
			}
			// Sleeps bodies one at a time, checking only direct contacts through TouchesAwakeBody,
			// whereas Bullet decides deactivation for whole simulation islands together.
			foreach (btRigidBody body in m_nonStaticRigidBodies)
			{
				if (body.getActivationState() == (int)btCollisionObject.btCollisionObjectTypes.WANTS_DEACTIVATION && !TouchesAwakeBody(body))
				{
					body.setActivationState((int)btCollisionObject.btCollisionObjectTypes.ISLAND_SLEEPING);
					body.setLinearVelocity(new btVector3(0.0f, 0.0f, 0.0f));
					body.setAngularVelocity(new btVector3(0.0f, 0.0f, 0.0f));
				}
			}
		}

		private bool TouchesAwakeBody(btRigidBody body)
		{
			foreach (btPersistentManifold manifold in m_dispatcher1.m_manifolds)
			{
				btCollisionObject other = manifold.m_body0 == body ? manifold.m_body1 : (manifold.m_body1 == body ? manifold.m_body0 : null);
				if (other != null && manifold.getNumContacts() > 0 && !other.isStaticOrKinematicObject()
					&& (other.getActivationState() == (int)btCollisionObject.btCollisionObjectTypes.ACTIVE_TAG || other.getActivationState() == (int)btCollisionObject.btCollisionObjectTypes.DISABLE_DEACTIVATION))
				{
					return true;
				}
			}
			return false;
		}
	}

	/// <summary>
	/// Keeps only the diagonal term, while Bullet's btJacobianEntry also stores the Jacobian
	/// vectors and offers getNonDiagonal and getRelativeVelocity.
	/// </summary>
	public class btJacobianEntry
	{
		private float m_Adiag;

		// constraint on one rigid body
		public btJacobianEntry(btMatrix3x3 world2A, btVector3 relPos1, btVector3 relPos2, btVector3 jointAxis, btVector3 inertiaInvA, float massInvA)
		{
			btVector3 aJ = world2A * relPos1.cross(jointAxis);
			m_Adiag = massInvA + (inertiaInvA * aJ).dot(aJ);
		}

		// constraint between two rigid bodies
		public btJacobianEntry(btMatrix3x3 world2A, btMatrix3x3 world2B, btVector3 relPos1, btVector3 relPos2, btVector3 jointAxis, btVector3 inertiaInvA, float massInvA, btVector3 inertiaInvB, float massInvB)
		{
			btVector3 aJ = world2A * relPos1.cross(jointAxis);
			btVector3 bJ = world2B * relPos2.cross(-jointAxis);
			m_Adiag = massInvA + (inertiaInvA * aJ).dot(aJ) + massInvB + (inertiaInvB * bJ).dot(bJ);
		}

		public float getDiagonal() { return m_Adiag; }
	}
}
