/*
 * Per-actor record for queries. It caches the actor's transform, raycast car and rigid body
 * components once at construction. It also carries three vectors that callers store with the
 * setters and read back: relative velocity in world space, relative velocity in local space, and
 * the other object's relative position. Nothing here computes those vectors, so each getter
 * returns what a caller last stored.
 */
using System;
using cynovik.componentsold;
using bullet;
using Vectormath.Aos;
using sydaro.car;
using sydaro.physics;
using cynovik.componentsold.transforms;

namespace sydaro.queries {
    public class QueryObject {
        private Actor m_Actor;
        private TransformComponent m_TransformComponent;
        private RaycastCarComponent m_RaycastCarComponent;
        private RigidBodyComponent m_RigidBodyComponent;
        private Vector3 m_RelativeVelocityWorld;
        private Vector3 m_RelativeVelocityLocal;
        private Vector3 m_OtherObjectRelativePosition;

        /// <summary>
        /// Components are looked up only here, so a component added to the actor afterwards is not
        /// seen by this object.
        /// </summary>
        public QueryObject( Actor actor ) {
            m_Actor = actor;
            m_TransformComponent = actor.GetComponent<TransformComponent>( TransformComponent.Type() );
            m_RaycastCarComponent = actor.GetComponent<RaycastCarComponent>( RaycastCarComponent.Type() );
            m_RigidBodyComponent = actor.GetComponent<RigidBodyComponent>( RigidBodyComponent.Type() );
        }

        public Actor GetActor() {
            return m_Actor;
        }

        public TransformComponent GetTransformComponent() {
            return m_TransformComponent;
        }

        public RaycastCarComponent GetRaycastCarComponent() {
            return m_RaycastCarComponent;
        }

        public RigidBodyComponent GetRigidBodyComponent() {
            return m_RigidBodyComponent;
        }

        public Vector3 GetRelativeVelocityWorld() {
            return m_RelativeVelocityWorld;
        }

        public void SetRelativeVelocityWorld( Vector3 relativeVelocity ) {
            m_RelativeVelocityWorld = relativeVelocity;
        }

        public Vector3 GetRelativeVelocityLocal() {
            return m_RelativeVelocityLocal;
        }

        /// <summary>
        /// Forward speed is the negated local Z component, so negative Z counts as forward; a local
        /// velocity of (0, 0, -12) yields 12.
        /// </summary>
        public float GetRelativeVelocityLocalForward() {
            return -m_RelativeVelocityLocal.mZ;
        }

        public void SetRelativeVelocityLocal( Vector3 relativeVelocity ) {
            m_RelativeVelocityLocal = relativeVelocity;
        }

        public Vector3 GetOtherObjectRelativePosition() {
            return m_OtherObjectRelativePosition;
        }

        public void SetOtherObjectRelativePosition( Vector3 relativePosition ) {
            m_OtherObjectRelativePosition = relativePosition;
        }
    }
}
