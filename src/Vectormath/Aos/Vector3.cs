using System;

namespace Vectormath.Aos
{
	public struct Vector3
	{
		// Constructors
		public Vector3( Vector3 vec )
		{
			this.mX = vec.mX;
			this.mY = vec.mY;
			this.mZ = vec.mZ;
		}

		public Vector3( float _x, float _y, float _z )
		{
			this.mX = _x;
			this.mY = _y;
			this.mZ = _z;
		}

		public Vector3( Point3 pnt )
		{
			this.mX = pnt.mX;
			this.mY = pnt.mY;
			this.mZ = pnt.mZ;
		}

		public Vector3( float scalar )
		{
			this.mX = scalar;
			this.mY = scalar;
			this.mZ = scalar;
		}
		/// <summary>
		/// Because Vector3 is a struct, the returned value is a copy, so further changes made
		/// through the result do not reach this vector.
		/// </summary>
		public Vector3 setY( float _y ) { mY = _y; return this; }
		public float getY() { return mY; }

		public float getElem( int idx )
		{
			switch ( idx )
			{
				case 0:	return mX;
				case 1:	return mY;
				case 2:	return mZ;
			}
			// Any index outside 0..2 yields 0 instead of throwing.
			return 0f;
		}

		public float this[ int idx ]
		{
			get { return getElem( idx ); }
		}

		// Unary and binary operators
		public static Vector3 operator +( Vector3 first, Vector3 vec )
		{
			return new Vector3( first.mX + vec.mX, first.mY + vec.mY, first.mZ + vec.mZ );
		}

		public static Vector3 operator -( Vector3 first, Vector3 vec )
		{
			return new Vector3( first.mX - vec.mX, first.mY - vec.mY, first.mZ - vec.mZ );
		}

		public static Point3 operator +( Vector3 first, Point3 pnt )
		{
			return new Point3( first.mX + pnt.mX, first.mY + pnt.mY, first.mZ + pnt.mZ );
		}

		public static Vector3 operator *( Vector3 first, float scalar )
		{
			return new Vector3( first.mX * scalar, first.mY * scalar, first.mZ * scalar );
		}

		public static Vector3 operator /( Vector3 first, float scalar )
		{
			return new Vector3( first.mX / scalar, first.mY / scalar, first.mZ / scalar );
		}

		public static Vector3 operator -( Vector3 first )
		{
			return new Vector3( -first.mX, -first.mY, -first.mZ );
		}

		public static bool operator ==( Vector3 a, Vector3 b )
		{
			// Exact float comparison: a NaN element makes vectors unequal even to themselves, and
			// -0 equals +0.
			return a.mX == b.mX && a.mY == b.mY && a.mZ == b.mZ;
		}

		public static bool operator !=( Vector3 a, Vector3 b )
		{
			return !(a == b);
		}

		public override bool Equals(object b)
		{
			return b is Vector3 && this == (Vector3)b;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public static Vector3 xAxis () { return new Vector3( 1f, 0f, 0f ); }

		public static Vector3 yAxis () { return new Vector3( 0f, 1f, 0f ); }

		public static Vector3 zAxis () { return new Vector3( 0f, 0f, 1f ); }

		// Multiply a 3-D vector by a scalar
		public static Vector3 operator *( float scalar, Vector3 vec )
		{
			return vec * scalar;
		}

		// Maximum of two 3-D vectors per element
		public static Vector3 maxPerElem( Vector3 vec0, Vector3 vec1 )
		{
			// On a tie or a NaN in vec0 the element of vec1 is taken; e.g. max((1,5,NaN),(2,3,4))
			// gives (2,5,4).
			return new Vector3( vec0.mX > vec1.mX ? vec0.mX : vec1.mX, vec0.mY > vec1.mY ? vec0.mY : vec1.mY, vec0.mZ > vec1.mZ ? vec0.mZ : vec1.mZ );
		}

		// Minimum of two 3-D vectors per element
		public static Vector3 minPerElem( Vector3 vec0, Vector3 vec1 )
		{
			return new Vector3( vec0.mX < vec1.mX ? vec0.mX : vec1.mX, vec0.mY < vec1.mY ? vec0.mY : vec1.mY, vec0.mZ < vec1.mZ ? vec0.mZ : vec1.mZ );
		}

		// Compute the dot product of two 3-D vectors
		public static float dot( Vector3 vec0, Vector3 vec1 )
		{
			return ( vec0.mX * vec1.mX ) + ( vec0.mY * vec1.mY ) + ( vec0.mZ * vec1.mZ );
		}

		// Compute the square of the length of a 3-D vector
		public static float lengthSqr( Vector3 vec )
		{
			return ( vec.mX * vec.mX ) + ( vec.mY * vec.mY ) + ( vec.mZ * vec.mZ );
		}

		// Compute the length of a 3-D vector
		public static float length( Vector3 vec )
		{
			return (float)Math.Sqrt( lengthSqr( vec ) );
		}

		// Normalize a 3-D vector
		// NOTE:
		// The result is unpredictable when all elements of vec are at or near zero.
		public static Vector3 normalize( Vector3 vec )
		{
			float lenSqr = lengthSqr( vec );
			// A zero vector gives lenInv = infinity and NaN elements; e.g. (3,0,4) gives lenSqr
			// 25, lenInv 0.2, result (0.6,0,0.8).
			float lenInv = 1.0f / (float)Math.Sqrt( lenSqr );
			return new Vector3( vec.mX * lenInv, vec.mY * lenInv, vec.mZ * lenInv );
		}

		// Compute cross product of two 3-D vectors
		public static Vector3 cross( Vector3 vec0, Vector3 vec1 )
		{
			// Right-handed order: cross(xAxis, yAxis) is zAxis, and swapping the arguments negates
			// the result.
			return new Vector3(
				( vec0.mY * vec1.mZ ) - ( vec0.mZ * vec1.mY ),
				( vec0.mZ * vec1.mX ) - ( vec0.mX * vec1.mZ ),
				( vec0.mX * vec1.mY ) - ( vec0.mY * vec1.mX ) );
		}

		// Linear interpolation between two 3-D vectors
		// NOTE:
		// Does not clamp t between 0 and 1.
		public static Vector3 lerp( float t, Vector3 vec0, Vector3 vec1 )
		{
			// t = 0 gives vec0 and t = 1 gives vec1 up to rounding; t = 2 extrapolates to 2*vec1 -
			// vec0.
			return ( vec0 + ( vec1 - vec0 ) * t );
		}

		public float mX;
		public float mY;
		public float mZ;
	}
}
