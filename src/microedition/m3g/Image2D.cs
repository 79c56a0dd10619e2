using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Graphics;

namespace microedition.m3g
{
    // Pixels of a texture; texture2d holds them on the graphics device once loaded.
    public partial class Image2D : Object3D
    {
        public new const int M3G_UNIQUE_CLASS_ID = 10;

        public const int ALPHA = 96;
        public const int LUMINANCE = 97;
        public const int LUMINANCE_ALPHA = 98;
        public const int RGB = 99;
        public const int RGBA = 100;

        /// <summary>
        /// This stays null until the pixels are loaded or a render target is made.
        /// </summary>
        public Microsoft.Xna.Framework.Graphics.Texture2D texture2d;

        public Image2D()
        {
        }

        // A mutable image; the bits above the low byte of format are flags.
        public Image2D( int format, int width, int height )
        {
            // The low byte of format is the base format.
            Set( format, width, height );
        }

        public override int GetM3GUniqueClassID()
        {
            return M3G_UNIQUE_CLASS_ID;
        }

        public static Image2D m3g_cast( Object3D obj )
        {
            // This needs the exact class id, so an object whose class reports another id gives
            // null.
            if( obj != null && obj.GetM3GUniqueClassID() == M3G_UNIQUE_CLASS_ID )
            {
                return (Image2D)obj;
            }
            return null;
        }

        public void Set( int format, int width, int height )
        {
            m_Format = format;
            m_Width = width;
            m_Height = height;
        }

        public int GetFormat()
        {
            return m_Format;
        }

        public int GetWidth()
        {
            return m_Width;
        }

        public int GetHeight()
        {
            return m_Height;
        }

        public static bool IsCompressedFormat( int format )
        {
            // For example, format 356 has base 100, RGBA, so it is not compressed. Any base
            // outside 96..100 counts as compressed.
            int baseFormat = format & 255;
            return baseFormat < ALPHA || baseFormat > RGBA;
        }

        public bool CanCommit()
        {
            // Commit is allowed only while no pixels are waiting and no texture exists.
            return m_Pixels == null && texture2d == null;
        }

        public int GetNumMipMapLevels()
        {
            return 1;
        }

        // Palettised pixels: each pixel is an index into the palette, whose entries have the image's format.
        public void Commit( byte[] palette, byte[] indices )
        {
            // Each index picks bpp bytes of the palette. For example, for RGB, index 5 copies
            // bytes 15 to 17. An index past the palette makes Array.Copy throw.
            int bpp = GetBytesPerPixel();
            byte[] pixels = new byte[ indices.Length * bpp ];
            for( int i = 0; i < indices.Length; i++ )
            {
                System.Array.Copy( palette, indices[ i ] * bpp, pixels, i * bpp, bpp );
            }
            m_Pixels = pixels;
            LoadTexture();
        }

        // Pixels of the given mipmap level; the device makes the smaller levels itself.
        public void Commit( byte[] pixels, int level )
        {
            // Other levels are ignored. The pixels are cloned so the caller can reuse its buffer.
            if( level == 0 )
            {
                m_Pixels = (byte[])pixels.Clone();
                LoadTexture();
            }
        }

        // Reads the pixels that follow in a file (path and objectIndex say where they came from).
        public void Commit( BinaryReader in_, int size, string path, int objectIndex )
        {
            // ReadBytes can return fewer bytes at the end of the stream. ToRGBA then stops at the
            // last whole pixel.
            m_Pixels = in_.ReadBytes( size );
            LoadTexture();
        }

        // Puts the pixels on the graphics device, or keeps the image for ClearImage2DLoader until there is one.
        public void LoadTexture()
        {
            // Pixels are dropped after upload, so a second call does nothing.
            if( texture2d != null || m_Pixels == null )
                return;
            GraphicsDevice device = tallavo.SYDARO.graphicsDevice;
            if( device == null )
            {
                // An image is queued only once.
                if( !s_Pending.Contains( this ) )
                    s_Pending.Add( this );
                return;
            }

            // The texture is always 4-byte Color with no mipmaps, whatever the image's format;
            // ToRGBA widens the pixels.
            Microsoft.Xna.Framework.Graphics.Texture2D texture = new Microsoft.Xna.Framework.Graphics.Texture2D( device, m_Width, m_Height, false, SurfaceFormat.Color );
            texture.SetData( ToRGBA( m_Pixels ) );
            texture2d = texture;
            m_Pixels = null;
        }

