/*
 * Simulates a car as one rigid body held up and pushed by raycast wheels. OnActorAddedToScene
 * gathers axles and wheels from child actors, measures the wheelbase and caches the rigid body,
 * input state and events components; Update relies on those references, so it must run first. Each
 * Update syncs the actor transform from the body, derives signed forward speed and feeds the
 * speed-average window. It then applies downforce and drag, has UpdateWheel compute suspension,
 * tyre and drive impulses for every wheel, and applies them in a second pass. Finally it drives
 * the engine, adds drift and handbrake yaw torque scaled by ground contact, and applies braking.
 */
using System;
using System.Collections.Generic;
using general.components;
using general.math;
using cynovik;
using cynovik.componentsold;
using cynovik.componentsold.transforms;
using cynovik.debug;
using cynovik.math;
using cynovik.serialization;
using sydaro.debug;
using sydaro.driveractions;
using sydaro.physics;
using Vectormath.Aos;

namespace sydaro.car
{
    public class RaycastCarComponent : Component
    {
        /// <summary>
        /// Returns the static descriptor, registered with Create and Deserialize, that is shared by
        /// every instance.
        /// </summary>
        public static ComponentType Type()
        {
            return result;
        }

        public override ComponentType GetType()
        {
            return Type();
        }

        public static Component Create()
        {
            return new RaycastCarComponent();
        }

        /// <summary>
        /// Reads only five tuning values; drag coefficient, angular damping and the grip scales
        /// keep their constructor defaults. The "GlobalGripFactor" key fills m_GripFactor. The
        /// engine is looked up on the same actor and may be absent, which Update, UpdateWheel and
        /// GetMaxSpeed all check for.
        /// </summary>
        public static void Deserialize(Component component, cynovik.serialization.Object object_, SceneDeserializer sceneDeserializer)
        {
            var raycastCarComponent = component as RaycastCarComponent;
            raycastCarComponent.m_GripFactor = object_.GetFloat("GlobalGripFactor");
            raycastCarComponent.m_DriftModeMaxTurningTorque = object_.GetFloat("DriftModeMaxTurningTorque");
            raycastCarComponent.m_ChassisRollDamping = object_.GetFloat("ChassisRollDamping");
            raycastCarComponent.m_DownForceCoefficient = object_.GetFloat("DownForceCoefficient");
            raycastCarComponent.m_ChassisRestHeight = object_.GetFloat("ChassisRestHeight");
            raycastCarComponent.m_EngineComponent = raycastCarComponent.GetComponent<EngineComponent>(EngineComponent.Type());
        }

        /// <summary>
        /// Defaults that Deserialize partly overwrites. Speed averaging starts enabled with the
        /// cache marked dirty, so the first GetAverageSpeed call computes a value.
        /// </summary>
        public RaycastCarComponent()
        {
            m_LocalTime = 0.0f;
            m_Axles = new List<RaycastAxleComponent>();
            m_DriftModeWeight = 0.0f;
            m_DriftModeMaxTurningTorque = 4400.0f;
            m_ChassisRollDamping = 0.6f;
            m_DragCoefficient = 0.74f;
            m_DownForceCoefficient = 0.15f;
            m_ChassisRestHeight = 0.0f;
            m_WheelBaseLength = 0.0f;
            m_BrakeFactor = 1.0f;
            m_Speed = 0.0f;
            m_AngularDamping = 0.8f;
            m_GripFactor = 1.0f;
            m_UsableLateralGripScale = 1.0f;
            m_UsableLongitudinalGripScale = 1.0f;
            m_FrontAxle = null;
            m_DrivenWheelsCount = 0;
            m_WheelSpin = 0.0f;
            m_CarStatsCalculator = null;
            m_IsOneWheelGrounded = true;
            m_WheelComponents = new List<RaycastWheelComponent>();
            m_WheelsFound = false;
            m_AxlesFound = false;
            m_SpeedSamples = new List<SpeedSample>();
            m_SampleTime = 0.0f;
            m_AverageSpeedDirty = true;
            m_SampleSpeed = true;
            m_MaxWheelSlipAngle = 0.0f;
            m_MaxBackWheelSlipAngle = 0.0f;
            m_Color = new Color();
        }

        /// <summary>
        /// Guarantees the RigidBodyComponent that OnActorAddedToScene fetches and Update
        /// dereferences every step.
        /// </summary>
        public override void AddRequiredComponents(Actor actor)
        {
            base.AddRequiredComponents(actor);
            actor.AddRequiredComponent<RigidBodyComponent>(RigidBodyComponent.Type());
        }

        /// <summary>
        /// Order matters: FindRaycastWheelComponents fills m_Axles through
        /// FindRaycastAxleComponents, and CalculateWheelbase iterates that list, so the wheelbase
        /// would be 0 if the calls were swapped. The stats calculator is built last, once the car's
        /// components are cached.
        /// </summary>
        public override void OnActorAddedToScene(Scene scene)
        {
            base.OnActorAddedToScene(scene);
            var transformComponent = GetActorUnsafe().GetTransformComponent();
            FindRaycastWheelComponents();
            CalculateWheelbase();
            m_RigidBodyComponent = GetComponent<RigidBodyComponent>(RigidBodyComponent.Type());
            m_RigidBodyComponent.DisableDeactivation();
            m_VehicleInputStateComponent = GetComponent<VehicleInputStateComponent>(VehicleInputStateComponent.Type());
            m_EventsComponent = GetActorUnsafe().GetComponent<EventsComponent>(EventsComponent.Type());
            m_CarStatsCalculator = new CarStatsCalculator(GetActor());
        }

        /// <summary>
        /// Runs once, guarded by m_WheelsFound. Each driven axle adds a fixed 2 to
        /// m_DrivenWheelsCount whatever its attachment count; UpdateWheel divides mass by that
        /// count. Wheels from all axles are appended in axle order, and m_WheelComponents.Count
        /// later divides mass to get per-wheel weight.
        /// </summary>
        public void FindRaycastWheelComponents()
        {
            if (m_WheelsFound)
            {
                return;
            }

            FindRaycastAxleComponents();
            foreach (var raycastAxleComponent in m_Axles)
            {
                raycastAxleComponent.FindRaycastWheelComponents();
                if (raycastAxleComponent.GetDriven())
                {
                    m_DrivenWheelsCount += 2;
                }

                var wheelAttachments = raycastAxleComponent.GetWheelAttachments();
                foreach (var wheelAttachment in wheelAttachments)
                {
                    m_WheelComponents.Add(wheelAttachment.GetWheel());
                }
            }

            m_WheelsFound = true;
        }

