// Stands in for Bullet's collision shapes in the C# port the game was built on: boxes, cylinders,
// static planes, compounds and triangle meshes, with what the stand-in's contact and ray tests need.
using System;
using System.Collections.Generic;

namespace bullet
{
	public interface btTriangleCallback
	{
		void processTriangle(btVector3[] triangle, int partId, int triangleIndex);
	}

	public abstract class btCollisionShape
	{
		private object m_userPointer;

		public object getUserPointer() { return m_userPointer; }
		public void setUserPointer(object userPointer) { m_userPointer = userPointer; }

		public abstract void getAabb(ref btTransform t, out btVector3 aabbMin, out btVector3 aabbMax);

		/// <summary>
		/// Bullet makes this pure virtual on btCollisionShape; in this stub any shape that does not
		/// override it, such as the plane, the triangle and the triangle mesh, gets zero inertia.
		/// </summary>
		public virtual void calculateLocalInertia(float mass, ref btVector3 inertia)
		{
			inertia = new btVector3(0.0f, 0.0f, 0.0f);
		}

		public virtual void Destructor() { }

		// inertia of a solid box, as Bullet approximates most shapes
		internal static btVector3 BoxInertia(float mass, btVector3 halfExtents)
		{
			float lx = 2.0f * halfExtents.m_floats0, ly = 2.0f * halfExtents.m_floats1, lz = 2.0f * halfExtents.m_floats2;
			return new btVector3(mass / 12.0f * (ly * ly + lz * lz), mass / 12.0f * (lx * lx + lz * lz), mass / 12.0f * (lx * lx + ly * ly));
		}

		internal static void TransformAabb(btVector3 halfExtents, ref btTransform t, out btVector3 aabbMin, out btVector3 aabbMax)
		{
			btMatrix3x3 b = t.getBasis();
			btVector3 abs0 = new btVector3(Math.Abs(b.m_el0.m_floats0), Math.Abs(b.m_el0.m_floats1), Math.Abs(b.m_el0.m_floats2));
			btVector3 abs1 = new btVector3(Math.Abs(b.m_el1.m_floats0), Math.Abs(b.m_el1.m_floats1), Math.Abs(b.m_el1.m_floats2));
			btVector3 abs2 = new btVector3(Math.Abs(b.m_el2.m_floats0), Math.Abs(b.m_el2.m_floats1), Math.Abs(b.m_el2.m_floats2));
			btVector3 extent = new btVector3(abs0.dot(halfExtents), abs1.dot(halfExtents), abs2.dot(halfExtents));
			aabbMin = t.getOrigin() - extent;
			aabbMax = t.getOrigin() + extent;
		}
	}

	// A convex shape knows the points of its surface that the stand-in tests against other shapes,
	// and how deep a point lies inside it.
	public abstract class btConvexShape : btCollisionShape
	{
		internal abstract btVector3[] getSamplePoints();

		// local point inside: outward local normal and depth
		internal abstract bool penetration(btVector3 p, out btVector3 normal, out float depth);

		// local ray: fraction and local normal of the entry point
		internal abstract bool rayTest(btVector3 from, btVector3 to, out float fraction, out btVector3 normal);
	}

	public class btBoxShape : btConvexShape
	{
		private btVector3 m_halfExtents;
		private btVector3[] m_samples;

		public btBoxShape(btVector3 boxHalfExtents)
		{
			m_halfExtents = boxHalfExtents;
			m_samples = new btVector3[20];
			int n = 0;
			for (int x = -1; x <= 1; x++)
				for (int y = -1; y <= 1; y++)
					for (int z = -1; z <= 1; z++)
						if (Math.Abs(x) + Math.Abs(y) + Math.Abs(z) >= 2)	// corners and edge midpoints
							m_samples[n++] = new btVector3(x * m_halfExtents.m_floats0, y * m_halfExtents.m_floats1, z * m_halfExtents.m_floats2);
		}

		public btVector3 getHalfExtentsWithMargin() { return m_halfExtents; }

		public override void getAabb(ref btTransform t, out btVector3 aabbMin, out btVector3 aabbMax) { TransformAabb(m_halfExtents, ref t, out aabbMin, out aabbMax); }

