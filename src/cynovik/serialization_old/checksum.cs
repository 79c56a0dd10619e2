/*
 * Hashes the first GetChunkSize() bytes of a chunk's data with wrapping multiply-then-xor steps.
 * Null data yields 0, and the size must not exceed the array length.
 */
namespace cynovik.serialization_old {
    public class checksum {
        // FNV-1 hash.
        public static uint CalculateChecksum(IFFChunk iff) {
            uint hash = 2166136261;
            byte[] data = iff.GetChunkData();
            
            if (data == null) {
                return 0;
            }
            
            for (int i = 0; i < iff.GetChunkSize(); i++) {
                hash = unchecked(hash * 16777619) ^ data[i];
            }
            
            return hash;
        }
    }
}
