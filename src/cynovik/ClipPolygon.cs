/*
 * Clips a textured quad against a convex polygon and draws what is left. SetVertices turns an
 * ordered corner list into one Edge per side, with the last corner joined back to the first. Clip
 * loads the quad's four vertices into m_ClippedA and runs Sutherland–Hodgman clipping, calling
 * Edge.ClipEdge once per edge and swapping the two vertex lists after each pass. It then splits
 * the final polygon into quads for SpriteGraphics.FillClippedQuad. Each Vertex carries a position
 * and two texture coordinate pairs, and its operators let an intersection interpolate all three
 * together.
 */
using System;
using System.Collections.Generic;
using Vectormath.Aos;

namespace cynovik
{
    struct Edge
    {
        Vector2 m_P1;
        Vector2 m_P2;
        /// <summary>
        /// Computed once from the edge direction. IsInside tests which side of it a point lies on,
        /// so the corner order given to SetVertices decides which side counts as inside.
        /// </summary>
        Vector2 m_Normal;

        public Edge(Vector2 p1, Vector2 p2)
        {
            m_P1 = p1;
            m_P2 = p2;
            m_Normal = Vector2.cross(p2 - p1);
        }

        /// <summary>
        /// Only the x and y of the position are used. A point exactly on the edge line gives a dot
        /// product of zero, so it counts as outside.
        /// </summary>
        public bool IsInside(Vector4 v)
        {
            return Vector2.dot(m_Normal, new Vector2(v.mX, v.mY) - m_P1) < 0.0f;
        }

        public ClipPolygon.Vertex Intersect(ClipPolygon.Vertex v1, ClipPolygon.Vertex v2)
        {
            Vector4 v1Position = v1.GetPosition();
            Vector4 vPosition = v2.GetPosition();
            Vector2 eP1 = m_P1;
            Vector2 eP2 = m_P2;
            // A is the cross product of the edge direction with v1 measured from the edge start. B
            // is the negated cross product of the edge direction with v2 - v1. So t = A/B is the
            // fraction along v1→v2 where the segment meets the edge line: t = 0 gives v1 and t = 1
            // gives v2.
            float A = (eP2.mX - eP1.mX)*(v1Position.mY - eP1.mY) - (eP2.mY - eP1.mY)*(v1Position.mX - eP1.mX);
            float B = (eP2.mY - eP1.mY)*(vPosition.mX - v1Position.mX) - (eP2.mX - eP1.mX)*(vPosition.mY - v1Position.mY);
            float t = A/B;
            // Position and both texture coordinate pairs are interpolated with the same t through
            // Vertex's operators. ClipEdge only calls this for a pair that lies on opposite sides
            // of the edge.
            return v1 + (v2 - v1)*t;
        }

        public static void ClipEdge(List<ClipPolygon.Vertex> input, List<ClipPolygon.Vertex> output, Edge edge)
        {
            output.Clear();
            // Fewer than three vertices is not a polygon, so the output stays empty. Once one pass
            // leaves fewer than three, every later edge also produces nothing.
            if (input.Count < 3)
            {
                return;
            }
            // Starting from the last vertex makes the first step handle the closing segment from
            // the last vertex back to the first.
            ClipPolygon.Vertex curPoint = input[input.Count - 1];
            foreach (ClipPolygon.Vertex v in input)
            {
                bool lastInside = edge.IsInside(curPoint.GetPosition());
                // Inside to inside keeps v; outside to inside adds the crossing and then v; inside
                // to outside adds only the crossing; outside to outside adds nothing. For example,
                // a triangle with one corner outside comes out as a four-vertex polygon.
                if (edge.IsInside(v.GetPosition()))
                {
                    if (!lastInside)
                    {
                        output.Add(edge.Intersect(curPoint, v));
                    }
                    output.Add(v);
                }
                else if (lastInside)
                {
                    output.Add(edge.Intersect(curPoint, v));
                }
                curPoint = v;
            }
        }
    }
}

namespace cynovik
{
    // A convex clip region given by its corners.
    public class ClipPolygon : IClipRegion
    {
        /// <summary>
        /// A plain value type. Its +, - and * operators act on the position and both texture
        /// coordinate pairs at once, which is what lets Edge.Intersect interpolate a whole vertex.
        /// </summary>
        public struct Vertex
        {
            private Vector4 m_Position;
            private Vector2 m_TexCoord0;
            private Vector2 m_TexCoord1;

