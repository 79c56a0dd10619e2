namespace microedition.m3g
{
    public class Fog : Object3D
    {
        public new const int M3G_UNIQUE_CLASS_ID = 7;

        /// <summary>
        /// SetMode takes any int, including NONE.
        /// </summary>
        public const int NONE = -1;
        public const int LINEAR = 81;

        public Fog()
        {
            // Fog starts linear from 0 to 1 with density 1, and its colour is 0.
            m_Mode = LINEAR;
            m_Density = 1.0f;
            m_Near = 0.0f;
            m_Far = 1.0f;
        }

        public override int GetM3GUniqueClassID()
        {
            return M3G_UNIQUE_CLASS_ID;
        }

        public int GetMode()
        {
            return m_Mode;
        }

        public void SetMode( int mode )
        {
            m_Mode = mode;
        }

        /// <summary>
        /// This sets only the distances; the mode is left as it is.
        /// </summary>
        public void SetLinear( float near, float far )
        {
            m_Near = near;
            m_Far = far;
        }

        public float GetNearDistance()
        {
            return m_Near;
        }

        public float GetFarDistance()
        {
            return m_Far;
        }

        public void SetDensity( float density )
        {
            m_Density = density;
        }

        // RGB; the alpha byte is ignored.
        public int GetColor()
        {
            return m_Color;
        }

        public void SetColor( int rgb )
        {
            // For example, 0xFF808080 becomes 0x808080.
            m_Color = rgb & 0x00FFFFFF;
        }

        public override void UpdateAnimationProperty( int property, float[] value )
        {
            base.UpdateAnimationProperty( property, value );

            switch( property )
            {
            case AnimationTrack.COLOR:
                // Only the first three components are used, each clamped to 0..1 and made a byte.
                m_Color = ( ToByte( value[ 0 ] ) << 16 ) | ( ToByte( value[ 1 ] ) << 8 ) | ToByte( value[ 2 ] );
                break;
            case AnimationTrack.DENSITY:
                m_Density = value[ 0 ];
                break;
            case AnimationTrack.NEAR_DISTANCE:
                m_Near = value[ 0 ];
                break;
            case AnimationTrack.FAR_DISTANCE:
                m_Far = value[ 0 ];
                break;
            }
        }

        private static int ToByte( float v )
        {
            // The value rounds to the nearest byte. For example, 0.5 gives 127.5 + 0.5 = 128; 1.2
            // gives 255 and -0.3 gives 0.
            return (int)( System.Math.Max( 0.0f, System.Math.Min( 1.0f, v ) ) * 255.0f + 0.5f );
        }

        protected override void DuplicateTo( ref Object3D ret )
        {
            base.DuplicateTo( ref ret );

            Fog fog = (Fog)ret;
            fog.m_Mode = m_Mode;
            fog.m_Color = m_Color;
            fog.m_Density = m_Density;
            fog.m_Near = m_Near;
            fog.m_Far = m_Far;
        }

        private int m_Mode;
        private int m_Color;
        private float m_Density;
        private float m_Near;
        private float m_Far;
    }
}
