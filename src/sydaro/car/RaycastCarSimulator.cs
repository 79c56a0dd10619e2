/*
 * Drives one car's physics: it steps the raycast car and rigid body in bounded sub-steps and can
 * overwrite local state with a RaycastCarUpdate. Apply first remembers the current pose, then sets
 * velocities, pose, linear factor and damping, engine and health from the update; Interpolate
 * later blends from that remembered pose toward the simulated one. Simulate applies gravity once,
 * cuts the frame into steps no longer than the physics world's fixed step, runs optional pre and
 * post callbacks around each, and clears forces at the end.
 */
using System;
using cynovik;
using sydaro.physics;
using cynovik.componentsold.transforms;
using cynovik.componentsold;
using Vectormath.Aos;
using general.math;
using sydaro.multiplayer;
using sydaro.track;

namespace sydaro.car
{
    public class RaycastCarSimulator
    {
        public delegate void SimulateStepCallback(Timestep timestep, Timestep remaining);

        /// <summary>
        /// Looks up all sibling components once; only the health component may be missing, since
        /// ApplyScoring alone checks it for null.
        /// </summary>
        public RaycastCarSimulator(RaycastCarComponent raycastCarComponent)
        {
            m_RaycastCarComponent = raycastCarComponent;
            m_TransformComponent = null;
            m_RigidBodyComponent = null;
            m_OnPreSimulateStep = null;
            m_OnPostSimulateStep = null;

            Actor actor = m_RaycastCarComponent.GetActor();
            m_RigidBodyComponent = actor.GetComponent<RigidBodyComponent>(RigidBodyComponent.Type());
            m_TransformComponent = actor.GetComponent<TransformComponent>(TransformComponent.Type());
            m_EngineComponent = actor.GetComponent<EngineComponent>(EngineComponent.Type());
            m_HealthComponent = actor.GetComponent<HealthComponent>(HealthComponent.Type());
            m_TrackPositionComponent = actor.GetComponent<TrackPositionComponent>(TrackPositionComponent.Type());
            m_LowTier = false;
        }

        public void Apply(RaycastCarUpdate raycastCarState)
        {
            ApplyRigidbody(raycastCarState.physicsState);
            ApplyEngine(raycastCarState.engineState);
            ApplyScoring(raycastCarState.scoringState);
        }

        /// <summary>
        /// ApplyGravity runs once per call, before any sub-step, and ClearForces only after the
        /// last one. A zero timestep runs no sub-steps and no callbacks.
        /// </summary>
        public void Simulate(Timestep timestep)
        {
            m_RigidBodyComponent.ApplyGravity();

            // Split the timestep up into minor discrete timesteps.
            Timestep timeRemaining = new Timestep(timestep.GetMilliseconds());
            while (timeRemaining.GetMilliseconds() != 0)
            {
                Timestep currentTimestep = NextTimestep(ref timeRemaining);

                // The callbacks get the step about to run, or just run, and the time still left
                // after it.
                OnPreSimulateStep(currentTimestep, timeRemaining);
                SimulateStep(currentTimestep);
                OnPostSimulateStep(currentTimestep, timeRemaining);
            }

            m_RigidBodyComponent.ClearForces();
        }

        public void Interpolate()
        {
            // With a fraction of 0.25 the pose moves a quarter of the way from the one remembered
            // in Apply to the simulated one; at 1 or above the simulated pose is kept as is.
            float progress = Settings.GetRaycastCarInterpolationFraction();
            if (progress < 1.0f)
            {
                // Interpolate the position.
                Vector3 newPosition = Vector3.lerp(progress, m_RememberedPosition, m_TransformComponent.GetWorldPosition());

                // Interpolate the rotation.
                Quat newRotation = Quat.slerp(progress, m_RememberedRotation, m_TransformComponent.GetLocalRotation());

                // Apply the new position / rotation.
                SetPositionRotation(newPosition, newRotation);
            }
        }

        public void SetPreSimulateCallback(SimulateStepCallback callback)
        {
            m_OnPreSimulateStep = callback;
        }

        public void SetPostSimulateCallback(SimulateStepCallback callback)
        {
            m_OnPostSimulateStep = callback;
        }

