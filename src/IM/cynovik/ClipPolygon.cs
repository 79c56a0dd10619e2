using System;
using System.Collections.Generic;
using Vectormath.Aos;

namespace cynovik
{
    struct Edge
    {
        Vector2 m_P1;
        Vector2 m_P2;
        Vector2 m_Normal;

        public Edge(Vector2 p1, Vector2 p2)
        {
            m_P1 = p1;
            m_P2 = p2;
            m_Normal = Vector2.cross(p2 - p1);
        }

        public bool IsInside(Vector4 v)
        {
            return Vector2.dot(m_Normal, new Vector2(v.mX, v.mY) - m_P1) < 0.0f;
        }

        public ClipPolygon.Vertex Intersect(ClipPolygon.Vertex v1, ClipPolygon.Vertex v2)
        {
            Vector4 v1Position = v1.GetPosition();
            Vector4 vPosition = v2.GetPosition();
            Vector2 eP1 = m_P1;
            Vector2 eP2 = m_P2;
            float A = (eP2.mX - eP1.mX)*(v1Position.mY - eP1.mY) - (eP2.mY - eP1.mY)*(v1Position.mX - eP1.mX);
            float B = (eP2.mY - eP1.mY)*(vPosition.mX - v1Position.mX) - (eP2.mX - eP1.mX)*(vPosition.mY - v1Position.mY);
            float t = A/B;
            return v1 + (v2 - v1)*t;
        }

        public static void ClipEdge(List<ClipPolygon.Vertex> input, List<ClipPolygon.Vertex> output, Edge edge)
        {
            output.Clear();
            if (input.Count < 3)
            {
                return;
            }
            ClipPolygon.Vertex curPoint = input[input.Count - 1];
            foreach (ClipPolygon.Vertex v in input)
            {
                bool lastInside = edge.IsInside(curPoint.GetPosition());
                if (edge.IsInside(v.GetPosition()))
                {
                    if (!lastInside)
                    {
                        output.Add(edge.Intersect(curPoint, v));
                    }
                    output.Add(v);
                }
                else if (lastInside)
                {
                    output.Add(edge.Intersect(curPoint, v));
                }
                curPoint = v;
            }
        }
    }
}
