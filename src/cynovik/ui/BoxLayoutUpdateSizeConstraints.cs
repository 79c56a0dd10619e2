using cynovik.scene2d;

namespace cynovik.ui {
    // Auxiliary callback class for updating  the box layouts size constraints.
    public struct BoxLayoutUpdateSizeConstraints {
        public Widget m_Widget;
        
        /// <summary>
        /// Height.Stretch is also reset, so the sums in MyFunctionForEach start from zero.
        /// </summary>
        public BoxLayoutUpdateSizeConstraints (Widget w) {
            // Reset width min to 0.
            m_Widget = w;
            m_Widget.sizeConstraints.Height.Min = 0;
            m_Widget.sizeConstraints.Height.Stretch = 0;
            m_Widget.sizeConstraints.Width.Min = 0;
        }
        
        /// <summary>
        /// Widget is a reference type, so copies of this struct all update the same parent.
        /// Example: children with height mins 10 and 20 and width mins 40 and 25 give height 30 and
        /// width 40.
        /// </summary>
        public void MyFunctionForEach(cynovik.scene2d.Node node){
            Widget w = node as Widget;
            if (w != null) {
                // First call update size constraints in the child widget.
                w.UpdateSizeConstraints();
                // Sum height, and calculate max of widths.
                SizeConstraints childFrameSizeConstraints = w.GetFrameConstraints();
                m_Widget.sizeConstraints.Height = m_Widget.sizeConstraints.Height + childFrameSizeConstraints.Height;
                m_Widget.sizeConstraints.Width.Min = System.Math.Max (m_Widget.sizeConstraints.Width.Min, childFrameSizeConstraints.Width.Min);
            }

        }
    }
}
