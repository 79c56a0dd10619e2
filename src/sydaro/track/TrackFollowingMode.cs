/*
 * Keeps an actor's position relative to a track. TrackPositionComponent takes the actor's world
 * translation or a given spline coordinate, asks the track component for the piece under that
 * point, and caches the piece, spline point info, path, path node and a coordinate measured along
 * the path. It needs SetTrackComponent called and, for the transform route, the TransformComponent
 * found in AddRequiredComponents. TrackFollowingComponent looks up the actor's position and rigid
 * body components when the actor joins a scene and, on each Update while on track, hands the
 * cached spline point info to its wall collision step.
 */
using System;

using cynovik.componentsold;
using cynovik.componentsold.transforms;
using cynovik.debug;
using Vectormath.Aos;
using sydaro.physics;

namespace sydaro.track
{
	/*
	 * Component that allows an actor to move with a track.
	 */
	public class TrackPositionComponent : Component
	{
		/// <summary>
		/// Registers the type name with Component's type as parent and the Create and Deserialize
		/// hooks; Deserialize reads nothing, so every field starts from the constructor.
		/// </summary>
		private static new ComponentType result = new ComponentType("TrackPositionComponent", Component.Type(), Create, Deserialize);
		public static new ComponentType Type() {	return result;	}
		
		public override ComponentType GetType() {	return result; }
		
		public static new Component Create() { return new TrackPositionComponent(); }
		public static new void Deserialize(Component component, cynovik.serialization.Object object_, SceneDeserializer sceneDeserializer) {}
		
		// Cached components
		private TrackComponent m_TrackComponent;
		private TransformComponent m_TransformComponent;
		
		// Cached values
		private Vector3 m_WorldPositionLastUpdate;

		private TrackPieceComponent m_TrackPieceComponent;
		/// <summary>
		/// In UpdateFromTransformComponent its distance is the spline point's distance plus the
		/// node spline's path start distance, and its lateral offset is copied unchanged.
		/// </summary>
		private TrackSplineCoordinate m_SplineCoordinate;

		/// <summary>
		/// Written by CalculateSplinePointInfo through ref and used to pick the path node from the
		/// current piece.
		/// </summary>
		private int m_PathIndex;
		private PathComponent m_PathComponent;
		
		private PathNodeComponent m_PathNodeComponent;
		
		private TrackSplinePointInfo m_SplinePointInfo;
		
		private bool m_AllowedOffTrack;
		
		public TrackPositionComponent() : base()
		{
			m_TrackComponent = null;
			m_TransformComponent = null;
			
			m_TrackPieceComponent = null;
			m_PathIndex = 0;
			m_PathNodeComponent = null;
			
			// Starts zeroed so the getters return zero values before the first update.
			m_SplinePointInfo = new TrackSplinePointInfo(new TrackSplineCoordinate(0.0f, 0.0f),
			                                             new Vector3(0.0f),
			                                             new Vector3(0.0f),
			                                             new Vector3(0.0f),
			                                             0.0f, 0.0f, 0.0f, 0.0f, 0.0f
			                                            );
			
			m_SplineCoordinate = new TrackSplineCoordinate (0.0f, 0.0f);
			
			m_PathComponent = null;
			m_AllowedOffTrack = false;
		}
		
		/// <summary>
		/// UpdateFromTransformComponent and GetDirection rely on the transform found here.
		/// </summary>
		public override void AddRequiredComponents(Actor actor)
		{
			m_TransformComponent = GetComponent<TransformComponent>(TransformComponent.Type());
		}
		
		public TrackComponent GetTrackComponent() { return m_TrackComponent; }
		public void SetTrackComponent(TrackComponent trackComponent) { m_TrackComponent = trackComponent; }
		 
		/// <summary>
		/// True only while a track is set and the last update found a piece under the point.
		/// </summary>
		public bool IsOnTrack() { return ((m_TrackComponent != null) && (m_TrackPieceComponent != null)); }
		
