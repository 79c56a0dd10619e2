using cynovik.m3g;
using microedition.m3g;
using World = microedition.m3g.World;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;
using Color = Microsoft.Xna.Framework.Color;
using IndexBuffer = microedition.m3g.IndexBuffer;
using M3GTexture2D = microedition.m3g.Texture2D;
using VertexBuffer = microedition.m3g.VertexBuffer;

namespace Tests.M3G
{
    public class RenderTests
    {
        [Fact]
        public void TreeRendersIntoTheDevice()
        {
            Render(new RendererXNA(GameDevice.Device()));
        }

        // A texture pack's image goes onto the device when it is loaded: the sprite path draws only images that have one.
        [Fact]
        public void PackImageHasItsTextureWhenLoaded()
        {
            GameDevice.Device();
            M3GWriter f = new M3GWriter();
            int image = f.Add(Object3DSubtype.M3G_IMAGE2D, w =>
            {
                M3GWriter.Object3D(w, 0, null);
                w.Write((byte)Image2D.RGBA); w.Write((sbyte)0); w.Write(2); w.Write(1);
                w.Write(0); w.Write(8); w.Write(new byte[] { 255, 0, 0, 255, 0, 0, 255, 128 });
            });
            f.Add(Object3DSubtype.M3G_TEXTURE2D, w =>
            {
                M3GWriter.Object3D(w, 0, "button");
                w.Write((sbyte)0); w.Write((sbyte)0);
                w.Write(image);
                w.Write(new byte[] { 0, 0, 0, (byte)M3GTexture2D.FUNC_MODULATE, (byte)M3GTexture2D.WRAP_CLAMP, (byte)M3GTexture2D.WRAP_CLAMP,
                                     (byte)M3GTexture2D.FILTER_BASE_LEVEL, (byte)M3GTexture2D.FILTER_LINEAR });
            });

            M3GTexture2D texture = Assert.IsType<M3GTexture2D>(Assert.Single(new cynovik.m3g.Loader(new ObjectCache()).Load(f.ToStream(), "/published/texturepacks_ui")));
            Color[] pixels = new Color[2];
            texture.GetImage().texture2d.GetData(pixels);
            Assert.Equal(new[] { new Color(255, 0, 0, 255), new Color(0, 0, 255, 128) }, pixels);
        }

        // A sprite layer of the 533x320 view, on the platform's portrait device turned 90 degrees, fills its top left
        // quarter into the top left quarter of the 800x480 landscape back buffer, where the sprites go.
        [Fact]
        public void FillsStandTheRightWayUpInTheLandscapeBackBuffer()
        {
            Color[] pixels = DrawInLandscape(new FillLayer());
            Assert.Equal(Color.Red, pixels[100 * 800 + 100]);
            Assert.Equal(Color.Red, pixels[230 * 800 + 390]);
            Assert.Equal(Color.Black, pixels[100 * 800 + 600]);
            Assert.Equal(Color.Black, pixels[400 * 800 + 100]);
        }

        // A sprite drawn after a translation moves the way the translation points, as fills do.
        [Fact]
        public void ATranslatedSpriteMovesTheWayItsTranslationPoints()
        {
            GraphicsDevice device = GameDevice.Device();
            tallavo.SYDARO.spriteBatch = tallavo.SYDARO.spriteBatch ?? new SpriteBatch(device);
            SpriteLayer layer = new SpriteLayer();
            Image2D red = new Image2D(Image2D.RGBA, 2, 2);
            red.texture2d = new Microsoft.Xna.Framework.Graphics.Texture2D(device, 2, 2);
            red.texture2d.SetData(new[] { Color.Red, Color.Red, Color.Red, Color.Red });
            layer.texture = new M3GTexture2D(red);

            // 100 to the right of the layout's (0, 0), 1.5 times as far in the back buffer
            Color[] pixels = DrawInLandscape(layer);
            Assert.Equal(Color.Red, pixels[15 * 800 + 165]);
            Assert.Equal(Color.Black, pixels[15 * 800 + 15]);
        }

        // Draws the layer's sprites as the game does, the 320x533 layout turned into the 800x480 landscape back buffer,
        // and answers the back buffer's pixels.
        static Color[] DrawInLandscape(cynovik.SpriteGraphicsLayer layer)
        {
            RendererXNA renderer = new RendererXNA(GameDevice.Device());
            cynovik.Orientation landscape = new cynovik.Orientation(320, 533, 90);
            layer.SetOrientation(landscape);
            renderer.SetOrientation(landscape);

            Image2D target = new Image2D(Image2D.RGBA, 800, 480);
            target.CreateColorTargetBitmap(0);
            WP7_FrameBuffer frameBuffer = new WP7_FrameBuffer();
            frameBuffer.SetColorTexture2D(new M3GTexture2D(target));
            renderer.Bind(frameBuffer);
            renderer.Clear(null);
            layer.OnDraw(renderer);
            renderer.Release();

            Color[] pixels = new Color[800 * 480];
            target.texture2d.GetData(pixels);
            return pixels;
        }

        class SpriteLayer : cynovik.SpriteGraphicsLayer
        {
            public M3GTexture2D texture;

            public override void OnDraw(cynovik.SpriteGraphics sg)
            {
                sg.Translate(100, 0);
                sg.DrawTexture(0, 0, 20, 20, texture);
                sg.Translate(-100, 0);
            }
        }

        class FillLayer : cynovik.SpriteGraphicsLayer
        {
            public override void OnDraw(cynovik.SpriteGraphics sg)
            {
                sg.SetColor(cynovik.Color.RED);
                sg.FillRect(0, 0, 266, 160);
            }
        }

        static void Render(RendererXNA renderer)
        {
            // a red quad from (-1,-1) to (1,1), counter-clockwise towards the camera, 5 units ahead of it
            VertexArray positions = new VertexArray(4, 3, 2);
            positions.Set(0, 4, new short[] { -1, -1, 0, 1, -1, 0, -1, 1, 0, 1, 1, 0 });
            VertexBuffer vertices = new VertexBuffer();
            vertices.SetPositions(positions, 1f, null);
            vertices.SetDefaultColor(unchecked((int)0xFFFF0000));
            IndexBuffer strip = new IndexBuffer(IndexBuffer.TRIANGLES, new[] { 4 }, new[] { 0, 1, 2, 3 });
            Mesh quad = new Mesh(vertices, strip, new Appearance());
            Group ahead = new Group();
            ahead.SetTranslation(0f, 0f, -5f);
            ahead.AddChild(quad);

            Camera camera = new Camera();
            camera.SetPerspective(90f, 1f, 1f, 100f);
            Background background = new Background();
            background.SetColor(unchecked((int)0xFF0000FF));
            World world = new World();
            world.AddChild(camera);
            world.AddChild(ahead);
            world.SetActiveCamera(camera);
            world.SetBackground(background);

            Image2D target = new Image2D(Image2D.RGBA, 32, 32);
            target.CreateColorTargetBitmap(0);
            WP7_FrameBuffer frameBuffer = new WP7_FrameBuffer();
            frameBuffer.SetColorTexture2D(new M3GTexture2D(target));

            renderer.Bind(frameBuffer);
            renderer.Render(world);
            renderer.Release();

            // at 5 units a 90 degree view is 10 units high: the quad covers the middle fifth
            Color[] pixels = new Color[32 * 32];
            target.texture2d.GetData(pixels);
            Assert.Equal(Color.Red, pixels[16 * 32 + 16]);
            Assert.Equal(Color.Blue, pixels[0]);
            Assert.Equal(Color.Blue, pixels[16 * 32 + 5]);
        }
    }
}
