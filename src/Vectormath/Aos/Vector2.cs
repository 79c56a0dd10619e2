using System;

namespace Vectormath.Aos
{
	/// <summary>
	/// Value type, so assignment and parameter passing copy both fields. Calling setElem on a
	/// variable changes that variable.
	/// </summary>
	public struct Vector2
	{
		// Constructors
	    public Vector2( Vector2 vec )
		{
	        this.mX = vec.mX;
	        this.mY = vec.mY;
		}

		public Vector2( float _x, float _y )
		{
	        this.mX = _x;
	        this.mY = _y;
		}

		public Vector2( float scalar )
		{
	        this.mX = scalar;
	        this.mY = scalar;
		}

		/// <summary>
		/// An index other than 0 or 1 changes nothing. The return value is a copy of the vector
		/// after the write.
		/// </summary>
		public Vector2 setElem( int idx, float value )
		{
	        switch ( idx )
	        {
				case 0:	mX = value;	break;
				case 1:	mY = value;	break;
	        }
	        return this;
		}

		public float getElem( int idx )
		{
	        switch ( idx )
	        {
				case 0:	return mX;
				case 1:	return mY;
	        }
	        // An index other than 0 or 1 returns 0 instead of throwing.
	        return 0f;
		}

		// Unary and binary operators
		public static Vector2 operator +( Vector2 first, Vector2 vec )
		{
			return new Vector2( first.mX + vec.mX, first.mY + vec.mY );
		}

		public static Vector2 operator -( Vector2 first, Vector2 vec )
		{
			return new Vector2( first.mX - vec.mX, first.mY - vec.mY );
		}

		public static Vector2 operator *( Vector2 first, float scalar )
		{
			return new Vector2( first.mX * scalar, first.mY * scalar );
		}

		public static Vector2 operator /( Vector2 first, float scalar )
		{
			return new Vector2( first.mX / scalar, first.mY / scalar );
		}

		public static Vector2 operator -( Vector2 first )
		{
			return new Vector2( -first.mX, -first.mY );
		}

		public static bool operator ==( Vector2 a, Vector2 b ) 
		{
   			// Exact float comparison with no tolerance. A NaN element makes a vector unequal to
   			// itself.
   			return a.mX == b.mX && a.mY == b.mY; 
		}

		public static bool operator !=( Vector2 a, Vector2 b ) 
		{
   			return !(a == b); 
		}
		public override bool Equals(object b)
		{
		    return b is Vector2 && this == (Vector2)b;
		}

		public override int GetHashCode()
		{
		    return base.GetHashCode();
		}

		public static Vector2 xAxis () { return new Vector2( 1f, 0f ); }

		public static Vector2 yAxis () { return new Vector2( 0f, 1f ); }

		// Multiply a 2-D vector by a scalar
		public static Vector2 operator *( float scalar, Vector2 vec )
		{
			return vec * scalar;
		}

		// Multiply two 2-D vectors per element
		public static Vector2 mulPerElem( Vector2 vec0, Vector2 vec1 )
		{
		    return new Vector2( vec0.mX * vec1.mX, vec0.mY * vec1.mY );
		}

		// Divide two 2-D vectors per element
		public static Vector2 divPerElem( Vector2 vec0, Vector2 vec1 )
		{
		    return new Vector2( vec0.mX / vec1.mX, vec0.mY / vec1.mY );
		}

		// Compute the reciprocal of a 2-D vector per element
		public static Vector2 recipPerElem( Vector2 vec ) 
		{
		    return new Vector2( 1f / vec.mX, 1f / vec.mY );
		}

		// Compute the square root of a 2-D vector per element
		public static Vector2 sqrtPerElem( Vector2 vec ) 
		{
		    return new Vector2( (float)Math.Sqrt( vec.mX ), (float)Math.Sqrt( vec.mY ) );
		}

		// Compute the reciprocal square root of a 2-D vector per element
		public static Vector2 rsqrtPerElem( Vector2 vec ) 
		{
		    return new Vector2( 1f / (float)Math.Sqrt( vec.mX ), 1f / (float)Math.Sqrt( vec.mY ) );
		}

		// Compute the absolute value of a 2-D vector per element
		public static Vector2 absPerElem( Vector2 vec )
		{
		    return new Vector2( Math.Abs( vec.mX ), Math.Abs( vec.mY ) );
		}

		// Copy sign from one 2-D vector to another per element
		public static Vector2 copySignPerElem( Vector2 vec0, Vector2 vec1 )
		{
		    // Only vec1's sign test is used, so -0 counts as non-negative. Example: (3, -2) with
		    // (-1, 0) gives (-3, 2).
		    return new Vector2( vec1.mX < 0.0f ? -Math.Abs( vec0.mX ) : Math.Abs( vec0.mX ), vec1.mY < 0.0f ? -Math.Abs( vec0.mY ) : Math.Abs( vec0.mY ) );
		}

