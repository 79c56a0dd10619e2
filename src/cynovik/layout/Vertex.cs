/*
 * Places a layout vertex on screen as an offset from a parent position plus an anchor given as a
 * fraction of the box size, where the anchor can be shifted by a separate offset for animation.
 * The GetScreen methods use the shifted anchor and drop the fraction, while the GetOriginalScreen
 * methods use the initial anchor and keep full precision.
 */
namespace cynovik.layout
{
	// Describes the position and anchor point of a vertex.
	public class Vertex
	{
		// Coordinates of the vertex.
		private float m_X;
		private float m_Y;
		// Anchor point of the vertex relative to the upper-left corner of the box.
		private float m_Anchorx;
		private float m_Anchory;
		// Anchor offsets for menu animation.
		private float m_AnchorOffsetX;
		private float m_AnchorOffsetY;

		public Vertex(float x, float y, float anchorx, float anchory)
		{
			m_X = x;
			m_Y = y;
			m_Anchorx = anchorx;
			m_Anchory = anchory;
			m_AnchorOffsetX = 0;
			m_AnchorOffsetY = 0;
		}
		
		public float GetScreenX(float x, float width)
		{
			// Example: x 10, m_X 5, anchor 0.5 plus offset 0.1, width 100 gives 10 + 5 + 60 = 75;
			// the int cast truncates toward zero before the result returns as float.
			return (int)(x + m_X + GetAnchorX() * width);
		}
		
		public float GetScreenY(float y, float height)
		{
			return (int)(y + m_Y + GetAnchorY() * height);
		}
		
		public float GetOriginalScreenX(float x, float width)
		{
			// Ignores the animation offset and keeps fractions: with x 10.4 and no offset the same
			// vertex gives 65.4.
			return x + m_X + m_Anchorx * width;
		}
		
		public float GetOriginalScreenY(float y, float height)
		{
			return y + m_Y + m_Anchory * height;
		}
		
		public float GetX()
		{
			return m_X;
		}
		
		public float GetY()
		{
			return m_Y;
		}
		
		public float GetInitialAnchorX()
		{
			return m_Anchorx;
		}
		
		public float GetInitialAnchorY()
		{
			return m_Anchory;
		}
		
		public float GetAnchorX()
		{
			return m_Anchorx + m_AnchorOffsetX;
		}
		
		public float GetAnchorY()
		{
			return m_Anchory + m_AnchorOffsetY;
		}
		
		public float GetAnchorOffsetX()
		{
			return m_AnchorOffsetX;
		}
		
		public float GetAnchorOffsetY()
		{
			return m_AnchorOffsetY;
		}
		
		public void SetAnchorOffsetX(float anchorOffsetX)
		{
			m_AnchorOffsetX = anchorOffsetX;
		}
		
		public void SetAnchorOffsetY(float anchorOffsetY)
		{
			m_AnchorOffsetY = anchorOffsetY;
		}
		
		public void SetXY(float x, float y)
		{
			m_X = x;
			m_Y = y;
		}
	}
}
