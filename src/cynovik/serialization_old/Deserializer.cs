using System;
using System.Collections.Generic;

namespace cynovik.serialization_old {
    // One instance read from the data block: its type, its place in the block and its layout.
    public class DeserializerState : IComparable<DeserializerState> {
        public SerializationTypeInformation m_TypeInfo;
        private DeserializationEngine m_Engine;
        private uint m_Size;
        private uint m_Offset;
        private StructRelocation m_Relocation;
        private Serializable m_GraphObject;
        private bool m_Deserialized;
        private List<DeserializerState> m_Parents = new List<DeserializerState>();

        public DeserializerState(DeserializationEngine engine, uint size, uint offset, uint type, StructRelocation relocation) {
            m_Engine = engine;
            m_Size = size;
            m_Offset = offset;
            m_TypeInfo = engine.GetRecord(type);
            m_Relocation = relocation;
        }

        /// <summary>
        /// A relocation's layout wins over the type's archetype. With neither, the empty layout
        /// makes every Find miss, so each getter returns its default.
        /// </summary>
        public List<SerializationField> GetLayout() {
            if (m_Relocation != null) {
                return m_Relocation.m_Layout;
            }
            if (m_TypeInfo != null) {
                return m_TypeInfo.m_Layout;
            }
            return new List<SerializationField>();
        }

        public uint GetOffset() {
            return m_Offset;
        }

        public uint GetSize() {
            return m_Size;
        }

        // Remembers the chain of instances through which this one was reached.
        public void CopyParents(DeserializerState parent) {
            // Skipping self and known entries keeps a cycle in the reference graph from adding the
            // same instance twice.
            if (parent == null || parent == this || m_Parents.Contains(parent)) {
                return;
            }
            m_Parents.Add(parent);
            // Copies the parent's own chain as it stands now, so m_Parents holds every ancestor,
            // not only the direct parent.
            foreach (DeserializerState grandParent in parent.m_Parents) {
                if (grandParent != this && !m_Parents.Contains(grandParent)) {
                    m_Parents.Add(grandParent);
                }
            }
        }

        // True when the game has registered a type to rebuild this instance with.
        public bool Concrete() {
            // GetType here is SerializationTypeInformation.GetType, which asks the registry by
            // name and gives null for an unregistered type.
            return m_TypeInfo != null && m_TypeInfo.GetType() != null;
        }

        public Serializable GetGraphObject() {
            return m_GraphObject;
        }

        public void SetGraphObject(Serializable graphObject) {
            m_GraphObject = graphObject;
        }

        public bool WasDeserialized() {
            return m_Deserialized;
        }

        /// <summary>
        /// Needs Concrete() to be true and the graph object set. The flag is set only after
        /// Construct returns, so a throwing Construct leaves it false.
        /// </summary>
        public void Deserialize(Deserializer d) {
            m_TypeInfo.GetType().Construct(m_GraphObject, d);
            m_Deserialized = true;
        }

        /// <summary>
        /// Orders states by position in the data block, so a sorted list follows block order.
        /// </summary>
        public int CompareTo(DeserializerState other) {
            return m_Offset.CompareTo(other.m_Offset);
        }
    }

    // Reads the fields of one instance; a field that is missing gives the default asked for.
    public class Deserializer {
        public DeserializationEngine m_Engine;
        public DeserializerState m_State;

        public Deserializer(DeserializationEngine engine, DeserializerState state) {
            m_Engine = engine;
            m_State = state;
        }

        /// <summary>
        /// Valid() is false. Every getter returns its default or an empty result, because Find
        /// stops before the engine is touched.
        /// </summary>
        public static Deserializer NullDeserializer() {
            return new Deserializer(null, null);
        }

        public bool Valid() {
            return m_State != null;
        }

        public string GetTypeName() {
            if (m_State == null || m_State.m_TypeInfo == null) {
                return "";
            }
            return m_State.m_TypeInfo.GetID();
        }

        private SerializationField Find(string name, out int address) {
            address = 0;
            if (m_State == null) {
                return null;
            }
            int offset;
            SerializationField field = SerializationField.Find(m_State.GetLayout(), name, out offset);
            // Field address = instance offset in the block plus field offset in the layout. For
            // example, an instance at 64 with fields INT32 then DOUBLE puts the DOUBLE at 68.
            address = (int)m_State.GetOffset() + offset;
            return field;
        }

