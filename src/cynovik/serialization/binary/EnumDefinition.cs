/*
 * Reads and writes an 8-byte record held inside a byte array at a given offset: a 16-bit name in
 * the first two bytes and a 32-bit array index in bytes 4 to 7, both little-endian. The object
 * keeps no values of its own, so every getter and setter goes straight to the buffer, and several
 * instances can view different records of one array.
 */
namespace cynovik.serialization.binary
{
      public class EnumDefinition : ArrayOfBytes<EnumDefinition>
      {
                  public const int Alignment = 4;
        byte[] m_Buffer;
        int m_Address;
        /// <summary>
        /// Leaves the buffer null; Init must be called before any getter or setter.
        /// </summary>
        public EnumDefinition()
        {
            m_Buffer = null;
        }
        /// <summary>
        /// Allocates a private 8-byte buffer for a standalone record. The name is cut to 16 bits,
        /// so 0x10001 is stored as 1.
        /// </summary>
        public EnumDefinition(int name,
                              int arrayIndex)
        {
            m_Buffer = new byte[8];
            m_Address = 0;
            m_Name = (ushort)name;
            m_ArrayIndex = arrayIndex;
        }
        public EnumDefinition(byte[] buffer,
                              int    address)
        {
            m_Buffer = buffer;
            m_Address = address;
        }
        public void Init(byte[] buffer,
                         int    address)
        {
            m_Buffer = buffer;
            m_Address = address;
        }
        public byte[] GetBuffer(out int address)
        {
            address = m_Address;
            return m_Buffer;
        }
        public int GetBufferSize()
        {
            return 8;
        }
        /// <summary>
        /// Copies the two values into this record's bytes; the two records keep separate storage.
        /// </summary>
        public void SetValue(EnumDefinition value)
        {
            m_Name = value.m_Name;
            m_ArrayIndex = value.m_ArrayIndex;
        }
        public int GetName()
        {
            return (int)m_Name;
        }
        public int GetArrayIndex()
        {
            return (int)m_ArrayIndex;
        }
        public void SetName(int name)
        {
            m_Name = (ushort)name;
        }
        public void SetArrayIndex(int arrayIndex)
        {
            m_ArrayIndex = arrayIndex;
        }
        /// <summary>
        /// Little-endian: a name of 0x0102 is stored as 0x02 at m_Address and 0x01 at m_Address +
        /// 1.
        /// </summary>
        private ushort m_Name
        {
            get
            {
                return (ushort)((m_Buffer[m_Address + 1] << 8) +
                                m_Buffer[m_Address]);
            }
            set
            {
                m_Buffer[m_Address + 1] = (byte)(value >> 8);
                m_Buffer[m_Address] = (byte)(value & 0xFF);
            }
        }
        /// <summary>
        /// Bytes 2 and 3 of the record are never read or written here. Byte 7 holds the top bits,
        /// so shifting it by 24 restores the sign of negative indices.
        /// </summary>
        private int m_ArrayIndex
        {
            get
            {
                return ((m_Buffer[m_Address + 7] << 24) +
                        (m_Buffer[m_Address + 6] << 16) +
                        (m_Buffer[m_Address + 5] << 8) +
                        m_Buffer[m_Address + 4]);
            }
            set
            {
                m_Buffer[m_Address + 7] = (byte)(value >> 24);
                m_Buffer[m_Address + 6] = (byte)((value >> 16) & 0xFF);
                m_Buffer[m_Address + 5] = (byte)((value >> 8) & 0xFF);
                m_Buffer[m_Address + 4] = (byte)(value & 0xFF);
            }
        }
      }
}
