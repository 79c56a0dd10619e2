using System.Collections.Generic;
using System.IO;
using System.Text;
using cynovik.m3g;
using microedition.m3g;
using World = microedition.m3g.World;
using Xunit;

namespace Tests.M3G
{
    // Writes .m3g files object by object, in the layout cynovik.m3g.Loader reads.
    class M3GWriter
    {
        /// <summary>
        /// The loader checks this identifier first, and a file that starts otherwise gives no
        /// objects.
        /// </summary>
        static readonly byte[] Identifier = { 0xAB, 0x4A, 0x53, 0x52, 0x31, 0x38, 0x34, 0xBB, 0x0D, 0x0A, 0x1A, 0x0A };
        readonly MemoryStream m_Objects = new MemoryStream();
        /// <summary>
        /// Indices start at 1, and the constructor's header object takes 1, so the first added
        /// object is 2.
        /// </summary>
        int m_Count = 1;

        public M3GWriter()
        {
            Add(0, w => { w.Write((byte)1); w.Write((byte)0); w.Write((byte)0); w.Write(0); w.Write(0); w.Write((byte)0); });
        }

        // Adds an object and returns its index for references.
        public int Add(Object3DSubtype type, System.Action<BinaryWriter> body)
        {
            MemoryStream data = new MemoryStream();
            body(new BinaryWriter(data));
            BinaryWriter w = new BinaryWriter(m_Objects);
            // Each object is laid out as a type byte, the body length as an int, and then the
            // body.
            w.Write((byte)type);
            w.Write((int)data.Length);
            w.Write(data.ToArray());
            return m_Count++;
        }

        /// <summary>
        /// The track indices are preceded by their count, and a name goes out as one parameter: id
        /// 0, byte length, UTF-8 bytes.
        /// </summary>
        public static void Object3D(BinaryWriter w, int userId, string name, params int[] tracks)
        {
            w.Write(userId);
            w.Write(tracks.Length);
            foreach (int t in tracks) w.Write(t);
            byte[] nameBytes = name != null ? Encoding.UTF8.GetBytes(name) : new byte[0];
            w.Write(name != null ? 1 : 0);
            if (name != null) { w.Write(0); w.Write(nameBytes.Length); w.Write(nameBytes); }
        }

        public static void Node(BinaryWriter w, int userId, string name, float[] translation, params int[] tracks)
        {
            Object3D(w, userId, name, tracks);
            // After the flag come the translation and fixed values for the rest of the transform.
            w.Write((sbyte)(translation != null ? 1 : 0));
            if (translation != null)
            {
                foreach (float f in new[] { translation[0], translation[1], translation[2], 1f, 1f, 1f, 0f, 0f, 0f, 1f }) w.Write(f);
            }
            w.Write((sbyte)0);
            w.Write((sbyte)1); w.Write((sbyte)1); w.Write((byte)255); w.Write(-1); w.Write((byte)0);
        }

        public Stream ToStream()
        {
            MemoryStream file = new MemoryStream();
            BinaryWriter w = new BinaryWriter(file);
            w.Write(Identifier);
            w.Write((byte)0);
            // The length counts the byte before it, both ints, the objects and the trailing uint:
            // 1 + 4 + 4 + n + 4.
            w.Write((int)(1 + 4 + 4 + m_Objects.Length + 4));
            w.Write((int)m_Objects.Length);
            w.Write(m_Objects.ToArray());
            w.Write(0u);
            file.Position = 0;
            return file;
        }
    }

