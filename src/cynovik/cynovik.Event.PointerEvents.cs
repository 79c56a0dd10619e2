/*
 * Defines pointer input events that carry an x, y position and a pointer index on top of a base
 * event's type code and name. Each of the four subclasses fixes its own constant type code and
 * name in its constructor. Clone reads that code back to build a fresh instance of the matching
 * subclass with the same coordinates and pointer.
 */
using System;

namespace cynovik
{
    public class PointerEvent : BaseEvent
    {
        int m_X;
        int m_Y;
        int m_Pointer;

        public int GetX() { return m_X; }
        public int GetY() { return m_Y; }
        public int GetPointer() { return m_Pointer; }

        public PointerEvent(int x, int y, int pointer, int EventType_, string EventName_)
            : base(EventType_, EventName_)
        {
            m_X = x;
            m_Y = y;
            m_Pointer = pointer;
        }

        /// <summary>
        /// Appends the coordinates to the base text. For example, a press at 10,20 with pointer 0
        /// ends in "(x=10, y=20, pointer=0)".
        /// </summary>
        public override String ToString()
        {
            String o = base.ToString();
            return Format_.Format("{0}(x={1}, y={2}, pointer={3})", o, GetX(), GetY(), GetPointer());
        }

        /// <summary>
        /// Picks the subclass by the integer code from GetType, so a code that matches none of the
        /// four constants yields null rather than a copy.
        /// </summary>
        public override Event Clone()
        {
            switch (GetType())
            {
                case PointerPressEvent.Type_: return new PointerPressEvent(m_X, m_Y, m_Pointer);
                case PointerReleaseEvent.Type_: return new PointerReleaseEvent(m_X, m_Y, m_Pointer);
                case PointerMoveEvent.Type_: return new PointerMoveEvent(m_X, m_Y, m_Pointer);
                case PointerCancelEvent.Type_: return new PointerCancelEvent(m_X, m_Y, m_Pointer);
            }
            return null;
        }
    };
    public class PointerPressEvent : PointerEvent
    {
        /// <summary>
        /// The type codes are press 1, move 2, release 3 and cancel 4. They must stay distinct,
        /// because Clone switches on them.
        /// </summary>
        public const int Type_ = 1;

        public PointerPressEvent(int x, int y, int pointer)
            : base(x, y, pointer, PointerPressEvent.Type_, "PointerPressEvent")
        { }
    };
    public class PointerReleaseEvent : PointerEvent
    {
        public const int Type_ = 3;

        public PointerReleaseEvent(int x, int y, int pointer)
            : base(x, y, pointer, PointerReleaseEvent.Type_, "PointerReleaseEvent")
        { }
    };
    public class PointerMoveEvent : PointerEvent
    {
        public const int Type_ = 2;

        public PointerMoveEvent(int x, int y, int pointer)
            : base(x, y, pointer, PointerMoveEvent.Type_, "PointerMoveEvent")
        { }
    };
    public class PointerCancelEvent : PointerEvent
    {
        public const int Type_ = 4;

        public PointerCancelEvent(int x, int y, int pointer)
            : base(x, y, pointer, PointerCancelEvent.Type_, "PointerCancelEvent")
        { }
    };
}
