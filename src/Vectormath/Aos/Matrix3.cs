using System;

namespace Vectormath.Aos
{
	// A 3x3 matrix in column-major order
	public struct Matrix3
	{
		// Constructors
		public Matrix3( Matrix3 mat )
		{
			this.mCol0 = mat.mCol0;
			this.mCol1 = mat.mCol1;
			this.mCol2 = mat.mCol2;
		}

		public Matrix3( Vector3 _col0, Vector3 _col1, Vector3 _col2 )
		{
			this.mCol0 = _col0;
			this.mCol1 = _col1;
			this.mCol2 = _col2;
		}

		// Construct a 3x3 rotation matrix from a unit-length quaternion
		public Matrix3( Quat unitQuat )
		{
			float qx = unitQuat.mX, qy = unitQuat.mY, qz = unitQuat.mZ, qw = unitQuat.mW;
			// Doubling here makes every product below already 2·a·b, the factor the rotation
			// formula needs. The identity quaternion (0,0,0,1) zeroes them all and yields the
			// identity matrix.
			float qx2 = qx + qx, qy2 = qy + qy, qz2 = qz + qz;
			float qxqx2 = qx * qx2, qxqy2 = qx * qy2, qxqz2 = qx * qz2, qxqw2 = qw * qx2;
			float qyqy2 = qy * qy2, qyqz2 = qy * qz2, qyqw2 = qw * qy2;
			float qzqz2 = qz * qz2, qzqw2 = qw * qz2;
			this.mCol0 = new Vector3( ( ( 1.0f - qyqy2 ) - qzqz2 ), ( qxqy2 + qzqw2 ), ( qxqz2 - qyqw2 ) );
			this.mCol1 = new Vector3( ( qxqy2 - qzqw2 ), ( ( 1.0f - qxqx2 ) - qzqz2 ), ( qyqz2 + qxqw2 ) );
			this.mCol2 = new Vector3( ( qxqz2 + qyqw2 ), ( qyqz2 - qxqw2 ), ( ( 1.0f - qxqx2 ) - qyqy2 ) );
		}

		public Vector3 getCol2()
		{
			return mCol2;
		}

		public Vector3 getRow( int row )
		{
			// Storage is column-major, so a row is gathered from element `row` of each column.
			return new Vector3( mCol0.getElem( row ), mCol1.getElem( row ), mCol2.getElem( row ) );
		}

		public static Matrix3 operator +( Matrix3 first, Matrix3 mat )
		{
			return new Matrix3( first.mCol0 + mat.mCol0, first.mCol1 + mat.mCol1, first.mCol2 + mat.mCol2 );
		}

		public static Vector3 operator *( Matrix3 first, Vector3 vec )
		{
			// The result is the columns weighted by vec's x, y and z and summed.
			return new Vector3(
				( ( ( first.mCol0.mX * vec.mX ) + ( first.mCol1.mX * vec.mY ) ) + ( first.mCol2.mX * vec.mZ ) ),
				( ( ( first.mCol0.mY * vec.mX ) + ( first.mCol1.mY * vec.mY ) ) + ( first.mCol2.mY * vec.mZ ) ),
				( ( ( first.mCol0.mZ * vec.mX ) + ( first.mCol1.mZ * vec.mY ) ) + ( first.mCol2.mZ * vec.mZ ) ) );
		}

		public static Matrix3 operator *( Matrix3 first, Matrix3 mat )
		{
			// Column j of the product is first applied to column j of mat, so the product applies
			// mat first and then first.
			return new Matrix3( first * mat.mCol0, first * mat.mCol1, first * mat.mCol2 );
		}

		public static Matrix3 identity()
		{
			return new Matrix3( Vector3.xAxis(), Vector3.yAxis(), Vector3.zAxis() );
		}

		// Construct a 3x3 matrix to rotate around the x axis
		public static Matrix3 rotationX( float radians )
		{
			float s = (float)Math.Sin( radians ), c = (float)Math.Cos( radians );
			// Each column is where that axis lands. For radians = π/2, y maps to z and z maps to
			// -y.
			return new Matrix3( Vector3.xAxis(), new Vector3( 0.0f, c, s ), new Vector3( 0.0f, -s, c ) );
		}

