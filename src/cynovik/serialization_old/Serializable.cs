namespace cynovik.serialization_old {
    // An object that a SerializationEngine can write and a DeserializationEngine can rebuild.
    public interface Serializable {
        /// <summary>
        /// Returns the serialization type, not the CLR type given by object.GetType.
        /// </summary>
        SerializableType GetType();
        void Serialize(Serializer s);
    }
}