        private void ApplyRigidbody(PhysicsState physicsState)
        {
            // Remember the previous position / rotation for position interpolation.
            m_RememberedPosition = m_TransformComponent.GetWorldPosition();
            m_RememberedRotation = m_TransformComponent.GetLocalRotation();

            // Snapshot values are written only after the pose is remembered; reversing the order
            // would make Interpolate blend between two equal poses.
            m_RigidBodyComponent.SetLinearVelocity(MathUtilities.ArrayToVector(physicsState.linearVelocity));
            m_RigidBodyComponent.SetAngularVelocity(MathUtilities.ArrayToVector(physicsState.angularVelocity));

            SetPositionRotation(MathUtilities.ArrayToVector(physicsState.worldPosition), MathUtilities.ArrayToQuat(physicsState.localRotation));

            m_RigidBodyComponent.SetLinearFactor(MathUtilities.ArrayToVector(physicsState.linearFactor));
            // Linear damping is forced to zero; only angular damping comes from the snapshot.
            m_RigidBodyComponent.SetDamping(0.0f, physicsState.angularDamping);
        }

        private void ApplyEngine(EngineState engineState)
        {
            m_EngineComponent.ApplyUpdate(engineState);
        }

        private void ApplyScoring(ScoringState scoringState)
        {
            if (m_HealthComponent != null)
            {
                m_HealthComponent.ApplyUpdate(scoringState);
            }
        }
        
        /// <summary>
        /// Takes at most one fixed physics step off the remaining time, keeping its sign. With a
        /// 0.01 s fixed step (10 ms), 35 ms is cut into 10, 10, 10 and 5, and -25 ms into -10, -10
        /// and -5. The fixed step must be at least 1 ms after truncation, or each step is 0 and the
        /// remaining time never shrinks.
        /// </summary>
        private Timestep NextTimestep(ref Timestep timeRemaining)
        {
            if (m_LowTier)
            {
                // Provide ~22fps update rate on Tier1 devices (instead of the usual 100fps) to improve overall game performance.
                Timestep timetoTick = new Timestep(timeRemaining.GetMilliseconds());
                timeRemaining = new Timestep(0);
                return timetoTick;
            }

            int maxStepMs = (int)(m_RigidBodyComponent.GetPhysicsWorld().GetFixedTimeStep() * 1000.0f);
            int currentMs = 0;

            if (timeRemaining.GetMilliseconds() > 0)
            {
                currentMs = Math.Min(timeRemaining.GetMilliseconds(), maxStepMs);
            }
            else
            {
                currentMs = Math.Max(timeRemaining.GetMilliseconds(), -maxStepMs);
            }

            timeRemaining = new Timestep(timeRemaining.GetMilliseconds() - currentMs);
            return new Timestep(currentMs);
        }

        private void SimulateStep(Timestep timestep)
        {
            // Zero-length steps skip the car, body and track updates; the callbacks around them
            // still run.
            if (timestep.GetMilliseconds() == 0)
            {
                return;
            }

            m_RaycastCarComponent.Update(timestep);
            m_RigidBodyComponent.Simulate(timestep);
            m_TrackPositionComponent.UpdateFromTransformComponent();
        }

        /// <summary>
        /// Track position is refreshed right after the body is moved so it matches the new pose.
        /// </summary>
        private void SetPositionRotation(Vector3 position, Quat rotation)
        {
            m_RigidBodyComponent.SetPosition(position);
            m_RigidBodyComponent.SetRotation(rotation);
            m_TrackPositionComponent.UpdateFromTransformComponent();
        }

        private void OnPreSimulateStep(Timestep timestep, Timestep remaining)
        {
            if (m_OnPreSimulateStep != null)
            {
                m_OnPreSimulateStep.Invoke(timestep, remaining);
            }
        }

        private void OnPostSimulateStep(Timestep timestep, Timestep remaining)
        {
            if (m_OnPostSimulateStep != null)
            {
                m_OnPostSimulateStep.Invoke(timestep, remaining);
            }
        }

        private RaycastCarComponent m_RaycastCarComponent;

        private RigidBodyComponent m_RigidBodyComponent;
        private TransformComponent m_TransformComponent;
        private EngineComponent m_EngineComponent;
        private HealthComponent m_HealthComponent;
        private TrackPositionComponent m_TrackPositionComponent;

        /// <summary>
        /// Pose captured by Apply before the snapshot is written; the start point for Interpolate.
        /// </summary>
        private Vector3 m_RememberedPosition;
        private Quat m_RememberedRotation;

        private SimulateStepCallback m_OnPreSimulateStep;
        private SimulateStepCallback m_OnPostSimulateStep;

        /// <summary>
        /// When true, NextTimestep hands the whole remaining time over as a single step.
        /// </summary>
        private bool m_LowTier;
    }
}
