// Stands in for Bullet's collision objects and rigid bodies in the C# port the game was built on:
// mass, inertia, forces, impulses, velocities, damping, activation states and motion states.
using System;

namespace bullet
{
	public class btBroadphaseProxy
	{
		public short m_collisionFilterGroup = 1;
		public short m_collisionFilterMask = -1;

		// the stand-in recomputes every bounding box each step, so there is nothing cached to refresh
		public void forceBroadphaseUpdate() { }
	}

	public class btCollisionObject
	{
		public enum btCollisionFlags
		{
			CF_STATIC_OBJECT = 1,
			CF_KINEMATIC_OBJECT = 2,
			CF_NO_CONTACT_RESPONSE = 4,
			CF_CUSTOM_MATERIAL_CALLBACK = 8
		}

		// the activation states
		public enum btCollisionObjectTypes
		{
			ACTIVE_TAG = 1,
			ISLAND_SLEEPING = 2,
			WANTS_DEACTIVATION = 3,
			DISABLE_DEACTIVATION = 4,
			DISABLE_SIMULATION = 5
		}

		private static int s_nextId;

		public btTransform m_worldTransform;
		internal int m_uniqueId = ++s_nextId;
		internal btTransform m_interpolationWorldTransform;
		internal btCollisionShape m_collisionShape;
		internal btBroadphaseProxy m_broadphaseHandle = new btBroadphaseProxy();
		internal int m_collisionFlags;
		internal int m_activationState = (int)btCollisionObjectTypes.ACTIVE_TAG;
		internal float m_deactivationTime;
		internal float m_friction = 0.5f;
		internal float m_restitution;
		internal btVector3 m_aabbMin, m_aabbMax;
		private object m_userObjectPointer;

		public btCollisionObject()
		{
			m_worldTransform.Constructor();
			m_interpolationWorldTransform.Constructor();
		}

		public btCollisionShape getCollisionShape() { return m_collisionShape; }
		public btBroadphaseProxy getBroadphaseHandle() { return m_broadphaseHandle; }
		public object getUserPointer() { return m_userObjectPointer; }
		public void setUserPointer(object userPointer) { m_userObjectPointer = userPointer; }
		public float getFriction() { return m_friction; }
		public float getRestitution() { return m_restitution; }
		public int getCollisionFlags() { return m_collisionFlags; }
		public void setCollisionFlags(int flags) { m_collisionFlags = flags; }
		public bool isStaticObject() { return (m_collisionFlags & (int)btCollisionFlags.CF_STATIC_OBJECT) != 0; }
		public bool isKinematicObject() { return (m_collisionFlags & (int)btCollisionFlags.CF_KINEMATIC_OBJECT) != 0; }
		public bool isStaticOrKinematicObject() { return (m_collisionFlags & (int)(btCollisionFlags.CF_STATIC_OBJECT | btCollisionFlags.CF_KINEMATIC_OBJECT)) != 0; }
		public bool hasContactResponse() { return (m_collisionFlags & (int)btCollisionFlags.CF_NO_CONTACT_RESPONSE) == 0; }
		public int getActivationState() { return m_activationState; }

		public bool isActive()
		{
			return m_activationState != (int)btCollisionObjectTypes.ISLAND_SLEEPING && m_activationState != (int)btCollisionObjectTypes.DISABLE_SIMULATION;
		}

		public void setActivationState(int newState)
		{
			if (m_activationState != (int)btCollisionObjectTypes.DISABLE_DEACTIVATION && m_activationState != (int)btCollisionObjectTypes.DISABLE_SIMULATION)
			{
				m_activationState = newState;
			}
		}

		public void forceActivationState(int newState) { m_activationState = newState; }

		/// <summary>
		/// Takes no forceActivation argument, so static or kinematic objects are never woken here;
		/// Bullet's activate(true) wakes them as well.
		/// </summary>
		public void activate()
		{
			if (!isStaticOrKinematicObject())
			{
				setActivationState((int)btCollisionObjectTypes.ACTIVE_TAG);
				m_deactivationTime = 0.0f;
			}
		}