		public override void calculateLocalInertia(float mass, ref btVector3 inertia) { inertia = BoxInertia(mass, m_halfExtents); }

		internal override btVector3[] getSamplePoints() { return m_samples; }

		internal override bool penetration(btVector3 p, out btVector3 normal, out float depth)
		{
			normal = new btVector3();
			depth = float.MaxValue;
			for (int i = 0; i < 3; i++)
			{
				float d = m_halfExtents.get(i) - Math.Abs(p.get(i));
				if (d <= 0.0f)
				{
					return false;
				}
				if (d < depth)
				{
					depth = d;
					normal = new btVector3(i == 0 ? 1 : 0, i == 1 ? 1 : 0, i == 2 ? 1 : 0) * (p.get(i) < 0.0f ? -1.0f : 1.0f);
				}
			}
			return true;
		}

		internal override bool rayTest(btVector3 from, btVector3 to, out float fraction, out btVector3 normal)
		{
			return RaySlab(from, to, m_halfExtents, 3, out fraction, out normal);
		}

		// slab test against the box of the given half extents on the first 'axes' axes
		internal static bool RaySlab(btVector3 from, btVector3 to, btVector3 half, int axes, out float fraction, out btVector3 normal)
		{
			float tEnter = 0.0f, tExit = 1.0f;
			int enterAxis = -1;
			float enterSign = 0.0f;
			btVector3 dir = to - from;
			normal = new btVector3();
			fraction = 1.0f;
			for (int i = 0; i < axes; i++)
			{
				float o = from.get(i), d = dir.get(i), h = half.get(i);
				if (Math.Abs(d) < 1e-9f)
				{
					if (o < -h || o > h) return false;
					continue;
				}
				float t0 = (-h - o) / d, t1 = (h - o) / d;
				float sign = -1.0f;
				if (t0 > t1) { float tmp = t0; t0 = t1; t1 = tmp; sign = 1.0f; }
				if (t0 > tEnter) { tEnter = t0; enterAxis = i; enterSign = sign; }
				if (t1 < tExit) tExit = t1;
				if (tEnter > tExit) return false;
			}
			if (enterAxis < 0) return false;	// starts inside
			fraction = tEnter;
			normal = new btVector3(enterAxis == 0 ? enterSign : 0, enterAxis == 1 ? enterSign : 0, enterAxis == 2 ? enterSign : 0);
			return true;
		}
	}

	// along the y axis; btCylinderShapeX and btCylinderShapeZ along x and z
	public class btCylinderShape : btConvexShape
	{
		protected btVector3 m_halfExtents;
		protected int m_upAxis;
		private btVector3[] m_samples;

		public btCylinderShape(btVector3 halfExtents) : this(halfExtents, 1) { }

		protected btCylinderShape(btVector3 halfExtents, int upAxis)
		{
			m_halfExtents = halfExtents;
			m_upAxis = upAxis;
			int a = (upAxis + 1) % 3, b = (upAxis + 2) % 3;
			// The radius is taken from the half extent on axis (upAxis + 1) % 3. That is z for
			// this y-axis cylinder, y for btCylinderShapeX and x for btCylinderShapeZ, and
			// penetration and rayTest use the same rule. Bullet's y-axis btCylinderShape takes its
			// radius from the x half extent, so the two differ when the x and z half extents
			// differ.
			float r = halfExtents.get(a), h = halfExtents.get(upAxis);
			m_samples = new btVector3[18];
			for (int i = 0; i < 18; i++)
			{
				float[] v = new float[3];
				float angle = (i % 8) * (float)Math.PI / 4.0f;
				bool rim = i < 16;
				v[a] = rim ? r * (float)Math.Cos(angle) : 0.0f;
				v[b] = rim ? r * (float)Math.Sin(angle) : 0.0f;
				v[upAxis] = (rim ? (i < 8) : (i == 16)) ? h : -h;
				m_samples[i] = new btVector3(v[0], v[1], v[2]);
			}
		}

		public override void getAabb(ref btTransform t, out btVector3 aabbMin, out btVector3 aabbMax) { TransformAabb(m_halfExtents, ref t, out aabbMin, out aabbMax); }

