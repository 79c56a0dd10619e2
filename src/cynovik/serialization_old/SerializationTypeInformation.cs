using System.Collections.Generic;
using System.IO;

namespace cynovik.serialization_old {
    // One field of a serialized layout: its name, kind and number of values.
    public class SerializationField {
        public string m_Name;
        public PrimitiveType.Type m_Type;
        public uint m_Count;
        public byte[] m_Data;

        public int GetSize() {
            // Count times element size, for example DOUBLE with count 3 = 24 bytes.
            return PrimitiveType.GetSize(m_Type) * (int)m_Count;
        }

        /// <summary>
        /// Compares shape only. m_Data is ignored.
        /// </summary>
        public bool SameLayout(SerializationField other) {
            return m_Name == other.m_Name && m_Type == other.m_Type && m_Count == other.m_Count;
        }

        /// <summary>
        /// Each field is three uint32 values: name string index, type, count. This must mirror
        /// WriteLayout; field data is not part of a layout.
        /// </summary>
        public static List<SerializationField> ReadLayout(DeserializationEngine engine, BinaryReader read) {
            uint count = read.ReadUInt32();
            List<SerializationField> layout = new List<SerializationField>();
            for (uint iter = 0; iter < count; iter++) {
                SerializationField field = new SerializationField();
                field.m_Name = engine.GetString(read.ReadUInt32());
                field.m_Type = (PrimitiveType.Type)read.ReadUInt32();
                field.m_Count = read.ReadUInt32();
                layout.Add(field);
            }
            return layout;
        }

        public static void WriteLayout(SerializationEngine engine, BinaryWriter writer, List<SerializationField> layout) {
            writer.Write((uint)layout.Count);
            foreach (SerializationField field in layout) {
                writer.Write(engine.GetStringTableIndex(field.m_Name));
                writer.Write((uint)field.m_Type);
                writer.Write(field.m_Count);
            }
        }

        /// <summary>
        /// Order matters: the same fields in another order differ, since offsets follow order.
        /// </summary>
        public static bool SameLayout(List<SerializationField> first, List<SerializationField> other) {
            if (first.Count != other.Count) {
                return false;
            }
            for (int iter = 0; iter < first.Count; iter++) {
                if (!first[iter].SameLayout(other[iter])) {
                    return false;
                }
            }
            return true;
        }

        // Finds a field by name, with its byte offset in a layout.
        public static SerializationField Find(List<SerializationField> layout, string name, out int offset) {
            offset = 0;
            foreach (SerializationField field in layout) {
                if (field.m_Name == name) {
                    return field;
                }
                offset += field.GetSize();
            }
            return null;
        }
    }

    // The header record of a serialized type: its name, version and the field layout of its archetype
    // (the first instance written); instances laid out otherwise carry a StructRelocation.
    public class SerializationTypeInformation {
        public string m_ID;
        public uint m_Version;
        public List<SerializationField> m_Layout = new List<SerializationField>();

        public SerializationTypeInformation() {
            m_ID = "";
        }

        /// <summary>
        /// The layout stays empty until SetArchetype.
        /// </summary>
        public SerializationTypeInformation(SerializableType type) {
            m_ID = type.GetName();
            m_Version = type.GetVersion();
        }

        /// <summary>
        /// Read order: name index, version, layout. It must mirror Write.
        /// </summary>
        public SerializationTypeInformation(DeserializationEngine engine, BinaryReader read) {
            m_ID = engine.GetString(read.ReadUInt32());
            m_Version = read.ReadUInt32();
            m_Layout = SerializationField.ReadLayout(engine, read);
        }

        public string GetID() {
            return m_ID;
        }

        // The registered type of this name, or null when the game has none.
        public SerializableType GetType() {
            return SerializationRegistry.GetRegistry().GetTypeByName(m_ID);
        }

        public void SetArchetype(List<SerializationField> instanceData) {
            // Keeps the list itself, not a copy, so later changes to it show here.
            m_Layout = instanceData;
        }

        public void Write(SerializationEngine engine, BinaryWriter writer) {
            writer.Write(engine.GetStringTableIndex(m_ID));
            writer.Write(m_Version);
            SerializationField.WriteLayout(engine, writer, m_Layout);
        }
    }

    // The layout of an instance whose fields differ from its type's archetype.
    public class StructRelocation {
        public List<SerializationField> m_Layout;

        private StructRelocation(List<SerializationField> layout) {
            m_Layout = layout;
        }

        public StructRelocation(DeserializationEngine engine, BinaryReader read) {
            m_Layout = SerializationField.ReadLayout(engine, read);
        }

        public static bool TestForDifferences(SerializationTypeInformation struct_, List<SerializationField> instanceData) {
            if (struct_ == null) {
                // With no type record, any non-empty instance counts as differing.
                return instanceData.Count != 0;
            }
            return !SerializationField.SameLayout(struct_.m_Layout, instanceData);
        }

        public static StructRelocation Create(SerializationTypeInformation struct_, SerializationState state) {
            return new StructRelocation(state.m_InstanceData);
        }

        public void Write(SerializationEngine engine, BinaryWriter writer) {
            SerializationField.WriteLayout(engine, writer, m_Layout);
        }

        public override bool Equals(object other) {
            StructRelocation relocation = other as StructRelocation;
            return relocation != null && SerializationField.SameLayout(m_Layout, relocation.m_Layout);
        }

        public override int GetHashCode() {
            // Equal layouts always have equal counts, so this agrees with Equals.
            return m_Layout.Count;
        }
    }
}
