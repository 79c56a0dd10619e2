using System;
using System.Collections.Generic;
using Vectormath.Aos;

using cynovik.componentsold;
using cynovik.componentsold.m3g;
using Object = cynovik.serialization.Object;

namespace sydaro.track
{
	// One piece of the track: its road mesh, its scenery, its height map and the path nodes
	// (one spline each) that run over it
	public class TrackPieceComponent : Component
	{
		/// <summary>
		/// One shared type object. Type() and GetType() both return it, so type checks compare the
		/// same instance.
		/// </summary>
		private static ComponentType result = new ComponentType("TrackPieceComponent", Component.Type(), Create, Deserialize);

		public static ComponentType Type()
		{
			return result;
		}

		public override ComponentType GetType()
		{
			return result;
		}

		public static Component Create()
		{
			return new TrackPieceComponent();
		}

		public static void Deserialize(Component component, Object object_, SceneDeserializer sceneDeserializer)
		{
			TrackPieceComponent trackPiece = component as TrackPieceComponent;
			trackPiece.LoadData(sceneDeserializer, object_);
		}

		/// <summary>
		/// Only ForbidsChopper is read here, with false as the default passed to Get. Path nodes
		/// arrive later through AddPathNode.
		/// </summary>
		public override void LoadData(ISceneLookup lookup, Object object_)
		{
			m_ForbidsChopper = object_.Get("ForbidsChopper", false);
		}

		public TrackPieceComponent()
		{
			m_PathNodes = new List<PathNodeComponent>();
			m_SceneryMeshes = null;
			m_ForbidsChopper = false;
			m_BoundsMin = new Vector3(0.0f);
			m_BoundsMax = new Vector3(0.0f);
		}

		public bool ForbidsChopper()
		{
			return m_ForbidsChopper;
		}

		public MeshComponent GetMesh()
		{
			return GetActorUnsafe().GetMeshComponent();
		}

		/// <summary>
		/// Built on first call and cached, so scenery added under the actor afterwards is not
		/// picked up. Only child actors and their descendants are searched.
		/// </summary>
		public List<MeshComponent> GetSceneryMeshes()
		{
			if (m_SceneryMeshes == null)
			{
				m_SceneryMeshes = new List<MeshComponent>();
				foreach (Actor child in GetActorUnsafe().GetChildren())
				{
					child.GetComponentsInChildren<MeshComponent>(m_SceneryMeshes);
				}
			}
			return m_SceneryMeshes;
		}

		public HeightMapComponent GetHeightMap()
		{
			return GetActorUnsafe().GetComponent<HeightMapComponent>(HeightMapComponent.Type());
		}

		public List<PathNodeComponent> GetPathNodes()
		{
			return m_PathNodes;
		}

		public PathNodeComponent GetPathNode(int index)
		{
			return m_PathNodes[index];
		}

		// Called by the track for each path node on this piece; the bounds grow to hold its spline
		public void AddPathNode(PathNodeComponent pathNode)
		{
			// Each spline node grows the box on all three axes by the larger absolute track width,
			// never less than MIN_HALF_WIDTH. For example, a node at (100,5,0) with widths -8 and
			// 12 uses 20, giving (80,-15,-20) to (120,25,20).
			LoadedSplineNode[] nodes = pathNode.GetSpline().GetNodes();
			foreach (LoadedSplineNode node in nodes)
			{
				float width = Math.Max(MIN_HALF_WIDTH, Math.Max(Math.Abs(node.m_Node.GetMinimumTrackWidth()), Math.Abs(node.m_Node.GetMaximumTrackWidth())));
				Vector3 position = node.m_Node.GetPosition();
				Vector3 min = new Vector3(position.mX - width, position.mY - width, position.mZ - width);
				Vector3 max = new Vector3(position.mX + width, position.mY + width, position.mZ + width);
				// The first node seeds the box, so the zero vectors set in the constructor are
				// never merged in.
				if (!m_HasBounds)
				{
					m_BoundsMin = min;
					m_BoundsMax = max;
					m_HasBounds = true;
				}
				else
				{
					m_BoundsMin = Vector3.minPerElem(m_BoundsMin, min);
					m_BoundsMax = Vector3.maxPerElem(m_BoundsMax, max);
				}
			}
			m_PathNodes.Add(pathNode);
		}

		public Vector3 GetBoundsMin()
		{
			return m_BoundsMin;
		}

		public Vector3 GetBoundsMax()
		{
			return m_BoundsMax;
		}

		public bool ContainsXZ(Vector3 position)
		{
			// Height is ignored. A piece with no path nodes never contains a position.
			return m_PathNodes.Count > 0
				&& position.mX >= m_BoundsMin.mX && position.mX <= m_BoundsMax.mX
				&& position.mZ >= m_BoundsMin.mZ && position.mZ <= m_BoundsMax.mZ;
		}

		// The spline point nearest the position over the splines of this piece; pathIndex is the path node it lies on
		public TrackSplinePointInfo CalculateSplinePointInfo(Vector3 worldPosition, ref int pathIndex)
		{
			// The path is chosen by the smallest absolute lateral offset, not by 3D distance. With
			// no path nodes, pathIndex is left unchanged and a default info is returned.
			TrackSplinePointInfo best = new TrackSplinePointInfo();
			float bestOffset = float.MaxValue;
			int bestIndex = -1;
			for (int i = 0; i < m_PathNodes.Count; ++i)
			{
				TrackSplinePointInfo info = m_PathNodes[i].GetSpline().CalculateSplineInfo(worldPosition);
				float offset = Math.Abs(info.GetSplineCoordinate().GetLateralOffset());
				if (bestIndex == -1 || offset < bestOffset)
				{
					best = info;
					bestOffset = offset;
					bestIndex = i;
				}
			}
			if (bestIndex != -1)
			{
				pathIndex = bestIndex;
			}
			return best;
		}

		/// <summary>
		/// Floor on the half-width used for the bounds, so narrow nodes still get a box at least 40
		/// across.
		/// </summary>
		private const float MIN_HALF_WIDTH = 20.0f;

		private List<PathNodeComponent> m_PathNodes;
		private List<MeshComponent> m_SceneryMeshes;
		private bool m_ForbidsChopper;
		private bool m_HasBounds;
		private Vector3 m_BoundsMin;
		private Vector3 m_BoundsMax;
	}
}
