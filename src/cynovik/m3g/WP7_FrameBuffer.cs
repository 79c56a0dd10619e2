/*
 * Describes a render target backed by a color render buffer or a color texture; each setter clears
 * the other source and caches the size at the time it is set. The getters return these cached
 * sizes rather than querying the source again.
 */
using System.Runtime.CompilerServices;
using microedition;
using microedition.m3g;
using Microsoft.VisualBasic;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Vector2 = Microsoft.Xna.Framework.Vector2;
using Texture2D = microedition.m3g.Texture2D;
namespace cynovik.m3g
{
      public class WP7_FrameBuffer : IFrameBuffer
      {
                  public int GetWidth()
        {
            return m_Width;
        }
        public int GetHeight()
        {
            return m_Height;
        }
        public int GetViewportWidth()
        {
            return m_ViewportWidth;
        }
        public int GetViewportHeight()
        {
            return m_ViewportHeight;
        }
        public WP7_FrameBuffer()
        {
        }
        /// <summary>
        /// Copies the buffer's size and viewport size as they are now; later changes to the buffer
        /// are not reflected here.
        /// </summary>
        public void SetColorBuffer(IRenderBuffer renderBuffer)
        {
            m_ColorRenderBuffer = renderBuffer;
            m_ColorTexture = null;
            m_Width = renderBuffer.GetWidth();
            m_Height = renderBuffer.GetHeight();
            m_ViewportWidth = renderBuffer.GetViewportWidth();
            m_ViewportHeight = renderBuffer.GetViewportHeight();
        }
        public IRenderBuffer GetColorBuffer()
        {
            return m_ColorRenderBuffer;
        }
        /// <summary>
        /// With a texture the viewport covers the whole image, so viewport size equals image size.
        /// </summary>
        public void SetColorTexture2D(Texture2D texture)
        {
            m_ColorTexture = texture;
            m_ColorRenderBuffer = null;
            m_Width = texture.GetImage().GetWidth();
            m_Height = texture.GetImage().GetHeight();
            m_ViewportWidth = m_Width;
            m_ViewportHeight = m_Height;
        }
        public Texture2D GetColorTexture2D()
        {
            return m_ColorTexture;
        }
        public bool IsValid()
        {
            return true;
        }
        public void Resolve(IFrameBuffer target)
        {
        }
        /// <summary>
        /// Either setter nulls the field the other one fills.
        /// </summary>
        Texture2D m_ColorTexture;
        IRenderBuffer m_ColorRenderBuffer;
        int m_Width;
        int m_Height;
        int m_ViewportWidth;
        int m_ViewportHeight;
      }
}
