namespace microedition.m3g
{
    // What the renderer clears the frame buffer with.
    public class Background : Object3D
    {
        public new const int M3G_UNIQUE_CLASS_ID = 4;

        public Background()
        {
            // The default is transparent black, with both colour and depth clearing on.
            m_Color = 0x00000000;
            m_ColorClearEnabled = true;
            m_DepthClearEnabled = true;
        }

        public override int GetM3GUniqueClassID()
        {
            return M3G_UNIQUE_CLASS_ID;
        }

        public int GetColor()
        {
            // With an alpha byte of 0x80 or more the value is a negative int.
            return m_Color;
        }

        // ARGB.
        public void SetColor( int argb )
        {
            m_Color = argb;
        }

        public bool IsColorClearEnabled()
        {
            return m_ColorClearEnabled;
        }

        public void SetColorClearEnable( bool enable )
        {
            m_ColorClearEnabled = enable;
        }

        public bool IsDepthClearEnabled()
        {
            return m_DepthClearEnabled;
        }

        public void SetDepthClearEnable( bool enable )
        {
            m_DepthClearEnabled = enable;
        }

        protected override void DuplicateTo( ref Object3D ret )
        {
            base.DuplicateTo( ref ret );

            // All three settings are copied; the class holds no references.
            Background background = (Background)ret;
            background.m_Color = m_Color;
            background.m_ColorClearEnabled = m_ColorClearEnabled;
            background.m_DepthClearEnabled = m_DepthClearEnabled;
        }

        private int m_Color;
        private bool m_ColorClearEnabled;
        private bool m_DepthClearEnabled;
    }
}
