/*
 * Component holding a fixed place on a track as a distance along a path plus an offset, together
 * with the PathComponent that gives them meaning. The static s_Type registers Create and
 * Deserialize, so scene loading builds an empty instance and then fills it through LoadData, which
 * resolves the path by name through the scene lookup. GetSplinePointInfo passes the stored pair to
 * that path component as a TrackSplineCoordinate.
 */
using System.Text;
using Microsoft.Xna.Framework;
using cynovik.componentsold;
using cynovik.math;
using cynovik.serialization;

namespace sydaro.track
{
	public class TrackFixedPositionComponent : Component
	{
		// Private members
		private PathComponent m_PathComponent;	// reference
		private float m_Distance;
		private float m_Offset;

		/// <summary>
		/// Leaves the path reference null until LoadData or one of the other constructors supplies
		/// one.
		/// </summary>
		public TrackFixedPositionComponent()
		{
			m_Offset = 0.0f;
			m_Distance = 0.0f;
			m_PathComponent = null;
		}
		
		public TrackFixedPositionComponent(PathComponent pathComponent)
			: this(pathComponent, 0.0f, 0.0f)
		{ }

		public TrackFixedPositionComponent(PathComponent pathComponent, float distance, float offset)
		{
			m_Offset = offset;
			m_Distance = distance;
			m_PathComponent = pathComponent;			
		}

		#region cynovik.componentsold.Component

		public static ComponentType Type()
		{
            return s_Type;
		}	
	
		public override ComponentType GetType()
		{
            return s_Type;
		}

		public static Component Create()
		{
			return new TrackFixedPositionComponent();
		}

		public static void Deserialize(Component component, Object object_, SceneDeserializer sceneDeserializer)
		{
			// Expects a component built by Create; any other type becomes null in the as cast.
			TrackFixedPositionComponent trackFixedPositionComponent = component as TrackFixedPositionComponent;
			trackFixedPositionComponent.LoadData(sceneDeserializer, object_);
		}

		public override void LoadData(ISceneLookup lookup, Object object_)
		{
			m_Offset = object_.GetFloat("Offset");
			m_Distance = object_.GetFloat("Distance");

			// Need to get the Path component and set it as the Path component.
			Object pathComponentObj = object_.GetObject("PathComponent");
			string pathComponentRefName = pathComponentObj.GetString("path");
			// FindComponent is asked for a PathComponent type; the as cast leaves m_PathComponent
			// null if the result is not a PathComponent.
			m_PathComponent = lookup.FindComponent(pathComponentRefName, PathComponent.Type()) as PathComponent;
		}

        public override void OnActorAddedToScene(Scene scene)
        {
            base.OnActorAddedToScene(scene);
        }
		#endregion
	
		#region TrackFixedPositionComponent

		public float GetDistance()
		{
			return m_Distance;
		}

		public float GetSplineOffset()
		{
			return this.m_Offset;
		}

		public PathComponent GetPathComponent()
		{
			return m_PathComponent;
		}

		public TrackSplinePointInfo GetSplinePointInfo()
		{
			// Needs m_PathComponent set; distance and offset are passed unchanged.
			return m_PathComponent.GetSplinePointInfo(new TrackSplineCoordinate(this.m_Distance, this.m_Offset));
		}

		#endregion

        private static ComponentType s_Type = new ComponentType(
            "TrackFixedPositionComponent"
                , Component.Type()
            , new ComponentType.CreateCallback(TrackFixedPositionComponent.Create)
            , new ComponentType.DeserializeCallback(TrackFixedPositionComponent.Deserialize));
	}
}