		public override void calculateLocalInertia(float mass, ref btVector3 inertia) { inertia = BoxInertia(mass, m_halfExtents); }

		internal override btVector3[] getSamplePoints() { return m_samples; }

		internal override bool penetration(btVector3 p, out btVector3 normal, out float depth)
		{
			int a = (m_upAxis + 1) % 3, b = (m_upAxis + 2) % 3;
			float r = m_halfExtents.get(a), h = m_halfExtents.get(m_upAxis);
			float pa = p.get(a), pb = p.get(b), pu = p.get(m_upAxis);
			float radial = (float)Math.Sqrt(pa * pa + pb * pb);
			float radialDepth = r - radial, axialDepth = h - Math.Abs(pu);
			normal = new btVector3();
			depth = 0.0f;
			if (radialDepth <= 0.0f || axialDepth <= 0.0f)
			{
				return false;
			}
			float[] n = new float[3];
			if (axialDepth < radialDepth || radial < 1e-6f)
			{
				n[m_upAxis] = pu < 0.0f ? -1.0f : 1.0f;
				depth = axialDepth;
			}
			else
			{
				n[a] = pa / radial;
				n[b] = pb / radial;
				depth = radialDepth;
			}
			normal = new btVector3(n[0], n[1], n[2]);
			return true;
		}

		internal override bool rayTest(btVector3 from, btVector3 to, out float fraction, out btVector3 normal)
		{
			int a = (m_upAxis + 1) % 3, b = (m_upAxis + 2) % 3;
			float r = m_halfExtents.get(a), h = m_halfExtents.get(m_upAxis);
			btVector3 dir = to - from;
			fraction = 1.0f;
			normal = new btVector3();
			bool hit = false;
			// side
			float da = dir.get(a), db = dir.get(b), oa = from.get(a), ob = from.get(b);
			float qa = da * da + db * db, qb = 2.0f * (oa * da + ob * db), qc = oa * oa + ob * ob - r * r;
			float disc = qb * qb - 4.0f * qa * qc;
			if (qa > 1e-12f && disc >= 0.0f)
			{
				float t = (-qb - (float)Math.Sqrt(disc)) / (2.0f * qa);
				float u = from.get(m_upAxis) + t * dir.get(m_upAxis);
				if (t >= 0.0f && t <= 1.0f && Math.Abs(u) <= h)
				{
					fraction = t;
					float[] n = new float[3];
					n[a] = (oa + t * da) / r;
					n[b] = (ob + t * db) / r;
					normal = new btVector3(n[0], n[1], n[2]);
					hit = true;
				}
			}
			// caps
			float du = dir.get(m_upAxis), ou = from.get(m_upAxis);
			if (Math.Abs(du) > 1e-9f)
			{
				float cap = ou > 0.0f ? h : -h;
				float t = (cap - ou) / du;
				float ca = oa + t * da, cb = ob + t * db;
				if (t >= 0.0f && t <= 1.0f && t < fraction && ca * ca + cb * cb <= r * r)
				{
					fraction = t;
					float[] n = new float[3];
					n[m_upAxis] = cap > 0.0f ? 1.0f : -1.0f;
					normal = new btVector3(n[0], n[1], n[2]);
					hit = true;
				}
			}
			return hit;
		}
	}

	public class btCylinderShapeX : btCylinderShape
	{
		public btCylinderShapeX(btVector3 halfExtents) : base(halfExtents, 0) { }
	}

	public class btCylinderShapeZ : btCylinderShape
	{
		public btCylinderShapeZ(btVector3 halfExtents) : base(halfExtents, 2) { }
	}

	// the plane n.x = constant; what lies below it is inside
	public class btStaticPlaneShape : btCollisionShape
	{
		internal btVector3 m_planeNormal;
		internal float m_planeConstant;

		public btStaticPlaneShape(btVector3 planeNormal, float planeConstant)
		{
			m_planeNormal = planeNormal.normalized();
			m_planeConstant = planeConstant;
		}

