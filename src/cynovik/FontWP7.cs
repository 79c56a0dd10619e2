/*
 * Draws and measures text using a SpriteFont loaded from the content pipeline, behind the IFont
 * interface. The constructor turns a font file name and size into a content asset name, loads it,
 * and tightens its line spacing. All drawing and measuring results are multiplied by a fixed scale
 * of 0.67. Single-character measurements reuse one StringBuilder, and ascent and descent are
 * computed lazily from the line height and then cached.
 */
using System;
using System.Linq;
using System.Text;
using tallavo;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;


using Rectangle = cynovik.layout.Rectangle;
namespace cynovik {
	public class FontWP7Font : IFont
	{
		private String content_name;
		private SpriteFont m_UIFont;
		private IFont m_Fallback;
		private int m_ID;
		private Single ascent = -1f;
		private Single descent = -1f;
		/// <summary>
		/// Shared factor applied to drawing, advances, bounding boxes and line height.
		/// </summary>
		private float scale = 0.67f;
		private StringBuilder sb = new StringBuilder(4);

		public FontWP7Font(String stream, int size)
		{
			// Removes any ".ttf" suffix, so "name.ttf" at size 12 loads the asset "fonts/name_12".
			int pos = stream.IndexOf(".ttf");
			if (pos == -1) {
				pos = stream.Length;
			}
			this.content_name = "fonts/" + stream.Substring(0, pos) + "_" + size;

			m_UIFont = SYDARO.content.Load<SpriteFont>(content_name);
			// Cuts line spacing to 90%, truncated to an int: 30 becomes 27.
			m_UIFont.LineSpacing = (int)(0.90f*m_UIFont.LineSpacing);

			this.m_ID = IFont.CreateID();
		}

		public static FontWP7Font Load(String stream, int size) 
		{
			return new FontWP7Font(stream, size);
		}

		public override int GetID() 
		{
			return this.m_ID;
		}

		public override void DrawChar(IGraphicsContext context, char c, float x, float y) 
		{
			String sc = "" + c;
			DrawString(context, sc, x, y);
		}

		public override void DrawString(IGraphicsContext context, String s, float x, float y) 
		{
			// Drawing is bracketed by PushContext/PopContext on the context handle; the handle's
			// current color is the text color.
			context.GetGraphicsContextHandle().PushContext();
			context.GetGraphicsContextHandle().spriteBatch.DrawString(m_UIFont, s, new Vector2(x, y), context.GetGraphicsContextHandle().currentColor,0.0f,new Vector2(0,0),scale,SpriteEffects.None,0);
			context.GetGraphicsContextHandle().PopContext();
		}

		public override Glyph GetGlyph(char c) 
		{
			return null;
		}

		public override float MeasureCharAdvance(char c) 
		{
			// The field builder is cleared and reused so single-character measurements avoid
			// allocating a string.
			sb.Length = 0;
			sb.Append(c);
			return MeasureStringAdvance(sb);
		}

		public override float MeasureStringAdvance(String s) 
		{
			return (m_UIFont.MeasureString(s).X)*scale;
		}

		public float MeasureStringAdvance(StringBuilder sb) 
		{

			return (m_UIFont.MeasureString(sb).X)*scale;
		}

		public override Rectangle MeasureCharBoundingBox(char c) 
		{
			sb.Length = 0;
			sb.Append(c);
			return MeasureStringBoundingBox(sb);
		}

		private Rectangle MeasureStringBoundingBox(StringBuilder sb) 
		{
			Vector2 size = m_UIFont.MeasureString(sb);
			int width = 2;
			int height = 0;
			// Pads 2 pixels on each side: a scaled width of 67 gives a box at x=-2 that is 71
			// wide.
			return new Rectangle(-width, height, (int)((size.X * scale) + 2 * width), (int)(size.Y * scale));
		}

		public override Rectangle MeasureStringBoundingBox(String s) 
		{
			Single width = 0;
			Single height = 0;
			char c;
			// Sums per-character widths. Height is taken from characters measured while the width
			// is still zero, so normally from the first character.
			foreach(char ce in s) {
				c = ce;
				sb.Length = 0;
				sb.Append(c);
				if (width == 0) {
					height = m_UIFont.MeasureString(sb).Y;
				}
				width += m_UIFont.MeasureString(sb).X;

			}
			int wd = 2;
			return new Rectangle(-wd, 0, (int)((width*scale) + (2 * wd)), (int)(height*scale));
		}

		public override float GetAscent() 
		{
			// -1 marks "not computed yet". Ascent is 4/5 of the line height and descent 1/5,
			// cached on first use.
			if (this.ascent < 0.0f) {
				this.ascent = this.GetLineHeight() * 4.0f / 5.0f;
			}
			return this.ascent;
		}

		public override float GetDescent() 
		{
			if (this.descent < 0.0f) {
				this.descent = this.GetLineHeight() * 1.0f / 5.0f;
			}
			return this.descent;
		}

		public override float GetLineHeight() 
		{
			return (float)(m_UIFont.LineSpacing*scale);
		}

        public override int GetTextureFormat() 
		{
			return 0x60;
		}

		public override int GetBlending() 
		{
			return 0x40;
		}

		public override void SetFallback(IFont fallback) 
		{
			this.m_Fallback = fallback;
		}

		public override IFont GetFallback() 
		{
			return this.m_Fallback;
		}

		public override SpriteFont GetSpriteFont() 
		{
			return m_UIFont;
		}

	}
}
