/*
 * Rectangle entity whose size comes from its first two vertices converted to screen coordinates
 * for the given layout origin and extent; Duplicate builds a new instance and copies base state
 * through DuplicateTo.
 */
using Vectormath.Aos;

namespace cynovik.layout
{
    // for internal use by Layout only. Creates a rectangle defined by two points, possibly rotated.
    internal class HelperRect : Entity
    {
        public HelperRect() : base()
        {
        }

        public override Entity Duplicate()
        {
            HelperRect ret = new HelperRect();
            DuplicateTo(ret);
            return ret;
        }

        /// <summary>
        /// Vertex 1's screen Y minus vertex 0's, so the height is negative when vertex 1 has the
        /// smaller screen Y. At least two vertices must exist; width works the same way on X.
        /// </summary>
        public override float GetHeight(float layoutY, float layoutHeight)
        {
            float minY = m_Vertices[0].GetScreenY(layoutY, layoutHeight);
            float maxY = m_Vertices[1].GetScreenY(layoutY, layoutHeight);
            return  maxY - minY;
        }

        public override float GetWidth(float layoutX, float layoutWidth)
        {
            float minX = m_Vertices[0].GetScreenX(layoutX, layoutWidth);
            float maxX = m_Vertices[1].GetScreenX(layoutX, layoutWidth);
            return  maxX - minX;
        }

        public override bool IsRectangle()
        {
            return true;
        }

        protected void DuplicateTo(HelperRect target)
        {
            base.DuplicateTo(target);
        }
    }
}
