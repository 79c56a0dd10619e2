/*
 * Holds the result of one ray hit: how far along the ray it struck as a fraction, the hit point,
 * the surface normal, the part and triangle ids, and a ground material and material type. Callers
 * may set the material and type after construction. Until they do, these default to Unknown and
 * Offroad. The hit distance is worked out once in the constructor, and every accessor just returns
 * a stored field.
 */
using Vectormath.Aos;

namespace sydaro.physics
{
    public struct RaycastResult
    {
        /// <summary>
        /// rayFromPosition and rayToPosition are used only to turn the fraction into a distance;
        /// they are not stored.
        /// </summary>
        public RaycastResult(Vector3 rayFromPosition, Vector3 rayToPosition, float collisionFraction, Vector3 collisionPosition, Vector3 collisionNormal, int partID, int triID)
        {
            m_Fraction = collisionFraction;
            m_Distance = 0.0f;
            m_Position = new Vector3(collisionPosition);
            m_Normal = new Vector3(collisionNormal);
            m_PartID = partID;
            m_TriangleID = triID;
            m_GroundMaterial = GroundMaterial.Unknown;
            m_GroundMaterialType = GroundMaterialType.Offroad;

            // Distance is the fraction times the full ray length. For example, a ray from (0,0,0)
            // to (0,0,10) hit at fraction 0.3 gives 3.
            m_Distance = m_Fraction * Vector3.length(rayToPosition - rayFromPosition);
        }
        public float GetFraction()
        {
            return m_Fraction;
        }
        public float GetDistance()
        {
            return m_Distance;
        }
        public Vector3 GetPosition()
        {
            return m_Position;
        }
        public Vector3 GetNormal()
        {
            return m_Normal;
        }
        public int GetPart()
        {
            return m_PartID;
        }
        public int GetTriangle()
        {
            return m_TriangleID;
        }
        public GroundMaterial GetGroundMaterial()
        {
            return m_GroundMaterial;
        }
        public void SetGroundMaterial(GroundMaterial material)
        {
            m_GroundMaterial = material;
        }
        public GroundMaterialType GetGroundMaterialType()
        {
            return m_GroundMaterialType;
        }
        public void SetGroundMaterialType(GroundMaterialType materialType)
        {
            m_GroundMaterialType = materialType;
        }

        /// <summary>
        /// Fraction along the ray, as passed in by the caller; the constructor does not check its
        /// range.
        /// </summary>
        float m_Fraction;
        float m_Distance;
        Vector3 m_Position;
        Vector3 m_Normal;
        int m_PartID;
        int m_TriangleID;
        GroundMaterial m_GroundMaterial;
        GroundMaterialType m_GroundMaterialType;
    }
}
