using System;
using cynovik.componentsold;

namespace sydaro.car
{
    // Driving limits of a car worked out from its engine, wheelbase and grip: what the AI racing line
    // and the steering and brake assists plan with
    public class CarStatsCalculator
    {
        private const float GRAVITY = 9.81f;
        private const float BRAKE_DECELERATION = 9.0f; // metres a second squared with the brake full on

        public CarStatsCalculator(Actor carActor)
        {
            m_CarActor = carActor;
        }

        public float GetMaxSpeed()
        {
            EngineComponent engine = GetEngineComponent();
            return engine != null ? engine.GetScaledMaxSpeed() : 0.0f;
        }

        // Fastest speed round a corner of this radius before the tyres let go (v^2 / r = grip * g)
        public float GetMaximumSpeedOnCorner(float cornerRadius)
        {
            // Abs lets a negative radius give the same limit as a positive one. Grip 1.0 on radius
            // 50 gives sqrt(1 * 9.81 * 50), about 22.1, which is then capped at the engine's top
            // speed. That top speed is 0 when there is no engine.
            float speed = (float)Math.Sqrt(GetLateralGrip() * GRAVITY * Math.Abs(cornerRadius));
            return Math.Min(speed, GetMaxSpeed());
        }

        // Front wheel angle (radians) that follows a corner of this radius
        public float GetSteeringAngleForTurn(float cornerRadius)
        {
            // A zero radius means straight ahead, and returning here also avoids dividing by zero.
            // The sign of the radius carries through to the sign of the angle.
            if (cornerRadius == 0.0f)
            {
                return 0.0f;
            }
            RaycastCarComponent car = GetRaycastCarComponent();
            float wheelBase = car != null ? car.GetWheelBaseLength() : 0.0f;
            // A wheelbase of 2.5 on radius 25 gives atan(0.1), about 0.0997 rad. Without a car
            // component the wheelbase is 0, so the angle is always 0.
            return (float)Math.Atan(wheelBase / cornerRadius);
        }

        // Speed at the end of a stretch of this length started at startSpeed under full throttle,
        // no faster than its corner allows
        public float ExpectedSpeed(float cornerRadius, float length, float startSpeed)
        {
            // v^2 = u^2 + 2as, with a negative length counted as 0. Start 10, acceleration 5,
            // length 30 gives sqrt(100 + 300) = 20.
            float speed = (float)Math.Sqrt(startSpeed * startSpeed + 2.0f * GetAcceleration() * Math.Max(0.0f, length));
            // A zero radius is a straight, so only the engine's top speed limits it.
            float limit = cornerRadius != 0.0f ? GetMaximumSpeedOnCorner(cornerRadius) : GetMaxSpeed();
            return Math.Min(speed, limit);
        }

        // Fastest speed at the start of a stretch of this length that can still brake down to endSpeed
        public float RequiredStartSpeed(float length, float endSpeed)
        {
            // Same formula run backwards at the fixed brake rate. Ending at 10 over length 50
            // gives sqrt(100 + 900), about 31.6.
            return (float)Math.Sqrt(endSpeed * endSpeed + 2.0f * BRAKE_DECELERATION * Math.Max(0.0f, length));
        }

        private float GetAcceleration()
        {
            EngineComponent engine = GetEngineComponent();
            return engine != null ? engine.GetMaxAcceleration() : 0.0f;
        }

        private float GetLateralGrip()
        {
            RaycastCarComponent car = GetRaycastCarComponent();
            // Without a car component, grip falls back to 1.0 so corner limits stay above zero.
            return car != null ? car.GetGripFactor() * car.GetUsableLateralGripScale() : 1.0f;
        }

        private EngineComponent GetEngineComponent()
        {
            return m_CarActor.GetComponent<EngineComponent>(EngineComponent.Type());
        }

        private RaycastCarComponent GetRaycastCarComponent()
        {
            return m_CarActor.GetComponent<RaycastCarComponent>(RaycastCarComponent.Type());
        }

        private Actor m_CarActor;
    }
}
