// Stands in for Bullet's narrowphase in the C# port the game was built on: contact points, persistent
// manifolds, the contact-added callback and the contact tests. The tests here are simpler than Bullet's:
// points on the surface of a box or cylinder are tested against the other shape (box, cylinder, static
// plane or the triangles of a mesh), which gives the contacts of resting and colliding bodies.
using System;
using System.Collections.Generic;

namespace bullet
{
	public class btManifoldPoint
	{
		public btVector3 m_localPointA;
		public btVector3 m_localPointB;
		public btVector3 m_positionWorldOnA;
		public btVector3 m_positionWorldOnB;
		public btVector3 m_normalWorldOnB;
		public float m_distance1;
		public float m_combinedFriction;
		public float m_combinedRestitution;
		public int m_partId0, m_partId1, m_index0, m_index1;
		// the port's additions: response without turning body A, and per-body response scales
		public bool m_fudgeCollisionResponse;
		public float m_linearVelocityScaleA = 1.0f, m_linearVelocityScaleB = 1.0f;
		public float m_angularVelocityScaleA = 1.0f, m_angularVelocityScaleB = 1.0f;
		public float m_massScaleA = 1.0f, m_massScaleB = 1.0f;

		public float getDistance() { return m_distance1; }
		public btVector3 getPositionWorldOnB() { return m_positionWorldOnB; }
	}

	public class btPersistentManifold
	{
		internal btCollisionObject m_body0;
		internal btCollisionObject m_body1;
		internal List<btManifoldPoint> m_points = new List<btManifoldPoint>();

		internal btPersistentManifold(btCollisionObject body0, btCollisionObject body1)
		{
			m_body0 = body0;
			m_body1 = body1;
		}

		public btCollisionObject getBody0() { return m_body0; }
		public btCollisionObject getBody1() { return m_body1; }
		public int getNumContacts() { return m_points.Count; }
		public btManifoldPoint getContactPoint(int index) { return m_points[index]; }
		public void clearManifold() { m_points.Clear(); }
	}

	public class btManifoldResult
	{
		public delegate bool ContactAddedCallback(btManifoldPoint cp, btCollisionObject colObj0, int partId0, int index0, btCollisionObject colObj1, int partId1, int index1);

		public static ContactAddedCallback gContactAddedCallback;

		private btPersistentManifold m_manifold;

		internal btManifoldResult(btPersistentManifold manifold)
		{
			m_manifold = manifold;
		}

		// pointInWorld lies on body 1; depth < 0 is penetration. A contact from a mesh triangle names it,
		// and while the callback runs the mesh's object carries that triangle as its shape, as in Bullet.
		internal void addContactPoint(btVector3 normalOnBInWorld, btVector3 pointInWorld, float depth, btTriangleShape triangle, btTransform triangleTransform, bool triangleOnBody1, int partId, int index)
		{
			btCollisionObject body0 = m_manifold.m_body0, body1 = m_manifold.m_body1;
			btVector3 pointA = pointInWorld + normalOnBInWorld * depth;
			btManifoldPoint cp = new btManifoldPoint();
			cp.m_positionWorldOnA = pointA;
			cp.m_positionWorldOnB = pointInWorld;
			cp.m_localPointA = body0.m_worldTransform.invXform(pointA);
			cp.m_localPointB = body1.m_worldTransform.invXform(pointInWorld);
			cp.m_normalWorldOnB = normalOnBInWorld;
			cp.m_distance1 = depth;
			cp.m_combinedFriction = Math.Max(-10.0f, Math.Min(10.0f, body0.m_friction * body1.m_friction));
			cp.m_combinedRestitution = body0.m_restitution * body1.m_restitution;
			cp.m_partId0 = cp.m_index0 = cp.m_partId1 = cp.m_index1 = -1;
			if (triangle != null)
			{
				if (triangleOnBody1) { cp.m_partId1 = partId; cp.m_index1 = index; }
				else { cp.m_partId0 = partId; cp.m_index0 = index; }
			}
			m_manifold.m_points.Add(cp);

			if (gContactAddedCallback != null && ((body0.m_collisionFlags | body1.m_collisionFlags) & (int)btCollisionObject.btCollisionFlags.CF_CUSTOM_MATERIAL_CALLBACK) != 0)
			{
				btCollisionObject meshObject = triangle == null ? null : (triangleOnBody1 ? body1 : body0);
				btCollisionShape shape = null;
				btTransform transform = new btTransform();
				if (meshObject != null)
				{
					shape = meshObject.m_collisionShape;
					transform = meshObject.m_worldTransform;
					meshObject.m_collisionShape = triangle;
					meshObject.m_worldTransform = triangleTransform;
				}
				gContactAddedCallback(cp, body0, cp.m_partId0, cp.m_index0, body1, cp.m_partId1, cp.m_index1);
				if (meshObject != null)
				{
					meshObject.m_collisionShape = shape;
					meshObject.m_worldTransform = transform;
				}
			}
		}
	}

	public static class btInternalEdgeUtility
	{
		// Bullet corrects contact normals at internal mesh edges from a triangle info map built with
		// btGenerateInternalEdgeInfo; without such a map, as here, it leaves the contact as it is.
		public static void btAdjustInternalEdgeContacts(ref btManifoldPoint cp, btCollisionObject trimeshColObj, btCollisionObject otherColObj, int partId, int index)
		{
		}
	}

	internal static class btNarrowphase
	{
		private struct Part
		{
			public btCollisionShape m_shape;
			public btTransform m_transform;
		}

		private static List<Part> s_parts0 = new List<Part>();
		private static List<Part> s_parts1 = new List<Part>();