        /// <summary>
        /// Runs once, guarded by m_AxlesFound. If several child axles report IsFrontAxle, the last
        /// one in the list becomes m_FrontAxle. The wheelbase is reset here and filled in later by
        /// CalculateWheelbase.
        /// </summary>
        public void FindRaycastAxleComponents()
        {
            if (m_AxlesFound)
            {
                return;
            }

            var actor = GetActor();
            var list = new List<RaycastAxleComponent>();
            actor.GetComponentsInChildren(list);
            foreach (var raycastAxleComponent in list)
            {
                if (raycastAxleComponent.IsFrontAxle())
                {
                    m_FrontAxle = raycastAxleComponent;
                }

                m_Axles.Add(raycastAxleComponent);
            }

            var count = m_Axles.Count;
            m_WheelBaseLength = 0f;
            m_AxlesFound = true;
        }

        /// <summary>
        /// Reads the drift input on every call and clamps it to [0, 1]. It does not return the
        /// value Update caches in m_DriftModeWeight.
        /// </summary>
        public float GetDriftModeWeight()
        {
            return math.clamp(m_VehicleInputStateComponent.GetInput(VehicleInputStateComponent.InputType.DriftWeight), 0.0f, 1f);
        }

        /// <summary>
        /// Uses the local Z of the first wheel on each axle. The first non-zero Z becomes the start
        /// and each later axle's Z is subtracted from it. For example, axles at Z -1.3 and 1.4 give
        /// -1.3 - 1.4 = -2.7, stored as 2.7. A first wheel at exactly Z 0 leaves the sum at 0, so
        /// the next axle is treated as the first. Each axle needs at least one attachment.
        /// </summary>
        public void CalculateWheelbase()
        {
            var wheelBase = 0f;
            foreach (var raycastAxleComponent in m_Axles)
            {
                var wheelAttachments = raycastAxleComponent.GetWheelAttachments();
                var wheelAttachment = wheelAttachments[0];
                if (wheelBase == 0f)
                {
                    var transformComponent = wheelAttachment.GetWheel().GetActorUnsafe().GetTransformComponent();
                    wheelBase = transformComponent.GetLocalPosition().mZ;
                }
                else
                {
                    var transformComponent = wheelAttachment.GetWheel().GetActorUnsafe().GetTransformComponent();
                    wheelBase -= transformComponent.GetLocalPosition().mZ;
                }
            }

            m_WheelBaseLength = Math.Abs(wheelBase);
        }

