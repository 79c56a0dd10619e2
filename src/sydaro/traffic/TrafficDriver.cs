/*
 * Moves one traffic car along a track spline under a small state machine. OnSetVehicle fetches the
 * actor's components and must run before SpawnCar, which places the kinematic rigid body at a
 * spline coordinate and picks a lane. Each Move call advances the spline distance from the
 * interpolated speed, wraps it around the path length, and sets the body's position, rotation and
 * velocity directly. The lane sets the target of the interpolated lateral offset. A hit from a
 * dynamic body switches the car to COLLIDED, which hands the body to the physics simulation. From
 * then on, tyre impulses steer it and its track position is read back from its transform. OnUpdate
 * keeps a playing horn sound attached to the car.
 */
using System;
using System.Collections.Generic;

using bullet;
using Vectormath.Aos;

using sydaro.track;
using cynovik.componentsold;
using cynovik.componentsold.transforms;
using cynovik.componentsold.m3g;
using cynovik.math;
using cynovik.physics;
using general.math;

using sydaro.car;
using sydaro.physics;
using sydaro.debug;
using sydaro.sound;

namespace sydaro.traffic
{
    public class TrafficDriver : Driver
    {
        // Public
        public enum CarState
        {
            /// <summary>
            /// Only DRIVING, AVOIDING and BRAKING follow the spline in Move. DESTROYED falls back
            /// to READYTOSPAWN on the next Move.
            /// </summary>
            CARSTATE_NONE = 0,
            CARSTATE_READYTOSPAWN,
            CARSTATE_DRIVING,
            CARSTATE_BRAKING,
            CARSTATE_AVOIDING,
            CARSTATE_COLLIDED,
            CARSTATE_DESTROYED,
            CARSTATE_COUNT,
        }
        /// <summary>
        /// Column index into the world transform. CalculateLinearVelocity negates this column, so
        /// the car's forward direction is its local negative Z.
        /// </summary>
        public const int ForwardAxis = 2; // Z-axis

        // Private
        private Random m_Random = new Random();

        public TrafficDriver() {
            m_Transform = null;
            m_RigidBodyComponent = null;
            m_State = CarState.CARSTATE_NONE;
            m_Direction = TrackCarDirection.CarDirection.DIRECTION_NONE;
            m_CarRadius = 0;
            m_TrackFollowerComponent = null;
            m_WheelComponents = new List<TrafficDriverWheelComponent>();
            // The interpolated speed ramps toward a target at a set rate. Its current value drives
            // both spline advance and body velocity.
            m_CurrentSpeed = new Interpolated(0.0f);
            m_SecondsLookAhead = 0.0f;
            // The interpolated lateral offset on the spline. Lanes and swerving move its target,
            // and Move writes its current value into the spline coordinate.
            m_CurrentOffset = new Interpolated(0.0f);
            m_PlayerCarDirection = TrackCarDirection.CarDirection.DIRECTION_NONE;
            m_VehicleInputStateComponent = null;
            m_TrafficDescriptionComponent = null;
            m_CurrentTrafficLaneComponent = null;
            m_CachedPathNodeComponent = null;
            m_Chassis = null;
            m_Enabled = true;
            m_HornSound = null;
        }
        /// <summary>
        /// Releases the shadow and rigid body components and clears their references before the
        /// base class tears down.
        /// </summary>
        public override void Destructor() {
            if (m_ShadowComponent != null)
                m_ShadowComponent.Destructor();
            m_ShadowComponent = null;

            if (m_RigidBodyComponent != null)
                m_RigidBodyComponent.Destructor();
            m_RigidBodyComponent = null;

            base.Destructor();
        }

