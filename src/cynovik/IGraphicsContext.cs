/*
 * Declares the drawing surface that glyph pages render into and supplies the implementation the
 * factory returns. That implementation prepares an Image2D as a render target and wraps it in a
 * GraphicsContextHandle.
 */
using useSystem = System;
using microedition.m3g;
using cynovik;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace cynovik
{
    /// <summary>
    /// GraphicsContext encapsulates a render target, and can be used to draw into 
    /// offscreen buffers. These buffers can be cached in GlyphBuffers to provide
    /// text rendering services.
    /// </summary>
    public abstract class IGraphicsContext
    {
        public abstract GraphicsContextHandle GetGraphicsContextHandle();
        public abstract int GetContentScale();
        public abstract void Reset();
        public abstract void Clear();


        /// <summary>
        /// Uses content scale 1 when none is given.
        /// </summary>
        public static IGraphicsContext Create(Image2D image)
        {
            return Create(image, 1);
        }


        public static IGraphicsContext Create(Image2D image, int contentScale)
        {
            // Every context created through this factory is a WP7_GraphicsContext.
            return new WP7_GraphicsContext(image, contentScale);
        }
    }


    public class WP7_GraphicsContext : IGraphicsContext
    {
        private GraphicsContextHandle m_Handle;
        private Image2D m_Image;
        private int m_ContentScale;


        public WP7_GraphicsContext(Image2D image, int contentScale)
        {
            m_Image = image;
            m_ContentScale = contentScale;
            int width = image.GetWidth();
            int height = image.GetHeight();

            // Only the low byte selects the pixel format; higher flag bits, such as the one
            // GlyphBuffer sets on page images, are masked off. Formats other than ALPHA and RGBA
            // create no target bitmap here.
            switch (image.GetFormat() & 255) 
            {
            case Image2D.ALPHA:
                image.CreateGrayTargetBitmap();
                break;
			
            case Image2D.RGBA:
                
                image.CreateColorTargetBitmap(0);
                break;
            }

            // The as cast yields a null render target when the image's texture is not a
            // RenderTarget2D.
            m_Handle = new GraphicsContextHandle(image.texture2d as RenderTarget2D);
        }



        public override GraphicsContextHandle GetGraphicsContextHandle()
        {
            return m_Handle;
        }


        public override int GetContentScale()
        {
            return m_ContentScale;
        }


        public override void Reset()
        {
        }


        public override void Clear()
        {
        }
    }
}