		public TrackSplinePointInfo GetSplinePointInfo() { return m_SplinePointInfo; }
		public int GetPathIndex() { return m_PathIndex; }
		
		public float GetLocalPathDistance() { return m_SplineCoordinate.GetDistance(); }
		/// <summary>
		/// Needs a path from an earlier update or SetPath; maps the stored distance through the
		/// path's own conversion.
		/// </summary>
		public float GetMainPathDistance() { return m_PathComponent.MapCurrentPathToMainPath(m_SplineCoordinate.GetDistance()); }
		public float GetSplineDistance() { return m_SplinePointInfo.GetSplineCoordinate().GetDistance(); }
		public float GetSplineOffset() { return m_SplinePointInfo.GetSplineCoordinate().GetLateralOffset(); }
		
		public TrackSplineCoordinate GetSplineCoordinate() { return m_SplineCoordinate; }
		
		public void UpdateFromTransformComponent()
		{
			// Without a track nothing changes, so the previous piece and coordinates remain.
			if(m_TrackComponent == null)	{ return; }
			
			// Cleared first; the out argument sets it again, and a failed lookup leaves it null so
			// IsOnTrack turns false.
			m_TrackPieceComponent = null;
			
			m_WorldPositionLastUpdate = m_TransformComponent.GetWorldTransform().getTranslation();
			
			if(m_TrackComponent.GetTrackPieceComponent(m_WorldPositionLastUpdate, out m_TrackPieceComponent))
			{	
				// Determine the local spline position
				m_SplinePointInfo = m_TrackPieceComponent.CalculateSplinePointInfo(m_WorldPositionLastUpdate, ref m_PathIndex);
				
				// The index just written by CalculateSplinePointInfo selects the node, which
				// supplies the path.
				m_PathNodeComponent = m_TrackPieceComponent.GetPathNode(m_PathIndex);
				m_PathComponent = m_PathNodeComponent.GetPath();
				
				// Convert the local spline position into a main path position
				m_SplineCoordinate.SetDistance(m_SplinePointInfo.GetSplineCoordinate().GetDistance() + m_PathNodeComponent.GetSpline().GetPathStartDistance());
				m_SplineCoordinate.SetLateralOffset(m_SplinePointInfo.GetSplineCoordinate().GetLateralOffset());
			}
			else
			{
				m_TrackPieceComponent = null;
			}
		}
		
		public void UpdateFromSplineCoordinate(TrackSplineCoordinate splineCoord)
		{
			m_SplineCoordinate = new TrackSplineCoordinate(splineCoord);
			
			// Without a path only the coordinate is stored; with one, a track must already be set,
			// as the piece is found again from the spline point's position and the node from the
			// nearest path distance.
			if(m_PathComponent != null)
			{
				m_SplinePointInfo = m_PathComponent.GetSplinePointInfo(m_SplineCoordinate);
				
				if(!m_TrackComponent.GetTrackPieceComponent(m_SplinePointInfo.GetPosition(), out m_TrackPieceComponent))
				{
					m_TrackPieceComponent = null;
				}
				
				m_PathNodeComponent = m_PathComponent.GetNearestPathNode(splineCoord.GetDistance());
			}
		}
		
		public TrackPieceComponent GetTrackPieceComponent()
		{
			return m_TrackPieceComponent;
		}
		
		public TrackCarDirection.CarDirection GetDirection()
		{
			Matrix4 worldTransform = m_TransformComponent.GetWorldTransform();
			
			// The facing direction is the negated third matrix column with Y zeroed; the tangent
			// is flattened the same way before comparing.
			Vector3 dir = -worldTransform.mCol2.getXYZ();
			dir.mY = 0.0f;
			dir = Vector3.normalize(dir);
			
			Vector3 translation = worldTransform.getTranslation();
			
			Vector3 tangent = m_SplinePointInfo.GetTangent();
			tangent.mY = 0.0f;
			tangent = Vector3.normalize(tangent);
			
			// A positive dot product means facing along the tangent; zero, as when facing exactly
			// sideways, counts as backward.
			int dot = Math.Sign(Vector3.dot(dir,tangent));
			if(dot > 0)
			{
				return TrackCarDirection.CarDirection.DIRECTION_FORWARD;
			}
			
			return TrackCarDirection.CarDirection.DIRECTION_BACKWARD;
		}

