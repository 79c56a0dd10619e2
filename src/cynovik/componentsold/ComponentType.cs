/*
 * Keeps a process-wide registry of component types keyed by name. Each type carries a name, an
 * optional base type, optional create and deserialize callbacks, and a flag for whether multiple
 * instances are allowed. The registry is one static dictionary in GlobalMembersComponentType,
 * reached through GetComponentMap, so RegisterComponentType and GetComponentType share it.
 * Registration adds a type only when its name is not yet present, so the first type registered
 * under a name stays. Create and Deserialize forward to the stored callbacks and do nothing when a
 * callback is absent. IsOfType walks the base-type chain.
 */
using System;
using System.Collections.Generic;

namespace cynovik.componentsold {
    public static class GlobalMembersComponentType
    {
        /// <summary>
        /// Returns the live shared dictionary reference, so anything added through it is seen by
        /// every later lookup.
        /// </summary>
        internal static Dictionary<String, cynovik.componentsold.ComponentType> GetComponentMap()
        {
            return ptr;
        }
        private static Dictionary<String, cynovik.componentsold.ComponentType> ptr = new Dictionary<String, cynovik.componentsold.ComponentType>();
    }
}

namespace cynovik.componentsold {
    public class ComponentType {
        public delegate Component CreateCallback();
        public delegate void DeserializeCallback( Component component, cynovik.serialization.Object object_, SceneDeserializer sceneDeserializer );

        /// <summary>
        /// The shorter constructors all chain here, passing null for any missing callback and false
        /// for allowMultiple.
        /// </summary>
        public ComponentType( string name, ComponentType baseType, CreateCallback create,
                DeserializeCallback deserialize, bool allowMultiple ) : base()
        {
            m_Name = name;
            m_BaseType = baseType;
            m_Create = create;
            m_Deserialize = deserialize;
            m_AllowMultiple = allowMultiple;
        }
    
        public ComponentType( string name, ComponentType baseType, CreateCallback create,
                DeserializeCallback deserialize ) : this(name, baseType, create, deserialize, false) {
        }

        public ComponentType( string name, ComponentType baseType, CreateCallback create ) : this(name, baseType, create, null, false) {
        }

        public ComponentType( string name, ComponentType baseType ) : this( name, baseType, null, null, false ) {
        }

        public string GetName() {
            return m_Name;
        }

        public ComponentType GetBaseType() {
            return m_BaseType;
        }

        public bool GetAllowMultiple() {
            return m_AllowMultiple;
        }

        /// <summary>
        /// Compares by reference and then recurses up the base chain. For a chain C to B to A,
        /// C.IsOfType(A) is true while A.IsOfType(C) is false.
        /// </summary>
        public bool IsOfType( ComponentType type ) {
            if ( this == type ) {
                return true;
            }

            ComponentType baseType = GetBaseType();
            if ( baseType != null && baseType.IsOfType( type ) ) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// A duplicate name is skipped without error, because the lookup runs first; Dictionary.Add
        /// would otherwise throw on the repeated key.
        /// </summary>
        public static void RegisterComponentType( ComponentType type ) {
            Dictionary<String, ComponentType> componentMap = GlobalMembersComponentType.GetComponentMap();

            // Check that type name is not already in the map
            if ( GetComponentType( type.GetName() ) == null ) {
                componentMap.Add( type.GetName(), type );
            }
        }

        public static ComponentType GetComponentType( string name ) {
            Dictionary<String, ComponentType> componentMap = GlobalMembersComponentType.GetComponentMap();

            // Find type based on name
            ComponentType componentType = null;
            // An unknown name gives null; a null name makes TryGetValue throw
            // ArgumentNullException.
            if ( componentMap.TryGetValue( name, out componentType ) ) {
                return componentType;
            }

            return null;
        }

        public Component Create() {
            // A type built with only a name and base type has no factory, so Create returns null
            // for it.
            if ( m_Create == null ) {
                return null;
            }

            Component component = m_Create( );
            return component;
        }

        public void Deserialize( Component component, cynovik.serialization.Object object_, SceneDeserializer sceneDeserializer ) {
            if ( m_Deserialize == null ) {
                return;
            }

            m_Deserialize( component, object_, sceneDeserializer );
        }

        private readonly string m_Name;
        private readonly ComponentType m_BaseType;
        private readonly CreateCallback m_Create;
        private readonly DeserializeCallback m_Deserialize;
        private readonly bool m_AllowMultiple;
    }
}
