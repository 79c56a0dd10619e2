using System;
using System.IO;
using Vectormath.Aos;
using cynovik.m3g;

namespace microedition.m3g
{
    // Per-vertex data: vertexCount vertices of componentCount components, packed little-endian,
    // each component a byte, a short, a half or a float (fixed point is kept as float).
    public class VertexArray : Object3D
    {
        /// <summary>
        /// Ids 20 to 22 (VertexArray, VertexBuffer, World) must stay distinct, since
        /// GetM3GUniqueClassID returns them to tell the classes apart.
        /// </summary>
        public new const int M3G_UNIQUE_CLASS_ID = 20;

        public VertexArray()
        {
        }

        // componentSize is 1 (byte), 2 (short) or 4 (float).
        public VertexArray( int vertexCount, int componentCount, int componentSize )
        {
            // The size goes in unchanged as the format byte.
            SetFormat( vertexCount, componentCount, (byte)componentSize );
        }

        public override int GetM3GUniqueClassID()
        {
            return M3G_UNIQUE_CLASS_ID;
        }

        public void SetFormat( int vertexCount, int componentCount, byte format )
        {
            m_VertexCount = vertexCount;
            m_ComponentCount = componentCount;
            // A fixed-point format is stored as float, so GetComponentType never reports fixed and
            // every fixed component takes 4 bytes.
            m_Format = format == (byte)VertexArraySubtype.M3G_FIXED ? (byte)VertexArraySubtype.M3G_FLOAT : format;
            // Must follow the format assignment, because the stride depends on it. Example: 100
            // vertices of 3 floats give a stride of 12 and 1200 bytes.
            m_Data = new byte[ vertexCount * GetDataStride() ];
        }

        public int GetVertexCount()
        {
            return m_VertexCount;
        }

        public int GetComponentCount()
        {
            return m_ComponentCount;
        }

        // The component format (cynovik.m3g.VertexArraySubtype): 1 for bytes, 2 for shorts.
        public int GetComponentType()
        {
            return m_Format;
        }

        public int GetDataStride()
        {
            return m_ComponentCount * GetComponentSize();
        }

        private int GetComponentSize()
        {
            // Bytes take 1 byte, shorts and halves 2, and anything else (float, or fixed stored as
            // float) 4.
            switch( (VertexArraySubtype)m_Format )
            {
            case VertexArraySubtype.M3G_BYTE:
                return 1;
            case VertexArraySubtype.M3G_SHORT:
            case VertexArraySubtype.M3G_HALF:
                return 2;
            default:
                return 4;
            }
        }

        // A stream over the packed data, at its start.
        public MemoryStream GetData()
        {
            // The stream wraps the array without copying it, so writes through it change this
            // array, and it cannot grow past the data's length.
            return new MemoryStream( m_Data );
        }

        // Reading from a file: count vertices from first on.
        public void SetByte( int first, int count, BinaryReader in_ )
        {
            ReadRaw( first, count, in_ );
        }

        public void SetShortHalf( int first, int count, BinaryReader in_ )
        {
            ReadRaw( first, count, in_ );
        }

        public void SetFloat( int first, int count, BinaryReader in_ )
        {
            ReadRaw( first, count, in_ );
        }

        // 16.16 fixed point, kept as float.
        public void SetFixed( int first, int count, BinaryReader in_ )
        {
            // n counts components, not vertices.
            int n = count * m_ComponentCount;
            int offset = first * GetDataStride();
            for( int i = 0; i < n; i++ )
            {
                // 16.16 to float: 65536 gives 1.0 and 98304 gives 1.5.
                float value = in_.ReadInt32() * ( 1.0f / 65536.0f );
                // Each value takes 4 bytes, which matches the float layout that SetFormat chose
                // for fixed data.
                BitConverter.TryWriteBytes( new Span<byte>( m_Data, offset + i * 4, 4 ), value );
            }
        }

        private void ReadRaw( int first, int count, BinaryReader in_ )
        {
            int stride = GetDataStride();
            // The bytes are not converted, so the stream must already hold this array's
            // little-endian layout for those vertices.
            in_.Read( m_Data, first * stride, count * stride );
        }

        // count vertices from first on, as packed bytes of this array's layout.
        public void Set( int first, int count, byte[] values )
        {
            int stride = GetDataStride();
            // At most count * stride bytes are copied. A shorter values array fills only its own
            // length and leaves the rest as it was.
            Array.Copy( values, 0, m_Data, first * stride, Math.Min( values.Length, count * stride ) );
        }