        /// <summary>
        /// Skips the whole step while the body has no physics world. Damping is reapplied every
        /// step, so SetAngularDamping takes effect on the next Update.
        /// </summary>
        public void Update(Timestep timestep)
        {
            var physicsWorld = m_RigidBodyComponent.GetPhysicsWorld();
            if (physicsWorld == null)
            {
                return;
            }

            m_RigidBodyComponent.SetDamping(0f, m_AngularDamping);
            m_DriftModeWeight = GetDriftModeWeight();
            var transformComponent = GetActorUnsafe().GetTransformComponent();
            // The transform is synced from the body before the velocity is converted to local
            // space, so the conversion uses this step's orientation. Forward is local -Z, so
            // m_Speed is positive when driving forwards.
            transformComponent.SetLocalPosition(m_RigidBodyComponent.GetPosition());
            transformComponent.SetLocalRotation(m_RigidBodyComponent.GetRotation());
            var localVelocity = new Vector3(transformComponent.InverseTransformDirection(m_RigidBodyComponent.GetLinearVelocity()));
            m_Speed = -localVelocity.mZ;
            AddSpeedSample(timestep);
            const float topSpeed = 15.0f;
            // Wheel spin fades out as speed approaches 15. For example, speed 6 at full throttle
            // gives (1 - 0.4) * 1 = 0.6. Reverse speed clamps the ratio to 0, so spin equals the
            // throttle.
            m_WheelSpin = (1f - math.clamp(m_Speed / topSpeed, 0.0f, 1f)) * GetThrottlePosition();
            var absSpeed = Math.Abs(m_Speed);
            // Downforce grows with speed squared; coefficient 0.15 at speed 20 gives 60. After it
            // is rotated into world space, a positive world Y (car tipped past vertical) is
            // flipped, so the vertical part always pushes towards world -Y. The X and Z parts are
            // kept. Multiplying by step seconds turns the force into an impulse.
            var downForce = new Vector3(0.0f, -m_DownForceCoefficient * absSpeed * absSpeed, 0.0f);
            downForce = transformComponent.TransformDirection(downForce);
            if (downForce.mY > 0f)
            {
                downForce.mY = -downForce.mY;
            }

            m_RigidBodyComponent.ApplyImpulse(downForce * timestep.GetSeconds());
            // Drag triples while the throttle is exactly 0. It acts along local +Z with size speed
            // * |speed|, which is against the motion in either direction. For example, 0.74 * 10 *
            // 10 = 74, or 222 when coasting.
            var dragCoefficient = m_DragCoefficient;
            if (GetThrottlePosition() == 0f)
            {
                dragCoefficient *= 3f;
            }

            var drag = new Vector3(0.0f, 0.0f, dragCoefficient * m_Speed * Math.Abs(m_Speed));
            m_RigidBodyComponent.ApplyImpulse(transformComponent.TransformDirection(drag) * timestep.GetSeconds());
            // Reset here so UpdateWheel can raise these values to this step's largest front and
            // rear slip angles.
            m_MaxWheelSlipAngle = 0.0f;
            m_MaxBackWheelSlipAngle = 0.0f;
            // First pass: every wheel's impulses are computed and stored before any are applied,
            // so all wheels read the same body velocity for this step.
            foreach (var raycastAxleComponent in m_Axles)
            {
                var wheelAttachments = raycastAxleComponent.GetWheelAttachments();
                foreach (var wheelAttachment in wheelAttachments)
                {
                    wheelAttachment.SetImpulseCollection(UpdateWheel(physicsWorld, raycastAxleComponent, wheelAttachment.GetWheel(), timestep));
                }
            }

            var isOneWheelGrounded = false;
            var totalSuspensionImpulse = new Vector3(0.0f);
            // Second pass applies the stored impulses at offsets from the body centre. Suspension
            // uses the full offset. Drive uses a copy whose Y offset is reduced by the nitro pitch
            // damping tweak. Tyre force then uses the original offset with Y scaled by 1 - roll
            // damping; 0.6 leaves 40% of the height and so less roll torque. The drive copy must
            // be taken before that scaling.
            foreach (var raycastAxleComponent in m_Axles)
            {
                var wheelAttachments = raycastAxleComponent.GetWheelAttachments();
                foreach (var wheelAttachment in wheelAttachments)
                {
                    if (!wheelAttachment.ShouldApplyImpulse())
                    {
                        continue;
                    }

                    var impulsePos = new Vector3(wheelAttachment.GetImpulsePosition() - m_RigidBodyComponent.GetPosition());
                    var impulseCollection = wheelAttachment.GetImpulseCollection();
                    m_RigidBodyComponent.ApplyLocalImpulse(impulseCollection.GetSuspensionImpulse(), impulsePos);
                    totalSuspensionImpulse += impulseCollection.GetSuspensionImpulse();
                    var driveImpulsePos = new Vector3(impulsePos);
                    driveImpulsePos.mY = (1f - Tweaks.GetNitroPitchDamping()) * driveImpulsePos.mY;
                    m_RigidBodyComponent.ApplyLocalImpulse(m_UsableLongitudinalGripScale * impulseCollection.GetDriveImpulse(), driveImpulsePos);
                    impulsePos.mY *= 1f - m_ChassisRollDamping;
                    m_RigidBodyComponent.ApplyLocalImpulse(m_UsableLateralGripScale * impulseCollection.GetTyreImpulse(), impulsePos);
                    isOneWheelGrounded = true;
                }
            }

            m_IsOneWheelGrounded = isOneWheelGrounded;
            // One of the two events is sent on every Update, not only when the grounded state
            // changes.
            if (m_IsOneWheelGrounded)
            {
                m_EventsComponent.OnEvent(driverOnGroundEvent);
            }
            else
            {
                m_EventsComponent.OnEvent(driverInAirEvent);
            }

            // The engine gets this step's speed magnitude, inputs and wheel spin before its own
            // Update.
            if (m_EngineComponent != null)
            {
                m_EngineComponent.SetCarSpeed(Math.Abs(m_Speed));
                m_EngineComponent.SetThrottlePosition(GetThrottlePosition());
                m_EngineComponent.SetWheelSpin(m_WheelSpin);
                m_EngineComponent.SetBrakePosition(GetBrakePosition());
                m_EngineComponent.Update(timestep);
            }

            var turningTorque = new Vector3(0.0f);
            var steeringAngle = GetSteeringAngle();
            // Steering is normalised against the tweakable max input angle and clamped to [-1, 1].
            // Drift torque is about the body's up axis and fades as the handbrake rises. For
            // example, drift weight 1, no handbrake and full lock give the default 4400.
            var steeringInput = math.clamp(steeringAngle / Tweaks.GetRaycastCarTurningMaxInputAngle(), -1f, 1f);
            if (GetDriftModeWeight() != 0f)
            {
                var steepestFriction = 1f - GetHandBrakePosition();
                if (steepestFriction > 0f)
                {
                    turningTorque = steepestFriction * GetDriftModeWeight() * steeringInput * m_DriftModeMaxTurningTorque * GetUpDirection(m_RigidBodyComponent.GetTransform());
                }
            }

            // Handbrake yaw control. The speed factor ramps from 0 to 1 as speed rises from the
            // minimum handbrake speed to that minimum plus the speed scale. Steering is clamped to
            // ±45°, then target yaw = radians * 8 * handbrake * factor, clamped to ±π. For
            // example, 20°, full handbrake and factor 1 give 0.349 * 8 ≈ 2.79. The torque is the
            // yaw-rate error divided by inverse yaw inertia, which is why zero inverse inertia is
            // skipped.
            if (GetHandBrakePosition() > 0f)
            {
                var inverseYawInertia = m_RigidBodyComponent.GetInverseLocalInertia().mY;
                if (inverseYawInertia > 0f)
                {
                    var handbrakeSpeedScale = Tweaks.GetHandbrakeSpeedScale();
                    var minHandbrakeSpeed = Tweaks.GetMinHandbrakeSpeed();
                    var speedAboveMinHandbrake = Vector3.length(m_RigidBodyComponent.GetLinearVelocity()) - minHandbrakeSpeed;
                    var handbrakeSpeedFactor = math.clamp(speedAboveMinHandbrake, 0.0f, handbrakeSpeedScale) / handbrakeSpeedScale;
                    handbrakeSpeedFactor = math.clamp(handbrakeSpeedFactor, 0.0f, 1f);
                    var maxSteeringRadians = math.radians(45f);
                    var steeringRadians = math.clamp(math.radians(GetSteeringAngle()), -maxSteeringRadians, maxSteeringRadians);
                    var targetYawRate = math.clamp(steeringRadians * 8f * GetHandBrakePosition() * handbrakeSpeedFactor, -3.14159274f, 3.14159274f);
                    if (m_EngineComponent != null && (m_EngineComponent.IsNitroActive() || m_EngineComponent.IsOverdriveActive()))
                    {
                        targetYawRate *= Tweaks.GetOverdriveHandbrakeYawSpeedScale();
                    }

                    var upDirection = GetUpDirection(m_RigidBodyComponent.GetTransform());
                    var yawRate = Vector3.dot(upDirection, m_RigidBodyComponent.GetAngularVelocity());
                    var yawCorrection = (targetYawRate - yawRate) / inverseYawInertia;
                    turningTorque += upDirection * yawCorrection;
                    // Below the minimum handbrake speed the handbrake input itself is cleared, so
                    // later reads this step and following steps see 0.
                    if (handbrakeSpeedFactor <= 0f)
                    {
                        m_VehicleInputStateComponent.SetInput(VehicleInputStateComponent.InputType.Handbrake, 0.0f);
                    }
                }

                // Handbrake slowdown along the velocity. backDirection is the local +Z axis, so
                // misalignment is 0 when rolling forwards, 0.5 when sideways and 1 when reversing.
                // It then becomes (m + 0.02) * 1.2, capped at 1: forwards 0.024, sideways 0.624.
                // The constraint's impulse magnitude, scaled by that and by 0.04 * longitudinal
                // grip, is applied along the velocity direction.
                var zColumn = transformComponent.GetWorldTransform().mCol2;
                var backDirection = zColumn.getXYZ();
                if (Vector3.lengthSqr(m_RigidBodyComponent.GetLinearVelocity()) > 0f)
                {
                    var velocityDirection = Vector3.normalize(m_RigidBodyComponent.GetLinearVelocity());
                    var misalignment = (Vector3.dot(backDirection, velocityDirection) + 1f) * 0.5f;
                    misalignment = Math.Min((misalignment + 0.02f) * 1.2f, 1f);
                    var singleAxisConstraint = new SingleAxisConstraint(m_RigidBodyComponent, velocityDirection, m_RigidBodyComponent.GetPosition());
                    var slowdownScale = m_UsableLongitudinalGripScale * 0.04f * misalignment;
                    var impulseMagnitude = singleAxisConstraint.GetImpulseMagnitude();
                    var slowdownImpulse = Math.Sign(impulseMagnitude) * Math.Abs(impulseMagnitude) * slowdownScale;
                    m_RigidBodyComponent.ApplyImpulse(velocityDirection * slowdownImpulse);
                }
            }

            // Ground contact factor is the summed suspension impulse divided by mass * 10, per
            // second of step, clamped to [0, 1]. With no grounded wheels the sum is zero, so
            // neither drift nor handbrake torque applies in the air.
            var suspensionImpulseLength = Vector3.length(totalSuspensionImpulse);
            var groundContactFactor = math.clamp(suspensionImpulseLength / (m_RigidBodyComponent.GetMass() * 10f) / timestep.GetSeconds(), 0.0f, 1f);
            m_RigidBodyComponent.ApplyTorque(groundContactFactor * turningTorque);
            // Any positive brake input brakes fully; its size is not used. Forward momentum is
            // capped at 700 per step and applied against the current forward or backward motion.
            // For example, mass 1200 at speed 10 is 12000, so 700 is removed. Because the impulse
            // never exceeds the momentum, braking cannot reverse the car along its forward axis.
            if (GetBrakePosition() > 0f)
            {
                var zColumn = transformComponent.GetWorldTransform().mCol2;
                var forwardDirection = -zColumn.getXYZ();
                var linearVelocity = m_RigidBodyComponent.GetLinearVelocity();
                const float maxBrakingForce = 700f;
                var forwardMomentum = Vector3.dot(linearVelocity, forwardDirection) * m_RigidBodyComponent.GetMass();
                var momentumSign = Math.Sign(forwardMomentum);
                forwardMomentum *= momentumSign;
                var brakingImpulse = Math.Min(forwardMomentum, maxBrakingForce);
                m_RigidBodyComponent.ApplyImpulse(forwardDirection * -brakingImpulse * momentumSign);
            }
        }

