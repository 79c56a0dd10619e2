/*
 * Wraps one byte array that starts empty; SetVector swaps in the caller's array, and GetVector and
 * GetData hand back that same array.
 */
namespace cynovik
{
    public class MemoryBuffer
    {
        public MemoryBuffer()
        {
            m_PData = new byte[0];
        }

        public byte[] GetVector()
        {
            return m_PData;
        }

        public void SetVector(byte[] data)
        {
            m_PData = data;
        }

        public byte[] GetData() { return m_PData; }
        public int GetSize() { return m_PData.Length; }
        private byte[] m_PData;
    }
}