        // As Set; the callers see to the length.
        public void SetNoCheckLength( int first, int count, byte[] values )
        {
            Set( first, count, values );
        }

        public void SetNoCheckLength( int first, int count, Vector4[] values )
        {
            Set( first, count, values );
        }

        public void Set( int first, int count, short[] values )
        {
            // The count is limited by both the array and count vertices. Components past either
            // stay as they were.
            int n = Math.Min( values.Length, count * m_ComponentCount );
            for( int i = 0; i < n; i++ )
                SetComponent( first * m_ComponentCount + i, values[ i ] );
        }

        public void Set( int first, int count, float[] values )
        {
            int n = Math.Min( values.Length, count * m_ComponentCount );
            for( int i = 0; i < n; i++ )
                SetComponent( first * m_ComponentCount + i, values[ i ] );
        }

        public void Set( int first, int count, Vector4[] values )
        {
            // Vector components beyond componentCount are dropped. For arrays with more than 4
            // components, the extra ones are not written.
            for( int v = 0; v < count && v < values.Length; v++ )
            {
                int c = ( first + v ) * m_ComponentCount;
                SetComponent( c, values[ v ].mX );
                if( m_ComponentCount > 1 ) SetComponent( c + 1, values[ v ].mY );
                if( m_ComponentCount > 2 ) SetComponent( c + 2, values[ v ].mZ );
                if( m_ComponentCount > 3 ) SetComponent( c + 3, values[ v ].mW );
            }
        }

        // count vertices from first on, each component as a float (bytes and shorts are signed).
        public void Get( int first, int count, ref float[] values )
        {
            int n = Math.Min( values.Length, count * m_ComponentCount );
            for( int i = 0; i < n; i++ )
                values[ i ] = GetComponent( first * m_ComponentCount + i );
        }

        // count vertices from first on, as packed bytes of this array's layout.
        public void Get( int first, int count, ref byte[] values )
        {
            int stride = GetDataStride();
            Array.Copy( m_Data, first * stride, values, 0, Math.Min( values.Length, count * stride ) );
        }

        /// <summary>
        /// index is a component index, which is scaled by the component size to give a byte offset.
        /// </summary>
        internal float GetComponent( int index )
        {
            switch( (VertexArraySubtype)m_Format )
            {
            case VertexArraySubtype.M3G_BYTE:
                // Bytes are signed, so a stored 0xFF reads back as -1.
                return (sbyte)m_Data[ index ];
            case VertexArraySubtype.M3G_SHORT:
                return BitConverter.ToInt16( m_Data, index * 2 );
            case VertexArraySubtype.M3G_HALF:
                return (float)BitConverter.ToHalf( m_Data, index * 2 );
            default:
                return BitConverter.ToSingle( m_Data, index * 4 );
            }
        }

        /// <summary>
        /// Unlike GetComponent, index here is a raw byte offset.
        /// </summary>
        internal byte GetByte( int index )
        {
            return m_Data[ index ];
        }

        private void SetComponent( int index, float value )
        {
            switch( (VertexArraySubtype)m_Format )
            {
            case VertexArraySubtype.M3G_BYTE:
                // The fraction is cut off and only the low 8 bits are kept, so -1.0 is stored as
                // 0xFF and reads back as -1.
                m_Data[ index ] = (byte)(int)value;
                break;
            case VertexArraySubtype.M3G_SHORT:
                BitConverter.TryWriteBytes( new Span<byte>( m_Data, index * 2, 2 ), (short)value );
                break;
            case VertexArraySubtype.M3G_HALF:
                // The value is rounded to the nearest half-precision value, so precision can be
                // lost.
                BitConverter.TryWriteBytes( new Span<byte>( m_Data, index * 2, 2 ), (Half)value );
                break;
            default:
                BitConverter.TryWriteBytes( new Span<byte>( m_Data, index * 4, 4 ), value );
                break;
            }
        }

        protected override void DuplicateTo( ref Object3D ret )
        {
            base.DuplicateTo( ref ret );

            VertexArray array = (VertexArray)ret;
            array.m_VertexCount = m_VertexCount;
            array.m_ComponentCount = m_ComponentCount;
            array.m_Format = m_Format;
            // The bytes are copied, so the duplicate and this array can be edited independently.
            array.m_Data = (byte[])m_Data.Clone();
        }

        private int m_VertexCount;
        private int m_ComponentCount;
        private byte m_Format;
        private byte[] m_Data = new byte[ 0 ];
    }
}
