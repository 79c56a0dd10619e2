/*
 * Decides how hard an assisted car should brake before corners. Each Update looks ahead along the
 * track spline by the distance covered in the tweakable look-ahead time and reads the corner
 * radius there. It turns tyre grip into the highest speed that radius allows, then compares it
 * with the speed the car would still have after braking for that same time. The result drives an
 * interpolated brake value that callers read through GetBrakePosition, and nitro or overdrive
 * force it to zero. Target speed, track direction and grip scale are set from outside between
 * updates.
 */
using System;
using System.Linq;
using sydaro.debug;

namespace sydaro.car
{
    public class BrakeAssistController
    {
        /// <summary>
        /// Speed cap used when the look-ahead point has no corner. The constructor's -1 means
        /// unset; it is replaced by the engine's scaled max speed on the next Update that isn't cut
        /// short by nitro or overdrive.
        /// </summary>
        private float m_TargetSpeed;
        /// <summary>
        /// Brake amount that eases toward its target. Only Update advances it, and the only targets
        /// or values this class gives it are 0 and 1.
        /// </summary>
        private Interpolated m_BrakeTime;

        private RaycastCarComponent m_RaycastCarComponent;
        private sydaro.track.TrackPositionComponent m_TrackPositionComponent;
        private SteeringAssistController.TrackDirection m_TrackDirection;
        /// <summary>
        /// Only stored and returned here; nothing in this class reads it when deciding how hard to
        /// brake.
        /// </summary>
        private bool m_AllowSuperBraking;
        /// <summary>
        /// Multiplies the tyre force in Update and is 1 by default. A lower value lowers the
        /// allowed corner speed, so the brake comes on at more corners.
        /// </summary>
        private float m_GripScale;

        public BrakeAssistController(RaycastCarComponent raycastCarComponent, sydaro.track.TrackPositionComponent trackPositionComponent, SteeringAssistController.TrackDirection trackDirection)
        {
            m_RaycastCarComponent = raycastCarComponent;
            m_TrackPositionComponent = trackPositionComponent;
            m_TrackDirection = trackDirection;
            m_TargetSpeed = -1.0f;
            m_AllowSuperBraking = false;
            m_GripScale = 1.0f;
            m_BrakeTime.SetValue(0.0f);
        }

        public void Update(cynovik.Timestep timeStep)
        {
            sydaro.car.EngineComponent engineComponent = m_RaycastCarComponent.GetEngineComponent();

            // Advanced first, so GetBrakePosition keeps moving toward the last target on every
            // call, including frames off the track where no new decision is made.
            m_BrakeTime.Update(timeStep);

            // Boosting cancels braking outright and skips the look-ahead.
            if (engineComponent.IsNitroActive() || engineComponent.IsOverdriveActive())
            {
                m_BrakeTime.SetValue(0.0f);
                return;
            }

            // Resolves the -1 sentinel from the constructor; any non-negative value given through
            // SetTargetSpeed is kept as is.
            if (m_TargetSpeed < 0.0f)
            {
                m_TargetSpeed = engineComponent.GetScaledMaxSpeed();
            }

            // Off the track no decision is made, so the brake keeps easing toward whatever target
            // it last had.
            if (m_TrackPositionComponent.IsOnTrack())
            {
                float speed = m_RaycastCarComponent.GetSpeed();
                // Example: at 30 units/s with a look-ahead time of 0.5 s the probe sits 15 units
                // ahead along the spline; driving backwards it is placed 15 units behind instead.
                float lookAheadDistance = speed * Tweaks.GetAiBrakeLookAheadTime();
                if (m_TrackDirection == SteeringAssistController.TrackDirection.TRACKDIRECTION_Backwards)
                {
                    lookAheadDistance = -lookAheadDistance;
                }

                sydaro.track.TrackSplineCoordinate lookAheadSplineCoordinate = new sydaro.track.TrackSplineCoordinate(m_TrackPositionComponent.GetSplineCoordinate());
                lookAheadSplineCoordinate.SetDistance(lookAheadSplineCoordinate.GetDistance() + lookAheadDistance);
                sydaro.track.TrackSplinePointInfo splinePointInfo = m_TrackPositionComponent.GetPath().GetSplinePointInfo(lookAheadSplineCoordinate);
                // Only the magnitude matters here; a radius of exactly 0 takes the no-corner path
                // below.
                float cornerRadius = (float)Math.Abs(splinePointInfo.GetCornerRadius());

                // Braking is only considered at a corner or when the car has a target below its
                // top speed; otherwise the brake is released at once.
                if (cornerRadius != 0.0f || m_TargetSpeed < engineComponent.GetScaledMaxSpeed())
                {
                    float steeringAngle = m_RaycastCarComponent.GetMaxTyreForceSteeringAngle();
                    // Lateral acceleration the tyres can hold: the peak tyre force times the
                    // cosine of the angle at which it occurs, scaled by grip and divided by mass
                    // (a = F/m).
                    float maxForce = (float)Math.Cos(steeringAngle) * m_GripScale * m_RaycastCarComponent.GetMaxTyreForce(steeringAngle) / m_RaycastCarComponent.GetRigidBodyComponent().GetMass();

                    // centripetal acceleration = speed^2/cornerRadius. 
                    // speed^2 = cornerRadius*centripetalAcceleration. 
                    // So maxSpeed = sqrt(cornerRadius*maxCentripetalAcceleration).

                    float maxSpeed = cornerRadius * maxForce;
                    // Example: radius 50 and maxForce 8 give 400 in maxSpeed, so the corner speed
                    // is sqrt(400) = 20, then capped by the target speed.
                    float optimalCornerSpeed;
                    if (cornerRadius != 0.0f)
                    {
                        optimalCornerSpeed = Math.Min((float)Math.Sqrt(maxSpeed), m_TargetSpeed);
                    }
                    else
                    {
                        // With no corner, the target speed alone sets the limit.
                        optimalCornerSpeed = m_TargetSpeed;
                    }

                    // Predicts the speed after braking for the same look-ahead time. The brake
                    // comes on when even braking from now would still reach the probe point too
                    // fast.
                    float maxBrakeSpeed = CalculateBrakeSpeedAtTime(Tweaks.GetAiBrakeLookAheadTime());

                    if (maxBrakeSpeed > optimalCornerSpeed)
                    {
                        // Ramps toward full brake rather than jumping to it, while the release on
                        // the else branch is immediate.
                        m_BrakeTime.SetTarget(1.0f);
                        m_BrakeTime.SetRateOfChange(2.0f);
                    }
                    else
                    {
                        m_BrakeTime.SetValue(0.0f);
                    }
                }
                else
                {
                    m_BrakeTime.SetValue(0.0f);
                }
            }
        }

