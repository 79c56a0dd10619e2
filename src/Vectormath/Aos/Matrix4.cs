using System;

namespace Vectormath.Aos
{
	// A 4x4 matrix in column-major order
	public struct Matrix4
	{
		// Constructors
		public Matrix4( Matrix4 mat )
		{
			this.mCol0 = mat.mCol0;
			this.mCol1 = mat.mCol1;
			this.mCol2 = mat.mCol2;
			this.mCol3 = mat.mCol3;
		}

		public Matrix4( Vector4 _col0, Vector4 _col1, Vector4 _col2, Vector4 _col3 )
		{
			this.mCol0 = _col0;
			this.mCol1 = _col1;
			this.mCol2 = _col2;
			this.mCol3 = _col3;
		}

		// Construct a 4x4 matrix from a 3x4 transformation matrix
		public Matrix4( Transform3 mat )
		{
			// The basis columns get w = 0 and the translation column w = 1. Points (w = 1) pick up
			// the translation and directions (w = 0) do not.
			this.mCol0 = new Vector4( mat.mCol0, 0.0f );
			this.mCol1 = new Vector4( mat.mCol1, 0.0f );
			this.mCol2 = new Vector4( mat.mCol2, 0.0f );
			this.mCol3 = new Vector4( mat.mCol3, 1.0f );
		}

		// Construct a 4x4 matrix from a 3x3 matrix and a 3-D vector
		public Matrix4( Matrix3 mat, Vector3 translateVec )
		{
			this.mCol0 = new Vector4( mat.mCol0, 0.0f );
			this.mCol1 = new Vector4( mat.mCol1, 0.0f );
			this.mCol2 = new Vector4( mat.mCol2, 0.0f );
			this.mCol3 = new Vector4( translateVec, 1.0f );
		}

		// Construct a 4x4 matrix from a unit-length quaternion and a 3-D vector
		public Matrix4( Quat unitQuat, Vector3 translateVec )
			: this( new Matrix3( unitQuat ), translateVec )
		{
		}

		public Matrix3 getUpper3x3()
		{
			return new Matrix3( mCol0.getXYZ(), mCol1.getXYZ(), mCol2.getXYZ() );
		}

		public Matrix4 setTranslation( Vector3 translateVec )
		{
			mCol3.setXYZ( translateVec );
			// This returns a copy of the struct. Calls chained on the result act on that copy, not
			// on the original variable.
			return this;
		}

		public Vector3 getTranslation()
		{
			return mCol3.getXYZ();
		}

		public Vector4 getCol( int col )
		{
			switch ( col )
			{
				case 0: return mCol0;
				case 1: return mCol1;
				case 2: return mCol2;
				case 3: return mCol3;
			}
			// An index outside 0..3 yields a zero vector instead of throwing.
			return new Vector4( 0f );
		}

		public Vector4 getCol2()
		{
			return mCol2;
		}

		public Vector4 this[ int col ]
		{
			get { return getCol( col ); }
		}

		public Vector4 getRow( int row )
		{
			return new Vector4( mCol0.getElem( row ), mCol1.getElem( row ), mCol2.getElem( row ), mCol3.getElem( row ) );
		}

		// Transform a 4-D vector in place by this matrix
		public void transform( ref Vector4 vec )
		{
			vec = this * vec;
		}

		// Transform a 3-D point in place by this matrix
		public void transform( ref Vector3 pnt )
		{
			// The point is promoted to w = 1 so the translation applies. The resulting w is
			// dropped, not divided out.
			pnt = ( this * new Point3( pnt ) ).getXYZ();
		}

		// Transform the x and y of a 4-D vector in place by this matrix, as a point of the z = 0 plane
		public void transform2d( ref Vector4 vec )
		{
			// The input is treated as (x, y, 0, 1). Only x and y are written back, so vec's z and
			// w are left untouched.
			Vector4 result = this * new Vector4( vec.mX, vec.mY, 0.0f, 1.0f );
			vec.mX = result.mX;
			vec.mY = result.mY;
		}