		/// <summary>
		/// These four drop their values, where Bullet stores them for continuous collision
		/// detection and contact processing.
		/// </summary>
		public void setHitFraction(float hitFraction) { }
		public void setCcdSweptSphereRadius(float radius) { }
		public void setCcdMotionThreshold(float threshold) { }
		public void setContactProcessingThreshold(float threshold) { }

		public virtual void Destructor() { }
	}

	public abstract class btMotionState
	{
		public abstract void getWorldTransform(ref btTransform worldTrans);
		public abstract void setWorldTransform(btTransform worldTrans);
	}

	public class btRigidBody : btCollisionObject
	{
		public class btRigidBodyConstructionInfo
		{
			public float m_mass;
			public btMotionState m_motionState;
			public btCollisionShape m_collisionShape;
			public btVector3 m_localInertia;
			public float m_linearDamping;
			public float m_angularDamping;
			public float m_friction = 0.5f;
			public float m_restitution;

			/// <summary>
			/// Unlike Bullet's, this takes no local inertia argument (Bullet's defaults it to
			/// zero), and there is no start transform field; set m_localInertia on the object.
			/// </summary>
			public btRigidBodyConstructionInfo(float mass, btMotionState motionState, btCollisionShape collisionShape)
			{
				m_mass = mass;
				m_motionState = motionState;
				m_collisionShape = collisionShape;
			}
		}

		private const float AngularMotionThreshold = 0.5f * (float)Math.PI / 2.0f;
		private const float LinearSleepingThreshold = 0.8f;
		private const float AngularSleepingThreshold = 1.0f;
		internal const float DeactivationTime = 2.0f;

		public int m_debugBodyId;
		private btMatrix3x3 m_invInertiaTensorWorld;
		private btVector3 m_linearVelocity;
		private btVector3 m_angularVelocity;
		private float m_inverseMass;
		private btVector3 m_linearFactor = new btVector3(1.0f, 1.0f, 1.0f);
		private btVector3 m_angularFactor = new btVector3(1.0f, 1.0f, 1.0f);
		private btVector3 m_gravity;
		private btVector3 m_gravity_acceleration;
		private btVector3 m_invInertiaLocal;
		private btVector3 m_totalForce;
		private btVector3 m_totalTorque;
		private float m_linearDamping;
		private float m_angularDamping;
		private btMotionState m_optionalMotionState;

		public btRigidBody(btRigidBodyConstructionInfo constructionInfo)
		{
			m_debugBodyId = m_uniqueId;
			m_optionalMotionState = constructionInfo.m_motionState;
			// With no motion state, the body keeps the transform set by the base constructor,
			// where Bullet would use the construction info's start transform.
			if (m_optionalMotionState != null)
			{
				m_optionalMotionState.getWorldTransform(ref m_worldTransform);
			}
			m_interpolationWorldTransform = m_worldTransform;
			setDamping(constructionInfo.m_linearDamping, constructionInfo.m_angularDamping);
			m_friction = constructionInfo.m_friction;
			m_restitution = constructionInfo.m_restitution;
			m_collisionShape = constructionInfo.m_collisionShape;
			setMassProps(constructionInfo.m_mass, constructionInfo.m_localInertia);
			updateInertiaTensor();
		}

		public static btRigidBody upcast(btCollisionObject colObj) { return colObj as btRigidBody; }