		public override void getAabb(ref btTransform t, out btVector3 aabbMin, out btVector3 aabbMax)
		{
			aabbMin = new btVector3(-1e18f, -1e18f, -1e18f);
			aabbMax = new btVector3(1e18f, 1e18f, 1e18f);
		}
	}

	public class btCompoundShape : btCollisionShape
	{
		internal struct Child
		{
			public btTransform m_transform;
			public btCollisionShape m_shape;
		}

		internal List<Child> m_children = new List<Child>();

		public void addChildShape(ref btTransform localTransform, btCollisionShape shape)
		{
			m_children.Add(new Child { m_transform = localTransform, m_shape = shape });
		}

		/// <summary>
		/// This takes the union of each child's box after the child is transformed. Bullet instead
		/// transforms the compound's local box as a whole, which can be larger under rotation. With
		/// no children, Bullet returns a zero-size box at the origin, while this loop leaves the
		/// minimum above the maximum.
		/// </summary>
		public override void getAabb(ref btTransform t, out btVector3 aabbMin, out btVector3 aabbMax)
		{
			aabbMin = new btVector3(float.MaxValue, float.MaxValue, float.MaxValue);
			aabbMax = new btVector3(-float.MaxValue, -float.MaxValue, -float.MaxValue);
			foreach (Child child in m_children)
			{
				btTransform childTransform = t * child.m_transform;
				btVector3 min, max;
				child.m_shape.getAabb(ref childTransform, out min, out max);
				aabbMin = new btVector3(Math.Min(aabbMin.m_floats0, min.m_floats0), Math.Min(aabbMin.m_floats1, min.m_floats1), Math.Min(aabbMin.m_floats2, min.m_floats2));
				aabbMax = new btVector3(Math.Max(aabbMax.m_floats0, max.m_floats0), Math.Max(aabbMax.m_floats1, max.m_floats1), Math.Max(aabbMax.m_floats2, max.m_floats2));
			}
		}

		// as Bullet: the inertia of the box around the children
		public override void calculateLocalInertia(float mass, ref btVector3 inertia)
		{
			if (m_children.Count == 0)
			{
				inertia = new btVector3(0.0f, 0.0f, 0.0f);
				return;
			}
			btTransform identity = new btTransform();
			identity.Constructor();
			btVector3 min, max;
			getAabb(ref identity, out min, out max);
			inertia = BoxInertia(mass, (max - min) * 0.5f);
		}
	}

	public class btTriangleShape : btConvexShape
	{
		internal btVector3[] m_vertices1 = new btVector3[3];

		public btTriangleShape(btVector3 p0, btVector3 p1, btVector3 p2)
		{
			m_vertices1[0] = p0; m_vertices1[1] = p1; m_vertices1[2] = p2;
		}

		public void calcNormal(ref btVector3 normal)
		{
			normal = (m_vertices1[1] - m_vertices1[0]).cross(m_vertices1[2] - m_vertices1[0]);
			normal.normalize();
		}

		public override void getAabb(ref btTransform t, out btVector3 aabbMin, out btVector3 aabbMax)
		{
			btVector3 a = t * m_vertices1[0], b = t * m_vertices1[1], c = t * m_vertices1[2];
			aabbMin = new btVector3(Math.Min(a.m_floats0, Math.Min(b.m_floats0, c.m_floats0)), Math.Min(a.m_floats1, Math.Min(b.m_floats1, c.m_floats1)), Math.Min(a.m_floats2, Math.Min(b.m_floats2, c.m_floats2)));
			aabbMax = new btVector3(Math.Max(a.m_floats0, Math.Max(b.m_floats0, c.m_floats0)), Math.Max(a.m_floats1, Math.Max(b.m_floats1, c.m_floats1)), Math.Max(a.m_floats2, Math.Max(b.m_floats2, c.m_floats2)));
		}

		internal override btVector3[] getSamplePoints() { return m_vertices1; }

		internal override bool penetration(btVector3 p, out btVector3 normal, out float depth)
		{
			normal = new btVector3();
			depth = 0.0f;
			return false;
		}

		internal override bool rayTest(btVector3 from, btVector3 to, out float fraction, out btVector3 normal)
		{
			return RayTriangle(from, to, m_vertices1, out fraction, out normal);
		}

