using cynovik.scene2d;

using Rectangle = cynovik.layout.Rectangle;
namespace cynovik.ui {
    /// <summary>
    /// Stacks a widget's children top to bottom. Height is the major axis and width the minor axis.
    /// </summary>
    public class BoxLayout {
        // Widget being layed out.
        public Widget m_Widget;
        // Bounds that should be available for the widgets frame in the layout direction.
        public Rectangle m_Bounds;
        //Major axis constraints
        public Constraint m_MajorConstraint;
        // Current position along major axis.
        public int m_Major;
        // Current position along minor axis.
        public int m_Minor;
        public float m_StretchUnit;
    
        public BoxLayout (Widget widget, Rectangle bounds) {
            m_MajorConstraint = new Constraint(0,0);
            m_Major = 0;
            m_Minor = 0;
            m_StretchUnit = 0;
            m_Widget = widget;
            m_Bounds = bounds;
        }
        
        public void Layout() {
            // Call Accumulate on all child views.
            m_Widget.ForEach (Accumulate);
            // Divide available space with the amount of stretch.
            if(m_MajorConstraint.Stretch > 0) {
                // Leftover height is shared per stretch unit. For example, height 300, minimum sum
                // 100 and total stretch 4 give 50.
                m_StretchUnit = (m_Bounds.Height - m_MajorConstraint.Min) / m_MajorConstraint.Stretch;
            } else {
                m_StretchUnit = 0;
            }
            // Call Pack on all child views.
            m_Widget.ForEach (Pack);
        }
        
        public void Accumulate(Node node) {
            Widget w = node as Widget;
            if (w != null) {
                SizeConstraints constraints = w.GetFrameConstraints ();
                // Sum up the constraints along the "virtual" major axis, i.e. the frame.
                m_MajorConstraint = m_MajorConstraint + constraints.Height;
            }
        }
        
        public void Pack(Node node) {
            Widget w = node as Widget;
            if (w != null) {
                SizeConstraints sizeConstraints = w.sizeConstraints;
                BorderConstraints borderConstraints = w.borderConstraints;
                SizeConstraints frameConstraints = w.GetFrameConstraints ();
                float minorStretchUnit = 0;
                if (frameConstraints.Width.Stretch > 0) {
                    // Width is stretched per child against the full bounds width, not shared among
                    // children.
                    minorStretchUnit = (m_Bounds.Width - frameConstraints.Width.Min) / frameConstraints.Width.Stretch;
                }
                Rectangle widgetBounds = new Rectangle ();
                // The top border offsets the widget within its slot, growing with the same stretch
                // unit.
                widgetBounds.Top = (int)(m_Bounds.Top + borderConstraints.Top.Min + borderConstraints.Top.Stretch * m_StretchUnit);
                widgetBounds.Height = (int)(sizeConstraints.Height.Min + sizeConstraints.Height.Stretch * m_StretchUnit);
            
                widgetBounds.Left    = (int)(m_Bounds.Left + borderConstraints.Left.Min + borderConstraints.Left.Stretch * minorStretchUnit);
                widgetBounds.Width   = (int)(sizeConstraints.Width.Min + sizeConstraints.Width.Stretch * minorStretchUnit);
                
                w.SetBounds(widgetBounds);
                
                // Advance along major axis.
                m_Bounds.Top += (int)(frameConstraints.Height.Min  + frameConstraints.Height.Stretch * m_StretchUnit);
            }
        }
    }
}
