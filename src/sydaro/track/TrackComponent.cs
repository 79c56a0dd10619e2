using System;
using System.Collections.Generic;
using Vectormath.Aos;

using cynovik;
using cynovik.componentsold;
using sydaro.layers;
using sydaro.physics;
using Object = cynovik.serialization.Object;

namespace sydaro.track
{
	// The root of a loaded track: its pieces, its paths, the start line and the track-wide
	// parts (skydome, fog, ground collider, collidable props, light nodes)
	public class TrackComponent : Component
	{
		private static ComponentType result = new ComponentType("TrackComponent", Component.Type(), Create, Deserialize);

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
			return new TrackComponent();
		}

		public static void Deserialize(Component component, Object object_, SceneDeserializer sceneDeserializer)
		{
			TrackComponent trackComponent = component as TrackComponent;
			trackComponent.LoadData(sceneDeserializer, object_);
		}

		public override void LoadData(ISceneLookup lookup, Object object_)
		{
			// LinePosition is a reference to a component elsewhere in the scene, resolved through
			// the lookup.
			m_LinePosition = lookup.FindComponent<TrackFixedPositionComponent>(object_.GetObject("LinePosition"));
		}

		public TrackComponent()
		{
			m_Scene = null;
			m_TrackPieces = null;
			m_Paths = null;
			m_LinePosition = null;
			m_FogComponent = null;
			m_SkydomeComponent = null;
			m_TrackCollidables = null;
		}

		public new NFSScene GetScene()
		{
			return m_Scene;
		}

		public void SetScene(NFSScene scene)
		{
			m_Scene = scene;
			// Gathers pieces and paths now. Link runs only once, so a later SetScene does not
			// gather them again.
			Link();
		}

		public List<TrackPieceComponent> GetTrackPieces()
		{
			Link();
			return m_TrackPieces;
		}

		public List<PathComponent> GetPaths()
		{
			Link();
			return m_Paths;
		}

		/// <summary>
		/// Returns the first path flagged as main, in child order. Returns null when no path is
		/// flagged.
		/// </summary>
		public PathComponent GetMainPath()
		{
			foreach (PathComponent path in GetPaths())
			{
				if (path.IsMainPath())
				{
					return path;
				}
			}
			return null;
		}

		public bool GetLooped()
		{
			PathComponent mainPath = GetMainPath();
			// A track with no main path counts as not looped.
			return mainPath != null && mainPath.IsLooped();
		}

		public TrackFixedPositionComponent GetLinePosition()
		{
			return m_LinePosition;
		}

		public FogComponent GetFogComponent()
		{
			return m_FogComponent;
		}

		public void SetFogComponent(FogComponent fogComponent)
		{
			m_FogComponent = fogComponent;
		}

		public GroundColliderComponent GetGroundColliderComponent()
		{
			// The ground collider is found by the child actor name "ground_collider". Returns null
			// when that child is absent.
			Actor groundColliderActor = GetActorUnsafe().FindRelativeActor("ground_collider");
			if (groundColliderActor == null)
			{
				return null;
			}
			return groundColliderActor.GetComponent<GroundColliderComponent>(GroundColliderComponent.Type());
		}

		#region Positions on the track
		// Finds the piece under the position: one whose height map covers it, else the one whose spline runs nearest
		public bool GetTrackPieceComponent(Vector3 position, out TrackPieceComponent trackPieceComponent)
		{
			// Only pieces whose XZ area holds the position are tried. The first one whose height
			// map covers it wins at once, in list order. Returns false when no piece holds the
			// position.
			trackPieceComponent = null;
			float nearestOffset = float.MaxValue;
			foreach (TrackPieceComponent trackPiece in GetTrackPieces())
			{
				if (!trackPiece.ContainsXZ(position))
				{
					continue;
				}

				HeightMapComponent heightMap = trackPiece.GetHeightMap();
				// Scratch value; only whether the height map hits matters here.
				float height = 0.0f;
				if (heightMap != null && heightMap.get(position, ref height))
				{
					trackPieceComponent = trackPiece;
					return true;
				}

				int pathIndex = 0;
				// Taken as an absolute value so that offsets to the left and to the right compare
				// alike.
				float offset = Math.Abs(trackPiece.CalculateSplinePointInfo(position, ref pathIndex).GetSplineCoordinate().GetLateralOffset());
				if (offset < nearestOffset)
				{
					nearestOffset = offset;
					trackPieceComponent = trackPiece;
				}
			}
			return trackPieceComponent != null;
		}

