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

        public override void AddRequiredComponents(Actor actor)
        {
            base.AddRequiredComponents(actor);
            actor.AddRequiredComponent<RigidBodyComponent>(RigidBodyComponent.Type());
        }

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

        public float GetDriftModeWeight()
        {
            return math.clamp(m_VehicleInputStateComponent.GetInput(VehicleInputStateComponent.InputType.DriftWeight), 0.0f, 1f);
        }

        public void CalculateWheelbase()
        {
            var num = 0f;
            foreach (var raycastAxleComponent in m_Axles)
            {
                var wheelAttachments = raycastAxleComponent.GetWheelAttachments();
                var wheelAttachment = wheelAttachments[0];
                if (num == 0f)
                {
                    var transformComponent = wheelAttachment.GetWheel().GetActorUnsafe().GetTransformComponent();
                    var z = transformComponent.GetLocalPosition().mZ;
                    num = z;
                }
                else
                {
                    var transformComponent2 = wheelAttachment.GetWheel().GetActorUnsafe().GetTransformComponent();
                    var mZ = transformComponent2.GetLocalPosition().mZ;
                    num -= mZ;
                }
            }

            m_WheelBaseLength = Math.Abs(num);
        }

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
            transformComponent.SetLocalPosition(m_RigidBodyComponent.GetPosition());
            transformComponent.SetLocalRotation(m_RigidBodyComponent.GetRotation());
            var vector = new Vector3(transformComponent.InverseTransformDirection(m_RigidBodyComponent.GetLinearVelocity()));
            m_Speed = -vector.mZ;
            AddSpeedSample(timestep);
            const float topSpeed = 15.0f;
            m_WheelSpin = (1f - math.clamp(m_Speed / topSpeed, 0.0f, 1f)) * GetThrottlePosition();
            var num = Math.Abs(m_Speed);
            var vector2 = new Vector3(0.0f, -m_DownForceCoefficient * num * num, 0.0f);
            vector2 = transformComponent.TransformDirection(vector2);
            if (vector2.mY > 0f)
            {
                vector2.mY = -vector2.mY;
            }

            m_RigidBodyComponent.ApplyImpulse(vector2 * timestep.GetSeconds());
            var num2 = m_DragCoefficient;
            if (GetThrottlePosition() == 0f)
            {
                num2 *= 3f;
            }

            var vector3 = new Vector3(0.0f, 0.0f, num2 * m_Speed * Math.Abs(m_Speed));
            m_RigidBodyComponent.ApplyImpulse(transformComponent.TransformDirection(vector3) * timestep.GetSeconds());
            m_MaxWheelSlipAngle = 0.0f;
            m_MaxBackWheelSlipAngle = 0.0f;
            foreach (var raycastAxleComponent in m_Axles)
            {
                var wheelAttachments = raycastAxleComponent.GetWheelAttachments();
                foreach (var wheelAttachment in wheelAttachments)
                {
                    wheelAttachment.SetImpulseCollection(UpdateWheel(physicsWorld, raycastAxleComponent, wheelAttachment.GetWheel(), timestep));
                }
            }

            var isOneWheelGrounded = false;
            var vector4 = new Vector3(0.0f);
            foreach (var raycastAxleComponent2 in m_Axles)
            {
                var wheelAttachments2 = raycastAxleComponent2.GetWheelAttachments();
                foreach (var wheelAttachment2 in wheelAttachments2)
                {
                    if (!wheelAttachment2.ShouldApplyImpulse())
                    {
                        continue;
                    }

                    var impulsePos = new Vector3(wheelAttachment2.GetImpulsePosition() - m_RigidBodyComponent.GetPosition());
                    var impulseCollection = wheelAttachment2.GetImpulseCollection();
                    m_RigidBodyComponent.ApplyLocalImpulse(impulseCollection.GetSuspensionImpulse(), impulsePos);
                    vector4 += impulseCollection.GetSuspensionImpulse();
                    var impulsePos2 = new Vector3(impulsePos);
                    impulsePos2.mY = (1f - Tweaks.GetNitroPitchDamping()) * impulsePos2.mY;
                    m_RigidBodyComponent.ApplyLocalImpulse(m_UsableLongitudinalGripScale * impulseCollection.GetDriveImpulse(), impulsePos2);
                    impulsePos.mY *= 1f - m_ChassisRollDamping;
                    m_RigidBodyComponent.ApplyLocalImpulse(m_UsableLateralGripScale * impulseCollection.GetTyreImpulse(), impulsePos);
                    isOneWheelGrounded = true;
                }
            }

            m_IsOneWheelGrounded = isOneWheelGrounded;
            if (m_IsOneWheelGrounded)
            {
                m_EventsComponent.OnEvent(driverOnGroundEvent);
            }
            else
            {
                m_EventsComponent.OnEvent(driverInAirEvent);
            }

            if (m_EngineComponent != null)
            {
                m_EngineComponent.SetCarSpeed(Math.Abs(m_Speed));
                m_EngineComponent.SetThrottlePosition(GetThrottlePosition());
                m_EngineComponent.SetWheelSpin(m_WheelSpin);
                m_EngineComponent.SetBrakePosition(GetBrakePosition());
                m_EngineComponent.Update(timestep);
            }

            var vector5 = new Vector3(0.0f);
            var steeringAngle = GetSteeringAngle();
            var num3 = math.clamp(steeringAngle / Tweaks.GetRaycastCarTurningMaxInputAngle(), -1f, 1f);
            if (GetDriftModeWeight() != 0f)
            {
                var steepestFriction = 1f - GetHandBrakePosition();
                if (steepestFriction > 0f)
                {
                    vector5 = steepestFriction * GetDriftModeWeight() * num3 * m_DriftModeMaxTurningTorque * GetUpDirection(m_RigidBodyComponent.GetTransform());
                }
            }

            if (GetHandBrakePosition() > 0f)
            {
                var z = m_RigidBodyComponent.GetInverseLocalInertia().mY;
                if (z > 0f)
                {
                    var handbrakeSpeedScale = Tweaks.GetHandbrakeSpeedScale();
                    var minHandbrakeSpeed = Tweaks.GetMinHandbrakeSpeed();
                    var num4 = Vector3.length(m_RigidBodyComponent.GetLinearVelocity()) - minHandbrakeSpeed;
                    var num5 = math.clamp(num4, 0.0f, handbrakeSpeedScale) / handbrakeSpeedScale;
                    num5 = math.clamp(num5, 0.0f, 1f);
                    var num6 = math.radians(45f);
                    var num7 = math.clamp(math.radians(GetSteeringAngle()), -num6, num6);
                    var num8 = math.clamp(num7 * 8f * GetHandBrakePosition() * num5, -3.14159274f, 3.14159274f);
                    if (m_EngineComponent != null && (m_EngineComponent.IsNitroActive() || m_EngineComponent.IsOverdriveActive()))
                    {
                        num8 *= Tweaks.GetOverdriveHandbrakeYawSpeedScale();
                    }

                    var upDirection = GetUpDirection(m_RigidBodyComponent.GetTransform());
                    var num9 = Vector3.dot(upDirection, m_RigidBodyComponent.GetAngularVelocity());
                    var num10 = (num8 - num9) / z;
                    vector5 += upDirection * num10;
                    if (num5 <= 0f)
                    {
                        m_VehicleInputStateComponent.SetInput(VehicleInputStateComponent.InputType.Handbrake, 0.0f);
                    }
                }

                var v = transformComponent.GetWorldTransform().mCol2;
                var xyz = v.getXYZ();
                if (Vector3.lengthSqr(m_RigidBodyComponent.GetLinearVelocity()) > 0f)
                {
                    var normalized = Vector3.normalize(m_RigidBodyComponent.GetLinearVelocity());
                    var num11 = (Vector3.dot(xyz, normalized) + 1f) * 0.5f;
                    num11 = Math.Min((num11 + 0.02f) * 1.2f, 1f);
                    var singleAxisConstraint = new SingleAxisConstraint(m_RigidBodyComponent, normalized, m_RigidBodyComponent.GetPosition());
                    var num12 = m_UsableLongitudinalGripScale * 0.04f * num11;
                    var impulseMagnitude = singleAxisConstraint.GetImpulseMagnitude();
                    var num13 = Math.Sign(impulseMagnitude) * Math.Abs(impulseMagnitude) * num12;
                    m_RigidBodyComponent.ApplyImpulse(normalized * num13);
                }
            }

            var num14 = Vector3.length(vector4);
            var num15 = math.clamp(num14 / (m_RigidBodyComponent.GetMass() * 10f) / timestep.GetSeconds(), 0.0f, 1f);
            m_RigidBodyComponent.ApplyTorque(num15 * vector5);
            if (GetBrakePosition() > 0f)
            {
                var v2 = transformComponent.GetWorldTransform().mCol2;
                var vector6 = -v2.getXYZ();
                var linearVelocity = m_RigidBodyComponent.GetLinearVelocity();
                const float maxBrakingForce = 700f;
                var num16 = Vector3.dot(linearVelocity, vector6) * m_RigidBodyComponent.GetMass();
                var num17 = Math.Sign(num16);
                num16 *= num17;
                var num18 = Math.Min(num16, maxBrakingForce);
                m_RigidBodyComponent.ApplyImpulse(vector6 * -num18 * num17);
            }
        }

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

        public float GetMaxSpeed()
        {
            if (m_EngineComponent == null)
            {
                return 0.0f;
            }

            return m_EngineComponent.GetScaledMaxSpeed();
        }

        public static Vector3 GetForwardDirection(Matrix4 transform)
        {
            var v = transform[2];
            return -v.getXYZ();
        }

        public static Vector3 GetSideDirection(Matrix4 transform)
        {
            var v = transform[0];
            return v.getXYZ();
        }

        public static Vector3 GetUpDirection(Matrix4 transform)
        {
            var v = transform[1];
            return v.getXYZ();
        }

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
                        var num = 0;
                        foreach (var speedSample in m_SpeedSamples)
                        {
                            m_AverageSpeed += speedSample.speed;
                            num++;
                        }

                        m_AverageSpeed /= num;
                        m_AverageSpeedDirty = false;
                    }
                }
            }

            return m_AverageSpeed;
        }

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

        public float GetMaxTyreForce(float steeringAngle)
        {
            return m_FrontAxle.GetSidewaysFrictionForce(steeringAngle) * m_GripFactor * 30f;
        }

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

        private bool IsUpdateRequired(Timestep timestep, ref Timestep localTimestep)
        {
            m_LocalTime += timestep.GetSeconds();
            var num = 1f;
            var physicsWorld = m_RigidBodyComponent.GetPhysicsWorld();
            if (physicsWorld != null)
            {
                if (physicsWorld.IsMultiplayer())
                {
                    localTimestep = timestep;
                    return true;
                }

                num = physicsWorld.GetSimulationRate();
            }

            var num2 = 0.033f * num;
            var shouldUpdate = false;
            while (m_LocalTime >= num2)
            {
                m_LocalTime -= num2;
                shouldUpdate = true;
            }

            if (!shouldUpdate)
            {
                return false;
            }

            localTimestep = new Timestep((int) (num2 * 1000f));
            return true;
        }

        private RaycastAxleComponent.WheelImpulseCollection UpdateWheel(PhysicsWorld physicsWorld, RaycastAxleComponent axle, RaycastWheelComponent wheel, Timestep timestep)
        {
            var result = default(RaycastAxleComponent.WheelImpulseCollection);
            result.Init();
            wheel.UpdateCollisionInfo(m_GroundCollider, timestep);
            var slipAngle = 0.0f;
            if (wheel.IsGrounded())
            {
                var collisionInfo = wheel.GetCollisionInfo();
                var vector = new Vector3(m_RigidBodyComponent.GetWorldPointVelocity(collisionInfo.GetCollisionPoint()));
                var steeringAngle = 0.0f;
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
                var matrix = CalculateWheelTransform(wheel, steeringAngle);
                var suspensionDirection = new Vector3(-matrix.mCol1.getXYZ());
                var x = new Vector3(-matrix.mCol0.getXYZ());
                var num2 = Vector3.dot(collisionInfo.GetCollisionNormal(), vector);
                var num3 = Vector3.dot(collisionInfo.GetCollisionNormal(), suspensionDirection);
                var suspensionCompression = wheel.GetSuspensionCompression();
                if (num3 >= -0.1f)
                {
                    num2 = 0.0f;
                }
                else
                {
                    var num4 = -1f / num3;
                    num2 *= num4;
                }

                var suspensionStiffness = axle.GetSuspensionStiffness() * suspensionCompression;
                var suspensionDampening = axle.GetSuspensionDampening() * num2;
                var num5 = (suspensionStiffness - suspensionDampening) * 1000f;
                if (num5 < 0f)
                {
                    num5 = 0f;
                }

                var vector2 = collisionInfo.GetCollisionNormal() * num5;
                var vector3 = -Vector3.cross(collisionInfo.GetCollisionNormal(), x);
                var vector4 = new Vector3(vector - collisionInfo.GetCollisionNormal() * Vector3.dot(collisionInfo.GetCollisionNormal(), vector));
                var v = new Vector3(MathUtilities.InverseTransformDirection(matrix, vector4));
                var num6 = Vector3.lengthSqr(v);
                var num7 = v.mZ >= 0f ? v.mZ : -v.mZ;
                slipAngle = math.degrees((float) Math.Atan2(v.mX, num7));
                var vector5 = Vector3.cross(collisionInfo.GetCollisionNormal(), vector3);
                var singleAxisConstraint = new SingleAxisConstraint(m_RigidBodyComponent, vector5, collisionInfo.GetCollisionPoint());
                var num8 = 0.2f / timestep.GetSeconds();
                var gripFactor = m_GripFactor;
                var num9 = m_RigidBodyComponent.GetMass() / m_WheelComponents.Count * 10f;
                var num10 = num5 / num9;
                float num12;
                if (num6 > 9f)
                {
                    var num11 = (float) (Math.Log(num10 + 1f) / Math.Log(2.0));
                    var num13 = num11 * num9;
                    num12 = Math.Sign(slipAngle) * Math.Min(Math.Abs(singleAxisConstraint.GetImpulseMagnitude()) * num8, Math.Abs(gripFactor * num13 * axle.GetSidewaysFrictionForce(slipAngle)));
                }
                else
                {
                    num12 = Math.Sign(slipAngle) * Math.Abs(singleAxisConstraint.GetImpulseMagnitude()) * num8;
                    slipAngle = 0.0f;
                }

                wheel.SetSlipAngle(slipAngle);
                wheel.SetSurfaceSpeed(Vector3.length(vector4));
                var vector6 = num12 * vector5;
                var vector7 = new Vector3(0.0f);
                if (axle.GetDriven() && m_EngineComponent != null)
                {
                    var num14 = 0.0f;
                    if (GetReversePosition() != 0f)
                    {
                        num14 = m_EngineComponent.GetReverseGearAcceleration() * GetReversePosition();
                    }
                    else if (GetThrottlePosition() != 0f)
                    {
                        num14 = m_EngineComponent.GetScaledAcceleration() * GetThrottlePosition();
                    }

                    if (Math.Abs(num14) > 0f)
                    {
                        var num15 = m_RigidBodyComponent.GetMass() / m_DrivenWheelsCount;
                        var num16 = math.clamp(num5 / num9, 0.0f, 1f);
                        vector7 = num16 * num14 * num15 * vector3;
                    }
                }

                if (GetHandBrakePosition() != 0f)
                {
                    if (axle.IsFrontAxle())
                    {
                        const float num17 = 0.1f;
                        var num18 = (num17 * GetHandBrakePosition() - 1f) * -1f;
                        vector6 *= num18;
                    }
                    else
                    {
                        const float num19 = 0.8f;
                        var num20 = (num19 * GetHandBrakePosition() - 1f) * -1f;
                        vector6 *= num20;
                    }
                }

                result = new RaycastAxleComponent.WheelImpulseCollection(vector2, vector6, vector7, timestep);
            }
            else
            {
                wheel.SetSlipAngle(0.0f);
                wheel.SetSurfaceSpeed(0.0f);
            }

            var meshActorChildIndex = wheel.GetMeshActorChildIndex();
            if (meshActorChildIndex != -1)
            {
                var components = wheel.GetActorUnsafe().GetChildren()[meshActorChildIndex].GetTransformComponent();
                var localPosition = new Vector3(0f, -math.clamp(wheel.GetSuspensionLength(), 0.0f, wheel.GetRestLength()), 0f);
                components.SetLocalPosition(localPosition);
                if (axle.IsFrontAxle() && Math.Abs(slipAngle) > m_MaxWheelSlipAngle)
                {
                    m_MaxWheelSlipAngle = Math.Abs(slipAngle);
                }

                if (!axle.IsFrontAxle() && Math.Abs(slipAngle) > m_MaxBackWheelSlipAngle)
                {
                    m_MaxBackWheelSlipAngle = Math.Abs(slipAngle);
                }

                var num23 = m_Speed / wheel.GetCircumference();
                wheel.RotateWheelAroundAxle(-num23 * timestep.GetSeconds());
                if (axle.IsFrontAxle())
                {
                    var num24 = math.radians(GetSteeringAngle());
                    var quat = Quat.rotationY(num24) * components.GetLocalRotation();
                    components.SetLocalRotation(quat);
                }
            }

            return result;
        }

        private float CalculateSuspensionImpulseMagnitude(RaycastWheelComponent wheel, RaycastAxleComponent axle, Vector3 suspensionDirection, Vector3 contactPointVelocity)
        {
            if (!wheel.IsGrounded())
            {
                return 0.0f;
            }

            var collisionInfo = wheel.GetCollisionInfo();
            var num = Vector3.dot(collisionInfo.GetCollisionNormal(), contactPointVelocity);
            var num2 = Vector3.dot(collisionInfo.GetCollisionNormal(), suspensionDirection);
            if (num2 >= -0.1f)
            {
                num = 0.0f;
            }
            else
            {
                var num3 = -1f / num2;
                num *= num3;
            }

            var suspensionStiffness = axle.GetSuspensionStiffness() * wheel.GetSuspensionCompression();
            var suspensionDampening = axle.GetSuspensionDampening() * num;
            var num4 = (suspensionStiffness - suspensionDampening) * m_RigidBodyComponent.GetMass();
            num4 = Math.Max(0.0f, num4);
            return num4;
        }

        private Matrix4 CalculateWheelTransform(RaycastWheelComponent wheel, float steeringAngle)
        {
            var world = wheel.GetActorUnsafe().GetTransformComponent().GetWorldTransform();
            math.matrix4PostRotate(ref world, -steeringAngle, wheel.GetSuspensionDirection());
            return world;
        }

        private void DebugDrawWheel(RaycastWheelComponent wheel)
        {
            var suspensionPosition = wheel.GetSuspensionPosition();
            var suspensionDirection = wheel.GetSuspensionDirection();
            var vector = suspensionPosition + wheel.GetSuspensionLength() * suspensionDirection;
            LineGraphics.GetLineGraphics().DrawLine(suspensionPosition, vector, Color.GREEN);
            var v = vector + wheel.GetRadius() * suspensionDirection;
            LineGraphics.GetLineGraphics().DrawLine(vector, v, Color.BLUE);
        }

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

        private const float AVERAGED_SPEED_SECONDS = 2.0f;

        private static ComponentType result = new ComponentType("RaycastCarComponent", Component.Type(), Create, Deserialize);
        public const int ForwardAxisIndex = 2;
        public const int SideAxisIndex = 0;
        public const int UpAxisIndex = 1;
        private float m_LocalTime;
        private List<RaycastAxleComponent> m_Axles;

        private static DriverOnGroundEvent driverOnGroundEvent = new DriverOnGroundEvent();
        private int m_DrivenWheelsCount;
        
        private static DriverInAirEvent driverInAirEvent = new DriverInAirEvent();
        private float m_DriftModeWeight;
        private float m_DriftModeMaxTurningTorque;
        
        private float m_ChassisRollDamping;
        private float m_DragCoefficient;
        private float m_DownForceCoefficient;
        private float m_ChassisRestHeight;
        private float m_WheelBaseLength;
        private float m_Speed;
        private float m_WheelSpin;
        private float m_AngularDamping;
        private float m_GripFactor;
        private float m_UsableLateralGripScale;
        private float m_UsableLongitudinalGripScale;
        private float m_BrakeFactor;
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
        private float m_MaxWheelSlipAngle;
        private float m_MaxBackWheelSlipAngle;
        private RaycastDriver m_Driver;
        private EventsComponent m_EventsComponent;
        private Color m_Color;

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
