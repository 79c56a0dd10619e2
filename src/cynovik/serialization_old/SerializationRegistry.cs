/*
 * Keeps a process-wide index of SerializableType instances, filled as each type constructs itself,
 * so a type can be found by name hash or by name. Three dictionaries are kept in step: a
 * membership set keyed by the instance and two lookups. Shutdown empties all three.
 */
using System.Collections.Generic;
using cynovik;

namespace cynovik.serialization_old {
    internal class SerializationRegistry : SystemShutdownItem {
        private static SerializationRegistry registry = new SerializationRegistry(); // Singleton
        
        /// <summary>
        /// Used only as a set of instances; the stored short is 0.
        /// </summary>
        private Dictionary<SerializableType, short> m_RegisteredTypes = new Dictionary<SerializableType, short>();
        private Dictionary<int, SerializableType> m_HashLookup = new Dictionary <int, SerializableType>();
        private Dictionary<string, SerializableType> m_NameLookup = new Dictionary<string, SerializableType>();
	
        private SerializationRegistry() {}
        
        public static SerializationRegistry GetRegistry() {
            return registry;
        }
        
        // Registers a serializable type in the local registry.
        public void RegisterType(SerializableType type) {
            // Registration is by instance identity. A different instance whose name or name hash
            // matches an earlier one replaces it in the matching lookup, while both stay in
            // m_RegisteredTypes.
            if (!IsTypeRegistered(type)) {
                m_RegisteredTypes.Add(type, 0);
                
                SerializableType oldType;
                
                m_HashLookup.TryGetValue(type.GetHashCode(), out oldType);
                m_HashLookup[type.GetHashCode()] = type;
                m_NameLookup[type.GetName()] = type;
            }
        }
        
        // Determines if a requested type has been regsitered locally.
         public  bool IsTypeRegistered(SerializableType type) {
            return m_RegisteredTypes.ContainsKey(type);
        }
        
        // Returns pointer to registered type with the given hash code.
        public SerializableType GetTypeByHash(int hash) {

            SerializableType types;
            if (m_HashLookup.TryGetValue(hash, out types)) {
                return types;
            }
            return null;
        }
        
        // Returns pointer to registered type with the given name.
        public SerializableType GetTypeByName(string name) {
            SerializableType types;
            // A null name makes Dictionary.TryGetValue throw ArgumentNullException instead of
            // returning null.
            if (m_NameLookup.TryGetValue(name, out types)) {
                return types;
            }
            return null;
        }

        
        // From SystemShutdownItem
        public override void Shutdown() {
            m_RegisteredTypes.Clear();
            m_HashLookup.Clear();
            m_NameLookup.Clear();
            
        }
    }
}
