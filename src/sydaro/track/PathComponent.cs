/*
 * Represents one track path loaded from scene data. A path holds ordered path nodes, each with a
 * spline that covers a span of path distance, plus start and end distances on its own path. It
 * also holds the main-path distances where it leaves and rejoins, and the parent paths at each
 * end. A path with no start parent is the main path. Queries first check whether a distance falls
 * inside this path and search its nodes. If it does not, they recurse into the start or end parent
 * and convert the distance on the way. Lighting is interpolated between ambient lighting nodes by
 * main-path distance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;

using Vectormath.Aos;

using cynovik.componentsold;
using cynovik.math;
using sydaro.lighting;

namespace sydaro.track
{
    public class PathComponent : Component
    {
        public static ComponentType Type() { return s_Type; }
        public static Component Create() { return new PathComponent(); }
        /// <summary>
        /// Deserialize callback registered in s_Type; it casts the created component and hands the
        /// object to LoadData.
        /// </summary>
        public static void Deserialize(Component component, cynovik.serialization.Object object_, SceneDeserializer sceneDeserializer)
        {
            PathComponent pathC = (PathComponent)component;
            pathC.LoadData(sceneDeserializer, object_);
        }

        /// <summary>
        /// Appends to the lists created in the constructor without clearing them first. Path nodes
        /// keep their array order, which matters because the node searches return the first node
        /// whose span covers a distance.
        /// </summary>
        public override void LoadData(ISceneLookup lookup, cynovik.serialization.Object object_)
        {
            ////////////////////////////////////////////////////////////////
            // get nodes 
            cynovik.serialization.Array pathNodesArray = object_.GetArray("PathNodesArray");
            int pathNodesIndex;
            for (pathNodesIndex = 0; pathNodesIndex < pathNodesArray.Size(); pathNodesIndex++)
            {
                string pathNodePath = pathNodesArray.GetObject(pathNodesIndex).GetString("path");
                PathNodeComponent pathNodeC = lookup.FindComponent(pathNodePath, PathNodeComponent.Type()) as PathNodeComponent;
                m_Nodes.Add(pathNodeC);
            }

            ////////////////////////////////////////////////////////////////
            // get distances
            m_StartDistance = object_.GetFloat("StartDistance");
            m_EndDistance = object_.GetFloat("EndDistance");
            m_StartMainPathDistance = object_.GetFloat("StartMainPathDistance");
            m_EndMainPathDistance = object_.GetFloat("EndMainPathDistance");
            cynovik.serialization.Object startParentObject = object_.GetObject("StartParent");
            string startParentPath = startParentObject.GetString("path");
            // A null start parent makes this the main path for IsMainPath, GetMainPath and every
            // recursive query below.
            m_StartParent = lookup.FindComponent(startParentPath, PathComponent.Type()) as PathComponent;
            cynovik.serialization.Object endParentObject = object_.GetObject("EndParent");
            string endParentPath = endParentObject.GetString("path");
            m_EndParent = lookup.FindComponent(endParentPath, PathComponent.Type()) as PathComponent;

            // get lighting attributes
            cynovik.serialization.Array lightNodesArray = object_.GetArray("LightNodes");
            for(int i=0; i<lightNodesArray.Size(); ++i)
            {
                // Light nodes that do not resolve are skipped. The pair search in
                // CalculateLightingPointInfo expects the remaining nodes in ascending main-path
                // distance.
                AmbientLightingNodeComponent ambLightNodeC = lookup.FindComponent<AmbientLightingNodeComponent>(lightNodesArray.GetObject(i));
                if (ambLightNodeC != null)
                    m_LightNodes.Add(ambLightNodeC);
            }
            m_StartParentLightNode = lookup.FindComponent<AmbientLightingNodeComponent>(object_.GetObject("StartParentLightNode"));
            m_EndParentLightNode = lookup.FindComponent<AmbientLightingNodeComponent>(object_.GetObject("EndParentLightNode"));
        }

        public PathComponent()
        {
            m_Nodes = new List<PathNodeComponent>();
            m_LightNodes = new List<AmbientLightingNodeComponent>();
        }

        /// <summary>
        /// Returns the shared static type descriptor instead of a per-instance value.
        /// </summary>
        public override ComponentType GetType()
        {
            return PathComponent.s_Type;
        }

        public void ApplyEnvironmentVariantToLightNodes(string environmentVariantFilename)
        {
            foreach (AmbientLightingNodeComponent ambLightNode in m_LightNodes)
            {
                ambLightNode.ApplyEnvironmentVariant(environmentVariantFilename);
            }
        }

        public List<PathNodeComponent> GetNodes() { return m_Nodes; }

        public bool IsMainPath() { return m_StartParent == null; }

        /// <summary>
        /// Follows start parents until it reaches the path that has none.
        /// </summary>
        public PathComponent GetMainPath()
        {
            if (m_StartParent == null)
                return this;
            return m_StartParent.GetMainPath();
        }

        /// <summary>
        /// Measured in this path's own distance units, not main-path units.
        /// </summary>
        public float GetLength() { return m_EndDistance - m_StartDistance; }
        public float GetStartDistance() { return m_StartDistance; }
        public float GetEndDistance() { return m_EndDistance; }
        public float GetStartMainPathDistance() { return m_StartMainPathDistance; }
        public float GetEndMainPathDistance() { return m_EndMainPathDistance; }
        public PathComponent GetStartParent() { return m_StartParent; }
        public PathComponent GetEndParent() { return m_EndParent; }

        /// <summary>
        /// Counts from pathDistance back to this path's start, plus the parent's distance back to
        /// its own start from the point where this branch leaves it. For example, with a start of
        /// 10 and a pathDistance of 25, this path contributes 15. A distance before the start
        /// contributes 0.
        /// </summary>
        public float GetTrackDistanceToStart(float pathDistance)
        {
            float distance = 0.0f;
            if(pathDistance > m_StartDistance)
                distance += pathDistance - m_StartDistance;
            if(m_StartParent != null)
                distance += m_StartParent.GetTrackDistanceToStart(m_StartParent.MapMainPathToCurrentPath(m_StartMainPathDistance));
            return distance;
        }

        /// <summary>
        /// Mirror of GetTrackDistanceToStart: counts forward to this path's end, then adds the end
        /// parent's remaining distance from the rejoin point.
        /// </summary>
        public float GetTrackDistanceToEnd(float pathDistance)
        {
            float distance = 0.0f;
            if(pathDistance < m_EndDistance)
                distance += m_EndDistance - pathDistance;
            if(m_EndParent != null)
                distance += m_EndParent.GetTrackDistanceToEnd(m_EndParent.MapMainPathToCurrentPath(m_EndMainPathDistance));
            return distance;
        }

        /// <summary>
        /// The main path returns only its own length; a branch adds the parent track before it and
        /// after it.
        /// </summary>
        public float GetTotalTrackDistance()
        {
            if(m_StartParent == null)
                return GetLength();
            float distance = GetLength();
            if (m_StartParent != null)
                distance += m_StartParent.GetTrackDistanceToStart(m_StartMainPathDistance);
            if (m_EndParent != null)
                distance += m_EndParent.GetTrackDistanceToEnd(m_EndMainPathDistance);
            return distance;
        }

        /// <summary>
        /// Node spans are inclusive at both ends, so a distance on a shared boundary goes to the
        /// earlier node. A distance before the start is passed unchanged to the start parent.
        /// Overshoot past the end is added to the rejoin point in end-parent coordinates. For
        /// example, with an end of 100, a rejoin point of 340 on the parent and a distance of 105,
        /// the parent receives 345.
        /// </summary>
        public TrackPieceComponent GetNearestTrackPiece(float pathDistance)
        {
            if(m_StartParent == null || (pathDistance > m_StartDistance && pathDistance < m_EndDistance))
            {
                foreach(PathNodeComponent node in m_Nodes)
                {
                    if(node.GetSpline().GetPathStartDistance() <= pathDistance && node.GetSpline().GetPathStartDistance() + node.GetSpline().GetLength() >= pathDistance)
                    {
                        return node.GetTrackPiece();
                    }
                }
            }
            if(pathDistance < m_StartDistance && m_StartParent != null)
            {
                return m_StartParent.GetNearestTrackPiece(pathDistance);
            }
            else if(pathDistance > m_EndDistance && m_EndParent != null)
            {
                float newMainPathDistance = m_EndParent.MapMainPathToCurrentPath(m_EndMainPathDistance) + (pathDistance - m_EndDistance);
                return m_EndParent.GetNearestTrackPiece(newMainPathDistance);
            }
            // The assert fires only in debug builds; other builds fall through and return null.
            Debug.Assert(false, "Never Executed");
            return null;
        }

        /// <summary>
        /// Unlike GetNearestTrackPiece, this never searches the parents, so distances outside this
        /// path's range return null.
        /// </summary>
        public PathNodeComponent GetNearestPathNode(float pathDistance)
        {
            if (m_StartParent == null || (pathDistance > m_StartDistance && pathDistance < m_EndDistance))
            {
                foreach (PathNodeComponent node in m_Nodes)
                {
                    if (node.GetSpline().GetPathStartDistance() <= pathDistance && node.GetSpline().GetPathStartDistance() + node.GetSpline().GetLength() >= pathDistance)
                    {
                        return node;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Compares references across this path's own nodes only.
        /// </summary>
        public bool ContainsTrackPiece(TrackPieceComponent trackPiece)
        {
            foreach (PathNodeComponent node in m_Nodes)
                if (node.GetTrackPiece() == trackPiece)
                    return true;
            return false;
        }

        /// <summary>
        /// Works on a copy, so the caller's coordinate is not changed by the SetDistance calls
        /// below. On a looped main path, the distance is wrapped into [start, end]. For example,
        /// with a range of 0 to 500, a distance of 1230 becomes 730 and then 230.
        /// </summary>
        public TrackSplinePointInfo GetSplinePointInfo(TrackSplineCoordinate splineCoord0)
        {
            TrackSplineCoordinate splineCoord = new TrackSplineCoordinate(splineCoord0);
            float pathDistance = splineCoord.GetDistance();
            if (m_StartParent == null && IsLooped())
            {
                // normalise the distance
                while (pathDistance < m_StartDistance)
                    pathDistance += m_EndDistance - m_StartDistance;
                while (m_EndDistance < pathDistance)
                    pathDistance -= m_EndDistance - m_StartDistance;
            }

            if (pathDistance >= m_StartDistance && pathDistance <= m_EndDistance)
            {
                foreach(PathNodeComponent node in m_Nodes)
                {
                    if(node.GetSpline().GetPathStartDistance() <= pathDistance && node.GetSpline().GetPathStartDistance() + node.GetSpline().GetLength() >= pathDistance)
                    {
                        // Converts the path distance into a distance along the covering node's
                        // spline, clamped to that spline's length.
                        splineCoord.SetDistance(cynovik.math.math.clamp(pathDistance - node.GetSpline().GetPathStartDistance(), 0.0f, node.GetSpline().GetLength()));
                        TrackSplinePointInfo splinePointInfo = node.GetSpline().CalculateSplineInfo(splineCoord);
                        return splinePointInfo;
                    }
                }
               
            }
            if (pathDistance < m_StartDistance && m_StartParent != null)
            {
                // The copy still holds the unwrapped distance it was given, and the start parent
                // resolves it in its own coordinates.
                return m_StartParent.GetSplinePointInfo(splineCoord);
            }
            else if (pathDistance > m_EndDistance && m_EndParent != null)
            {
                float newPathDistance = m_EndParent.MapMainPathToCurrentPath(m_EndMainPathDistance) + (pathDistance - m_EndDistance);
                splineCoord.SetDistance(newPathDistance);
                return m_EndParent.GetSplinePointInfo(splineCoord);
            }

            // should never happen
            Vector3 nullVec = new Vector3(0.0f, 0.0f, 0.0f);
			// A zeroed result is returned when no node or parent covers the distance.
			return new TrackSplinePointInfo(new TrackSplineCoordinate(0.0f, 0.0f), nullVec, nullVec, nullVec, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f);
        }

        /// <summary>
        /// Inside the range, the position maps linearly onto the main-path span between the leave
        /// and rejoin points. For example, with a path range of 0 to 50 and a main span of 200 to
        /// 300, 20 gives a fraction of 0.4 and maps to 240. The main path maps to itself.
        /// </summary>
        public float MapCurrentPathToMainPath(float currentPathDistance)
        {
            if (m_StartParent == null)
                return currentPathDistance;

            if (currentPathDistance >= m_StartDistance && currentPathDistance <= m_EndDistance)
            {
                float frac = (currentPathDistance - m_StartDistance) / (m_EndDistance - m_StartDistance);
                return frac * (m_EndMainPathDistance - m_StartMainPathDistance) + m_StartMainPathDistance;
            }

            if (currentPathDistance < m_StartDistance)
                return m_StartParent.MapCurrentPathToMainPath(currentPathDistance);
            else if (currentPathDistance > m_EndDistance && m_EndParent != null)
            {
                float newCurrentPathDistance = m_EndParent.MapMainPathToCurrentPath(m_EndMainPathDistance) + (currentPathDistance - m_EndDistance);
                return m_EndParent.MapCurrentPathToMainPath(newCurrentPathDistance);
            }

            // Reached when the distance is past the end and there is no end parent.
            return 0.0f;
        }

        /// <summary>
        /// Inverse of the linear mapping above, so 240 maps back to 20 in that example. A path that
        /// lacks either parent returns the distance unchanged.
        /// </summary>
        public float MapMainPathToCurrentPath(float mainPathDistance)
        {
            if (m_StartParent == null || m_EndParent == null)
                return mainPathDistance;

            if (mainPathDistance >= m_StartMainPathDistance && mainPathDistance <= m_EndMainPathDistance)
            {
                float frac = (mainPathDistance - m_StartMainPathDistance) / (m_EndMainPathDistance - m_StartMainPathDistance);
                return frac * (m_EndDistance - m_StartDistance) + m_StartDistance;
            }

            if (mainPathDistance < m_StartMainPathDistance)
                return m_StartParent.MapCurrentPathToMainPath(mainPathDistance);
            else if (mainPathDistance > m_EndMainPathDistance)
                return m_EndParent.MapCurrentPathToMainPath(mainPathDistance);

            return 0.0f;
        }

        /// <summary>
        /// A path counts as looped when its last node links on to another node and it lacks at
        /// least one parent. An empty path is never looped.
        /// </summary>
        public bool IsLooped() 
        {
            if (m_Nodes.Count == 0)
                return false;
            return  m_Nodes[m_Nodes.Count-1].GetNextNodeInPath() != null &&
                    (m_StartParent == null || m_EndParent == null); 
        }

        /// <summary>
        /// On a looped path, the distance is also measured once around the seam in each direction,
        /// and the shorter value wins. For example, with a length of 100, going from 95 to 5
        /// measures 90 directly but 10 across the seam.
        /// </summary>
        public float GetAbsoluteDistance(float from, float to)
        {
            float absDist = Math.Abs(to - from);
            if(IsLooped())
            {
                if (Math.Abs(to + GetLength() - from) < absDist)
                    absDist = Math.Abs(to + GetLength() - from);
                else if (Math.Abs(to - (from + GetLength())) < absDist)
                    absDist = Math.Abs(to - (from + GetLength()));
            }

            return absDist;
        }

        /// <summary>
        /// Same choice as GetAbsoluteDistance, but the sign is kept. Going from 95 to 5 gives +10,
        /// and going from 5 to 95 gives -10.
        /// </summary>
        public float GetSignedDistance(float from, float to)
        {
            float signedDist = to - from;
            if (IsLooped())
            {
                if (Math.Abs(to + GetLength() - from) < Math.Abs(signedDist))
                    signedDist = to + GetLength() - from;
                else if (Math.Abs(to - (from + GetLength())) < Math.Abs(signedDist))
                    signedDist = to - (from + GetLength());
            }
            return signedDist;
        }

        /// <summary>
        /// Wraps the distance into [start, end] by whole lengths without checking IsLooped.
        /// </summary>
        public float GetNormalisedDistance(float distance)
        {
            while (distance < m_StartDistance)
                distance += m_EndDistance - m_StartDistance;
            while (m_EndDistance < distance)
                distance -= m_EndDistance - m_StartDistance;
            return distance;
        }

        //////////////////////////////////////////////////////////////////////
        /// lighting attributes

        public AmbientLightingPointInfo CalculateLightingPointInfo(float mainPathDistance)
        {
            return CalculateLightingPointInfo(mainPathDistance, false);
        }
        /// <summary>
        /// Distances outside this branch's main-path span are handed to the parent path that covers
        /// them. Inside it, the method finds the pair of light nodes around the distance and
        /// interpolates between them.
        /// </summary>
        public AmbientLightingPointInfo CalculateLightingPointInfo(float mainPathDistance, bool loggingEnabled)
        {
            if (m_StartParent != null && mainPathDistance < m_StartMainPathDistance)
				return m_StartParent.CalculateLightingPointInfo(mainPathDistance, loggingEnabled);
			else if (m_EndParent != null && mainPathDistance > m_EndMainPathDistance)
				return m_EndParent.CalculateLightingPointInfo(mainPathDistance, loggingEnabled);

			AmbientLightingNodeComponent startNode = null;
			AmbientLightingNodeComponent endNode = null;

            // try and find between nodes;
            if(m_LightNodes.Count > 0)
            {
                // Each pair covers a half-open interval, from the first node's distance up to but
                // not including the next node's.
                for (int i = 0; i < m_LightNodes.Count - 1; ++i)
                {
                    if (mainPathDistance >= m_LightNodes[i].GetMainPathDistance()
                        && mainPathDistance < m_LightNodes[i+1].GetMainPathDistance())
                    {
                        startNode = m_LightNodes[i];
                        endNode = m_LightNodes[i + 1];
                        break;
                    }
                }

                // if we havent found any, it must be the extremes
                if (startNode == null)
                {
                    // A distance before the first node pairs the start parent's light node with
                    // the first node. Otherwise, the distance lies at or past the last node and
                    // pairs it with the end parent's light node.
                    if (mainPathDistance < m_LightNodes[0].GetMainPathDistance())
                    {
                        startNode = m_StartParentLightNode;
                        endNode = m_LightNodes[0];
                    }
                    else
                    {
                        startNode = m_LightNodes[m_LightNodes.Count - 1];
                        endNode = m_EndParentLightNode;
                    }
                }
            }   // no within nodes data, use parents
            else
            {
                startNode = m_StartParentLightNode;
                endNode = m_EndParentLightNode;
            }


            // If either end of the pair is missing, the result is white with a value of 1.0.
            if (startNode == null || endNode == null)
            {
                return new AmbientLightingPointInfo(cynovik.Color.WHITE, 1.0f);
            }
            else if (startNode == endNode)
            {
                return new AmbientLightingPointInfo(startNode);
            }

            // LERP THE DISTANCES
			float lerpedPathDistance;
			// A start node lying beyond its end node means the pair crosses the loop seam of the
			// main path. The end is shifted forward by the main path length, and so is a distance
			// that lies before the start. For example, with a length of 1000 and nodes at 900 and
			// 100, a distance of 50 becomes 1050 and is interpolated between 900 and 1100.
			if (startNode.GetMainPathDistance() > endNode.GetMainPathDistance())
			{
				if (mainPathDistance < startNode.GetMainPathDistance())
					mainPathDistance += GetMainPath().GetLength();

				lerpedPathDistance = general.math.MathUtilities.InverseLerp(mainPathDistance, startNode.GetMainPathDistance(), endNode.GetMainPathDistance() + GetMainPath().GetLength());
			}
			else
				lerpedPathDistance = general.math.MathUtilities.InverseLerp(mainPathDistance, startNode.GetMainPathDistance(), endNode.GetMainPathDistance());

			return AmbientLightingPointInfo.Lerp(startNode, endNode, lerpedPathDistance);
        }

        /// lighting attributes
        //////////////////////////////////////////////////////////////////////

        static ComponentType s_Type = new ComponentType("PathComponent", Component.Type(), new ComponentType.CreateCallback(PathComponent.Create), new ComponentType.DeserializeCallback(PathComponent.Deserialize));

        /////////////////////////////////
        // Path Details
        private List<PathNodeComponent> m_Nodes;
        /// <summary>
        /// Start and end distances are measured on this path's own distance scale.
        /// </summary>
        private float m_StartDistance;
        private float m_EndDistance;
        /// <summary>
        /// Main-path positions where this branch leaves and rejoins the main path; the linear
        /// mappings above interpolate between them.
        /// </summary>
        private float m_StartMainPathDistance;
        private float m_EndMainPathDistance;
        /// <summary>
        /// The parent this branch leaves from; null marks the main path.
        /// </summary>
        private PathComponent m_StartParent;
        /// <summary>
        /// The parent this branch rejoins; overshoot past the end is resolved there.
        /// </summary>
        private PathComponent m_EndParent;
        private List<AmbientLightingNodeComponent> m_LightNodes;
        /// <summary>
        /// Light nodes on the parents that bracket this path's own light nodes at either extreme.
        /// </summary>
        private AmbientLightingNodeComponent m_StartParentLightNode;
        private AmbientLightingNodeComponent m_EndParentLightNode;
    }
}
