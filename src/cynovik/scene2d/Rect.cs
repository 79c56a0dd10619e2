/*
 * Draws a keyframable rectangle with the primitive's color and blending, filled by default or as
 * an outline when fill is off.
 */
using microedition.m3g;

using Rectangle = cynovik.layout.Rectangle;
namespace cynovik.scene2d
{
	public class Rect : Primitive 
	{
		#region Fields 

		MyHolder<Rectangle> m_Position;
		MyHolder<bool> m_Fill;

		#endregion

		#region Cstor

		/// <summary>
		/// The rectangle sits in a holder so SetPosition can animate it.
		/// </summary>
		public Rect(Rectangle position) : base()
		{
			m_Position = new MyHolder<Rectangle>(position);
			m_Fill = new MyHolder<bool>(true);
		}

		#endregion

		#region Rendering

		public override void OnDraw (SpriteGraphics sg)
		{
			// Invisible rects return before touching the graphics state, so neither color nor
			// blending is changed.
			if (!GetVisible()) return;
			ApplyPrimitiveAttributes(sg);
			if (m_Fill.target) {
				sg.FillRect (m_Position.target);
			} else {
				sg.DrawRect (m_Position.target);
			}
		}
		#endregion

		#region Getters & Setters

		public void SetPosition(Rectangle position)
		{
			SetKeyframeValue (m_Position, position);
		}

		public Rectangle GetPosition()
		{
			return m_Position.target;
		}

		public void SetFill(bool fill)
		{
			SetKeyframeValue (m_Fill, fill);
		}

		public bool GetFill()
		{
			return m_Fill.target;
		}
		#endregion
	}
}