        public PathComponent GetCurrentPath() {
            return GetTrackPositionComponent().GetPath();
        }
        public float GetCurrentSpeed() {
            return m_CurrentSpeed.GetCurrentValue();
        }
        public TrackCarDirection.CarDirection GetDirection() {
            return m_Direction;
        }
        public float GetPathDistance() {
            return GetTrackPositionComponent().GetSplineCoordinate().GetDistance();
        }
        public float GetOffset() {
            return GetTrackPositionComponent().GetSplineCoordinate().GetLateralOffset();
        }
        public float GetRadius() {
            return m_TrafficDescriptionComponent.GetRadius();
        }
        public float GetSecondsToLookAhead() {
            return m_SecondsLookAhead;
        }
        /// <summary>
        /// Picks the same-direction speed when the directions match, otherwise the
        /// opposite-direction speed, both multiplied by the global car speed scale. Two
        /// DIRECTION_NONE values count as matching.
        /// </summary>
        public static float GetSpeedForDirection(TrackCarDirection.CarDirection trafficCarDirection, TrackCarDirection.CarDirection playerCarDirection) {
            if(trafficCarDirection == playerCarDirection) {
                return Tweaks.GetTrafficSameDirectionSpeed() * Tweaks.GetCarSpeedScale();
            } else {
                return Tweaks.GetTrafficOppositeDirectionSpeed() * Tweaks.GetCarSpeedScale();
            }
        }
        public float GetSplineIncrement(cynovik.Timestep timestep) {
            // Speed is divided by 3.6 and scaled by the step length. For example, 72 gives 20 per
            // second, so a 0.5 s step advances 10 along the spline.
            float splineDistIncrement = m_CurrentSpeed.GetCurrentValue() / 3.6f * timestep.GetSeconds();
            // Backward cars run down the spline, so the increment is negated.
            if (m_Direction == sydaro.track.TrackCarDirection.CarDirection.DIRECTION_BACKWARD)
            {
                splineDistIncrement = -splineDistIncrement;
            }
            return splineDistIncrement;
        }
        public CarState GetState() {
            return m_State;
        }
        public TrafficDescriptionComponent GetTrafficDescriptionComponent() {
            return m_TrafficDescriptionComponent;
        }
        public void SetCurrentPath(PathComponent newPath) {
            GetTrackPositionComponent().SetPath(newPath);
        }
        public void SetPlayerCarDirection(sydaro.track.TrackCarDirection.CarDirection playerCarDirection) {
            m_PlayerCarDirection = playerCarDirection;
        }
        public void SetSecondsToLookAhead(float secondsLookAhead) {
            m_SecondsLookAhead = secondsLookAhead;
        }
        public void SetSpeed(float speed, float rateOfChange) {
            // Setting value and target together makes the change immediate. SetTargetSpeed instead
            // keeps the current value and ramps at the given rate.
            m_CurrentSpeed.SetValue(speed);
            m_CurrentSpeed.SetTarget(speed);
            m_CurrentSpeed.SetRateOfChange(rateOfChange);
        }
        public void SetTargetSpeed(float speed, float rateOfChange) {
            m_CurrentSpeed.SetTarget(speed); 
            m_CurrentSpeed.SetRateOfChange(rateOfChange);
        }
        public void SetVisible(bool visible) {
            // Needs OnSetVehicle to have run first, because the chassis and shadow references are
            // only filled there.
            m_Chassis.SetVisible(visible);
            foreach(TrafficDriverWheelComponent wheelComp in m_WheelComponents) {
                wheelComp.GetMesh().SetVisible(visible);
            }
            m_ShadowComponent.GetMeshComponent().SetVisible(visible);
            if(!visible) {
                m_ShadowComponent.Deactivate();
            } else {
                m_ShadowComponent.Activate();
            }
        }
        public void SetEnabled(bool enabled) {
            m_Enabled = enabled;
            // Only disabling is pushed to the vehicle actor. The actor is enabled again by a
            // transition into DRIVING.
            if(!m_Enabled) {
                m_VehicleActor.SetEnabled(enabled);
            }
        }
        public override bool IsEnabled() {
            return m_Enabled;
        }
        public void SpawnCar(TrackSplineCoordinate spawningSplineCoord, TrackCarDirection.CarDirection direction) {
            // A fresh coordinate is built from the spawn point's distance and offset, so later
            // updates do not modify the caller's coordinate.
            TrackSplineCoordinate splineCoordinate = new TrackSplineCoordinate(spawningSplineCoord.GetDistance(), spawningSplineCoord.GetLateralOffset());
            m_Direction = direction;

            // Entering DRIVING enables the actor. This has no effect if the car is already in
            // DRIVING, because StateTransition ignores repeated states.
            StateTransition(TrafficDriver.CarState.CARSTATE_DRIVING);
            m_RigidBodyComponent.EnableKinematic();

            GetTrackPositionComponent().UpdateFromSplineCoordinate(splineCoordinate);

            TrackSplinePointInfo splinePointInfo = GetTrackPositionComponent().GetSplinePointInfo();
            Vector3 updatedPos = new Vector3(splinePointInfo.GetPosition());
            // The spawn height is 0.35 above the spline point. Move uses the chassis rest height
            // instead once the car is driving.
            updatedPos.mY += 0.35f;
            m_RigidBodyComponent.SetPosition(updatedPos);

            // Uses the path node just resolved by UpdateFromSplineCoordinate. With no lanes for
            // this direction the lane stays null, and the offset then keeps its spawn value.
            GetRandomTrafficLaneFromCurrentPathNode(ref m_CurrentTrafficLaneComponent);

            m_RigidBodyComponent.SetCollisionCallback(OnCollision);

            // Value and target both start at the spawn offset so the car does not drift sideways
            // on its first frames. Lateral changes later ramp at 6 per second of timestep.
            m_CurrentOffset.SetValue(spawningSplineCoord.GetLateralOffset());
            m_CurrentOffset.SetTarget(spawningSplineCoord.GetLateralOffset());
            m_CurrentOffset.SetRateOfChange(6.0f);

            m_ShadowComponent.ResetInAirOrientation();
            // Seeds the physics step transform from the actor's current world transform after the
            // body has been positioned.
            m_RigidBodyComponent.SetInitialPhysicsStepTransform(m_VehicleActor.GetTransformComponent().GetWorldTransform());
        }
        /// <summary>
        /// Side effects run only when the state changes, and m_State is written after them.
        /// Re-entering BRAKING, for example, does not restart the horn.
        /// </summary>
        public void StateTransition(CarState newState) {
            if(newState != m_State) {
                switch(newState) {
                    case CarState.CARSTATE_COLLIDED:
                        // A collided car becomes a dynamic body with collision mask 63. Its
                        // callback is removed so further contacts do not call OnCollision again,
                        // and linear damping is set to 0.4.
                        m_RigidBodyComponent.DisableKinematic();
                        m_RigidBodyComponent.SetCollisionMask(63);
                        m_RigidBodyComponent.RemoveCollisionCallback();
                        m_RigidBodyComponent.SetDamping(0.4f, 0);
                        break;
                    case CarState.CARSTATE_DESTROYED:
                        m_RigidBodyComponent.EnableKinematic();
                        // A destroyed car goes back to kinematic with the same mask of 6 that
                        // OnSetVehicle uses, and its actor is disabled.
                        m_RigidBodyComponent.SetCollisionMask(6);
                        m_VehicleActor.SetEnabled(false);
                        break;
                    case CarState.CARSTATE_READYTOSPAWN:
                        m_VehicleActor.SetEnabled(false);
                        break;
                    case CarState.CARSTATE_DRIVING:
                        m_VehicleActor.SetEnabled(true);
                        break;
                    case CarState.CARSTATE_BRAKING:
                        // The horn starts at the car's world position. OnUpdate then moves it with
                        // the car until it stops playing.
                        m_HornSound = new Sound("effects/traffic/horn", BulletConversion.AosToBullet(m_Transform.GetWorldPosition()));
                        m_HornSound.Start();
                        // Ramps the target speed to zero at 22.5. Move does not re-target while
                        // BRAKING, so the car comes to a stop.
                        SetTargetSpeed(0.0f, 22.5f);
                        break;
                    case CarState.CARSTATE_AVOIDING:
                        SetTargetSpeed(0.0f, 22.5f);
                        // Avoiding brakes the same way and also moves the lateral offset target
                        // sideways.
                        SwerveCar();
                        break;
                }
                m_State = newState;
            }
        }
        /// <summary>
        /// Set the target of lateral offset spline coordinate from lane change (to simulate swerving).
        /// The swerving direction is 50/50 either left or right.
        /// </summary>
        public void SwerveCar()
        {
            int direction = m_Random.Next(2);
            float laneChange = m_CurrentOffset.GetCurrentValue();
            // Each branch moves 4 toward the chosen side unless that would pass roughly ±5, in
            // which case it moves 4 the other way. For example, offset 2 becomes -2 or 6, and
            // offset 7 becomes 3 on the increase branch.
            if(direction != 0)
            {
                if (laneChange > -5)
                {
                    laneChange -= 4;
                }
                else
                {
                    laneChange += 4;
                }
            }
            else
            {
                if (laneChange < 5)
                {
                    laneChange += 4;
                }
                else
                {
                    laneChange -= 4;
                }
            }
            m_CurrentOffset.SetTarget(laneChange);
        }
        public override void OnCollision(sydaro.physics.RigidBodyComponent otherColObj) {
            // Static and kinematic bodies are ignored, so two kinematic traffic cars do not
            // trigger each other. The velocity is set after the switch to dynamic so the car keeps
            // its spline speed.
            if (!otherColObj.IsStaticOrKinematic())
            {
                StateTransition(CarState.CARSTATE_COLLIDED);
                CalculateLinearVelocity();
            }
        }
        /// <summary>
        /// Wraps the queried distance once into the path length, then passes only if both the
        /// distance gap and the offset gap are below the summed radii. For example, with length
        /// 1000, a query at 1010 becomes 10. Own distance 8 with radii 2+1 gives 2 &lt; 3, so the
        /// distance test passes.
        /// </summary>
        public bool IsCollidingWithCar(float splineDistance, float splineOffset, float otherRadius) {
            if (GetTrackPositionComponent().GetPath() != null)
            {
                float totalTrackDistance = GetTrackPositionComponent().GetPath().GetTotalTrackDistance();
                if (splineDistance > totalTrackDistance)
                {
                    splineDistance -= totalTrackDistance;
                }
                else if (splineDistance < 0)
                {
                    splineDistance += totalTrackDistance;
                }
            }

            TrackSplineCoordinate splineCoordinate = GetTrackPositionComponent().GetSplineCoordinate();
            if (MathUtilities.Abs(splineCoordinate.GetDistance() - splineDistance) < (GetRadius() + otherRadius))
            {
                if (MathUtilities.Abs(GetTrackPositionComponent().GetSplineCoordinate().GetLateralOffset() - splineOffset) < (GetRadius() + otherRadius))
                {
                        return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Same square overlap test for two arbitrary positions. Both distances are wrapped once,
        /// and the caller supplies the summed radius.
        /// </summary>
        public static bool IsCollidingWithCar(PathComponent pathComponent, float splineDistanceA, float splineOffsetA, float splineDistanceB, float splineOffsetB, float sumR) {
           if(pathComponent != null) {
               float totalTrackDistance = pathComponent.GetTotalTrackDistance();
                if (splineDistanceA > totalTrackDistance)
                {
                    splineDistanceA -= totalTrackDistance;
                }
                else if (splineDistanceA < 0)
                {
                    splineDistanceA += totalTrackDistance;
                }
                if (splineDistanceB > totalTrackDistance)
                {
                    splineDistanceB -= totalTrackDistance;
                }
                else if (splineDistanceB < 0)
                {
                    splineDistanceB += totalTrackDistance;
                }
           }
           if(MathUtilities.Abs(splineDistanceB - splineDistanceA) < (sumR))
           {
               if(MathUtilities.Abs(splineOffsetB - splineOffsetA) < (sumR))
               {
                   return true;
               }
           }
           return false;
        }
        public bool IsDestroyable() {
            // True in the four states that follow the spline or have collided. NONE, READYTOSPAWN
            // and DESTROYED give false.
            return (m_State == CarState.CARSTATE_DRIVING ||
                    m_State == CarState.CARSTATE_COLLIDED ||
                    m_State == CarState.CARSTATE_AVOIDING ||
                    m_State == CarState.CARSTATE_BRAKING);
        }
        public bool IsSpawned() {
            return (m_State == CarState.CARSTATE_DRIVING ||
                    m_State == CarState.CARSTATE_COLLIDED ||
                    m_State == CarState.CARSTATE_AVOIDING ||
                    m_State == CarState.CARSTATE_BRAKING);
        }
        public void UpdateTargetSpeed() {
            // Re-targets to the direction-dependent speed at rate 12.5. Move calls this each frame
            // while throttle is positive.
            float speedForDirection = GetSpeedForDirection(m_Direction, m_PlayerCarDirection);
            m_CurrentSpeed.SetTarget(speedForDirection);
            m_CurrentSpeed.SetRateOfChange(12.5f);
        }
        public void CalculateLinearVelocity() {
            // The velocity points along the negated forward column at 0.9 of speed/3.6. For
            // example, speed 72 gives 18 along local negative Z.
            m_RigidBodyComponent.SetLinearVelocity(-m_Transform.GetWorldTransform()[ForwardAxis].getXYZ() * 0.9f * GetCurrentSpeed() / 3.6f);
        }
        public sydaro.physics.RigidBodyComponent GetRigidBodyComponent() {
            return m_RigidBodyComponent;
        }
		public TransformComponent GetTransformComponent() {
            return m_Transform;
        }
        public override float GetSpeed() {
            // m_Speed is measured at the end of Move from the body's velocity, not from the
            // interpolated spline speed.
            return m_Speed;
        }
        public override float GetScaledSpeed() {
            // Divides out the car speed scale that GetSpeedForDirection multiplied in.
            return m_Speed / Tweaks.GetCarSpeedScale();
        }
        public void Move(cynovik.Timestep timestep) {
            // Only these three states are driven along the spline. A COLLIDED car is left to
            // physics.
            if(m_State == CarState.CARSTATE_DRIVING ||
                m_State == CarState.CARSTATE_AVOIDING ||
                m_State == CarState.CARSTATE_BRAKING) {
                // Speed
                if(GetThrottlePosition() > 0 &&
                    m_State != CarState.CARSTATE_BRAKING) {
                    // In BRAKING the target stays at zero even while throttle is applied.
                    UpdateTargetSpeed();
                }
                TrackSplineCoordinate sc = GetTrackPositionComponent().GetSplineCoordinate();
                // Both interpolators are stepped before the increment is read, so this frame's
                // distance uses the updated speed.
                m_CurrentSpeed.Update(timestep);
                m_CurrentOffset.Update(timestep);
                float splineDistIncrement = GetSplineIncrement(timestep);
                TrackSplineCoordinate newSC = new TrackSplineCoordinate(sc.GetDistance(), sc.GetLateralOffset());
                newSC.SetDistance(newSC.GetDistance() + splineDistIncrement);
                newSC.SetLateralOffset(m_CurrentOffset.GetCurrentValue());
                // clamp position
                if(newSC.GetDistance() < 0) {
                    newSC.SetDistance(newSC.GetDistance() + GetTrackPositionComponent().GetPath().GetTotalTrackDistance());
                } else if (newSC.GetDistance() > GetTrackPositionComponent().GetPath().GetTotalTrackDistance()) {
                    newSC.SetDistance(newSC.GetDistance() - GetTrackPositionComponent().GetPath().GetTotalTrackDistance());
                }

                foreach(TrafficDriverWheelComponent wheelComp in m_WheelComponents) {
                    // Wheels spin by the signed increment, so backward cars turn their wheels the
                    // other way.
                    wheelComp.UpdateRotation(splineDistIncrement);
                }
                // See where we end up before setting, as we might need to go to another section
                GetTrackPositionComponent().UpdateFromSplineCoordinate(newSC);

                TrackSplinePointInfo splinePointInfo = GetTrackPositionComponent().GetSplinePointInfo();

                #region Position

                Vector3 updatedPos = new Vector3(splinePointInfo.GetPosition());

                // Runs after the new position is resolved. It compares the resulting path node
                // with the one cached at the end of the previous Move to detect entering a new
                // node.
                UpdateTrafficLane();

                // The body sits at the chassis rest height above the spline point.
                updatedPos.mY += m_TrafficDescriptionComponent.GetChassisRestHeight();
                m_RigidBodyComponent.SetPosition(updatedPos);

                #endregion

                #region Orientation

                Vector3 normal = splinePointInfo.GetNormal();
                Vector3 tangent = splinePointInfo.GetTangent();

                Vector3 offset = new Vector3(0.02f,0.02f,-0.02f); // avoid rotation singularities.
                Vector3 perp = Vector3.cross(normal, tangent);
                Matrix3 rotationMatrix;

                // Matrix columns are the normal, normal×tangent and the negated tangent, which
                // makes local negative Z point along the spline. Backward cars flip the normal and
                // tangent to face the other way.
                if(m_Direction == sydaro.track.TrackCarDirection.CarDirection.DIRECTION_BACKWARD)
                {
                    rotationMatrix = new Matrix3(-normal, perp, tangent + offset);
                }
                else
                {
                    rotationMatrix = new Matrix3(normal, perp, -tangent + offset);
                }

                // Special case for avoid, we want to yaw the car inwards as it moves towards its swerve direction.
                if(m_State == CarState.CARSTATE_AVOIDING &&
                    (newSC.GetLateralOffset() - sc.GetLateralOffset()) != 0) {
                    // Both vectors are in spline space, with X along the distance and Z along the
                    // lateral offset.
                    Vector3 lateralOffsetDirectionVector = new Vector3(1.0f, 0.0f, 0.0f); // This is the vector of a car facing straight ahead in the spline coord world
                    Vector3 carMovementDirectionVector = new Vector3(
                        newSC.GetDistance() - sc.GetDistance(),
                        0.0f,
                        newSC.GetLateralOffset() - sc.GetLateralOffset());                    // This is the vector from the last spline coord to the new spline coord
                    carMovementDirectionVector = Vector3.normalize(carMovementDirectionVector);
                    // After normalising, both lengths are 1, so the angle is acos of the X
                    // component. For example, a delta of (3, 4) normalises to (0.6, 0, 0.8),
                    // giving about 0.93 rad. A negative lateral change flips the sign.
                    float angle = (float)Math.Acos(Vector3.dot(lateralOffsetDirectionVector, carMovementDirectionVector) / (Vector3.length(lateralOffsetDirectionVector) * Vector3.length(carMovementDirectionVector)));
                    if(carMovementDirectionVector.mZ < 0)
                        angle = -angle;

                    if(angle != 0) {
                        Matrix3 swerveAngleMatrix = Matrix3.rotationY(angle);
                        // Right-multiplying applies the yaw about the car's own Y axis.
                        rotationMatrix = rotationMatrix * swerveAngleMatrix;
                    }
                }

                Quat rotationQuat = new Quat(rotationMatrix);
                m_RigidBodyComponent.SetRotation(rotationQuat);

                #endregion

                // The body is kinematic here, but setting its velocity makes the m_Speed reading
                // below reflect the spline speed.
                CalculateLinearVelocity();
                // Cached for the next UpdateTrafficLane comparison.
                m_CachedPathNodeComponent = GetTrackPositionComponent().GetPathNodeComponent();
            }
            else if(m_State == TrafficDriver.CarState.CARSTATE_DESTROYED)
            {
                // A destroyed car is returned to the spawnable state one Move after its
                // destruction.
                StateTransition(TrafficDriver.CarState.CARSTATE_READYTOSPAWN);
            }

            if(m_State == CarState.CARSTATE_COLLIDED ||
                    m_State == CarState.CARSTATE_AVOIDING) {
                // Tyre impulses act on the physics-driven body. The track position is then derived
                // from where the body actually is, rather than from the spline coordinate.
                ApplyTyreImpulse();
                GetTrackPositionComponent().UpdateFromTransformComponent();
                m_TrackFollowerComponent.Update();
            }

            Vector3 localVelocity = new Vector3(m_Transform.InverseTransformDirection(m_RigidBodyComponent.GetLinearVelocity()));
            // Forward is local negative Z, so negating Z gives a positive speed when moving
            // forward.
            m_Speed = -localVelocity.mZ;
        }
        public override bool IsTraffic() {
            return true;
        }
        public void MoveAlongSpline(float distance) {
            // Unlike Move, this does not wrap the distance around the path length.
            TrackSplineCoordinate sp = new TrackSplineCoordinate(GetTrackPositionComponent().GetSplineCoordinate());
            sp.SetDistance(sp.GetDistance() + distance);
            GetTrackPositionComponent().UpdateFromSplineCoordinate(sp);
        }

        protected override void OnSetTrackComponent() {
            GetTrackPositionComponent().SetTrackComponent(m_TrackComponent);
        }
        protected override void OnSetVehicle() {
            // Fetches all components the driver uses. It must precede SpawnCar and SetVisible.
            m_Transform = m_VehicleActor.GetTransformComponent();

            m_RigidBodyComponent = m_VehicleActor.GetComponent<sydaro.physics.RigidBodyComponent>(sydaro.physics.RigidBodyComponent.Type());
            // Mass 600 applies once the body turns dynamic after a collision.
            m_RigidBodyComponent.SetMass(600);

            SetTrackPositionComponent(m_VehicleActor.GetComponent<TrackPositionComponent>(TrackPositionComponent.Type()));
            m_TrackFollowerComponent = m_VehicleActor.GetComponent<TrackFollowingComponent>(TrackFollowingComponent.Type());
            m_VehicleInputStateComponent = m_VehicleActor.GetComponent<VehicleInputStateComponent>(VehicleInputStateComponent.Type());
            m_TrafficDescriptionComponent = m_VehicleActor.GetComponent<TrafficDescriptionComponent>(TrafficDescriptionComponent.Type());

            Actor chassis = m_VehicleActor.FindChild("Chassis");
            m_Chassis = chassis.GetComponent<NodeComponent>(NodeComponent.Type());

            m_VehicleActor.GetComponentsInChildren<TrafficDriverWheelComponent>(m_WheelComponents);

            // Shadows
            List<ShadowComponent> shdComponents = new List<ShadowComponent>();
            m_VehicleActor.GetComponentsInChildren<ShadowComponent>(shdComponents);
            if( shdComponents.Count > 0 ) {
                // Only the first shadow found among the children is used. With none,
                // m_ShadowComponent stays null.
                m_ShadowComponent = shdComponents[0];
            }

            // collision groups
            m_RigidBodyComponent.SetCollisionGroup(4);
            // The body joins collision group 4 with mask 6. StateTransition switches the mask to
            // 63 on collision and back to 6 on destruction.
            m_RigidBodyComponent.SetCollisionMask(6);

            // Ends in READYTOSPAWN, which disables the actor until SpawnCar enters DRIVING.
            StateTransition(TrafficDriver.CarState.CARSTATE_READYTOSPAWN);
        }

        protected override void OnUpdate(cynovik.Timestep timestep) {
            if(m_HornSound != null) {
                // A finished horn is dropped so a later BRAKING transition can create a new one.
                if(!m_HornSound.IsPlaying()) {
                    m_HornSound = null;
                    return;
                }

                // Updates the sound's position and velocity each frame, converted to Bullet
                // vectors.
                m_HornSound.Set3DAttributes(
                    BulletConversion.AosToBullet(m_Transform.GetWorldPosition()),
                    BulletConversion.AosToBullet(GetRigidBodyComponent().GetLinearVelocity()),
                    new btVector3(0, 0, 0));
            }
        }

        private float GetThrottlePosition() {
            return m_VehicleInputStateComponent.GetInput(VehicleInputStateComponent.InputType.Throttle);
        }
        private float GetBrakePosition() {
            return m_VehicleInputStateComponent.GetInput(VehicleInputStateComponent.InputType.Brake);
        }

        /// <summary>
        /// Chooses from the forward or reverse lane list of the current node's spline. With
        /// DIRECTION_NONE or no node, the reference is left unchanged and false is returned.
        /// </summary>
        private bool GetRandomTrafficLaneFromCurrentPathNode(ref TrafficLaneComponent trafficLaneFound) {
            PathNodeComponent currentPathNode = GetTrackPositionComponent().GetPathNodeComponent();
            if(currentPathNode != null) {
                if(m_Direction == TrackCarDirection.CarDirection.DIRECTION_FORWARD) {
                    List<TrafficLaneComponent> trafficLanes = currentPathNode.GetSpline().GetForwardTrafficLanes();
                    return GetRandomTrafficLane(trafficLanes, ref trafficLaneFound);
                } else if (m_Direction == TrackCarDirection.CarDirection.DIRECTION_BACKWARD) {
                    List<TrafficLaneComponent> trafficLanes = currentPathNode.GetSpline().GetReverseTrafficLanes();
                    return GetRandomTrafficLane(trafficLanes, ref trafficLaneFound);
                }
            }
            return false;
        }

        private bool GetRandomTrafficLane(List<TrafficLaneComponent> trafficLaneCollection, ref TrafficLaneComponent trafficLaneFound) {
            if (trafficLaneCollection.Count > 0) {
                // Uniform random index in [0, Count).
                trafficLaneFound = trafficLaneCollection[m_Random.Next(trafficLaneCollection.Count)];
                return true;
            }
            // An empty list clears the reference. Through UpdateTrafficLane this drops the car's
            // lane, and lane-driven offset updates stop.
            trafficLaneFound = null;
            return false;
        }
        private void UpdateTrafficLane() {
            if(m_CurrentTrafficLaneComponent != null) {
                // A new lane is chosen only on entering a different path node. It comes from the
                // next lanes going forward or the previous lanes going backward.
                if(m_CachedPathNodeComponent != GetTrackPositionComponent().GetPathNodeComponent()) {
                    if(m_Direction == TrackCarDirection.CarDirection.DIRECTION_FORWARD) {
                        List<TrafficLaneComponent> trafficLanes = m_CurrentTrafficLaneComponent.GetNextTrafficLanes();
                        GetRandomTrafficLane(trafficLanes, ref m_CurrentTrafficLaneComponent);
                    } else if(m_Direction == TrackCarDirection.CarDirection.DIRECTION_BACKWARD) {
                        List<TrafficLaneComponent> trafficLanes = m_CurrentTrafficLaneComponent.GetPrevTrafficLanes();
                        GetRandomTrafficLane(trafficLanes, ref m_CurrentTrafficLaneComponent);
                    }
                }

                if(m_CurrentTrafficLaneComponent != null) {
                    // Each frame the offset target follows the lane's lateral offset at the car's
                    // current distance.
                    m_CurrentOffset.SetTarget(m_CurrentTrafficLaneComponent.GetLateralOffset(GetPathDistance()));
                }
            }
        }

        /// <summary>
        /// Columns of the body transform: column 2 negated is facing, column 0 is side, column 1 is
        /// up.
        /// </summary>
        private Vector3 GetFacingDirection() {
            Matrix4 rigidBodyTransform = m_RigidBodyComponent.GetTransform();
            return -rigidBodyTransform.mCol2.getXYZ();
        }

        private Vector3 GetSideDirection() {
            Matrix4 rigidBodyTransform = m_RigidBodyComponent.GetTransform();
            return rigidBodyTransform.mCol0.getXYZ();
        }

        private Vector3 GetUpDirection() {
            Matrix4 rigidBodyTransform = m_RigidBodyComponent.GetTransform();
            return rigidBodyTransform.mCol1.getXYZ();
        }

        /// <summary>
        /// Applies a front and rear sideways impulse from the tyre slip. It does nothing when the
        /// car is off the track or tilted, meaning its up direction is less than 0.8 aligned with
        /// the track up.
        /// </summary>
        private void ApplyTyreImpulse() {
            TrackPositionComponent trackPosition = GetTrackPositionComponent();

            if(trackPosition.IsOnTrack()) {
                TrackSplinePointInfo splinePointInfo = trackPosition.GetSplinePointInfo();

                // The track up vector is the cross product of the normal and the tangent, matching
                // the second column used for orientation in Move.
                Vector3 trackUp = Vector3.cross(splinePointInfo.GetNormal(), splinePointInfo.GetTangent());
                Vector3 upDirection = GetUpDirection();
                float dot = Vector3.dot(upDirection, trackUp);
                if(dot < 0.8f) {
                    // don't apply when car is upside down
                    return;
                }
                Vector3 facingDirection = GetFacingDirection();

                // Front tyre
                Vector3 facingDirectionOnTrack = Vector3.normalize(MathUtilities.ProjectVectorOnToPlane(facingDirection, trackUp));
                // The tyres sit 1.8 ahead of and behind the body centre. The front one gets a
                // fixed 10 degrees of steering, the rear one none.
                Vector3 tyreOffset = facingDirection * 1.8f;
                Vector3 impulse = CalculateTyreImpulse(facingDirectionOnTrack, trackUp, tyreOffset, 10.0f);
                m_RigidBodyComponent.ApplyLocalImpulse(impulse, tyreOffset, false);
                // rear tyre
                impulse = CalculateTyreImpulse(facingDirectionOnTrack, trackUp, -tyreOffset);
                m_RigidBodyComponent.ApplyLocalImpulse(impulse, -tyreOffset, false);
            }
        }

        private Vector3 CalculateTyreImpulse(Vector3 facingDirectionOnTrack, Vector3 trackUpDirection, Vector3 wheelOffset) {
            return CalculateTyreImpulse(facingDirectionOnTrack, trackUpDirection, wheelOffset, 0);
        }

        /// <summary>
        /// Projects the wheel point's velocity onto the track plane and takes the signed slip angle
        /// in degrees between facing and velocity, plus the steering. The ratio to the maximum slip
        /// angle, clamped to ±1, scales the maximum impulse along the side direction. For example,
        /// 5° of slip with a 10° maximum gives half the maximum impulse.
        /// </summary>
        private Vector3 CalculateTyreImpulse(Vector3 facingDirectionOnTrack, Vector3 trackUpDirection, Vector3 wheelOffset, float steeringAngle) {
            // Sideways Slip
            Vector3 pointVelocity = m_RigidBodyComponent.GetLocalPointVelocity(wheelOffset);
            Vector3 velocityOnTrack = pointVelocity - Vector3.dot(pointVelocity, trackUpDirection) * trackUpDirection;

            float sqrLength = Vector3.lengthSqr(velocityOnTrack);
            float sqrMinSpeed = Tweaks.GetTrafficTyrePhysicsMinSpeed();
            // The minimum speed is squared so it can be compared with lengthSqr without a square
            // root.
            sqrMinSpeed *= sqrMinSpeed;
            if(sqrLength < sqrMinSpeed) {
                return new Vector3(0);
            }

            Vector3 velocityDirectionOnTrack = Vector3.normalize(velocityOnTrack);

            float angleSign = 1;
            Vector3 dir = facingDirectionOnTrack;
            if(Vector3.dot(dir, velocityDirectionOnTrack) < 0) {
                // if dir is facing back away from velocity, flip around since we 
                // want to consider slip in car coordinate space, not forwards!
                dir = -dir;
                angleSign = -1;
            }
            // Clamping keeps the acos input in range when rounding pushes the dot product slightly
            // past ±1.
            float slipAngle = math.degrees((float)Math.Acos(math.clamp(Vector3.dot(dir, velocityDirectionOnTrack), -1.0f, 1.0f)));
            // The sign comes from which side of the facing direction the velocity lies on around
            // the track up vector.
            angleSign *= math.sign(Vector3.dot(Vector3.cross(dir, velocityDirectionOnTrack), trackUpDirection));
            slipAngle *= angleSign;
            slipAngle += steeringAngle;

            float maxImpulseSlipAngle = Tweaks.GetTrafficMaxTyreImpulseSlipAngle();
            float maxImpulse = Tweaks.GetTrafficMaxTyreImpulse();
            float impulseMagnitude = math.clamp(slipAngle / maxImpulseSlipAngle, -1.0f, 1.0f) * maxImpulse;

            return GetSideDirection() * impulseMagnitude;
        }

        private sydaro.physics.RigidBodyComponent m_RigidBodyComponent;
        private sydaro.car.ShadowComponent m_ShadowComponent;
        private TransformComponent m_Transform;
        /// <summary>
        /// The path node at the end of the last spline-driven Move, used to detect node changes.
        /// </summary>
        private sydaro.track.PathNodeComponent m_CachedPathNodeComponent;
        private sydaro.track.TrackCarDirection.CarDirection m_Direction;
        private sydaro.track.TrackFollowingComponent m_TrackFollowerComponent;
        private sydaro.track.TrackCarDirection.CarDirection m_PlayerCarDirection;
        /// <summary>
        /// The lane the car follows. It is null when no lane was available.
        /// </summary>
        private sydaro.track.TrafficLaneComponent m_CurrentTrafficLaneComponent;
        private TrafficDescriptionComponent m_TrafficDescriptionComponent;
        private VehicleInputStateComponent m_VehicleInputStateComponent;
        private List<TrafficDriverWheelComponent> m_WheelComponents;
        private CarState m_State;
        private float m_CarRadius;
        private float m_SecondsLookAhead;
        private Interpolated m_CurrentSpeed;
        private Interpolated m_CurrentOffset;
        private NodeComponent m_Chassis;
        private bool m_Enabled;
        /// <summary>
        /// Non-null only while a horn started by BRAKING is playing.
        /// </summary>
        private Sound m_HornSound;
    }
}
