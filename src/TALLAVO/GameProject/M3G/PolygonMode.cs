namespace microedition.m3g
{
    public class PolygonMode : Object3D
    {
        public new const int M3G_UNIQUE_CLASS_ID = 8;

        public const int CULL_BACK = 160;
        public const int CULL_FRONT = 161;
        public const int CULL_NONE = 162;
        public const int SHADE_FLAT = 164;
        public const int SHADE_SMOOTH = 165;
        public const int WINDING_CCW = 168;
        public const int WINDING_CW = 169;

        public PolygonMode()
        {
            m_Culling = CULL_BACK;
            m_Winding = WINDING_CCW;
            m_Shading = SHADE_SMOOTH;
            m_PerspectiveCorrectionEnabled = true;
        }

        public override int GetM3GUniqueClassID()
        {
            return M3G_UNIQUE_CLASS_ID;
        }

        public int GetCulling()
        {
            return m_Culling;
        }

        public void SetCulling( int mode )
        {
            m_Culling = mode;
        }

        public int GetWinding()
        {
            return m_Winding;
        }

        public void SetWinding( int mode )
        {
            m_Winding = mode;
        }

        public int GetShading()
        {
            return m_Shading;
        }

        public void SetShading( int mode )
        {
            m_Shading = mode;
        }

        public bool IsTwoSidedLightingEnabled()
        {
            return m_TwoSidedLightingEnabled;
        }

        public void SetTwoSidedLightingEnable( bool enable )
        {
            m_TwoSidedLightingEnabled = enable;
        }

        public bool IsLocalCameraLightingEnabled()
        {
            return m_LocalCameraLightingEnabled;
        }

        public void SetLocalCameraLightingEnable( bool enable )
        {
            m_LocalCameraLightingEnabled = enable;
        }

        public bool IsPerspectiveCorrectionEnabled()
        {
            return m_PerspectiveCorrectionEnabled;
        }

        public void SetPerspectiveCorrectionEnable( bool enable )
        {
            m_PerspectiveCorrectionEnabled = enable;
        }

        protected override void DuplicateTo( ref Object3D ret )
        {
            base.DuplicateTo( ref ret );

            PolygonMode mode = (PolygonMode)ret;
            mode.m_Culling = m_Culling;
            mode.m_Winding = m_Winding;
            mode.m_Shading = m_Shading;
            mode.m_TwoSidedLightingEnabled = m_TwoSidedLightingEnabled;
            mode.m_LocalCameraLightingEnabled = m_LocalCameraLightingEnabled;
            mode.m_PerspectiveCorrectionEnabled = m_PerspectiveCorrectionEnabled;
        }

        private int m_Culling;
        private int m_Winding;
        private int m_Shading;
        private bool m_TwoSidedLightingEnabled;
        private bool m_LocalCameraLightingEnabled;
        private bool m_PerspectiveCorrectionEnabled;
    }
}
