/*
 * Computes the impulse magnitude along one axis that would cancel the velocity at a world point,
 * either for one body or for the relative velocity of two bodies. Each overload builds a Bullet
 * Jacobian entry from the bodies' transposed rotation, inverse inertia and inverse mass. It takes
 * the entry's diagonal as the inverse effective mass along the axis and divides the negated axial
 * velocity by it. Constructing the struct stores the single-body result.
 */
using bullet;
using cynovik.physics;
using Vectormath.Aos;

namespace sydaro.physics
{
    /// <summary>
    /// Used to resolve constraints as separation vectors and the like
    /// </summary>
    public struct SingleAxisConstraint
    {
        float m_ImpulseMagnitude;

        public SingleAxisConstraint(RigidBodyComponent rigidBodyComponent, Vector3 axis, Vector3 point)
        {
            m_ImpulseMagnitude = 0.0f;

            m_ImpulseMagnitude = CalculateImpulseMagnitude(rigidBodyComponent, axis, point);
        }

        #region Methods

        /// <summary>
        /// Returns calculated impulse magnitude
        /// </summary>
        public float GetImpulseMagnitude()
        {
            return m_ImpulseMagnitude;
        }

        public static float CalculateImpulseMagnitude(RigidBodyComponent rigidBodyComponent, Vector3 axis, Vector3 point)
        {
            btRigidBody body = rigidBodyComponent.m_Body;

            // This offset from the centre of mass is used both by the Jacobian entry and by the
            // point-velocity query below.
            btVector3 localPoint = BulletConversion.AosToBullet(point) - body.getCenterOfMassPosition();

            btJacobianEntry entry = new btJacobianEntry(
                body.m_worldTransform.getBasis().transpose(),
                localPoint,
                new btVector3(0.0f, 0.0f, 0.0f), // zero angular velocity
                BulletConversion.AosToBullet(axis),
                body.getInvInertiaDiagLocal(),
                body.getInvMass());

            // Compute effective mass in the direction of the constraint
            float denominator = entry.getDiagonal();
            float invDenominator = 1.0f / denominator;

            // Compute relative velocity of motors
            float relativeVelocity = BulletConversion.AosToBullet(axis).dot(body.getVelocityInLocalPoint(localPoint));
            // The negative sign opposes the motion. For a unit axis through the centre of mass of
            // a body with inverse mass 0.5 moving at 3 along it, the diagonal is 0.5 and the
            // impulse is -6.
            float impulseMagnitude = -relativeVelocity * invDenominator;
            return impulseMagnitude;
        }

        public static float CalculateImpulseMagnitude(RigidBodyComponent rigidBodyComponentA, RigidBodyComponent rigidBodyComponentB, Vector3 axis, Vector3 point)
        {
            btRigidBody bodyA = rigidBodyComponentA.m_Body;
            btRigidBody bodyB = rigidBodyComponentB.m_Body;

            btVector3 localPointA = BulletConversion.AosToBullet(point) - bodyA.getCenterOfMassPosition();
            btVector3 localPointB = BulletConversion.AosToBullet(point) - bodyB.getCenterOfMassPosition();

            btJacobianEntry entry = new btJacobianEntry(
                bodyA.m_worldTransform.getBasis().transpose(),
                bodyB.m_worldTransform.getBasis().transpose(),
                localPointA,
                localPointB,
                BulletConversion.AosToBullet(axis),
                bodyA.getInvInertiaDiagLocal(),
                bodyA.getInvMass(),
                bodyB.getInvInertiaDiagLocal(),
                bodyB.getInvMass());

            // Compute effective mass in the direction of the constraint
            float denominator = entry.getDiagonal();
            float invDenominator = 1.0f / denominator;

            // Compute relative velocity of motors
            btVector3 veloA = bodyA.getVelocityInLocalPoint(localPointA);
            btVector3 veloB = bodyB.getVelocityInLocalPoint(localPointB);
            // This is the velocity of A relative to B, so when A moves along the axis faster than
            // B the result is a negative impulse.
            btVector3 veloDiff = veloA - veloB;
            float relativeVelocity = BulletConversion.AosToBullet(axis).dot(veloDiff);
            float impulseMagnitude = -relativeVelocity * invDenominator;
            return impulseMagnitude;
        }

        #endregion
    };
}