		public btBroadphaseProxy getBroadphaseProxy() { return m_broadphaseHandle; }
		public btMotionState getMotionState() { return m_optionalMotionState; }
		public float getInvMass() { return m_inverseMass; }
		public btVector3 getInvInertiaDiagLocal() { return m_invInertiaLocal; }
		internal btMatrix3x3 getInvInertiaTensorWorld() { return m_invInertiaTensorWorld; }
		public btVector3 getCenterOfMassPosition() { return m_worldTransform.getOrigin(); }
		public btVector3 getLinearVelocity() { return m_linearVelocity; }
		public btVector3 getAngularVelocity() { return m_angularVelocity; }
		public void setLinearVelocity(btVector3 linVel) { m_linearVelocity = linVel; }
		public void setAngularVelocity(btVector3 angVel) { m_angularVelocity = angVel; }
		public btVector3 getVelocityInLocalPoint(btVector3 relPos) { return m_linearVelocity + m_angularVelocity.cross(relPos); }
		public btVector3 getLinearFactor() { return m_linearFactor; }
		public void setLinearFactor(btVector3 linearFactor) { m_linearFactor = linearFactor; }
		public void setAngularFactor(float angFac) { m_angularFactor = new btVector3(angFac, angFac, angFac); }
		public void setAngularFactor(btVector3 angFac) { m_angularFactor = angFac; }
		public float getAngularDamping() { return m_angularDamping; }
		public btVector3 getGravity() { return m_gravity_acceleration; }

		public void setGravity(btVector3 acceleration)
		{
			if (m_inverseMass != 0.0f)
			{
				m_gravity = acceleration * (1.0f / m_inverseMass);
			}
			m_gravity_acceleration = acceleration;
		}

		public void setDamping(float linDamping, float angDamping)
		{
			m_linearDamping = Math.Max(0.0f, Math.Min(1.0f, linDamping));
			m_angularDamping = Math.Max(0.0f, Math.Min(1.0f, angDamping));
		}

		public void setMassProps(float mass, btVector3 inertia)
		{
			if (mass == 0.0f)
			{
				m_collisionFlags |= (int)btCollisionFlags.CF_STATIC_OBJECT;
				m_inverseMass = 0.0f;
			}
			else
			{
				m_collisionFlags &= ~(int)btCollisionFlags.CF_STATIC_OBJECT;
				m_inverseMass = 1.0f / mass;
				m_gravity = m_gravity_acceleration * mass;
			}
			m_invInertiaLocal = new btVector3(inertia.m_floats0 != 0.0f ? 1.0f / inertia.m_floats0 : 0.0f,
											  inertia.m_floats1 != 0.0f ? 1.0f / inertia.m_floats1 : 0.0f,
											  inertia.m_floats2 != 0.0f ? 1.0f / inertia.m_floats2 : 0.0f);
		}

		internal void updateInertiaTensor()
		{
			m_invInertiaTensorWorld = m_worldTransform.getBasis().scaled(m_invInertiaLocal) * m_worldTransform.getBasis().transpose();
		}

		public void applyGravity()
		{
			if (isStaticOrKinematicObject())
			{
				return;
			}
			applyCentralForce(m_gravity);
		}

		public void applyCentralForce(btVector3 force) { m_totalForce += force * m_linearFactor; }

		public void applyTorque(btVector3 torque) { m_totalTorque += torque * m_angularFactor; }

		public void applyForce(btVector3 force, btVector3 relPos)
		{
			applyCentralForce(force);
			applyTorque(relPos.cross(force * m_linearFactor));
		}

		public void applyCentralImpulse(btVector3 impulse) { m_linearVelocity += impulse * m_linearFactor * m_inverseMass; }

		public void applyTorqueImpulse(btVector3 torque) { m_angularVelocity += m_invInertiaTensorWorld * torque * m_angularFactor; }

		// the port's name for the torque impulse the game applies
		public void applyTorqueImpulseDebug(btVector3 torque) { applyTorqueImpulse(torque); }

		public void applyImpulse(btVector3 impulse, btVector3 relPos)
		{
			if (m_inverseMass != 0.0f)
			{
				applyCentralImpulse(impulse);
				applyTorqueImpulse(relPos.cross(impulse * m_linearFactor));
			}
		}

		public void clearForces()
		{
			m_totalForce = new btVector3(0.0f, 0.0f, 0.0f);
			m_totalTorque = new btVector3(0.0f, 0.0f, 0.0f);
		}

		public void integrateVelocities(float step)
		{
			if (isStaticOrKinematicObject())
			{
				return;
			}
			m_linearVelocity += m_totalForce * (m_inverseMass * step);
			m_angularVelocity += m_invInertiaTensorWorld * m_totalTorque * step;
			float angvel = m_angularVelocity.length();
			if (angvel * step > AngularMotionThreshold)
			{
				m_angularVelocity = m_angularVelocity * (AngularMotionThreshold / step / angvel);
			}
		}