        /// <summary>
        /// Draws the suspension and radius segments of every wheel on every axle.
        /// </summary>
        public void DebugDraw()
        {
            foreach (var raycastAxleComponent in m_Axles)
            {
                var wheelAttachments = raycastAxleComponent.GetWheelAttachments();
                foreach (var wheelAttachment in wheelAttachments)
                {
                    DebugDrawWheel(wheelAttachment.GetWheel());
                }
            }
        }

        /// <summary>
        /// The input getters read the input state each call and cache nothing, so values set by
        /// other code (such as the handbrake cleared in Update) show at once.
        /// </summary>
        public float GetThrottlePosition()
        {
            return m_VehicleInputStateComponent.GetInput(VehicleInputStateComponent.InputType.Throttle);
        }

        public float GetSteeringAngle()
        {
            return m_VehicleInputStateComponent.GetInput(VehicleInputStateComponent.InputType.SteeringAngle);
        }

        public float GetBrakePosition()
        {
            return m_VehicleInputStateComponent.GetInput(VehicleInputStateComponent.InputType.Brake);
        }

        public float GetHandBrakePosition()
        {
            return m_VehicleInputStateComponent.GetInput(VehicleInputStateComponent.InputType.Handbrake);
        }

        public float GetReversePosition()
        {
            return m_VehicleInputStateComponent.GetInput(VehicleInputStateComponent.InputType.Reverse);
        }

        public float GetSpeed()
        {
            return m_Speed;
        }

        /// <summary>
        /// Without an engine the car reports a max speed of 0.
        /// </summary>
        public float GetMaxSpeed()
        {
            if (m_EngineComponent == null)
            {
                return 0.0f;
            }

            return m_EngineComponent.GetScaledMaxSpeed();
        }

        /// <summary>
        /// The basis axes come from the transform's axis vectors: forward is axis 2 negated, side
        /// is axis 0 and up is axis 1, matching the index constants.
        /// </summary>
        public static Vector3 GetForwardDirection(Matrix4 transform)
        {
            return -transform[2].getXYZ();
        }

        public static Vector3 GetSideDirection(Matrix4 transform)
        {
            return transform[0].getXYZ();
        }

        public static Vector3 GetUpDirection(Matrix4 transform)
        {
            return transform[1].getXYZ();
        }

