/*
 * Registers an empty component type named FreeDriveDescriptionComponent, derived from the base
 * Component type, whose deserializer reads nothing from the scene object.
 */
using System;
using cynovik.componentsold;
using cynovik.serialization;

namespace sydaro.event_.description
{
    public class FreeDriveDescriptionComponent : Component
    {

        public FreeDriveDescriptionComponent() : base()
        {
        }

        public static ComponentType Type()
        {
            return result;
        }

	

        public override ComponentType GetType()
        {
            return Type();
        }
        
        
        private static Component Create()
        {
	        return new FreeDriveDescriptionComponent();
        }
	    private static void Deserialize(Component component, cynovik.serialization.Object object_, SceneDeserializer sceneDeserializer)
	    {
	    }
	    
	    /// <summary>
	    /// Pairs the type name with the Create factory and the empty Deserialize; Type() and
	    /// GetType() both return this single instance.
	    /// </summary>
	    private static ComponentType result = new ComponentType("FreeDriveDescriptionComponent", Component.Type(), Create, Deserialize);
    }
}
