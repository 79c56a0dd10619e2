using System;
using Vectormath.Aos;

namespace general.partitioning
{
    /// <summary>
    /// A width by height grid of unit cells in the x/z plane, starting at an offset, holding one value per cell.
    /// </summary>
    public class UniformGridPartition<T>
    {
        private int m_Width;
        private int m_Height;
        private Vector3 m_Offset;
        private T[] m_Cells;
        private bool[] m_Filled;

        public UniformGridPartition(int width, int height, Vector3 offset)
        {
            m_Width = width;
            m_Height = height;
            m_Offset = offset;
            // Cells are stored row by row: (x, z) sits at z·width + x, so in a 4-wide grid (1,2)
            // is index 9.
            m_Cells = new T[width * height];
            m_Filled = new bool[width * height];
        }

        public void Add(int x, int z, T value)
        {
            // Cells outside the grid are dropped silently; adding to a filled cell replaces its
            // value.
            if (x < 0 || z < 0 || x >= m_Width || z >= m_Height)
            {
                return;
            }
            m_Cells[z * m_Width + x] = value;
            m_Filled[z * m_Width + x] = true;
        }

        /// <summary>
        /// Gets the value of the cell under the position, and where in the cell it lies (tx, tz from 0 to 1).
        /// </summary>
        public bool get(Vector3 position, ref T value, ref float tx, ref float tz)
        {
            float localX = position.mX - m_Offset.mX;
            float localZ = position.mZ - m_Offset.mZ;
            // Floor rather than a cast, so -0.5 falls in cell -1 and is rejected instead of
            // landing in cell 0.
            int x = (int)Math.Floor(localX);
            int z = (int)Math.Floor(localZ);
            // An unfilled cell reports false, which tells it apart from a cell holding default(T);
            // on false, value, tx and tz are left as they were.
            if (x < 0 || z < 0 || x >= m_Width || z >= m_Height || !m_Filled[z * m_Width + x])
            {
                return false;
            }
            value = m_Cells[z * m_Width + x];
            tx = localX - x;
            tz = localZ - z;
            return true;
        }

        public void Destructor()
        {
            // Afterwards Add or get on a cell inside the grid throws, since the arrays are gone.
            m_Cells = null;
            m_Filled = null;
        }
    }
}
