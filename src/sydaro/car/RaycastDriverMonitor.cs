/*
 * Captures a snapshot of one car's state into a RaycastCarUpdate stamped with a timestamp given by
 * the caller. The constructor looks up the transform, rigid body, engine and health components
 * once through the driver. PrepareUpdate then fills the update's input, physics, engine, scoring
 * and power-up sections in that order, handing most sections to the component that owns the data.
 * Because the lookups are cached, the monitor must be built after the driver's vehicle has those
 * components, and a component replaced later is not seen.
 */
using Vectormath.Aos;

using sydaro.multiplayer;
using sydaro.physics;

namespace sydaro.car
{
    public class RaycastDriverMonitor
    {
        private RaycastDriver m_RaycastDriver;

        private RigidBodyComponent m_RigidBodyComponent;
        private cynovik.componentsold.transforms.TransformComponent m_TransformComponent;
        private EngineComponent m_EngineComponent;
        /// <summary>
        /// This is null when the vehicle actor has no HealthComponent, and PrepareScoringUpdate
        /// checks for that.
        /// </summary>
        private HealthComponent m_HealthComponent;

        public RaycastDriverMonitor(RaycastDriver raycastDriver)
        {
            m_RaycastDriver = raycastDriver;

            m_TransformComponent = m_RaycastDriver.GetTransformComponent();
            m_RigidBodyComponent = m_RaycastDriver.GetRigidBodyComponent();
            m_EngineComponent = m_RaycastDriver.GetRaycastCarComponent().GetEngineComponent();
            m_HealthComponent = m_RaycastDriver.GetVehicleActor().GetComponent<HealthComponent>(HealthComponent.Type());
        }

        /// <summary>
        /// Each call allocates a new update. The Prepare methods write into the section objects
        /// this new update already holds, so they rely on RaycastCarUpdate's constructor to create
        /// those sections.
        /// </summary>
        public RaycastCarUpdate PrepareUpdate(int timestamp)
        {
            RaycastCarUpdate raycastCarUpdate = new RaycastCarUpdate();
            raycastCarUpdate.timestamp = timestamp;

            PrepareInputUpdate(raycastCarUpdate.inputs);
            PreparePhysicsUpdate(raycastCarUpdate.physicsState);
            PrepareEngineUpdate(raycastCarUpdate.engineState);
            PrepareScoringUpdate(raycastCarUpdate.scoringState);
            PreparePowerupUpdate(raycastCarUpdate.powerupState);

            return raycastCarUpdate;
        }

        /// <summary>
        /// Copies position, rotation, velocities and linear factor field by field into float arrays
        /// indexed by PhysicsState.Element. Position is read in world space but rotation is the
        /// local rotation. The rotation fills four slots (X, Y, Z, W), while the vectors fill
        /// three.
        /// </summary>
        protected void PreparePhysicsUpdate(PhysicsState physicsUpdate)
        {
            Vector3 worldPosition = m_TransformComponent.GetWorldPosition();
            physicsUpdate.worldPosition[(int)PhysicsState.Element.X] = worldPosition.mX;
            physicsUpdate.worldPosition[(int)PhysicsState.Element.Y] = worldPosition.mY;
            physicsUpdate.worldPosition[(int)PhysicsState.Element.Z] = worldPosition.mZ;

            Quat localRotation = m_TransformComponent.GetLocalRotation();
            physicsUpdate.localRotation[(int)PhysicsState.Element.X] = localRotation.mX;
            physicsUpdate.localRotation[(int)PhysicsState.Element.Y] = localRotation.mY;
            physicsUpdate.localRotation[(int)PhysicsState.Element.Z] = localRotation.mZ;
            physicsUpdate.localRotation[(int)PhysicsState.Element.W] = localRotation.mW;

            Vector3 linearVelocity = m_RigidBodyComponent.GetLinearVelocity();
            physicsUpdate.linearVelocity[(int)PhysicsState.Element.X] = linearVelocity.mX;
            physicsUpdate.linearVelocity[(int)PhysicsState.Element.Y] = linearVelocity.mY;
            physicsUpdate.linearVelocity[(int)PhysicsState.Element.Z] = linearVelocity.mZ;

            Vector3 angularVelocity = m_RigidBodyComponent.GetAngularVelocity();
            physicsUpdate.angularVelocity[(int)PhysicsState.Element.X] = angularVelocity.mX;
            physicsUpdate.angularVelocity[(int)PhysicsState.Element.Y] = angularVelocity.mY;
            physicsUpdate.angularVelocity[(int)PhysicsState.Element.Z] = angularVelocity.mZ;

            Vector3 linearFactor = m_RigidBodyComponent.GetLinearFactor();
            physicsUpdate.linearFactor[(int)PhysicsState.Element.X] = linearFactor.mX;
            physicsUpdate.linearFactor[(int)PhysicsState.Element.Y] = linearFactor.mY;
            physicsUpdate.linearFactor[(int)PhysicsState.Element.Z] = linearFactor.mZ;

            physicsUpdate.angularDamping = m_RigidBodyComponent.GetAngularDamping();
        }

        protected void PrepareInputUpdate(InputState inputUpdate)
        {
            m_RaycastDriver.GetController().PrepareUpdate(inputUpdate);
        }

        protected void PrepareEngineUpdate(EngineState engineUpdate)
        {
            m_EngineComponent.PrepareUpdate(engineUpdate);
        }

        protected void PrepareScoringUpdate(ScoringState scoringUpdate)
        {
            // Without a HealthComponent, the scoring section is left as the update's constructor
            // made it.
            if (m_HealthComponent != null)
            {
                m_HealthComponent.PrepareUpdate(scoringUpdate);
            }
        }


        protected void PreparePowerupUpdate(PowerupManagerUpdate powerupUpdate)
        {
            m_RaycastDriver.GetPowerUpManager().PrepareUpdate(powerupUpdate);
        }
    }
}