		// ray against a triangle from either side; the normal faces the ray's start
		internal static bool RayTriangle(btVector3 from, btVector3 to, btVector3[] v, out float fraction, out btVector3 normal)
		{
			normal = (v[1] - v[0]).cross(v[2] - v[0]);
			fraction = 1.0f;
			float planeDistance = v[0].dot(normal);
			float distanceFrom = normal.dot(from) - planeDistance;
			float distanceTo = normal.dot(to) - planeDistance;
			if (distanceFrom * distanceTo >= 0.0f)
			{
				return false;
			}
			float f = distanceFrom / (distanceFrom - distanceTo);
			btVector3 point = new btVector3();
			point.setInterpolate3(from, to, f);
			float tolerance = normal.length2() * -0.0001f;
			if ((v[0] - point).cross(v[1] - point).dot(normal) < tolerance
				|| (v[1] - point).cross(v[2] - point).dot(normal) < tolerance
				|| (v[2] - point).cross(v[0] - point).dot(normal) < tolerance)
			{
				return false;
			}
			fraction = f;
			normal.normalize();
			if (distanceFrom < 0.0f)
			{
				normal = -normal;
			}
			return true;
		}
	}

	public abstract class btConcaveShape : btCollisionShape
	{
		public abstract void processAllTriangles(btTriangleCallback callback, btVector3 aabbMin, btVector3 aabbMax);
	}

	// one part of a triangle mesh: triangle list indices into its vertices
	public class btIndexedMesh
	{
		public int[] m_triangleIndexBase;
		public btVector3[] m_vertexBase;

		public btIndexedMesh(int[] triangleIndices, btVector3[] vertices)
		{
			m_triangleIndexBase = triangleIndices;
			m_vertexBase = vertices;
		}
	}

	public class btTriangleIndexVertexArray
	{
		internal List<btIndexedMesh> m_indexedMeshes = new List<btIndexedMesh>();

		public void addIndexedMesh(btIndexedMesh mesh) { m_indexedMeshes.Add(mesh); }

		public int getNumSubParts() { return m_indexedMeshes.Count; }
	}

	// A static triangle mesh; its triangles are sorted into a grid over x and z to find them quickly.
	public class btBvhTriangleMeshShape : btConcaveShape
	{
		private const int GridSize = 64;
		private btTriangleIndexVertexArray m_meshInterface;
		private btVector3 m_localAabbMin, m_localAabbMax;
		private List<int>[] m_cells = new List<int>[GridSize * GridSize];	// packed (part << 22) | triangle
		private int[][] m_stamps;
		private int m_stamp;
		private btVector3[] m_triangle = new btVector3[3];

		/// <summary>
		/// The compression flag is ignored here; in Bullet it only chooses how the tree is stored.
		/// </summary>
		public btBvhTriangleMeshShape(btTriangleIndexVertexArray meshInterface, bool useQuantizedAabbCompression)
		{
			m_meshInterface = meshInterface;
			m_localAabbMin = new btVector3(float.MaxValue, float.MaxValue, float.MaxValue);
			m_localAabbMax = new btVector3(-float.MaxValue, -float.MaxValue, -float.MaxValue);
			foreach (btIndexedMesh mesh in meshInterface.m_indexedMeshes)
				foreach (int index in mesh.m_triangleIndexBase)
					Grow(ref m_localAabbMin, ref m_localAabbMax, mesh.m_vertexBase[index]);
			m_stamps = new int[meshInterface.m_indexedMeshes.Count][];
			for (int part = 0; part < meshInterface.m_indexedMeshes.Count; part++)
			{
				btIndexedMesh mesh = meshInterface.m_indexedMeshes[part];
				m_stamps[part] = new int[mesh.m_triangleIndexBase.Length / 3];
				for (int tri = 0; tri < mesh.m_triangleIndexBase.Length / 3; tri++)
				{
					btVector3 min = new btVector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
					for (int k = 0; k < 3; k++)
						Grow(ref min, ref max, mesh.m_vertexBase[mesh.m_triangleIndexBase[tri * 3 + k]]);
					int x0, z0, x1, z1;
					CellRange(min, max, out x0, out z0, out x1, out z1);
					for (int x = x0; x <= x1; x++)
						for (int z = z0; z <= z1; z++)
						{
							if (m_cells[x * GridSize + z] == null) m_cells[x * GridSize + z] = new List<int>();
							m_cells[x * GridSize + z].Add((part << 22) | tri);
						}
				}
			}
		}

