namespace microedition.m3g
{
    /// <summary>
    /// A Group that also holds an active camera and a background.
    /// </summary>
    public class World : Group
    {
        public new const int M3G_UNIQUE_CLASS_ID = 22;

        public World()
        {
        }

        public override int GetM3GUniqueClassID()
        {
            return M3G_UNIQUE_CLASS_ID;
        }

        public Camera GetActiveCamera()
        {
            return m_ActiveCamera;
        }

        public void SetActiveCamera( Camera camera )
        {
            m_ActiveCamera = camera;
        }

        public Background GetBackground()
        {
            return m_Background;
        }

        public void SetBackground( Background background )
        {
            m_Background = background;
        }

        protected override void DuplicateTo( ref Object3D ret )
        {
            base.DuplicateTo( ref ret );

            World world = (World)ret;
            // Camera and background are shared with the duplicate, not duplicated.
            world.m_ActiveCamera = m_ActiveCamera;
            world.m_Background = m_Background;
        }

        protected override void FindReferences( ref Object3DFinder finder )
        {
            base.FindReferences( ref finder );

            finder.Find( m_Background );
        }

        private Camera m_ActiveCamera;
        private Background m_Background;
    }
}
