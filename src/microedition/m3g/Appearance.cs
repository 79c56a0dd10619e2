using System;

namespace microedition.m3g
{
    /// <summary>
    /// Adds textures, fog, material, a colour and an alpha gain to what AppearanceBase has.
    /// </summary>
    public class Appearance : AppearanceBase
    {
        public new const int M3G_UNIQUE_CLASS_ID = 3;

        public const int MAX_TEXTURES = 2;

        public Appearance()
        {
            // The colour starts opaque white and the alpha gain at 1, so by default the vertex
            // colours are multiplied by 1.
            m_Colour[ 0 ] = 1.0f;
            m_Colour[ 1 ] = 1.0f;
            m_Colour[ 2 ] = 1.0f;
            m_Colour[ 3 ] = 1.0f;
            m_AlphaGain = 1.0f;
        }

        public override int GetM3GUniqueClassID()
        {
            return M3G_UNIQUE_CLASS_ID;
        }

        /// <summary>
        /// index must be from 0 to MAX_TEXTURES - 1, or the array access throws.
        /// </summary>
        public Texture2D GetTexture( int index )
        {
            return m_Textures[ index ];
        }

        public void SetTexture( int index, Texture2D texture )
        {
            m_Textures[ index ] = texture;
        }

        public Fog GetFog()
        {
            return m_Fog;
        }

        public void SetFog( Fog fog )
        {
            m_Fog = fog;
        }

        public Material GetMaterial()
        {
            return m_Material;
        }

        public void SetMaterial( Material material )
        {
            m_Material = material;
        }

        public float GetLODBias()
        {
            return m_LODBias;
        }

        public void SetLODBias( float bias )
        {
            m_LODBias = bias;
        }

        // The colour that multiplies the vertex colours (premultiplied by the exporter; user parameter 601).
        public void GetColor( ref float[] rgba )
        {
            // rgba must hold at least 4 floats.
            Array.Copy( m_Colour, rgba, 4 );
        }

        public void SetColor( float r, float g, float b, float a )
        {
            m_Colour[ 0 ] = r;
            m_Colour[ 1 ] = g;
            m_Colour[ 2 ] = b;
            m_Colour[ 3 ] = a;
        }

        public void SetColor( uint argb )
        {
            // The bytes are in ARGB order but SetColor takes r, g, b, a. For example, 0x80FF0000
            // gives r 1, g 0, b 0 and a 128 / 255, about 0.502.
            SetColor( ( ( argb >> 16 ) & 0xFF ) * ( 1.0f / 255.0f ), ( ( argb >> 8 ) & 0xFF ) * ( 1.0f / 255.0f ),
                      ( argb & 0xFF ) * ( 1.0f / 255.0f ), ( ( argb >> 24 ) & 0xFF ) * ( 1.0f / 255.0f ) );
        }

        public float GetAlphaGain()
        {
            return m_AlphaGain;
        }

        protected override void DuplicateTo( ref Object3D ret )
        {
            base.DuplicateTo( ref ret );

            Appearance appearance = (Appearance)ret;
            // The texture and colour arrays are cloned so the copies can change them on their own.
            // The textures, fog and material themselves are shared.
            appearance.m_Textures = (Texture2D[])m_Textures.Clone();
            appearance.m_Fog = m_Fog;
            appearance.m_Material = m_Material;
            appearance.m_LODBias = m_LODBias;
            appearance.m_Colour = (float[])m_Colour.Clone();
            appearance.m_AlphaGain = m_AlphaGain;
        }

        protected override void FindReferences( ref Object3DFinder finder )
        {
            base.FindReferences( ref finder );

            finder.Find( m_Fog );
            finder.Find( m_Material );
            foreach( Texture2D texture in m_Textures )
                finder.Find( texture );
        }

        public override void UpdateAnimationProperty( int property, float[] value )
        {
            base.UpdateAnimationProperty( property, value );

            switch( property )
            {
            case AnimationTrack.COLOR:
                // A colour track with three components sets alpha to 1.
                SetColor( value[ 0 ], value[ 1 ], value[ 2 ], value.Length > 3 ? value[ 3 ] : 1.0f );
                break;
            case AnimationTrack.ALPHA:
                // The alpha track sets the alpha gain, not the alpha of the colour.
                m_AlphaGain = value[ 0 ];
                break;
            }
        }

        protected override int AnimateReferences( int time )
        {
            if( !IsAnimateEnabled() )
                return 0;

            // The result is the smallest value returned by this object, its textures and its fog.
            // The material is not animated here.
            int ret = AnimateReferencesObject3D( time );
            foreach( Texture2D texture in m_Textures )
            {
                if( texture != null )
                    ret = Math.Min( texture.Animate( time ), ret );
            }
            if( m_Fog != null )
                ret = Math.Min( m_Fog.Animate( time ), ret );
            return ret;
        }

        private Texture2D[] m_Textures = new Texture2D[ MAX_TEXTURES ];
        private Fog m_Fog;
        private Material m_Material;
        private float m_LODBias;
        private float[] m_Colour = new float[ 4 ];
        private float m_AlphaGain;
    }
}
