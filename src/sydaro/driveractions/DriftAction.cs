using System;
using Vectormath.Aos;
using cynovik;
using cynovik.componentsold.transforms;
using general.math;
using sydaro.car;
using sydaro.layers;

namespace sydaro.driveractions
{
    // Points for every iteration the player slides sideways (slip angle and speed over the tweaked minimums) for
    // longer than the minimum drift time; drift start and stop are posted to the player for the drift achievement.
    public class DriftAction : DriverActionAccumulative
    {
        public DriftAction(NFSScene scene, DriverActionManager manager, string name)
            : this(scene, manager, name, DriverActionType.DriverAction_Universal)
        {
        }

        public DriftAction(NFSScene scene, DriverActionManager manager, string name, DriverActionType type)
            : base(scene, manager, name, "UNIVERSAL_ACTION_DRIFT", type)
        {
            m_DriftTime = 0.0f;
        }

        protected override void OnUpdate(Timestep timestep)
        {
            RaycastCarComponent raycastCarComponent = GetScene().GetPlayer().GetRaycastCarComponent();
            TransformComponent playerTransform = GetScene().GetPlayer().GetVehicleActor().GetTransformComponent();

            Vector3 velocityVector = raycastCarComponent.GetRigidBodyComponent().GetLinearVelocity();
            Vector2 velocity2d = new Vector2(velocityVector.mX, velocityVector.mZ);
            // Speed is measured in the XZ plane, so climbing or falling does not count toward the
            // minimum drift speed.
            float speed = Vector2.length(velocity2d);

            bool drifting = false;
            if (speed >= MathUtilities.KMHtoMS(sydaro.debug.Tweaks.GetDriftMinSpeedKPH()))
            {
                // Forward is the negated third column of the world matrix, meaning the car faces
                // along its local -Z.
                Vector3 carForward = -playerTransform.GetWorldTransform().mCol2.getXYZ();
                Vector2 carForward2d = new Vector2(carForward.mX, carForward.mZ);
                // Dividing by speed gives the unit direction of travel, and only the size of the
                // angle matters, so drifting left or right counts the same.
                float slipAngle = Math.Abs(MathUtilities.GetSignedAngle(carForward2d, velocity2d / speed));
                // The tweak is in degrees. For example, 20 degrees is about 0.349 rad.
                drifting = slipAngle >= cynovik.math.math.radians(sydaro.debug.Tweaks.GetDriftMinSlipAngle());
            }

            if (drifting)
            {
                m_DriftTime += timestep.GetSeconds();
                // The drift timer keeps running after the action starts. The IsActionActive check
                // stops OnBeginAction and DriftStart from repeating every frame.
                if (m_DriftTime >= sydaro.debug.Tweaks.GetDriftMinTime() && !IsActionActive())
                {
                    OnBeginAction();
                    GetScene().GetPlayer().PostEvent(new BaseEvent((int)GameEvent.GameEvent.DRIVERACTION_DriftStart));
                }
            }
            else
            {
                // Any frame that is not drifting zeroes the timer, so the minimum time must be met
                // in one unbroken stretch.
                m_DriftTime = 0.0f;
                if (IsActionActive())
                {
                    OnEndAction();
                    GetScene().GetPlayer().PostEvent(new BaseEvent((int)GameEvent.GameEvent.DRIVERACTION_DriftStop));
                }
            }

            // The base update runs last, so it sees any begin or end from this frame.
            base.OnUpdate(timestep);
        }

        public override void OnReset()
        {
            base.OnReset();
            m_DriftTime = 0.0f;
        }

        public override int GetPointsToAward()
        {
            return sydaro.debug.Tweaks.GetDriftPointsPerIteration();
        }

        public override float GetPointsIterationTime()
        {
            return sydaro.debug.Tweaks.GetDriftPointsIterationTime();
        }

        private float m_DriftTime;
    }
}
