/*
 * Stores a ray's origin and direction as given, without normalising the direction.
 */
using Vectormath.Aos;

namespace cynovik.math
{
    public class Ray3D
    {
        public Ray3D(Vector3 origin, Vector3 direction)
        {
            m_Origin = origin;
            m_Direction = direction;
        }

        private Vector3 m_Origin;
        private Vector3 m_Direction;
    }
}