		public static Matrix4 operator *( Matrix4 first, float scalar )
		{
			return new Matrix4( first.mCol0 * scalar, first.mCol1 * scalar, first.mCol2 * scalar, first.mCol3 * scalar );
		}

		// Multiply a 4x4 matrix by a 4-D vector
		public static Vector4 operator *( Matrix4 first, Vector4 vec )
		{
			return new Vector4(
				( ( ( ( first.mCol0.mX * vec.mX ) + ( first.mCol1.mX * vec.mY ) ) + ( first.mCol2.mX * vec.mZ ) ) + ( first.mCol3.mX * vec.mW ) ),
				( ( ( ( first.mCol0.mY * vec.mX ) + ( first.mCol1.mY * vec.mY ) ) + ( first.mCol2.mY * vec.mZ ) ) + ( first.mCol3.mY * vec.mW ) ),
				( ( ( ( first.mCol0.mZ * vec.mX ) + ( first.mCol1.mZ * vec.mY ) ) + ( first.mCol2.mZ * vec.mZ ) ) + ( first.mCol3.mZ * vec.mW ) ),
				( ( ( ( first.mCol0.mW * vec.mX ) + ( first.mCol1.mW * vec.mY ) ) + ( first.mCol2.mW * vec.mZ ) ) + ( first.mCol3.mW * vec.mW ) ) );
		}

		// Multiply a 4x4 matrix by a 3-D vector (w = 0)
		public static Vector4 operator *( Matrix4 first, Vector3 vec )
		{
			return first * new Vector4( vec, 0.0f );
		}

		// Multiply a 4x4 matrix by a 3-D point (w = 1)
		public static Vector4 operator *( Matrix4 first, Point3 pnt )
		{
			return first * new Vector4( pnt );
		}

		// Multiply two 4x4 matrices
		public static Matrix4 operator *( Matrix4 first, Matrix4 mat )
		{
			return new Matrix4( first * mat.mCol0, first * mat.mCol1, first * mat.mCol2, first * mat.mCol3 );
		}

		public static Matrix4 identity()
		{
			return new Matrix4( new Vector4( 1f, 0f, 0f, 0f ), new Vector4( 0f, 1f, 0f, 0f ), new Vector4( 0f, 0f, 1f, 0f ), new Vector4( 0f, 0f, 0f, 1f ) );
		}

		// Construct a 4x4 matrix to perform translation
		public static Matrix4 translation( Vector3 translateVec )
		{
			return new Matrix4( Matrix3.identity(), translateVec );
		}

		// Construct a 4x4 matrix to perform scaling
		public static Matrix4 scale( Vector3 scaleVec )
		{
			return new Matrix4( Matrix3.scale( scaleVec ), new Vector3( 0f ) );
		}

		// Append (post-multiply) a scale transformation to a 4x4 matrix
		// NOTE:
		// Faster than creating and multiplying a scale transformation matrix.
		public static Matrix4 appendScale( Matrix4 mat, Vector3 scaleVec )
		{
			// This equals mat * scale(scaleVec): each basis column is scaled and the translation
			// column is kept. For scaleVec (2,1,1), only column 0 doubles.
			return new Matrix4( mat.mCol0 * scaleVec.mX, mat.mCol1 * scaleVec.mY, mat.mCol2 * scaleVec.mZ, mat.mCol3 );
		}

		// Construct a 4x4 matrix to rotate around the z axis
		public static Matrix4 rotationZ( float radians )
		{
			return new Matrix4( Matrix3.rotationZ( radians ), new Vector3( 0f ) );
		}

		// Construct a 4x4 matrix to rotate around a unit-length 3-D vector
		public static Matrix4 rotation( float radians, Vector3 unitVec )
		{
			return new Matrix4( Matrix3.rotation( radians, unitVec ), new Vector3( 0f ) );
		}

		// Construct a rotation matrix from a unit-length quaternion
		public static Matrix4 rotation( Quat unitQuat )
		{
			return new Matrix4( unitQuat, new Vector3( 0f ) );
		}

