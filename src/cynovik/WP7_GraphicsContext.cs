/*
 * Binds a render target to the shared graphics device and sprite batch, and redirects drawing onto
 * it between PushContext and PopContext.
 */
using Microsoft.Xna.Framework.Graphics;




namespace cynovik
{
    public class GraphicsContextHandle
    {
        public Microsoft.Xna.Framework.Color currentColor;
        public SpriteBatch spriteBatch;
        public GraphicsDevice graphicsDevice;
        public RenderTarget2D renderTarget;
        /// <summary>
        /// Holds one saved set, so each push must be matched by a pop before the next push.
        /// </summary>
        private RenderTargetBinding[] previousRenderTargets;

        public GraphicsContextHandle(RenderTarget2D renderTarget_)
        {
            renderTarget = renderTarget_;
            graphicsDevice = tallavo.SYDARO.graphicsDevice;
            spriteBatch = tallavo.SYDARO.spriteBatch;
            currentColor = Microsoft.Xna.Framework.Color.White;
        }


        public void PushContext()
        {
            // Saving the bound targets lets PopContext restore them afterwards.
            previousRenderTargets = graphicsDevice.GetRenderTargets();
            graphicsDevice.SetRenderTarget(renderTarget);
            spriteBatch.Begin();
        }


        public void PopContext()
        {
            spriteBatch.End();
            graphicsDevice.SetRenderTargets(previousRenderTargets);
        }
    }
}
