using System;

using Vectormath.Aos;

using cynovik;
using cynovik.componentsold.transforms;
using sydaro.track;

namespace sydaro.cameras
{
    // A camera that rides along the track spline at a set height, keeping pace with its
    // target (plus a relative track-space velocity) and looking at it
    public class TrackPositionCameraController : CameraController
    {
        /// <summary>
        /// All fields are set here, so a controller used before any setter has no path, target or
        /// track and does nothing.
        /// </summary>
        public TrackPositionCameraController()
        {
            m_TrackComponent = null;
            m_Target = null;
            m_Path = null;
            m_Coordinate = new TrackSplineCoordinate(0.0f, 0.0f);
            m_RelativeVelocity = 0.0f;
            m_VelocityLerp = 1.0f;
            m_Velocity = 0.0f;
            m_Height = 0.0f;
            m_FovAdjuster = false;
            m_SnapToAvoidCars = false;
            m_MaxDistanceForFollowingTarget = 0.0f;
            m_HasTargetDistance = false;
            m_TargetDistance = 0.0f;
        }

        public void SetTrackComponent(TrackComponent trackComponent) { m_TrackComponent = trackComponent; }
        public void SetTarget(TransformComponent target) { m_Target = target; }
        public void SetHeight(float height) { m_Height = height; }
        public void SetFovAdjuster(bool fovAdjuster) { m_FovAdjuster = fovAdjuster; }
        public void SetSnapToAvoidCars(bool snapToAvoidCars) { m_SnapToAvoidCars = snapToAvoidCars; }
        public void SetMaxDistanceForFollowingTarget(float distance) { m_MaxDistanceForFollowingTarget = distance; }

        // velocity: metres a second along the track relative to the target, lerp: how fast the camera takes it up (0..1)
        public void SetTrackSpaceVelocity(float velocity, float lerp)
        {
            m_RelativeVelocity = velocity;
            m_VelocityLerp = lerp;
        }

        public void SetTrackPosition(TrackSplineCoordinate coordinate, PathComponent path)
        {
            // A new coordinate instance, so the distance steps in OnUpdate never move the caller's
            // object.
            m_Coordinate = new TrackSplineCoordinate(coordinate);
            m_Path = path;
            UpdateTransform();
        }

        public void InitPosition()
        {
            m_Velocity = 0.0f;
            // Clearing the stored target distance makes the next update read a target speed of 0,
            // instead of taking the jump since the last sample as speed.
            m_HasTargetDistance = false;
            UpdateTransform();
        }

        public override void OnUpdate(Timestep timestep)
        {
            float seconds = timestep.GetSeconds();
            // A zero or negative step returns before the division by seconds below. Without a
            // path, target or track there is nothing to measure.
            if (m_Path == null || m_Target == null || m_TrackComponent == null || seconds <= 0.0f)
            {
                return;
            }

            // Track speed of the target
            float targetDistance = m_Path.MapMainPathToCurrentPath(m_TrackComponent.GetSplineCoordinate(m_Target.GetWorldPosition()).GetDistance());
            // Target speed along the track, from the change in its mapped distance: 10 m in 0.5 s
            // gives 20 m/s. The first sample after InitPosition has nothing to difference against
            // and counts as 0.
            float targetSpeed = m_HasTargetDistance ? (targetDistance - m_TargetDistance) / seconds : 0.0f;
            m_TargetDistance = targetDistance;
            m_HasTargetDistance = true;

            // A limit of zero or less means always follow. Otherwise, once the gap along the track
            // reaches the limit, the desired velocity drops to 0 and the camera eases to a stop.
            bool following = m_MaxDistanceForFollowingTarget <= 0.0f
                             || Math.Abs(targetDistance - m_Coordinate.GetDistance()) < m_MaxDistanceForFollowingTarget;
            float desiredVelocity = following ? targetSpeed + m_RelativeVelocity : 0.0f;
            // The blend runs per frame, not per second, and the factor is capped at 1. With lerp
            // 0.25, going from 0 toward 20 gives 5, then 8.75.
            m_Velocity += (desiredVelocity - m_Velocity) * Math.Min(1.0f, m_VelocityLerp);
            m_Coordinate.SetDistance(m_Coordinate.GetDistance() + m_Velocity * seconds);

            // Do not sit in the way of the target
            if (m_SnapToAvoidCars && Math.Abs(targetDistance - m_Coordinate.GetDistance()) < AVOID_CAR_DISTANCE)
            {
                // Puts the camera exactly AVOID_CAR_DISTANCE ahead of or behind the target, on
                // whichever side it already is. The small bias makes a zero gap resolve to ahead,
                // because Math.Sign(0) would leave it on the target.
                m_Coordinate.SetDistance(targetDistance + Math.Sign(m_Coordinate.GetDistance() - targetDistance + 0.001f) * AVOID_CAR_DISTANCE);
            }

            UpdateTransform();
        }

        private void UpdateTransform()
        {
            if (m_Path == null)
            {
                return;
            }

            Vector3 position = m_Path.GetSplinePointInfo(m_Coordinate).GetPosition();
            float groundHeight = position.mY;
            // The spline height is kept unless the track reports a ground height here. m_Height is
            // added on top either way.
            if (m_TrackComponent != null && m_TrackComponent.GetHeight(position, ref groundHeight))
            {
                position.mY = groundHeight;
            }
            position.mY += m_Height;

            if (m_Target == null)
            {
                SetPosition(position);
                return;
            }

            Vector3 lookAt = m_Target.GetWorldPosition();
            SetTransform(Matrix4.lookAt(new Point3(position), new Point3(lookAt), new Vector3(0.0f, 1.0f, 0.0f)));

            if (m_FovAdjuster)
            {
                // Keep the target about the same size on screen
                float distance = Math.Max(1.0f, Vector3.length(lookAt - position));
                // Angle that frames FRAMED_SIZE either side of centre at this distance, converted
                // to degrees. At 20 m this gives about 33 degrees. At 6 m it gives 90, which is
                // clamped to MAX_FOV. The distance floor of 1 keeps the division finite.
                float fov = 2.0f * (float)Math.Atan(FRAMED_SIZE / distance) * 57.29578f;
                SetFov(Math.Min(MAX_FOV, Math.Max(MIN_FOV, fov)));
            }
        }

        private const float AVOID_CAR_DISTANCE = 5.0f;
        private const float FRAMED_SIZE = 6.0f;
        private const float MIN_FOV = 20.0f;
        private const float MAX_FOV = 70.0f;

        private TrackComponent m_TrackComponent;
        private TransformComponent m_Target;
        private PathComponent m_Path;
        private TrackSplineCoordinate m_Coordinate;
        private float m_RelativeVelocity;
        private float m_VelocityLerp;
        private float m_Velocity;
        private float m_Height;
        private bool m_FovAdjuster;
        private bool m_SnapToAvoidCars;
        private float m_MaxDistanceForFollowingTarget;
        private bool m_HasTargetDistance;
        private float m_TargetDistance;
    }
}
