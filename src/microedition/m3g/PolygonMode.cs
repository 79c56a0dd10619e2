namespace microedition.m3g
{
    /// <summary>
    /// Per-appearance face culling, winding and lighting flags; the Renderer's merge test compares
    /// only culling and winding.
    /// </summary>
    public class PolygonMode : Object3D
    {
        /// <summary>
        /// new hides the Object3D constant; the override below makes it visible through an Object3D
        /// reference.
        /// </summary>
        public new const int M3G_UNIQUE_CLASS_ID = 8;

        /// <summary>
        /// Stored and compared as plain ints; SetCulling and SetWinding keep whatever value they
        /// are given.
        /// </summary>
        public const int CULL_BACK = 160;
        public const int CULL_FRONT = 161;
        public const int CULL_NONE = 162;
        public const int WINDING_CCW = 168;
        public const int WINDING_CW = 169;

        public PolygonMode()
        {
            // Back faces culled, counter-clockwise faces front, perspective correction on; both
            // lighting flags start off.
            m_Culling = CULL_BACK;
            m_Winding = WINDING_CCW;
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

        public void SetTwoSidedLightingEnable( bool enable )
        {
            m_TwoSidedLightingEnabled = enable;
        }

        public void SetLocalCameraLightingEnable( bool enable )
        {
            m_LocalCameraLightingEnabled = enable;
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
            mode.m_TwoSidedLightingEnabled = m_TwoSidedLightingEnabled;
            mode.m_LocalCameraLightingEnabled = m_LocalCameraLightingEnabled;
            mode.m_PerspectiveCorrectionEnabled = m_PerspectiveCorrectionEnabled;
        }

        private int m_Culling;
        private int m_Winding;
        private bool m_TwoSidedLightingEnabled;
        private bool m_LocalCameraLightingEnabled;
        private bool m_PerspectiveCorrectionEnabled;
    }
}