		private static void Grow(ref btVector3 min, ref btVector3 max, btVector3 p)
		{
			min = new btVector3(Math.Min(min.m_floats0, p.m_floats0), Math.Min(min.m_floats1, p.m_floats1), Math.Min(min.m_floats2, p.m_floats2));
			max = new btVector3(Math.Max(max.m_floats0, p.m_floats0), Math.Max(max.m_floats1, p.m_floats1), Math.Max(max.m_floats2, p.m_floats2));
		}

		private int Cell(float v, float min, float max)
		{
			float size = max - min;
			int c = size > 0.0f ? (int)((v - min) / size * GridSize) : 0;
			return Math.Max(0, Math.Min(GridSize - 1, c));
		}

		private void CellRange(btVector3 min, btVector3 max, out int x0, out int z0, out int x1, out int z1)
		{
			x0 = Cell(min.m_floats0, m_localAabbMin.m_floats0, m_localAabbMax.m_floats0);
			x1 = Cell(max.m_floats0, m_localAabbMin.m_floats0, m_localAabbMax.m_floats0);
			z0 = Cell(min.m_floats2, m_localAabbMin.m_floats2, m_localAabbMax.m_floats2);
			z1 = Cell(max.m_floats2, m_localAabbMin.m_floats2, m_localAabbMax.m_floats2);
		}

		public override void getAabb(ref btTransform t, out btVector3 aabbMin, out btVector3 aabbMax)
		{
			btVector3 half = (m_localAabbMax - m_localAabbMin) * 0.5f;
			btTransform centred = new btTransform(t.getBasis(), t * ((m_localAabbMax + m_localAabbMin) * 0.5f));
			TransformAabb(half, ref centred, out aabbMin, out aabbMax);
		}

		public override void processAllTriangles(btTriangleCallback callback, btVector3 aabbMin, btVector3 aabbMax)
		{
			if (aabbMax.m_floats0 < m_localAabbMin.m_floats0 || aabbMin.m_floats0 > m_localAabbMax.m_floats0
				|| aabbMax.m_floats1 < m_localAabbMin.m_floats1 || aabbMin.m_floats1 > m_localAabbMax.m_floats1
				|| aabbMax.m_floats2 < m_localAabbMin.m_floats2 || aabbMin.m_floats2 > m_localAabbMax.m_floats2)
			{
				return;
			}
			m_stamp++;
			int x0, z0, x1, z1;
			CellRange(aabbMin, aabbMax, out x0, out z0, out x1, out z1);
			for (int x = x0; x <= x1; x++)
				for (int z = z0; z <= z1; z++)
				{
					List<int> cell = m_cells[x * GridSize + z];
					if (cell == null) continue;
					foreach (int packed in cell)
					{
						int part = packed >> 22, tri = packed & 0x3fffff;
						if (m_stamps[part][tri] == m_stamp) continue;
						m_stamps[part][tri] = m_stamp;
						btIndexedMesh mesh = m_meshInterface.m_indexedMeshes[part];
						btVector3 min = new btVector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
						for (int k = 0; k < 3; k++)
						{
							m_triangle[k] = mesh.m_vertexBase[mesh.m_triangleIndexBase[tri * 3 + k]];
							Grow(ref min, ref max, m_triangle[k]);
						}
						if (max.m_floats0 < aabbMin.m_floats0 || min.m_floats0 > aabbMax.m_floats0
							|| max.m_floats1 < aabbMin.m_floats1 || min.m_floats1 > aabbMax.m_floats1
							|| max.m_floats2 < aabbMin.m_floats2 || min.m_floats2 > aabbMax.m_floats2)
						{
							continue;
						}
						callback.processTriangle(m_triangle, part, tri);
					}
				}
		}
	}
}
