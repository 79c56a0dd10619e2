using System;

namespace Vectormath.Aos
{
	public struct Quat
	{
		// Constructors
		public Quat( Quat quat )
		{
			this.mX = quat.mX;
			this.mY = quat.mY;
			this.mZ = quat.mZ;
			this.mW = quat.mW;
		}

		public Quat( float _x, float _y, float _z, float _w )
		{
			this.mX = _x;
			this.mY = _y;
			this.mZ = _z;
			this.mW = _w;
		}

		public Quat( Vector3 xyz, float _w )
		{
			this.mX = xyz.mX;
			this.mY = xyz.mY;
			this.mZ = xyz.mZ;
			this.mW = _w;
		}

		// Convert a rotation matrix to a unit-length quaternion
		public Quat( Matrix3 tfrm )
		{
			float xx = tfrm.mCol0.mX, yx = tfrm.mCol0.mY, zx = tfrm.mCol0.mZ;
			float xy = tfrm.mCol1.mX, yy = tfrm.mCol1.mY, zy = tfrm.mCol1.mZ;
			float xz = tfrm.mCol2.mX, yz = tfrm.mCol2.mY, zz = tfrm.mCol2.mZ;
			float trace = xx + yy + zz;
			// The branch picks the largest of w, x, y, z to take the square root. This keeps s
			// well away from zero, since every other component is divided by s. When trace > 0, w
			// exceeds 0.5.
			if ( trace > 0f )
			{
				// Here s = 4w. For the identity, trace = 3, s = 4, w = 1 and x = y = z = 0.
				float s = (float)Math.Sqrt( trace + 1f ) * 2f;
				mW = 0.25f * s;
				mX = ( zy - yz ) / s;
				mY = ( xz - zx ) / s;
				mZ = ( yx - xy ) / s;
			}
			else if ( xx > yy && xx > zz )
			{
				// Here s = 4x, and x is the largest component. The next two branches do the same
				// for y and z.
				float s = (float)Math.Sqrt( 1f + xx - yy - zz ) * 2f;
				mW = ( zy - yz ) / s;
				mX = 0.25f * s;
				mY = ( xy + yx ) / s;
				mZ = ( xz + zx ) / s;
			}
			else if ( yy > zz )
			{
				float s = (float)Math.Sqrt( 1f + yy - xx - zz ) * 2f;
				mW = ( xz - zx ) / s;
				mX = ( xy + yx ) / s;
				mY = 0.25f * s;
				mZ = ( yz + zy ) / s;
			}
			else
			{
				float s = (float)Math.Sqrt( 1f + zz - xx - yy ) * 2f;
				mW = ( yx - xy ) / s;
				mX = ( xz + zx ) / s;
				mY = ( yz + zy ) / s;
				mZ = 0.25f * s;
			}
		}

		// Unary and binary operators
		public static Quat operator +( Quat first, Quat quat )
		{
			return new Quat( first.mX + quat.mX, first.mY + quat.mY, first.mZ + quat.mZ, first.mW + quat.mW );
		}

		public static Quat operator -( Quat first, Quat quat )
		{
			return new Quat( first.mX - quat.mX, first.mY - quat.mY, first.mZ - quat.mZ, first.mW - quat.mW );
		}

		public static Quat operator *( Quat first, float scalar )
		{
			return new Quat( first.mX * scalar, first.mY * scalar, first.mZ * scalar, first.mW * scalar );
		}

		public static Quat operator *( float scalar, Quat quat )
		{
			return quat * scalar;
		}

		public static Quat operator -( Quat first )
		{
			return new Quat( -first.mX, -first.mY, -first.mZ, -first.mW );
		}

