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
