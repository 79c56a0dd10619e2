namespace microedition.m3g
{
    // An image applied to a submesh, with its own texture-coordinate transform (it is a Transformable).
    public class Texture2D : Transformable
    {
        public new const int M3G_UNIQUE_CLASS_ID = 17;

        /// <summary>
        /// Aliases of the nested constants, so either spelling compares equal.
        /// </summary>
        public const int FILTER_BASE_LEVEL = Filter.FILTER_BASE_LEVEL;
        public const int FILTER_LINEAR = Filter.FILTER_LINEAR;
        public const int FILTER_NEAREST = Filter.FILTER_NEAREST;
        public const int FUNC_ADD = Func.FUNC_ADD;
        public const int FUNC_MODULATE = Func.FUNC_MODULATE;
        public const int WRAP_CLAMP = Wrap.WRAP_CLAMP;
        public const int WRAP_REPEAT = Wrap.WRAP_REPEAT;

        public static class Filter
        {
            public const int FILTER_BASE_LEVEL = 208;
            public const int FILTER_LINEAR = 209;
            public const int FILTER_NEAREST = 210;
        }

        public static class Func
        {
            public const int FUNC_ADD = 224;
            public const int FUNC_MODULATE = 227;
        }

        public static class Wrap
        {
            public const int WRAP_CLAMP = 240;
            public const int WRAP_REPEAT = 241;
        }

        public Texture2D()
        {
            // Defaults: modulate blending, repeat on both axes, base-level and nearest filtering.
            m_Blending = FUNC_MODULATE;
            m_WrappingS = WRAP_REPEAT;
            m_WrappingT = WRAP_REPEAT;
            m_LevelFilter = FILTER_BASE_LEVEL;
            m_ImageFilter = FILTER_NEAREST;
        }

        /// <summary>
        /// this() runs first, so the defaults are in place before the image is set.
        /// </summary>
        public Texture2D( Image2D image ) : this()
        {
            SetImage( image );
        }

        public override int GetM3GUniqueClassID()
        {
            return M3G_UNIQUE_CLASS_ID;
        }

        public Image2D GetImage()
        {
            return m_Image;
        }

        public void SetImage( Image2D image )
        {
            m_Image = image;
        }

        public void SetBlendColor( int rgb )
        {
            // Only the RGB bytes are kept. For example, 0x80FF0000 is stored as 0x00FF0000.
            m_BlendColor = rgb & 0x00FFFFFF;
        }

        public int GetBlending()
        {
            return m_Blending;
        }

        public void SetBlending( int func )
        {
            m_Blending = func;
        }

        public int GetWrappingS()
        {
            return m_WrappingS;
        }

        public int GetWrappingT()
        {
            return m_WrappingT;
        }

        public void SetWrapping( int wrapS, int wrapT )
        {
            m_WrappingS = wrapS;
            m_WrappingT = wrapT;
        }

        public int GetLevelFilter()
        {
            return m_LevelFilter;
        }

        public int GetImageFilter()
        {
            return m_ImageFilter;
        }

        public void SetFiltering( int levelFilter, int imageFilter )
        {
            m_LevelFilter = levelFilter;
            m_ImageFilter = imageFilter;
        }

        protected override void DuplicateTo( ref Object3D ret )
        {
            base.DuplicateTo( ref ret );

            Texture2D texture = (Texture2D)ret;
            // The image is shared with the original, not duplicated.
            texture.m_Image = m_Image;
            texture.m_BlendColor = m_BlendColor;
            texture.m_Blending = m_Blending;
            texture.m_WrappingS = m_WrappingS;
            texture.m_WrappingT = m_WrappingT;
            texture.m_LevelFilter = m_LevelFilter;
            texture.m_ImageFilter = m_ImageFilter;
        }

        protected override void FindReferences( ref Object3DFinder finder )
        {
            base.FindReferences( ref finder );

            finder.Find( m_Image );
        }

        private Image2D m_Image;
        private int m_BlendColor;
        private int m_Blending;
        private int m_WrappingS;
        private int m_WrappingT;
        private int m_LevelFilter;
        private int m_ImageFilter;
    }
}
