/*
 * Stores ground material definitions for a component and looks them up by index, with a default
 * for indices outside the list. The type is registered through a ComponentType that holds the
 * Create and Deserialize callbacks.
 */
using System.Collections.Generic;
using cynovik;
using cynovik.app;
using sydaro.sound;
using cynovik.componentsold;


namespace sydaro.physics
{
   	// Component
	public class GroundMaterialsComponent : Component
	{
        private List<GroundMaterialDefinition> m_PartMaterials = new List<GroundMaterialDefinition>();

		/// <summary>
		/// Static registration holding the type name, the base type, and the Create and Deserialize
		/// callbacks; both GetType and Type return it.
		/// </summary>
		private static ComponentType result = new ComponentType( "GroundMaterialsComponent",
																 Component.Type(),
																 Create, Deserialize );
		/// <summary>
		/// Constructor
		/// </summary>
        public GroundMaterialsComponent()
        {
            m_PartMaterials = new List<GroundMaterialDefinition>();            
        }

        public static ComponentType Type() { return result; }


		/// <summary>
		/// Deserialization functionality used to interpret from the external file format
		/// </summary>
		public static void Deserialize( Component component, cynovik.serialization.Object object_, SceneDeserializer sceneDeserializer )
		{ 
		}

        public override ComponentType GetType() { return result; }

        public static Component Create() { return new GroundMaterialsComponent(); }

        /// <summary>
        /// partID is not used: each definition is appended. The index used by GetMaterialForPart is
        /// therefore the order of AddMaterial calls, starting at 0, and a repeated part simply adds
        /// another entry.
        /// </summary>
        public void AddMaterial( int partID, GroundMaterialType materialType, GroundMaterial material )
        {
            GroundMaterialDefinition groundMaterialDefinition = new GroundMaterialDefinition();
            groundMaterialDefinition.type = materialType;
            groundMaterialDefinition.mat = material;

            m_PartMaterials.Add( groundMaterialDefinition );
        }

        public GroundMaterialDefinition GetMaterialForPart( int partID )
        {
            if ( partID >= 0 && partID < m_PartMaterials.Count )
            {
                return m_PartMaterials[partID];
            }

            // Any index outside the list, including a negative one, gets a new Road / Unknown
            // definition rather than null.
            return new GroundMaterialDefinition() { type = GroundMaterialType.Road, mat = GroundMaterial.Unknown };
        }
	} // class GroundMaterialsComponent
	// eof
} // namespace sydaro.physics