		private static void Expand(btCollisionShape shape, btTransform transform, List<Part> parts)
		{
			btCompoundShape compound = shape as btCompoundShape;
			if (compound != null)
			{
				foreach (btCompoundShape.Child child in compound.m_children)
				{
					Expand(child.m_shape, transform * child.m_transform, parts);
				}
			}
			else if (shape != null)
			{
				parts.Add(new Part { m_shape = shape, m_transform = transform });
			}
		}

		internal static void Collide(btPersistentManifold manifold)
		{
			btManifoldResult result = new btManifoldResult(manifold);
			s_parts0.Clear();
			s_parts1.Clear();
			Expand(manifold.m_body0.m_collisionShape, manifold.m_body0.m_worldTransform, s_parts0);
			Expand(manifold.m_body1.m_collisionShape, manifold.m_body1.m_worldTransform, s_parts1);
			Part[] parts0 = s_parts0.ToArray(), parts1 = s_parts1.ToArray();
			foreach (Part p0 in parts0)
			{
				foreach (Part p1 in parts1)
				{
					CollideParts(p0, p1, true, result);
					if (p0.m_shape is btConvexShape && p1.m_shape is btConvexShape)
					{
						CollideParts(p1, p0, false, result);
					}
				}
			}
		}

		// contacts of the surface points of x against y; xIsBody0 tells which side of the manifold x is
		private static void CollideParts(Part x, Part y, bool xIsBody0, btManifoldResult result)
		{
			if (!(x.m_shape is btConvexShape))
			{
				if (y.m_shape is btConvexShape)
				{
					CollideParts(y, x, !xIsBody0, result);
				}
				return;
			}
			btConvexShape convex = (btConvexShape)x.m_shape;
			btStaticPlaneShape plane = y.m_shape as btStaticPlaneShape;
			btConcaveShape mesh = y.m_shape as btConcaveShape;
			btConvexShape other = y.m_shape as btConvexShape;
			if (plane != null)
			{
				btVector3 normal = y.m_transform.getBasis() * plane.m_planeNormal;
				foreach (btVector3 sample in convex.getSamplePoints())
				{
					btVector3 p = x.m_transform * sample;
					float distance = plane.m_planeNormal.dot(y.m_transform.invXform(p)) - plane.m_planeConstant;
					if (distance < 0.0f)
					{
						Report(result, xIsBody0, p, normal, -distance, null, new btTransform(), 0, 0);
					}
				}
			}
			else if (other != null)
			{
				foreach (btVector3 sample in convex.getSamplePoints())
				{
					btVector3 p = x.m_transform * sample;
					btVector3 normal;
					float depth;
					if (other.penetration(y.m_transform.invXform(p), out normal, out depth))
					{
						Report(result, xIsBody0, p, y.m_transform.getBasis() * normal, depth, null, new btTransform(), 0, 0);
					}
				}
			}
			else if (mesh != null)
			{
				MeshContacts callback = new MeshContacts();
				callback.m_convex = convex;
				callback.m_convexTransform = x.m_transform;
				callback.m_meshTransform = y.m_transform;
				callback.m_result = result;
				callback.m_convexIsBody0 = xIsBody0;
				btTransform convexInMesh = y.m_transform.inverse() * x.m_transform;
				btVector3 min, max;
				convex.getAabb(ref convexInMesh, out min, out max);
				callback.m_centre = convexInMesh.getOrigin();
				mesh.processAllTriangles(callback, min, max);
			}
		}

		// point p of one shape lies depth deep in the other, whose outward normal there is otherNormal
		private static void Report(btManifoldResult result, bool pointIsOnBody0, btVector3 p, btVector3 otherNormal, float depth, btTriangleShape triangle, btTransform triangleTransform, int partId, int index)
		{
			if (pointIsOnBody0)
			{
				result.addContactPoint(otherNormal, p + otherNormal * depth, -depth, triangle, triangleTransform, true, partId, index);
			}
			else
			{
				result.addContactPoint(-otherNormal, p, -depth, triangle, triangleTransform, false, partId, index);
			}
		}

		private class MeshContacts : btTriangleCallback
		{
			public btConvexShape m_convex;
			public btTransform m_convexTransform;
			public btTransform m_meshTransform;
			public btVector3 m_centre;
			public btManifoldResult m_result;
			public bool m_convexIsBody0;

			public void processTriangle(btVector3[] triangle, int partId, int triangleIndex)
			{
				btVector3 v0 = triangle[0], v1 = triangle[1], v2 = triangle[2];
				btVector3 winding = (v1 - v0).cross(v2 - v0);
				if (winding.length2() < 1e-12f)
				{
					return;
				}
				// the side of the triangle that the convex shape's centre is on is outside
				btVector3 normal = winding.normalized();
				if (normal.dot(m_centre - v0) < 0.0f)
				{
					normal = -normal;
				}
				btTriangleShape triangleShape = null;
				foreach (btVector3 sample in m_convex.getSamplePoints())
				{
					btVector3 world = m_convexTransform * sample;
					btVector3 p = m_meshTransform.invXform(world);
					float distance = normal.dot(p - v0);
					if (distance >= 0.0f
						|| (v1 - v0).cross(p - v0).dot(winding) < 0.0f
						|| (v2 - v1).cross(p - v1).dot(winding) < 0.0f
						|| (v0 - v2).cross(p - v2).dot(winding) < 0.0f)
					{
						continue;
					}
					if (triangleShape == null)
					{
						triangleShape = new btTriangleShape(v0, v1, v2);
					}
					Report(m_result, m_convexIsBody0, world, m_meshTransform.getBasis() * normal, -distance, triangleShape, m_meshTransform, partId, triangleIndex);
				}
			}
		}
	}
}
