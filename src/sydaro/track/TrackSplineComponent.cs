/*
 * Loads a track centre line as an array of nodes ordered by start distance and answers queries
 * against it. One path maps a spline coordinate (distance along the track plus signed lateral
 * offset) to a world point. The reverse path picks a neighbouring node pair from the nearest node
 * in the XZ plane, bisects between them for the distance, then measures the horizontal gap to the
 * curve and signs it by side. Points between nodes come from Hermite interpolation of node
 * positions and tangents. Road and track widths are interpolated linearly using each node's cached
 * inverse segment length.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Vectormath.Aos;

using cynovik;
using cynovik.componentsold;
using cynovik.serialization;
using sydaro.track;
using general.math;
using bullet;
using Object = cynovik.serialization.Object;
using Array = cynovik.serialization.Array;

namespace sydaro.track
{
	/// <summary>
	/// Pairs a node with 1 / (next start distance - this start distance), precomputed so width
	/// lookups multiply instead of divide; the last node holds 0.
	/// </summary>
	public struct LoadedSplineNode
	{
	    public TrackSplineNode m_Node;
		public float m_InverseDistanceToNext;

	    public LoadedSplineNode(TrackSplineNode node)
	    {
	        m_Node = node;
			m_InverseDistanceToNext = 0.0f;
	    }
	}
	
	public class TrackSplineComponent : Component
	{
	    private static ComponentType result = new ComponentType("TrackSplineComponent", Component.Type(),
	                                                             Create, Deserialize);

	    public static ComponentType Type()
	    {
	        return result;

	    }

	    public static Component Create()
	    {
	        return new TrackSplineComponent();
	    }


	    public static void Deserialize(Component component, Object object_, SceneDeserializer sceneDeserializer)
	    {

	        TrackSplineComponent name = (component as TrackSplineComponent);
			name.LoadData(sceneDeserializer, object_);
	    }

	    /// <summary>
	    /// At least one node is required, since later steps index the first and last array elements
	    /// directly.
	    /// </summary>
	    public override void LoadData(ISceneLookup lookup, Object object_)
	    {

	        Array SplinePosArray = object_.GetArray("NodesStructs");

	        m_Nodes = new LoadedSplineNode[SplinePosArray.Size()];
	        for (int SplinePointIndex = 0; SplinePointIndex < SplinePosArray.Size(); SplinePointIndex++)
	        {

				TrackSplineNode node = new TrackSplineNode(SplinePosArray.GetObject(SplinePointIndex));
				m_Nodes[SplinePointIndex] = new LoadedSplineNode(node);	            

				if (SplinePointIndex != 0)
				{
					// Filled one step late, once the next node is known. Example: nodes starting
					// at 0 and 40 give the first node 1/40 = 0.025.
					m_Nodes[SplinePointIndex-1].m_InverseDistanceToNext = 1.0f / (m_Nodes[SplinePointIndex].m_Node.GetStartDistance() - m_Nodes[SplinePointIndex - 1].m_Node.GetStartDistance());
				}
	        }
			
			// set last splinenode to 0 (other number was garbage)
			m_Nodes[SplinePosArray.Size() - 1].m_InverseDistanceToNext = 0.0f;

			Array TrackWidthArray = object_.GetArray("TrackWidths");

			// Width entries beyond the node count are skipped, and nodes past the end of this
			// array get no widths from it.
			for (int TrackWidthIndex = 0;TrackWidthIndex < TrackWidthArray.Size();TrackWidthIndex++)
			{
				if (TrackWidthIndex < m_Nodes.Length)
				{
					m_Nodes[TrackWidthIndex].m_Node.SetMaximumTrackWidth(TrackWidthArray.GetObject(TrackWidthIndex).GetFloat("MaximumTrackWidth"));
					m_Nodes[TrackWidthIndex].m_Node.SetMinimumTrackWidth(TrackWidthArray.GetObject(TrackWidthIndex).GetFloat("MinimumTrackWidth"));

					m_Nodes[TrackWidthIndex].m_Node.SetMaximumRoadWidth(TrackWidthArray.GetObject(TrackWidthIndex).GetFloat("MaximumRoadWidth"));
					m_Nodes[TrackWidthIndex].m_Node.SetMinimumRoadWidth(TrackWidthArray.GetObject(TrackWidthIndex).GetFloat("MinimumRoadWidth"));
				}
			}

	        m_Length = object_.GetFloat("Length");
	        m_PathStartDistance = object_.GetFloat("StartDistance");
	        Array ForwardTrafficLanesArray = object_.GetArray("ForwardTrafficLanes");
			TrafficLaneComponent.DeserializeTrafficLanes(lookup, m_ForwardTrafficLanes, ForwardTrafficLanesArray);
	        Array ReverseTrafficLanesArray = object_.GetArray("ReverseTrafficLanes");
			TrafficLaneComponent.DeserializeTrafficLanes(lookup, m_ReverseTrafficLanes, ReverseTrafficLanesArray);

			// True when the first and last tangents have a dot product below 0.5, which for unit
			// tangents means the ends differ by more than 60 degrees.
			m_ChangesDirection = Vector3.dot(m_Nodes[0].m_Node.GetTangent(), m_Nodes[m_Nodes.Length-1].m_Node.GetTangent()) < 0.5f;
	    }

	    public TrackSplineComponent()
	    {
	        m_Nodes = null;
	        m_Length = 0.0f;
	        m_PathStartDistance = 0.0f;
	        m_ForwardTrafficLanes = new List<TrafficLaneComponent>();
	        m_ReverseTrafficLanes = new List<TrafficLaneComponent>();
	    }

	    public override ComponentType GetType()
	    {
	        return result;
	    }

		public LoadedSplineNode[] GetNodes()
		{
			return m_Nodes;
		}

	    public float GetLength()
	    {
	        return m_Length;
	    }

	    public float GetPathStartDistance()
	    {
	        return m_PathStartDistance;
	    }

		/// <summary>
		/// Finds the node pair bracketing the distance and interpolates between them, keeping the
		/// caller's lateral offset.
		/// </summary>
		public TrackSplinePointInfo CalculateSplineInfo(TrackSplineCoordinate splineCoordinate) 
		{
			float distance = splineCoordinate.GetDistance();

			// Calculate the distance from the spline we are.
			LoadedSplineNode nodeBefore = new LoadedSplineNode();
			LoadedSplineNode nodeAfter = new LoadedSplineNode();
			findAdjacentNodes(distance, ref nodeBefore, ref nodeAfter);

			TrackSplinePointInfo result = new TrackSplinePointInfo();
			CalculateSplineInfo(new TrackSplineCoordinate(distance, splineCoordinate.GetLateralOffset()), nodeBefore.m_Node, nodeAfter.m_Node, out result);

			return result;
		}

	    /// <summary>
	    /// Reverse lookup: picks a node pair near the position, bisects for the distance, then
	    /// derives a signed lateral offset from the horizontal gap. The result uses the world
	    /// position itself as the placed position and takes the corner radius from the earlier
	    /// node.
	    /// </summary>
	    public TrackSplinePointInfo CalculateSplineInfo(Vector3 worldPosition) {
			TrackSplineNode nodeBefore = null;
			TrackSplineNode nodeAfter = null;
			findAdjacentNodes(worldPosition, ref nodeBefore, ref nodeAfter);
			float distance = binaryDistanceSearch(worldPosition, nodeBefore, nodeAfter);

			// Calculate the distance from the spline we are.
	        TrackSplinePointInfo result = new TrackSplinePointInfo();
	        CalculateSplineInfo(new TrackSplineCoordinate(distance, 0), nodeBefore, nodeAfter, out result);

	        Vector3 pointToPosition = result.GetPosition() - worldPosition;
			// Height is dropped so slopes and bridges do not inflate the lateral offset.
			pointToPosition.mY = 0;

	        float offset = Vector3.length(pointToPosition);

	        // Y component of the XZ cross product, used only for its sign. Example: tangent
	        // (0,0,1) with the position 2 units toward -X gives pointToPosition (2,0,0), angle 2
	        // and offset +2, matching getNormalFromTangent's (-1,0,0). A coordinate built from the
	        // result therefore maps back to the same side.
	        float angle = pointToPosition.mX * result.GetTangent().mZ - pointToPosition.mZ * result.GetTangent().mX;

	        if (angle < 0)
	        {
	            offset = -offset;
	        }

	        return new TrackSplinePointInfo(new TrackSplineCoordinate(distance, offset), worldPosition,
	                                        result.GetTangent(), result.GetPosition(), nodeBefore.GetCornerRadius(),
											result.GetRoadWidthMin(), result.GetRoadWidthMax(), result.GetTrackWidthMin(), result.GetTrackWidthMax());
	    }


		/// <summary>
		/// Same steps as the world-position CalculateSplineInfo, returning only the coordinate.
		/// </summary>
		public TrackSplineCoordinate calculateSplineCoordinate(Vector3 worldPosition)
		{
			TrackSplineNode nodeBefore = null;
			TrackSplineNode nodeAfter = null;
			findAdjacentNodes(worldPosition, ref nodeBefore, ref nodeAfter);
			float distance = binaryDistanceSearch(worldPosition, nodeBefore, nodeAfter);

			// Calculate the distance from the spline we are.
			TrackSplinePointInfo result = new TrackSplinePointInfo();
			CalculateSplineInfo(new TrackSplineCoordinate(distance, 0), nodeBefore, nodeAfter, out result);

			Vector3 pointToPosition = result.GetPosition() - worldPosition;
			pointToPosition.mY = 0;

			float offset = Vector3.length(pointToPosition);

			float angle = pointToPosition.mX * result.GetTangent().mZ - pointToPosition.mZ * result.GetTangent().mX;

			if (angle < 0)
			{
				offset = -offset;
			}

			return new TrackSplineCoordinate(distance, offset);
		}

		/// <summary>
		/// Rotates the tangent a quarter turn in the XZ plane and drops height; (0,0,1) gives
		/// (-1,0,0). Positive lateral offsets lie along this normal.
		/// </summary>
		public static Vector3 getNormalFromTangent(Vector3 tangent)
		{
			return Vector3.normalize(new Vector3(-tangent.mZ, 0, tangent.mX));
		}

	    public List<TrafficLaneComponent> GetForwardTrafficLanes()
	    {
	        return m_ForwardTrafficLanes;
	    }

	    public List<TrafficLaneComponent> GetReverseTrafficLanes()
	    {
	        return m_ReverseTrafficLanes;
	    }

		/// <summary>
		/// These wrappers discard the widths they do not ask for and pass on GetWidth's success
		/// flag.
		/// </summary>
		public bool getRoadWidth(float splineDistance, ref float minimumOffset, ref float maximumOffset)
		{
			float trackMin = 0.0f, trackMax = 0.0f;
			return GetWidth(splineDistance, ref minimumOffset, ref maximumOffset, ref trackMin, ref trackMax);
		}

		public bool getTrackWidth(float splineDistance, ref float minimumOffset, ref float maximumOffset)
		{
			float roadMin = 0.0f, roadMax = 0.0f;
			return GetWidth(splineDistance, ref roadMin, ref roadMax, ref minimumOffset, ref maximumOffset);
		}

		public bool getRoadAndTrackWidth(float splineDistance, ref float roadMin, ref float roadMax, ref float trackMin, ref float trackMax)
		{
			return GetWidth(splineDistance, ref roadMin, ref roadMax, ref trackMin, ref trackMax);
		}

		public bool ChangesDirection()
		{
			return m_ChangesDirection;
		}

	    /// <summary>
	    /// Normalises the distance over the earlier node's start and end distances, then evaluates
	    /// the Hermite position and tangent between the two nodes. The unoffset centre point is
	    /// kept alongside the offset one in the result.
	    /// </summary>
	    private void CalculateSplineInfo(TrackSplineCoordinate splineCoordinate, TrackSplineNode nodeBefore, TrackSplineNode nodeAfter, 
			out TrackSplinePointInfo result)
	    {
	        float distance = splineCoordinate.GetDistance();
	        float normalizedDistance = MathUtilities.Normalize(nodeBefore.GetStartDistance(), nodeBefore.GetEndDistance(), distance);
	        Vector3 position = MathUtilities.HermitePositionInterpolation(nodeBefore.GetStartDistance(), nodeBefore.GetPosition(), nodeBefore.GetTangent(), nodeBefore.GetEndDistance(), nodeAfter.GetPosition(), nodeAfter.GetTangent(), normalizedDistance);
	        Vector3 tangent = MathUtilities.HermiteTangentInterpolation(nodeBefore.GetStartDistance(), nodeBefore.GetPosition(), nodeBefore.GetTangent(), nodeBefore.GetEndDistance(), nodeAfter.GetPosition(), nodeAfter.GetTangent(), normalizedDistance);
	        Vector3 placedPosition = position;

	        // Add on the lateral offset for the placed position
	        float lateralOffset = splineCoordinate.GetLateralOffset();
	        if (lateralOffset != 0.0f)
	        {
	            Vector3 normal = getNormalFromTangent(tangent);
	            placedPosition += normal * lateralOffset;
	        }
			float roadMin = 0.0f, roadMax = 0.0f, trackMin = 0.0f, trackMax = 0.0f;
			// Widths are found by distance through GetWidth, which picks its own node pair rather
			// than using the two nodes passed in; if it finds none they stay zero.
			getRoadAndTrackWidth(splineCoordinate.GetDistance(), ref roadMin, ref roadMax, ref trackMin, ref trackMax);

			result = new TrackSplinePointInfo(new TrackSplineCoordinate(splineCoordinate.GetDistance(), splineCoordinate.GetLateralOffset()),
	                                          placedPosition, tangent, position, nodeBefore.GetCornerRadius(), roadMin, roadMax, trackMin, trackMax);
	    }




	    /// <summary>
	    /// Lower-bound binary search: returns the first node whose start distance is at least the
	    /// given distance, or -1 when every node starts earlier. Example: starts 0, 40, 90 with
	    /// distance 50 give index 2; distance 100 gives -1.
	    /// </summary>
	    private int getNodeIndexForDistance(float distance)
	    {

	        int start = 0;
	        int end = m_Nodes.Length;

	        while (start != end)
	        {

	            int mid = (end - start) / 2 + start;
	            if (m_Nodes[mid].m_Node.GetStartDistance() >= distance)
	            {
	                end = mid;
	            }
	            else
	            {
	                start = mid + 1;
	            }
	        }

	        if (start < m_Nodes.Length && m_Nodes[start].m_Node.GetStartDistance() >= distance)
	        {
	            return start;
	        }
	        else
	        {
	            return -1;
	        }
	    }

	    private void findAdjacentNodes(float distance, ref LoadedSplineNode nodeBefore, ref LoadedSplineNode nodeAfter)
	    {
	        int nodeAfterIndex = getNodeIndexForDistance(distance);
	        if (nodeAfterIndex != -1)
	        {
	            // A distance at or before the first node's start yields index 0, which is moved to
	            // 1 so the pair is (0, 1); this needs at least two nodes.
	            if (nodeAfterIndex == 0)
	            {
	                nodeAfterIndex = 1;
	            }
	            nodeAfter = m_Nodes[nodeAfterIndex];
	            nodeBefore = m_Nodes[nodeAfterIndex - 1];
	        }
	        else
	        {
	            // Past the last node both node references come back null, which GetWidth checks
	            // for.
	            nodeAfter.m_Node = null;
	            nodeBefore.m_Node = null;
	        }
	    }

		/// <summary>
		/// Chooses the node nearest in the XZ plane, then its neighbour on the side where the
		/// position lies along that node's tangent. Ahead selects the next node and behind selects
		/// the previous one, clamped at both ends so two consecutive indices are returned in
		/// ascending order.
		/// </summary>
		private void findAdjacentNodes(Vector3 worldPosition, ref TrackSplineNode nodeBefore, ref TrackSplineNode nodeAfter)
		{
	        float distance = float.MaxValue;

	        int closestNodeIndex = -1;

            Vector2 worldPosition2d = new Vector2(worldPosition.mX, worldPosition.mZ);
	        for (int i = 0; i < m_Nodes.Length; ++i)
	        {
                Vector2 torldPosition2d = new Vector2(m_Nodes[i].m_Node.GetPosition().mX, m_Nodes[i].m_Node.GetPosition().mZ);
	            float distanceSqr = Vector2.lengthSqr(torldPosition2d - worldPosition2d);
	            if (closestNodeIndex == -1 || distance > distanceSqr)
	            {
	                distance = distanceSqr;
	                closestNodeIndex = i;
	            }
	        }
	        if (closestNodeIndex == -1)
	        {
	            nodeAfter = null;
	            nodeBefore = null;
	        }

	        
	        Vector3 difference = worldPosition - m_Nodes[closestNodeIndex].m_Node.GetPosition();
	        // Positive when the position is ahead of the nearest node along its tangent.
	        float across = Vector3.dot(m_Nodes[closestNodeIndex].m_Node.GetTangent(), difference);

	        int adjacentNodeIndex = -1;
	        if (across >= 0)
	        {
	            adjacentNodeIndex = closestNodeIndex + 1;
	            // Nearest node is the last one, so the pair shifts back to (last - 1, last).
	            if (adjacentNodeIndex == m_Nodes.Length)
	            {
					if (closestNodeIndex == 0)
					{
						nodeAfter = null;
						nodeBefore = null;
					}
					adjacentNodeIndex = closestNodeIndex;
					closestNodeIndex -= 1;
	            }
	        }
	        else if (across < 0)
	        {
	            if (closestNodeIndex != 0)
	            {
	                adjacentNodeIndex = closestNodeIndex - 1;
	            }
	            else
	            {
	                // Behind the first node, so the pair becomes (0, 1).
	                closestNodeIndex = 0;
	                adjacentNodeIndex = 1;
	            }
	        }
	        // Min and Max order the pair whichever side the neighbour came from.
	        nodeBefore = m_Nodes[Math.Min(closestNodeIndex, adjacentNodeIndex)].m_Node;
	        nodeAfter = m_Nodes[Math.Max(closestNodeIndex, adjacentNodeIndex)].m_Node;
		}


		/// <summary>
		/// Repeatedly halves the span between the two nodes' start distances toward whichever end's
		/// curve point is horizontally closer, stopping once the span is at most 0.01. Example: a
		/// span of 40 that keeps favouring the start shrinks 40, 20, 10 and so on, and needs 12
		/// passes to reach about 0.0098.
		/// </summary>
		private float binaryDistanceSearch(Vector3 worldPosition, TrackSplineNode nodeBefore, TrackSplineNode nodeAfter)
		{
			// calculate the distance to the point in flat space
			Vector2 worldPosition2d = new Vector2(worldPosition.mX, worldPosition.mZ);

			float adjustedDistance = 0.0f;
			float adjustedJump = 0.0f;

			float start = nodeBefore.GetStartDistance();
			float end = nodeAfter.GetStartDistance();
			do
			{
				TrackSplinePointInfo startInfo;
				CalculateSplineInfo(new TrackSplineCoordinate(start, 0), nodeBefore, nodeAfter, out startInfo);

				TrackSplinePointInfo endInfo;
				CalculateSplineInfo(new TrackSplineCoordinate(end, 0), nodeBefore, nodeAfter, out endInfo);

				Vector2 startPosition2d = new Vector2(startInfo.GetPosition().mX, startInfo.GetPosition().mZ);
				Vector2 endPosition2d = new Vector2(endInfo.GetPosition().mX, endInfo.GetPosition().mZ);

				float startOffset = Vector2.lengthSqr(startPosition2d - worldPosition2d);
				float endOffset = Vector2.lengthSqr(endPosition2d - worldPosition2d);

				// The midpoint is taken before either bound moves, so the returned value is the
				// midpoint of the final pass's span before it was narrowed.
				adjustedDistance = (start + end) * 0.5f;
				if (startOffset < endOffset)
				{
					end = adjustedDistance;
				}
				else
				{
					start = adjustedDistance;
				}
				adjustedJump = end - start;
			}
			while (adjustedJump > 0.01f);


			return adjustedDistance;
		}

		/// <summary>
		/// True only when the distance lies in [0, length] and a bracketing pair is found.
		/// Out-of-range distances still copy the first or last node's widths but report false. An
		/// empty or unloaded spline leaves the outputs untouched.
		/// </summary>
		private bool GetWidth(float splineDistance, ref float minimumOffsetRoad, ref float maximumOffsetRoad, ref float minimumOffsetTrack, ref float maximumOffsetTrack)
		{
			if (m_Nodes == null || m_Nodes.Length == 0)
			{
				return false;
			}

			if (splineDistance < 0.0f || splineDistance > GetLength())
			{
				LoadedSplineNode node = new LoadedSplineNode();
				if (splineDistance < 0.0f)
				{
					node = m_Nodes[0];
				}
				else if (splineDistance > GetLength())
				{
					node = m_Nodes[m_Nodes.Length - 1];
				}
				minimumOffsetRoad = node.m_Node.GetMinimumRoadWidth();
				maximumOffsetRoad = node.m_Node.GetMaximumRoadWidth();
				minimumOffsetTrack = node.m_Node.GetMinimumTrackWidth();
				maximumOffsetTrack = node.m_Node.GetMaximumTrackWidth();
				return false;
			}

			LoadedSplineNode nodeBefore = new LoadedSplineNode();
			LoadedSplineNode nodeAfter = new LoadedSplineNode();

			findAdjacentNodes(splineDistance, ref nodeBefore, ref nodeAfter);

			if (nodeBefore.m_Node != null && nodeAfter.m_Node != null)
			{
				// Fraction along the segment: distance 50 between nodes at 40 and 90, with inverse
				// 0.02, gives 0.2, and each width blends the two nodes' values by that fraction.
				float inBetween = (splineDistance - nodeBefore.m_Node.GetStartDistance()) * nodeBefore.m_InverseDistanceToNext;
				minimumOffsetRoad = MathUtilities.Lerp(inBetween, nodeBefore.m_Node.GetMinimumRoadWidth(), nodeAfter.m_Node.GetMinimumRoadWidth());
				maximumOffsetRoad = MathUtilities.Lerp(inBetween, nodeBefore.m_Node.GetMaximumRoadWidth(), nodeAfter.m_Node.GetMaximumRoadWidth());
				minimumOffsetTrack = MathUtilities.Lerp(inBetween, nodeBefore.m_Node.GetMinimumTrackWidth(), nodeAfter.m_Node.GetMinimumTrackWidth());
				maximumOffsetTrack = MathUtilities.Lerp(inBetween, nodeBefore.m_Node.GetMaximumTrackWidth(), nodeAfter.m_Node.GetMaximumTrackWidth());
				return true;
			}
			return false;
		}

	    /// <summary>
	    /// Ordered by start distance; null until LoadData runs.
	    /// </summary>
	    private LoadedSplineNode[] m_Nodes;
	    private List<TrafficLaneComponent> m_ForwardTrafficLanes;
	    private List<TrafficLaneComponent> m_ReverseTrafficLanes;
	    private float m_Length;
	    private float m_PathStartDistance;
	    /// <summary>
	    /// Set at the end of LoadData from the first and last node tangents.
	    /// </summary>
	    private bool m_ChangesDirection;
	}
}