        /// <summary>
        /// With sampling off this returns the instantaneous speed. Otherwise it recomputes the
        /// plain mean of the samples only when they changed; every sample weighs the same whatever
        /// its step length. With no samples it returns the current speed and leaves the dirty flag
        /// set, so the next call recomputes.
        /// </summary>
        public float GetAverageSpeed()
        {
            if (!m_SampleSpeed)
            {
                m_AverageSpeed = m_Speed;
            }
            else
            {
                if (m_AverageSpeedDirty)
                {
                    if (m_SpeedSamples.Count == 0)
                    {
                        m_AverageSpeed = m_Speed;
                    }
                    else
                    {
                        m_AverageSpeed = 0.0f;
                        var sampleCount = 0;
                        foreach (var speedSample in m_SpeedSamples)
                        {
                            m_AverageSpeed += speedSample.speed;
                            sampleCount++;
                        }

                        m_AverageSpeed /= sampleCount;
                        m_AverageSpeedDirty = false;
                    }
                }
            }

            return m_AverageSpeed;
        }

        /// <summary>
        /// Only an actual change clears the window and restarts sample time, so repeated calls with
        /// the same value keep the history.
        /// </summary>
        public void EnableAverageSpeedSampling(bool enable)
        {
            if (enable != m_SampleSpeed)
            {
                m_SampleSpeed = enable;
                m_SampleTime = 0.0f;
                m_SpeedSamples.Clear();
                m_AverageSpeedDirty = true;
            }
        }

        public float GetBrakeFactor()
        {
            return m_BrakeFactor;
        }

