namespace cynovik.serialization_old {
    // The kinds of value a field of a serialized instance holds.
    public class PrimitiveType {
        public enum Type {
            /// <summary>
            /// Values are written to the stream as uint, so reordering or inserting members changes
            /// the meaning of existing data.
            /// </summary>
            INT8, UINT8, INT16, UINT16, INT32, UINT32, INT64, UINT64, FLOAT, DOUBLE, BOOLEAN, STRING, POINTER
        }

        // Size in bytes of one value; strings and pointers are stored as indices.
        public static int GetSize(Type type) {
            switch (type) {
                case Type.INT8: case Type.UINT8: case Type.BOOLEAN: return 1;
                case Type.INT16: case Type.UINT16: return 2;
                case Type.INT64: case Type.UINT64: case Type.DOUBLE: return 8;
                default: return 4;
            }
        }
    }
}
