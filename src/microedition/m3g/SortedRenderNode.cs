using System;
using Vectormath.Aos;

namespace microedition.m3g
{
    // One draw of a mesh; sorted by appearance layer, opaque before blended, then in the order they were added.
    public class SortedRenderNode : IComparable<SortedRenderNode>
    {
        public SortedRenderNode( Mesh mesh, IndexBuffer indexBuffer, AppearanceBase appearance, Matrix4 transform, bool skinned )
        {
            renderNode = mesh;
            m_IndexBuffer = indexBuffer;
            m_Appearance = appearance;
            m_VertexBuffer = mesh.GetVertexBuffer();
            compositeTransform = transform;
            m_Skinned = skinned;
            // Ties on layer and blending fall back to creation order. List.Sort is not stable, so
            // without this counter equal nodes could swap places between frames.
            m_Order = s_NextOrder++;
        }

        public int CompareTo( SortedRenderNode other )
        {
            int c = GetLayer().CompareTo( other.GetLayer() );
            if( c == 0 )
                c = IsBlended().CompareTo( other.IsBlended() );
            if( c == 0 )
                c = m_Order.CompareTo( other.m_Order );
            return c;
        }

        private int GetLayer()
        {
            // A node with no appearance sorts in layer 0.
            return m_Appearance != null ? m_Appearance.GetLayer() : 0;
        }

        private bool IsBlended()
        {
            CompositingMode cm = m_Appearance != null ? m_Appearance.GetCompositingMode() : null;
            // A missing compositing mode counts as opaque.
            return cm != null && cm.GetBlending() != CompositingMode.REPLACE;
        }

        public Mesh renderNode;
        public AppearanceBase m_Appearance;
        public VertexBuffer m_VertexBuffer;
        public IndexBuffer m_IndexBuffer;
        public Matrix4 compositeTransform;
        public bool m_Skinned;

        private long m_Order;
        private static long s_NextOrder;
    }
}
