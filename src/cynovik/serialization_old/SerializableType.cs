/*
 * Base for type descriptors in the serialization registry. Constructing one stores its name and
 * version, caches the name's string hash and registers the instance with the SerializationRegistry
 * singleton. As a SystemShutdownItem it is also put on the shutdown list, where Shutdown drops the
 * name.
 */
using System.Collections.Generic;
using cynovik;

namespace cynovik.serialization_old {
    // Base class for all serializable types
    public abstract class SerializableType : SystemShutdownItem {
        public abstract Serializable Allocate();
    
        public abstract void Construct(Serializable data, Deserializer d);
        
        private string m_Name;
        private int m_Hash;
        private uint m_Version;

        public SerializableType(string name, uint version) {
            m_Name = name;
            m_Hash = 0;
            m_Version = version;
            m_Hash = m_Name.GetHashCode();
            SerializationRegistry.GetRegistry().RegisterType(this);
        }
        
        public virtual void PopulateDefaults(Dictionary<string, DefaultValueBase> defaults) {
        }
        
        public virtual uint GetVersion() {
            return m_Version;
        }
        
        public virtual string GetName() {
            return m_Name;
        }
        
        /// <summary>
        /// Declared without override, so it hides object.GetHashCode; dictionaries keyed by the
        /// instance still use reference identity.
        /// </summary>
        public int GetHashCode() {
            return m_Hash;
        }
        
        public override void Shutdown() {
            m_Name = null;
        }
        
        // Subclasses may override this to verify the validity of a deserialized instance.
        public virtual bool Validate(Serializable t) { 
            return true; 
        }  
    }
}
