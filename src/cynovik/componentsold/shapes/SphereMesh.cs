/*
 * Builds a UV-sphere triangle mesh from a radius and a tessellation count t, and wraps it as a
 * mesh component. Vertices are laid out as a south pole at index 0, then t-1 latitude rings of t
 * vertices each from south to north, then a north pole last. Triangles fan from each pole to its
 * nearest ring and join neighbouring rings in pairs. The mesh is built once, from the radius the
 * sphere has when the component is constructed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using microedition.m3g;

using Vectormath.Aos;

namespace cynovik.componentsold.shapes
{
    static class SphereMeshStatic
    {
        public static Mesh CreateSphereMesh(float radius, uint tesselations, Appearance appearance, Color color)
        {
            // Capacities match the exact output: for t = 4 that is 3 rings of 4 vertices plus 2
            // poles, 14 vertices or 42 floats, and 2·t·(t-1) = 24 triangles or 72 indices.
            List<float> vertices = new List<float>(((int)tesselations - 1) * (int)tesselations * 3 + 2 * 3);
            List<int> faces      = new List<int>(((int)tesselations - 2) * (int)tesselations * 6 + 2 * (int)tesselations * 3);

            vertices.Add(0.0f);
            vertices.Add(-radius);
            vertices.Add(0.0f);

            // The caller's Appearance gets a fresh PolygonMode with culling off, replacing any it
            // had, so triangles show from both sides whatever their winding.
            appearance.SetPolygonMode(new PolygonMode());
            appearance.GetPolygonMode().SetCulling(PolygonMode.CULL_NONE);

            for(uint v = 0; v < tesselations; v++)
            {
                int currentVertexCount = vertices.Count / 3;
                // Latitude runs from -pi/2 at the south pole, and ring v sits at step v+1. With t
                // = 4 the rings lie at -pi/4, 0 and pi/4, and step t would be the north pole at
                // pi/2, which is why the last pass adds no ring.
                float polar = -((float)System.Math.PI / 2.0f) + (float)(v + 1) / (float)tesselations * (float)System.Math.PI;
                float theta = -(float)System.Math.PI;
                float thetaInc = ((float)System.Math.PI * 2.0f) / (float)tesselations;

                if(v != tesselations - 1)
                {
                    for(uint h = 0; h < tesselations; h++)
                    {
                        vertices.Add((float)(radius * System.Math.Cos(polar) * System.Math.Cos(theta)));
                        vertices.Add((float)(radius * System.Math.Sin(polar)));
                        vertices.Add((float)(radius * System.Math.Cos(polar) * System.Math.Sin(theta)));

                        theta += thetaInc;
                    }
                }

                // The first pass fans ring 0, which starts at index 1, onto the south pole at
                // index 0.
                if(v == 0)
                {
                    for(int i = 0; i < tesselations; i++)
                    {
                        faces.Add(i + currentVertexCount);
                        faces.Add((i + 1) % (int)tesselations + currentVertexCount);
                        faces.Add(0);
                    }
                }
                else if(v == tesselations - 1u)
                {
                    // No ring was added in the last pass, so currentVertexCount minus t is the
                    // start of the top ring. vertices.Count / 3 equals the index the north pole
                    // receives once it is appended after the loop; with t = 4 the top ring is 9 to
                    // 12 and the pole is 13.
                    for(uint i = 0; i < tesselations; i++)
                    {
                        faces.Add((int)(i + (currentVertexCount - tesselations)));
                        faces.Add(vertices.Count / 3);
                        faces.Add((int)((i + 1) % tesselations + (currentVertexCount - tesselations)));
                    }
                }
                else
                {
                    for(uint i = 0; i < tesselations; i++)
                    {
                        // Each column i adds two triangles between this ring and the one below;
                        // this one joins i and i+1 above to i below.
                        faces.Add((int)(i + currentVertexCount));
                        faces.Add((int)((i + 1) % tesselations + currentVertexCount));
                        faces.Add((int)(i + (currentVertexCount - tesselations)));

                        // The second triangle joins i-1 below (wrapping to t-1 when i is 0), i
                        // above and i below. Together with the first triangle of column i-1 it
                        // closes the quad between columns i-1 and i.
                        faces.Add((int)(currentVertexCount - tesselations + (i == 0 ? tesselations - 1 : i - 1)));
                        faces.Add((int)(i + currentVertexCount));
                        faces.Add((int)(i + (currentVertexCount - tesselations)));
                    }
                }
            }

            vertices.Add(0);
            vertices.Add(radius);
            vertices.Add(0);

            // Positions are uploaded as three four-byte float components per vertex and used
            // unscaled with no bias. Colour comes only from the default colour, and no normals or
            // texture coordinates are set.
            VertexArray vertexArray = new VertexArray(vertices.Count / 3, 3, 4);
            vertexArray.Set(0, vertices.Count / 3, vertices.ToArray());
            VertexBuffer vertexBuffer = new VertexBuffer();
            vertexBuffer.SetPositions(vertexArray, 1.0f, null);
            vertexBuffer.SetDefaultColor(color.GetARGB());

            int[] indexArray = faces.ToArray();
            IndexBuffer indexBuffer = new IndexBuffer(IndexBuffer.TRIANGLES, faces.Count / 3, indexArray);
            return new Mesh(vertexBuffer, indexBuffer, appearance);
        }
    }

    public class SphereMeshComponent : cynovik.componentsold.m3g.MeshComponent
    {
        private static ComponentType result = new ComponentType("Sphere Mesh", cynovik.componentsold.m3g.MeshComponent.Type());

        private SphereComponent m_SphereComponent;
        private Color m_Color;

        /// <summary>
        /// Defaults are 16 tessellations and white.
        /// </summary>
        public SphereMeshComponent(SphereComponent sphereComponent) : this(sphereComponent, 16, Color.WHITE) {}
        public SphereMeshComponent(SphereComponent sphereComponent, uint tesselations) : this(sphereComponent, tesselations, Color.WHITE) {}
        public SphereMeshComponent(SphereComponent sphereComponent, uint tesselations, Color color) : base(SphereMeshStatic.CreateSphereMesh(sphereComponent.GetRadius(), tesselations, new Appearance(), color))
        {
            m_SphereComponent = sphereComponent;
            m_Color = color;
        }

        public static ComponentType Type() { return result; }
        override public ComponentType GetType() { return Type(); }

        public SphereComponent GetSphereComponent() { return m_SphereComponent; }
    }
}