        /// <summary>
        /// BitConverter reads in the platform's byte order. Any type not listed, UINT32 included,
        /// is read as 4 unsigned bytes. 64-bit values above 2^53 lose precision as a double.
        /// </summary>
        private double ReadNumber(PrimitiveType.Type type, int address) {
            byte[] data = m_Engine.GetDataBlock();
            switch (type) {
                case PrimitiveType.Type.INT8: return (sbyte)data[address];
                case PrimitiveType.Type.UINT8: return data[address];
                case PrimitiveType.Type.BOOLEAN: return data[address] != 0 ? 1 : 0;
                case PrimitiveType.Type.INT16: return BitConverter.ToInt16(data, address);
                case PrimitiveType.Type.UINT16: return BitConverter.ToUInt16(data, address);
                case PrimitiveType.Type.INT32: return BitConverter.ToInt32(data, address);
                case PrimitiveType.Type.INT64: return BitConverter.ToInt64(data, address);
                case PrimitiveType.Type.UINT64: return BitConverter.ToUInt64(data, address);
                case PrimitiveType.Type.FLOAT: return BitConverter.ToSingle(data, address);
                case PrimitiveType.Type.DOUBLE: return BitConverter.ToDouble(data, address);
                default: return BitConverter.ToUInt32(data, address);
            }
        }

        private double GetNumber(string name, double defaultValue) {
            int address;
            SerializationField field = Find(name, out address);
            // String and pointer fields hold table indices, not numbers, and a zero-count field
            // holds no value, so all of these give the default.
            if (field == null || field.m_Count == 0 || field.m_Type == PrimitiveType.Type.STRING || field.m_Type == PrimitiveType.Type.POINTER) {
                return defaultValue;
            }
            return ReadNumber(field.m_Type, address);
        }

        public float GetFloat(string name) {
            return GetFloat(name, 0.0f);
        }

        public float GetFloat(string name, float defaultValue) {
            return (float)GetNumber(name, defaultValue);
        }

        public int GetInt(string name) {
            return GetInt(name, 0);
        }

        public int GetInt(string name, int defaultValue) {
            // The cast truncates toward zero, so a FLOAT of 2.9 reads as 2.
            return (int)GetNumber(name, defaultValue);
        }

        public uint GetUnsignedInt(string name) {
            return GetUnsignedInt(name, 0);
        }

        public uint GetUnsignedInt(string name, uint defaultValue) {
            return (uint)GetNumber(name, defaultValue);
        }

        public bool GetBoolean(string name) {
            return GetBoolean(name, false);
        }

        public bool GetBoolean(string name, bool defaultValue) {
            // Any non-zero stored value counts as true, for example an INT32 of 5.
            return GetNumber(name, defaultValue ? 1 : 0) != 0;
        }

        public string GetString(string name) {
            int address;
            SerializationField field = Find(name, out address);
            if (field == null || field.m_Type != PrimitiveType.Type.STRING || field.m_Count == 0) {
                return "";
            }
            // The 4 stored bytes are a string table index, resolved by the engine.
            return m_Engine.GetString(BitConverter.ToUInt32(m_Engine.GetDataBlock(), address));
        }

        public float[] GetArrayFloat(string name) {
            int address;
            SerializationField field = Find(name, out address);
            if (field == null || field.m_Type == PrimitiveType.Type.STRING || field.m_Type == PrimitiveType.Type.POINTER) {
                return new float[0];
            }
            // A zero count gives an empty array. Elements sit one type size apart, for example 8
            // bytes for DOUBLE.
            float[] values = new float[field.m_Count];
            for (int iter = 0; iter < values.Length; iter++) {
                values[iter] = (float)ReadNumber(field.m_Type, address + iter * PrimitiveType.GetSize(field.m_Type));
            }
            return values;
        }

        // Reads up to count values of an array field into values.
        public void GetMultiple(string name, ref float[] values, int count) {
            float[] read = GetArrayFloat(name);
            // Copies min(count, elements read). Later slots of values are left as they were, and
            // values must be at least that long.
            for (int iter = 0; iter < count && iter < read.Length; iter++) {
                values[iter] = read[iter];
            }
        }

        public List<Deserializer> GetStructArray(string name) {
            List<Deserializer> result = new List<Deserializer>();
            int address;
            SerializationField field = Find(name, out address);
            if (field == null || field.m_Type != PrimitiveType.Type.POINTER) {
                return result;
            }
            for (int iter = 0; iter < field.m_Count; iter++) {
                // Each element is a 4-byte reference. References the engine cannot resolve are
                // skipped, so the result can be shorter than m_Count and later indices shift.
                DeserializerState state = m_Engine.GetObject(BitConverter.ToUInt32(m_Engine.GetDataBlock(), address + iter * 4));
                if (state != null) {
                    state.CopyParents(m_State);
                    result.Add(new Deserializer(m_Engine, state));
                }
            }
            return result;
        }

        public List<Deserializer> GetStructArrayWithType(string name, string typeName) {
            List<Deserializer> result = new List<Deserializer>();
            foreach (Deserializer element in GetStructArray(name)) {
                // Exact, case-sensitive match on the type ID.
                if (element.GetTypeName() == typeName) {
                    result.Add(element);
                }
            }
            return result;
        }
    }
}
