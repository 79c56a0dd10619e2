/*
 * Holds the result of one wheel ray hit: the contact point and surface normal, the measured
 * suspension length and its rest length, and the ground material with its type. Init overwrites an
 * existing instance with the same values the full constructor takes, so an object can be refilled
 * in place; the default constructor gives zero vectors and lengths, an Unknown material and the
 * Road type.
 */
using cynovik.componentsold;
using cynovik.componentsold.transforms;
using sydaro.debug;
using sydaro.traffic;
using sydaro.track;
using Vectormath.Aos;
using sydaro.physics;
using sydaro.multiplayer;
using cynovik.debug;

namespace sydaro.car
{
    public class WheelCollisionInfo
    {
        public WheelCollisionInfo()
        {
            m_CollisionPoint = new Vector3(0.0f, 0.0f, 0.0f);
            m_CollisionNormal = new Vector3(0.0f, 0.0f, 0.0f);

            m_Distance = 0.0f;
            m_RestLength = 0.0f;

            m_GroundMaterial = GroundMaterial.Unknown;
            m_GroundMaterialType = GroundMaterialType.Road;
        }

        public WheelCollisionInfo(Vector3 collisionPoint, Vector3 collisionNormal, float distance, float restLength,
                                     GroundMaterial material, GroundMaterialType materialType)
        {
            m_CollisionPoint = collisionPoint;
            m_CollisionNormal = collisionNormal;

            m_Distance = distance;
            m_RestLength = restLength;

            m_GroundMaterial = material;
            m_GroundMaterialType = materialType;
        }
        
        public void Init(Vector3 collisionPoint, Vector3 collisionNormal, float distance, float restLength,
                        GroundMaterial material, GroundMaterialType materialType)
        {
            m_CollisionPoint = collisionPoint;
            m_CollisionNormal = collisionNormal;

            m_Distance = distance;
            m_RestLength = restLength;

            m_GroundMaterial = material;
            m_GroundMaterialType = materialType;
        }
        
        public Vector3 GetCollisionPoint()
        {
            return m_CollisionPoint;
        }

        public Vector3 GetCollisionNormal()
        {
            return m_CollisionNormal;
        }
        
        /// <summary>
        /// Returns the stored ray distance, which this class treats as the suspension length.
        /// </summary>
        public float GetSuspensionLength()
        {
            return m_Distance;
        }

        /// <summary>
        /// Rest length minus the measured length: a rest length of 0.5 and a hit at 0.3 give 0.2 of
        /// compression, and a hit beyond the rest length gives a negative value. With the default
        /// constructor both are 0, so compression is 0.
        /// </summary>
        public float GetSuspensionCompression()
        {
            return m_RestLength - GetSuspensionLength();
        }

        public GroundMaterial GetGroundMaterial()
        {
            return m_GroundMaterial;
        }

        public GroundMaterialType GetGroundMaterialType()
        {
            return m_GroundMaterialType;
        }

        private Vector3 m_CollisionPoint;
        private Vector3 m_CollisionNormal;

        private float m_Distance;
        private float m_RestLength;

        private GroundMaterial m_GroundMaterial;
        private GroundMaterialType m_GroundMaterialType;
    }
}
