using System;

namespace Vectormath.Aos
{
	public struct Vector4
	{
		// Constructors
		public Vector4( Vector4 vec )
		{
			this.mX = vec.mX;
			this.mY = vec.mY;
			this.mZ = vec.mZ;
			this.mW = vec.mW;
		}

		public Vector4( float _x, float _y, float _z, float _w )
		{
			this.mX = _x;
			this.mY = _y;
			this.mZ = _z;
			this.mW = _w;
		}

		public Vector4( Vector3 xyz, float _w )
		{
			this.mX = xyz.mX;
			this.mY = xyz.mY;
			this.mZ = xyz.mZ;
			this.mW = _w;
		}

		// Copy x, y, and z from a 3-D vector into a 4-D vector, and set w to 0
		public Vector4( Vector3 vec )
		{
			this.mX = vec.mX;
			this.mY = vec.mY;
			this.mZ = vec.mZ;
			this.mW = 0f;
		}

		// Copy x, y, and z from a 3-D point into a 4-D vector, and set w to 1
		public Vector4( Point3 pnt )
		{
			this.mX = pnt.mX;
			this.mY = pnt.mY;
			this.mZ = pnt.mZ;
			this.mW = 1f;
		}

		public Vector4( Quat quat )
		{
			this.mX = quat.mX;
			this.mY = quat.mY;
			this.mZ = quat.mZ;
			this.mW = quat.mW;
		}

		public Vector4( float scalar )
		{
			this.mX = scalar;
			this.mY = scalar;
			this.mZ = scalar;
			this.mW = scalar;
		}

		/// <summary>
		/// Only x, y and z change; w is kept, and the returned value is a copy of this struct.
		/// </summary>
		public Vector4 setXYZ( Vector3 vec )
		{
			mX = vec.mX;
			mY = vec.mY;
			mZ = vec.mZ;
			return this;
		}

		public Vector3 getXYZ()
		{
			return new Vector3( mX, mY, mZ );
		}

		public float getElem( int idx )
		{
			switch ( idx )
			{
				case 0:	return mX;
				case 1:	return mY;
				case 2:	return mZ;
				case 3:	return mW;
			}
			// Any index outside 0..3 yields 0 instead of throwing.
			return 0f;
		}

		// Unary and binary operators
		public static Vector4 operator +( Vector4 first, Vector4 vec )
		{
			return new Vector4( first.mX + vec.mX, first.mY + vec.mY, first.mZ + vec.mZ, first.mW + vec.mW );
		}

		public static Vector4 operator -( Vector4 first, Vector4 vec )
		{
			return new Vector4( first.mX - vec.mX, first.mY - vec.mY, first.mZ - vec.mZ, first.mW - vec.mW );
		}

		public static Vector4 operator *( Vector4 first, float scalar )
		{
			return new Vector4( first.mX * scalar, first.mY * scalar, first.mZ * scalar, first.mW * scalar );
		}

		public static Vector4 operator /( Vector4 first, float scalar )
		{
			return new Vector4( first.mX / scalar, first.mY / scalar, first.mZ / scalar, first.mW / scalar );
		}

		public static Vector4 operator -( Vector4 first )
		{
			return new Vector4( -first.mX, -first.mY, -first.mZ, -first.mW );
		}

		public static bool operator ==( Vector4 a, Vector4 b )
		{
			// Exact float comparison over all four elements, w included.
			return a.mX == b.mX && a.mY == b.mY && a.mZ == b.mZ && a.mW == b.mW;
		}

		public static bool operator !=( Vector4 a, Vector4 b )
		{
			return !(a == b);
		}

		public override bool Equals(object b)
		{
			return b is Vector4 && this == (Vector4)b;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		// Multiply a 4-D vector by a scalar
		public static Vector4 operator *( float scalar, Vector4 vec )
		{
			return vec * scalar;
		}

		// Compute the dot product of two 4-D vectors
		public static float dot( Vector4 vec0, Vector4 vec1 )
		{
			return ( vec0.mX * vec1.mX ) + ( vec0.mY * vec1.mY ) + ( vec0.mZ * vec1.mZ ) + ( vec0.mW * vec1.mW );
		}

		// Compute the square of the length of a 4-D vector
		public static float lengthSqr( Vector4 vec )
		{
			// w counts here, so a vector built from a point has w = 1 and a squared length of at
			// least 1.
			return dot( vec, vec );
		}

		// Normalize a 4-D vector
		// NOTE:
		// The result is unpredictable when all elements of vec are at or near zero.
		public static Vector4 normalize( Vector4 vec )
		{
			// w takes part in the scaling; e.g. (0,3,0,4) becomes (0,0.6,0,0.8), and a point at
			// the origin becomes (0,0,0,1).
			float lenInv = 1.0f / (float)Math.Sqrt( lengthSqr( vec ) );
			return vec * lenInv;
		}

		public float mX;
		public float mY;
		public float mZ;
		public float mW;
	}
}
