using Vectormath.Aos;
using general.math;
using Object = cynovik.serialization.Object;

namespace sydaro.track
{
	/// <summary>
	/// One control point read from the scene: position, tangent and the distance span it starts.
	/// Widths are not part of the node object; the spline sets them afterwards and they stay 0
	/// otherwise.
	/// </summary>
	public class TrackSplineNode
	{
		public TrackSplineNode(Object object_)
		{
			m_Position = MathUtilities.DeserializeVector(object_.GetObject("Position"));
			m_Tangent = MathUtilities.DeserializeVector(object_.GetObject("Tangent"));
			m_StartDistance = object_.GetFloat("StartDistance");
			m_EndDistance = object_.GetFloat("EndDistance");
			m_CornerRadius = object_.GetFloat("CornerRadius");
		}

		public Vector3 GetPosition() { return m_Position; }
		public Vector3 GetTangent() { return m_Tangent; }
		public float GetStartDistance() { return m_StartDistance; }
		public float GetEndDistance() { return m_EndDistance; }
		/// <summary>
		/// Spline interpolation treats the start and end distances as the ends of this node's
		/// segment.
		/// </summary>
		public float GetLength() { return m_EndDistance - m_StartDistance; }
		public float GetCornerRadius() { return m_CornerRadius; }

		public float GetMinimumTrackWidth() { return m_MinimumTrackWidth; }
		public float GetMaximumTrackWidth() { return m_MaximumTrackWidth; }
		public float GetMinimumRoadWidth() { return m_MinimumRoadWidth; }
		public float GetMaximumRoadWidth() { return m_MaximumRoadWidth; }
		public void SetMinimumTrackWidth(float width) { m_MinimumTrackWidth = width; }
		public void SetMaximumTrackWidth(float width) { m_MaximumTrackWidth = width; }
		public void SetMinimumRoadWidth(float width) { m_MinimumRoadWidth = width; }
		public void SetMaximumRoadWidth(float width) { m_MaximumRoadWidth = width; }

		private Vector3 m_Position;
		private Vector3 m_Tangent;
		private float m_StartDistance;
		private float m_EndDistance;
		private float m_CornerRadius;
		private float m_MinimumTrackWidth;
		private float m_MaximumTrackWidth;
		private float m_MinimumRoadWidth;
		private float m_MaximumRoadWidth;
	}
}
