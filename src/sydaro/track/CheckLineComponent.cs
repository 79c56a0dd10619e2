/*
 * Component that pairs a track position with a speed requirement. Adding it to an actor also adds
 * a TrackFixedPositionComponent, and the returned reference is kept for callers. Deserialisation
 * goes through LoadData, which reads SpeedRequirement with 100 as the fallback value.
 */
using System;
using Vectormath.Aos;

using cynovik;
using cynovik.componentsold;
using cynovik.serialization;
using sydaro.track;
using bullet;
using sydaro.event_.description;
using Object = cynovik.serialization.Object;

namespace sydaro.track
{
    public class CheckLineComponent : Component
    {
        private static ComponentType result = new ComponentType("CheckLineComponent", Component.Type(),
                                             Create, Deserialize);

        public static ComponentType Type()
        {
            return result;
        }

        public override ComponentType GetType()
        {
            return Type();
        }

		public override void AddRequiredComponents(Actor actor)
		{
			base.AddRequiredComponents(actor);
			// The reference returned by AddRequiredComponent is stored here; until this runs the
			// getter returns null.
			m_TrackFixedPositionComponent = actor.AddRequiredComponent<TrackFixedPositionComponent>(TrackFixedPositionComponent.Type());
		}

		public CheckLineComponent()
		{
			m_TrackFixedPositionComponent = null;
			// Zero only until LoadData, which replaces it with the stored value or the fallback of
			// 100.
			m_SpeedRequirement = 0.0f;
		}

		public static Component Create()
		{
			return new CheckLineComponent();
		}

		public static void Deserialize(Component component, Object object_, SceneDeserializer sceneDeserializer)
		{
			CheckLineComponent name = (component as CheckLineComponent);
			name.LoadData(sceneDeserializer, object_);
		}

		public override void LoadData(ISceneLookup lookup, Object object_)
		{
			// Any other lookup data passed in is not used; only the speed value is read.
			m_SpeedRequirement = object_.Get("SpeedRequirement", 100.0f);

		}

		public TrackFixedPositionComponent GetTrackFixedPositionComponent()
		{
			return m_TrackFixedPositionComponent;
		}

		public float GetSpeedRequirement()
		{
			return m_SpeedRequirement;
		}


		public TrackFixedPositionComponent m_TrackFixedPositionComponent;
		public float m_SpeedRequirement;

    }

}
