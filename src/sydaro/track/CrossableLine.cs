/*
 * Pairs a track position component with a line kind (start, finish or lap) and hands both back
 * through getters; the two values are set once in the constructor and have no setters.
 */
using cynovik.componentsold;
using cynovik.app;

namespace sydaro.track
{
    public class CrossableLine
    {
        /// <summary>
        /// The kind of line, fixed at construction and returned unchanged by GetLineType.
        /// </summary>
        public enum LineType
        {
            StartLine,
            FinishLine,
            LapLine,
        };

        private LineType m_LineType;
        private TrackFixedPositionComponent m_LinePosition;

        public CrossableLine(TrackFixedPositionComponent linePosition, LineType lineType)
        {
            m_LineType = lineType;
            
            m_LinePosition = linePosition;

        
        }

        public TrackFixedPositionComponent GetLinePosition()
        {
            return m_LinePosition;
        }

        public LineType GetLineType()
        {
            return m_LineType;
        }
    }
}
