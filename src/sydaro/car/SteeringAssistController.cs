using System;
using cynovik;
using cynovik.componentsold;
using cynovik.debug;
using cynovik.math;
using general.math;
using sydaro.track;
using sydaro.debug;
using Vectormath.Aos;

namespace sydaro.car
{
	public class SteeringAssistController
	{
		public enum TrackDirection
		{
			TRACKDIRECTION_Forwards,
			TRACKDIRECTION_Backwards
		}

		/**
		 * Constructor
		 * \param raycastCarComponent The RacastCarComponent instance for getting car data.
		 * \param trackPositionComponent The location on the track
		 * \param targetDirection The direction we steer towards
		 */
		public SteeringAssistController(RaycastCarComponent raycastCarComponent, TrackPositionComponent trackPositionComponent, TrackDirection targetDirection)
		{
			m_RaycastCarComponent = raycastCarComponent;
			m_TrackPositionComponent = trackPositionComponent;
			m_CarStatsCalculator = new CarStatsCalculator(raycastCarComponent.GetActor());
			m_LateralOffset = 0.0f;
			m_AdjustmentOffset = 0.0f;
			m_TrackDirection = targetDirection;
		}

		public void Update( Timestep timeStep )
		{

		}

		/**
		 * Calculates steering angle in order to follow the center line
		 * \param timeStepSecs Time step in seconds
		 * \return Online effort needed to stay on the centerline
		 */
		public float SteerTowardsCenterLine( float timeStepSecs )
		{
			if( m_TrackPositionComponent.IsOnTrack() )
			{
				// get the look ahead distance for the track
				float lookAheadMin = Tweaks.GetAiMinLookAheadDistance();
				float lookAheadMax = Tweaks.GetAiMaxLookAheadDistance();
				float carSpeed = m_RaycastCarComponent.GetSpeed();
				// Lerp factor is between 0.0f - 1.0f
				float lerpFactor = 0.0f;

				float maxSpeed = m_CarStatsCalculator.GetMaxSpeed();
				if (maxSpeed > 0.0f)
				{
					// Above max speed the factor exceeds 1, so the look-ahead goes past the max.
					// With min 5, max 20 and half max speed, the look-ahead is 12.5.
					lerpFactor = Math.Abs(carSpeed)/maxSpeed;
				}

				float lookAheadDistance = lookAheadMin + lerpFactor*(lookAheadMax - lookAheadMin);

				bool isForwards = m_TrackDirection == TrackDirection.TRACKDIRECTION_Forwards ? true : false;
				float steerDirection = isForwards ? 1.0f : -1.0f;
				// car speed is negative if going in reverse
				//If car is moving backwards then negate the direction
				if (carSpeed < 0.0f)
				{
					// When reversing, the look-ahead flips so the target stays in the direction of
					// travel.
					steerDirection = -steerDirection;
				}

				// get track position for look ahead distance	
				TrackSplineCoordinate lookAheadCoordinate = new TrackSplineCoordinate(m_TrackPositionComponent.GetSplineCoordinate());

				// set look ahead distance using the direction that car is travelling
				lookAheadCoordinate.SetDistance(lookAheadCoordinate.GetDistance() + (lookAheadDistance * steerDirection));

				// set the coordinates new lateral offset, checking if it's at some edge and pulling him towards lateral offset until it's fixed				
				TrackSplinePointInfo lookAheadSplinePoint = m_TrackPositionComponent.GetPath().GetSplinePointInfo(lookAheadCoordinate);
			
				float borderOffset = 1.25f;
				// The bounds are pulled in by 1.25 on each side but never narrower than -1..1.
				float trackWidthMin = Math.Min(lookAheadSplinePoint.GetTrackWidthMin() + borderOffset, -1.0f);
				float trackWidthMax = Math.Max(lookAheadSplinePoint.GetTrackWidthMax() - borderOffset, 1.0f);
				// The adjustment is added on every call, so a nonzero adjustment keeps shifting
				// the offset until it reaches a bound.
				m_LateralOffset = math.clamp( m_LateralOffset + m_AdjustmentOffset, trackWidthMin, trackWidthMax );

				if( m_LateralOffset < lookAheadSplinePoint.GetRoadWidthMin() )
				{
					// An offset that is inside the track but off the road creeps back at 3 units
					// per second.
					m_LateralOffset += 3.0f  * timeStepSecs;
				}
				else if( m_LateralOffset > lookAheadSplinePoint.GetRoadWidthMax() )
				{
					m_LateralOffset -= 3.0f* timeStepSecs;
				}
				lookAheadCoordinate.SetLateralOffset(m_LateralOffset);

				// The point is looked up again because the lateral offset has just changed.
				lookAheadSplinePoint = m_TrackPositionComponent.GetPath().GetSplinePointInfo(lookAheadCoordinate);
				Vector3 targetPosition = lookAheadSplinePoint.GetPosition();

				if (DebugOptions.GetDrawSteeringTarget())
				{
					LineGraphics.GetLineGraphics().DrawLine(targetPosition - new Vector3(1.0f, 0.0f, 0.0f), targetPosition + new Vector3(1.0f, 0.0f, 0.0f), cynovik.Color.RED);
					LineGraphics.GetLineGraphics().DrawLine(targetPosition - new Vector3(0.0f, 1.0f, 0.0f), targetPosition + new Vector3(0.0f, 1.0f, 0.0f), cynovik.Color.GREEN);
					LineGraphics.GetLineGraphics().DrawLine(targetPosition - new Vector3(0.0f, 0.0f, 1.0f), targetPosition + new Vector3(0.0f, 0.0f, 1.0f), cynovik.Color.BLUE);
				}

				// The tangent is negated with the travel direction so that the car aligns with the
				// way it is moving.
				float trackTowardsCenter = GetAligningSteeringAngle(timeStepSecs, lookAheadSplinePoint.GetTangent() * steerDirection);


				// calculate the steering direction needed to travel in through this hole
				// elipses to target
				float steerTowardsLookAhead = SteerTowardsPoint(timeStepSecs, targetPosition);

				// send steering interpolate between the two
				float currentMargin = m_TrackPositionComponent.GetSplineCoordinate().GetLateralOffset() - m_LateralOffset;
				// The blend reaches 1 once the car is a full unit away from the target offset, and
				// shifts weight between the tangent alignment and steering at the point.
				float blend = math.clamp( (float)Math.Abs(currentMargin), 0.0f, 1.0f );
				return MathUtilities.Lerp( blend, trackTowardsCenter, steerTowardsLookAhead );
			}
			return 0.0f;
		}

