/*
 * A plane stored as one four-component vector: x, y and z form the normal and w the distance,
 * returned as stored without normalizing.
 */
using Vectormath.Aos;

namespace general.math
{
	public struct Plane
	{
		private Vector4 m_Values;

		public Plane(Vector4 values)
		{
			this.m_Values = values;
		}

		public Vector4 GetValues()
		{
			return this.m_Values;
		}

		public void SetValues(Vector4 values)
		{
			this.m_Values = values;
		}

		public Vector3 GetNormal()
		{
			return new Vector3(this.m_Values.mX, this.m_Values.mY, this.m_Values.mZ);
		}

		public float GetDistance()
		{
			return this.m_Values.mW;
		}
	}
}
