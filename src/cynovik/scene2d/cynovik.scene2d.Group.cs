/*
 * Holds a 2D scene group's translation, scale and rotation and applies them around the drawing of
 * its children. Setters pass each value through SetKeyframeValue, while getters and drawing read
 * the holder's target value. OnPrepare and OnDraw both return early when the group is hidden.
 * OnDraw wraps the children's drawing in a Push/Pop pair so the transform covers only this
 * subtree.
 */
#define PROFILER_OFF


using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

namespace cynovik.scene2d
{
    public class Group : GroupBase
    {
        MyHolder<double> m_X;
        MyHolder<double> m_Y;
        MyHolder<double> m_Sx;
        MyHolder<double> m_Sy;
        MyHolder<double> m_Angle;

        /// <summary>
        /// Starts at the identity transform: zero offset and angle, and scale 1 on both axes.
        /// </summary>
        public Group()
        {
            m_X = new MyHolder<double>(0);
            m_Y = new MyHolder<double>(0);
            m_Sx = new MyHolder<double>(1);
            m_Sy = new MyHolder<double>(1);
            m_Angle = new MyHolder<double>(0);
        }

        public void SetTranslation(float x, float y)
        {
            SetKeyframeValue(m_X, x);
            SetKeyframeValue(m_Y, y);
        }

        /// <summary>
        /// Reports the target value, which is also the value OnDraw uses.
        /// </summary>
        public void GetTranslation(ref float x, ref float y)
        {
            x = (float)m_X.target;
            y = (float)m_Y.target;
        }

        public void SetScale(float sx, float sy)
        {
            SetKeyframeValue(m_Sx, sx);
            SetKeyframeValue(m_Sy, sy);
        }

        public void GetScale(ref float sx, ref float sy)
        {
            sx = (float)m_Sx.target;
            sy = (float)m_Sy.target;
        }

        public void SetRotation(float radians)
        {
            SetKeyframeValue(m_Angle, radians);
        }

        public float GetRotation()
        {
            return (float)m_Angle.target;
        }

        public override void OnPrepare(SpriteGraphics sg)
        {
            if (!GetVisible()) return;
            ForEachNoCopy(new FunctionForEach(new PrepareNode(sg).func));
        }

        /// <summary>
        /// Applies translate, then scale, then rotate before drawing the children. Rotation is
        /// skipped only at an angle of exactly zero, so after SetRotation(0) no Rotate call is
        /// made.
        /// </summary>
        public override void OnDraw(SpriteGraphics sg)
        {
            if (!GetVisible()) return;
            sg.Push();
            sg.Translate((float)m_X.target, (float)m_Y.target);
            sg.Scale((float)m_Sx.target, (float)m_Sy.target);
            if (m_Angle.target != 0) sg.Rotate((float)m_Angle.target);
            ForEachNoCopy(new FunctionForEach(new DrawNode(sg).func));
            sg.Pop();
        }
    }
}
