/*
 * Converts vectors, quaternions, 3x3 matrices and transforms between Bullet physics types,
 * Vectormath Aos types and M3G Transform objects. Bullet matrices hold rows in m_el0 to m_el2
 * while Aos matrices hold columns, so each matrix conversion moves element j of every Bullet row
 * into Aos column j and leaves the matrix values unchanged. Transform conversions carry only the
 * upper 3x3 and the translation, with the 4x4 bottom row set to 0, 0, 0, 1.
 */
using microedition.m3g;
using bullet;
using Vectormath.Aos;

namespace cynovik.physics
{
	public class BulletConversion
	{
		public static Vector3 BulletToAos(btVector3 v)
		{
			return new Vector3(v.m_floats0, v.m_floats1, v.m_floats2);
		}

		public static Quat BulletToAos(btQuaternion q)
		{
			return new Quat(q.m_floats0, q.m_floats1, q.m_floats2, q.m_floats3);
		}

		// only the 3x3 part
		public static void BulletToAos(btMatrix3x3 m, ref Matrix3 out_)
		{
			btVector3 c0 = m.m_el0;
			btVector3 c1 = m.m_el1;
			btVector3 c2 = m.m_el2;

			// Example: Bullet rows (a, b, c), (d, e, f), (g, h, i) give Aos columns (a, d, g), (b,
			// e, h), (c, f, i).
			out_.mCol0 = new Vector3(c0.m_floats0, c1.m_floats0, c2.m_floats0);
			out_.mCol1 = new Vector3(c0.m_floats1, c1.m_floats1, c2.m_floats1);
			out_.mCol2 = new Vector3(c0.m_floats2, c1.m_floats2, c2.m_floats2);
		}

		// only the 3x3 part
		public static Matrix3 BulletToAos(btMatrix3x3 m)
		{
			Matrix3 result = new Matrix3();
			BulletToAos(m, ref result);
			return result;
		}

		public static void BulletToAos(ref btTransform t, ref Matrix4 out_)
		{
			btMatrix3x3 basis = t.getBasis();
			btVector3 c0 = basis.m_el0;
			btVector3 c1 = basis.m_el1;
			btVector3 c2 = basis.m_el2;
			btVector3 origin = t.getOrigin();

			// The basis fills the first three columns with w 0, and the origin becomes the fourth
			// column with w 1. The matrix then applies the translation to points but not to
			// directions.
			out_.mCol0 = new Vector4(c0.m_floats0, c1.m_floats0, c2.m_floats0, 0.0f);
			out_.mCol1 = new Vector4(c0.m_floats1, c1.m_floats1, c2.m_floats1, 0.0f);
			out_.mCol2 = new Vector4(c0.m_floats2, c1.m_floats2, c2.m_floats2, 0.0f);
			out_.mCol3 = new Vector4(origin.m_floats0, origin.m_floats1, origin.m_floats2, 1.0f);
		}

		public static Matrix4 BulletToAos(ref btTransform t)
		{
			Matrix4 result = new Matrix4();
			BulletToAos(ref t, ref result);
			return result;
		}

		public static Vector4 BulletToAosVector4(btVector3 v)
		{
			// Unlike BulletToAos, this keeps Bullet's fourth stored float as w;
			// AosToBullet(Vector4) writes w back into the same slot.
			return new Vector4(v.m_floats0, v.m_floats1, v.m_floats2, v.m_floats3);
		}

		public static btVector3 AosToBullet(Vector3 v)
		{
			return new btVector3(v.mX, v.mY, v.mZ);
		}

		public static btVector3 AosToBullet(Vector4 v)
		{
			btVector3 result = new btVector3(v.mX, v.mY, v.mZ);
			result.m_floats3 = v.mW;
			return result;
		}

		public static btQuaternion AosToBullet(Quat q)
		{
			btQuaternion result = new btQuaternion(q.mX, q.mY, q.mZ, q.mW);
			return result;
		}

		// only the 3x3 part
		public static void AosToBullet(Matrix3 m, ref btMatrix3x3 out_)
		{
			Vector3 c0 = m.mCol0;
			Vector3 c1 = m.mCol1;
			Vector3 c2 = m.mCol2;

			out_.m_el0 = new btVector3(c0.mX, c1.mX, c2.mX);
			out_.m_el1 = new btVector3(c0.mY, c1.mY, c2.mY);
			out_.m_el2 = new btVector3(c0.mZ, c1.mZ, c2.mZ);
		}

		// only the 3x3 part
		public static btMatrix3x3 AosToBullet(Matrix3 m)
		{
			btMatrix3x3 result = new btMatrix3x3();
			AosToBullet(m, ref result);
			return result;
		}

		public static btTransform AosToBullet(Matrix4 m)
		{
			// Values in the 4x4 matrix's bottom row are dropped, since only the upper 3x3 and the
			// translation are read.
			btMatrix3x3 basis = new btMatrix3x3(AosToBullet(m.getUpper3x3()));
			btVector3 origin = new btVector3(AosToBullet(m.getTranslation()));
			btTransform result = new btTransform(basis, origin);
			return result;
		}

		public static btTransform M3gToBullet(Transform t)
		{
			Matrix4 m = t.GetMatrix();
			Vector4 c0 = new Vector4(m.mCol0);
			Vector4 c1 = new Vector4(m.mCol1);
			Vector4 c2 = new Vector4(m.mCol2);
			Vector4 c3 = new Vector4(m.mCol3);
			btTransform result = new btTransform();
			result.Constructor();
			result.getOrigin().setValue(c3.mX, c3.mY, c3.mZ);
			// setValue takes its nine values row by row, so each row here is built from the x, y
			// or z parts of the three M3G columns. This is the same transposition as in
			// AosToBullet(Matrix3).
			result.getBasis().setValue(
				c0.mX, c1.mX, c2.mX,
				c0.mY, c1.mY, c2.mY,
				c0.mZ, c1.mZ, c2.mZ
			);

			return result;
		}

		public static void BulletToM3G(ref btTransform tBullet, Transform t)
		{
			btMatrix3x3 basis = tBullet.getBasis();
			btVector3 c0 = basis.m_el0;
			btVector3 c1 = basis.m_el1;
			btVector3 c2 = basis.m_el2;
			btVector3 origin = tBullet.getOrigin();
			// All four columns of the matrix read from t are overwritten below, so t's previous
			// value does not affect the result. The new matrix is then stored back with Set.
			Matrix4 matrix = t.GetMatrix();

			Vector4 m0 = new Vector4(c0.m_floats0, c1.m_floats0, c2.m_floats0, 0.0f);
			Vector4 m1 = new Vector4(c0.m_floats1, c1.m_floats1, c2.m_floats1, 0.0f);
			Vector4 m2 = new Vector4(c0.m_floats2, c1.m_floats2, c2.m_floats2, 0.0f);
			Vector4 m3 = new Vector4(origin.m_floats0, origin.m_floats1, origin.m_floats2, 1.0f);
			matrix.mCol0 = m0;
			matrix.mCol1 = m1;
			matrix.mCol2 = m2;
			matrix.mCol3 = m3;
			t.Set(matrix);
		}
	}
}