        // Loads the images that waited for the device and lets go of the rest.
        public static void ClearImage2DLoader()
        {
            // The list is swapped first. An image that still finds no device goes into the new
            // list, not the one being iterated, which would throw.
            List<Image2D> pending = s_Pending;
            s_Pending = new List<Image2D>();
            foreach( Image2D image in pending )
            {
                image.LoadTexture();
            }
        }

        // Render targets that glyphs are drawn into.
        public void CreateGrayTargetBitmap()
        {
            CreateTarget();
        }

        public void CreateColorTargetBitmap( int samples )
        {
            CreateTarget();
        }

        private void CreateTarget()
        {
            GraphicsDevice device = tallavo.SYDARO.graphicsDevice;
            if( device != null )
            {
                // PreserveContents keeps what was drawn when the target is set again. With no
                // device nothing is made or queued.
                texture2d = new RenderTarget2D( device, m_Width, m_Height, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents );
            }
        }

        private int GetBytesPerPixel()
        {
            switch( m_Format & 255 )
            {
            case LUMINANCE_ALPHA:
                return 2;
            case RGB:
                return 3;
            case RGBA:
                return 4;
            default:
                // ALPHA, LUMINANCE and every other base format count as one byte.
                return 1;
            }
        }

        private byte[] ToRGBA( byte[] pixels )
        {
            int count = m_Width * m_Height;
            int bpp = GetBytesPerPixel();
            int baseFormat = m_Format & 255;
            byte[] rgba = new byte[ count * 4 ];
            // The loop stops at the last whole pixel in the buffer. Pixels not filled stay 0,
            // which is transparent black.
            for( int i = 0; i < count && ( i + 1 ) * bpp <= pixels.Length; i++ )
            {
                int s = i * bpp;
                int d = i * 4;
                switch( baseFormat )
                {
                case ALPHA:
                    // ALPHA becomes white, with the byte as its alpha.
                    rgba[ d ] = rgba[ d + 1 ] = rgba[ d + 2 ] = 255;
                    rgba[ d + 3 ] = pixels[ s ];
                    break;
                case LUMINANCE:
                    rgba[ d ] = rgba[ d + 1 ] = rgba[ d + 2 ] = pixels[ s ];
                    rgba[ d + 3 ] = 255;
                    break;
                case LUMINANCE_ALPHA:
                    rgba[ d ] = rgba[ d + 1 ] = rgba[ d + 2 ] = pixels[ s ];
                    rgba[ d + 3 ] = pixels[ s + 1 ];
                    break;
                case RGB:
                    rgba[ d ] = pixels[ s ];
                    rgba[ d + 1 ] = pixels[ s + 1 ];
                    rgba[ d + 2 ] = pixels[ s + 2 ];
                    rgba[ d + 3 ] = 255;
                    break;
                default:
                    // For RGBA the four bytes are copied in order.
                    rgba[ d ] = pixels[ s ];
                    rgba[ d + 1 ] = pixels[ s + 1 ];
                    rgba[ d + 2 ] = pixels[ s + 2 ];
                    rgba[ d + 3 ] = pixels[ s + 3 ];
                    break;
                }
            }
            return rgba;
        }

        protected override void DuplicateTo( ref Object3D ret )
        {
            base.DuplicateTo( ref ret );

            Image2D image = (Image2D)ret;
            image.m_Format = m_Format;
            image.m_Width = m_Width;
            image.m_Height = m_Height;
            // The duplicate shares the pixel array and the device texture.
            image.m_Pixels = m_Pixels;
            image.texture2d = texture2d;
        }

        /// <summary>
        /// Images whose pixels wait for a graphics device.
        /// </summary>
        private static List<Image2D> s_Pending = new List<Image2D>();

        private int m_Format;
        private int m_Width;
        private int m_Height;
        private byte[] m_Pixels;
    }
}
