using cynovik.componentsold;
using Object = cynovik.serialization.Object;

namespace sydaro.traffic
{
    // What a traffic car prefab says about its body: how wide it is and how high its chassis rides
    public class TrafficDescriptionComponent : Component
    {
        private static ComponentType result = new ComponentType("TrafficDescriptionComponent", Component.Type(), Create, Deserialize);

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
            return new TrafficDescriptionComponent();
        }

        public static void Deserialize(Component component, Object object_, SceneDeserializer sceneDeserializer)
        {
            TrafficDescriptionComponent description = component as TrafficDescriptionComponent;
            description.LoadData(sceneDeserializer, object_);
        }

        /// <summary>
        /// Both fields come from the serialized "Radius" and "ChassisRestHeight" entries.
        /// TrafficDriver uses the radius on both spline axes for overlap and braking checks. It
        /// adds the rest height to the spline position every driving frame.
        /// </summary>
        public override void LoadData(ISceneLookup lookup, Object object_)
        {
            m_Radius = object_.GetFloat("Radius");
            m_ChassisRestHeight = object_.GetFloat("ChassisRestHeight");
        }

        public float GetRadius()
        {
            return m_Radius;
        }

        public float GetChassisRestHeight()
        {
            return m_ChassisRestHeight;
        }

        private float m_Radius;
        private float m_ChassisRestHeight;
    }
}
