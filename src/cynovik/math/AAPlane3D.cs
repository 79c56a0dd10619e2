/*
 * Describes a plane perpendicular to one coordinate axis by that axis flag and a position along
 * it. Two planes count as equal when flag and position match exactly, and the hash is built from
 * the same two values, so equal planes hash alike.
 */
using System;

namespace cynovik.math
{
    public class AAPlane3D	// axis-aligned plane in 3D space
    {
        public AAPlane3D(Axis.AxisFlag normalAxis, float position)
        {
            Axis.Count(normalAxis);
            m_NormalAxis = normalAxis;
            m_Position = position;
        }

        public Axis.AxisFlag GetNormalAxis()
        {
            return m_NormalAxis;
        }

        public Axis.AxisFlag GetPlaneAxis()
        {
            // Subtracts the normal flag from 7; for a single-bit flag within the low three bits
            // this yields the other two bits, for example 2 gives 5.
            return (Axis.AxisFlag)(7 - (int)m_NormalAxis);
        }

        public float GetPosition()
        {
            return m_Position;
        }

        public void SetAxis(Axis.AxisFlag axis)
        {
            m_NormalAxis = axis;
        }

        public void SetPosition(float position)
        {
            m_Position = position;
        }

        // the two objects are considered equivalent if they have the same normal axis and position
        public static bool operator == (AAPlane3D first, AAPlane3D other)
        {
            // Two nulls compare equal; exactly one null compares unequal.
            if (ReferenceEquals(first, null) || ReferenceEquals(other, null)) return ReferenceEquals(first, other);
            // Positions are compared with exact float equality and no tolerance.
            return (first.GetNormalAxis() == other.GetNormalAxis() && first.GetPosition() == other.GetPosition());
        }

        // the two objects are considered equivalent if they have the same normal axis and position
        public static bool operator != (AAPlane3D first, AAPlane3D other)
        {
            if (ReferenceEquals(first, null) || ReferenceEquals(other, null)) return !ReferenceEquals(first, other);
            return (first.GetNormalAxis() != other.GetNormalAxis() || first.GetPosition() != other.GetPosition());
        }

        public override bool Equals(object b)
        {
            // Any non-AAPlane3D argument, null included, gives false before the operator is
            // reached.
            return (b is AAPlane3D) && (this == (AAPlane3D)b);
        }

        public override int GetHashCode()
        {
            // The axis flag goes in the upper 16 bits and position times 1000, truncated to int,
            // in the lower 16. Axis 2 at position 1.5 gives (2 << 16) | 1500 = 132572; positions
            // whose scaled values differ by a multiple of 65536 share a hash.
            int ret = ((int)GetNormalAxis()) << 16;
            ret |= ((int)((GetPosition()*1000) ) & 0xffff);
            return ret;
        }


        private Axis.AxisFlag m_NormalAxis;
        private float m_Position;
    }
}
