// Stands in for Bullet's collision world in the C# port the game was built on: the broadphase (bounding
// boxes and collision filters), the dispatcher that keeps one persistent manifold per touching pair,
// and ray tests against every object's shapes.
using System;
using System.Collections.Generic;

namespace bullet
{
	public abstract class btBroadphaseInterface
	{
	}

	public class btDbvtBroadphase : btBroadphaseInterface
	{
		private const float Margin = 0.04f;

		internal static bool filter(btBroadphaseProxy proxy0, btBroadphaseProxy proxy1)
		{
			return (proxy0.m_collisionFilterGroup & proxy1.m_collisionFilterMask) != 0
				&& (proxy1.m_collisionFilterGroup & proxy0.m_collisionFilterMask) != 0;
		}

		internal static void updateAabb(btCollisionObject obj)
		{
			obj.m_collisionShape.getAabb(ref obj.m_worldTransform, out obj.m_aabbMin, out obj.m_aabbMax);
			btVector3 margin = new btVector3(Margin, Margin, Margin);
			obj.m_aabbMin = obj.m_aabbMin - margin;
			obj.m_aabbMax = obj.m_aabbMax + margin;
		}

		internal static bool overlap(btVector3 min0, btVector3 max0, btVector3 min1, btVector3 max1)
		{
			return min0.m_floats0 <= max1.m_floats0 && max0.m_floats0 >= min1.m_floats0
				&& min0.m_floats1 <= max1.m_floats1 && max0.m_floats1 >= min1.m_floats1
				&& min0.m_floats2 <= max1.m_floats2 && max0.m_floats2 >= min1.m_floats2;
		}
	}

	public abstract class btCollisionConfiguration
	{
	}

	public class btDefaultCollisionConfiguration : btCollisionConfiguration
	{
		public btDefaultCollisionConfiguration(bool useDefaultAlgorithms)
		{
		}
	}

	public abstract class btDispatcher
	{
		internal List<btPersistentManifold> m_manifolds = new List<btPersistentManifold>();

		public int getNumManifolds() { return m_manifolds.Count; }
		public btPersistentManifold getManifoldByIndexInternal(int index) { return m_manifolds[index]; }
	}

	public class btCollisionDispatcher : btDispatcher
	{
		private Dictionary<long, btPersistentManifold> m_pairs = new Dictionary<long, btPersistentManifold>();
		private HashSet<long> m_touched = new HashSet<long>();

		/// <summary>
		/// The configuration is ignored; Bullet's dispatcher takes its collision algorithms from
		/// it.
		/// </summary>
		public btCollisionDispatcher(btCollisionConfiguration collisionConfiguration)
		{
		}

		/// <summary>
		/// Unlike Bullet's dispatcher, this check does not ask checkCollideWith whether either body
		/// has been told to ignore the other.
		/// </summary>
		private static bool needsCollision(btCollisionObject body0, btCollisionObject body1)
		{
			if (!body0.isActive() && !body1.isActive())
			{
				return false;
			}
			return !(body0.isStaticOrKinematicObject() && body1.isStaticOrKinematicObject());
		}

		// finds the touching pairs and fills their manifolds; a moving body comes first in its pair
		internal void dispatchAllCollisionPairs(List<btCollisionObject> objects)
		{
			foreach (btCollisionObject obj in objects)
			{
				btDbvtBroadphase.updateAabb(obj);
			}
			m_touched.Clear();
			// Every pair of objects is tested on each pass, and the broadphase given to the world
			// is never consulted; Bullet finds candidate pairs through its broadphase.
			for (int i = 0; i < objects.Count; i++)
			{
				for (int j = i + 1; j < objects.Count; j++)
				{
					btCollisionObject a = objects[i], b = objects[j];
					if (!btDbvtBroadphase.filter(a.m_broadphaseHandle, b.m_broadphaseHandle)
						|| !btDbvtBroadphase.overlap(a.m_aabbMin, a.m_aabbMax, b.m_aabbMin, b.m_aabbMax)
						|| !needsCollision(a, b))
					{
						continue;
					}
					if (a.isStaticOrKinematicObject() && !b.isStaticOrKinematicObject())
					{
						btCollisionObject swap = a; a = b; b = swap;
					}
					long key = ((long)Math.Min(a.m_uniqueId, b.m_uniqueId) << 32) | (uint)Math.Max(a.m_uniqueId, b.m_uniqueId);
					m_touched.Add(key);
					btPersistentManifold manifold;
					if (!m_pairs.TryGetValue(key, out manifold))
					{
						manifold = new btPersistentManifold(a, b);
						m_pairs[key] = manifold;
						m_manifolds.Add(manifold);
					}
					// The manifold is emptied and refilled on every pass, so no contact point
					// carries over from one step to the next. Bullet's persistent manifolds keep
					// and refresh their points across steps.
					manifold.clearManifold();
					btNarrowphase.Collide(manifold);
					if (manifold.getNumContacts() > 0)
					{
						// a sleeping body that is touched by an awake one wakes up
						if (!a.isStaticObject() && a.isActive() && b.getActivationState() == (int)btCollisionObject.btCollisionObjectTypes.ISLAND_SLEEPING) b.activate();
						if (!b.isStaticObject() && b.isActive() && a.getActivationState() == (int)btCollisionObject.btCollisionObjectTypes.ISLAND_SLEEPING) a.activate();
					}
				}
			}
			foreach (long key in new List<long>(m_pairs.Keys))
			{
				if (!m_touched.Contains(key))
				{
					m_manifolds.Remove(m_pairs[key]);
					m_pairs.Remove(key);
				}
			}
		}

