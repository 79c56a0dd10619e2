using System;

namespace Vectormath.Aos
{
	// A 3x4 affine transformation: a 3x3 upper part and a translation
	public struct Transform3
	{
		// Constructors
		public Transform3( Transform3 tfrm )
		{
			this.mCol0 = tfrm.mCol0;
			this.mCol1 = tfrm.mCol1;
			this.mCol2 = tfrm.mCol2;
			this.mCol3 = tfrm.mCol3;
		}

		public Transform3( Vector3 _col0, Vector3 _col1, Vector3 _col2, Vector3 _col3 )
		{
			this.mCol0 = _col0;
			this.mCol1 = _col1;
			this.mCol2 = _col2;
			this.mCol3 = _col3;
		}

		public Transform3( Matrix3 tfrm, Vector3 translateVec )
		{
			this.mCol0 = tfrm.mCol0;
			this.mCol1 = tfrm.mCol1;
			this.mCol2 = tfrm.mCol2;
			this.mCol3 = translateVec;
		}

		public Transform3( Quat unitQuat, Vector3 translateVec )
			: this( new Matrix3( unitQuat ), translateVec )
		{
		}

		public Transform3 setUpper3x3( Matrix3 tfrm )
		{
			mCol0 = tfrm.mCol0;
			mCol1 = tfrm.mCol1;
			mCol2 = tfrm.mCol2;
			return this;
		}

		public Matrix3 getUpper3x3()
		{
			return new Matrix3( mCol0, mCol1, mCol2 );
		}

		public Transform3 setTranslation( Vector3 translateVec )
		{
			mCol3 = translateVec;
			return this;
		}

		public Vector3 getTranslation()
		{
			return mCol3;
		}

		// Multiply a 3x4 transformation matrix by a 3-D vector
		public static Vector3 operator *( Transform3 first, Vector3 vec )
		{
			return first.getUpper3x3() * vec;
		}

		// Multiply a 3x4 transformation matrix by a 3-D point
		public static Point3 operator *( Transform3 first, Point3 pnt )
		{
			Vector3 v = first.getUpper3x3() * new Vector3( pnt ) + first.mCol3;
			return new Point3( v );
		}

		// Multiply two 3x4 transformation matrices
		public static Transform3 operator *( Transform3 first, Transform3 tfrm )
		{
			Matrix3 upper = first.getUpper3x3();
			return new Transform3( upper * tfrm.getUpper3x3(), upper * tfrm.mCol3 + first.mCol3 );
		}

		public static Transform3 identity()
		{
			return new Transform3( Matrix3.identity(), new Vector3( 0f ) );
		}

		// Compute the inverse of a 3x4 transformation matrix
		// NOTE:
		// Result is unpredictable when the determinant of the left 3x3 submatrix is equal to or near 0.
		public static Transform3 inverse( Transform3 tfrm )
		{
			Matrix3 inv = Matrix3.inverse( tfrm.getUpper3x3() );
			return new Transform3( inv, -( inv * tfrm.mCol3 ) );
		}

		// Compute the inverse of a 3x4 transformation matrix, expected to have an orthogonal upper-left 3x3 submatrix
		public static Transform3 orthoInverse( Transform3 tfrm )
		{
			Matrix3 inv = Matrix3.transpose( tfrm.getUpper3x3() );
			return new Transform3( inv, -( inv * tfrm.mCol3 ) );
		}

		public Vector3 mCol0;
		public Vector3 mCol1;
		public Vector3 mCol2;
		public Vector3 mCol3;
	}
}
