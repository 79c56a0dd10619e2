/*
 * Tests a ray segment against one triangle at a time and passes each hit that is closer than the
 * current best to the abstract reportHit. reportHit's return value becomes the new cutoff
 * fraction. processTriangle drops triangles whose plane the segment doesn't cross, optionally
 * drops backfaces, computes the crossing fraction, and then checks that the crossing point is
 * inside all three edges. m_hitFraction starts at 1, so if a subclass returns the fraction it was
 * given, later triangles that are farther away are skipped.
 */
namespace bullet
{
    public abstract class btTriangleRaycastCallback : btTriangleCallback
    {
        [System.Flags]
        public enum EFlags : int
        {
            kF_None = 0,
            kF_FilterBackfaces = 1,
            kF_KeepUnflippedNormal = 2,
            kF_Terminator = int.MaxValue
        }

        public btVector3 m_from;
        public btVector3 m_to;
        public uint m_flags;
        public float m_hitFraction;

        /// <summary>
        /// This constructor leaves m_hitFraction at 0. Any crossing fraction lies strictly between
        /// 0 and 1, so no triangle is reported until Init sets the cutoff to 1.
        /// </summary>
        public btTriangleRaycastCallback()
        {
        }

        public btTriangleRaycastCallback(btVector3 from, btVector3 to)
        {
            m_from = from;
            m_to = to;
            m_flags = 0;
            m_hitFraction = 1.0f;
        }

        public btTriangleRaycastCallback(btVector3 from, btVector3 to, uint flags)
        {
            m_from = from;
            m_to = to;
            m_flags = flags;
            m_hitFraction = 1.0f;
        }

        public void Init(btVector3 from, btVector3 to, uint flags)
        {
            m_from = from;
            m_to = to;
            m_flags = flags;
            m_hitFraction = 1.0f;
        }

        public abstract float reportHit(btVector3 hitNormalLocal, float hitFraction, int partId, int triangleIndex);

        public virtual void processTriangle(btVector3[] triangle, int partId, int triangleIndex)
        {
            btVector3 vert0 = triangle[0];
            btVector3 vert1 = triangle[1];
            btVector3 vert2 = triangle[2];

            btVector3 edge10 = vert1 - vert0;
            btVector3 edge20 = vert2 - vert0;
            btVector3 triangleNormal = edge10.cross(edge20);

            float planeDistance = vert0.dot(triangleNormal);
            // These are the signed distances of both ray ends from the plane, scaled by the length
            // of the unnormalised normal. The sign tells which side of the winding-defined front
            // face each end is on.
            float distanceFrom = triangleNormal.dot(m_from) - planeDistance;
            float distanceTo = triangleNormal.dot(m_to) - planeDistance;

            // both ends of the ray lie on the same side of the triangle's plane
            if (distanceFrom * distanceTo >= 0.0f)
            {
                return;
            }

            // With backface filtering on, a ray that starts on the negative side of the normal is
            // dropped.
            if ((m_flags & (uint)EFlags.kF_FilterBackfaces) != 0 && distanceFrom <= 0.0f)
            {
                return;
            }

            float projectedLength = distanceFrom - distanceTo;
            // This is how far from m_from to m_to the plane is crossed. For example, distanceFrom
            // 3 and distanceTo -1 give 3 / 4 = 0.75.
            float fraction = distanceFrom / projectedLength;

            if (fraction < m_hitFraction)
            {
                // The edge tests below are dot products with the unnormalised normal, so they grow
                // with the normal's squared length. Scaling the small negative tolerance the same
                // way lets points just outside an edge still count, whatever the triangle's size.
                float edgeTolerance = triangleNormal.length2() * -0.0001f;

                btVector3 point = new btVector3();
                point.setInterpolate3(m_from, m_to, fraction);

                btVector3 toVert0 = vert0 - point;
                btVector3 toVert1 = vert1 - point;
                btVector3 cross01 = toVert0.cross(toVert1);
                // The point is inside only when each cross product of the vectors to consecutive
                // vertices points along the normal.
                if (cross01.dot(triangleNormal) >= edgeTolerance)
                {
                    btVector3 toVert2 = vert2 - point;
                    btVector3 cross12 = toVert1.cross(toVert2);
                    if (cross12.dot(triangleNormal) >= edgeTolerance)
                    {
                        if (toVert2.cross(toVert0).dot(triangleNormal) >= edgeTolerance)
                        {
                            triangleNormal.normalize();
                            // Unless kF_KeepUnflippedNormal is set, a hit from the back side
                            // reports the negated normal, so the normal faces the ray's start.
                            if ((m_flags & (uint)EFlags.kF_KeepUnflippedNormal) == 0 && distanceFrom <= 0.0f)
                            {
                                m_hitFraction = reportHit(-triangleNormal, fraction, partId, triangleIndex);
                                return;
                            }
                            m_hitFraction = reportHit(triangleNormal, fraction, partId, triangleIndex);
                        }
                    }
                }
            }
        }
    }
}
