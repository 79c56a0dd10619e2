using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace tallavo
{
    // The XNA game that the phone started: a 480x800 portrait window that drives the engine each frame.
    public class SYDARO : Game
    {
        public static SYDARO m_SYDARO;
        public static GraphicsDeviceManager graphics;
        public static GraphicsDevice graphicsDevice;
        public static SpriteBatch spriteBatch;
        public static ContentManager content;
        public static bool TrialMode = true;
        public static bool active;
        public static bool externalMusic;
        public static bool m_ReturnFromTombstone;

        public SYDARO()
        {
            m_SYDARO = this;
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = 480;
            graphics.PreferredBackBufferHeight = 800;
            Content.RootDirectory = "Content";
            content = Content;
        }

        protected override void LoadContent()
        {
            graphicsDevice = GraphicsDevice;
            spriteBatch = new SpriteBatch(GraphicsDevice);
        }

        public static void Main(string[] args)
        {
            using (SYDARO game = new SYDARO())
            {
                game.Run();
            }
        }
    }
}
