/*
 * Detects a handbrake 180-degree turn by the player's car and awards points through
 * OnActionTrigger. A small state machine runs on each update. It first waits for straight forward
 * driving, then keeps a reference heading. It marks the turning point once the car passes 90
 * degrees from that heading with the handbrake held. It fires when the car reaches 180 degrees
 * minus a tweak tolerance in the same direction. Any break in this pattern sends it back to
 * waiting.
 */
using System;
using Vectormath.Aos;
using cynovik.componentsold.transforms;
using sydaro.layers;
using general.math;
using sydaro.car;
using cynovik;
using sydaro.debug;

namespace sydaro.driveractions {

    public class HandbrakeAction : DriverAction {
	
	    public HandbrakeAction (NFSScene scene, DriverActionManager manager, string name) 
		    : this( scene, manager, name, DriverActionType.DriverAction_Universal ) {
	    }

	    public HandbrakeAction (NFSScene scene, DriverActionManager manager, string name, DriverActionType type)
		    : base (scene, manager, name, "UNIVERSAL_ACTION_HANDBRAKE180", type) {

            this.m_WaitingToReset = true;
            this.m_HavePassedTurningPoint = false;
	    }

	    protected override void OnUpdate (Timestep timestep) {
			
            // minimumSpeedLowThreshold is used below as an angle in degrees, not as a speed.
            float minimumSpeedLowThreshold = 15.0f;
            float minimumSpeedThreshold = MathUtilities.KMHtoMS(30.0f);
            float turningPointSpeedThreshold = MathUtilities.KMHtoMS(30.0f);
            float minAngleForEvent = 90.0f;
            float sidewaysVelocityThreshold = 0.1f;
		
            RaycastCarComponent raycastCarComponent = GetScene().GetPlayer().GetRaycastCarComponent();
			TransformComponent playerForwardTransform = GetScene().GetPlayer().GetVehicleActor().GetTransformComponent();

            Vector3 velocityVector = raycastCarComponent.GetRigidBodyComponent().GetLinearVelocity();
            // Velocity and forward are projected onto the X-Z plane, so vertical motion is
            // ignored.
            Vector2 velocity2d = new Vector2(velocityVector.mX, velocityVector.mZ);
            float speed = Vector2.length(velocity2d);
			
			// Forward is the negated third column of the world transform. carRight is the second
			// column and is used for the angular velocity check.
			Vector3 carForward = -playerForwardTransform.GetWorldTransform().mCol2.getXYZ();
			Vector2 carForward2d = new Vector2(carForward.mX, carForward.mZ);
			Vector3 carRight = playerForwardTransform.GetWorldTransform().mCol1.getXYZ();

            float longitudinalSpeed = Vector2.dot(velocity2d, carForward2d);

            Vector2 velocityDirection = velocity2d / speed;
            float slipAngle = MathUtilities.GetSignedAngle(carForward2d, velocityDirection);
            float slipAngleAbs = Math.Abs(slipAngle);

            float angularVelocity = Vector3.dot(raycastCarComponent.GetRigidBodyComponent().GetAngularVelocity(), carRight);
            float angularVelocityAbs = Math.Abs(angularVelocity);

            if (m_WaitingToReset)
            {
                // Rearming needs at least 30 km/h along the car's forward axis and a slip angle
                // under 15 degrees, so the reference heading is taken while driving straight.
                if (longitudinalSpeed >= minimumSpeedThreshold && slipAngleAbs < cynovik.math.math.radians(minimumSpeedLowThreshold))
                {
                    m_WaitingToReset = false;
                    m_StartingDirection2d = velocityDirection;
                }
                return;
            }

            // Until the turning point, the reference follows the velocity while forward speed
            // stays at 30 km/h or more. The angle is therefore measured from the heading just
            // before the slide.
            if (!m_HavePassedTurningPoint && longitudinalSpeed >= turningPointSpeedThreshold)
            {
                // update starting direction until we start turning
                m_StartingDirection2d = velocityDirection;
            }

            float angle = MathUtilities.GetSignedAngle(m_StartingDirection2d, carForward2d);
            float angleAbs = Math.Abs(angle);

            bool haveHandbrake = raycastCarComponent.GetVehicleInputStateComponent().GetInput(sydaro.car.VehicleInputStateComponent.InputType.Handbrake) > 0.0f;

            if (!m_HavePassedTurningPoint)
            {
                // Passing 90 degrees without the handbrake counts as an ordinary turn, so
                // detection restarts.
                if (angleAbs > cynovik.math.math.radians(minAngleForEvent))
                {
                    if (haveHandbrake)
                    {
                        m_HavePassedTurningPoint = true;
                        m_TurnDirection = Math.Sign(angle);
                    }
                    else
                    {
                        m_WaitingToReset = true;
                    }
                }
            }
            else // Have passed turning point
            {
                var angleSign = Math.Sign(angle);
                // The sign check requires the turn to continue in its original direction. With a
                // tolerance of 20, the car must reach 160 degrees.
                if (angleSign == m_TurnDirection && cynovik.math.math.degrees(angleAbs) >= (180.0f - Tweaks.GetHandbrakeActionAngleTolerance()))
                {
                    // Event type 1071 is posted to the player before the action triggers. Both
                    // flags reset, so a new 180 needs straight driving again.
                    GetScene().GetPlayer().PostEvent(new BaseEvent(1071));
                    OnActionTrigger();
                    m_HavePassedTurningPoint = false;
                    m_WaitingToReset = true;
                }
                else if (!haveHandbrake || angularVelocityAbs < sidewaysVelocityThreshold || angleAbs < cynovik.math.math.radians(minAngleForEvent))
                {
                    m_HavePassedTurningPoint = false;
                    m_WaitingToReset = true;
                }
            }
		}

        public override bool OnEvent(Event event_)
        {
            return false;
	    }

        public override void OnReset()
        {
            base.OnReset();

            m_WaitingToReset = true;
            m_HavePassedTurningPoint = false;
        }

        public override bool IsHandbrakeAction() {
            return true;
        }

        public override int GetPointsToAward() {
            return Tweaks.GetHandbrakeActionPoints();
        }

        private bool m_WaitingToReset;
        private bool m_HavePassedTurningPoint;

        private int m_TurnDirection; // -1 or +1
        private Vector2 m_StartingDirection2d;
    }
}
