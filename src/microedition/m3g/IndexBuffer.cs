using System;
using System.Collections.Generic;
using System.IO;

namespace microedition.m3g
{
    // The primitives of a submesh: explicit indices or implicit ones (first, first + 1, ...),
    // as a list or as strips of the given lengths.
    public class IndexBuffer : Object3D
    {
        public new const int M3G_UNIQUE_CLASS_ID = 11;

        public const int TRIANGLES = 8;
        public const int LINES = 9;
        public const int POINT_SPRITES = 10;

        // The range of vertices that a run of indices uses.
        public class IndexRange
        {
            public int minIndex;
            public int maxIndex;
        }

        public IndexBuffer()
        {
            m_PrimitiveType = TRIANGLES;
        }

        public IndexBuffer( int primitiveType, int primitiveCount, int[] indices )
        {
            m_PrimitiveType = primitiveType;
            SetIndices( indices );
            m_PrimitiveCount = primitiveCount;
        }

        public IndexBuffer( int primitiveType, int primitiveCount, int firstIndex )
        {
            m_PrimitiveType = primitiveType;
            m_PrimitiveCount = primitiveCount;
            m_FirstIndex = firstIndex;
        }

        public IndexBuffer( int primitiveType, int[] stripLengths, int[] indices )
        {
            m_PrimitiveType = primitiveType;
            m_StripLengths = new ushort[ stripLengths.Length ];
            for( int i = 0; i < stripLengths.Length; i++ )
                m_StripLengths[ i ] = (ushort)stripLengths[ i ];
            SetIndices( indices );
            m_PrimitiveCount = CountStripPrimitives();
        }

        public override int GetM3GUniqueClassID()
        {
            return M3G_UNIQUE_CLASS_ID;
        }

        public int GetPrimitiveType()
        {
            return m_PrimitiveType;
        }

        public int GetPrimitiveCount()
        {
            return m_PrimitiveCount;
        }

        public void SetPrimitiveCount( int primitiveCount )
        {
            m_PrimitiveCount = primitiveCount;
            if( m_Indices == null )
                m_PrimitiveIndices = null;
        }

        public bool IsImplicit()
        {
            return m_Indices == null;
        }

        public bool IsStripped()
        {
            return m_StripLengths != null;
        }

        public ushort[] GetStripLengths()
        {
            return m_StripLengths;
        }

        public int GetIndexCount()
        {
            return m_Indices != null ? m_Indices.Length : 0;
        }

        public short[] GetExplicitIndices()
        {
            return m_Indices;
        }

        public List<IndexRange> GetIndexRanges()
        {
            return m_IndexRanges;
        }

        public void SetFirstIndex( int firstIndex )
        {
            m_FirstIndex = firstIndex;
            m_Indices = null;
            m_PrimitiveIndices = null;
        }

        public void SetIndices( int[] indices )
        {
            short[] shortIndices = new short[ indices.Length ];
            for( int i = 0; i < indices.Length; i++ )
                shortIndices[ i ] = (short)indices[ i ];
            SetIndices( shortIndices );
        }

        public void SetIndices( short[] indices )
        {
            m_Indices = indices;
            m_PrimitiveIndices = null;
            m_IndexRanges.Clear();
            if( indices.Length > 0 )
            {
                IndexRange range = new IndexRange();
                range.minIndex = int.MaxValue;
                range.maxIndex = -1;
                foreach( short index in indices )
                {
                    range.minIndex = Math.Min( range.minIndex, (ushort)index );
                    range.maxIndex = Math.Max( range.maxIndex, (ushort)index );
                }
                m_IndexRanges.Add( range );
            }
            if( m_StripLengths == null )
                m_PrimitiveCount = indices.Length / GetVerticesPerPrimitive();
        }

        // Reads the strip lengths of a triangle strip array: a count, then each length.
        public void SetStripLengths( BinaryReader in_ )
        {
            int count = in_.ReadInt32();
            m_StripLengths = new ushort[ count ];
            for( int i = 0; i < count; i++ )
                m_StripLengths[ i ] = (ushort)in_.ReadUInt32();
            m_PrimitiveCount = CountStripPrimitives();
            m_PrimitiveIndices = null;
        }

        // A new list (not stripped, explicit indices) holding the same primitives.
        public IndexBuffer CommitDuplicate()
        {
            IndexBuffer ib = new IndexBuffer( m_PrimitiveType, m_PrimitiveCount, GetPrimitiveIndices() );
            ib.SetUserID( GetUserID() );
            ib.SetName( GetName() );
            return ib;
        }

        // The vertex indices of each primitive in turn, strips unrolled (odd triangles keep the winding).
        internal int[] GetPrimitiveIndices()
        {
            if( m_PrimitiveIndices == null )
                m_PrimitiveIndices = UnrollPrimitives();
            return m_PrimitiveIndices;
        }

        private int[] UnrollPrimitives()
        {
            int perPrimitive = GetVerticesPerPrimitive();
            if( m_StripLengths == null )
            {
                int count = m_Indices != null ? m_Indices.Length : m_PrimitiveCount * perPrimitive;
                int[] list = new int[ count ];
                for( int i = 0; i < count; i++ )
                    list[ i ] = GetIndex( i );
                return list;
            }

            List<int> result = new List<int>();
            int start = 0;
            foreach( ushort length in m_StripLengths )
            {
                for( int i = 0; i + perPrimitive <= length; i++ )
                {
                    if( perPrimitive == 3 && ( i & 1 ) == 1 )
                    {
                        result.Add( GetIndex( start + i + 1 ) );
                        result.Add( GetIndex( start + i ) );
                        result.Add( GetIndex( start + i + 2 ) );
                    }
                    else
                    {
                        for( int j = 0; j < perPrimitive; j++ )
                            result.Add( GetIndex( start + i + j ) );
                    }
                }
                start += length;
            }
            return result.ToArray();
        }

        private int GetIndex( int i )
        {
            return m_Indices != null ? (ushort)m_Indices[ i ] : m_FirstIndex + i;
        }

        private int GetVerticesPerPrimitive()
        {
            switch( m_PrimitiveType )
            {
            case LINES:
                return 2;
            case POINT_SPRITES:
                return 1;
            default:
                return 3;
            }
        }

        private int CountStripPrimitives()
        {
            int perPrimitive = GetVerticesPerPrimitive();
            int count = 0;
            foreach( ushort length in m_StripLengths )
                count += Math.Max( 0, length - perPrimitive + 1 );
            return count;
        }

        protected override void DuplicateTo( ref Object3D ret )
        {
            base.DuplicateTo( ref ret );

            IndexBuffer ib = (IndexBuffer)ret;
            ib.m_PrimitiveType = m_PrimitiveType;
            ib.m_PrimitiveCount = m_PrimitiveCount;
            ib.m_FirstIndex = m_FirstIndex;
            ib.m_Indices = m_Indices;
            ib.m_StripLengths = m_StripLengths;
            ib.m_IndexRanges = new List<IndexRange>( m_IndexRanges );
        }

        private int m_PrimitiveType;
        private int m_PrimitiveCount;
        private int m_FirstIndex;
        private short[] m_Indices;
        private ushort[] m_StripLengths;
        private List<IndexRange> m_IndexRanges = new List<IndexRange>();
        private int[] m_PrimitiveIndices;
    }

    // Triangle strips as the file stores them; the loader commits each into a triangle list.
    public class TriangleStripArray : IndexBuffer
    {
    }
}