		// Transpose of a 4x4 matrix
		// Compute the inverse of a 4x4 matrix
		// NOTE:
		// Result is unpredictable when the determinant of mat is equal to or near 0.
		public static Matrix4 inverse( Matrix4 mat )
		{
			// mA..mD are column 0, mE..mH column 1, and so on. The x elements of the columns, mA,
			// mE, mI and mM, form the first row.
			float mA = mat.mCol0.mX, mB = mat.mCol0.mY, mC = mat.mCol0.mZ, mD = mat.mCol0.mW;
			float mE = mat.mCol1.mX, mF = mat.mCol1.mY, mG = mat.mCol1.mZ, mH = mat.mCol1.mW;
			float mI = mat.mCol2.mX, mJ = mat.mCol2.mY, mK = mat.mCol2.mZ, mL = mat.mCol2.mW;
			float mM = mat.mCol3.mX, mN = mat.mCol3.mY, mO = mat.mCol3.mZ, mP = mat.mCol3.mW;
			// tmp0..tmp5 are 2x2 minors that are shared among several cofactors.
			float tmp0 = ( ( mK * mD ) - ( mC * mL ) );
			float tmp1 = ( ( mO * mH ) - ( mG * mP ) );
			float tmp2 = ( ( mB * mK ) - ( mJ * mC ) );
			float tmp3 = ( ( mF * mO ) - ( mN * mG ) );
			float tmp4 = ( ( mJ * mD ) - ( mB * mL ) );
			float tmp5 = ( ( mN * mH ) - ( mF * mP ) );
			Vector4 res0 = new Vector4( 0f ), res1 = new Vector4( 0f ), res2 = new Vector4( 0f ), res3 = new Vector4( 0f );
			// res0 holds the cofactors of the first row, which become the first column of the
			// inverse.
			res0.mX = ( ( ( mJ * tmp1 ) - ( mL * tmp3 ) ) - ( mK * tmp5 ) );
			res0.mY = ( ( ( mN * tmp0 ) - ( mP * tmp2 ) ) - ( mO * tmp4 ) );
			res0.mZ = ( ( ( mD * tmp3 ) + ( mC * tmp5 ) ) - ( mB * tmp1 ) );
			res0.mW = ( ( ( mH * tmp2 ) + ( mG * tmp4 ) ) - ( mF * tmp0 ) );
			// The determinant is expanded along the first row. If it is zero, detInv is infinite
			// and the result is inf/NaN with no exception.
			float detInv = ( 1.0f / ( ( ( ( mA * res0.mX ) + ( mE * res0.mY ) ) + ( mI * res0.mZ ) ) + ( mM * res0.mW ) ) );
			// These partial terms use the first set of minors. They must be computed before
			// tmp0..tmp5 are overwritten below.
			res1.mX = ( mI * tmp1 );
			res1.mY = ( mM * tmp0 );
			res1.mZ = ( mA * tmp1 );
			res1.mW = ( mE * tmp0 );
			res3.mX = ( mI * tmp3 );
			res3.mY = ( mM * tmp2 );
			res3.mZ = ( mA * tmp3 );
			res3.mW = ( mE * tmp2 );
			res2.mX = ( mI * tmp5 );
			res2.mY = ( mM * tmp4 );
			res2.mZ = ( mA * tmp5 );
			res2.mW = ( mE * tmp4 );
			// The minors are recomputed from the first and second rows for the remaining cofactor
			// terms.
			tmp0 = ( ( mI * mB ) - ( mA * mJ ) );
			tmp1 = ( ( mM * mF ) - ( mE * mN ) );
			tmp2 = ( ( mI * mD ) - ( mA * mL ) );
			tmp3 = ( ( mM * mH ) - ( mE * mP ) );
			tmp4 = ( ( mI * mC ) - ( mA * mK ) );
			tmp5 = ( ( mM * mG ) - ( mE * mO ) );
			res2.mX = ( ( ( mL * tmp1 ) - ( mJ * tmp3 ) ) + res2.mX );
			res2.mY = ( ( ( mP * tmp0 ) - ( mN * tmp2 ) ) + res2.mY );
			res2.mZ = ( ( ( mB * tmp3 ) - ( mD * tmp1 ) ) - res2.mZ );
			res2.mW = ( ( ( mF * tmp2 ) - ( mH * tmp0 ) ) - res2.mW );
			res3.mX = ( ( ( mJ * tmp5 ) - ( mK * tmp1 ) ) + res3.mX );
			res3.mY = ( ( ( mN * tmp4 ) - ( mO * tmp0 ) ) + res3.mY );
			res3.mZ = ( ( ( mC * tmp1 ) - ( mB * tmp5 ) ) - res3.mZ );
			res3.mW = ( ( ( mG * tmp0 ) - ( mF * tmp4 ) ) - res3.mW );
			res1.mX = ( ( ( mK * tmp3 ) - ( mL * tmp5 ) ) - res1.mX );
			res1.mY = ( ( ( mO * tmp2 ) - ( mP * tmp4 ) ) - res1.mY );
			res1.mZ = ( ( ( mD * tmp5 ) - ( mC * tmp3 ) ) + res1.mZ );
			res1.mW = ( ( ( mH * tmp4 ) - ( mG * tmp2 ) ) + res1.mW );
			return new Matrix4( res0 * detInv, res1 * detInv, res2 * detInv, res3 * detInv );
		}

