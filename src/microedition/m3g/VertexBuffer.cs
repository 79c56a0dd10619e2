using System;

namespace microedition.m3g
{
    // The vertex arrays of a mesh: positions and texture coordinates with their scale and bias, normals,
    // colours (or one default colour) and the bone influences of a skinned mesh.
    public class VertexBuffer : Object3D
    {
        public new const int M3G_UNIQUE_CLASS_ID = 21;

        public const int MAX_TEXCOORDS = 2;

        /// <summary>
        /// The values are single bits, so several parts can be marked invalid at once.
        /// </summary>
        [Flags]
        public enum InvalidVertexData
        {
            POSITIONS = 1,
            NORMALS = 2,
            COLORS = 4,
            TEXCOORDS = 8,
            ALL = POSITIONS | NORMALS | COLORS | TEXCOORDS
        }

        public VertexBuffer()
        {
            // All bits set, which is ARGB 0xFFFFFFFF (opaque white).
            m_DefaultColor = -1;
        }

        public override int GetM3GUniqueClassID()
        {
            return M3G_UNIQUE_CLASS_ID;
        }

        public int GetVertexCount()
        {
            // The vertex count follows the positions array, and is 0 until positions are set.
            return m_Positions != null ? m_Positions.GetVertexCount() : 0;
        }

        // bias may be null (no bias).
        public void SetPositions( VertexArray positions, float scale, float[] bias )
        {
            SetPositions( positions, scale, bias, 0 );
        }

        // The bias is read from bias[biasOffset] on.
        public void SetPositions( VertexArray positions, float scale, float[] bias, int biasOffset )
        {
            m_Positions = positions;
            // Scale and bias go into a new array, so later changes to the caller's bias array have
            // no effect here.
            m_PositionScaleBias = ScaleBias( scale, bias, biasOffset );
            InvalidateVertexData( InvalidVertexData.POSITIONS );
        }

        public VertexArray GetPositions()
        {
            return m_Positions;
        }

        // Fills scaleBias with scale, bias x, y, z.
        public VertexArray GetPositions( ref float[] scaleBias )
        {
            if( scaleBias != null )
                Array.Copy( m_PositionScaleBias, scaleBias, Math.Min( 4, scaleBias.Length ) );
            return m_Positions;
        }

        public void SetTexCoords( int index, VertexArray texCoords, float scale, float[] bias )
        {
            SetTexCoords( index, texCoords, scale, bias, 0 );
        }

        public void SetTexCoords( int index, VertexArray texCoords, float scale, float[] bias, int biasOffset )
        {
            // index must be 0 or 1 (MAX_TEXCOORDS); any other index throws
            // IndexOutOfRangeException.
            m_TexCoords[ index ] = texCoords;
            m_TexCoordScaleBias[ index ] = ScaleBias( scale, bias, biasOffset );
            InvalidateVertexData( InvalidVertexData.TEXCOORDS );
        }

        public VertexArray GetTexCoords( int index )
        {
            return m_TexCoords[ index ];
        }

        public VertexArray GetTexCoords( int index, ref float[] scaleBias )
        {
            if( scaleBias != null )
                Array.Copy( m_TexCoordScaleBias[ index ], scaleBias, Math.Min( 4, scaleBias.Length ) );
            return m_TexCoords[ index ];
        }

        public void SetNormals( VertexArray normals )
        {
            m_Normals = normals;
            InvalidateVertexData( InvalidVertexData.NORMALS );
        }

        public VertexArray GetNormals()
        {
            return m_Normals;
        }

        public void SetColors( VertexArray colors )
        {
            m_Colors = colors;
            InvalidateVertexData( InvalidVertexData.COLORS );
        }

        public VertexArray GetColors()
        {
            return m_Colors;
        }

        // ARGB; used when there is no colour array.
        public int GetDefaultColor()
        {
            return m_DefaultColor;
        }

