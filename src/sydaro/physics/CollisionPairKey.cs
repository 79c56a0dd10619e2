/*
 * Identifies an ordered pair of rigid bodies so the pair can key a hashed collection. Equality
 * compares both references position by position, and the hash packs each body's debug id into
 * separate parts of an int. Swapped pairs, (A, B) and (B, A), are different keys.
 */
using System;
using bullet;

namespace sydaro.physics
{
    public struct CollisionPairKey
    {
        private readonly btRigidBody m_RigidBody0;
        private readonly btRigidBody m_RigidBody1;

        public CollisionPairKey(btRigidBody rigidBody0, btRigidBody rigidBody1)
        {
            m_RigidBody0 = rigidBody0;
            m_RigidBody1 = rigidBody1;
        }

        public btRigidBody GetRigidBody0()
        {
            return m_RigidBody0;
        }

        public btRigidBody GetRigidBody1()
        {
            return m_RigidBody1;
        }

        #region Operator Overrides
        // Stupid C# boilerplate to override operator ==
        public static bool operator ==(CollisionPairKey ImpliedObject, CollisionPairKey lhs)
        {
            return ImpliedObject.m_RigidBody0 == lhs.m_RigidBody0 && ImpliedObject.m_RigidBody1 == lhs.m_RigidBody1;
        }
        public static bool operator !=(CollisionPairKey ImpliedObject, CollisionPairKey lhs)
        {
            return ImpliedObject.m_RigidBody0 != lhs.m_RigidBody0 || ImpliedObject.m_RigidBody1 != lhs.m_RigidBody1;
        }
        #endregion

        #region Hashing
        public override int GetHashCode()
        {
            // The first body's id fills the low bits, and the second's is shifted left by 16 and
            // ORed in, so ids 3 and 5 give 3 | (5 << 16) = 327683. A null body adds nothing to the
            // hash.
            var hash = 0;
            if (m_RigidBody0 != null)
            {
                hash = m_RigidBody0.m_debugBodyId;
            }
            if (m_RigidBody1 != null)
            {
                hash |= (m_RigidBody1.m_debugBodyId << 16);
            }
            return hash;
        }

        public override bool Equals(Object obj)
        {
            var key2 = (CollisionPairKey)obj;
            return this == key2;
        }
        #endregion
    }
}