		internal void removeManifolds(btCollisionObject obj)
		{
			foreach (KeyValuePair<long, btPersistentManifold> pair in new List<KeyValuePair<long, btPersistentManifold>>(m_pairs))
			{
				if (pair.Value.m_body0 == obj || pair.Value.m_body1 == obj)
				{
					m_manifolds.Remove(pair.Value);
					m_pairs.Remove(pair.Key);
				}
			}
		}
	}

	public class btCollisionWorld
	{
		public class LocalShapeInfo
		{
			public int m_shapePart;
			public int m_triangleIndex;
		}

		public class LocalRayResult
		{
			public btCollisionObject m_collisionObject;
			public LocalShapeInfo m_localShapeInfo;
			public btVector3 m_hitNormalLocal;
			public float m_hitFraction;

			public LocalRayResult(btCollisionObject collisionObject, LocalShapeInfo localShapeInfo, btVector3 hitNormalLocal, float hitFraction)
			{
				m_collisionObject = collisionObject;
				m_localShapeInfo = localShapeInfo;
				m_hitNormalLocal = hitNormalLocal;
				m_hitFraction = hitFraction;
			}
		}

		public abstract class RayResultCallback
		{
			public float m_closestHitFraction = 1.0f;
			public btCollisionObject m_collisionObject;
			public int m_collisionFilterGroup = 1;
			public int m_collisionFilterMask = -1;
			public uint m_flags;

			public bool hasHit() { return m_collisionObject != null; }

			public virtual bool needsCollision(btBroadphaseProxy proxy0)
			{
				return (proxy0.m_collisionFilterGroup & m_collisionFilterMask) != 0 && (m_collisionFilterGroup & proxy0.m_collisionFilterMask) != 0;
			}

			public abstract float addSingleResult(LocalRayResult rayResult, bool normalInWorldSpace);
		}

		public class ClosestRayResultCallback : RayResultCallback
		{
			public btVector3 m_rayFromWorld;
			public btVector3 m_rayToWorld;
			public btVector3 m_hitNormalWorld;
			public btVector3 m_hitPointWorld;

			public ClosestRayResultCallback(btVector3 rayFromWorld, btVector3 rayToWorld)
			{
				m_rayFromWorld = rayFromWorld;
				m_rayToWorld = rayToWorld;
			}

			public override float addSingleResult(LocalRayResult rayResult, bool normalInWorldSpace)
			{
				m_closestHitFraction = rayResult.m_hitFraction;
				m_collisionObject = rayResult.m_collisionObject;
				m_hitNormalWorld = normalInWorldSpace ? rayResult.m_hitNormalLocal : m_collisionObject.m_worldTransform.getBasis() * rayResult.m_hitNormalLocal;
				m_hitPointWorld.setInterpolate3(m_rayFromWorld, m_rayToWorld, rayResult.m_hitFraction);
				return rayResult.m_hitFraction;
			}
		}

		protected List<btCollisionObject> m_collisionObjects = new List<btCollisionObject>();
		protected btDispatcher m_dispatcher1;
		protected btBroadphaseInterface m_broadphasePairCache;

		public btCollisionWorld(btDispatcher dispatcher, btBroadphaseInterface pairCache, btCollisionConfiguration collisionConfiguration)
		{
			m_dispatcher1 = dispatcher;
			m_broadphasePairCache = pairCache;
		}

		public btDispatcher getDispatcher() { return m_dispatcher1; }

		public IList<btCollisionObject> getCollisionObjectArray() { return m_collisionObjects; }

		public void addCollisionObject(btCollisionObject collisionObject, short collisionFilterGroup, short collisionFilterMask)
		{
			collisionObject.m_broadphaseHandle.m_collisionFilterGroup = collisionFilterGroup;
			collisionObject.m_broadphaseHandle.m_collisionFilterMask = collisionFilterMask;
			m_collisionObjects.Add(collisionObject);
		}

		public void removeCollisionObject(btCollisionObject collisionObject)
		{
			((btCollisionDispatcher)m_dispatcher1).removeManifolds(collisionObject);
			m_collisionObjects.Remove(collisionObject);
		}

		public void performDiscreteCollisionDetection()
		{
			((btCollisionDispatcher)m_dispatcher1).dispatchAllCollisionPairs(m_collisionObjects);
		}

