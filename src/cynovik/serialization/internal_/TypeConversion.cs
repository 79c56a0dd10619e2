/*
 * Converts values between the stored bytes of typed fields and .NET values, choosing the layout by
 * a FieldType's primitive type. The Read overloads decode bytes at an index, Write<T> encodes a
 * value in the field's own width, and ConvertNumeric re-encodes one numeric field as another.
 * Bytes pass through fixed 8-byte static buffers, read by a BinaryReader or filled by a
 * BinaryWriter, so stored numbers are little-endian. Every caller shares those buffers and their
 * stream positions, so each method holds one static lock throughout. String, symbol, object and
 * array fields hold indices that the Database resolves.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;
using cynovik.serialization.serialization;

namespace cynovik.serialization.internal_
{
    /// <summary>
    /// Every member is static. Between calls the class keeps only its scratch buffers and stream
    /// positions. Each conversion refills the bytes it is about to read before reading them, so
    /// nothing carries meaning from one call to the next.
    /// </summary>
    public class TypeConversion
    {
        /// <summary>
        /// Scratch input for decoding. Source bytes are copied here so BinaryReader can interpret
        /// them, and 8 bytes holds the widest primitive (Int64, Uint64, Double). A call refreshes
        /// only the first 1, 2, 4 or 8 bytes, so bytes beyond the width just copied keep older
        /// contents and are never read.
        /// </summary>
        private static byte[] buffer = new byte[8];
        /// <summary>
        /// Wraps buffer as its backing store, so bytes placed in buffer directly are visible to br,
        /// and bytes written through m_src land in buffer. The stream is fixed at 8 bytes and
        /// cannot grow. Its Position must be 0 before each decode.
        /// </summary>
        private static MemoryStream m_src = new MemoryStream(buffer);
        /// <summary>
        /// BinaryReader reads in little-endian order on every platform, which fixes the stored
        /// field layout as little-endian. Each Read call advances m_src.Position by the width it
        /// consumed, which is why every method resets it.
        /// </summary>
        private static BinaryReader br = new BinaryReader(m_src);

        /// <summary>
        /// Scratch output for encoding. BinaryWriter writes the converted value here, and only the
        /// bytes just produced are copied to the caller's array. Eight bytes fit every encoding the
        /// writers in this class produce.
        /// </summary>
        private static byte[] destBuffer = new byte[8];
        /// <summary>
        /// Fixed-size stream over destBuffer. After a write its Position equals the number of bytes
        /// just produced, and Write&lt;T&gt; uses that as the copy length. It is reset to 0 before
        /// every encode.
        /// </summary>
        private static MemoryStream m_dest = new MemoryStream(destBuffer);
        /// <summary>
        /// Writes little-endian primitives into m_dest. Write(bool), Write(sbyte) and Write(byte)
        /// emit one byte, Write(short) and Write(ushort) two, Write(int), Write(uint) and
        /// Write(float) four, and Write(long), Write(ulong) and Write(double) eight.
        /// </summary>
        private static BinaryWriter bw = new BinaryWriter(m_dest);

        /// <summary>
        ///   This object is for locking the code in the different version of Read method , see below
        ///   it is a static object shared by all threads for supporting multithreading
        /// </summary>
        private static object tcLockObject = new object();

        /// <summary>
        /// Decodes the field at data[ind] into result, choosing a conversion by the pair (T, field
        /// primitive type). It returns false, with result untouched, when the pair is unsupported.
        /// Numeric, bool and char targets accept any numeric, boolean or char field and convert
        /// with C# casts. Symbol, Object and Array targets are chosen by the runtime type of the
        /// value already in result, so the caller must pass a non-null instance for those. The
        /// new() constraint excludes string, which has its own overload below.
        /// </summary>
        public static bool Read<T>(Database db, int objectIndex, int objectDataOffset,
            byte[] data, int ind, FieldType fieldType, ref T result)
            where T : IComparable<T>, new()
        {

            // The whole decode runs under the shared lock: filling buffer, every br call and any
            // Database lookup. Without it, another thread could overwrite buffer or move
            // m_src.Position between the copy and the read.
            lock (tcLockObject)
            {
                // The first pass copies exactly the field's stored width into buffer, keyed only
                // by the field type, so the target-type switch below can read from offset 0. Field
                // types not listed here (such as String, InlineStruct or POD) copy nothing, and
                // none of their paths below read buffer.
                switch (fieldType.primitiveType)
                {
                    // One-byte fields; a Boolean is stored as a single byte.
                    case PrimitiveType.PrimitiveTypeInt8:
                    case PrimitiveType.PrimitiveTypeUint8:
                    case PrimitiveType.PrimitiveTypeBoolean:
                        buffer[0] = data[ind];
                        break;
                    // Two-byte fields. Char is stored as its UTF-16 code unit, and Symbol as a
                    // 16-bit index that the Symbol branch below resolves through the Database.
                    case PrimitiveType.PrimitiveTypeInt16:
                    case PrimitiveType.PrimitiveTypeUint16:
                    case PrimitiveType.PrimitiveTypeChar:
                    case PrimitiveType.PrimitiveTypeSymbol:
                        buffer[0] = data[ind];
                        buffer[1] = data[ind + 1];
                        break;
                    // Four-byte fields. Reference and Array hold a 32-bit object index, and Enum
                    // and BitField are decoded as signed 32-bit integers throughout this class.
                    case PrimitiveType.PrimitiveTypeInt32:
                    case PrimitiveType.PrimitiveTypeUint32:
                    case PrimitiveType.PrimitiveTypeFloat:
                    case PrimitiveType.PrimitiveTypeReference:
                    case PrimitiveType.PrimitiveTypeArray:
                    case PrimitiveType.PrimitiveTypeEnum:
                    case PrimitiveType.PrimitiveTypeBitField:
                        buffer[0] = data[ind];
                        buffer[1] = data[ind + 1];
                        buffer[2] = data[ind + 2];
                        buffer[3] = data[ind + 3];
                        break;
                    // Eight-byte fields are copied in one call; data must hold at least ind + 8
                    // bytes, or Array.Copy throws.
                    case PrimitiveType.PrimitiveTypeInt64:
                    case PrimitiveType.PrimitiveTypeUint64:
                    case PrimitiveType.PrimitiveTypeDouble:
                        System.Array.Copy(data, ind, buffer, 0, 8);
                        break;
                }
                // The copy above wrote into buffer directly, not through the stream, so Position
                // still sits wherever the last read left it. Resetting it makes br start at byte
                // 0.
                m_src.Position = 0;

                // For a given generic instantiation the typeof(T) comparisons are constant, so
                // only one branch runs. The (T)(object) double cast boxes the concrete value and
                // unboxes it as T. The boxed type must equal T exactly, which is why every case
                // first casts to the target type.
                if (typeof(T) == typeof(sbyte))
                    switch (fieldType.primitiveType)
                    {
                        // Same-type read with no conversion; every numeric branch below has one
                        // such identity case.
                        case PrimitiveType.PrimitiveTypeInt8:
                            result = (T)(object)br.ReadSByte();
                            return true;
                        case PrimitiveType.PrimitiveTypeUint8:
                            // In the default unchecked context, unsigned-to-signed narrowing keeps
                            // the bit pattern: a stored 200 becomes -56.
                            result = (T)(object)(sbyte)br.ReadByte();
                            return true;
                        case PrimitiveType.PrimitiveTypeInt16:
                            // Wider integers keep only their low 8 bits: a stored Int16 of 300
                            // (0x012C) yields 0x2C, which is 44.
                            result = (T)(object)(sbyte)br.ReadInt16();
                            return true;
                        case PrimitiveType.PrimitiveTypeUint16:
                            result = (T)(object)(sbyte)br.ReadUInt16();
                            return true;
                        case PrimitiveType.PrimitiveTypeInt32:
                        // Enum and BitField share the Int32 path, so their raw 32-bit value
                        // converts like any signed int.
                        case PrimitiveType.PrimitiveTypeEnum:
                        case PrimitiveType.PrimitiveTypeBitField:
                            result = (T)(object)(sbyte)br.ReadInt32();
                            return true;
                        case PrimitiveType.PrimitiveTypeUint32:
                            result = (T)(object)(sbyte)br.ReadUInt32();
                            return true;
                        case PrimitiveType.PrimitiveTypeInt64:
                            result = (T)(object)(sbyte)br.ReadInt64();
                            return true;
                        case PrimitiveType.PrimitiveTypeUint64:
                            result = (T)(object)(sbyte)br.ReadUInt64();
                            return true;
                        case PrimitiveType.PrimitiveTypeBoolean:
                            // ReadBoolean treats any nonzero byte as true, so a stored 2 also
                            // becomes 1 here.
                            result = (T)(object)(br.ReadBoolean() ? (sbyte)1 : (sbyte)0);
                            return true;
                        case PrimitiveType.PrimitiveTypeChar:
                            // A Char field is read as its 16-bit code unit and then narrowed like
                            // a Uint16.
                            result = (T)(object)(sbyte)br.ReadUInt16();
                            return true;
                        case PrimitiveType.PrimitiveTypeFloat:
                            // Floating-point sources truncate toward zero when in range: 3.9f
                            // gives 3 and -3.9f gives -3.
                            result = (T)(object)(sbyte)br.ReadSingle();
                            return true;
                        case PrimitiveType.PrimitiveTypeDouble:
                            result = (T)(object)(sbyte)br.ReadDouble();
                            return true;
                        // Reference, Array, Symbol, String and other non-numeric fields give this
                        // target nothing. Even when their bytes were copied into buffer above, the
                        // call returns false.
                        default:
                            return false;
                    }
                else if (typeof(T) == typeof(byte))
                    switch (fieldType.primitiveType)
                    {
                        // Target byte: a stored Int8 of -1 reinterprets as 255. The remaining
                        // cases mirror the sbyte branch with an unsigned result.
                        case PrimitiveType.PrimitiveTypeInt8:
                            result = (T)(object)(byte)br.ReadSByte();
                            return true;
                        case PrimitiveType.PrimitiveTypeUint8:
                            result = (T)(object)br.ReadByte();
                            return true;
                        case PrimitiveType.PrimitiveTypeInt16:
                            result = (T)(object)(byte)br.ReadInt16();
                            return true;
                        case PrimitiveType.PrimitiveTypeUint16:
                            result = (T)(object)(byte)br.ReadUInt16();
                            return true;
                        case PrimitiveType.PrimitiveTypeInt32:
                        case PrimitiveType.PrimitiveTypeEnum:
                        case PrimitiveType.PrimitiveTypeBitField:
                            result = (T)(object)(byte)br.ReadInt32();
                            return true;
                        case PrimitiveType.PrimitiveTypeUint32:
                            result = (T)(object)(byte)br.ReadUInt32();
                            return true;
                        case PrimitiveType.PrimitiveTypeInt64:
                            result = (T)(object)(byte)br.ReadInt64();
                            return true;
                        case PrimitiveType.PrimitiveTypeUint64:
                            result = (T)(object)(byte)br.ReadUInt64();
                            return true;
                        case PrimitiveType.PrimitiveTypeBoolean:
                            // Any nonzero stored byte gives 1, zero gives 0.
                            result = (T)(object)(br.ReadBoolean() ? (byte)1 : (byte)0);
                            return true;
                        case PrimitiveType.PrimitiveTypeChar:
                            result = (T)(object)(byte)br.ReadUInt16();
                            return true;
                        case PrimitiveType.PrimitiveTypeFloat:
                            result = (T)(object)(byte)br.ReadSingle();
                            return true;
                        case PrimitiveType.PrimitiveTypeDouble:
                            result = (T)(object)(byte)br.ReadDouble();
                            return true;
                        default:
                            return false;
                    }
                else if (typeof(T) == typeof(short))
                    switch (fieldType.primitiveType)
                    {
                        // Target short: 8-bit sources widen exactly, so an Int8 of -5 stays -5 and
                        // a Uint8 of 200 stays 200.
                        case PrimitiveType.PrimitiveTypeInt8:
                            result = (T)(object)(short)br.ReadSByte();
                            return true;
                        case PrimitiveType.PrimitiveTypeUint8:
                            result = (T)(object)(short)br.ReadByte();
                            return true;
                        case PrimitiveType.PrimitiveTypeInt16:
                            result = (T)(object)br.ReadInt16();
                            return true;
                        // A Uint16 above 32767 wraps: 65535 becomes -1 and 40000 becomes -25536.
                        case PrimitiveType.PrimitiveTypeUint16:
                            result = (T)(object)(short)br.ReadUInt16();
                            return true;
                        case PrimitiveType.PrimitiveTypeInt32:
                        case PrimitiveType.PrimitiveTypeEnum:
                        case PrimitiveType.PrimitiveTypeBitField:
                            // Int32, Enum and BitField values keep their low 16 bits: 70000
                            // (0x11170) becomes 0x1170, which is 4464.
                            result = (T)(object)(short)br.ReadInt32();
                            return true;
                        case PrimitiveType.PrimitiveTypeUint32:
                            result = (T)(object)(short)br.ReadUInt32();
                            return true;
                        case PrimitiveType.PrimitiveTypeInt64:
                            result = (T)(object)(short)br.ReadInt64();
                            return true;
                        case PrimitiveType.PrimitiveTypeUint64:
                            result = (T)(object)(short)br.ReadUInt64();
                            return true;
                        case PrimitiveType.PrimitiveTypeBoolean:
                            result = (T)(object)(br.ReadBoolean() ? (short)1 : (short)0);
                            return true;
                        case PrimitiveType.PrimitiveTypeChar:
                            result = (T)(object)(short)br.ReadUInt16();
                            return true;
                        case PrimitiveType.PrimitiveTypeFloat:
                            result = (T)(object)(short)br.ReadSingle();
                            return true;
                        case PrimitiveType.PrimitiveTypeDouble:
                            result = (T)(object)(short)br.ReadDouble();
                            return true;
                        default:
                            return false;
                    }
                else if (typeof(T) == typeof(ushort))
                    switch (fieldType.primitiveType)
                    {
                        // Target ushort: negative sources wrap modulo 65536, so an Int8 of -1
                        // becomes 65535 and an Int16 of -2 becomes 65534.
                        case PrimitiveType.PrimitiveTypeInt8:
                            result = (T)(object)(ushort)br.ReadSByte();
                            return true;
                        case PrimitiveType.PrimitiveTypeUint8:
                            result = (T)(object)(ushort)br.ReadByte();
                            return true;
                        case PrimitiveType.PrimitiveTypeInt16:
                            result = (T)(object)(ushort)br.ReadInt16();
                            return true;
                        case PrimitiveType.PrimitiveTypeUint16:
                            result = (T)(object)br.ReadUInt16();
                            return true;
                        case PrimitiveType.PrimitiveTypeInt32:
                        case PrimitiveType.PrimitiveTypeEnum:
                        case PrimitiveType.PrimitiveTypeBitField:
                            result = (T)(object)(ushort)br.ReadInt32();
                            return true;
                        case PrimitiveType.PrimitiveTypeUint32:
                            result = (T)(object)(ushort)br.ReadUInt32();
                            return true;
                        case PrimitiveType.PrimitiveTypeInt64:
                            result = (T)(object)(ushort)br.ReadInt64();
                            return true;
                        case PrimitiveType.PrimitiveTypeUint64:
                            result = (T)(object)(ushort)br.ReadUInt64();
                            return true;
                        case PrimitiveType.PrimitiveTypeBoolean:
                            result = (T)(object)(br.ReadBoolean() ? (ushort)1 : (ushort)0);
                            return true;
                        case PrimitiveType.PrimitiveTypeChar:
                            // A Char field's code unit is returned unchanged as a ushort; 'A'
                            // gives 65.
                            result = (T)(object)br.ReadUInt16();
                            return true;
                        case PrimitiveType.PrimitiveTypeFloat:
                            result = (T)(object)(ushort)br.ReadSingle();
                            return true;
                        case PrimitiveType.PrimitiveTypeDouble:
                            result = (T)(object)(ushort)br.ReadDouble();
                            return true;
                        default:
                            return false;
                    }
                else if (typeof(T) == typeof(int))
                    switch (fieldType.primitiveType)
                    {
                        // Target int: 8- and 16-bit sources widen without loss, with sign
                        // extension for the signed ones and zero extension for the unsigned ones.
                        case PrimitiveType.PrimitiveTypeInt8:
                            result = (T)(object)(int)br.ReadSByte();
                            return true;
                        case PrimitiveType.PrimitiveTypeUint8:
                            result = (T)(object)(int)br.ReadByte();
                            return true;
                        case PrimitiveType.PrimitiveTypeInt16:
                            result = (T)(object)(int)br.ReadInt16();
                            return true;
                        case PrimitiveType.PrimitiveTypeUint16:
                            result = (T)(object)(int)br.ReadUInt16();
                            return true;
                        case PrimitiveType.PrimitiveTypeInt32:
                        case PrimitiveType.PrimitiveTypeEnum:
                        case PrimitiveType.PrimitiveTypeBitField:
                            result = (T)(object)br.ReadInt32();
                            return true;
                        case PrimitiveType.PrimitiveTypeUint32:
                            // Uint32 values above int.MaxValue wrap: 4294967295 becomes -1 and
                            // 2147483648 becomes -2147483648.
                            result = (T)(object)(int)br.ReadUInt32();
                            return true;
                        case PrimitiveType.PrimitiveTypeInt64:
                            // An Int64 keeps its low 32 bits: 4294967297 (2^32 + 1) becomes 1.
                            result = (T)(object)(int)br.ReadInt64();
                            return true;
                        case PrimitiveType.PrimitiveTypeUint64:
                            result = (T)(object)(int)br.ReadUInt64();
                            return true;
                        case PrimitiveType.PrimitiveTypeBoolean:
                            result = (T)(object)(br.ReadBoolean() ? 1 : 0);
                            return true;
                        case PrimitiveType.PrimitiveTypeChar:
                            result = (T)(object)(int)br.ReadUInt16();
                            return true;
                        case PrimitiveType.PrimitiveTypeFloat:
                            // Float to int truncates toward zero: 2.7f gives 2 and -2.7f gives -2.
                            result = (T)(object)(int)br.ReadSingle();
                            return true;
                        case PrimitiveType.PrimitiveTypeDouble:
                            result = (T)(object)(int)br.ReadDouble();
                            return true;
                        default:
                            return false;
                    }
                else if (typeof(T) == typeof(uint))
                    switch (fieldType.primitiveType)
                    {
                        // Target uint: a signed source is sign-extended then reinterpreted, so an
                        // Int8 of -1 becomes 4294967295.
                        case PrimitiveType.PrimitiveTypeInt8:
                            result = (T)(object)(uint)br.ReadSByte();
                            return true;
                        case PrimitiveType.PrimitiveTypeUint8:
                            result = (T)(object)(uint)br.ReadByte();
                            return true;
                        case PrimitiveType.PrimitiveTypeInt16:
                            result = (T)(object)(uint)br.ReadInt16();
                            return true;
                        case PrimitiveType.PrimitiveTypeUint16:
                            result = (T)(object)(uint)br.ReadUInt16();
                            return true;
                        case PrimitiveType.PrimitiveTypeInt32:
                        case PrimitiveType.PrimitiveTypeEnum:
                        case PrimitiveType.PrimitiveTypeBitField:
                            result = (T)(object)(uint)br.ReadInt32();
                            return true;
                        case PrimitiveType.PrimitiveTypeUint32:
                            result = (T)(object)br.ReadUInt32();
                            return true;
                        case PrimitiveType.PrimitiveTypeInt64:
                            result = (T)(object)(uint)br.ReadInt64();
                            return true;
                        case PrimitiveType.PrimitiveTypeUint64:
                            result = (T)(object)(uint)br.ReadUInt64();
                            return true;
                        case PrimitiveType.PrimitiveTypeBoolean:
                            // The conditional of two int literals has type int, so the 1 or 0 is
                            // cast to uint before boxing; boxing an int here would make the unbox
                            // to T fail.
                            result = (T)(object)(uint)(br.ReadBoolean() ? 1 : 0);
                            return true;
                        case PrimitiveType.PrimitiveTypeChar:
                            result = (T)(object)(uint)br.ReadUInt16();
                            return true;
                        case PrimitiveType.PrimitiveTypeFloat:
                            result = (T)(object)(uint)br.ReadSingle();
                            return true;
                        case PrimitiveType.PrimitiveTypeDouble:
                            result = (T)(object)(uint)br.ReadDouble();
                            return true;
                        default:
                            return false;
                    }
                else if (typeof(T) == typeof(long))
                    switch (fieldType.primitiveType)
                    {
                        // Target long: every integer source of 32 bits or less fits, so these
                        // cases are exact.
                        case PrimitiveType.PrimitiveTypeInt8:
                            result = (T)(object)(long)br.ReadSByte();
                            return true;
                        case PrimitiveType.PrimitiveTypeUint8:
                            result = (T)(object)(long)br.ReadByte();
                            return true;
                        case PrimitiveType.PrimitiveTypeInt16:
                            result = (T)(object)(long)br.ReadInt16();
                            return true;
                        case PrimitiveType.PrimitiveTypeUint16:
                            result = (T)(object)(long)br.ReadUInt16();
                            return true;
                        case PrimitiveType.PrimitiveTypeInt32:
                        case PrimitiveType.PrimitiveTypeEnum:
                        case PrimitiveType.PrimitiveTypeBitField:
                            result = (T)(object)(long)br.ReadInt32();
                            return true;
                        case PrimitiveType.PrimitiveTypeUint32:
                            result = (T)(object)(long)br.ReadUInt32();
                            return true;
                        case PrimitiveType.PrimitiveTypeInt64:
                            result = (T)(object)br.ReadInt64();
                            return true;
                        case PrimitiveType.PrimitiveTypeUint64:
                            // A Uint64 above long.MaxValue wraps to a negative number with the
                            // same bits: 18446744073709551615 becomes -1.
                            result = (T)(object)(long)br.ReadUInt64();
                            return true;
                        case PrimitiveType.PrimitiveTypeBoolean:
                            // 1L and 0L give the conditional the type long, so no further cast is
                            // needed before boxing.
                            result = (T)(object)(br.ReadBoolean() ? 1L : 0L);
                            return true;
                        case PrimitiveType.PrimitiveTypeChar:
                            result = (T)(object)(long)br.ReadUInt16();
                            return true;
                        case PrimitiveType.PrimitiveTypeFloat:
                            result = (T)(object)(long)br.ReadSingle();
                            return true;
                        case PrimitiveType.PrimitiveTypeDouble:
                            result = (T)(object)(long)br.ReadDouble();
                            return true;
                        default:
                            return false;
                    }
                else if (typeof(T) == typeof(ulong))
                    switch (fieldType.primitiveType)
                    {
                        // Target ulong: signed sources are sign-extended, so an Int8 or Int32 of
                        // -1 becomes 18446744073709551615.
                        case PrimitiveType.PrimitiveTypeInt8:
                            result = (T)(object)(ulong)br.ReadSByte();
                            return true;
                        case PrimitiveType.PrimitiveTypeUint8:
                            result = (T)(object)(ulong)br.ReadByte();
                            return true;
                        case PrimitiveType.PrimitiveTypeInt16:
                            result = (T)(object)(ulong)br.ReadInt16();
                            return true;
                        case PrimitiveType.PrimitiveTypeUint16:
                            result = (T)(object)(ulong)br.ReadUInt16();
                            return true;
                        case PrimitiveType.PrimitiveTypeInt32:
                        case PrimitiveType.PrimitiveTypeEnum:
                        case PrimitiveType.PrimitiveTypeBitField:
                            result = (T)(object)(ulong)br.ReadInt32();
                            return true;
                        case PrimitiveType.PrimitiveTypeUint32:
                            result = (T)(object)(ulong)br.ReadUInt32();
                            return true;
                        case PrimitiveType.PrimitiveTypeInt64:
                            result = (T)(object)(ulong)br.ReadInt64();
                            return true;
                        case PrimitiveType.PrimitiveTypeUint64:
                            // Identity case: the 8 stored bytes are returned as a ulong exactly.
                            result = (T)(object)br.ReadUInt64();
                            return true;
                        case PrimitiveType.PrimitiveTypeBoolean:
                            result = (T)(object)(ulong)(br.ReadBoolean() ? 1L : 0L);
                            return true;
                        case PrimitiveType.PrimitiveTypeChar:
                            result = (T)(object)(ulong)br.ReadUInt16();
                            return true;
                        case PrimitiveType.PrimitiveTypeFloat:
                            result = (T)(object)(ulong)br.ReadSingle();
                            return true;
                        case PrimitiveType.PrimitiveTypeDouble:
                            result = (T)(object)(ulong)br.ReadDouble();
                            return true;
                        default:
                            return false;
                    }
                else if (typeof(T) == typeof(float))
                    switch (fieldType.primitiveType)
                    {
                        // Target float: 8- and 16-bit integers convert exactly, since float
                        // represents every integer up to 16777216.
                        case PrimitiveType.PrimitiveTypeInt8:
                            result = (T)(object)(float)br.ReadSByte();
                            return true;
                        case PrimitiveType.PrimitiveTypeUint8:
                            result = (T)(object)(float)br.ReadByte();
                            return true;
                        case PrimitiveType.PrimitiveTypeInt16:
                            result = (T)(object)(float)br.ReadInt16();
                            return true;
                        case PrimitiveType.PrimitiveTypeUint16:
                            result = (T)(object)(float)br.ReadUInt16();
                            return true;
                        case PrimitiveType.PrimitiveTypeInt32:
                        case PrimitiveType.PrimitiveTypeEnum:
                        case PrimitiveType.PrimitiveTypeBitField:
                            result = (T)(object)(float)br.ReadInt32();
                            return true;
                        case PrimitiveType.PrimitiveTypeUint32:
                            // Uint32 values above 16777216 round to the nearest float: 16777217
                            // becomes 16777216.
                            result = (T)(object)(float)br.ReadUInt32();
                            return true;
                        case PrimitiveType.PrimitiveTypeInt64:
                            result = (T)(object)(float)br.ReadInt64();
                            return true;
                        case PrimitiveType.PrimitiveTypeUint64:
                            // 64-bit integers also round to the nearest float, keeping about 24
                            // significant bits.
                            result = (T)(object)(float)br.ReadUInt64();
                            return true;
                        case PrimitiveType.PrimitiveTypeBoolean:
                            result = (T)(object)(br.ReadBoolean() ? 1f : 0f);
                            return true;
                        case PrimitiveType.PrimitiveTypeChar:
                            result = (T)(object)(float)br.ReadUInt16();
                            return true;
                        case PrimitiveType.PrimitiveTypeFloat:
                            // ReadSingle already returns float, so the stored value passes through
                            // unchanged, including NaN and infinities.
                            result = (T)(object)(float)br.ReadSingle();
                            return true;
                        case PrimitiveType.PrimitiveTypeDouble:
                            // Narrowing a double rounds to the nearest float, and values beyond
                            // float's range become infinity; 1e300 gives positive infinity.
                            result = (T)(object)(float)br.ReadDouble();
                            return true;
                        default:
                            return false;
                    }
                else if (typeof(T) == typeof(double))
                    switch (fieldType.primitiveType)
                    {
                        case PrimitiveType.PrimitiveTypeInt8:
                            // Target double: every source up to 32 bits and every float converts
                            // exactly, as double has a 53-bit significand.
                            result = (T)(object)(double)br.ReadSByte();
                            return true;
                        case PrimitiveType.PrimitiveTypeUint8:
                            result = (T)(object)(double)br.ReadByte();
                            return true;
                        case PrimitiveType.PrimitiveTypeInt16:
                            result = (T)(object)(double)br.ReadInt16();
                            return true;
                        case PrimitiveType.PrimitiveTypeUint16:
                            result = (T)(object)(double)br.ReadUInt16();
                            return true;
                        case PrimitiveType.PrimitiveTypeInt32:
                        case PrimitiveType.PrimitiveTypeEnum:
                        case PrimitiveType.PrimitiveTypeBitField:
                            result = (T)(object)(double)br.ReadInt32();
                            return true;
                        case PrimitiveType.PrimitiveTypeUint32:
                            result = (T)(object)(double)br.ReadUInt32();
                            return true;
                        case PrimitiveType.PrimitiveTypeInt64:
                            // Int64 and Uint64 values above 2^53 may round: 9007199254740993
                            // becomes 9007199254740992.
                            result = (T)(object)(double)br.ReadInt64();
                            return true;
                        case PrimitiveType.PrimitiveTypeUint64:
                            result = (T)(object)(double)br.ReadUInt64();
                            return true;
                        case PrimitiveType.PrimitiveTypeBoolean:
                            result = (T)(object)(br.ReadBoolean() ? 1d : 0d);
                            return true;
                        case PrimitiveType.PrimitiveTypeChar:
                            result = (T)(object)(double)br.ReadUInt16();
                            return true;
                        case PrimitiveType.PrimitiveTypeFloat:
                            result = (T)(object)(double)br.ReadSingle();
                            return true;
                        case PrimitiveType.PrimitiveTypeDouble:
                            result = (T)(object)(double)br.ReadDouble();
                            return true;
                        default:
                            return false;
                    }
                else if (typeof(T) == typeof(bool))
                    switch (fieldType.primitiveType)
                    {
                        case PrimitiveType.PrimitiveTypeInt8:
                            // Target bool: every numeric source maps to value != 0, so any nonzero
                            // integer is true.
                            result = (T)(object)(br.ReadSByte() != 0);
                            return true;
                        case PrimitiveType.PrimitiveTypeUint8:
                            result = (T)(object)(br.ReadByte() != 0);
                            return true;
                        case PrimitiveType.PrimitiveTypeInt16:
                            result = (T)(object)(br.ReadInt16() != 0);
                            return true;
                        case PrimitiveType.PrimitiveTypeUint16:
                            result = (T)(object)(br.ReadUInt16() != 0);
                            return true;
                        case PrimitiveType.PrimitiveTypeInt32:
                        case PrimitiveType.PrimitiveTypeEnum:
                        case PrimitiveType.PrimitiveTypeBitField:
                            result = (T)(object)(br.ReadInt32() != 0);
                            return true;
                        case PrimitiveType.PrimitiveTypeUint32:
                            result = (T)(object)(br.ReadUInt32() != 0);
                            return true;
                        case PrimitiveType.PrimitiveTypeInt64:
                            result = (T)(object)(br.ReadInt64() != 0);
                            return true;
                        case PrimitiveType.PrimitiveTypeUint64:
                            result = (T)(object)(br.ReadUInt64() != 0);
                            return true;
                        case PrimitiveType.PrimitiveTypeBoolean:
                            // A Boolean field keeps ReadBoolean's rule that any nonzero stored
                            // byte is true.
                            result = (T)(object)br.ReadBoolean();
                            return true;
                        case PrimitiveType.PrimitiveTypeChar:
                            result = (T)(object)(br.ReadUInt16() != 0);
                            return true;
                        case PrimitiveType.PrimitiveTypeFloat:
                            // For floating sources NaN compares unequal to 0 and reads as true,
                            // while -0.0 equals 0 and reads as false.
                            result = (T)(object)(br.ReadSingle() != 0);
                            return true;
                        case PrimitiveType.PrimitiveTypeDouble:
                            result = (T)(object)(br.ReadDouble() != 0);
                            return true;
                        default:
                            return false;
                    }
                else if (typeof(T) == typeof(Char))
                    switch (fieldType.primitiveType)
                    {
                        case PrimitiveType.PrimitiveTypeInt8:
                            // Target char: an Int8 of -1 becomes code unit 65535, since the
                            // sign-extended value is reduced modulo 65536.
                            result = (T)(object)(char)br.ReadSByte();
                            return true;
                        case PrimitiveType.PrimitiveTypeUint8:
                            result = (T)(object)(char)br.ReadByte();
                            return true;
                        case PrimitiveType.PrimitiveTypeInt16:
                            result = (T)(object)(char)br.ReadInt16();
                            return true;
                        case PrimitiveType.PrimitiveTypeUint16:
                            result = (T)(object)(char)br.ReadUInt16();
                            return true;
                        case PrimitiveType.PrimitiveTypeInt32:
                        case PrimitiveType.PrimitiveTypeEnum:
                        case PrimitiveType.PrimitiveTypeBitField:
                            // 32- and 64-bit sources keep only their low 16 bits: 65601 becomes
                            // code unit 65, which is 'A'.
                            result = (T)(object)(char)br.ReadInt32();
                            return true;
                        case PrimitiveType.PrimitiveTypeUint32:
                            result = (T)(object)(char)br.ReadUInt32();
                            return true;
                        case PrimitiveType.PrimitiveTypeInt64:
                            result = (T)(object)(char)br.ReadInt64();
                            return true;
                        case PrimitiveType.PrimitiveTypeUint64:
                            result = (T)(object)(char)br.ReadUInt64();
                            return true;
                        case PrimitiveType.PrimitiveTypeBoolean:
                            // A Boolean becomes code unit 1 or 0, not the digit characters '1' or
                            // '0'.
                            result = (T)(object)(br.ReadBoolean() ? '\x01' : '\0');
                            return true;
                        case PrimitiveType.PrimitiveTypeChar:
                            result = (T)(object)(char)br.ReadUInt16();
                            return true;
                        case PrimitiveType.PrimitiveTypeFloat:
                            // Floating sources are truncated to a ushort first, and the code unit
                            // is taken from that: 65.9f becomes 65, which is 'A'.
                            result = (T)(object)(char)(ushort)br.ReadSingle();
                            return true;
                        case PrimitiveType.PrimitiveTypeDouble:
                            result = (T)(object)(char)(ushort)br.ReadDouble();
                            return true;
                        default:
                            return false;
                    }
                else if (result is Symbol)
                {
                    // This branch is reached when T is none of the primitive targets above and
                    // result currently holds a Symbol. Only a Symbol field can fill it.
                    if (fieldType.primitiveType != PrimitiveType.PrimitiveTypeSymbol)
                        return false;
                    // The two bytes copied in the first pass hold the symbol's index, which the
                    // Database turns into the Symbol returned.
                    ushort val = br.ReadUInt16();
                    Symbol s = db.GetSymbol((int)val);
                    result = (T)(object)s;
                    return true;
                }
                else if (result is cynovik.serialization.Object)
                {
                    // A Reference field stores a 32-bit object index, resolved through
                    // db.GetObject.
                    if (fieldType.primitiveType == PrimitiveType.PrimitiveTypeReference)
                    {
                        int objRef = br.ReadInt32();
                        cynovik.serialization.Object o = db.GetObject(objRef);
                        result = (T)(object)o;
                        return true;

                    }
                    else if (fieldType.primitiveType == PrimitiveType.PrimitiveTypeInlineStruct)
                    {
                        // An inline struct's bytes sit inside this object's data, so nothing was
                        // copied into buffer. ind is passed by ref but is this method's own
                        // parameter, so any change GetObjectDataOffset makes to it is not seen by
                        // the caller.
                        int offset = db.GetObjectDataOffset(objectIndex, data, ref ind);
                        // For InlineStruct fields, param carries the struct index. The new Object
                        // is built from the owning object index, that struct index and the
                        // computed offset.
                        int structIndex = fieldType.param;
                        cynovik.serialization.Object o = new cynovik.serialization.Object(db, objectIndex, structIndex, offset);
                        result = (T)(object)o;
                        return true;
                    }
                    // Other field types cannot produce an Object.
                    return false;

                }
                else if (result is cynovik.serialization.Array)
                {
                    // An array may be stored in either a Reference or an Array field; both hold a
                    // 32-bit index.
                    if (fieldType.primitiveType == PrimitiveType.PrimitiveTypeReference || fieldType.primitiveType == PrimitiveType.PrimitiveTypeArray)
                    {
                        int objRef = br.ReadInt32();
                        // An index of -1 is not looked up. A new Array bound to db with index -1
                        // is returned instead, so the caller always gets an Array instance.
                        cynovik.serialization.Array o = objRef == -1 ? new cynovik.serialization.Array(db, -1) : db.GetArray(objRef);
                        result = (T)(object)o;
                        return true;

                    }
                    return false;
                }
                else if (fieldType.primitiveType == PrimitiveType.PrimitiveTypePOD && fieldType.param == Marshal.SizeOf(result))
                {
                    return true;
                 }
                // Any other target type, such as decimal or DateTime, ends here as unsupported.
                return false;
            }

        }

        /// <summary>
        /// Non-generic float decode. It follows the same field rules as Read&lt;T&gt; with T =
        /// float but avoids boxing, and each case copies its bytes just before reading them. It
        /// returns false, leaving result unchanged, for non-numeric field types.
        /// </summary>
        public static bool Read(Database db, int objectIndex, int objectDataOffset,
            byte[] data, int ind, FieldType fieldType, ref float result)
        {
            // Same shared lock as every other method, since buffer and m_src are the same objects.
            lock (tcLockObject)
            {
                // Resetting Position first is enough here: the cases write into buffer directly,
                // and that does not move the stream.
                m_src.Position = 0;
                switch (fieldType.primitiveType)
                {
                    // Each case fills only the bytes it is about to read, so older bytes past that
                    // width are never consulted.
                    case PrimitiveType.PrimitiveTypeInt8:
                        buffer[0] = data[ind];
                        result = br.ReadSByte();
                        break;
                    case PrimitiveType.PrimitiveTypeUint8:
                        buffer[0] = data[ind];
                        // Integer reads convert implicitly to float; values up to 16777216 are
                        // exact.
                        result = br.ReadByte();
                        break;
                    case PrimitiveType.PrimitiveTypeInt16:
                        buffer[0] = data[ind];
                        buffer[1] = data[ind + 1];
                        result = br.ReadInt16();
                        break;
                    case PrimitiveType.PrimitiveTypeUint16:
                        buffer[0] = data[ind];
                        buffer[1] = data[ind + 1];
                        result = br.ReadUInt16();
                        break;
                    case PrimitiveType.PrimitiveTypeInt32:
                    case PrimitiveType.PrimitiveTypeEnum:
                    // Enum and BitField are decoded as signed 32-bit integers, like Int32.
                    case PrimitiveType.PrimitiveTypeBitField:
                        buffer[0] = data[ind];
                        buffer[1] = data[ind + 1];
                        buffer[2] = data[ind + 2];
                        buffer[3] = data[ind + 3];
                        result = br.ReadInt32();
                        break;
                    case PrimitiveType.PrimitiveTypeUint32:
                        buffer[0] = data[ind];
                        buffer[1] = data[ind + 1];
                        buffer[2] = data[ind + 2];
                        buffer[3] = data[ind + 3];
                        // Uint32 values above 16777216 round: 4294967295 becomes 4294967296.
                        result = br.ReadUInt32();
                        break;
                    case PrimitiveType.PrimitiveTypeInt64:
                        System.Array.Copy(data, ind, buffer, 0, 8);
                        // Int64 and Uint64 sources round to the nearest float, keeping about 24
                        // significant bits.
                        result = br.ReadInt64();
                        break;
                    case PrimitiveType.PrimitiveTypeUint64:
                        System.Array.Copy(data, ind, buffer, 0, 8);
                        result = br.ReadUInt64();
                        break;
                    case PrimitiveType.PrimitiveTypeBoolean:
                        buffer[0] = data[ind];
                        // Any nonzero stored byte gives 1f.
                        result = br.ReadBoolean() ? 1f : 0f;
                        break;
                    case PrimitiveType.PrimitiveTypeChar:
                        buffer[0] = data[ind];
                        buffer[1] = data[ind + 1];
                        // A Char field yields its code unit as a number: 'A' gives 65f.
                        result = br.ReadUInt16();
                        break;
                    case PrimitiveType.PrimitiveTypeFloat:
                        buffer[0] = data[ind];
                        buffer[1] = data[ind + 1];
                        buffer[2] = data[ind + 2];
                        buffer[3] = data[ind + 3];
                        result = br.ReadSingle();
                        break;
                    case PrimitiveType.PrimitiveTypeDouble:
                        System.Array.Copy(data, ind, buffer, 0, 8);
                        // Explicit narrowing from double rounds to nearest, and out-of-range
                        // doubles become infinity.
                        result = (float)br.ReadDouble();
                        break;
                    default:
                        // Reference, Array, Symbol, String and struct fields return here before
                        // result is assigned.
                        return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Reads data[ind] through data[ind + 3] as a little-endian IEEE single, with no field-type
        /// check. It always returns true. An index within 3 bytes of the end of data raises
        /// IndexOutOfRangeException on the array access.
        /// </summary>
        public static bool Read(byte[] data, int ind, ref float result)
        {

            lock (tcLockObject)
            {
                // Position is reset before the four direct writes into buffer; those writes do not
                // move it, so br starts at byte 0.
                m_src.Position = 0;
                buffer[0] = data[ind];
                buffer[1] = data[ind + 1];
                buffer[2] = data[ind + 2];
                buffer[3] = data[ind + 3];
                result = br.ReadSingle();

                return true;
            }
        }

        /// <summary>
        /// Decodes a String field. The field stores a 16-bit string index, and the Database
        /// supplies the text. Any other field type returns false, with result unchanged.
        /// </summary>
        public static bool Read(Database db, int objectIndex, int objectDataOffset,
            byte[] data, int ind, FieldType fieldType, ref string result)
        {
            lock (tcLockObject)
            {
                if (fieldType.primitiveType != PrimitiveType.PrimitiveTypeString)
                    return false;
                buffer[0] = data[ind];
                buffer[1] = data[ind + 1];
                m_src.Position = 0;
                // The stored index ranges from 0 to 65535 and is widened to int for the lookup.
                ushort val = br.ReadUInt16();
                result = db.GetString((int)val);
                return true;
            }
        }

        /// <summary>
        /// Encodes value into the field's stored form at data[ind], converting numerics with C#
        /// casts. It returns false without touching data when the pairing is unsupported. With no
        /// new() constraint, T may be string, which is stored as an index from db.GetString.
        /// Symbol, Object and Array values are recognised by the runtime type of value.
        /// </summary>
        public static bool Write<T>(Database db, byte[] data, int ind, FieldType fieldType, T value)
            where T : IComparable<T>
        {
            // The shared lock covers the write into destBuffer and the copy out of it, so another
            // thread cannot change either in between.
            lock (tcLockObject)
            {
                // Position 0 makes the encoded bytes start at destBuffer[0]; the final copy uses
                // the Position reached after writing as its length.
                m_dest.Position = 0;
                // Each primitive branch unboxes value to its exact type and then casts it to the
                // C# type matching the field. BinaryWriter's overload for that type decides how
                // many bytes are produced.
                if (typeof(T) == typeof(sbyte))
                {
                    // This unbox is valid because typeof(T) was just checked to be sbyte.
                    sbyte val = (sbyte)(object)value;
                    switch (fieldType.primitiveType)
                    {
                        case PrimitiveType.PrimitiveTypeInt8:
                            bw.Write((sbyte)val);
                            break;
                        case PrimitiveType.PrimitiveTypeUint8:
                            // Signed to unsigned keeps the bit pattern: -1 is stored as 255
                            // (0xFF).
                            bw.Write((byte)val);
                            break;
                        case PrimitiveType.PrimitiveTypeInt16:
                            // Widening sign-extends: -1 is stored as the two bytes FF FF.
                            bw.Write((short)val);
                            break;
                        case PrimitiveType.PrimitiveTypeUint16:
                            bw.Write((ushort)val);
                            break;
                        case PrimitiveType.PrimitiveTypeInt32:
                        case PrimitiveType.PrimitiveTypeEnum:
                        case PrimitiveType.PrimitiveTypeBitField:
                            bw.Write((int)val);
                            break;
                        case PrimitiveType.PrimitiveTypeUint32:
                            bw.Write((uint)val);
                            break;
                        case PrimitiveType.PrimitiveTypeInt64:
                            bw.Write((long)val);
                            break;
                        case PrimitiveType.PrimitiveTypeUint64:
                            bw.Write((ulong)val);
                            break;
                        case PrimitiveType.PrimitiveTypeBoolean:
                            // A Boolean field gets one byte: 1 for any nonzero value, 0 otherwise.
                            bw.Write(val != 0);
                            break;
                        case PrimitiveType.PrimitiveTypeChar:
                            // A Char field is written through the ushort overload, giving exactly
                            // two bytes. BinaryWriter.Write(char) would encode the character with
                            // the writer's text encoding, whose length can vary.
                            bw.Write((ushort)val);
                            break;
                        case PrimitiveType.PrimitiveTypeFloat:
                            // Integer-to-float conversions are exact at this width.
                            bw.Write((float)val);
                            break;
                        case PrimitiveType.PrimitiveTypeDouble:
                            bw.Write((double)val);
                            break;
                        default:
                            // Unsupported field types return before the copy at the end, so data
                            // is left as it was.
                            return false;
                    }
                }
                else if (typeof(T) == typeof(byte))
                {
                    // Byte source: same table as sbyte, but widening zero-extends, so 200 is
                    // stored in an Int16 field as 200.
                    byte val = (byte)(object)value;
                    switch (fieldType.primitiveType)
                    {
                        case PrimitiveType.PrimitiveTypeInt8:
                            // A byte stored as a signed 8-bit value keeps its bits: 200 is stored
                            // as 0xC8, which reads back as -56.
                            bw.Write((sbyte)val);
                            break;
                        case PrimitiveType.PrimitiveTypeUint8:
                            bw.Write(val);
                            break;
                        case PrimitiveType.PrimitiveTypeInt16:
                            bw.Write((short)val);
                            break;
                        case PrimitiveType.PrimitiveTypeUint16:
                            bw.Write((ushort)val);
                            break;
                        case PrimitiveType.PrimitiveTypeInt32:
                        case PrimitiveType.PrimitiveTypeEnum:
                        case PrimitiveType.PrimitiveTypeBitField:
                            bw.Write((int)val);
                            break;
                        case PrimitiveType.PrimitiveTypeUint32:
                            bw.Write((uint)val);
                            break;
                        case PrimitiveType.PrimitiveTypeInt64:
                            bw.Write((long)val);
                            break;
                        case PrimitiveType.PrimitiveTypeUint64:
                            bw.Write((ulong)val);
                            break;
                        case PrimitiveType.PrimitiveTypeBoolean:
                            bw.Write(val != 0);
                            break;
                        case PrimitiveType.PrimitiveTypeChar:
                            bw.Write((ushort)val);
                            break;
                        case PrimitiveType.PrimitiveTypeFloat:
                            bw.Write((float)val);
                            break;
                        case PrimitiveType.PrimitiveTypeDouble:
                            bw.Write((double)val);
                            break;
                        default:
                            return false;
                    }
                }
                else if (typeof(T) == typeof(short))
                {
                    // Short source: narrowing keeps the low bits and widening sign-extends.
                    short val = (short)(object)value;
                    switch (fieldType.primitiveType)
                    {
                        case PrimitiveType.PrimitiveTypeInt8:
                            // Only the low byte survives: 300 is stored as 44.
                            bw.Write((sbyte)val);
                            break;
                        case PrimitiveType.PrimitiveTypeUint8:
                            bw.Write((byte)val);
                            break;
                        case PrimitiveType.PrimitiveTypeInt16:
                            bw.Write(val);
                            break;
                        case PrimitiveType.PrimitiveTypeUint16:
                            bw.Write((ushort)val);
                            break;
                        case PrimitiveType.PrimitiveTypeInt32:
                        case PrimitiveType.PrimitiveTypeEnum:
                        case PrimitiveType.PrimitiveTypeBitField:
                            bw.Write((int)val);
                            break;
                        case PrimitiveType.PrimitiveTypeUint32:
                            bw.Write((uint)val);
                            break;
                        case PrimitiveType.PrimitiveTypeInt64:
                            bw.Write((long)val);
                            break;
                        case PrimitiveType.PrimitiveTypeUint64:
                            bw.Write((ulong)val);
                            break;
                        case PrimitiveType.PrimitiveTypeBoolean:
                            bw.Write(val != 0);
                            break;
                        case PrimitiveType.PrimitiveTypeChar:
                            bw.Write((ushort)val);
                            break;
                        case PrimitiveType.PrimitiveTypeFloat:
                            bw.Write((float)val);
                            break;
                        case PrimitiveType.PrimitiveTypeDouble:
                            bw.Write((double)val);
                            break;
                        default:
                            return false;
                    }
                }
                else if (typeof(T) == typeof(ushort))
                {
                    ushort val = (ushort)(object)value;
                    switch (fieldType.primitiveType)
                    {
                        case PrimitiveType.PrimitiveTypeInt8:
                            // A ushort stored as Int8 keeps its low byte: 65535 is stored as 0xFF.
                            bw.Write((sbyte)val);
                            break;
                        case PrimitiveType.PrimitiveTypeUint8:
                            bw.Write((byte)val);
                            break;
                        case PrimitiveType.PrimitiveTypeInt16:
                            bw.Write((short)val);
                            break;
                        case PrimitiveType.PrimitiveTypeUint16:
                            bw.Write(val);
                            break;
                        case PrimitiveType.PrimitiveTypeInt32:
                        case PrimitiveType.PrimitiveTypeEnum:
                        case PrimitiveType.PrimitiveTypeBitField:
                            bw.Write((int)val);
                            break;
                        case PrimitiveType.PrimitiveTypeUint32:
                            bw.Write((uint)val);
                            break;
                        case PrimitiveType.PrimitiveTypeInt64:
                            bw.Write((long)val);
                            break;
                        case PrimitiveType.PrimitiveTypeUint64:
                            bw.Write((ulong)val);
                            break;
                        case PrimitiveType.PrimitiveTypeBoolean:
                            bw.Write(val != 0);
                            break;
                        case PrimitiveType.PrimitiveTypeChar:
                            // A ushort is written as the Char field's code unit unchanged.
                            bw.Write((ushort)val);
                            break;
                        case PrimitiveType.PrimitiveTypeFloat:
                            bw.Write((float)val);
                            break;
                        case PrimitiveType.PrimitiveTypeDouble:
                            bw.Write((double)val);
                            break;
                        default:
                            return false;
                    }
                }
                else if (typeof(T) == typeof(int))
                {
                    // Int source; Enum and BitField fields take the same 4-byte signed encoding as
                    // Int32.
                    int val = (int)(object)value;
                    switch (fieldType.primitiveType)
                    {
                        case PrimitiveType.PrimitiveTypeInt8:
                            // Narrowing an int keeps the low bits: 300 in an Int8 field becomes
                            // 44, and 70000 in an Int16 field becomes 4464.
                            bw.Write((sbyte)val);
                            break;
                        case PrimitiveType.PrimitiveTypeUint8:
                            bw.Write((byte)val);
                            break;
                        case PrimitiveType.PrimitiveTypeInt16:
                            bw.Write((short)val);
                            break;
                        case PrimitiveType.PrimitiveTypeUint16:
                            bw.Write((ushort)val);
                            break;
                        case PrimitiveType.PrimitiveTypeInt32:
                        case PrimitiveType.PrimitiveTypeEnum:
                        case PrimitiveType.PrimitiveTypeBitField:
                            // Identity: four little-endian bytes, so 1 is stored as 01 00 00 00.
                            bw.Write(val);
                            break;
                        case PrimitiveType.PrimitiveTypeUint32:
                            bw.Write((uint)val);
                            break;
                        case PrimitiveType.PrimitiveTypeInt64:
                            bw.Write((long)val);
                            break;
                        case PrimitiveType.PrimitiveTypeUint64:
                            bw.Write((ulong)val);
                            break;
                        case PrimitiveType.PrimitiveTypeBoolean:
                            bw.Write(val != 0);
                            break;
                        case PrimitiveType.PrimitiveTypeChar:
                            bw.Write((ushort)val);
                            break;
                        case PrimitiveType.PrimitiveTypeFloat:
                            bw.Write((float)val);
                            break;
                        case PrimitiveType.PrimitiveTypeDouble:
                            bw.Write((double)val);
                            break;
                        default:
                            return false;
                    }
                }
                else if (typeof(T) == typeof(uint))
                {
                    uint val = (uint)(object)value;
                    switch (fieldType.primitiveType)
                    {
                        case PrimitiveType.PrimitiveTypeInt8:
                            bw.Write((sbyte)val);
                            break;
                        case PrimitiveType.PrimitiveTypeUint8:
                            bw.Write((byte)val);
                            break;
                        case PrimitiveType.PrimitiveTypeInt16:
                            bw.Write((short)val);
                            break;
                        case PrimitiveType.PrimitiveTypeUint16:
                            bw.Write((ushort)val);
                            break;
                        case PrimitiveType.PrimitiveTypeInt32:
                        case PrimitiveType.PrimitiveTypeEnum:
                        case PrimitiveType.PrimitiveTypeBitField:
                            // The bits are reinterpreted: 4294967295 is stored as Int32 -1.
                            bw.Write((int)val);
                            break;
                        case PrimitiveType.PrimitiveTypeUint32:
                            bw.Write(val);
                            break;
                        case PrimitiveType.PrimitiveTypeInt64:
                            bw.Write((long)val);
                            break;
                        case PrimitiveType.PrimitiveTypeUint64:
                            bw.Write((ulong)val);
                            break;
                        case PrimitiveType.PrimitiveTypeBoolean:
                            bw.Write(val != 0);
                            break;
                        case PrimitiveType.PrimitiveTypeChar:
                            bw.Write((ushort)val);
                            break;
                        case PrimitiveType.PrimitiveTypeFloat:
                            bw.Write((float)val);
                            break;
                        case PrimitiveType.PrimitiveTypeDouble:
                            bw.Write((double)val);
                            break;
                        default:
                            return false;
                    }

                }
                else if (typeof(T) == typeof(long))
                {
                    long val = (long)(object)value;

                    switch (fieldType.primitiveType)
                    {
                        case PrimitiveType.PrimitiveTypeInt8:
                            bw.Write((sbyte)val);
                            break;
                        case PrimitiveType.PrimitiveTypeUint8:
                            bw.Write((byte)val);
                            break;
                        case PrimitiveType.PrimitiveTypeInt16:
                            bw.Write((short)val);
                            break;
                        case PrimitiveType.PrimitiveTypeUint16:
                            bw.Write((ushort)val);
                            break;
                        case PrimitiveType.PrimitiveTypeInt32:
                        case PrimitiveType.PrimitiveTypeEnum:
                        case PrimitiveType.PrimitiveTypeBitField:
                            // Keeps the low 32 bits: 4294967297 is stored as 1.
                            bw.Write((int)val);
                            break;
                        case PrimitiveType.PrimitiveTypeUint32:
                            bw.Write((uint)val);
                            break;
                        case PrimitiveType.PrimitiveTypeInt64:
                            bw.Write(val);
                            break;
                        case PrimitiveType.PrimitiveTypeUint64:
                            bw.Write((ulong)val);
                            break;
                        case PrimitiveType.PrimitiveTypeBoolean:
                            bw.Write(val != 0);
                            break;
                        case PrimitiveType.PrimitiveTypeChar:
                            bw.Write((ushort)val);
                            break;
                        case PrimitiveType.PrimitiveTypeFloat:
                            bw.Write((float)val);
                            break;
                        case PrimitiveType.PrimitiveTypeDouble:
                            bw.Write((double)val);
                            break;
                        default:
                            return false;
                    }
                }
                else if (typeof(T) == typeof(ulong))
                {
                    ulong val = (ulong)(object)value;
                    switch (fieldType.primitiveType)
                    {
                        case PrimitiveType.PrimitiveTypeInt8:
                            bw.Write((sbyte)val);
                            break;
                        case PrimitiveType.PrimitiveTypeUint8:
                            bw.Write((byte)val);
                            break;
                        case PrimitiveType.PrimitiveTypeInt16:
                            bw.Write((short)val);
                            break;
                        case PrimitiveType.PrimitiveTypeUint16:
                            bw.Write((ushort)val);
                            break;
                        case PrimitiveType.PrimitiveTypeInt32:
                        case PrimitiveType.PrimitiveTypeEnum:
                        case PrimitiveType.PrimitiveTypeBitField:
                            bw.Write((int)val);
                            break;
                        case PrimitiveType.PrimitiveTypeUint32:
                            bw.Write((uint)val);
                            break;
                        case PrimitiveType.PrimitiveTypeInt64:
                            // Values above long.MaxValue are stored as a negative Int64 with the
                            // same bits.
                            bw.Write((long)val);
                            break;
                        case PrimitiveType.PrimitiveTypeUint64:
                            bw.Write(val);
                            break;
                        case PrimitiveType.PrimitiveTypeBoolean:
                            bw.Write(val != 0);
                            break;
                        case PrimitiveType.PrimitiveTypeChar:
                            bw.Write((ushort)val);
                            break;
                        case PrimitiveType.PrimitiveTypeFloat:
                            bw.Write((float)val);
                            break;
                        case PrimitiveType.PrimitiveTypeDouble:
                            bw.Write((double)val);
                            break;
                        default:
                            return false;
                    }
                }
                else if (typeof(T) == typeof(float))
                {
                    // Float source: conversions to integer fields truncate toward zero when in
                    // range, so 3.9f is stored as 3 and -3.9f as -3.
                    float val = (float)(object)value;

                    switch (fieldType.primitiveType)
                    {
                        case PrimitiveType.PrimitiveTypeInt8:
                            bw.Write((sbyte)val);
                            break;
                        case PrimitiveType.PrimitiveTypeUint8:
                            bw.Write((byte)val);
                            break;
                        case PrimitiveType.PrimitiveTypeInt16:
                            bw.Write((short)val);
                            break;
                        case PrimitiveType.PrimitiveTypeUint16:
                            bw.Write((ushort)val);
                            break;
                        case PrimitiveType.PrimitiveTypeInt32:
                        case PrimitiveType.PrimitiveTypeEnum:
                        case PrimitiveType.PrimitiveTypeBitField:
                            bw.Write((int)val);
                            break;
                        case PrimitiveType.PrimitiveTypeUint32:
                            bw.Write((uint)val);
                            break;
                        case PrimitiveType.PrimitiveTypeInt64:
                            bw.Write((long)val);
                            break;
                        case PrimitiveType.PrimitiveTypeUint64:
                            bw.Write((ulong)val);
                            break;
                        case PrimitiveType.PrimitiveTypeBoolean:
                            // NaN is not equal to 0, so a NaN value stores true; -0.0f stores
                            // false.
                            bw.Write(val != 0);
                            break;
                        case PrimitiveType.PrimitiveTypeChar:
                            bw.Write((ushort)val);
                            break;
                        case PrimitiveType.PrimitiveTypeFloat:
                            bw.Write(val);
                            break;
                        case PrimitiveType.PrimitiveTypeDouble:
                            bw.Write((double)val);
                            // Widening float to double is exact.
                            break;
                        default:
                            return false;
                    }
                }
                else if (typeof(T) == typeof(double))
                {
                    double val = (double)(object)value;

                    switch (fieldType.primitiveType)
                    {
                        case PrimitiveType.PrimitiveTypeInt8:
                            bw.Write((sbyte)val);
                            break;
                        case PrimitiveType.PrimitiveTypeUint8:
                            bw.Write((byte)val);
                            break;
                        case PrimitiveType.PrimitiveTypeInt16:
                            bw.Write((short)val);
                            break;
                        case PrimitiveType.PrimitiveTypeUint16:
                            bw.Write((ushort)val);
                            break;
                        case PrimitiveType.PrimitiveTypeInt32:
                        case PrimitiveType.PrimitiveTypeEnum:
                        case PrimitiveType.PrimitiveTypeBitField:
                            bw.Write((int)val);
                            break;
                        case PrimitiveType.PrimitiveTypeUint32:
                            bw.Write((uint)val);
                            break;
                        case PrimitiveType.PrimitiveTypeInt64:
                            bw.Write((long)val);
                            break;
                        case PrimitiveType.PrimitiveTypeUint64:
                            bw.Write((ulong)val);
                            break;
                        case PrimitiveType.PrimitiveTypeBoolean:
                            bw.Write(val != 0);
                            break;
                        case PrimitiveType.PrimitiveTypeChar:
                            bw.Write((ushort)val);
                            break;
                        case PrimitiveType.PrimitiveTypeFloat:
                            // Narrowing rounds to the nearest float, and magnitudes beyond float's
                            // range are stored as infinity.
                            bw.Write((float)val);
                            break;
                        case PrimitiveType.PrimitiveTypeDouble:
                            bw.Write(val);
                            break;
                        default:
                            return false;
                    }
                }
                else if (typeof(T) == typeof(bool))
                {
                    // Bool source: every numeric field receives 1 or 0 in its own width.
                    bool val = (bool)(object)value;

                    switch (fieldType.primitiveType)
                    {
                        case PrimitiveType.PrimitiveTypeInt8:
                            bw.Write((sbyte)(val ? 1 : 0));
                            break;
                        case PrimitiveType.PrimitiveTypeUint8:
                            bw.Write((byte)(val ? 1 : 0));
                            break;
                        case PrimitiveType.PrimitiveTypeInt16:
                            bw.Write((short)(val ? 1 : 0));
                            break;
                        case PrimitiveType.PrimitiveTypeUint16:
                            bw.Write((ushort)(val ? 1 : 0));
                            break;
                        case PrimitiveType.PrimitiveTypeInt32:
                        case PrimitiveType.PrimitiveTypeEnum:
                        case PrimitiveType.PrimitiveTypeBitField:
                            // val ? 1 : 0 is an int, so this picks the 4-byte overload, matching
                            // the Int32 width.
                            bw.Write(val ? 1 : 0);
                            break;
                        case PrimitiveType.PrimitiveTypeUint32:
                            bw.Write((uint)(val ? 1 : 0));
                            break;
                        case PrimitiveType.PrimitiveTypeInt64:
                            bw.Write((long)(val ? 1 : 0));
                            break;
                        case PrimitiveType.PrimitiveTypeUint64:
                            bw.Write((ulong)(val ? 1 : 0));
                            break;
                        case PrimitiveType.PrimitiveTypeBoolean:
                            // BinaryWriter writes true as byte 1 and false as byte 0.
                            bw.Write(val);
                            break;
                        case PrimitiveType.PrimitiveTypeChar:
                            bw.Write((ushort)(val ? 1 : 0));
                            break;
                        case PrimitiveType.PrimitiveTypeFloat:
                            bw.Write((float)(val ? 1 : 0));
                            break;
                        case PrimitiveType.PrimitiveTypeDouble:
                            bw.Write((double)(val ? 1 : 0));
                            break;
                        default:
                            return false;
                    }
                }
                else if (typeof(T) == typeof(char))
                {
                    // Char source: numeric fields receive the code unit, so 'A' is stored as 65.
                    char val = (char)(object)value;

                    switch (fieldType.primitiveType)
                    {
                        case PrimitiveType.PrimitiveTypeInt8:
                            // Code units above 127 wrap in Int8: code unit 233 is stored as -23.
                            bw.Write((sbyte)val);
                            break;
                        case PrimitiveType.PrimitiveTypeUint8:
                            bw.Write((byte)val);
                            break;
                        case PrimitiveType.PrimitiveTypeInt16:
                            bw.Write((short)val);
                            break;
                        case PrimitiveType.PrimitiveTypeUint16:
                            bw.Write((ushort)val);
                            break;
                        case PrimitiveType.PrimitiveTypeInt32:
                        case PrimitiveType.PrimitiveTypeEnum:
                        case PrimitiveType.PrimitiveTypeBitField:
                            bw.Write((int)val);
                            break;
                        case PrimitiveType.PrimitiveTypeUint32:
                            bw.Write((uint)val);
                            break;
                        case PrimitiveType.PrimitiveTypeInt64:
                            bw.Write((long)val);
                            break;
                        case PrimitiveType.PrimitiveTypeUint64:
                            bw.Write((ulong)val);
                            break;
                        case PrimitiveType.PrimitiveTypeBoolean:
                            bw.Write(val != 0);
                            break;
                        case PrimitiveType.PrimitiveTypeChar:
                            // The ushort overload keeps Char fields at exactly two bytes instead
                            // of going through the writer's text encoding.
                            bw.Write((ushort)val);
                            break;
                        case PrimitiveType.PrimitiveTypeFloat:
                            bw.Write((float)val);
                            break;
                        case PrimitiveType.PrimitiveTypeDouble:
                            bw.Write((double)val);
                            break;
                        default:
                            return false;
                    }

                }
                else if (typeof(T) == typeof(string))
                {
                    // String values only go to String fields. The field holds a 2-byte string
                    // index, not the text.
                    if (fieldType.primitiveType != PrimitiveType.PrimitiveTypeString)
                        return false;
                    // db.GetString(string) returns an int index, which is cast to ushort for the
                    // 2-byte slot. Only indices from 0 to 65535 survive unchanged; 65536 would be
                    // stored as 0.
                    ushort strInd = (ushort)db.GetString((string)(object)value);
                    bw.Write(strInd);
                }
                else if (value is Symbol)
                {
                    if (fieldType.primitiveType != PrimitiveType.PrimitiveTypeSymbol)
                        return false;
                    // A symbol likewise stores db.GetSymbol's index in two bytes, with the same 0
                    // to 65535 range.
                    ushort symbInd = (ushort)db.GetSymbol((Symbol)(object)value);
                    bw.Write(symbInd);
                }
                else if (value is cynovik.serialization.Object)
                {
                    cynovik.serialization.Object o = (cynovik.serialization.Object)(object)value;
                    if (fieldType.primitiveType == PrimitiveType.PrimitiveTypeReference)
                    {
                        // A Reference field stores the object's 32-bit index as four bytes;
                        // nothing else about the object is written here.
                        int objectRef = o.m_ObjectIndex;
                        bw.Write(objectRef);
                    }
                    else if (fieldType.primitiveType == PrimitiveType.PrimitiveTypeInlineStruct && fieldType.param == o.m_StructIndex)
                    {
                        // An inline struct is written only when the field's struct index matches
                        // the object's. db.CopyStructuredObjectData writes straight into data, and
                        // the early return bypasses the destBuffer copy, which has nothing to copy
                        // on this path.
                        db.CopyStructuredObjectData(data, ind, o);
                        return true;
                    }
                    else
                        return false;

                }
                else if (value is cynovik.serialization.Array)
                {
                    // An array may go to a Reference or an Array field; anything else is rejected
                    // before data is touched.
                    if (fieldType.primitiveType != PrimitiveType.PrimitiveTypeReference &&
                        fieldType.primitiveType != PrimitiveType.PrimitiveTypeArray)
                        return false;
                    cynovik.serialization.Array a = (cynovik.serialization.Array)(object)value;

                    // Only the array's 32-bit index is stored, so an Array built with index -1 is
                    // written as FF FF FF FF.
                    int objRef = a.m_ObjectIndex;
                    bw.Write(objRef);
                }
                else if (fieldType.primitiveType == PrimitiveType.PrimitiveTypePOD && fieldType.param == Marshal.SizeOf(value))
                {
                    // A POD field is accepted when param equals the value's Marshal.SizeOf size;
                    // this path writes no bytes.
                    return true;
                }
                else
                    return false;

                // Copies exactly as many bytes as the writer produced (1 for an Int8 field, 2 for
                // Char, 8 for Double), so neighbouring bytes in data are not overwritten.
                System.Array.Copy(destBuffer, 0, data, ind, (int)m_dest.Position);
                return true;
            }
        }

        /// <summary>
        /// Re-encodes the numeric value at src[src_ind], stored as srcFieldType, into
        /// dest[dest_ind] as destFieldType, using the same casts as Read&lt;T&gt; and
        /// Write&lt;T&gt;. The source is copied into buffer before anything is written, so src and
        /// dest may be the same array, even with overlapping ranges. It returns false, leaving dest
        /// unchanged, when either type is not numeric, boolean or char.
        /// </summary>
        public static bool ConvertNumeric(byte[] dest, int dest_ind, FieldType destFieldType, byte[] src, int src_ind, FieldType srcFieldType)
        {
            // Holds the shared lock across the source copy, the read and the write, since buffer,
            // destBuffer and both stream positions are shared.
            lock (tcLockObject)
            {
                m_src.Position = 0;
                // Unlike the Read methods, this copies the source bytes in through m_src.Write,
                // which advances Position by the width. Symbol, Reference, Array and String
                // sources copy nothing.
                switch (srcFieldType.primitiveType)
                {
                    case PrimitiveType.PrimitiveTypeInt8:
                    case PrimitiveType.PrimitiveTypeUint8:
                    case PrimitiveType.PrimitiveTypeBoolean:
                        // One-byte widths: Int8, Uint8 and Boolean.
                        m_src.Write(src, src_ind, 1);
                        break;
                    case PrimitiveType.PrimitiveTypeInt16:
                    case PrimitiveType.PrimitiveTypeUint16:
                    case PrimitiveType.PrimitiveTypeChar:
                        m_src.Write(src, src_ind, 2);
                        break;
                    case PrimitiveType.PrimitiveTypeInt32:
                    case PrimitiveType.PrimitiveTypeUint32:
                    case PrimitiveType.PrimitiveTypeFloat:
                    case PrimitiveType.PrimitiveTypeEnum:
                    case PrimitiveType.PrimitiveTypeBitField:
                        // Enum and BitField move as 4-byte values.
                        m_src.Write(src, src_ind, 4);
                        break;
                    case PrimitiveType.PrimitiveTypeInt64:
                    case PrimitiveType.PrimitiveTypeUint64:
                    case PrimitiveType.PrimitiveTypeDouble:
                        m_src.Write(src, src_ind, 8);
                        break;
                }

                // Both positions go back to 0: m_src because the Write above moved it to the
                // width, and m_dest so the encoded bytes start at destBuffer[0].
                m_src.Position = 0;
                m_dest.Position = 0;


                // The outer switch picks the destination type and the inner switch the source
                // type. Each destination case ends by writing into destBuffer and copying its own
                // fixed width into dest.
                switch (destFieldType.primitiveType)
                {
                    case PrimitiveType.PrimitiveTypeInt8:
                        {
                            sbyte val;
                            // An unsupported source falls to the inner default and returns before
                            // anything is written.
                            switch (srcFieldType.primitiveType)
                            {
                                case PrimitiveType.PrimitiveTypeInt8: val = br.ReadSByte(); break;
                                case PrimitiveType.PrimitiveTypeUint8: val = (sbyte)br.ReadByte(); break;
                                // An Int16 source of 300 (bytes 2C 01) converted to Int8 is stored
                                // as 0x2C, which is 44.
                                case PrimitiveType.PrimitiveTypeInt16: val = (sbyte)br.ReadInt16(); break;
                                case PrimitiveType.PrimitiveTypeUint16: val = (sbyte)br.ReadUInt16(); break;
                                case PrimitiveType.PrimitiveTypeInt32:
                                case PrimitiveType.PrimitiveTypeEnum:
                                case PrimitiveType.PrimitiveTypeBitField:
                                    val = (sbyte)br.ReadInt32(); break;
                                case PrimitiveType.PrimitiveTypeUint32: val = (sbyte)br.ReadUInt32(); break;
                                case PrimitiveType.PrimitiveTypeInt64: val = (sbyte)br.ReadInt64(); break;
                                case PrimitiveType.PrimitiveTypeUint64: val = (sbyte)br.ReadUInt64(); break;
                                case PrimitiveType.PrimitiveTypeBoolean: val = br.ReadBoolean() ? (sbyte)1 : (sbyte)0; break;
                                case PrimitiveType.PrimitiveTypeChar: val = (sbyte)br.ReadUInt16(); break;
                                // Floating values truncate toward zero, so 3.9 becomes 3.
                                case PrimitiveType.PrimitiveTypeFloat: val = (sbyte)br.ReadSingle(); break;
                                case PrimitiveType.PrimitiveTypeDouble: val = (sbyte)br.ReadDouble(); break;
                                default:
                                    return false;
                            }
                            bw.Write(val);
                            // Copies the single byte that BinaryWriter.Write(sbyte) produced.
                            System.Array.Copy(destBuffer, 0, dest, dest_ind, 1);
                            return true;
                        }

                    case PrimitiveType.PrimitiveTypeUint8:
                        {
                            byte val;
                            switch (srcFieldType.primitiveType)
                            {
                                // A negative Int8 reinterprets: -1 becomes 255.
                                case PrimitiveType.PrimitiveTypeInt8: val = (byte)br.ReadSByte(); break;
                                case PrimitiveType.PrimitiveTypeUint8: val = br.ReadByte(); break;
                                case PrimitiveType.PrimitiveTypeInt16: val = (byte)br.ReadInt16(); break;
                                case PrimitiveType.PrimitiveTypeUint16: val = (byte)br.ReadUInt16(); break;
                                case PrimitiveType.PrimitiveTypeInt32:
                                case PrimitiveType.PrimitiveTypeEnum:
                                case PrimitiveType.PrimitiveTypeBitField:
                                    val = (byte)br.ReadInt32(); break;
                                case PrimitiveType.PrimitiveTypeUint32: val = (byte)br.ReadUInt32(); break;
                                case PrimitiveType.PrimitiveTypeInt64: val = (byte)br.ReadInt64(); break;
                                case PrimitiveType.PrimitiveTypeUint64: val = (byte)br.ReadUInt64(); break;
                                case PrimitiveType.PrimitiveTypeBoolean: val = br.ReadBoolean() ? (byte)1 : (byte)0; break;
                                case PrimitiveType.PrimitiveTypeChar: val = (byte)br.ReadUInt16(); break;
                                case PrimitiveType.PrimitiveTypeFloat: val = (byte)br.ReadSingle(); break;
                                case PrimitiveType.PrimitiveTypeDouble: val = (byte)br.ReadDouble(); break;
                                default:
                                    return false;
                            }
                            bw.Write(val);
                            // One byte, the width of Write(byte).
                            System.Array.Copy(destBuffer, 0, dest, dest_ind, 1);
                            return true;
                        }


                    case PrimitiveType.PrimitiveTypeInt16:
                        {
                            short val;
                            switch (srcFieldType.primitiveType)
                            {
                                // Int8 and Uint8 widen implicitly to short, so no cast is written
                                // and no information is lost.
                                case PrimitiveType.PrimitiveTypeInt8: val = br.ReadSByte(); break;
                                case PrimitiveType.PrimitiveTypeUint8: val = br.ReadByte(); break;
                                case PrimitiveType.PrimitiveTypeInt16: val = br.ReadInt16(); break;
                                // Uint16 values above 32767 wrap: 65535 becomes -1.
                                case PrimitiveType.PrimitiveTypeUint16: val = (short)br.ReadUInt16(); break;
                                case PrimitiveType.PrimitiveTypeInt32:
                                case PrimitiveType.PrimitiveTypeEnum:
                                case PrimitiveType.PrimitiveTypeBitField:
                                    val = (short)br.ReadInt32(); break;
                                case PrimitiveType.PrimitiveTypeUint32: val = (short)br.ReadUInt32(); break;
                                case PrimitiveType.PrimitiveTypeInt64: val = (short)br.ReadInt64(); break;
                                case PrimitiveType.PrimitiveTypeUint64: val = (short)br.ReadUInt64(); break;
                                case PrimitiveType.PrimitiveTypeBoolean: val = br.ReadBoolean() ? (short)1 : (short)0; break;
                                case PrimitiveType.PrimitiveTypeChar: val = (short)br.ReadUInt16(); break;
                                case PrimitiveType.PrimitiveTypeFloat: val = (short)br.ReadSingle(); break;
                                case PrimitiveType.PrimitiveTypeDouble: val = (short)br.ReadDouble(); break;
                                default:
                                    return false;
                            }
                            bw.Write(val);
                            // Two bytes, the width of Write(short).
                            System.Array.Copy(destBuffer, 0, dest, dest_ind, 2);
                            return true;
                        }


                    case PrimitiveType.PrimitiveTypeUint16:
                        {
                            ushort val;
                            switch (srcFieldType.primitiveType)
                            {
                                // Negative sources wrap modulo 65536, so an Int8 of -1 becomes
                                // 65535.
                                case PrimitiveType.PrimitiveTypeInt8: val = (ushort)br.ReadSByte(); break;
                                case PrimitiveType.PrimitiveTypeUint8: val = br.ReadByte(); break;
                                case PrimitiveType.PrimitiveTypeInt16: val = (ushort)br.ReadInt16(); break;
                                case PrimitiveType.PrimitiveTypeUint16: val = br.ReadUInt16(); break;
                                case PrimitiveType.PrimitiveTypeInt32:
                                case PrimitiveType.PrimitiveTypeEnum:
                                case PrimitiveType.PrimitiveTypeBitField:
                                    val = (ushort)br.ReadInt32(); break;
                                case PrimitiveType.PrimitiveTypeUint32: val = (ushort)br.ReadUInt32(); break;
                                case PrimitiveType.PrimitiveTypeInt64: val = (ushort)br.ReadInt64(); break;
                                case PrimitiveType.PrimitiveTypeUint64: val = (ushort)br.ReadUInt64(); break;
                                case PrimitiveType.PrimitiveTypeBoolean: val = br.ReadBoolean() ? (ushort)1 : (ushort)0; break;
                                case PrimitiveType.PrimitiveTypeChar: val = br.ReadUInt16(); break;
                                case PrimitiveType.PrimitiveTypeFloat: val = (ushort)br.ReadSingle(); break;
                                case PrimitiveType.PrimitiveTypeDouble: val = (ushort)br.ReadDouble(); break;
                                default:
                                    return false;
                            }
                            bw.Write(val);
                            // Two bytes, the width of Write(ushort).
                            System.Array.Copy(destBuffer, 0, dest, dest_ind, 2);
                            return true;
                        }


                    // Int32, Enum and BitField destinations share one 4-byte signed encoding, so
                    // converting among those three copies the bits unchanged.
                    case PrimitiveType.PrimitiveTypeInt32:
                    case PrimitiveType.PrimitiveTypeEnum:
                    case PrimitiveType.PrimitiveTypeBitField:
                        {
                            int val;
                            switch (srcFieldType.primitiveType)
                            {
                                case PrimitiveType.PrimitiveTypeInt8: val = br.ReadSByte(); break;
                                case PrimitiveType.PrimitiveTypeUint8: val = br.ReadByte(); break;
                                case PrimitiveType.PrimitiveTypeInt16: val = br.ReadInt16(); break;
                                case PrimitiveType.PrimitiveTypeUint16: val = br.ReadUInt16(); break;
                                case PrimitiveType.PrimitiveTypeInt32:
                                case PrimitiveType.PrimitiveTypeEnum:
                                case PrimitiveType.PrimitiveTypeBitField:
                                    val = br.ReadInt32(); break;
                                // Uint32 values above int.MaxValue wrap: 3000000000 becomes
                                // -1294967296.
                                case PrimitiveType.PrimitiveTypeUint32: val = (int)br.ReadUInt32(); break;
                                case PrimitiveType.PrimitiveTypeInt64: val = (int)br.ReadInt64(); break;
                                case PrimitiveType.PrimitiveTypeUint64: val = (int)br.ReadUInt64(); break;
                                case PrimitiveType.PrimitiveTypeBoolean: val = br.ReadBoolean() ? 1 : 0; break;
                                case PrimitiveType.PrimitiveTypeChar: val = br.ReadUInt16(); break;
                                case PrimitiveType.PrimitiveTypeFloat: val = (int)br.ReadSingle(); break;
                                case PrimitiveType.PrimitiveTypeDouble: val = (int)br.ReadDouble(); break;
                                default:
                                    return false;
                            }
                            bw.Write(val);
                            // Four bytes, the width of Write(int).
                            System.Array.Copy(destBuffer, 0, dest, dest_ind, 4);
                            return true;
                        }

                    case PrimitiveType.PrimitiveTypeUint32:
                        {
                            uint val;
                            switch (srcFieldType.primitiveType)
                            {
                                // Signed sources sign-extend and are then reinterpreted, so an
                                // Int8 of -1 becomes 4294967295.
                                case PrimitiveType.PrimitiveTypeInt8: val = (uint)br.ReadSByte(); break;
                                case PrimitiveType.PrimitiveTypeUint8: val = br.ReadByte(); break;
                                case PrimitiveType.PrimitiveTypeInt16: val = (uint)br.ReadInt16(); break;
                                case PrimitiveType.PrimitiveTypeUint16: val = br.ReadUInt16(); break;
                                case PrimitiveType.PrimitiveTypeInt32:
                                case PrimitiveType.PrimitiveTypeEnum:
                                case PrimitiveType.PrimitiveTypeBitField:
                                    val = (uint)br.ReadInt32(); break;
                                case PrimitiveType.PrimitiveTypeUint32: val = br.ReadUInt32(); break;
                                case PrimitiveType.PrimitiveTypeInt64: val = (uint)br.ReadInt64(); break;
                                case PrimitiveType.PrimitiveTypeUint64: val = (uint)br.ReadUInt64(); break;
                                case PrimitiveType.PrimitiveTypeBoolean: val = (uint)(br.ReadBoolean() ? 1 : 0); break;
                                case PrimitiveType.PrimitiveTypeChar: val = br.ReadUInt16(); break;
                                case PrimitiveType.PrimitiveTypeFloat: val = (uint)br.ReadSingle(); break;
                                case PrimitiveType.PrimitiveTypeDouble: val = (uint)br.ReadDouble(); break;
                                default:
                                    return false;
                            }
                            bw.Write(val);
                            // Four bytes, the width of Write(uint).
                            System.Array.Copy(destBuffer, 0, dest, dest_ind, 4);
                            return true;
                        }

                    case PrimitiveType.PrimitiveTypeInt64:
                        {
                            long val;
                            switch (srcFieldType.primitiveType)
                            {
                                // Every source up to 32 bits fits an Int64 exactly; only Uint64
                                // and the floating types can change value.
                                case PrimitiveType.PrimitiveTypeInt8: val = br.ReadSByte(); break;
                                case PrimitiveType.PrimitiveTypeUint8: val = br.ReadByte(); break;
                                case PrimitiveType.PrimitiveTypeInt16: val = br.ReadInt16(); break;
                                case PrimitiveType.PrimitiveTypeUint16: val = br.ReadUInt16(); break;
                                case PrimitiveType.PrimitiveTypeInt32:
                                case PrimitiveType.PrimitiveTypeEnum:
                                case PrimitiveType.PrimitiveTypeBitField:
                                    val = br.ReadInt32(); break;
                                case PrimitiveType.PrimitiveTypeUint32: val = br.ReadUInt32(); break;
                                case PrimitiveType.PrimitiveTypeInt64: val = br.ReadInt64(); break;
                                // A Uint64 above long.MaxValue wraps to a negative value with the
                                // same 8 bytes.
                                case PrimitiveType.PrimitiveTypeUint64: val = (long)br.ReadUInt64(); break;
                                case PrimitiveType.PrimitiveTypeBoolean: val = br.ReadBoolean() ? 1L : 0L; break;
                                case PrimitiveType.PrimitiveTypeChar: val = br.ReadUInt16(); break;
                                case PrimitiveType.PrimitiveTypeFloat: val = (long)br.ReadSingle(); break;
                                case PrimitiveType.PrimitiveTypeDouble: val = (long)br.ReadDouble(); break;
                                default:
                                    return false;
                            }
                            bw.Write(val);
                            // Eight bytes, the width of Write(long).
                            System.Array.Copy(destBuffer, 0, dest, dest_ind, 8);
                            return true;
                        }


                    case PrimitiveType.PrimitiveTypeUint64:
                        {
                            ulong val;
                            switch (srcFieldType.primitiveType)
                            {
                                // Signed sources sign-extend, so an Int16 of -2 becomes
                                // 18446744073709551614.
                                case PrimitiveType.PrimitiveTypeInt8: val = (ulong)br.ReadSByte(); break;
                                case PrimitiveType.PrimitiveTypeUint8: val = br.ReadByte(); break;
                                case PrimitiveType.PrimitiveTypeInt16: val = (ulong)br.ReadInt16(); break;
                                case PrimitiveType.PrimitiveTypeUint16: val = br.ReadUInt16(); break;
                                case PrimitiveType.PrimitiveTypeInt32:
                                case PrimitiveType.PrimitiveTypeEnum:
                                case PrimitiveType.PrimitiveTypeBitField:
                                    val = (ulong)br.ReadInt32(); break;
                                case PrimitiveType.PrimitiveTypeUint32: val = br.ReadUInt32(); break;
                                case PrimitiveType.PrimitiveTypeInt64: val = (ulong)br.ReadInt64(); break;
                                case PrimitiveType.PrimitiveTypeUint64: val = br.ReadUInt64(); break;
                                case PrimitiveType.PrimitiveTypeBoolean: val = (ulong)(br.ReadBoolean() ? 1L : 0L); break;
                                case PrimitiveType.PrimitiveTypeChar: val = br.ReadUInt16(); break;
                                case PrimitiveType.PrimitiveTypeFloat: val = (ulong)br.ReadSingle(); break;
                                case PrimitiveType.PrimitiveTypeDouble: val = (ulong)br.ReadDouble(); break;
                                default:
                                    return false;
                            }
                            bw.Write(val);
                            // Eight bytes, the width of Write(ulong).
                            System.Array.Copy(destBuffer, 0, dest, dest_ind, 8);
                            return true;
                        }

                    // A Boolean destination stores 1 for any nonzero source and 0 otherwise, in
                    // one byte.
                    case PrimitiveType.PrimitiveTypeBoolean:
                        {
                            bool val;
                            switch (srcFieldType.primitiveType)
                            {
                                case PrimitiveType.PrimitiveTypeInt8: val = br.ReadSByte() != 0; break;
                                case PrimitiveType.PrimitiveTypeUint8: val = br.ReadByte() != 0; break;
                                case PrimitiveType.PrimitiveTypeInt16: val = br.ReadInt16() != 0; break;
                                case PrimitiveType.PrimitiveTypeUint16: val = br.ReadUInt16() != 0; break;
                                case PrimitiveType.PrimitiveTypeInt32:
                                case PrimitiveType.PrimitiveTypeEnum:
                                case PrimitiveType.PrimitiveTypeBitField:
                                    val = br.ReadInt32() != 0; break;
                                case PrimitiveType.PrimitiveTypeUint32: val = br.ReadUInt32() != 0; break;
                                case PrimitiveType.PrimitiveTypeInt64: val = br.ReadInt64() != 0; break;
                                case PrimitiveType.PrimitiveTypeUint64: val = br.ReadUInt64() != 0; break;
                                case PrimitiveType.PrimitiveTypeBoolean: val = br.ReadBoolean(); break;
                                case PrimitiveType.PrimitiveTypeChar: val = br.ReadUInt16() != 0; break;
                                // NaN sources count as nonzero and become true; -0.0 becomes
                                // false.
                                case PrimitiveType.PrimitiveTypeFloat: val = br.ReadSingle() != 0; break;
                                case PrimitiveType.PrimitiveTypeDouble: val = br.ReadDouble() != 0; break;
                                default:
                                    return false;
                            }
                            bw.Write(val);
                            // BinaryWriter.Write(bool) produces one byte, so one byte is copied.
                            System.Array.Copy(destBuffer, 0, dest, dest_ind, 1);
                            return true;
                        }
                    // Char destination: the code unit is written through the ushort overload,
                    // which keeps it at two bytes.
                    case PrimitiveType.PrimitiveTypeChar:
                        {
                            char val;
                            switch (srcFieldType.primitiveType)
                            {
                                case PrimitiveType.PrimitiveTypeInt8: val = (char)br.ReadSByte(); break;
                                case PrimitiveType.PrimitiveTypeUint8: val = (char)br.ReadByte(); break;
                                case PrimitiveType.PrimitiveTypeInt16: val = (char)br.ReadInt16(); break;
                                case PrimitiveType.PrimitiveTypeUint16: val = (char)br.ReadUInt16(); break;
                                case PrimitiveType.PrimitiveTypeInt32:
                                case PrimitiveType.PrimitiveTypeEnum:
                                case PrimitiveType.PrimitiveTypeBitField:
                                    // Wider integers keep their low 16 bits: 65601 becomes 65.
                                    val = (char)br.ReadInt32(); break;
                                case PrimitiveType.PrimitiveTypeUint32: val = (char)br.ReadUInt32(); break;
                                case PrimitiveType.PrimitiveTypeInt64: val = (char)br.ReadInt64(); break;
                                case PrimitiveType.PrimitiveTypeUint64: val = (char)br.ReadUInt64(); break;
                                case PrimitiveType.PrimitiveTypeBoolean: val = br.ReadBoolean() ? '\x01' : '\0'; break;
                                case PrimitiveType.PrimitiveTypeChar: val = (char)br.ReadUInt16(); break;
                                // Floating sources are truncated to a ushort first: 65.9 becomes
                                // 65.
                                case PrimitiveType.PrimitiveTypeFloat: val = (char)(ushort)br.ReadSingle(); break;
                                case PrimitiveType.PrimitiveTypeDouble: val = (char)(ushort)br.ReadDouble(); break;
                                default:
                                    return false;
                            }
                            // Writing the char as a ushort yields exactly the two bytes copied
                            // below.
                            bw.Write((ushort)val);
                            System.Array.Copy(destBuffer, 0, dest, dest_ind, 2);
                            return true;
                        }
                    // Float destination: small integers convert implicitly and exactly, while
                    // large 32- and 64-bit integers and doubles round to the nearest float.
                    case PrimitiveType.PrimitiveTypeFloat:
                        {
                            float val;
                            switch (srcFieldType.primitiveType)
                            {
                                case PrimitiveType.PrimitiveTypeInt8: val = br.ReadSByte(); break;
                                case PrimitiveType.PrimitiveTypeUint8: val = br.ReadByte(); break;
                                case PrimitiveType.PrimitiveTypeInt16: val = br.ReadInt16(); break;
                                case PrimitiveType.PrimitiveTypeUint16: val = br.ReadUInt16(); break;
                                case PrimitiveType.PrimitiveTypeInt32:
                                case PrimitiveType.PrimitiveTypeEnum:
                                case PrimitiveType.PrimitiveTypeBitField:
                                    val = br.ReadInt32(); break;
                                // A Uint32 of 16777217 becomes 16777216.
                                case PrimitiveType.PrimitiveTypeUint32: val = (float)br.ReadUInt32(); break;
                                case PrimitiveType.PrimitiveTypeInt64: val = br.ReadInt64(); break;
                                case PrimitiveType.PrimitiveTypeUint64: val = (float)br.ReadUInt64(); break;
                                case PrimitiveType.PrimitiveTypeBoolean: val = (float)(br.ReadBoolean() ? 1f : 0f); break;
                                case PrimitiveType.PrimitiveTypeChar: val = br.ReadUInt16(); break;
                                case PrimitiveType.PrimitiveTypeFloat: val = (float)br.ReadSingle(); break;
                                // Doubles beyond float's range become infinity.
                                case PrimitiveType.PrimitiveTypeDouble: val = (float)br.ReadDouble(); break;
                                default:
                                    return false;
                            }
                            bw.Write(val);
                            // Four bytes, the width of Write(float).
                            System.Array.Copy(destBuffer, 0, dest, dest_ind, 4);
                            return true;
                        }

                    // Double destination: every source converts exactly except Int64 and Uint64
                    // values above 2^53.
                    case PrimitiveType.PrimitiveTypeDouble:
                        {
                            double val;
                            switch (srcFieldType.primitiveType)
                            {
                                case PrimitiveType.PrimitiveTypeInt8: val = br.ReadSByte(); break;
                                case PrimitiveType.PrimitiveTypeUint8: val = br.ReadByte(); break;
                                case PrimitiveType.PrimitiveTypeInt16: val = br.ReadInt16(); break;
                                case PrimitiveType.PrimitiveTypeUint16: val = br.ReadUInt16(); break;
                                case PrimitiveType.PrimitiveTypeInt32:
                                case PrimitiveType.PrimitiveTypeEnum:
                                case PrimitiveType.PrimitiveTypeBitField:
                                    val = br.ReadInt32(); break;
                                case PrimitiveType.PrimitiveTypeUint32: val = br.ReadUInt32(); break;
                                case PrimitiveType.PrimitiveTypeInt64: val = br.ReadInt64(); break;
                                // A Uint64 of 18446744073709551615 rounds to 18446744073709551616.
                                case PrimitiveType.PrimitiveTypeUint64: val = br.ReadUInt64(); break;
                                case PrimitiveType.PrimitiveTypeBoolean: val = br.ReadBoolean() ? 1d : 0d; break;
                                case PrimitiveType.PrimitiveTypeChar: val = br.ReadUInt16(); break;
                                case PrimitiveType.PrimitiveTypeFloat: val = br.ReadSingle(); break;
                                case PrimitiveType.PrimitiveTypeDouble: val = (double)br.ReadDouble(); break;
                                default:
                                    return false;
                            }
                            bw.Write(val);
                            // Eight bytes, the width of Write(double).
                            System.Array.Copy(destBuffer, 0, dest, dest_ind, 8);
                            return true;
                        }


                    // Destinations such as String, Symbol, Reference or Array are not numeric and
                    // return false with dest unchanged.
                    default:
                        return false;
                }
            }
        }
    }
}
