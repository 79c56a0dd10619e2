/*
 * Mesh component for a box. It builds its mesh from a BoxComponent's half extents through
 * BoxMeshStatic, using a fresh Appearance and a per-vertex colour that defaults to white. It keeps
 * the box and the colour, and its ComponentType is registered under MeshComponent's type.
 */
using System;

namespace cynovik.componentsold.shapes
{
    public class BoxMeshComponent: cynovik.componentsold.m3g.MeshComponent
    {
        public BoxMeshComponent(BoxComponent boxComponent): this(boxComponent, Color.WHITE)
        {
        }

        /// <summary>
        /// The mesh is built once, here; later changes to the BoxComponent's extents do not reshape
        /// it.
        /// </summary>
        public BoxMeshComponent(BoxComponent boxComponent, Color color)
            : base(cynovik.componentsold.shapes.BoxMeshStatic.CreateBoxMesh(boxComponent.GetHalfExtents(), new microedition.m3g.Appearance(), color))
        {
            m_BoxComponent = boxComponent;
            m_Color = color;
        }

        static public new ComponentType Type() { return result; }
        public override ComponentType GetType() { return Type(); }
        public BoxComponent GetBoxComponent() { return m_BoxComponent; }

        static private ComponentType result = new ComponentType("Box Mesh", cynovik.componentsold.m3g.MeshComponent.Type());

        BoxComponent m_BoxComponent;
        Color m_Color;
    }
}