		// Construct a 3x3 matrix to rotate around the y axis
		public static Matrix3 rotationY( float radians )
		{
			float s = (float)Math.Sin( radians ), c = (float)Math.Cos( radians );
			return new Matrix3( new Vector3( c, 0.0f, -s ), Vector3.yAxis(), new Vector3( s, 0.0f, c ) );
		}

		// Construct a 3x3 matrix to rotate around the z axis
		public static Matrix3 rotationZ( float radians )
		{
			float s = (float)Math.Sin( radians ), c = (float)Math.Cos( radians );
			return new Matrix3( new Vector3( c, s, 0.0f ), new Vector3( -s, c, 0.0f ), Vector3.zAxis() );
		}

		// Construct a 3x3 matrix to rotate around a unit-length 3-D vector
		public static Matrix3 rotation( float radians, Vector3 unitVec )
		{
			float x = unitVec.mX, y = unitVec.mY, z = unitVec.mZ;
			float s = (float)Math.Sin( radians ), c = (float)Math.Cos( radians );
			float xy = x * y, yz = y * z, zx = z * x;
			float oneMinusC = 1.0f - c;
			return new Matrix3(
				new Vector3( ( ( ( x * x ) * oneMinusC ) + c ), ( ( xy * oneMinusC ) + ( z * s ) ), ( ( zx * oneMinusC ) - ( y * s ) ) ),
				new Vector3( ( ( xy * oneMinusC ) - ( z * s ) ), ( ( ( y * y ) * oneMinusC ) + c ), ( ( yz * oneMinusC ) + ( x * s ) ) ),
				new Vector3( ( ( zx * oneMinusC ) + ( y * s ) ), ( ( yz * oneMinusC ) - ( x * s ) ), ( ( ( z * z ) * oneMinusC ) + c ) ) );
		}

		// Construct a 3x3 matrix to perform scaling
		public static Matrix3 scale( Vector3 scaleVec )
		{
			return new Matrix3( new Vector3( scaleVec.mX, 0f, 0f ), new Vector3( 0f, scaleVec.mY, 0f ), new Vector3( 0f, 0f, scaleVec.mZ ) );
		}

		// Transpose of a 3x3 matrix
		public static Matrix3 transpose( Matrix3 mat )
		{
			return new Matrix3( mat.getRow( 0 ), mat.getRow( 1 ), mat.getRow( 2 ) );
		}

		// Compute the inverse of a 3x3 matrix
		// NOTE:
		// Result is unpredictable when the determinant of mat is equal to or near 0.
		public static Matrix3 inverse( Matrix3 mat )
		{
			// Each inverse row is the cross product of the other two columns. Column k of the
			// result takes component k of tmp0, tmp1 and tmp2, which makes tmp0..tmp2 the rows.
			Vector3 tmp0 = Vector3.cross( mat.mCol1, mat.mCol2 );
			Vector3 tmp1 = Vector3.cross( mat.mCol2, mat.mCol0 );
			Vector3 tmp2 = Vector3.cross( mat.mCol0, mat.mCol1 );
			// This is the same scalar triple product as determinant(). A zero determinant gives an
			// infinite detinv and inf/NaN elements rather than an exception.
			float detinv = ( 1.0f / Vector3.dot( mat.mCol2, tmp2 ) );
			return new Matrix3(
				new Vector3( ( tmp0.mX * detinv ), ( tmp1.mX * detinv ), ( tmp2.mX * detinv ) ),
				new Vector3( ( tmp0.mY * detinv ), ( tmp1.mY * detinv ), ( tmp2.mY * detinv ) ),
				new Vector3( ( tmp0.mZ * detinv ), ( tmp1.mZ * detinv ), ( tmp2.mZ * detinv ) ) );
		}

		// Determinant of a 3x3 matrix
		public static float determinant( Matrix3 mat )
		{
			// Scalar triple product. For example, identity gives 1 and scale((2,3,4)) gives 24.
			return Vector3.dot( mat.mCol2, Vector3.cross( mat.mCol0, mat.mCol1 ) );
		}

		public Vector3 mCol0;
		public Vector3 mCol1;
		public Vector3 mCol2;
	}
}
