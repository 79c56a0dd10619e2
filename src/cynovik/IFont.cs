/*
 * Abstract font contract for drawing and measuring text on an IGraphicsContext, with glyph lookup,
 * metrics, a fallback font and an XNA SpriteFont. All subclasses take IDs from one static counter,
 * and the static factories build FontUIFont or FontWP7Font instances, truncating the float size to
 * an int (12.7 becomes 12).
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using microedition.m3g;

using Rectangle = cynovik.layout.Rectangle;
namespace cynovik
{
	public abstract class IFont
	{
        /// <summary>
        /// Shared by every IFont subclass; starts at 0 and only CreateID changes it.
        /// </summary>
        private static int nextID;
        public abstract int GetID();
		public abstract void DrawChar(IGraphicsContext context, char c, float x, float y);
		public abstract void DrawString(IGraphicsContext context, string s, float x, float y);
		public abstract Glyph GetGlyph(char c);
		public abstract float MeasureCharAdvance(char c);
		public abstract float MeasureStringAdvance(string s);
		public abstract Rectangle MeasureCharBoundingBox(char c);
		public abstract Rectangle MeasureStringBoundingBox(string s);
		public abstract float GetAscent();
		public abstract float GetDescent();
		public abstract float GetLineHeight();
		public abstract int GetTextureFormat();
		public abstract int GetBlending();
		public abstract void SetFallback(IFont fallback);
		public abstract IFont GetFallback();
        public abstract SpriteFont GetSpriteFont();

        /// <summary>
        /// Pre-increments, so the first ID returned is 1 and each later call gives the next
        /// integer.
        /// </summary>
        protected static int CreateID()
        {
            return nextID = nextID + 1;
        }

		public static IFont CreateDefaultFont(float size)
		{
			return new FontUIFont("EurostileLTStd", (int)size);
		}

		public static IFont CreatePlatformFont(String name, float size)
		{
			return new FontUIFont(name, (int)size);
		}

		public static IFont CreateFontFromStream(String stream, float size)
		{
            return FontWP7Font.Load(stream, (int)size);
		}
	}
}
