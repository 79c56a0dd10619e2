namespace microedition.m3g
{
    // What every appearance has: a rendering layer, a compositing mode and a polygon mode.
    public class AppearanceBase : Object3D
    {
        /// <summary>
        /// The layer starts at 0, and both modes are null until they are set.
        /// </summary>
        public AppearanceBase()
        {
        }

        public int GetLayer()
        {
            return m_Layer;
        }

        public void SetLayer( int layer )
        {
            m_Layer = layer;
        }

        public CompositingMode GetCompositingMode()
        {
            return m_CompositingMode;
        }

        public void SetCompositingMode( CompositingMode compositingMode )
        {
            m_CompositingMode = compositingMode;
        }

        public PolygonMode GetPolygonMode()
        {
            return m_PolygonMode;
        }

        public void SetPolygonMode( PolygonMode polygonMode )
        {
            m_PolygonMode = polygonMode;
        }

        protected override void DuplicateTo( ref Object3D ret )
        {
            base.DuplicateTo( ref ret );

            // The compositing and polygon modes are shared with the duplicate, not duplicated.
            AppearanceBase appearance = (AppearanceBase)ret;
            appearance.m_Layer = m_Layer;
            appearance.m_CompositingMode = m_CompositingMode;
            appearance.m_PolygonMode = m_PolygonMode;
        }

        protected override void FindReferences( ref Object3DFinder finder )
        {
            base.FindReferences( ref finder );

            finder.Find( m_CompositingMode );
            finder.Find( m_PolygonMode );
        }

        private int m_Layer;
        private CompositingMode m_CompositingMode;
        private PolygonMode m_PolygonMode;
    }
}