        /// <summary>
        /// Returns true as soon as any grounded wheel reports offroad ground material.
        /// </summary>
        public bool IsOffroad()
        {
            foreach (var raycastAxleComponent in m_Axles)
            {
                var wheelAttachments = raycastAxleComponent.GetWheelAttachments();
                foreach (var wheelAttachment in wheelAttachments)
                {
                    if (wheelAttachment.GetWheel().IsGrounded() && wheelAttachment.GetWheel().GetCollisionInfo().GetGroundMaterialType() == GroundMaterialType.Offroad)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Roll damping scales the height of the tyre impulse offset in Update.
        /// </summary>
        public void SetRollDamping(float damping)
        {
            m_ChassisRollDamping = damping;
        }

        public float GetRollDamping()
        {
            return m_ChassisRollDamping;
        }

        public List<RaycastAxleComponent> GetAxles()
        {
            return m_Axles;
        }

        public float GetAngularDamping()
        {
            return m_AngularDamping;
        }

        public void SetAngularDamping(float angularDamping)
        {
            m_AngularDamping = angularDamping;
        }

        public float GetGripFactor()
        {
            return m_GripFactor;
        }

        public void SetGripFactor(float factor)
        {
            m_GripFactor = factor;
        }

        public float GetUsableLateralGripScale()
        {
            return m_UsableLateralGripScale;
        }

        public void SetUsableLateralGripScale(float usableLateralGripScale)
        {
            m_UsableLateralGripScale = usableLateralGripScale;
        }

        public float GetUsableLongitudinalGripScale()
        {
            return m_UsableLongitudinalGripScale;
        }

        public void SetUsableLongitudinalGripScale(float usableLongitudinalGripScale)
        {
            m_UsableLongitudinalGripScale = usableLongitudinalGripScale;
        }

        public float GetChassisRestHeight()
        {
            return m_ChassisRestHeight;
        }

        public float GetWheelBaseLength()
        {
            return m_WheelBaseLength;
        }

        public float GetWheelSpin()
        {
            return m_WheelSpin;
        }

        /// <summary>
        /// Takes the front axle's sideways friction at the given angle, times grip factor and 30.
        /// It needs m_FrontAxle, which is set only if a child axle reports IsFrontAxle.
        /// </summary>
        public float GetMaxTyreForce(float steeringAngle)
        {
            return m_FrontAxle.GetSidewaysFrictionForce(steeringAngle) * m_GripFactor * 30f;
        }

        /// <summary>
        /// Reads the X of the friction curve's highest-Y node and converts it from degrees to
        /// radians.
        /// </summary>
        public float GetMaxTyreForceSteeringAngle()
        {
            var maxYNode = m_FrontAxle.GetFrictionCurve().GetMaxYNode();
            return math.radians(maxYNode.mX);
        }

        public float GetDownForceCoefficient()
        {
            return m_DownForceCoefficient;
        }

        public void SetDownForceCoefficient(float factor)
        {
            m_DownForceCoefficient = factor;
        }

        public float GetDragCoefficient()
        {
            return m_DragCoefficient;
        }

        public void SetDragCoefficient(float factor)
        {
            m_DragCoefficient = factor;
        }

        /// <summary>
        /// Each wheel's UpdateCollisionInfo receives this collider on every step; it stays null
        /// until set.
        /// </summary>
        public void SetGroundCollider(GroundColliderComponent groundCollider)
        {
            m_GroundCollider = groundCollider;
        }

        public bool IsOneWheelGrounded()
        {
            return m_IsOneWheelGrounded;
        }

        public CarStatsCalculator GetCarStatsCalculator()
        {
            return m_CarStatsCalculator;
        }

        public RigidBodyComponent GetRigidBodyComponent()
        {
            return m_RigidBodyComponent;
        }

        public EngineComponent GetEngineComponent()
        {
            return m_EngineComponent;
        }

        public List<RaycastWheelComponent> GetWheelComponents()
        {
            return m_WheelComponents;
        }

        public VehicleInputStateComponent GetVehicleInputStateComponent()
        {
            return m_VehicleInputStateComponent;
        }

        public bool AreWheelsFound()
        {
            return m_WheelsFound;
        }

        public bool AreAxlesFound()
        {
            return m_AxlesFound;
        }

        public float GetMaxBackWheelSlipAngle()
        {
            return m_MaxBackWheelSlipAngle;
        }

        public RaycastDriver GetDriver()
        {
            return m_Driver;
        }

        public void SetDriver(RaycastDriver driver)
        {
            m_Driver = driver;
        }

        public void SetColor(Color col)
        {
            m_Color = col;
        }

        public Color GetColor()
        {
            return m_Color;
        }

        /// <summary>
        /// Fixed-step accumulator. In multiplayer it passes the incoming step through on every
        /// call. Otherwise the step is 0.033 s times the simulation rate, and all whole steps are
        /// drained but only one is reported. For example, at rate 1 an accumulated 0.07 drains
        /// twice to 0.004 and returns one 33 ms step. At rate 0.5 the step is 0.0165 s, truncated
        /// to 16 ms.
        /// </summary>
        private bool IsUpdateRequired(Timestep timestep, ref Timestep localTimestep)
        {
            m_LocalTime += timestep.GetSeconds();
            var simulationRate = 1f;
            var physicsWorld = m_RigidBodyComponent.GetPhysicsWorld();
            if (physicsWorld != null)
            {
                if (physicsWorld.IsMultiplayer())
                {
                    localTimestep = timestep;
                    return true;
                }

                simulationRate = physicsWorld.GetSimulationRate();
            }

            var stepSeconds = 0.033f * simulationRate;
            var shouldUpdate = false;
            while (m_LocalTime >= stepSeconds)
            {
                m_LocalTime -= stepSeconds;
                shouldUpdate = true;
            }

            if (!shouldUpdate)
            {
                return false;
            }

            localTimestep = new Timestep((int) (stepSeconds * 1000f));
            return true;
        }

        /// <summary>
        /// Returns an Init-ed (empty) collection for an airborne wheel. The collision info is
        /// refreshed first, because every grounded test and contact value below depends on it.
        /// </summary>
        private RaycastAxleComponent.WheelImpulseCollection UpdateWheel(PhysicsWorld physicsWorld, RaycastAxleComponent axle, RaycastWheelComponent wheel, Timestep timestep)
        {
            var result = default(RaycastAxleComponent.WheelImpulseCollection);
            result.Init();
            wheel.UpdateCollisionInfo(m_GroundCollider, timestep);
            var slipAngle = 0.0f;
            if (wheel.IsGrounded())
            {
                var collisionInfo = wheel.GetCollisionInfo();
                var contactPointVelocity = new Vector3(m_RigidBodyComponent.GetWorldPointVelocity(collisionInfo.GetCollisionPoint()));
                var steeringAngle = 0.0f;
                // Front axles steer with the input and steerable rear axles steer the other way.
                // The angle is clamped to ±180 and then scaled by 1 - drift weight, so at full
                // drift the wheels point straight and the drift torque turns the car instead.
                if (axle.GetSteerable())
                {
                    if (axle.IsFrontAxle())
                    {
                        steeringAngle = GetSteeringAngle();
                    }
                    else
                    {
                        steeringAngle = -GetSteeringAngle();
                    }
                }

                steeringAngle = (1f - GetDriftModeWeight()) * math.clamp(steeringAngle, -180f, 180f);
                var wheelTransform = CalculateWheelTransform(wheel, steeringAngle);
                var suspensionDirection = new Vector3(-wheelTransform.mCol1.getXYZ());
                var axleDirection = new Vector3(-wheelTransform.mCol0.getXYZ());
                // Contact velocity along the normal is projected onto the suspension axis only
                // when they clearly oppose (dot below -0.1). For example, dot -0.5 doubles it. At
                // steeper angles damping is dropped.
                var suspensionVelocity = Vector3.dot(collisionInfo.GetCollisionNormal(), contactPointVelocity);
                var normalDotSuspension = Vector3.dot(collisionInfo.GetCollisionNormal(), suspensionDirection);
                var suspensionCompression = wheel.GetSuspensionCompression();
                if (normalDotSuspension >= -0.1f)
                {
                    suspensionVelocity = 0.0f;
                }
                else
                {
                    var projectionScale = -1f / normalDotSuspension;
                    suspensionVelocity *= projectionScale;
                }

                var suspensionStiffness = axle.GetSuspensionStiffness() * suspensionCompression;
                var suspensionDampening = axle.GetSuspensionDampening() * suspensionVelocity;
                // Spring minus damper, times 1000, clamped at 0 so the suspension only pushes and
                // never pulls the body down. The impulse is applied along the contact normal.
                var suspensionForce = (suspensionStiffness - suspensionDampening) * 1000f;
                if (suspensionForce < 0f)
                {
                    suspensionForce = 0f;
                }

                var suspensionImpulse = collisionInfo.GetCollisionNormal() * suspensionForce;
                // Drive runs across the normal and axle. Surface velocity is the contact velocity
                // with its normal part removed, then taken into wheel space.
                var driveDirection = -Vector3.cross(collisionInfo.GetCollisionNormal(), axleDirection);
                var surfaceVelocity = new Vector3(contactPointVelocity - collisionInfo.GetCollisionNormal() * Vector3.dot(collisionInfo.GetCollisionNormal(), contactPointVelocity));
                var localSurfaceVelocity = new Vector3(MathUtilities.InverseTransformDirection(wheelTransform, surfaceVelocity));
                var surfaceSpeedSqr = Vector3.lengthSqr(localSurfaceVelocity);
                var absLongitudinalSpeed = localSurfaceVelocity.mZ >= 0f ? localSurfaceVelocity.mZ : -localSurfaceVelocity.mZ;
                // Slip angle uses |local Z|, so reversing keeps the same sign convention. For
                // example, local X 2 and Z 10 give atan2(2, 10) ≈ 11.3°.
                slipAngle = math.degrees((float) Math.Atan2(localSurfaceVelocity.mX, absLongitudinalSpeed));
                var lateralDirection = Vector3.cross(collisionInfo.GetCollisionNormal(), driveDirection);
                var singleAxisConstraint = new SingleAxisConstraint(m_RigidBodyComponent, lateralDirection, collisionInfo.GetCollisionPoint());
                // wheelWeight is the static share per wheel times 10. For example, 1200 / 4 * 10 =
                // 3000. loadRatio compares this wheel's suspension force with that share.
                var impulseScale = 0.2f / timestep.GetSeconds();
                var gripFactor = m_GripFactor;
                var wheelWeight = m_RigidBodyComponent.GetMass() / m_WheelComponents.Count * 10f;
                var loadRatio = suspensionForce / wheelWeight;
                float lateralImpulse;
                // Above 3 m/s of surface speed (squared speed over 9), the lateral impulse is
                // capped by the friction curve. Load grows as log2(ratio + 1), so ratio 1 gives 1
                // and ratio 3 gives 2. Slower wheels use the uncapped constraint and report slip
                // 0.
                if (surfaceSpeedSqr > 9f)
                {
                    var loadFactor = (float) (Math.Log(loadRatio + 1f) / Math.Log(2.0));
                    var wheelLoad = loadFactor * wheelWeight;
                    lateralImpulse = Math.Sign(slipAngle) * Math.Min(Math.Abs(singleAxisConstraint.GetImpulseMagnitude()) * impulseScale, Math.Abs(gripFactor * wheelLoad * axle.GetSidewaysFrictionForce(slipAngle)));
                }
                else
                {
                    lateralImpulse = Math.Sign(slipAngle) * Math.Abs(singleAxisConstraint.GetImpulseMagnitude()) * impulseScale;
                    slipAngle = 0.0f;
                }

                wheel.SetSlipAngle(slipAngle);
                wheel.SetSurfaceSpeed(Vector3.length(surfaceVelocity));
                var tyreImpulse = lateralImpulse * lateralDirection;
                var driveImpulse = new Vector3(0.0f);
                // Reverse input takes priority over throttle. Traction is suspension force over
                // static wheel weight, clamped to [0, 1], so a half-loaded wheel gives half the
                // drive. Mass is shared per driven wheel; this branch only runs on a driven axle,
                // and each one added 2 to the count.
                if (axle.GetDriven() && m_EngineComponent != null)
                {
                    var acceleration = 0.0f;
                    if (GetReversePosition() != 0f)
                    {
                        acceleration = m_EngineComponent.GetReverseGearAcceleration() * GetReversePosition();
                    }
                    else if (GetThrottlePosition() != 0f)
                    {
                        acceleration = m_EngineComponent.GetScaledAcceleration() * GetThrottlePosition();
                    }

                    if (Math.Abs(acceleration) > 0f)
                    {
                        var massPerDrivenWheel = m_RigidBodyComponent.GetMass() / m_DrivenWheelsCount;
                        var tractionFactor = math.clamp(suspensionForce / wheelWeight, 0.0f, 1f);
                        driveImpulse = tractionFactor * acceleration * massPerDrivenWheel * driveDirection;
                    }
                }

                // The handbrake cuts tyre grip only: front scale is 1 - 0.1h and rear is 1 - 0.8h,
                // so full handbrake leaves 0.9 and 0.2.
                if (GetHandBrakePosition() != 0f)
                {
                    if (axle.IsFrontAxle())
                    {
                        const float frontHandbrakeGripLoss = 0.1f;
                        var frontGripScale = (frontHandbrakeGripLoss * GetHandBrakePosition() - 1f) * -1f;
                        tyreImpulse *= frontGripScale;
                    }
                    else
                    {
                        const float rearHandbrakeGripLoss = 0.8f;
                        var rearGripScale = (rearHandbrakeGripLoss * GetHandBrakePosition() - 1f) * -1f;
                        tyreImpulse *= rearGripScale;
                    }
                }

                result = new RaycastAxleComponent.WheelImpulseCollection(suspensionImpulse, tyreImpulse, driveImpulse, timestep);
            }
            else
            {
                wheel.SetSlipAngle(0.0f);
                wheel.SetSurfaceSpeed(0.0f);
            }

            // Mesh updates and slip maxima are skipped when the wheel has no mesh child (index
            // -1). The mesh drops by the suspension length clamped to [0, rest length].
            var meshActorChildIndex = wheel.GetMeshActorChildIndex();
            if (meshActorChildIndex != -1)
            {
                var wheelMeshTransform = wheel.GetActorUnsafe().GetChildren()[meshActorChildIndex].GetTransformComponent();
                var localPosition = new Vector3(0f, -math.clamp(wheel.GetSuspensionLength(), 0.0f, wheel.GetRestLength()), 0f);
                wheelMeshTransform.SetLocalPosition(localPosition);
                if (axle.IsFrontAxle() && Math.Abs(slipAngle) > m_MaxWheelSlipAngle)
                {
                    m_MaxWheelSlipAngle = Math.Abs(slipAngle);
                }

                if (!axle.IsFrontAxle() && Math.Abs(slipAngle) > m_MaxBackWheelSlipAngle)
                {
                    m_MaxBackWheelSlipAngle = Math.Abs(slipAngle);
                }

                // Spin follows car speed over circumference, not the wheel's own contact speed.
                var wheelRotationSpeed = m_Speed / wheel.GetCircumference();
                wheel.RotateWheelAroundAxle(-wheelRotationSpeed * timestep.GetSeconds());
                // The front mesh uses the raw steering angle, not the drift-scaled one, composed
                // onto its current local rotation.
                if (axle.IsFrontAxle())
                {
                    var steeringRadians = math.radians(GetSteeringAngle());
                    var quat = Quat.rotationY(steeringRadians) * wheelMeshTransform.GetLocalRotation();
                    wheelMeshTransform.SetLocalRotation(quat);
                }
            }

            return result;
        }

        /// <summary>
        /// Same spring and damper sum as UpdateWheel, but scaled by body mass instead of 1000 and
        /// floored at 0. Airborne wheels give 0.
        /// </summary>
        private float CalculateSuspensionImpulseMagnitude(RaycastWheelComponent wheel, RaycastAxleComponent axle, Vector3 suspensionDirection, Vector3 contactPointVelocity)
        {
            if (!wheel.IsGrounded())
            {
                return 0.0f;
            }

            var collisionInfo = wheel.GetCollisionInfo();
            var suspensionVelocity = Vector3.dot(collisionInfo.GetCollisionNormal(), contactPointVelocity);
            var normalDotSuspension = Vector3.dot(collisionInfo.GetCollisionNormal(), suspensionDirection);
            if (normalDotSuspension >= -0.1f)
            {
                suspensionVelocity = 0.0f;
            }
            else
            {
                var projectionScale = -1f / normalDotSuspension;
                suspensionVelocity *= projectionScale;
            }

            var suspensionStiffness = axle.GetSuspensionStiffness() * wheel.GetSuspensionCompression();
            var suspensionDampening = axle.GetSuspensionDampening() * suspensionVelocity;
            var impulseMagnitude = (suspensionStiffness - suspensionDampening) * m_RigidBodyComponent.GetMass();
            impulseMagnitude = Math.Max(0.0f, impulseMagnitude);
            return impulseMagnitude;
        }

        /// <summary>
        /// Takes the wheel's world transform and post-rotates it by the negated steering angle
        /// about the suspension direction.
        /// </summary>
        private Matrix4 CalculateWheelTransform(RaycastWheelComponent wheel, float steeringAngle)
        {
            var world = wheel.GetActorUnsafe().GetTransformComponent().GetWorldTransform();
            math.matrix4PostRotate(ref world, -steeringAngle, wheel.GetSuspensionDirection());
            return world;
        }

        /// <summary>
        /// Green shows the suspension from its mount to the current length; blue extends one wheel
        /// radius further along the same direction.
        /// </summary>
        private void DebugDrawWheel(RaycastWheelComponent wheel)
        {
            var suspensionPosition = wheel.GetSuspensionPosition();
            var suspensionDirection = wheel.GetSuspensionDirection();
            var suspensionEnd = suspensionPosition + wheel.GetSuspensionLength() * suspensionDirection;
            LineGraphics.GetLineGraphics().DrawLine(suspensionPosition, suspensionEnd, Color.GREEN);
            var wheelBottom = suspensionEnd + wheel.GetRadius() * suspensionDirection;
            LineGraphics.GetLineGraphics().DrawLine(suspensionEnd, wheelBottom, Color.BLUE);
        }

        /// <summary>
        /// Appends a time-stamped sample, then drops samples older than the window. For example, at
        /// sample time 5.0 everything before 3.0 goes. The newest sample always survives, so index
        /// 0 exists in the loop.
        /// </summary>
        private void AddSpeedSample(Timestep timestep)
        {
            if (!m_SampleSpeed)
            {
                return;
            }

            m_SampleTime += timestep.GetSeconds();
            m_SpeedSamples.Add(new SpeedSample(m_SampleTime, m_Speed));
            while (m_SpeedSamples[0].time < m_SampleTime - AVERAGED_SPEED_SECONDS)
            {
                m_SpeedSamples.RemoveAt(0);
            }

            m_AverageSpeedDirty = true;
        }

        /// <summary>
        /// Length in seconds of the window that GetAverageSpeed averages over.
        /// </summary>
        private const float AVERAGED_SPEED_SECONDS = 2.0f;

        /// <summary>
        /// Built during static initialisation with the factories that Type hands to the component
        /// system.
        /// </summary>
        private static ComponentType result = new ComponentType("RaycastCarComponent", Component.Type(), Create, Deserialize);
        /// <summary>
        /// Axis indices match GetForwardDirection, GetSideDirection and GetUpDirection.
        /// </summary>
        public const int ForwardAxisIndex = 2;
        public const int SideAxisIndex = 0;
        public const int UpAxisIndex = 1;
        /// <summary>
        /// Leftover time that IsUpdateRequired carries between calls.
        /// </summary>
        private float m_LocalTime;
        private List<RaycastAxleComponent> m_Axles;

        /// <summary>
        /// These event objects are static, so one instance is sent by every car on every Update.
        /// </summary>
        private static DriverOnGroundEvent driverOnGroundEvent = new DriverOnGroundEvent();
        /// <summary>
        /// Two per driven axle; it divides body mass for drive impulses.
        /// </summary>
        private int m_DrivenWheelsCount;
        
        private static DriverInAirEvent driverInAirEvent = new DriverInAirEvent();
        /// <summary>
        /// Cached once per Update; other callers read the input through GetDriftModeWeight.
        /// </summary>
        private float m_DriftModeWeight;
        private float m_DriftModeMaxTurningTorque;
        
        private float m_ChassisRollDamping;
        private float m_DragCoefficient;
        private float m_DownForceCoefficient;
        private float m_ChassisRestHeight;
        private float m_WheelBaseLength;
        /// <summary>
        /// Signed speed along local forward (-Z), updated each Update.
        /// </summary>
        private float m_Speed;
        private float m_WheelSpin;
        private float m_AngularDamping;
        private float m_GripFactor;
        /// <summary>
        /// Multiplies the tyre impulse when it is applied in Update.
        /// </summary>
        private float m_UsableLateralGripScale;
        /// <summary>
        /// Multiplies the drive impulse and the handbrake slowdown.
        /// </summary>
        private float m_UsableLongitudinalGripScale;
        private float m_BrakeFactor;
        /// <summary>
        /// Ordered oldest first, which the trimming loop in AddSpeedSample relies on.
        /// </summary>
        private List<SpeedSample> m_SpeedSamples;
        private float m_SampleTime;
        private float m_AverageSpeed;
        private bool m_AverageSpeedDirty;
        private bool m_SampleSpeed;
        private RaycastAxleComponent m_FrontAxle;
        private RigidBodyComponent m_RigidBodyComponent;
        private EngineComponent m_EngineComponent;
        private GroundColliderComponent m_GroundCollider;
        private VehicleInputStateComponent m_VehicleInputStateComponent;
        private CarStatsCalculator m_CarStatsCalculator;
        private bool m_IsOneWheelGrounded;
        private List<RaycastWheelComponent> m_WheelComponents;
        private bool m_WheelsFound;
        private bool m_AxlesFound;
        /// <summary>
        /// Largest front-axle slip angle from this step's wheel pass.
        /// </summary>
        private float m_MaxWheelSlipAngle;
        private float m_MaxBackWheelSlipAngle;
        private RaycastDriver m_Driver;
        private EventsComponent m_EventsComponent;
        private Color m_Color;

        /// <summary>
        /// One entry of the speed-averaging window: sample time from the start of sampling, and the
        /// signed speed at that time.
        /// </summary>
        public struct SpeedSample
        {
            public SpeedSample(float time_, float speed_)
            {
                time = time_;
                speed = speed_;
            }

            public float time;
            public float speed;
        }
    }
}
