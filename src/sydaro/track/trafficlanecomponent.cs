/*
 * Models a traffic lane as an ordered list of nodes, each with a spline distance and a lateral
 * offset, linked to the lanes before and after it. Deserialize builds the nodes from "Nodes" and
 * resolves neighbour lanes through the scene lookup by their "path". GetLateralOffset uses the
 * first and last nodes as the lane's bounds and clamps outside them. Inside, it interpolates
 * between the consecutive pair that brackets the distance, which relies on the nodes being in
 * increasing distance order.
 */
using cynovik.componentsold;
using cynovik.serialization;
using System.Collections.Generic;
using cynovik.componentsold.transforms;
using Vectormath.Aos;
using sydaro.debug;

namespace sydaro.track
{
    public class TrafficLaneComponent : Component 
    {
        public TrafficLaneComponent() 
        {
            m_Nodes = new List<TrafficLaneNode>();
            m_NextTrafficLanes = new List<TrafficLaneComponent>();
            m_PrevTrafficLanes = new List<TrafficLaneComponent>();
        }

        public static ComponentType Type()
        {
            return result;
        }
        public static Component Create()
        {
            return new TrafficLaneComponent();
        }
        public static void Deserialize(Component component, Object object_, SceneDeserializer sceneDeserializer)
        {
            TrafficLaneComponent trafficLaneComponent = component as TrafficLaneComponent;
            {
                // Nodes are kept in file order; the lookups below treat index 0 as the start and
                // the last index as the end.
                Array nodes = object_.GetArray("Nodes");
                for(int nodeCount = 0; nodeCount < nodes.Size(); ++nodeCount)
                {
                    TrafficLaneNode trafficLaneNode = new TrafficLaneNode(nodes.GetObject(nodeCount));
                    trafficLaneComponent.m_Nodes.Add(trafficLaneNode);
                }
            }
            {
                Array lane = object_.GetArray("NextTrafficLanes");
                DeserializeTrafficLanes(sceneDeserializer, trafficLaneComponent.m_NextTrafficLanes, lane);
            }
            {
                Array lane = object_.GetArray("PrevTrafficLanes");
                DeserializeTrafficLanes(sceneDeserializer, trafficLaneComponent.m_PrevTrafficLanes, lane);
            }
        }
        public static void DeserializeTrafficLanes(ISceneLookup lookup, List<TrafficLaneComponent> trafficLaneCollection, Array laneArray)
        {
            for (int laneCount = 0; laneCount < laneArray.Size(); ++laneCount)
            {
                // Neighbours are found by "path" with the lane type. An unresolved or mismatched
                // entry is still added, as null.
                TrafficLaneComponent trafficLaneComponent = lookup.FindComponent(laneArray.GetObject(laneCount).GetString("path"), TrafficLaneComponent.Type()) as TrafficLaneComponent;
                trafficLaneCollection.Add(trafficLaneComponent);
            }
        }

        public override ComponentType GetType()
        {
            return result;
        }
        /// <summary>
        /// Below the start, the first node's offset is returned; past the end, the last node's.
        /// With an empty list both bounds are 0, and a negative distance then indexes an empty
        /// list, which throws.
        /// </summary>
        public float GetLateralOffset( float splineDistance) 
        {
            if (splineDistance < GetStartDistance() || splineDistance > GetEndDistance())
            {	//check bounds, return corresponing offset at bounds
                if (splineDistance < GetStartDistance())
                {	//less than start
                    return m_Nodes[0].GetLateralOffset();	//return first node's
                }
                else if (splineDistance > GetEndDistance())
                {	//greater than end
                    return m_Nodes[m_Nodes.Count - 1].GetLateralOffset();	//return last node's
                }
            }
            //are inside bounds
            for (int nodeCount = 0; nodeCount < m_Nodes.Count - 1; ++nodeCount)
            {
                TrafficLaneNode startNode = m_Nodes[nodeCount];
                TrafficLaneNode endNode = m_Nodes[nodeCount + 1];
                if (splineDistance >= startNode.GetSplineDistance() && splineDistance <= endNode.GetSplineDistance())
                {	//node's in this node's range
                    // With nodes at 0 (offset 2) and 10 (offset 4), a distance of 2.5 gives t =
                    // 0.25 between offsets 2 and 4.
                    float t = (splineDistance - startNode.GetSplineDistance()) / (endNode.GetSplineDistance() - startNode.GetSplineDistance()); //calculate t by doing: (point - start) / (end - start)
                    return (general.math.MathUtilities.Lerp(t, startNode.GetLateralOffset(), endNode.GetLateralOffset()));
                }
            }
            // Reached when no consecutive pair brackets the distance, for example with one node or
            // none, where the loop has no pairs to check.
            return 0.0f;
        }
        public List<TrafficLaneComponent> GetNextTrafficLanes()
        {
            return m_NextTrafficLanes;
        }
        public List<TrafficLaneComponent> GetPrevTrafficLanes()
        {
            return m_PrevTrafficLanes;
        }
        public float GetEndDistance()
        {
            // Both bounds come from the end nodes and read 0 when there are no nodes.
            if( m_Nodes.Count > 0 )
            {
                return m_Nodes[m_Nodes.Count - 1].GetSplineDistance();
            }
            return 0.0f;
        }
        public float GetStartDistance() 
        {
            if(m_Nodes.Count > 0)
            {
                return m_Nodes[0].GetSplineDistance();
            }
            return 0.0f;
        }
        private List<TrafficLaneComponent> m_PrevTrafficLanes;
        private List<TrafficLaneComponent> m_NextTrafficLanes;
        private List<TrafficLaneNode> m_Nodes;

        private static ComponentType result = new ComponentType("TrafficLaneComponent", Component.Type(), Create, Deserialize);
    }
}
