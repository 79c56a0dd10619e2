/*
 * Turns a cop's signed distance and speed relative to its target into accelerator and brake
 * positions. Inside the speed-match distance, the desired speed is the target's speed shifted in
 * proportion to the distance. Outside it, a fixed offset is used, or zero beyond 300 units of
 * positive distance. The car then accelerates or brakes by an amount scaled by how far it is from
 * that speed.
 */
using System;

namespace sydaro.car
{
    public class CopAIRubberBanding
    {
        private float m_SpeedMatchDistance;

        // How fast a cop drops back below the speed match distance
        private float m_FallBackSpeedOffset;
        // How fast a cop drops back from the target while close to it
        private float m_SpeedMatchFallBackSpeedOffset;

        // How fast a cop catches up away from the speed match distance
        private float m_CatchUpSpeedOffset;
        // How fast a cop catches up while close to the speed match distance
        private float m_SpeedMatchCatchUpSpeedOffset;

        // The maximum acceleration a cop can apply during an update
        private float m_CatchUpAcceleration;

        public CopAIRubberBanding()
        {
            m_SpeedMatchDistance = 20.0f;
            m_FallBackSpeedOffset = 10.0f;
            m_SpeedMatchFallBackSpeedOffset = 10.0f;
            m_CatchUpSpeedOffset = 20.0f;
            m_SpeedMatchCatchUpSpeedOffset = 10.0f;
            m_CatchUpAcceleration = 2.0f;
        }

        public void CalculateInputs( float signedDistanceToTarget, float targetSpeed, bool targetBoosting, float speed, ref float acceleratorPosition, ref float brakePosition )
        {
            float desiredSpeed = -1.0f;
            // With the default of 2, this extra is 1, so the accelerator ranges from 1 up to 2, or
            // further when a boosting target scales it.
            float catchUpAcceleration = m_CatchUpAcceleration - 1.0f;
            if ( targetBoosting )
            {
                catchUpAcceleration *= sydaro.debug.Tweaks.GetAiCopRubberBandingBoostingScale();
            }

            float speedOffset = -1.0f;
            // Example: a distance of 10 gives a scale of 0.5, so a positive distance aims for the
            // target speed minus 5, and a negative one for the target speed plus 5.
            if ( Math.Abs( signedDistanceToTarget ) < m_SpeedMatchDistance )
            {
                float speedScale = Math.Abs( signedDistanceToTarget / m_SpeedMatchDistance );

                if ( signedDistanceToTarget >= 0.0f )
                {
                    desiredSpeed = targetSpeed - speedScale * m_SpeedMatchFallBackSpeedOffset;
                    speedOffset = m_SpeedMatchFallBackSpeedOffset;
                }
                else
                {
                    desiredSpeed = targetSpeed + speedScale * m_SpeedMatchCatchUpSpeedOffset;
                    speedOffset = m_SpeedMatchCatchUpSpeedOffset;
                }
            }
            else
            {
                if ( signedDistanceToTarget > 0.0f ) // falling back
                {
                    // With a desired speed of zero and speedOffset left at -1, any forward speed
                    // gives a full brake.
                    if ( signedDistanceToTarget > 300.0f )
                    {
                        desiredSpeed = 0.0f;
                    }
                    else
                    {
                        desiredSpeed = targetSpeed - m_FallBackSpeedOffset;
                    }
                }
                else // catching up
                {
                    desiredSpeed = targetSpeed + m_CatchUpSpeedOffset;
                }
            }

            // Outside the match zone speedOffset stays -1, so the scale stays 1: full boosted
            // throttle or full brake.
            if ( speed <= desiredSpeed )
            {
                float speedScale = 1.0f;
                if ( speedOffset > 0.0f )
                {
                    // Example: desired 25, speed 20 and offset 10 give a scale of 0.5, so the
                    // accelerator is 1.5 with the default extra of 1.
                    speedScale = cynovik.math.math.clamp( ( desiredSpeed - speed ) / speedOffset, 0.0f, 1.0f );
                }

                acceleratorPosition = 1.0f + speedScale * catchUpAcceleration;
                brakePosition = 0.0f;
            }
            else if ( speed > desiredSpeed )
            {
                float speedScale = 1.0f;
                if ( speedOffset > 0.0f )
                {
                    speedScale = cynovik.math.math.clamp( ( speed - desiredSpeed ) / speedOffset, 0.0f, 1.0f );
                }

                brakePosition = speedScale;
                acceleratorPosition = 0.0f;
            }
        }
    }
}