		// Maximum of two 2-D vectors per element
		public static Vector2 maxPerElem( Vector2 vec0, Vector2 vec1 )
		{
		    // When the comparison is false, including any NaN, vec1's element is taken.
		    return new Vector2( vec0.mX > vec1.mX ? vec0.mX : vec1.mX, vec0.mY > vec1.mY ? vec0.mY : vec1.mY ); 
		}

		// Minimum of two 2-D vectors per element
		public static Vector2 minPerElem( Vector2 vec0, Vector2 vec1 )
		{
		    return new Vector2( vec0.mX < vec1.mX ? vec0.mX : vec1.mX, vec0.mY < vec1.mY ? vec0.mY : vec1.mY ); 
		}

		// Maximum element of a 2-D vector
		public static float maxElem( Vector2 vec )
		{
		    float result = vec.mX > vec.mY ? vec.mX : vec.mY;
		    return result;
		}

		// Minimum element of a 2-D vector
		public static float minElem( Vector2 vec )
		{
		    float result = vec.mX < vec.mY ? vec.mX : vec.mY; 
		    return result;
		}

		// Compute the sum of all elements of a 2-D vector
		public static float sum( Vector2 vec )
		{
		    float result = ( vec.mX + vec.mY ); 
		    return result;
		}

		// Compute the dot product of two 2-D vectors
		public static float dot( Vector2 vec0, Vector2 vec1 )
		{
		    return ( vec0.mX * vec1.mX ) + ( vec0.mY * vec1.mY );
		}

		// Compute the square of the length of a 2-D vector
		public static float lengthSqr( Vector2 vec )
		{
		    return ( vec.mX * vec.mX ) + ( vec.mY * vec.mY );
		}

		// Compute the length of a 2-D vector
		public static float length( Vector2 vec )
		{
		    return (float)Math.Sqrt( lengthSqr( vec ) );
		}

		// Normalize a 2-D vector
		// NOTE: 
		// The result is unpredictable when all elements of vec are at or near zero.
		public static Vector2 normalize( Vector2 vec )
		{
		    float lenSqr = lengthSqr( vec );
		    // Example: (3, 4) gives lenSqr 25 and lenInv 0.2, so the result is (0.6, 0.8). A zero
		    // vector gives an infinite lenInv and NaN elements.
		    float lenInv = 1.0f / (float)Math.Sqrt( lenSqr );
		    return new Vector2( vec.mX * lenInv, vec.mY * lenInv );
		}

		// Rotate a 2-D vector by 90 degrees.  The result is the cross product between the input and <0,0,1>
		public static Vector2 cross( Vector2 vec0 )
		{
		    // Example: (1, 0) becomes (0, -1), a clockwise quarter turn.
		    return new Vector2( vec0.mY, -vec0.mX );
		}

		// Linear interpolation between two 2-D vectors
		// NOTE: 
		// Does not clamp t between 0 and 1.
		public static Vector2 lerp( float t, Vector2 vec0, Vector2 vec1 )
		{
		    // t = 0 gives vec0 and t = 1 gives vec1. t = 2 lands past vec1 by the same step again.
		    return ( vec0 + ( vec1 - vec0 ) * t );
		}

		// Spherical linear interpolation between two 2-D unit vectors.
		// This can be used to interpolate any 2-D vector, but the results are
		// only defined if the inputs are unit vectors.
		// NOTE: 
		// Does not clamp t between 0 and 1.
		public static Vector2 slerp( float t, Vector2 unitVec0, Vector2 unitVec1)
		{
		    float scale0, scale1;
		    float cosAngle = dot( unitVec0, unitVec1 );
		    // Near-parallel inputs fall back to lerp, because sin(angle) approaches zero and 1/sin
		    // would blow up. This branch also keeps Acos from seeing a dot product rounded above
		    // 1.
		    if ( cosAngle < 0.999f )
		    {
				float angle = (float)Math.Acos( cosAngle );
				float recipSinAngle = 1f / (float)Math.Sin( angle );
				// Example: a 90 degree angle at t = 0.5 gives both scales about 0.707, so the
				// result stays unit length.
				scale0 = (float)Math.Sin( ( 1 - t ) * angle ) * recipSinAngle;
				scale1 = (float)Math.Sin( t * angle ) * recipSinAngle;
		    }
		    else
		    {
				scale0 = 1f - t;
				scale1 = t;
		    }
		    return ( unitVec0 * scale0 ) + ( unitVec1 * scale1 );
		}

		// Conditionally select between two 2-D vectors
		public static Vector2 select( Vector2 vec0, Vector2 vec1, bool select1 )
		{
		    return new Vector2( select1 ? vec1.mX : vec0.mX, select1 ? vec1.mY : vec0.mY );
		}

		public float mX;
		public float mY;
	}
}
