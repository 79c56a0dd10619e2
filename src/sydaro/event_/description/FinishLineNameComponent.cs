/*
 * Scene component that holds a finish line name and a lap count read from serialized data. Its
 * static ComponentType registers the create and deserialize callbacks, so the scene deserializer
 * can build an instance and fill it through LoadData.
 */
using System;

namespace sydaro.event_.description
{
    public class FinishLineNameComponent : cynovik.componentsold.Component
    {
        /// <summary>
        /// Built once when the class initializes, with Component's type as its parent, and returned
        /// by both Type and GetType.
        /// </summary>
        private static cynovik.componentsold.ComponentType result = new cynovik.componentsold.ComponentType("FinishLineNameComponent", cynovik.componentsold.Component.Type(), new cynovik.componentsold.ComponentType.CreateCallback(FinishLineNameComponent.Create), new cynovik.componentsold.ComponentType.DeserializeCallback(FinishLineNameComponent.Deserialize));

        private String m_Name;
        private int m_LapCount;

        public FinishLineNameComponent()
        {
            // Default constructor
        }

        public static cynovik.componentsold.ComponentType Type()
        {
            return FinishLineNameComponent.result;
        }

        public override cynovik.componentsold.ComponentType GetType()
        {
            return Type();
        }

        public static cynovik.componentsold.Component Create()
        {
            return new FinishLineNameComponent();
        }

        public static void Deserialize(cynovik.componentsold.Component component, cynovik.serialization.Object object_, cynovik.componentsold.SceneDeserializer sceneDeserializer)
        {
            FinishLineNameComponent positionComponent = (FinishLineNameComponent)component;
            positionComponent.LoadData(sceneDeserializer, object_);
        }

        public String GetName()
        {
            return m_Name;
        }

        public int GetLapCount()
        {
            return m_LapCount;
        }

        public override void LoadData(cynovik.componentsold.ISceneLookup lookup, cynovik.serialization.Object object_)
        {
            // The name is lower-cased on load, so any code comparing against it must use lower
            // case; the lap count is stored as read.
            m_Name          = object_.GetString("FinishLineName").ToLower();
            m_LapCount      = object_.GetInt("LapCount");
        }
    }
}
