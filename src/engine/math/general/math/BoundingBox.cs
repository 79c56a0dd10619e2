using Vectormath.Aos;

namespace general.math
{
	public struct BoundingBox
	{
		private Vector3 m_CenterPosition;
		private Vector3 m_HalfExtents;

		public BoundingBox(Vector3 centerPosition, Vector3 halfExtents)
		{
			this.m_CenterPosition = centerPosition;
			this.m_HalfExtents = halfExtents;
		}

		public static BoundingBox CreateFromMinMaxPoints(Vector3 min, Vector3 max)
		{
			return new BoundingBox((min + max) * 0.5f, (max - min) * 0.5f);
		}

		public Vector3 GetCenterPosition()
		{
			return this.m_CenterPosition;
		}

		public Vector3 GetHalfExtents()
		{
			return this.m_HalfExtents;
		}

		public Vector3 GetMin()
		{
			return this.m_CenterPosition - this.m_HalfExtents;
		}

		public Vector3 GetMax()
		{
			return this.m_CenterPosition + this.m_HalfExtents;
		}
	}
}
