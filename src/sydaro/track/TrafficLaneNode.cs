/*
 * Holds one traffic-lane point read from a serialized object: a distance along a spline, vertical
 * and lateral offsets and a normal vector, set at construction and exposed only through getters.
 */
using cynovik.serialization;
using Vectormath.Aos;
using general.math;

namespace sydaro.track
{
	public class TrafficLaneNode 
	{
		

        /// <summary>
        /// Reads the "SplineDistance", "VerticalOffset" and "LateralOffset" floats and converts the
        /// "Normal" sub-object with MathUtilities.DeserializeVector.
        /// </summary>
        public TrafficLaneNode(Object object_)
        {
            m_SplineDistance = object_.GetFloat("SplineDistance");
            m_VerticalOffset = object_.GetFloat("VerticalOffset");
            m_LateralOffset = object_.GetFloat("LateralOffset");
            Object objVector3D = object_.GetObject("Normal");
            m_Normal = MathUtilities.DeserializeVector(objVector3D);
        }

        public float GetLateralOffset()
        {
            return m_LateralOffset;
        }

        public Vector3 GetNormal()
        {
            return m_Normal;
        }

        public float GetSplineDistance()
        {
            return m_SplineDistance;
        }

        public float GetVerticalOffset()
        {
            return m_VerticalOffset;
        }


        private float m_LateralOffset;
        private float m_VerticalOffset;
        private float m_SplineDistance;
        private Vector3 m_Normal;
	}
}
