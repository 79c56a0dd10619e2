using microedition.m3g;
using sydaro.physics;
using Vectormath.Aos;
using Xunit;

namespace Tests.Physics
{
    public class TriangleMeshTests
    {
        private static VertexBuffer Vertices(params float[] xyz)
        {
            // There are xyz.Length / 3 vertices of 3 components each. A length that is not a
            // multiple of 3 loses its tail.
            VertexArray positions = new VertexArray(xyz.Length / 3, 3, 4);
            positions.Set(0, xyz.Length / 3, xyz);
            VertexBuffer vertexBuffer = new VertexBuffer();
            vertexBuffer.SetPositions(positions, 1.0f, null);
            return vertexBuffer;
        }

        private static void Near(Vector3 expected, Vector3 actual)
        {
            Assert.Equal(expected.mX, actual.mX, 4);
            Assert.Equal(expected.mY, actual.mY, 4);
            Assert.Equal(expected.mZ, actual.mZ, 4);
        }

        [Fact]
        public void ARayHitsTheNearestTriangleOfTheMeshWhereItCrossesIt()
        {
            // part 0: a 20 m square as a triangle list; part 1: a 5 m square one metre above as a strip;
            // both raised 2 m by their transform
            TriangleMeshShape mesh = new TriangleMeshShape();
            Matrix4 raised = Matrix4.translation(new Vector3(0.0f, 2.0f, 0.0f));
            mesh.AddVertexBuffer(Vertices(-10, 0, -10, -10, 0, 10, 10, 0, 10, 10, 0, -10), raised);
            // Each index buffer belongs to the vertex buffer added just before it. The returned
            // part numbers follow that order: 0, then 1.
            Assert.Equal(0, mesh.AddIndexBuffer(new IndexBuffer(IndexBuffer.TRIANGLES, 2, new[] { 0, 1, 2, 0, 2, 3 })));
            mesh.AddVertexBuffer(Vertices(0, 1, 0, 0, 1, 5, 5, 1, 0, 5, 1, 5), raised);
            // A single strip of 4 indices makes two triangles: (0,1,2), covering x + z <= 5, and
            // (1,2,3), covering x + z >= 5.
            Assert.Equal(1, mesh.AddIndexBuffer(new IndexBuffer(IndexBuffer.TRIANGLES, new[] { 4 }, new[] { 0, 1, 2, 3 })));
            // Both parts must be added before Finalise, and ray tests come after it.
            mesh.Finalise();

            // down onto the second triangle of the strip, at y = 3
            RaycastResult result = new RaycastResult();
            Assert.True(mesh.RayTest(ref result, new Vector3(4.0f, 5.0f, 3.0f), new Vector3(0.0f, -1.0f, 0.0f), 10.0f));
            Near(new Vector3(4.0f, 3.0f, 3.0f), result.GetPosition());
            Near(new Vector3(0.0f, 1.0f, 0.0f), result.GetNormal());
            // The fraction is the hit distance over the ray's length: (5 - 3) / 10 = 0.2.
            Assert.Equal(0.2f, result.GetFraction(), 4);
            Assert.Equal(2.0f, result.GetDistance(), 4);
            Assert.Equal(1, result.GetPart());
            // At x = 4 and z = 3, x + z = 7 > 5, so the ray hits strip triangle 1.
            Assert.Equal(1, result.GetTriangle());

            // beside the small square, down onto the large one at y = 2
            Assert.True(mesh.RayTest(ref result, new Vector3(-5.0f, 5.0f, 3.0f), new Vector3(0.0f, -1.0f, 0.0f), 10.0f));
            Near(new Vector3(-5.0f, 2.0f, 3.0f), result.GetPosition());
            Assert.Equal(0, result.GetPart());
            // Triangle 0 of the large square, (0,1,2), covers z >= x. Here z = 3 is greater than x
            // = -5, so triangle 0 is hit.
            Assert.Equal(0, result.GetTriangle());

            // up from below: the large square is met first, from its back, and the normal faces the ray
            Assert.True(mesh.RayTest(ref result, new Vector3(1.0f, -5.0f, 3.0f), new Vector3(0.0f, 1.0f, 0.0f), 10.0f));
            Near(new Vector3(1.0f, 2.0f, 3.0f), result.GetPosition());
            Near(new Vector3(0.0f, -1.0f, 0.0f), result.GetNormal());
            // The ray travels 7 from y = -5 to y = 2, and 7 / 10 = 0.7. The small square at y = 3
            // lies beyond that.
            Assert.Equal(0.7f, result.GetFraction(), 4);

            // too short to reach, and off the mesh
            Assert.False(mesh.RayTest(ref result, new Vector3(4.0f, 5.0f, 3.0f), new Vector3(0.0f, -1.0f, 0.0f), 1.5f));
            // At x = 15 the ray passes outside the large square, which spans x = -10 to 10.
            Assert.False(mesh.RayTest(ref result, new Vector3(15.0f, 5.0f, 0.0f), new Vector3(0.0f, -1.0f, 0.0f), 10.0f));
        }
    }
}