		/// <summary>
		/// Returns false when no piece is found, when the chosen piece has no height map, or when
		/// its map misses. That can happen for a piece picked by nearest spline.
		/// </summary>
		public bool GetHeight(Vector3 position, ref float height)
		{
			TrackPieceComponent trackPiece;
			if (GetTrackPieceComponent(position, out trackPiece))
			{
				HeightMapComponent heightMap = trackPiece.GetHeightMap();
				if (heightMap != null)
				{
					return heightMap.get(position, ref height);
				}
			}
			return false;
		}

		// The spline point nearest the position, its distance on the path it lies on
		public TrackSplinePointInfo GetSplinePointInfo(Vector3 position)
		{
			TrackPieceComponent trackPiece;
			if (GetTrackPieceComponent(position, out trackPiece))
			{
				int pathIndex = 0;
				TrackSplinePointInfo info = trackPiece.CalculateSplinePointInfo(position, ref pathIndex);
				PathNodeComponent pathNode = trackPiece.GetPathNode(pathIndex);
				// The distance is local to the node's spline. Adding the spline's start distance
				// gives a distance along that node's path: a spline starting at 120 with a local
				// distance of 15 gives 135.
				TrackSplineCoordinate coordinate = new TrackSplineCoordinate(info.GetSplineCoordinate().GetDistance() + pathNode.GetSpline().GetPathStartDistance(),
				                                                             info.GetSplineCoordinate().GetLateralOffset());
				return new TrackSplinePointInfo(coordinate, info.GetPosition(), info.GetTangent(), info.GetClosestPointOnSpline(), info.GetCornerRadius(),
				                                info.GetRoadWidthMin(), info.GetRoadWidthMax(), info.GetTrackWidthMin(), info.GetTrackWidthMax());
			}
			// With no piece found, the coordinate, tangent and nearest point are all zero, and the
			// position is passed back unchanged.
			Vector3 nullVec = new Vector3(0.0f);
			return new TrackSplinePointInfo(new TrackSplineCoordinate(0.0f, 0.0f), position, nullVec, nullVec, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f);
		}

		// The position as a distance along the main path and an offset from it
		public TrackSplineCoordinate GetSplineCoordinate(Vector3 position)
		{
			TrackPieceComponent trackPiece;
			if (GetTrackPieceComponent(position, out trackPiece))
			{
				int pathIndex = 0;
				TrackSplinePointInfo info = trackPiece.CalculateSplinePointInfo(position, ref pathIndex);
				PathNodeComponent pathNode = trackPiece.GetPathNode(pathIndex);
				float pathDistance = info.GetSplineCoordinate().GetDistance() + pathNode.GetSpline().GetPathStartDistance();
				// Maps the distance on a branch path onto the main path.
				return new TrackSplineCoordinate(pathNode.GetPath().MapCurrentPathToMainPath(pathDistance), info.GetSplineCoordinate().GetLateralOffset());
			}
			// Off the track the result is (0, 0), the same as the start of the main path.
			return new TrackSplineCoordinate(0.0f, 0.0f);
		}
		#endregion

		#region Track-wide parts
		public void Update(Timestep timestep)
		{
			foreach (TrackCollidableComponent collidable in GetTrackCollidables())
			{
				collidable.UpdateVisibility();
			}
		}

