// Stands in for Bullet's LinearMath in the C# port the game was built on (btVector3, btQuaternion,
// btMatrix3x3, btTransform): value types with the maths of the original.
using System;
using System.Diagnostics.CodeAnalysis;

namespace bullet
{
	public struct btVector3
	{
		public float m_floats0;
		public float m_floats1;
		public float m_floats2;
		public float m_floats3;

		public btVector3(float x, float y, float z)
		{
			m_floats0 = x; m_floats1 = y; m_floats2 = z; m_floats3 = 0.0f;
		}

		public btVector3(btVector3 v)
		{
			m_floats0 = v.m_floats0; m_floats1 = v.m_floats1; m_floats2 = v.m_floats2; m_floats3 = v.m_floats3;
		}

		public void setValue(float x, float y, float z)
		{
			m_floats0 = x; m_floats1 = y; m_floats2 = z; m_floats3 = 0.0f;
		}

		public float dot(btVector3 v) { return m_floats0 * v.m_floats0 + m_floats1 * v.m_floats1 + m_floats2 * v.m_floats2; }

		public btVector3 cross(btVector3 v)
		{
			return new btVector3(m_floats1 * v.m_floats2 - m_floats2 * v.m_floats1,
								 m_floats2 * v.m_floats0 - m_floats0 * v.m_floats2,
								 m_floats0 * v.m_floats1 - m_floats1 * v.m_floats0);
		}

		public float length2() { return dot(this); }

		public float length() { return (float)Math.Sqrt(length2()); }

		public btVector3 normalize()
		{
			this = this / length();
			return this;
		}

		public btVector3 normalized() { return this / length(); }

		public void setInterpolate3(btVector3 v0, btVector3 v1, float rt)
		{
			float s = 1.0f - rt;
			m_floats0 = s * v0.m_floats0 + rt * v1.m_floats0;
			m_floats1 = s * v0.m_floats1 + rt * v1.m_floats1;
			m_floats2 = s * v0.m_floats2 + rt * v1.m_floats2;
		}

		internal float get(int i) { return i == 0 ? m_floats0 : (i == 1 ? m_floats1 : m_floats2); }

		public static btVector3 operator +(btVector3 a, btVector3 b) { return new btVector3(a.m_floats0 + b.m_floats0, a.m_floats1 + b.m_floats1, a.m_floats2 + b.m_floats2); }
		public static btVector3 operator -(btVector3 a, btVector3 b) { return new btVector3(a.m_floats0 - b.m_floats0, a.m_floats1 - b.m_floats1, a.m_floats2 - b.m_floats2); }
		public static btVector3 operator -(btVector3 a) { return new btVector3(-a.m_floats0, -a.m_floats1, -a.m_floats2); }
		public static btVector3 operator *(btVector3 a, float s) { return new btVector3(a.m_floats0 * s, a.m_floats1 * s, a.m_floats2 * s); }
		public static btVector3 operator *(float s, btVector3 a) { return a * s; }
		public static btVector3 operator /(btVector3 a, float s) { return a * (1.0f / s); }
		// per element, as in Bullet
		public static btVector3 operator *(btVector3 a, btVector3 b) { return new btVector3(a.m_floats0 * b.m_floats0, a.m_floats1 * b.m_floats1, a.m_floats2 * b.m_floats2); }
	}

	public struct btQuaternion
	{
		public float m_floats0;
		public float m_floats1;
		public float m_floats2;
		public float m_floats3;

		public btQuaternion(float x, float y, float z, float w)
		{
			m_floats0 = x; m_floats1 = y; m_floats2 = z; m_floats3 = w;
		}

		internal btQuaternion normalized()
		{
			float l = 1.0f / (float)Math.Sqrt(m_floats0 * m_floats0 + m_floats1 * m_floats1 + m_floats2 * m_floats2 + m_floats3 * m_floats3);
			return new btQuaternion(m_floats0 * l, m_floats1 * l, m_floats2 * l, m_floats3 * l);
		}

