/*
 * Builds a flat list of per-spline-node speed entries for a path and gives each entry a target
 * speed from the car's stats calculator. ComputeOptimalSpeeds lays out the path's spline nodes in
 * m_Nodes in driving order, with each entry starting at the car's top speed. It then lowers the
 * entries on corners to the calculator's corner limit, and later passes read neighbouring entries
 * with wrap-around indexing. The list is cleared at the start of every call, so entries from an
 * earlier path are dropped.
 */
using System;
using System.Collections.Generic;

using sydaro.car;
using sydaro.track;

namespace sydaro.car
{
    public class RacingLineInfo
    {
        private CarStatsCalculator m_CarStatsCalculator;
        private sydaro.track.TrackComponent m_TrackComponent;
        /// <summary>
        /// Holds one entry per spline node of the last path passed to ComputeOptimalSpeeds. The
        /// spline nodes of each path node are placed one after another in the order they were
        /// visited.
        /// </summary>
        private List<RacingLineInfoNode> m_Nodes;

        public RacingLineInfo(CarStatsCalculator carStatsCalculator, sydaro.track.TrackComponent trackComponent)
        {
            m_CarStatsCalculator = carStatsCalculator;
            m_TrackComponent = trackComponent;
            m_Nodes = new List<RacingLineInfoNode>();
        }

        /// <summary>
        /// With reverseOrder set, both the path nodes and each spline's own nodes are walked from
        /// the end, so the list is the exact reverse of the forward one. For example, path nodes
        /// A(a1,a2) and B(b1) give a1,a2,b1 forward and b1,a2,a1 reversed.
        /// </summary>
        public void ComputeOptimalSpeeds(PathComponent pathComponent, bool reverseOrder)
        {
            m_Nodes.Clear();


            List<PathNodeComponent> pathNodes = pathComponent.GetNodes();


            for (int i = 0; i < pathNodes.Count; i++)
            {
                PathNodeComponent node;

                if (reverseOrder == false)
                {
                    node = pathNodes[i];
                }
                else
                {
                    node = pathNodes[pathNodes.Count - i - 1];
                }

                TrackSplineComponent spline = node.GetSpline();
                LoadedSplineNode[] splineNodes = spline.GetNodes();


                for (int s = 0; s < splineNodes.Length; s++)
                {
                    TrackSplineNode splineNode;

                    if (reverseOrder == false)
                    {
                        splineNode = splineNodes[s].m_Node;
                    }
                    else
                    {
                        splineNode = splineNodes[splineNodes.Length - s - 1].m_Node;
                    }

                    float maxSpeed = m_CarStatsCalculator.GetMaxSpeed();


                    m_Nodes.Add(new RacingLineInfoNode(splineNode, maxSpeed));
                }
            }


            // Set corner speed
            for (int i = 0; i < m_Nodes.Count; i++)
            {
                RacingLineInfoNode node = m_Nodes[i];

                float cornerRadius = node.GetSplineNode().GetCornerRadius();

                // A corner radius of exactly zero counts as a straight, and the entry is set back
                // to top speed. Any other radius is capped at the calculator's corner speed, which
                // can only lower the value because every entry started at GetMaxSpeed.
                if (cornerRadius != 0.0f)
                {
                    float speed = m_CarStatsCalculator.GetMaximumSpeedOnCorner(cornerRadius);


                    node.SetSpeed(Math.Min(node.GetSpeed(), speed));
                }
                else
                {
                    node.SetSpeed(m_CarStatsCalculator.GetMaxSpeed());
                }
            }



            int iteration = 0;

            bool somethingChanged;
            do
            {
                somethingChanged = false;


                for (int i = 0; i < m_Nodes.Count; i++)
                {
                    RacingLineInfoNode node = m_Nodes[i];

                    // Wraps to the previous entry: with 10 entries, i = 0 reads entry 9 and i = 3
                    // reads entry 2. Adding Count before the modulo keeps the operand from going
                    // negative. An empty list never reaches this line because the loop body is
                    // skipped.
                    int nextIndex = (i - 1 + m_Nodes.Count) % m_Nodes.Count;

                    RacingLineInfoNode nextNode = m_Nodes[nextIndex];



                    float cornerRadius = nextNode.GetSplineNode().GetCornerRadius();
                    float nodeLength = nextNode.GetSplineNode().GetLength();
                    float speed = nextNode.GetSpeed();


                    // Get expected speed
                    float expectedSpeed = m_CarStatsCalculator.ExpectedSpeed(cornerRadius, nodeLength, speed);

                    float speedDiff = node.GetSpeed() - expectedSpeed;


                }

                for (int i = 0; i < m_Nodes.Count; i++)
                {
                    RacingLineInfoNode node = m_Nodes[i];

                    // Wraps to the following entry: with 10 entries, i = 9 reads entry 0.
                    int nextIndex = (i + 1 + m_Nodes.Count) % m_Nodes.Count;

                    RacingLineInfoNode nextNode = m_Nodes[nextIndex];


                    float nodeLength = nextNode.GetSplineNode().GetLength();
                    float speed = nextNode.GetSpeed();


                    // Get expected speed
                    float expectedSpeedDiff = m_CarStatsCalculator.RequiredStartSpeed(nodeLength, speed);

                    float diff = node.GetSpeed();
                }

                iteration++;
            } while (somethingChanged == true);

            for (int i = 0; i < m_Nodes.Count; i++)
            {
                RacingLineInfoNode node = m_Nodes[i];

                TrackSplineNode splineNode = node.GetSplineNode();



            }
        }
    }
}