		/// <summary>
		/// Does nothing until Link has found a skydome.
		/// </summary>
		public void UpdateSkydomePosition(Vector3 cameraPosition)
		{
			if (m_SkydomeComponent != null)
			{
				m_SkydomeComponent.SetCameraPosition(cameraPosition);
			}
		}

		public void SnapTrackCollidablesToTrack(NFSScene scene)
		{
			foreach (TrackCollidableComponent collidable in GetTrackCollidables())
			{
				cynovik.app.Application.GetApplication().GetSpecialObjectManager().SnapToTrack(collidable.GetActor(), scene);
			}
		}

		public void ResetTrackCollidables()
		{
			foreach (TrackCollidableComponent collidable in GetTrackCollidables())
			{
				collidable.Reset();
			}
		}

		public void ApplyEnvironmentVariantToLightNodes(string environmentVariantFilename)
		{
			foreach (PathComponent path in GetPaths())
			{
				path.ApplyEnvironmentVariantToLightNodes(environmentVariantFilename);
			}
		}

		// Children named "visibility_<tag>" hold the props of one environment variant: only the tagged one shows
		public void ApplyVisibilityTag(string visibilityTag)
		{
			foreach (Actor child in GetActorUnsafe().GetChildren())
			{
				string name = child.GetName();
				// Children without the prefix are never touched.
				if (name != null && name.StartsWith(VISIBILITY_PREFIX))
				{
					child.SetEnabled(name == VISIBILITY_PREFIX + visibilityTag);
				}
			}
		}

		private List<TrackCollidableComponent> GetTrackCollidables()
		{
			// Collected once. Collidables added under the actor later are not picked up.
			if (m_TrackCollidables == null)
			{
				m_TrackCollidables = new List<TrackCollidableComponent>();
				GetActorUnsafe().GetComponentsInChildren<TrackCollidableComponent>(m_TrackCollidables);
			}
			return m_TrackCollidables;
		}
		#endregion

		// Gathers the pieces and paths under the track and tells each piece the path nodes that run over it
		private void Link()
		{
			// m_TrackPieces is the guard. Pieces, paths, fog and skydome are all gathered in this
			// one pass, so children added later are missed.
			if (m_TrackPieces != null)
			{
				return;
			}
			m_TrackPieces = new List<TrackPieceComponent>();
			m_Paths = new List<PathComponent>();
			Actor actor = GetActorUnsafe();
			actor.GetComponentsInChildren<TrackPieceComponent>(m_TrackPieces);
			actor.GetComponentsInChildren<PathComponent>(m_Paths);

			foreach (PathComponent path in m_Paths)
			{
				foreach (PathNodeComponent pathNode in path.GetNodes())
				{
					// Nodes with no piece or no spline are not handed to any piece.
					if (pathNode != null && pathNode.GetTrackPiece() != null && pathNode.GetSpline() != null)
					{
						pathNode.GetTrackPiece().AddPathNode(pathNode);
					}
				}
			}

			// A fog set through SetFogComponent before the first Link is kept. The skydome, by
			// contrast, is always taken from the children.
			if (m_FogComponent == null)
			{
				List<FogComponent> fogs = new List<FogComponent>();
				actor.GetComponentsInChildren<FogComponent>(fogs);
				m_FogComponent = fogs.Count > 0 ? fogs[0] : null;
			}

			List<SkydomeComponent> skydomes = new List<SkydomeComponent>();
			actor.GetComponentsInChildren<SkydomeComponent>(skydomes);
			m_SkydomeComponent = skydomes.Count > 0 ? skydomes[0] : null;
		}

		private const string VISIBILITY_PREFIX = "visibility_";

		private NFSScene m_Scene;
		private List<TrackPieceComponent> m_TrackPieces;
		private List<PathComponent> m_Paths;
		private TrackFixedPositionComponent m_LinePosition;
		private FogComponent m_FogComponent;
		private SkydomeComponent m_SkydomeComponent;
		private List<TrackCollidableComponent> m_TrackCollidables;
	}
}