		public static btQuaternion operator *(btQuaternion q1, btQuaternion q2)
		{
			return new btQuaternion(
				q1.m_floats3 * q2.m_floats0 + q1.m_floats0 * q2.m_floats3 + q1.m_floats1 * q2.m_floats2 - q1.m_floats2 * q2.m_floats1,
				q1.m_floats3 * q2.m_floats1 + q1.m_floats1 * q2.m_floats3 + q1.m_floats2 * q2.m_floats0 - q1.m_floats0 * q2.m_floats2,
				q1.m_floats3 * q2.m_floats2 + q1.m_floats2 * q2.m_floats3 + q1.m_floats0 * q2.m_floats1 - q1.m_floats1 * q2.m_floats0,
				q1.m_floats3 * q2.m_floats3 - q1.m_floats0 * q2.m_floats0 - q1.m_floats1 * q2.m_floats1 - q1.m_floats2 * q2.m_floats2);
		}
	}

	// rows m_el0..m_el2
	public struct btMatrix3x3
	{
		public btVector3 m_el0;
		public btVector3 m_el1;
		public btVector3 m_el2;

		public btMatrix3x3(btMatrix3x3 other)
		{
			m_el0 = other.m_el0; m_el1 = other.m_el1; m_el2 = other.m_el2;
		}

		internal btMatrix3x3(btVector3 row0, btVector3 row1, btVector3 row2)
		{
			m_el0 = row0; m_el1 = row1; m_el2 = row2;
		}

		public void setValue(float xx, float xy, float xz, float yx, float yy, float yz, float zx, float zy, float zz)
		{
			m_el0 = new btVector3(xx, xy, xz);
			m_el1 = new btVector3(yx, yy, yz);
			m_el2 = new btVector3(zx, zy, zz);
		}

		public void setIdentity() { setValue(1, 0, 0, 0, 1, 0, 0, 0, 1); }

		internal btVector3 getColumn(int i) { return new btVector3(m_el0.get(i), m_el1.get(i), m_el2.get(i)); }

		public void setRotation(btQuaternion q)
		{
			float d = q.m_floats0 * q.m_floats0 + q.m_floats1 * q.m_floats1 + q.m_floats2 * q.m_floats2 + q.m_floats3 * q.m_floats3;
			float s = 2.0f / d;
			float xs = q.m_floats0 * s, ys = q.m_floats1 * s, zs = q.m_floats2 * s;
			float wx = q.m_floats3 * xs, wy = q.m_floats3 * ys, wz = q.m_floats3 * zs;
			float xx = q.m_floats0 * xs, xy = q.m_floats0 * ys, xz = q.m_floats0 * zs;
			float yy = q.m_floats1 * ys, yz = q.m_floats1 * zs, zz = q.m_floats2 * zs;
			setValue(1.0f - (yy + zz), xy - wz, xz + wy,
					 xy + wz, 1.0f - (xx + zz), yz - wx,
					 xz - wy, yz + wx, 1.0f - (xx + yy));
		}

		public void getRotation(ref btQuaternion q)
		{
			float trace = m_el0.m_floats0 + m_el1.m_floats1 + m_el2.m_floats2;
			if (trace > 0.0f)
			{
				float s = (float)Math.Sqrt(trace + 1.0f);
				float t = 0.5f / s;
				q = new btQuaternion((m_el2.m_floats1 - m_el1.m_floats2) * t, (m_el0.m_floats2 - m_el2.m_floats0) * t, (m_el1.m_floats0 - m_el0.m_floats1) * t, s * 0.5f);
			}
			else
			{
				int i = m_el0.m_floats0 < m_el1.m_floats1 ? (m_el1.m_floats1 < m_el2.m_floats2 ? 2 : 1) : (m_el0.m_floats0 < m_el2.m_floats2 ? 2 : 0);
				int j = (i + 1) % 3;
				int k = (i + 2) % 3;
				float s = (float)Math.Sqrt(row(i).get(i) - row(j).get(j) - row(k).get(k) + 1.0f);
				float[] v = new float[4];
				v[i] = s * 0.5f;
				s = 0.5f / s;
				v[3] = (row(k).get(j) - row(j).get(k)) * s;
				v[j] = (row(j).get(i) + row(i).get(j)) * s;
				v[k] = (row(k).get(i) + row(i).get(k)) * s;
				q = new btQuaternion(v[0], v[1], v[2], v[3]);
			}
		}