		public PathComponent GetPath()
		{
			return m_PathComponent;
		}

		public void SetPath(PathComponent path)
		{
			m_PathComponent = path;
		}
		
		public bool IsAllowedOffTrack()
		{
			return m_AllowedOffTrack;
		}
		
		public void SetAllowedOffTrack(bool allowedOffTrack)
		{
			m_AllowedOffTrack = allowedOffTrack;
		}

		public PathNodeComponent GetPathNodeComponent()
		{
			return m_PathNodeComponent;
		}
	}

	
	public class TrackFollowingComponent : Component
	{	
		private static new ComponentType result = new ComponentType("TrackFollowingComponent", Component.Type(), Create, Deserialize);
		public static new ComponentType Type() { return result; }
		
		private TrackPositionComponent m_TrackPositionComponent;
		private RigidBodyComponent m_RigidBodyComponent;
		
		public TrackFollowingComponent() : base()
		{
			m_TrackPositionComponent = null;
		}
		
		public override ComponentType GetType() { return result; }
		
		public static new Component Create() { return new TrackFollowingComponent(); }
		public static new void Deserialize(Component component, cynovik.serialization.Object object_, SceneDeserializer sceneDeserializer) { }
		
		public override void OnActorAddedToScene(Scene scene)
		{
			base.OnActorAddedToScene(scene);
			
			// Found only when the actor joins a scene, so Update must not run before that.
			m_TrackPositionComponent = GetActorUnsafe().GetComponent<TrackPositionComponent>(TrackPositionComponent.Type());
			m_RigidBodyComponent = GetActorUnsafe().GetComponent<RigidBodyComponent>(RigidBodyComponent.Type());
		}
		
		public void Update()
		{
			// Wall collision uses the spline info cached by the last position update.
			if( m_TrackPositionComponent.IsOnTrack() )
			{
				CollideWithWalls(m_TrackPositionComponent.GetSplinePointInfo());
			}
		}

		private void CollideWithWalls(TrackSplinePointInfo splinePointInfo)
		{
		}

		/// <summary>
		/// Holds one contact and computes its impulse once, at construction.
		/// </summary>
		private class ContactPointInfo
		{
			private RigidBodyComponent m_RigidBodyComponent;
			private Vector3 m_Point;
			private Vector3 m_Normal;
			private float m_Depth;
			
			private Vector3 m_Impulse;

			public ContactPointInfo(RigidBodyComponent rigidBodyComponent, Vector3 point, Vector3 normal, float depth)
			{
				m_RigidBodyComponent = rigidBodyComponent;
				m_Point = point;
				m_Normal = normal;
				m_Depth = depth;
				
				m_Impulse = new Vector3(0.0f);

				// The impulse is the normal times 5 times the depth minus 0.4 times the point's
				// velocity along the normal: depth 0.1 and normal velocity -2 give 0.5 + 0.8 =
				// 1.3.
				float normalVelocity = Vector3.dot(normal, rigidBodyComponent.GetWorldPointVelocity(point));
				
				float restitution = 5.0f;
				
				float totalVelocity = restitution * m_Depth - 0.4f*normalVelocity;
				
				m_Impulse = totalVelocity * m_Normal;
			}
			
			public RigidBodyComponent GetRigidBodyComponent()			{	return m_RigidBodyComponent;	}
			
			public Vector3 GetPoint()									{	return m_Point;	}
			public Vector3 GetNormal()									{	return m_Normal;	}
			public float GetDepth()										{	return m_Depth;	}
			
			public Vector3 GetImpulse()									{	return m_Impulse;	}
		}
	}
}