            public Vertex(Vector4 position, Vector2 texCoord0, Vector2 texCoord1)
            {
                m_Position = position;
                m_TexCoord0 = texCoord0;
                m_TexCoord1 = texCoord1;
            }

            public Vector4 GetPosition() { return m_Position; }
            public Vector2 GetTexCoord0() { return m_TexCoord0; }
            public Vector2 GetTexCoord1() { return m_TexCoord1; }

            public static Vertex operator +(Vertex a, Vertex b)
            {
                return new Vertex(a.m_Position + b.m_Position, a.m_TexCoord0 + b.m_TexCoord0, a.m_TexCoord1 + b.m_TexCoord1);
            }

            public static Vertex operator -(Vertex a, Vertex b)
            {
                return new Vertex(a.m_Position - b.m_Position, a.m_TexCoord0 - b.m_TexCoord0, a.m_TexCoord1 - b.m_TexCoord1);
            }

            public static Vertex operator *(Vertex a, float u)
            {
                return new Vertex(a.m_Position * u, a.m_TexCoord0 * u, a.m_TexCoord1 * u);
            }
        }

        private List<Edge> m_Edges = new List<Edge>();
        private List<Vertex> m_ClippedA = new List<Vertex>();
        private List<Vertex> m_ClippedB = new List<Vertex>();
        /// <summary>
        /// Static scratch buffers shared by every ClipPolygon instance and refilled for each quad
        /// handed to FillClippedQuad.
        /// </summary>
        private static Vector4[] s_Vertices = new Vector4[4];
        private static float[] s_TexCoords0 = new float[8];
        private static float[] s_TexCoords1 = new float[8];

        /// <summary>
        /// With no corners there are no edges, and Clip passes the quad through the fan loop
        /// unclipped.
        /// </summary>
        public void SetVertices(params Vector2[] corners)
        {
            m_Edges.Clear();
            for (int i = 0; i < corners.Length; i++)
            {
                m_Edges.Add(new Edge(corners[i], corners[(i + 1) % corners.Length]));
            }
        }

        /// <summary>
        /// Reads exactly four vertices and the first eight floats of each texture coordinate array,
        /// as one (u, v) pair per vertex.
        /// </summary>
        public void Clip(Vector4[] vertices, float[] texCoords0, float[] texCoords1, SpriteGraphics sg)
        {
            m_ClippedA.Clear();
            for (int i = 0; i < 4; i++)
            {
                m_ClippedA.Add(new Vertex(vertices[i], new Vector2(texCoords0[i * 2], texCoords0[i * 2 + 1]), new Vector2(texCoords1[i * 2], texCoords1[i * 2 + 1])));
            }
            foreach (Edge edge in m_Edges)
            {
                Edge.ClipEdge(m_ClippedA, m_ClippedB, edge);
                // After the swap, m_ClippedA always holds the newest result, which is the next
                // edge's input and, at the end, the polygon to draw.
                List<Vertex> swap = m_ClippedA;
                m_ClippedA = m_ClippedB;
                m_ClippedB = swap;
            }

            // Draw the clipped polygon as a fan of quads.
            for (int i = 1; i + 1 < m_ClippedA.Count; i += 2)
            {
                // Builds a fan of quads around vertex 0. A clipped pentagon gives (0,1,2,3) and
                // (0,3,4,4): when only one vertex is left for the last quad, i+1 is repeated,
                // making a degenerate quad that covers a triangle. A triangle gives (0,1,2,2), and
                // an empty result draws nothing.
                Vertex[] quad = { m_ClippedA[0], m_ClippedA[i], m_ClippedA[i + 1], m_ClippedA[i + 2 < m_ClippedA.Count ? i + 2 : i + 1] };
                for (int j = 0; j < 4; j++)
                {
                    s_Vertices[j] = quad[j].GetPosition();
                    s_TexCoords0[j * 2] = quad[j].GetTexCoord0().mX;
                    s_TexCoords0[j * 2 + 1] = quad[j].GetTexCoord0().mY;
                    s_TexCoords1[j * 2] = quad[j].GetTexCoord1().mX;
                    s_TexCoords1[j * 2 + 1] = quad[j].GetTexCoord1().mY;
                }
                sg.FillClippedQuad(s_Vertices, s_TexCoords0, s_TexCoords1);
            }
        }
    }
}
