using System;
using System.Collections.Generic;
using System.IO;

namespace cynovik.serialization_old {
    // One instance being written: its type, its fields in the order they were set, and its relocation.
    public class SerializationState {
        public uint m_TypeHeader;
        public uint m_RelocationIndex;
        public List<SerializationField> m_InstanceData = new List<SerializationField>();

        public int GetDataSize() {
            int size = 0;
            foreach (SerializationField field in m_InstanceData) {
                size += field.GetSize();
            }
            return size;
        }

        /// <summary>
        /// Four uint32 values in the order size, offset, type, relocation. DeserializerState takes
        /// them in the same order.
        /// </summary>
        public void WriteHeader(BinaryWriter writer, uint offset) {
            writer.Write((uint)GetDataSize());
            writer.Write(offset);
            writer.Write(m_TypeHeader);
            writer.Write(m_RelocationIndex);
        }

        public void WriteData(BinaryWriter writer) {
            foreach (SerializationField field in m_InstanceData) {
                // Writes only GetSize() bytes, so m_Data must be at least that long.
                writer.Write(field.m_Data, 0, field.GetSize());
            }
        }
    }

    // Writes the fields of one instance.
    public class Serializer {
        public SerializationEngine m_Engine;
        public SerializationState m_State;

        public Serializer(SerializationEngine engine, SerializationState state) {
            m_Engine = engine;
            m_State = state;
        }

        private void SetField(string name, PrimitiveType.Type type, uint count, byte[] data) {
            SerializationField field = new SerializationField();
            field.m_Name = name;
            field.m_Type = type;
            field.m_Count = count;
            field.m_Data = data;
            // Setting a name again replaces the field in place, so layout order stays the order
            // names were first set.
            for (int iter = 0; iter < m_State.m_InstanceData.Count; iter++) {
                if (m_State.m_InstanceData[iter].m_Name == name) {
                    m_State.m_InstanceData[iter] = field;
                    return;
                }
            }
            m_State.m_InstanceData.Add(field);
        }

        public void SetInt(string name, int value) {
            SetField(name, PrimitiveType.Type.INT32, 1, BitConverter.GetBytes(value));
        }

        public void SetUnsignedInt(string name, uint value) {
            SetField(name, PrimitiveType.Type.UINT32, 1, BitConverter.GetBytes(value));
        }

        public void SetFloat(string name, float value) {
            SetField(name, PrimitiveType.Type.FLOAT, 1, BitConverter.GetBytes(value));
        }

        public void SetBoolean(string name, bool value) {
            // GetBytes(bool) gives one byte, matching BOOLEAN's size of 1.
            SetField(name, PrimitiveType.Type.BOOLEAN, 1, BitConverter.GetBytes(value));
        }

        public void SetString(string name, string value) {
            // Stores the 4-byte string table index, not the text.
            SetField(name, PrimitiveType.Type.STRING, 1, BitConverter.GetBytes(m_Engine.GetStringTableIndex(value)));
        }

        public void SetArrayFloat(string name, float[] values) {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            foreach (float value in values) {
                writer.Write(value);
            }
            // Count is the element count. An empty array still records the field, with count 0.
            SetField(name, PrimitiveType.Type.FLOAT, (uint)values.Length, stream.ToArray());
        }

        // Writes each object (once, however often it is referenced) and an array of references to them.
        public void SetStructArray(string name, List<Serializable> values) {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            foreach (Serializable value in values) {
                // The deserializer reads each element back as 4 bytes.
                writer.Write(m_Engine.GetReference(value));
            }
            SetField(name, PrimitiveType.Type.POINTER, (uint)values.Count, stream.ToArray());
        }
    }
}
