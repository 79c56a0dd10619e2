/*
 * A network packet that holds a header, a data size and a fixed buffer of MAX_PACKET_SIZE bytes.
 * GetData does not read that buffer: it returns the zero value for value types and a new instance
 * for reference types.
 */
namespace multiplayer.data
{
    public class Packet
    {
        public const int MAX_PACKET_SIZE = 1024;

        // The session's own packet types, below the game's (1001 and up).
        public static class Type
        {
            public const uint PACKET_TYPE_STATE_RETURN_TO_LOBBY = 1;
        }

        public Packet(Header header)
        {
            m_Header = header;
            // Every packet built from a header gets bit 0 of its flags set; the copy constructor
            // takes the other packet's header as it is and leaves the data size at zero.
            m_Header.flags |= 1;
        }

        public Packet(Packet other)
        {
            m_Header = other.m_Header;
        }

        public Header GetHeader()
        {
            return m_Header;
        }
        
        public uint GetDataSize()
        {
            return m_DataSize;
        }
                
        public T GetData<T>() where T : new()
        {
            if (default(T) != null)
            {
                return default(T);
            }
            else
            {
                return new T();
            }
        }

        private Header m_Header;

        private uint m_DataSize;

        private byte[] m_Bytes = new byte[MAX_PACKET_SIZE];
    }
}