		// Compute the inverse of a 4x4 matrix, expected to have an orthogonal upper-left 3x3 submatrix and a last row of (0,0,0,1)
		public static Matrix4 orthoInverse( Matrix4 mat )
		{
			// For an orthogonal R, the inverse of [R | t] is [Rᵀ | -Rᵀt]. If the upper 3x3
			// contains scale or shear, the result is not the inverse.
			Matrix3 inv = Matrix3.transpose( mat.getUpper3x3() );
			return new Matrix4( inv, -( inv * mat.getTranslation() ) );
		}

		// Construct viewing matrix based on eye position, position looked at, and up direction
		public static Matrix4 lookAt( Point3 eyePos, Point3 lookAtPos, Vector3 upVec )
		{
			Vector3 v3Y = Vector3.normalize( upVec );
			// The z axis points from the target toward the eye, so the view looks down -z.
			Vector3 v3Z = Vector3.normalize( eyePos - lookAtPos );
			// If upVec is parallel to the viewing direction, this cross product is zero and x has
			// no defined direction.
			Vector3 v3X = Vector3.normalize( Vector3.cross( v3Y, v3Z ) );
			// y is rebuilt from z and x so the basis is orthonormal even when upVec is not
			// perpendicular to the view.
			v3Y = Vector3.cross( v3Z, v3X );
			Matrix4 m4EyeFrame = new Matrix4( new Vector4( v3X ), new Vector4( v3Y ), new Vector4( v3Z ), new Vector4( eyePos ) );
			// The eye frame maps camera space to world space. Its inverse is the view matrix.
			return orthoInverse( m4EyeFrame );
		}

		// Construct an orthographic projection matrix
		public static Matrix4 orthographic( float left, float right, float bottom, float top, float zNear, float zFar )
		{
			float sum_rl = ( right + left );
			float sum_tb = ( top + bottom );
			float sum_nf = ( zNear + zFar );
			// Equal bounds divide by zero and produce infinite elements. For left = -2 and right =
			// 2, inv_rl = 0.25, giving an x scale of 0.5 and an offset of 0.
			float inv_rl = ( 1.0f / ( right - left ) );
			float inv_tb = ( 1.0f / ( top - bottom ) );
			// Along z, -zNear maps to -1 and -zFar maps to 1.
			float inv_nf = ( 1.0f / ( zNear - zFar ) );
			return new Matrix4(
				new Vector4( ( inv_rl + inv_rl ), 0.0f, 0.0f, 0.0f ),
				new Vector4( 0.0f, ( inv_tb + inv_tb ), 0.0f, 0.0f ),
				new Vector4( 0.0f, 0.0f, ( inv_nf + inv_nf ), 0.0f ),
				new Vector4( ( -sum_rl * inv_rl ), ( -sum_tb * inv_tb ), ( sum_nf * inv_nf ), 1.0f ) );
		}

		public Vector4 mCol0;
		public Vector4 mCol1;
		public Vector4 mCol2;
		public Vector4 mCol3;
	}
}
