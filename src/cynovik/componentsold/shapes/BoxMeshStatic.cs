/*
 * Builds an M3G mesh for an axis-aligned box centred on the origin. It creates eight corner
 * positions, one RGBA colour for every corner and twelve triangles in a single index buffer, then
 * joins them with the given appearance.
 */
using microedition.m3g;

namespace cynovik.componentsold.shapes
{
    static class BoxMeshStatic
    {
        static public microedition.m3g.Mesh CreateBoxMesh(Vectormath.Aos.Vector3 halfExtents, microedition.m3g.Appearance appearance, cynovik.Color color)
        {
            float hx = halfExtents.mX,
                    hy = halfExtents.mY,
                    hz = halfExtents.mZ;
            // Corner i takes x from bit 2, y from bit 1 and z from bit 0 of i, where 0 means minus
            // and 1 means plus; for example, corner 5 (binary 101) is (hx, -hy, hz). The index
            // list below depends on this order.
            float[] verts = new float[]{
                        -hx, -hy,-hz,
		                -hx, -hy, hz,
		                -hx, hy,-hz,
		                -hx, hy, hz,
		                hx, -hy,-hz,
		                hx, -hy, hz,
		                hx, hy,-hz,
		                hx, hy, hz
                    };
                    // Eight vertices of three components each; 4 is the component size used for
                    // this float data, against 1 for the byte colours below.
                    VertexArray vertexArray = new VertexArray(8, 3, 4);
                    vertexArray.Set(0, 8, verts);

                    VertexBuffer vertexBuffer = new VertexBuffer();
                    // A scale of 1.0 with a null bias leaves the positions as given.
                    vertexBuffer.SetPositions(vertexArray, 1.0f, (float[]) null);
                    // RGBA per vertex with alpha 255, fully opaque; the zero RGB bytes are
                    // overwritten next.
                    byte[] colors = new byte[] {
		                    0, 0, 0, (byte) 255,
		                    0, 0, 0, (byte) 255,
		                    0, 0, 0, (byte) 255,
		                    0, 0, 0, (byte) 255,
		                    0, 0, 0, (byte) 255,
		                    0, 0, 0, (byte) 255,
		                    0, 0, 0, (byte) 255,
		                    0, 0, 0, (byte) 255
                    };
                    // Each vertex uses 4 bytes, so vertex k's red, green and blue sit at 4k, 4k+1
                    // and 4k+2, and every corner gets the same colour.
                    colors[0] = color.GetRed(); colors[1] = color.GetGreen(); colors[2] = color.GetBlue();
                    colors[4] = color.GetRed(); colors[5] = color.GetGreen(); colors[6] = color.GetBlue();
                    colors[8] = color.GetRed(); colors[9] = color.GetGreen(); colors[10] = color.GetBlue();
                    colors[12] = color.GetRed(); colors[13] = color.GetGreen(); colors[14] = color.GetBlue();
                    colors[16] = color.GetRed(); colors[17] = color.GetGreen(); colors[18] = color.GetBlue();
                    colors[20] = color.GetRed(); colors[21] = color.GetGreen(); colors[22] = color.GetBlue();
                    colors[24] = color.GetRed(); colors[25] = color.GetGreen(); colors[26] = color.GetBlue();
                    colors[28] = color.GetRed(); colors[29] = color.GetGreen(); colors[30] = color.GetBlue();

                    // Eight vertices of four one-byte components, matching the 32-byte colour
                    // array.
                    VertexArray colorVertexArray = new VertexArray(8, 4, 1);
                    colorVertexArray.Set(0, 8, colors);
                    vertexBuffer.SetColors(colorVertexArray);

                    // Two triangles per face, six faces, twelve triangles in all. Each group names
                    // the face on the minus or plus side of one axis, using the bit pattern of the
                    // corner indices.
                    int[] indexArray = {
		                    // x -Planes
                            0, 1, 2,    
                            1, 3, 2,

                            // y -Planes
                            0, 4, 1,
		                    1, 4, 5,
		
		                    // z -Planes
                            0, 2, 4,
		                    2, 6, 4,

                            // x +Planes
		                    4, 6, 5,
		                    5, 6, 7,

                            // y +Planes
		                    2, 3, 6,
		                    3, 7, 6,

                            // z +Planes
		                    1, 5, 3,
		                    3, 5, 7
                    };

                    IndexBuffer indices = new IndexBuffer(8, 12, indexArray);

                    microedition.m3g.Mesh result = new microedition.m3g.Mesh(vertexBuffer, indices, appearance);
                    return result;
        }
    }
}
