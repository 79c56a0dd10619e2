/*
 * Holds a sampled point on a track spline: the spline coordinate, world-space position, tangent,
 * derived normal, closest spline point, corner radius and road and track width limits. Values are
 * fixed at construction and read back only through getters.
 */
using Vectormath.Aos;

namespace sydaro.track
{
    public struct TrackSplinePointInfo
    {
        public TrackSplinePointInfo(TrackSplineCoordinate splineCoordinate, Vector3 position, Vector3 tangent, Vector3 closestPointOnSpline, float cornerRadius,
                                    float roadWidthMin, float roadWidthMax, float trackWidthMin, float trackWidthMax) {
            m_SplineCoordinate = splineCoordinate;
            m_Position = position;
            m_Tangent = tangent;
            m_ClosestPointOnSpline = closestPointOnSpline;
            m_CornerRadius = cornerRadius;
            m_RoadWidthMin = roadWidthMin;
            m_RoadWidthMax = roadWidthMax;
            m_TrackWidthMin = trackWidthMin;
            m_TrackWidthMax = trackWidthMax;

            // The normal is the tangent turned a quarter turn about Y in the horizontal plane. For
            // example, tangent (1,0,0) gives (0,0,1). Its dot product with the tangent, -tz·tx +
            // tx·tz, is zero. The tangent's Y is ignored, so the normal's length equals the
            // tangent's horizontal length.
            m_Normal = new Vector3(-m_Tangent.mZ, 0.0f, m_Tangent.mX);
        }

        /// <summary>
        /// Builds each vector and the coordinate through their own constructors from the source's
        /// getters. The normal is taken from the source rather than recomputed from the tangent, so
        /// it matches the source even if it was not derived as above.
        /// </summary>
        public TrackSplinePointInfo(TrackSplinePointInfo t) {
            m_SplineCoordinate = new TrackSplineCoordinate(t.GetSplineCoordinate());
            m_CornerRadius = t.GetCornerRadius();
            m_Position = new Vector3(t.GetPosition());
            m_Tangent = new Vector3(t.GetTangent());
            m_Normal = new Vector3(t.GetNormal());
            m_ClosestPointOnSpline = new Vector3(t.GetClosestPointOnSpline());
            m_RoadWidthMin = t.GetRoadWidthMin();
            m_RoadWidthMax = t.GetRoadWidthMax();
            m_TrackWidthMin = t.GetTrackWidthMin();
            m_TrackWidthMax = t.GetTrackWidthMax();
        }

        public TrackSplineCoordinate GetSplineCoordinate() {
            return m_SplineCoordinate;
        }
        public Vector3 GetPosition() {
            return m_Position;
        }
        public Vector3 GetTangent() {
            return m_Tangent;
        }
        public Vector3 GetNormal() {
            return m_Normal;
        }
        public Vector3 GetClosestPointOnSpline() {
            return m_ClosestPointOnSpline;
        }
        public float GetCornerRadius() {
            return m_CornerRadius;
        }
        public float GetRoadWidthMin() {
            return m_RoadWidthMin;
        }
        public float GetRoadWidthMax() {
            return m_RoadWidthMax;
        }
        public float GetTrackWidthMin() {
            return m_TrackWidthMin;
        }
        public float GetTrackWidthMax() {
            return m_TrackWidthMax;
        }

        private TrackSplineCoordinate m_SplineCoordinate;
        private float m_CornerRadius;

        // Local Points
        private Vector3 m_Position;
        private Vector3 m_Tangent;
        private Vector3 m_Normal;
        /// <summary>
        /// Closest point on the spline, kept separately from m_Position.
        /// </summary>
        private Vector3 m_ClosestPointOnSpline;
        
        // width
        private float m_RoadWidthMin;
        private float m_RoadWidthMax;
        private float m_TrackWidthMin;
        private float m_TrackWidthMax;
    }
}
