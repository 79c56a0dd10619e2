/*
 * Defines a scene component that stores a special-object type code and registers itself with the
 * application's special-object manager when its data is loaded. A static ComponentType ties the
 * type name to the factory Create and to Deserialize, which casts the new component and forwards
 * to LoadData. Until LoadData runs, the type stays Unknown.
 */
using cynovik.serialization;
using cynovik.componentsold;
using Vectormath.Aos;
using cynovik;
using cynovik.physics;
using cynovik.app;

namespace sydaro.track
{
    public class SpecialObjectComponent : Component
    {
        public SpecialObjectComponent()
        {
            m_Type = SpecialObjectType.SpecialObjectType.Unknown;
        }

        private SpecialObjectType.SpecialObjectType m_Type;
        /// <summary>
        /// Built once per process and returned by both Type and GetType, so every instance reports
        /// this same descriptor, with Component's descriptor as its parent.
        /// </summary>
        private static ComponentType result = new ComponentType("SpecialObjectComponent", Component.Type(), Create, Deserialize);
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
            return new SpecialObjectComponent();
        }
        public static void Deserialize(Component component, Object object_, SceneDeserializer sceneDeserializer)
        {
            // The cast assumes the component was made by Create; any other component type gives
            // null here.
            SpecialObjectComponent object__ = component as SpecialObjectComponent;
            object__.LoadData(sceneDeserializer, object_);
        }
        public override void LoadData(ISceneLookup lookup, Object object_)
        {
            // The integer "Type" field is cast straight to the enum with no range check, so any
            // stored number is accepted.
            m_Type = (SpecialObjectType.SpecialObjectType)object_.GetInt("Type");

            // Add this to the SpecialObjectManager.
            cynovik.app.Application.GetApplication().GetSpecialObjectManager().AddSpecialObject(this);
        }
        public SpecialObjectType.SpecialObjectType GetObjectType()
        {
            return m_Type;
        }
    }
}
