/*
 * Wraps a content-loaded SpriteFont as an IFont, drawing and measuring text with every size
 * multiplied by a fixed scale of 0.67. The constructor loads the font from a path built from name
 * and size, tightens its line spacing and takes an ID. Single-character measurements go through
 * one reused StringBuilder, so they share that buffer. Ascent and descent are derived from line
 * height on first request and then cached.
 */
using System.Text;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using tallavo;

using Rectangle = cynovik.layout.Rectangle;
namespace cynovik
{
    public class FontUIFont : IFont
    {
        private string content_name;
        private SpriteFont m_UIFont;

        private IFont m_Fallback;
        private int m_ID;
        /// <summary>
        /// -1 means not yet computed; GetAscent and GetDescent fill these on first call and never
        /// recompute them.
        /// </summary>
        private float ascent = -1, descent = -1;
        private float scale = 0.67f;

        /// <summary>
        /// Cleared and refilled before each one-character measurement so no new string is built per
        /// call.
        /// </summary>
        private StringBuilder sb = new StringBuilder(4);
        public FontUIFont(string name, int size)
        {
            // For name "ui" and size 12 this loads "fonts/ui_12".
            content_name = "fonts/" + name + "_" + size;
            m_UIFont = SYDARO.content.Load<SpriteFont>(content_name);

            // Cuts line spacing to 90%, truncated to an int: 20 becomes 18.
            m_UIFont.LineSpacing = (int)(0.9f * m_UIFont.LineSpacing);
            m_ID = IFont.CreateID();

        }

        public override int GetID()
        {
            return m_ID;
        }

        public override void DrawChar(IGraphicsContext context, char c, float x, float y)
        {
            string sc = "" + c;
            DrawString(context, sc, x, y);
        }

        public override void DrawString(IGraphicsContext context, string s, float x, float y)
        {
            // The draw sits between a PushContext and its matching PopContext on the same handle;
            // keep them paired.
            context.GetGraphicsContextHandle().PushContext();
                // No rotation, a zero origin and uniform scale place the text's top-left at (x, y)
                // in the context's current color.
                context.GetGraphicsContextHandle().spriteBatch.DrawString(m_UIFont, s,
                    new Vector2(x, y),
                    context.GetGraphicsContextHandle().currentColor,
                    0, new Vector2(),
                    scale,
                    0, 0);
            context.GetGraphicsContextHandle().PopContext();
        }
        public override Glyph GetGlyph(char c)
        {
            return null;
        }


        public override float MeasureCharAdvance(char c)
        {
            sb.Length = 0;
            sb.Append(c);
            return MeasureStringAdvance(sb);
        }

        public override float MeasureStringAdvance(string s)
        {
            return m_UIFont.MeasureString(s).X * scale;   
        }

        public float MeasureStringAdvance(StringBuilder sb)
        {
            return m_UIFont.MeasureString(sb).X * scale;
        }

        public override Rectangle MeasureCharBoundingBox(char c)
        {
            sb.Length = 0;
            sb.Append(c);

            return MeasureStringBoundingBox(sb);
        }

        public override Rectangle MeasureStringBoundingBox(string s)
        {
            float width = 0;
            float height = 0;

            // Width is summed one character at a time. Height comes from the first character
            // measured while width is still 0. An empty string yields width 4 and height 0.
            foreach (char c in s)
            {
                sb.Length =0;   
                sb.Append(c);

                if (width == 0)
                {
                    height = m_UIFont.MeasureString(sb).Y;
                }

                width += m_UIFont.MeasureString(sb).X;

            }
            int padding = 2;

            // A raw width of 30 gives 30 * 0.67 = 20.1, plus 4 padding, so 24. Starting x at -2
            // widens the box by 2 on each side.
            return new Rectangle(-padding, 0, (int)(width * scale + 2* padding), (int)(height * scale));
        }

        private Rectangle MeasureStringBoundingBox(StringBuilder sb)
        {
            Vector2 size = m_UIFont.MeasureString(sb);
            int padding = 2;

            return new Rectangle(-padding, 0, (int)(size.X * scale + 2 * padding), (int)(size.Y * scale));
        }
        public override float GetAscent()
        {
            if (ascent < 0)
            {
                // Ascent takes 4/5 and descent 1/5 of line height, so together they equal it: a
                // line height of 20 gives 16 and 4.
                ascent = GetLineHeight() * 4 / 5;
            }
            return ascent;
        }     
        
        public override float GetDescent()
        {
            if (descent < 0)
            {
                descent = GetLineHeight() * 1 / 5;
            }

            return descent;
        }
        public override float GetLineHeight()
        {
            return m_UIFont.LineSpacing * scale;
        }

        public override int GetTextureFormat()
        {
            return 96;
        }

        public override int GetBlending()
        {
            return 64;
        }

        public override void SetFallback(IFont fallback)
        {
            m_Fallback = fallback;
        }
        public override IFont GetFallback()
        {
            return m_Fallback;
        }

        public override SpriteFont GetSpriteFont()
        {
            return m_UIFont;
        }
    }
}
