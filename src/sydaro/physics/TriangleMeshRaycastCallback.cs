/*
 * Connects the triangle ray test to a collision-world result callback. Each triangle hit becomes a
 * LocalRayResult with a world-space normal, and the callback's return value becomes the cutoff
 * fraction for later triangles. The ray flags are taken from the result callback, and Init lets
 * one instance be reused for another ray and mesh.
 */
using bullet;
using Vectormath.Aos;

namespace sydaro.physics
{
    public class TriangleMeshRaycastCallback : btTriangleRaycastCallback
    {
        public btCollisionWorld.RayResultCallback m_ResultCallback;
        public btConcaveShape m_TriangleMesh;
        public btTransform m_ColObjWorldTransform;

        public TriangleMeshRaycastCallback()
        { }

        public TriangleMeshRaycastCallback(btVector3 from, btVector3 to, btCollisionWorld.RayResultCallback resultCallback, btConcaveShape triangleMesh, ref btTransform colObjWorldTransform) : base(from, to, resultCallback.m_flags)
        {
            m_ResultCallback = resultCallback;
            m_TriangleMesh = triangleMesh;
            m_ColObjWorldTransform = colObjWorldTransform;
        }

		public void Init(btVector3 from, btVector3 to, btCollisionWorld.RayResultCallback resultCallback,  btConcaveShape triangleMesh, ref btTransform colObjWorldTransform) 
		{
			Init(from, to, resultCallback.m_flags);
			m_ResultCallback = resultCallback;
			m_TriangleMesh = triangleMesh;
			m_ColObjWorldTransform = colObjWorldTransform;
		}
		
        public override float reportHit(btVector3 hitNormalLocal, float hitFraction, int partId, int triangleIndex)
        {
            btCollisionWorld.LocalShapeInfo shapeInfo = new btCollisionWorld.LocalShapeInfo();
            shapeInfo.m_shapePart = partId;
            shapeInfo.m_triangleIndex = triangleIndex;

            // Only the basis of the object's transform is applied, which rotates the local normal;
            // translation doesn't apply to a direction.
            btVector3 hitNormalWorld = m_ColObjWorldTransform.getBasis() * hitNormalLocal;

            // No collision object is attached here; only the part, the triangle index, the world
            // normal and the fraction are filled in.
            btCollisionWorld.LocalRayResult rayResult = new btCollisionWorld.LocalRayResult(null, shapeInfo, hitNormalWorld, hitFraction);
            bool normalInWorldSpace = true;
            return m_ResultCallback.addSingleResult(rayResult, normalInWorldSpace);
        }
    }
}
