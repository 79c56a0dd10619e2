using microedition.m3g;
using Microsoft.Xna.Framework.Audio;
using tallavo;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace cynovik.m3g
{
    public class WP7_RenderBuffer : IRenderBuffer
    {
        public WP7_RenderBuffer()
        {
            // Takes the preferred back buffer size at construction. Later changes to that size
            // move GetWidth but not the viewport.
            m_ViewportWidth = GetWidth();
            m_ViewportHeight = GetHeight();
        }

        public WP7_RenderBuffer(int viewportWidth, int viewportHeight)
        {
            m_ViewportWidth = viewportWidth;
            m_ViewportHeight = viewportHeight;
        }

        public int GetWidth()
        {
            // Read live on each call, unlike the viewport size.
            return SYDARO.graphics.PreferredBackBufferWidth;
        }

        public int GetHeight()
        {
            return SYDARO.graphics.PreferredBackBufferHeight;
        }

        /**
        * Gets the width of the scissor rect and the viewable area for the renderer during a render pass.
        */
        public int GetViewportWidth()
        {
            return m_ViewportWidth;
        }

        /**
        * Gets the height of the scissor rect and the viewable area for the renderer during a render pass.
        */
        public int GetViewportHeight()
        {
            return m_ViewportHeight;
        }

        int m_ViewportWidth;
        int m_ViewportHeight;
    }
}
