using System.Collections.Generic;
using Vectormath.Aos;

namespace general.math
{
	/// <summary>
	/// An axis-aligned box kept as centre and half extents; min and max are worked out again on
	/// each call.
	/// </summary>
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
			// For example min (0,0,0) and max (4,2,2) give centre (2,1,1) and half extents
			// (2,1,1).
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

		// the eight corners transformed: one face in order around it, then the opposite face in the same order
		public void GetCornerPositions(Matrix4 transform, List<Vector3> corners)
		{
			Vector3 min = GetMin();
			Vector3 max = GetMax();
			for (int i = 0; i < 8; ++i)
			{
				int around = i % 4;
				// around 0 to 3 walks x/z through (min,min), (max,min), (max,max), (min,max); y is
				// min for the first four corners and max for the last four.
				Point3 corner = new Point3((around == 1 || around == 2) ? max.mX : min.mX,
										   i < 4 ? min.mY : max.mY,
										   around >= 2 ? max.mZ : min.mZ);
				// Corners are appended, so the caller clears the list first; a Point3 is moved by
				// the transform's translation as well as its rotation.
				corners.Add((transform * corner).getXYZ());
			}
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
