/*
 * Declares a native text input field as property accessors plus focus and orientation control, and
 * provides an implementation that only stores those properties in fields. The factory always
 * builds that implementation. Its orientation and untransformed size come from the platform rather
 * than from the field's own bounds.
 */
using Rectangle = cynovik.layout.Rectangle;
namespace cynovik
{
    /// <summary>
    /// Platform interface to a native text input field.
    /// </summary>
    public abstract class ITextInputView : IView
    {
        public abstract void SetBounds(Rectangle rect);
        public abstract Rectangle GetBounds();
        public abstract void SetPrompt(string prompt);
        public abstract string GetPrompt();
        public abstract void SetText(string text);
        public abstract string GetText();
        public abstract void SetTextColor(Color color);
        public abstract Color GetTextColor();
        public abstract void SetFont(IFont font);
        public abstract IFont GetFont();
        public abstract void SetStyle(TextInputStyle style);
        public abstract TextInputStyle GetStyle();
        public abstract void EnableAutoCorrect(bool enabled);
        public abstract void EnableAutoCapitalization(bool enabled);
        public abstract void Focus();
        public abstract void Unfocus();


        /// <summary>
        /// Every caller gets a WP7TextInput. The listener is kept and returned by GetListener, and
        /// the bounds become the initial value of GetBounds.
        /// </summary>
        public static ITextInputView CreateTextInputView(IEventListener listener, Rectangle bounds)
        {
            return new WP7TextInput(listener, bounds);
        }
    }


    public class WP7TextInput : ITextInputView
    {
        private IEventListener m_Listener;
        private Rectangle m_Bounds;
        /// <summary>
        /// Text and prompt start empty and the colour starts black; the font stays null and the
        /// style keeps its default value until they are set.
        /// </summary>
        private string m_text = "";
        private string m_prompt = "";
        private Color m_textColor = Color.BLACK;
        private IFont m_font;
        private TextInputStyle m_style;

        // Constructors

        public WP7TextInput(IEventListener listener, Rectangle bounds)
        {
            m_Listener = listener;
            m_Bounds = bounds;
        }


        /// <summary>
        /// Stores the rectangle only; within this class, only GetBounds reads it.
        /// </summary>
        public override void SetBounds(Rectangle rect)
        {
            m_Bounds = rect;
        }


        public override Rectangle GetBounds()
        {
            return m_Bounds;
        }


        public override void SetPrompt(string prompt)
        {
            m_prompt = prompt;
        }


        public override string GetPrompt()
        {
            return m_prompt;
        }


        public override void SetText(string text)
        {
            // The value is stored as given, with no validation; null is kept like any other
            // string.
            m_text = text;
        }


        public override string GetText()
        {
            return m_text;
        }


        public override void SetTextColor(Color color)
        {
            m_textColor = color;
        }


        public override Color GetTextColor()
        {
            return m_textColor;
        }


        public override void SetFont(IFont font)
        {
            m_font = font;
        }


        public override IFont GetFont()
        {
            return m_font;
        }


        public override void SetStyle(TextInputStyle style)
        {
            m_style = style;
        }


        public override TextInputStyle GetStyle()
        {
            return m_style;
        }


        public override void EnableAutoCorrect(bool enabled)
        {
        }


        public override void EnableAutoCapitalization(bool enabled)
        {
        }


        public override void Focus()
        {
        }


        public override void Unfocus()
        {
        }



        // IView implementation

        public override int GetUntransformedWidth()
        {
            // Width and height follow the platform's current orientation, so they describe the
            // platform view and not m_Bounds.
            return GetOrientation().GetUntransformedWidth();
        }

        public override int GetUntransformedHeight()
        {
            return GetOrientation().GetUntransformedHeight();
        }


        public override void ClearInput()
        {
        }


        public override Orientation GetOrientation()
        {
            return Platform.GetPlatform().GetOrientation();
        }

        public override bool SetOrientation(Orientation orientation)
        {
            // The orientation is applied to the platform view, not to this field, and true is
            // returned in every case.
            Platform.GetPlatform().SetViewOrientation(orientation);
            return true;
        }

        public override IEventListener GetListener()
        {
            return m_Listener;
        }
    }
}
