namespace microedition.m3g
{
    /// <summary>
    /// Blending, alpha threshold, depth test and depth writes, colour and alpha writes, and depth
    /// offset for drawing.
    /// </summary>
    public class CompositingMode : Object3D
    {
        public new const int M3G_UNIQUE_CLASS_ID = 6;

        public const int ALPHA = 64;
        public const int ALPHA_ADD = 65;
        public const int MODULATE = 66;
        public const int MODULATE_X2 = 67;
        public const int REPLACE = 68;
        public const int ALPHA_ADD_PREMULTIPLIED = 69;
        public const int MULTIPLY = 70;
        public const int ALPHA_PREMULTIPLIED = 71;
        public const int MODULATE_X4 = 72;

        /// <summary>
        /// The threshold and depth offset start at 0.
        /// </summary>
        public CompositingMode()
        {
            m_Blending = REPLACE;
            m_DepthTestEnabled = true;
            m_DepthWriteEnabled = true;
            m_ColorWriteEnabled = true;
            m_AlphaWriteEnabled = true;
        }

        public override int GetM3GUniqueClassID()
        {
            return M3G_UNIQUE_CLASS_ID;
        }

        public int GetBlending()
        {
            return m_Blending;
        }

        public void SetBlending( int mode )
        {
            // Any int is accepted; it is not checked against the constants above.
            m_Blending = mode;
        }

        public float GetAlphaThreshold()
        {
            return m_AlphaThreshold;
        }

        public void SetAlphaThreshold( float threshold )
        {
            // The threshold is stored as given, without clamping.
            m_AlphaThreshold = threshold;
        }

        public bool IsDepthTestEnabled()
        {
            return m_DepthTestEnabled;
        }

        public void SetDepthTestEnable( bool enable )
        {
            m_DepthTestEnabled = enable;
        }

        public bool IsDepthWriteEnabled()
        {
            return m_DepthWriteEnabled;
        }

        public void SetDepthWriteEnable( bool enable )
        {
            m_DepthWriteEnabled = enable;
        }

        public bool IsColorWriteEnabled()
        {
            return m_ColorWriteEnabled;
        }

        public void SetColorWriteEnable( bool enable )
        {
            m_ColorWriteEnabled = enable;
        }

        public bool IsAlphaWriteEnabled()
        {
            return m_AlphaWriteEnabled;
        }

        public void SetAlphaWriteEnable( bool enable )
        {
            m_AlphaWriteEnabled = enable;
        }

        public float GetDepthOffsetFactor()
        {
            return m_DepthOffsetFactor;
        }

        public float GetDepthOffsetUnits()
        {
            return m_DepthOffsetUnits;
        }

        /// <summary>
        /// Factor and units are always set together.
        /// </summary>
        public void SetDepthOffset( float factor, float units )
        {
            m_DepthOffsetFactor = factor;
            m_DepthOffsetUnits = units;
        }

        protected override void DuplicateTo( ref Object3D ret )
        {
            base.DuplicateTo( ref ret );

            // All settings are copied; the class holds no references.
            CompositingMode mode = (CompositingMode)ret;
            mode.m_Blending = m_Blending;
            mode.m_AlphaThreshold = m_AlphaThreshold;
            mode.m_DepthTestEnabled = m_DepthTestEnabled;
            mode.m_DepthWriteEnabled = m_DepthWriteEnabled;
            mode.m_ColorWriteEnabled = m_ColorWriteEnabled;
            mode.m_AlphaWriteEnabled = m_AlphaWriteEnabled;
            mode.m_DepthOffsetFactor = m_DepthOffsetFactor;
            mode.m_DepthOffsetUnits = m_DepthOffsetUnits;
        }

        private int m_Blending;
        private float m_AlphaThreshold;
        private bool m_DepthTestEnabled;
        private bool m_DepthWriteEnabled;
        private bool m_ColorWriteEnabled;
        private bool m_AlphaWriteEnabled;
        private float m_DepthOffsetFactor;
        private float m_DepthOffsetUnits;
    }
}
