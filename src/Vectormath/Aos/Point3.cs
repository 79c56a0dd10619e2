using System;

namespace Vectormath.Aos
{
	public struct Point3
	{
		// Constructors
		public Point3( Point3 pnt )
		{
			this.mX = pnt.mX;
			this.mY = pnt.mY;
			this.mZ = pnt.mZ;
		}

		public Point3( float _x, float _y, float _z )
		{
			this.mX = _x;
			this.mY = _y;
			this.mZ = _z;
		}

		// Copy elements from a 3-D vector into a 3-D point
		public Point3( Vector3 vec )
		{
			this.mX = vec.mX;
			this.mY = vec.mY;
			this.mZ = vec.mZ;
		}

		// Subtract a 3-D point from another 3-D point
		public static Vector3 operator -( Point3 first, Point3 pnt )
		{
			// Point minus point gives a vector. Point plus or minus a vector gives a point.
			return new Vector3( first.mX - pnt.mX, first.mY - pnt.mY, first.mZ - pnt.mZ );
		}

		// Add a 3-D point to a 3-D vector
		public static Point3 operator +( Point3 first, Vector3 vec )
		{
			return new Point3( first.mX + vec.mX, first.mY + vec.mY, first.mZ + vec.mZ );
		}

		// Subtract a 3-D vector from a 3-D point
		public static Point3 operator -( Point3 first, Vector3 vec )
		{
			return new Point3( first.mX - vec.mX, first.mY - vec.mY, first.mZ - vec.mZ );
		}

		public static bool operator ==( Point3 a, Point3 b )
		{
			// This is an exact float comparison, so -0 equals +0 and a point with a NaN component
			// is never equal to itself.
			return a.mX == b.mX && a.mY == b.mY && a.mZ == b.mZ;
		}

		public static bool operator !=( Point3 a, Point3 b )
		{
			return !(a == b);
		}

		public override bool Equals(object b)
		{
			return b is Point3 && this == (Point3)b;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public float mX;
		public float mY;
		public float mZ;
	}
}