		public void rayTest(btVector3 rayFromWorld, btVector3 rayToWorld, RayResultCallback resultCallback)
		{
			btVector3 rayMin = new btVector3(Math.Min(rayFromWorld.m_floats0, rayToWorld.m_floats0), Math.Min(rayFromWorld.m_floats1, rayToWorld.m_floats1), Math.Min(rayFromWorld.m_floats2, rayToWorld.m_floats2));
			btVector3 rayMax = new btVector3(Math.Max(rayFromWorld.m_floats0, rayToWorld.m_floats0), Math.Max(rayFromWorld.m_floats1, rayToWorld.m_floats1), Math.Max(rayFromWorld.m_floats2, rayToWorld.m_floats2));
			foreach (btCollisionObject obj in m_collisionObjects)
			{
				if (!resultCallback.needsCollision(obj.m_broadphaseHandle))
				{
					continue;
				}
				btDbvtBroadphase.updateAabb(obj);
				if (btDbvtBroadphase.overlap(rayMin, rayMax, obj.m_aabbMin, obj.m_aabbMax))
				{
					rayTestSingle(rayFromWorld, rayToWorld, obj, obj.m_collisionShape, obj.m_worldTransform, resultCallback);
				}
			}
		}

		private static void rayTestSingle(btVector3 rayFromWorld, btVector3 rayToWorld, btCollisionObject collisionObject, btCollisionShape shape, btTransform colObjWorldTransform, RayResultCallback resultCallback)
		{
			btVector3 from = colObjWorldTransform.invXform(rayFromWorld);
			btVector3 to = colObjWorldTransform.invXform(rayToWorld);
			float fraction;
			btVector3 normal;
			if (shape is btCompoundShape)
			{
				foreach (btCompoundShape.Child child in ((btCompoundShape)shape).m_children)
				{
					rayTestSingle(rayFromWorld, rayToWorld, collisionObject, child.m_shape, colObjWorldTransform * child.m_transform, resultCallback);
				}
			}
			else if (shape is btConvexShape)
			{
				if (((btConvexShape)shape).rayTest(from, to, out fraction, out normal) && fraction < resultCallback.m_closestHitFraction)
				{
					resultCallback.addSingleResult(new LocalRayResult(collisionObject, null, colObjWorldTransform.getBasis() * normal, fraction), true);
				}
			}
			else if (shape is btStaticPlaneShape)
			{
				// Plane hits are tested directly and reported with no LocalShapeInfo. Bullet
				// ray-tests a plane through its concave-shape path, which fills in the part and
				// triangle index.
				btStaticPlaneShape plane = (btStaticPlaneShape)shape;
				float d0 = plane.m_planeNormal.dot(from) - plane.m_planeConstant;
				float d1 = plane.m_planeNormal.dot(to) - plane.m_planeConstant;
				if (d0 * d1 < 0.0f && d0 / (d0 - d1) < resultCallback.m_closestHitFraction)
				{
					normal = d0 > 0.0f ? plane.m_planeNormal : -plane.m_planeNormal;
					resultCallback.addSingleResult(new LocalRayResult(collisionObject, null, colObjWorldTransform.getBasis() * normal, d0 / (d0 - d1)), true);
				}
			}
			else if (shape is btConcaveShape)
			{
				RayTriangles callback = new RayTriangles();
				callback.m_from = from;
				callback.m_to = to;
				callback.m_collisionObject = collisionObject;
				callback.m_transform = colObjWorldTransform;
				callback.m_resultCallback = resultCallback;
				btVector3 min = new btVector3(Math.Min(from.m_floats0, to.m_floats0), Math.Min(from.m_floats1, to.m_floats1), Math.Min(from.m_floats2, to.m_floats2));
				btVector3 max = new btVector3(Math.Max(from.m_floats0, to.m_floats0), Math.Max(from.m_floats1, to.m_floats1), Math.Max(from.m_floats2, to.m_floats2));
				((btConcaveShape)shape).processAllTriangles(callback, min, max);
			}
		}

		private class RayTriangles : btTriangleCallback
		{
			public btVector3 m_from, m_to;
			public btCollisionObject m_collisionObject;
			public btTransform m_transform;
			public RayResultCallback m_resultCallback;

			public void processTriangle(btVector3[] triangle, int partId, int triangleIndex)
			{
				float fraction;
				btVector3 normal;
				if (btTriangleShape.RayTriangle(m_from, m_to, triangle, out fraction, out normal) && fraction < m_resultCallback.m_closestHitFraction)
				{
					LocalShapeInfo shapeInfo = new LocalShapeInfo();
					shapeInfo.m_shapePart = partId;
					shapeInfo.m_triangleIndex = triangleIndex;
					m_resultCallback.addSingleResult(new LocalRayResult(m_collisionObject, shapeInfo, m_transform.getBasis() * normal, fraction), true);
				}
			}
		}
	}
}
