/*
 * Binary deserialisation targets for a height map cell, filled one field at a time. Each SetValue
 * call receives a byte offset inside the struct and a source buffer, copies four bytes into a
 * static stream, and decodes them as a float or int chosen by the offset. HeightMapGridSquare
 * handles its two indices and forwards every other offset, rebased by 8, to its embedded corner
 * heights; offsets 8, 12, 16 and 20 therefore land on corners one to four. The string and Symbol
 * overloads ignore their input.
 */
using cynovik.serialization;
using System.IO;

namespace sydaro.track
{
    public struct HeightMapCornerHeights : IFieldForDeserialization
    {
        /// <summary>
        /// Four-byte scratch buffer shared by every instance of this struct; each SetValue
        /// overwrites it before reading.
        /// </summary>
        private static byte[] buffer = new byte[4];
        private static MemoryStream ms = new MemoryStream(buffer);
        private static BinaryReader br = new BinaryReader(ms);

        public const int corner1Offset = 0;
        public const int corner2Offset = 4;
        public const int corner3Offset = 8;
        public const int corner4Offset = 12;

        public float corner1, corner2, corner3, corner4;

        public void SetValue(int offset, byte[] data, int ptr)
        {
            // Rewinding before the write puts the bytes at the buffer start, and rewinding after
            // lets the reader decode those same four bytes.
            ms.Position = 0;
            ms.Write(data, ptr, 4);
            ms.Position = 0;

            switch (offset)
            {
                case corner1Offset:
                    // BinaryReader decodes the four bytes as a little-endian float.
                    corner1 = br.ReadSingle();
                    break;
                case corner2Offset:
                    corner2 = br.ReadSingle();
                    break;
                case corner3Offset:
                    corner3 = br.ReadSingle();
                    break;
                case corner4Offset:
                    corner4 = br.ReadSingle();
                    break;
                // Offsets that are not one of the four corners are ignored.
                default:
                    break;
            }
        }

        public void SetValue(int offset, string data)
        {
        }

        public void SetValue(int offset, cynovik.Symbol data)
        {
        }
    }

    public struct HeightMapGridSquare : IFieldForDeserialization
    {
        private static byte[] buffer = new byte[4];
        private static MemoryStream ms = new MemoryStream(buffer);
        private static BinaryReader br = new BinaryReader(ms);

        public const int xIndexOffset = 0;
        public const int zIndexOffset = 4;
        public const int cornerHeightsOffset = 8;

        public int xIndex;
        public int zIndex;
        public HeightMapCornerHeights cornerHeights;

        public void SetValue(int offset, byte[] data, int ptr)
        {
            ms.Position = 0;
            ms.Write(data, ptr, 4);
            ms.Position = 0;

            switch (offset)
            {
                case xIndexOffset:
                    xIndex = br.ReadInt32();
                    break;
                case zIndexOffset:
                    zIndex = br.ReadInt32();
                    break;
                default:
                    // Example: offset 16 becomes 8 and sets corner3; a stray offset such as 2
                    // becomes -6 and falls into the corner struct's ignoring default.
                    cornerHeights.SetValue(offset - cornerHeightsOffset, data, ptr);
                    break;
            }
        }

        public void SetValue(int offset, string data)
        {
        }

        public void SetValue(int offset, cynovik.Symbol data)
        {
        }
    }
}