		private btVector3 row(int i) { return i == 0 ? m_el0 : (i == 1 ? m_el1 : m_el2); }

		public btMatrix3x3 transpose() { return new btMatrix3x3(getColumn(0), getColumn(1), getColumn(2)); }

		public btMatrix3x3 inverse()
		{
			btVector3 co = new btVector3(cofac(1, 1, 2, 2), cofac(1, 2, 2, 0), cofac(1, 0, 2, 1));
			float s = 1.0f / m_el0.dot(co);
			btMatrix3x3 r = new btMatrix3x3();
			r.setValue(co.m_floats0 * s, cofac(0, 2, 2, 1) * s, cofac(0, 1, 1, 2) * s,
					   co.m_floats1 * s, cofac(0, 0, 2, 2) * s, cofac(0, 2, 1, 0) * s,
					   co.m_floats2 * s, cofac(0, 1, 2, 0) * s, cofac(0, 0, 1, 1) * s);
			return r;
		}

		private float cofac(int r1, int c1, int r2, int c2) { return row(r1).get(c1) * row(r2).get(c2) - row(r1).get(c2) * row(r2).get(c1); }

		// this * diag(s)
		internal btMatrix3x3 scaled(btVector3 s)
		{
			return new btMatrix3x3(m_el0 * s, m_el1 * s, m_el2 * s);
		}

		public static btVector3 operator *(btMatrix3x3 m, btVector3 v) { return new btVector3(m.m_el0.dot(v), m.m_el1.dot(v), m.m_el2.dot(v)); }

		// v^T * m, the transposed matrix applied to v
		public static btVector3 operator *(btVector3 v, btMatrix3x3 m) { return new btVector3(m.getColumn(0).dot(v), m.getColumn(1).dot(v), m.getColumn(2).dot(v)); }

		public static btMatrix3x3 operator *(btMatrix3x3 a, btMatrix3x3 b)
		{
			btVector3 c0 = b.getColumn(0), c1 = b.getColumn(1), c2 = b.getColumn(2);
			return new btMatrix3x3(new btVector3(a.m_el0.dot(c0), a.m_el0.dot(c1), a.m_el0.dot(c2)),
								   new btVector3(a.m_el1.dot(c0), a.m_el1.dot(c1), a.m_el1.dot(c2)),
								   new btVector3(a.m_el2.dot(c0), a.m_el2.dot(c1), a.m_el2.dot(c2)));
		}
	}

	public struct btTransform
	{
		private btMatrix3x3 m_basis;
		private btVector3 m_origin;

		public btTransform(btMatrix3x3 basis, btVector3 origin)
		{
			m_basis = basis; m_origin = origin;
		}

		public btTransform(btTransform other)
		{
			m_basis = other.m_basis; m_origin = other.m_origin;
		}

		// the port's stand-in for the C++ default constructor
		public void Constructor() { setIdentity(); }

		[UnscopedRef] public ref btMatrix3x3 getBasis() { return ref m_basis; }

		[UnscopedRef] public ref btVector3 getOrigin() { return ref m_origin; }

		public void setOrigin(btVector3 origin) { m_origin = origin; }

		public void setRotation(btQuaternion q) { m_basis.setRotation(q); }

		public btQuaternion getRotation()
		{
			btQuaternion q = new btQuaternion();
			m_basis.getRotation(ref q);
			return q;
		}

		public void setIdentity()
		{
			m_basis.setIdentity();
			m_origin = new btVector3(0.0f, 0.0f, 0.0f);
		}

		public btVector3 invXform(btVector3 v) { return (v - m_origin) * m_basis; }

		internal btTransform inverse()
		{
			btMatrix3x3 inv = m_basis.transpose();
			return new btTransform(inv, inv * -m_origin);
		}

		public static btVector3 operator *(btTransform t, btVector3 v) { return t.m_basis * v + t.m_origin; }

		public static btTransform operator *(btTransform a, btTransform b) { return new btTransform(a.m_basis * b.m_basis, a * b.m_origin); }
	}
}