		// Multiply two quaternions: the result rotates by quat first, then by first
		public static Quat operator *( Quat first, Quat quat )
		{
			return new Quat(
				( ( ( first.mW * quat.mX ) + ( first.mX * quat.mW ) ) + ( first.mY * quat.mZ ) ) - ( first.mZ * quat.mY ),
				( ( ( first.mW * quat.mY ) + ( first.mY * quat.mW ) ) + ( first.mZ * quat.mX ) ) - ( first.mX * quat.mZ ),
				( ( ( first.mW * quat.mZ ) + ( first.mZ * quat.mW ) ) + ( first.mX * quat.mY ) ) - ( first.mY * quat.mX ),
				( ( ( first.mW * quat.mW ) - ( first.mX * quat.mX ) ) - ( first.mY * quat.mY ) ) - ( first.mZ * quat.mZ ) );
		}

		public static bool operator ==( Quat a, Quat b )
		{
			return a.mX == b.mX && a.mY == b.mY && a.mZ == b.mZ && a.mW == b.mW;
		}

		public static bool operator !=( Quat a, Quat b )
		{
			return !(a == b);
		}

		public override bool Equals(object b)
		{
			return b is Quat && this == (Quat)b;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public static Quat identity() { return new Quat( 0f, 0f, 0f, 1f ); }

		// Compute the dot product of two quaternions
		public static float dot( Quat quat0, Quat quat1 )
		{
			return ( quat0.mX * quat1.mX ) + ( quat0.mY * quat1.mY ) + ( quat0.mZ * quat1.mZ ) + ( quat0.mW * quat1.mW );
		}

		// Normalize a quaternion
		// NOTE:
		// The result is unpredictable when all elements of quat are at or near zero.
		public static Quat normalize( Quat quat )
		{
			// For example, (0,0,0,2) gives lenInv 0.5 and (0,0,0,1). An all-zero quaternion gives
			// an infinite lenInv and NaN elements.
			float lenInv = 1.0f / (float)Math.Sqrt( dot( quat, quat ) );
			return quat * lenInv;
		}

		// Construct a quaternion to rotate between two unit-length 3-D vectors
		// NOTE:
		// The result is unpredictable if unitVec0 and unitVec1 point in opposite directions.
		public static Quat rotation( Vector3 unitVec0, Vector3 unitVec1 )
		{
			// This value is 2·cos(θ/2). The cross product has length sin θ = 2·sin(θ/2)·cos(θ/2),
			// so dividing by it leaves sin(θ/2)·axis. For the x axis to the y axis, w ≈ 0.707 and
			// z ≈ 0.707. For opposite vectors the value is 0.
			float cosHalfAngleX2 = (float)Math.Sqrt( ( 2.0f * ( 1.0f + Vector3.dot( unitVec0, unitVec1 ) ) ) );
			float recipCosHalfAngleX2 = ( 1.0f / cosHalfAngleX2 );
			return new Quat( ( Vector3.cross( unitVec0, unitVec1 ) * recipCosHalfAngleX2 ), ( cosHalfAngleX2 * 0.5f ) );
		}

		// Construct a quaternion to rotate around a unit-length 3-D vector
		public static Quat rotation( float radians, Vector3 unitVec )
		{
			// The angle is halved because the rotation applies q twice. radians = π gives (axis,
			// 0).
			float angle = radians * 0.5f;
			return new Quat( ( unitVec * (float)Math.Sin( angle ) ), (float)Math.Cos( angle ) );
		}

		// Construct a quaternion to rotate around the x axis
		public static Quat rotationX( float radians )
		{
			float angle = radians * 0.5f;
			return new Quat( (float)Math.Sin( angle ), 0.0f, 0.0f, (float)Math.Cos( angle ) );
		}

		// Construct a quaternion to rotate around the y axis
		public static Quat rotationY( float radians )
		{
			float angle = radians * 0.5f;
			return new Quat( 0.0f, (float)Math.Sin( angle ), 0.0f, (float)Math.Cos( angle ) );
		}

		// Construct a quaternion to rotate around the z axis
		public static Quat rotationZ( float radians )
		{
			float angle = radians * 0.5f;
			return new Quat( 0.0f, 0.0f, (float)Math.Sin( angle ), (float)Math.Cos( angle ) );
		}

		// Use a unit-length quaternion to rotate a 3-D vector
		public static Vector3 rotate( Quat quat, Vector3 vec )
		{
			float tmpX, tmpY, tmpZ, tmpW;
			// These terms form q·v with v treated as a pure quaternion. tmpW is the negated real
			// part.
			tmpX = ( ( ( quat.mW * vec.mX ) + ( quat.mY * vec.mZ ) ) - ( quat.mZ * vec.mY ) );
			tmpY = ( ( ( quat.mW * vec.mY ) + ( quat.mZ * vec.mX ) ) - ( quat.mX * vec.mZ ) );
			tmpZ = ( ( ( quat.mW * vec.mZ ) + ( quat.mX * vec.mY ) ) - ( quat.mY * vec.mX ) );
			tmpW = ( ( ( quat.mX * vec.mX ) + ( quat.mY * vec.mY ) ) + ( quat.mZ * vec.mZ ) );
			// Multiplying by conj(q) completes q·v·q*. A non-unit quat also scales vec by its
			// squared length.
			return new Vector3(
				( ( ( ( tmpW * quat.mX ) + ( tmpX * quat.mW ) ) - ( tmpY * quat.mZ ) ) + ( tmpZ * quat.mY ) ),
				( ( ( ( tmpW * quat.mY ) + ( tmpY * quat.mW ) ) - ( tmpZ * quat.mX ) ) + ( tmpX * quat.mZ ) ),
				( ( ( ( tmpW * quat.mZ ) + ( tmpZ * quat.mW ) ) - ( tmpX * quat.mY ) ) + ( tmpY * quat.mX ) ) );
		}

		// Compute the conjugate of a quaternion
		public static Quat conj( Quat quat )
		{
			// For a unit quaternion, the conjugate is the inverse rotation.
			return new Quat( -quat.mX, -quat.mY, -quat.mZ, quat.mW );
		}

		// Linear interpolation between two quaternions
		// NOTE:
		// Does not clamp t between 0 and 1.
		public static Quat lerp( float t, Quat quat0, Quat quat1 )
		{
			// The result is generally not unit-length. Normalize it before using it as a rotation.
			return ( quat0 + ( ( quat1 - quat0 ) * t ) );
		}

		// Spherical linear interpolation between two quaternions
		// NOTE:
		// Interpolates along the shortest path between orientations.
		// Does not clamp t between 0 and 1.
		public static Quat slerp( float t, Quat unitQuat0, Quat unitQuat1 )
		{
			Quat start;
			float recipSinAngle, scale0, scale1, cosAngle, angle;
			cosAngle = dot( unitQuat0, unitQuat1 );
			// q and -q represent the same rotation. Flipping the start whenever the dot product is
			// negative keeps the path on the shorter arc.
			if ( cosAngle < 0.0f )
			{
				cosAngle = -cosAngle;
				start = ( -unitQuat0 );
			}
			else
			{
				start = unitQuat0;
			}
			// Near cosAngle = 1, sin(angle) approaches zero and its reciprocal blows up. Below an
			// angle of about 0.045 rad, plain linear weights are used.
			if ( cosAngle < 0.999f )
			{
				angle = (float)Math.Acos( cosAngle );
				recipSinAngle = ( 1.0f / (float)Math.Sin( angle ) );
				scale0 = ( (float)Math.Sin( ( ( 1.0f - t ) * angle ) ) * recipSinAngle );
				scale1 = ( (float)Math.Sin( ( t * angle ) ) * recipSinAngle );
			}
			else
			{
				scale0 = ( 1.0f - t );
				scale1 = t;
			}
			// In the linear fallback branch the result is only approximately unit-length.
			return ( ( start * scale0 ) + ( unitQuat1 * scale1 ) );
		}

		public float mX;
		public float mY;
		public float mZ;
		public float mW;
	}
}
