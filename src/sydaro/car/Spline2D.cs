using System.Collections.Generic;
using Vectormath.Aos;

namespace sydaro.car
{
    // A curve through points sorted by x (friction and steering curves), read by linear interpolation
    // and held flat past its ends
    public class Spline2D
    {
        public Spline2D(List<Vector2> points)
        {
            // The points are copied so that sorting never reorders the caller's list.
            m_Points = new List<Vector2>(points);
            m_Points.Sort((a, b) => a.mX.CompareTo(b.mX));
        }

        public float GetYValueAt(float x)
        {
            if (m_Points.Count == 0)
            {
                return 0.0f;
            }
            if (x <= m_Points[0].mX)
            {
                return m_Points[0].mY;
            }
            for (int i = 1; i < m_Points.Count; ++i)
            {
                Vector2 after = m_Points[i];
                if (x <= after.mX)
                {
                    Vector2 before = m_Points[i - 1];
                    // Earlier checks guarantee before.mX < x <= after.mX, so duplicate x values
                    // never divide by zero. With (0,0) and (10,1), x = 2.5 gives 0.25.
                    float t = (x - before.mX) / (after.mX - before.mX);
                    return before.mY + (after.mY - before.mY) * t;
                }
            }
            return m_Points[m_Points.Count - 1].mY;
        }

        public Vector2 GetMaxYNode()
        {
            // This needs at least one point; unlike GetYValueAt, an empty curve is not handled
            // here. When values tie, the first point is kept.
            Vector2 max = m_Points[0];
            foreach (Vector2 point in m_Points)
            {
                if (point.mY > max.mY)
                {
                    max = point;
                }
            }
            return max;
        }

        private List<Vector2> m_Points;
    }
}
