/*
 * Camera locked to a car. Each update it copies the car transform's local rotation, places itself
 * at the desired plus default offset transformed into the car's space, and widens the field of
 * view with speed through a spring filter. Updates do nothing until SetCarActor supplies the
 * transform, rigid body and engine limits that OnUpdate reads.
 */
using microedition.m3g;
using cynovik.componentsold.transforms;
using sydaro.cameras;
using cynovik;
using Vectormath.Aos;
using sydaro.debug;
using sydaro.physics;
using sydaro.car;
using general.filters;

namespace sydaro.cameras
{
    public class FixedPositionCameraController : CameraController
    {
        public FixedPositionCameraController()
            : base()
        {
            this.m_DesiredOffset = new Vector3(0.0f, 0.0f, 0.0f);
            this.m_CarMaxVelocity = 0.0f;
            this.m_CarMaxAcceleration = 0.0f;
            this.m_TargetTransformComponent = null;
            this.m_FovSpring = new SpringFilter(100.0f, 20.0f);
            this.m_DefaultOffset = new Vector3(0.0f, 0.0f, 0.0f);

            this.SetPosition(new Vector3(0.0f, 0.0f, 0.0f));
            this.SetRotation(Quat.identity());

            // OnUpdate reads the spring's min and max back, so these two values define the FOV
            // range that speed maps onto.
            this.m_FovSpring.Reset(60.0f);
            this.m_FovSpring.SetMinMaxValue(60.0f, 75.0f);
        }

        public void SetCarActor(cynovik.componentsold.Actor carActor)
        {
            this.m_TargetTransformComponent = carActor.GetTransformComponent();
            this.m_RigidBodyComponent = carActor.GetComponent<RigidBodyComponent>(RigidBodyComponent.Type());
            this.m_RaycastCarComponent = carActor.GetComponent<RaycastCarComponent>(RaycastCarComponent.Type());
            this.m_EngineComponent = carActor.GetComponent<EngineComponent>(EngineComponent.Type());

            // The engine's scaled max speed is the speed at which the FOV reaches its maximum.
            this.m_CarMaxVelocity = this.m_EngineComponent.GetScaledMaxSpeed();
            this.m_CarMaxAcceleration = this.m_EngineComponent.GetMaxAcceleration();
        }

        public override void OnUpdate(Timestep timestep)
        {
            if (this.m_TargetTransformComponent != null)
            {
                float velocity = Vector3.length(this.m_RigidBodyComponent.GetLinearVelocity());
                // The speed ratio is capped at 1. For a max speed of 50 and a current speed of 25,
                // the ratio is 0.5 and the target FOV is 60 + 0.5 × 15 = 67.5.
                float velocityParameter = System.Math.Min(1.0f, velocity / m_CarMaxVelocity);

                float FovMax = this.m_FovSpring.GetMaxValue();
                float FovMin = this.m_FovSpring.GetMinValue();

                float fov = System.Math.Min(FovMax, (FovMin) + (velocityParameter * (FovMax - FovMin)));

                this.m_FovSpring.SetTargetValue(fov);
                // The spring eases the FOV toward the target instead of jumping to it.
                this.m_FovSpring.Update(timestep);

                this.SetFov(this.m_FovSpring.GetValue());
                this.SetRotation(this.m_TargetTransformComponent.GetLocalRotation());
                // Offsets are in the car's local space, so the camera moves and turns with the
                // car.
                this.SetPosition(this.m_TargetTransformComponent.TransformPoint(this.m_DesiredOffset + m_DefaultOffset));
                
            }
        }

        public override bool OnEvent(Event event_)
        {
            // Consumes no event.
            return false;
        }

        public void SetDriver(RaycastDriver driver)
        {
            this.m_Driver = driver;
        }

        protected Vector3 m_DesiredOffset;
        protected Vector3 m_DefaultOffset;

        private TransformComponent m_TargetTransformComponent;
        private float m_CarMaxVelocity;
        private float m_CarMaxAcceleration;

        private SpringFilter m_FovSpring;

        private RaycastCarComponent m_RaycastCarComponent;
        private EngineComponent m_EngineComponent;
        private RigidBodyComponent m_RigidBodyComponent;
        private RaycastDriver m_Driver;
    }
}
