using System;

namespace microedition.m3g
{
    // One index buffer of a mesh with the appearance it is drawn with.
    public class Submesh : Object3D
    {
        public new const int M3G_UNIQUE_CLASS_ID = (int)cynovik.m3g.Object3DSubtype.M3G_SUBMESH;

        public Submesh()
        {
            // A new submesh is visible.
            m_Visible = true;
        }

        public override int GetM3GUniqueClassID()
        {
            return M3G_UNIQUE_CLASS_ID;
        }

        public IndexBuffer GetIndexBuffer()
        {
            return m_IndexBuffer;
        }

        public void SetIndexBuffer( IndexBuffer indexBuffer )
        {
            m_IndexBuffer = indexBuffer;
            SetMeshDrawCacheDirty();
        }

        public AppearanceBase GetAppearance()
        {
            return m_Appearance;
        }

        public void SetAppearance( AppearanceBase appearance )
        {
            m_Appearance = appearance;
            SetMeshDrawCacheDirty();
        }

        public bool GetVisible()
        {
            return m_Visible;
        }

        public void SetVisible( bool visible )
        {
            m_Visible = visible;
            SetMeshDrawCacheDirty();
        }

        private void SetMeshDrawCacheDirty()
        {
            // The owning mesh's draw cache is rebuilt after any change to buffer, appearance or
            // visibility. With no owner set there is nothing to mark.
            if( m_Mesh != null )
                m_Mesh.SetDrawCacheDirty( true );
        }

        protected override void DuplicateTo( ref Object3D ret )
        {
            base.DuplicateTo( ref ret );

            Submesh submesh = (Submesh)ret;
            // The index buffer and appearance are shared with the original, not duplicated. m_Mesh
            // is not copied, so the copy has no owner until one is assigned.
            submesh.m_IndexBuffer = m_IndexBuffer;
            submesh.m_Appearance = m_Appearance;
            submesh.m_Visible = m_Visible;
        }

        protected override void FindReferences( ref Object3DFinder finder )
        {
            base.FindReferences( ref finder );

            finder.Find( m_IndexBuffer );
            finder.Find( m_Appearance );
        }

        protected override int AnimateReferences( int time )
        {
            // When animation is disabled, neither this object's own tracks nor the appearance are
            // animated.
            if( !IsAnimateEnabled() )
                return 0;

            int ret = AnimateReferencesObject3D( time );
            // The result is the smaller of the two values.
            if( m_Appearance != null )
                ret = Math.Min( m_Appearance.Animate( time ), ret );
            return ret;
        }

        // The mesh that holds this submesh.
        public Mesh m_Mesh;

        private IndexBuffer m_IndexBuffer;
        private AppearanceBase m_Appearance;
        private bool m_Visible;
    }
}