        /// <summary>
        /// Delegates to the car's stats calculator; nothing in this class calls it.
        /// </summary>
        public float GetSteeringAngleForTurn(float cornerRadius)
        {
            return m_RaycastCarComponent.GetCarStatsCalculator().GetSteeringAngleForTurn(cornerRadius);
        }

        /// <summary>
        /// Predicts speed after braking for the given time using ten explicit steps of a fixed 700
        /// brake force plus drag proportional to speed squared, divided by mass. Example: mass
        /// 1000, drag 0 and time 1 lose 0.07 per 0.1 s step, so 30 becomes 29.3. A time of 0
        /// returns the current speed.
        /// </summary>
        public float CalculateBrakeSpeedAtTime(float time)
        {
            float brakeForce = 700;
            float dragCoefficient = m_RaycastCarComponent.GetDragCoefficient();
            float carMass = m_RaycastCarComponent.GetRigidBodyComponent().GetMass();
            float carSpeed = m_RaycastCarComponent.GetSpeed();
            float newCarSpeed = carSpeed;

            int numSteps = 10;
            float timeStep = time / numSteps;

            for (int x = 0; x < numSteps; x++)
            {
                // Drag uses the speed from the previous step, so the predicted deceleration
                // shrinks as the speed falls.
                float dragForce = dragCoefficient * (carSpeed * carSpeed) + brakeForce;// F = kv^2 + ma
                float acceleration = dragForce / carMass;// a = f/m
                float decceleration = acceleration;

                newCarSpeed = newCarSpeed -  decceleration * timeStep;
                carSpeed = newCarSpeed;

            }

            return carSpeed;
        }

        public float GetBrakePosition()
        {
            // Current interpolated brake amount, not its target.
            return m_BrakeTime.GetCurrentValue();
        }

        public bool AllowSuperBraking()
        {
            return m_AllowSuperBraking;
        }

        public void SetSuperBraking(bool superBraking)
        {
            m_AllowSuperBraking = superBraking;
        }

        public void SetTargetSpeed(float targetSpeed)
        {
            m_TargetSpeed = targetSpeed;
        }

        public float GetTargetSpeed()
        {
            return m_TargetSpeed;
        }

        public void SetTrackDirection(SteeringAssistController.TrackDirection trackDirection)
        {
            m_TrackDirection = trackDirection;
        }

        public void SetGripScale(float gripScale)
        {
            m_GripScale = gripScale;
        }
    }
}
