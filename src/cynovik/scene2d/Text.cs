/*
 * 2D scene primitive that draws a string at a position with a font and an alignment. Each property
 * sits in a MyHolder; setters go through SetKeyframeValue and getters read the holder's target.
 * Position is held as double and cast to float wherever it is read. OnPrepare has the glyph buffer
 * prepare the string's characters ahead of OnDraw; both steps are skipped while the primitive is
 * hidden.
 */
using cynovik.layout;

namespace cynovik.scene2d
{
    public class Text: cynovik.scene2d.Primitive
    {
        public Text(IFont font, string str, float x, float y, TextAlignment alignment)
        {
            // The constructor fills the holders directly rather than through SetKeyframeValue.
            m_Font = new MyHolder<IFont>(font);
            m_Text = new MyHolder<string>(str);
            m_X = new MyHolder<double>(x);
            m_Y = new MyHolder<double>(y);
            m_Alignment = new MyHolder<TextAlignment>(alignment);
        }

        public void SetFont(IFont font)
        {
            SetKeyframeValue(m_Font, font);
        }
        public IFont GetFont()
        {
            return m_Font.target;
        }

        public void SetText(string str)
        {
            SetKeyframeValue(m_Text, str);
        }
        public string GetText()
        {
            return m_Text.target;
        }

        public void SetTextAlignment(TextAlignment alignment)
        {
            SetKeyframeValue(m_Alignment, alignment);
        }
        public TextAlignment GetTextAlignment()
        {
            return m_Alignment.target;
        }

        public void SetPosition(float x, float y)
        {
            // x and y are set as two separate keyframe values.
            SetKeyframeValue(m_X, x);
            SetKeyframeValue(m_Y, y);
        }

        public float GetX()
        {
            return (float) m_X.target;
        }
        public float GetY()
        {
            return (float) m_Y.target;
        }

        public int GetContentWidth()
        {
            // The measured glyph width is truncated to int, so 12.9 pixels becomes 12.
            return (int) STextLayout.GetGlyphsWidth(m_Text.target, m_Font.target);
        }
        public int GetContentHeight()
        {
            // Height is one line of the font whatever the string holds, so multi-line text is not
            // accounted for here.
            return (int) m_Font.target.GetLineHeight();
        }

        public override void OnPrepare(SpriteGraphics sg)
        {
            if (!GetVisible())
                return;
            sg.GetGlyphBuffer().PrepareCharactersInString(m_Font.target, m_Text.target);
        }

        public override void OnDraw(SpriteGraphics sg)
        {
            if (!GetVisible())
                return;

            // The shared primitive attributes are applied first, then the font is set before
            // drawing.
            ApplyPrimitiveAttributes(sg);
            sg.SetFont(m_Font.target);
            sg.DrawString(m_Text.target, (float) m_X.target, (float) m_Y.target, m_Alignment.target);
        }

        private MyHolder<IFont> m_Font;
        private MyHolder<string> m_Text;
        private MyHolder<double> m_X;
        private MyHolder<double> m_Y;
        private MyHolder<TextAlignment> m_Alignment;
    }
}