        public void SetDefaultColor( int argb )
        {
            m_DefaultColor = argb;
            InvalidateVertexData( InvalidVertexData.COLORS );
        }

        public void SetBoneInfluences( VertexArray boneIndices, VertexArray boneWeights )
        {
            m_BoneIndices = boneIndices;
            // Unlike the other setters, this marks nothing invalid.
            m_BoneWeights = boneWeights;
        }

        public VertexArray GetBoneIndices()
        {
            return m_BoneIndices;
        }

        public VertexArray GetBoneWeights()
        {
            return m_BoneWeights;
        }

        // Tells the renderer that the arrays' contents changed, so the data it drew from must be rebuilt.
        public void InvalidateVertexData( InvalidVertexData which )
        {
            // Flags accumulate until TakeInvalidData clears them.
            m_InvalidData |= which;
        }

        // The renderer's copy of the vertices, and which parts of it are out of date.
        internal object m_RendererData;

        internal InvalidVertexData TakeInvalidData()
        {
            // Reading and clearing together means each change is reported once.
            InvalidVertexData which = m_InvalidData;
            m_InvalidData = 0;
            return which;
        }

        // Fixes the arrays: they are not changed after this.
        public void Commit()
        {
            m_Committed = true;
        }

        protected override void DuplicateTo( ref Object3D ret )
        {
            base.DuplicateTo( ref ret );

            VertexBuffer vb = (VertexBuffer)ret;
            // Arrays are shared with the duplicate while scale/bias arrays are cloned, so editing
            // an array's data shows in both buffers.
            vb.m_Positions = m_Positions;
            vb.m_PositionScaleBias = (float[])m_PositionScaleBias.Clone();
            vb.m_Normals = m_Normals;
            vb.m_Colors = m_Colors;
            vb.m_DefaultColor = m_DefaultColor;
            for( int i = 0; i < MAX_TEXCOORDS; i++ )
            {
                vb.m_TexCoords[ i ] = m_TexCoords[ i ];
                vb.m_TexCoordScaleBias[ i ] = (float[])m_TexCoordScaleBias[ i ].Clone();
            }
            vb.m_BoneIndices = m_BoneIndices;
            vb.m_BoneWeights = m_BoneWeights;
            // The duplicate starts with everything invalid, so its renderer data is built from
            // scratch.
            vb.m_InvalidData = InvalidVertexData.ALL;
        }

        protected override void FindReferences( ref Object3DFinder finder )
        {
            base.FindReferences( ref finder );

            finder.Find( m_Positions );
            finder.Find( m_Normals );
            finder.Find( m_Colors );
            // Both texture coordinate slots are passed, empty ones too.
            foreach( VertexArray texCoords in m_TexCoords )
                finder.Find( texCoords );
        }

        private static float[] ScaleBias( float scale, float[] bias, int biasOffset )
        {
            float[] scaleBias = new float[ 4 ];
            scaleBias[ 0 ] = scale;
            if( bias != null )
                Array.Copy( bias, biasOffset, scaleBias, 1, Math.Min( 3, bias.Length - biasOffset ) );
            return scaleBias;
        }

        private VertexArray m_Positions;
        private float[] m_PositionScaleBias = new float[] { 1.0f, 0.0f, 0.0f, 0.0f };
        private VertexArray m_Normals;
        private VertexArray m_Colors;
        private int m_DefaultColor;
        private VertexArray[] m_TexCoords = new VertexArray[ MAX_TEXCOORDS ];
        private float[][] m_TexCoordScaleBias = new float[][] { new float[] { 1.0f, 0.0f, 0.0f, 0.0f }, new float[] { 1.0f, 0.0f, 0.0f, 0.0f } };
        private VertexArray m_BoneIndices;
        private VertexArray m_BoneWeights;
        private InvalidVertexData m_InvalidData = InvalidVertexData.ALL;
        private bool m_Committed;
    }
}