		public void applyDamping(float timeStep)
		{
			m_linearVelocity = m_linearVelocity * (float)Math.Pow(1.0f - m_linearDamping, timeStep);
			m_angularVelocity = m_angularVelocity * (float)Math.Pow(1.0f - m_angularDamping, timeStep);
		}

		// the transform after moving with the current velocities for timeStep (Bullet's exponential map)
		public void predictIntegratedTransform(float timeStep, ref btTransform predictedTransform)
		{
			predictedTransform.setOrigin(m_worldTransform.getOrigin() + m_linearVelocity * timeStep);
			float angle = m_angularVelocity.length();
			if (angle * timeStep > AngularMotionThreshold)
			{
				angle = AngularMotionThreshold / timeStep;
			}
			btVector3 axis;
			if (angle < 0.001f)
			{
				axis = m_angularVelocity * (0.5f * timeStep - (timeStep * timeStep * timeStep) * 0.020833333333f * angle * angle);
			}
			else
			{
				axis = m_angularVelocity * ((float)Math.Sin(0.5f * angle * timeStep) / angle);
			}
			btQuaternion dorn = new btQuaternion(axis.m_floats0, axis.m_floats1, axis.m_floats2, (float)Math.Cos(angle * timeStep * 0.5f));
			btQuaternion predictedOrn = (dorn * m_worldTransform.getRotation()).normalized();
			predictedTransform.setRotation(predictedOrn);
		}

		public void setCenterOfMassTransform(btTransform xform)
		{
			m_interpolationWorldTransform = isKinematicObject() ? m_worldTransform : xform;
			m_worldTransform = xform;
			updateInertiaTensor();
		}

		public void proceedToTransform(btTransform newTrans) { setCenterOfMassTransform(newTrans); }

		// a kinematic body takes its transform from its motion state and its velocities from the move
		internal void saveKinematicState(float timeStep)
		{
			if (timeStep == 0.0f)
			{
				return;
			}
			if (m_optionalMotionState != null)
			{
				m_optionalMotionState.getWorldTransform(ref m_worldTransform);
			}
			m_linearVelocity = (m_worldTransform.getOrigin() - m_interpolationWorldTransform.getOrigin()) * (1.0f / timeStep);
			btQuaternion dq = m_worldTransform.getRotation() * Conjugate(m_interpolationWorldTransform.getRotation());
			if (dq.m_floats3 < 0.0f)
			{
				dq = new btQuaternion(-dq.m_floats0, -dq.m_floats1, -dq.m_floats2, -dq.m_floats3);
			}
			float w = Math.Min(1.0f, dq.m_floats3);
			float s = (float)Math.Sqrt(1.0f - w * w);
			float angle = 2.0f * (float)Math.Acos(w);
			m_angularVelocity = s < 1e-6f ? new btVector3(0.0f, 0.0f, 0.0f) : new btVector3(dq.m_floats0, dq.m_floats1, dq.m_floats2) * (angle / s / timeStep);
			m_interpolationWorldTransform = m_worldTransform;
			updateInertiaTensor();
		}

		private static btQuaternion Conjugate(btQuaternion q) { return new btQuaternion(-q.m_floats0, -q.m_floats1, -q.m_floats2, q.m_floats3); }

		internal void updateDeactivation(float timeStep)
		{
			if (m_activationState == (int)btCollisionObjectTypes.ISLAND_SLEEPING || m_activationState == (int)btCollisionObjectTypes.DISABLE_DEACTIVATION)
			{
				return;
			}
			if (m_linearVelocity.length2() < LinearSleepingThreshold * LinearSleepingThreshold
				&& m_angularVelocity.length2() < AngularSleepingThreshold * AngularSleepingThreshold)
			{
				m_deactivationTime += timeStep;
			}
			else
			{
				m_deactivationTime = 0.0f;
			}
		}
	}
}
