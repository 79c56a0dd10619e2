using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Tests
{
    // The test process's one game and graphics device (SDL and GL hold one per process; SDL falls back to its
    // offscreen driver where there is no display), made as the start makes them.
    public static class GameDevice
    {
        public static tallavo.SYDARO Game()
        {
            // The new instance is not kept here; the static field is what gets returned.
            if (tallavo.SYDARO.m_SYDARO == null)
            {
                new tallavo.SYDARO();
            }
            return tallavo.SYDARO.m_SYDARO;
        }

        public static GraphicsDevice Device()
        {
            if (tallavo.SYDARO.graphicsDevice == null)
            {
                ((IGraphicsDeviceManager)Game().Services.GetService(typeof(IGraphicsDeviceManager))).CreateDevice();
                tallavo.SYDARO.graphicsDevice = tallavo.SYDARO.m_SYDARO.GraphicsDevice;
            }
            return tallavo.SYDARO.graphicsDevice;
        }
    }
}