    public class LoaderTests
    {
        [Fact]
        public void WrittenFileIsReadBackIntoTheSameTree()
        {
            M3GWriter f = new M3GWriter();
            int image = f.Add(Object3DSubtype.M3G_IMAGE2D, w =>
            {
                M3GWriter.Object3D(w, 0, null);
                // The 6 data bytes are 2 × 1 pixels at 3 bytes each.
                w.Write((byte)Image2D.RGB); w.Write((sbyte)0); w.Write(2); w.Write(1);
                w.Write(0); w.Write(6); w.Write(new byte[] { 255, 0, 0, 0, 255, 0 });
            });
            int texture = f.Add(Object3DSubtype.M3G_TEXTURE2D, w =>
            {
                M3GWriter.Object3D(w, 0, null);
                w.Write((sbyte)0); w.Write((sbyte)0);
                w.Write(image);
                // Wrapping is clamp on S and repeat on T, and the test checks S.
                w.Write(new byte[] { 0, 0, 0, (byte)Texture2D.FUNC_MODULATE, (byte)Texture2D.WRAP_CLAMP, (byte)Texture2D.WRAP_REPEAT,
                                     (byte)Texture2D.FILTER_BASE_LEVEL, (byte)Texture2D.FILTER_LINEAR });
            });
            int compositing = f.Add(Object3DSubtype.M3G_COMPOSITINGMODE, w =>
            {
                M3GWriter.Object3D(w, 0, null);
                // The second flag is 0, which reads back as depth writing off.
                w.Write(new byte[] { 1, 0, 1, 1 });
                w.Write(CompositingMode.ALPHA); w.Write(0.5f); w.Write(0f); w.Write(0f);
            });
            int appearance = f.Add(Object3DSubtype.M3G_APPEARANCE, w =>
            {
                M3GWriter.Object3D(w, 0, null);
                // This writes layer 3, the compositing mode, three empty references, and then one
                // texture.
                w.Write((sbyte)3); w.Write(compositing); w.Write(0); w.Write(0); w.Write(0);
                w.Write(1); w.Write(texture);
            });
            int positions = f.Add(Object3DSubtype.M3G_VERTEXARRAY, w =>
            {
                M3GWriter.Object3D(w, 0, null);
                w.Write((byte)VertexArraySubtype.M3G_SHORT); w.Write((byte)3); w.Write((byte)0); w.Write((ushort)4);
                // 4 vertices × 3 components = 12 shorts.
                foreach (short s in new short[] { 0, 0, 0, 2, 0, 0, 0, 2, 0, 2, 2, 0 }) w.Write(s);
            });
            int vertices = f.Add(Object3DSubtype.M3G_VERTEXBUFFER, w =>
            {
                M3GWriter.Object3D(w, 0, null);
                w.Write(new byte[] { 255, 255, 255, 255 });
                // The bias (-1,-1,0) is written after the scale 0.5, and GetPositions hands them
                // back scale first as {0.5, -1, -1, 0}.
                w.Write(positions); w.Write(-1f); w.Write(-1f); w.Write(0f); w.Write(0.5f);
                w.Write(0); w.Write(0); w.Write(0);
            });
            int strip = f.Add(Object3DSubtype.M3G_TRIANGLESTRIPARRAY, w =>
            {
                M3GWriter.Object3D(w, 0, null);
                w.Write((byte)IndexBufferSubtype.M3G_UBYTE); w.Write((byte)0);
                // This is one strip of 4 indices.
                w.Write(1); w.Write(4u);
            });
            int submesh = f.Add(Object3DSubtype.M3G_SUBMESH, w => { M3GWriter.Object3D(w, 0, null); w.Write(strip); w.Write(appearance); });
            int mesh = f.Add(Object3DSubtype.M3G_MESH, w =>
            {
                M3GWriter.Node(w, 20, "quad", null);
                w.Write(vertices); w.Write(1); w.Write(submesh);
            });
            int sequence = f.Add(Object3DSubtype.M3G_KEYFRAMESEQUENCE, w =>
            {
                M3GWriter.Object3D(w, 0, null);
                w.Write((byte)KeyframeSequence.LINEAR); w.Write((byte)KeyframeSequence.CONSTANT); w.Write((byte)0);
                // Two keyframes of 3 components over a duration of 1000: (0,0,0) at 0 and (0,0,-8)
                // at 1000, and linear gives (0,0,-4) at 500.
                w.Write(1000); w.Write(0); w.Write(1); w.Write(3); w.Write(2);
                w.Write(0); w.Write(0f); w.Write(0f); w.Write(0f);
                w.Write(1000); w.Write(0f); w.Write(0f); w.Write(-8f);
            });
            int controller = f.Add(Object3DSubtype.M3G_ANIMATIONCONTROLLER, w =>
            {
                M3GWriter.Object3D(w, 0, null);
                w.Write(1f); w.Write(1f); w.Write(0); w.Write(0); w.Write(0f); w.Write(0);
            });
            int track = f.Add(Object3DSubtype.M3G_ANIMATIONTRACK, w =>
            {
                M3GWriter.Object3D(w, 0, null);
                w.Write(sequence); w.Write(controller); w.Write(AnimationTrack.TRANSLATION);
            });
            int group = f.Add(Object3DSubtype.M3G_GROUP, w =>
            {
                // The user ids 10, 20 and 30 are what world.Find looks up.
                M3GWriter.Node(w, 10, "car", new[] { 5f, 0f, 0f }, track);
                w.Write(1); w.Write(mesh);
            });
            int camera = f.Add(Object3DSubtype.M3G_CAMERA, w =>
            {
                M3GWriter.Node(w, 30, null, null);
                w.Write((byte)CameraProjectionSubtype.M3G_PERSPECTIVE); w.Write(60f); w.Write(1.5f); w.Write(1f); w.Write(100f);
            });
            f.Add(Object3DSubtype.M3G_WORLD, w =>
            {
                M3GWriter.Node(w, 1, null, null);
                w.Write(2); w.Write(group); w.Write(camera);
                // The camera is referenced a second time, as the active camera.
                w.Write(camera); w.Write(0);
            });

            // Every other object is reached from the world, so the world is the only root
            // returned.
            List<Object3D> roots = new cynovik.m3g.Loader(new ObjectCache()).Load(f.ToStream(), "/models");

            World world = Assert.IsType<World>(Assert.Single(roots));
            Group car = Assert.IsType<Group>(world.Find(10));
            Assert.Equal("car", car.GetName());
            Assert.Same(world, car.GetParent());
            Camera activeCamera = world.GetActiveCamera();
            Assert.Same(world.Find(30), activeCamera);
            Assert.Equal(60f, activeCamera.GetFovy());

            Mesh quad = Assert.IsType<Mesh>(MeshUtil.FindChild(car, "quad"));
            float[] scaleBias = new float[4];
            VertexArray read = quad.GetVertexBuffer().GetPositions(ref scaleBias);
            Assert.Equal(new[] { 0.5f, -1f, -1f, 0f }, scaleBias);
            float[] xyz = new float[12];
            read.Get(0, 4, ref xyz);
            Assert.Equal(new float[] { 0, 0, 0, 2, 0, 0, 0, 2, 0, 2, 2, 0 }, xyz);

            // the strip 0 1 2 3 becomes the triangles 0 1 2 and 2 1 3
            IndexBuffer triangles = quad.GetIndexBuffer(0);
            Assert.False(triangles.IsStripped());
            Assert.Equal(new short[] { 0, 1, 2, 2, 1, 3 }, triangles.GetExplicitIndices());

            Appearance look = quad.GetAppearance(0);
            Assert.Equal(3, look.GetLayer());
            Assert.Equal(CompositingMode.ALPHA, look.GetCompositingMode().GetBlending());
            Assert.False(look.GetCompositingMode().IsDepthWriteEnabled());
            Texture2D map = look.GetTexture(0);
            Assert.Equal(Texture2D.WRAP_CLAMP, map.GetWrappingS());
            Assert.Equal(2, map.GetImage().GetWidth());

            // the group's translation track: (5,0,0) until animated, then (0,0,-4) halfway
            float[] t = new float[3];
            car.GetTranslation(ref t);
            Assert.Equal(new[] { 5f, 0f, 0f }, t);
            world.Animate(500);
            car.GetTranslation(ref t);
            Assert.Equal(new[] { 0f, 0f, -4f }, t);
        }

        [Fact]
        public void UnknownIdentifierGivesNoObjects()
        {
            // These 13 bytes do not start with the identifier.
            MemoryStream file = new MemoryStream(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 0 });
            Assert.Empty(new cynovik.m3g.Loader(new ObjectCache()).Load(file, "/"));
        }
    }
}
