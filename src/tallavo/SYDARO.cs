using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using cynovik;

namespace tallavo
{
    // The XNA game that the phone started: an 800x480 landscape window (the views draw the platform's 533x320
    // landscape at 1.5 scale) that hands each frame, the back button, activation and exit to the application.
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

        private bool m_BackPressed;
        private ButtonState m_MouseButton = ButtonState.Released;

        public SYDARO()
        {
            m_SYDARO = this;
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = 800;
            graphics.PreferredBackBufferHeight = 480;
            graphics.SupportedOrientations = DisplayOrientation.LandscapeLeft | DisplayOrientation.LandscapeRight;
            Content.RootDirectory = "Content";
            content = Content;
            // 333333 ticks is 33.3 ms, so the game updates 30 times a second.
            TargetElapsedTime = TimeSpan.FromTicks(333333);
        }

        protected override void Initialize()
        {
            // base.Initialize runs LoadContent, so Platform.m_Game is set before the application
            // is created there.
            Platform.m_Game = this;
            base.Initialize();
        }

        protected override void LoadContent()
        {
            graphicsDevice = GraphicsDevice;
            spriteBatch = new SpriteBatch(GraphicsDevice);
            TrialMode = Guide.IsTrialMode;
            externalMusic = !MediaPlayer.GameHasControl;
            active = true;
            cynovik.app.Application.CreateMainApplication();
        }

        protected override void Update(GameTime gameTime)
        {
            // The back action fires only on the frame the key goes down, so holding it sends one
            // OnHardBackKeyEvent.
            bool backPressed = GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed
                || Keyboard.GetState().IsKeyDown(Keys.Escape);
            if (backPressed && !m_BackPressed)
            {
                cynovik.app.Application.GetApplication().OnHardBackKeyEvent();
            }
            m_BackPressed = backPressed;
            OnMouse(Mouse.GetState());

            ((XnaRunLoop)cynovik.app.Application.GetApplication().GetRunLoop()).Tick();
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            ((XnaRunLoop)cynovik.app.Application.GetApplication().GetRunLoop()).Draw();
            base.Draw(gameTime);
        }

        // On the desktop the mouse stands in for the phone's touch screen: its left button is one finger, in the
        // view's coordinates as the view maps touches.
        private void OnMouse(MouseState mouse)
        {
            IViewM3G view = cynovik.app.Application.GetApplication().GetM3GView();
            // A frame where the button was down last frame is still handled, so the release
            // reaches the view.
            if (view != null && (mouse.LeftButton == ButtonState.Pressed || m_MouseButton == ButtonState.Pressed))
            {
                PresentationParameters pp = GraphicsDevice.PresentationParameters;
                // Example: with an 800-wide back buffer and a 533-wide orientation, mouse x 400
                // becomes 266.
                int x = (int)(mouse.X * (float)view.GetOrientation().GetWidth() / pp.BackBufferWidth);
                int y = (int)(mouse.Y * (float)view.GetOrientation().GetHeight() / pp.BackBufferHeight);
                // The first frame down sends a press, later frames held down send moves, and the
                // first frame up sends a release.
                if (m_MouseButton == ButtonState.Released)
                {
                    view.GetListener().OnEvent(new PointerPressEvent(x, y, 0));
                }
                else if (mouse.LeftButton == ButtonState.Pressed)
                {
                    view.GetListener().OnEvent(new PointerMoveEvent(x, y, 0));
                }
                else
                {
                    view.GetListener().OnEvent(new PointerReleaseEvent(x, y, 0));
                }
            }
            m_MouseButton = mouse.LeftButton;
        }

        // The single-threaded run loop takes the platform's calls directly: the thread-unsafe ones would wait for
        // a run loop thread that isn't there.
        protected override void OnActivated(object sender, EventArgs args)
        {
            // The active flag forwards only changes, and LoadContent sets it, so the first
            // activation is not passed on.
            if (!active && cynovik.app.Application.GetApplication() != null)
            {
                active = true;
                cynovik.app.Application.GetApplication().GetPlatformDelegate().OnActivate();
            }
            base.OnActivated(sender, args);
        }

        protected override void OnDeactivated(object sender, EventArgs args)
        {
            if (active && cynovik.app.Application.GetApplication() != null)
            {
                active = false;
                cynovik.app.Application.GetApplication().GetPlatformDelegate().OnDeactivate();
            }
            base.OnDeactivated(sender, args);
        }

        protected override void OnExiting(object sender, ExitingEventArgs args)
        {
            cynovik.app.Application.GetApplication().GetPlatformDelegate().OnDestroy();
            base.OnExiting(sender, args);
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