		public float SteerTowardsPoint( float timeStepSecs, Vector3 point )
		{
			Vector3 vehicleWorldPos = (m_TrackPositionComponent.GetActorUnsafe().GetTransformComponent().GetWorldTransform().getTranslation() );
			Vector3 directionToTarget = Vector3.normalize( (point - vehicleWorldPos) );

			if (DebugOptions.GetDrawSteeringTarget())
			{
				LineGraphics.GetLineGraphics().DrawArrow(vehicleWorldPos, point, cynovik.Color.MAGENTA);
			}
			return GetAligningSteeringAngle( timeStepSecs, directionToTarget );
		}

		public float GetAligningSteeringAngle( float timeStepSecs, Vector3 targetDirection )
		{
			Vector3 carForwardsDirection;
			float forwardDirectionAngle;

			Vector4 forwardsCol = m_TrackPositionComponent.GetActorUnsafe().GetTransformComponent().GetWorldTransform().mCol2;
			carForwardsDirection = -forwardsCol.getXYZ();
			// Only X and Z are compared, so height differences do not affect steering.
			forwardDirectionAngle = MathUtilities.GetSignedAngle(new Vector2(targetDirection.mX, targetDirection.mZ),
				                                           			 new Vector2(carForwardsDirection.mX, carForwardsDirection.mZ));
			return GetAligningSteeringAngle( timeStepSecs, forwardDirectionAngle );
		}

		public float GetAligningSteeringAngle( float timeStepSecs, float alignAngle)
		{
			// don't move if there is no speed
			float carSpeed = m_RaycastCarComponent.GetSpeed();
			// This also keeps the turning radius below from dividing by zero.
			if( carSpeed == 0.0f || alignAngle == 0.0f )
			{
				return 0.0f;
			}
			// The turning radius is the distance covered this step divided by the angle. For
			// example, speed 20, step 0.05 and angle 0.1 give 10; a wheelbase of 2.5 then gives
			// asin(0.25), about 0.25 rad, before the steering limit.
			float rotationRadiusMeters = carSpeed * timeStepSecs/alignAngle;
			float wheelBase = m_RaycastCarComponent.GetWheelBaseLength();
			float maxSteeringAngle = m_RaycastCarComponent.GetMaxTyreForceSteeringAngle();

			// The clamp keeps Asin within its domain for tight radii.
			float rotationParameter = math.clamp( wheelBase/rotationRadiusMeters, -1.0f, 1.0f );
			float steeringAngle = math.clamp( (float)Math.Asin( rotationParameter ), -maxSteeringAngle, maxSteeringAngle );
			return steeringAngle;
		}
			
		public void SetLateralOffset(float offset)
		{
			m_LateralOffset = offset;
		}

		public float GetLateralOffset()
		{
			return m_LateralOffset;
		}

		public void SetAdjustmentOffset(float offset)
		{
					m_AdjustmentOffset = offset;
		}

		public float GetAdjustmentOffset()
		{
					return m_AdjustmentOffset;
		}

		public void SetTrackDirection(TrackDirection direction)
		{
			m_TrackDirection = direction;
		}

		public TrackDirection GetTrackDirection()
		{
			return m_TrackDirection;
		}

		private RaycastCarComponent m_RaycastCarComponent;
		private TrackPositionComponent m_TrackPositionComponent;
		private CarStatsCalculator m_CarStatsCalculator;

		// Lateral offset to the look ahead point, initial value to the driver's lane
		private float m_LateralOffset;
		// Used to drive the driver to one side of the lane when overtaking is needed
		private float m_AdjustmentOffset; 
		// Direction the car wants to travel at
		private TrackDirection m_TrackDirection;
	}//SteeringAssistController
}//namespace
