/*
 * Adds keyframable color and blend mode to a node, defaulting to white and 64.
 * ApplyPrimitiveAttributes pushes both to the SpriteGraphics before drawing.
 */
using microedition.m3g;

namespace cynovik.scene2d
{
	abstract public class Primitive : Node
	{
		#region Fields 

		MyHolder<Color> m_Color;
		MyHolder<int> m_Blending;

		#endregion

		#region Cstor

		protected Primitive(){
			m_Color = new MyHolder<Color>(Color.WHITE);
			m_Blending = new MyHolder<int>(64);		
		}

		#endregion

		#region Rendering

		/// <summary>
		/// Reads the holders' current values, so keyframed changes made so far apply to this draw.
		/// </summary>
		protected void ApplyPrimitiveAttributes(SpriteGraphics sg)
		{	
			sg.SetColor(m_Color.target);
			sg.SetBlending (m_Blending.target);
		}

		#endregion

		#region Getters & Setters

		public void SetColor(Color color)
		{
			SetKeyframeValue (m_Color, color);
		}

		public Color GetColor()
		{
			return m_Color.target;
		}

		public void SetBlending(int blending)
		{
			SetKeyframeValue (m_Blending, blending);
		}

		public int GetBlending()
		{
			return m_Blending.target;
		}		
		#endregion
	}
}
