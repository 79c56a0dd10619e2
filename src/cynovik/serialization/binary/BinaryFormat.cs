/*
 * These are the building blocks of a binary file format: four-byte tags for the file and its
 * sections, a running FNV-1 checksum, and fixed-size record views for object headers,
 * unstructured, structured and array objects, struct definitions and field definitions. Each
 * record view reads and writes its fields little-endian directly in a byte buffer at an address.
 * One instance can therefore be moved across many records with Init, as ExtendableArray does,
 * while the value constructors give a record its own zeroed buffer. GetBufferSize is a constant
 * for each record type, so it can be called before any buffer is bound.
 */
using System;
using System.Text;
using System.IO;
using cynovik.math;

namespace cynovik {
	namespace serialization {
		namespace binary {

			/// <summary>
			/// A four-byte tag, compared byte by byte.
			/// </summary>
			public class FileIdentifier {

				public FileIdentifier() {
				}

				/// <summary>
				/// Only the first four characters are used, each cut to its low byte by the cast; a
				/// shorter string throws IndexOutOfRangeException.
				/// </summary>
				public FileIdentifier( string identifier ) {
					m_Identifier[0] = (byte)identifier[0];
					m_Identifier[1] = (byte)identifier[1];
					m_Identifier[2] = (byte)identifier[2];
					m_Identifier[3] = (byte)identifier[3];
				}

				/// <summary>
				/// Reads from the base stream directly; at end of stream it returns false, and the
				/// bytes read before that are already stored in the tag.
				/// </summary>
				public bool Read( BinaryReader dis ) {

					for( int i = 0; i < 4; i++ ) {

						int v = dis.BaseStream.ReadByte();

						if( v == -1 ) {
							return false;
						}

						m_Identifier[i] = (byte)v;

					}

					return true;

				}

				public bool Write( BinaryWriter dis ) {

					for( int i = 0; i < 4; i++ ) {
						dis.Write( m_Identifier[i] );
					}

					return true;

				}

				/// <summary>
				/// The decoder is built with throwOnInvalidBytes set to true, so a tag that is not
				/// valid UTF-8 throws instead of being replaced.
				/// </summary>
				public string ToString() {

					UTF8Encoding e = new UTF8Encoding( true, true );

					return e.GetString( m_Identifier, 0, 4 );

				}

				/// <summary>
				/// Compares all four bytes without a null check, so a null operand throws
				/// NullReferenceException.
				/// </summary>
				public static bool operator == ( FileIdentifier first, FileIdentifier other ) {

					return first.m_Identifier[0] == other.m_Identifier[0] && first.m_Identifier[1] == other.m_Identifier[1] && first.m_Identifier[2] == other.m_Identifier[2] && first.m_Identifier[3] == other.m_Identifier[3];

				}

				public static bool operator != ( FileIdentifier first, FileIdentifier other ) {

					return first.m_Identifier[0] != other.m_Identifier[0] || first.m_Identifier[1] != other.m_Identifier[1] || first.m_Identifier[2] != other.m_Identifier[2] || first.m_Identifier[3] != other.m_Identifier[3];

				}

				/// <summary>
				/// Returns false for null or for an argument of another type before any bytes are
				/// compared.
				/// </summary>
				public override bool Equals( object b ) {

					return ( b is FileIdentifier ) && this == ( b as FileIdentifier );

				}

				public override int GetHashCode() {
					return base.GetHashCode();
				}

				byte[] m_Identifier = new byte[4];

				public const uint Version = 2;

				/// <summary>
				/// These are shared static instances, so calling Read on one changes that tag for
				/// every user.
				/// </summary>
				public static FileIdentifier File = new FileIdentifier( "SBIN" );
				public static FileIdentifier SectionStructDefinitions = new FileIdentifier( "STRU" );
				public static FileIdentifier SectionFieldDefinitions = new FileIdentifier( "FIEL" );
				public static FileIdentifier SectionEnumDefinitions = new FileIdentifier( "ENUM" );
				public static FileIdentifier SectionObjectHeaderDefinitions = new FileIdentifier( "OHDR" );
				public static FileIdentifier SectionObjectData = new FileIdentifier( "DATA" );
				public static FileIdentifier SectionStrings = new FileIdentifier( "STRS" );
				public static FileIdentifier SectionSymbols = new FileIdentifier( "SYMB" );

			}

			/// <summary>
			/// 32-bit FNV-1 hash: starting from the offset basis, each byte multiplies the value by
			/// the FNV prime and then XORs the byte in. The state carries over between calls to
			/// Add, so hashing a buffer in two pieces gives the same value as hashing it in one.
			/// </summary>
			public class Checksum {

				public Checksum() {
				}

				/// <summary>
				/// Hashes begin[start] through begin[start + size - 1]; a size of 0 leaves the
				/// value unchanged.
				/// </summary>
				public void Add( byte[] begin, int start, int size ) {

					for( int i = 0; i < size; i++ ) {
						m_Value = ( m_Value * 16777619 ) ^ begin[i + start];
					}

				}

				public uint GetValue() {
					return m_Value;
				}

				private uint m_Value = 2166136261;

			}

			//
			//	Object Header Definition
			//

			public class ObjectHeaderDefinition: ArrayOfBytes< ObjectHeaderDefinition > {

				/// <summary>
				/// Four-byte header: the low three bits of byte 0 hold the object type, and the
				/// other 29 bits hold an offset, with offset bits 0–4 in the top five bits of byte
				/// 0 and bytes 1 to 3 carrying bits 5–28. This form binds no buffer, so Init must
				/// run before any getter or setter.
				/// </summary>
				public ObjectHeaderDefinition() {
					m_Buffer = null;
				}

				/// <summary>
				/// Writes into a fresh zeroed buffer; type and offset use separate bits, so the
				/// order of these two writes does not matter.
				/// </summary>
				public ObjectHeaderDefinition( cynovik.serialization.ObjectType type, uint offset ) {

					m_Buffer = new byte[4];
					m_Address = 0;

					m_Type = type;
					m_Offset = offset;

				}

				public ObjectHeaderDefinition( byte[] buffer, int address ) {
					m_Buffer = buffer;
					m_Address = address;
				}

				/// <summary>
				/// Rebinds the view without copying anything; later reads and writes go to buffer
				/// at address, and the previous buffer is left untouched.
				/// </summary>
				public void Init( byte[] buffer, int address ) {
					m_Buffer = buffer;
					m_Address = address;
				}

				/// <summary>
				/// Returns the bound buffer and, through address, where this record starts in it.
				/// </summary>
				public byte[] GetBuffer( out int address ) {

					address = m_Address;

					return m_Buffer;

				}

				/// <summary>
				/// ExtendableArray uses this fixed record size as its stride.
				/// </summary>
				public int GetBufferSize() {
					return 4;
				}

				/// <summary>
				/// Copies through the properties, so value's bytes are decoded and then encoded
				/// again into this record's buffer at its own address.
				/// </summary>
				public void SetValue( ObjectHeaderDefinition value ) {

					m_Type = value.m_Type;
					m_Offset = value.m_Offset;

				}

				public cynovik.serialization.ObjectType GetType() {
					return m_Type;
				}

				public uint GetOffset() {
					return m_Offset;
				}

				public void SetType( cynovik.serialization.ObjectType type ) {
					m_Type = type;
				}

				public void SetOffset( uint offset ) {
					m_Offset = offset;
				}

				/// <summary>
				/// Only three bits are kept, so a type value of 9 is stored as 1. The setter clears
				/// and rewrites just those bits and leaves the offset bits as they were.
				/// </summary>
				private cynovik.serialization.ObjectType m_Type {
					get {
						return (cynovik.serialization.ObjectType)( m_Buffer[m_Address] & 7 );
					}
					set {
						m_Buffer[m_Address] &= 0xF8;
						m_Buffer[m_Address] |= (byte)( (int)( value ) & 7 );
					}
				}

				/// <summary>
				/// Offsets above 2^29 - 1 lose their high bits. For example, offset 100 with type 2
				/// stores byte 0 = 0x22 (offset bits 0–4, value 4, shifted up three, plus the
				/// type), byte 1 = 3, and bytes 2 and 3 = 0; reading back gives 3 &lt;&lt; 5 | 4 =
				/// 100.
				/// </summary>
				private uint m_Offset {
					get {
						return ( (uint)m_Buffer[m_Address + 3] << 21 ) | ( (uint)m_Buffer[m_Address + 2] << 13 ) | ( (uint)m_Buffer[m_Address + 1] << 5 ) | (uint)( ( m_Buffer[m_Address] >> 3 ) & 31 );
					}
					set {
						m_Buffer[m_Address + 3] = (byte)( ( value >> 21 ) & 0xFF );
						m_Buffer[m_Address + 2] = (byte)( ( value >> 13 ) & 0xFF );
						m_Buffer[m_Address + 1] = (byte)( ( value >> 5 ) & 0xFF );
						m_Buffer[m_Address] &= 7;
						m_Buffer[m_Address] |= (byte)( ( value << 3 ) & 0xF8 );
					}
				}

				private byte[] m_Buffer;
				private int m_Address;

			}

			//
			//	Unstructured Object Definition
			//

			public class UnstructuredObjectDefinition: ArrayOfBytes< UnstructuredObjectDefinition > {

				/// <summary>
				/// Four-byte record: a 16-bit field count in bytes 0–1 and a 16-bit object size in
				/// bytes 2–3, both little-endian.
				/// </summary>
				public const int Alignment = 2;

				public UnstructuredObjectDefinition() {
					m_Buffer = null;
				}

				/// <summary>
				/// Only the field count is written, so the object size stays 0 from the fresh
				/// buffer; counts above 65535 keep only their low 16 bits.
				/// </summary>
				public UnstructuredObjectDefinition( int fieldCount ) {

					m_Buffer = new byte[4];
					m_Address = 0;

					m_FieldCount = (ushort)fieldCount;

				}

				public UnstructuredObjectDefinition( byte[] buffer, int address ) {
					m_Buffer = buffer;
					m_Address = address;
				}

				public void Init( byte[] buffer, int address ) {
					m_Buffer = buffer;
					m_Address = address;
				}

				public byte[] GetBuffer( out int address ) {

					address = m_Address;

					return m_Buffer;

				}

				public int GetBufferSize() {
					return 4;
				}

				public void SetValue( UnstructuredObjectDefinition value ) {

					m_FieldCount = value.m_FieldCount;
					m_ObjectSize = value.m_ObjectSize;

				}

				public int GetFieldCount() {
					return m_FieldCount;
				}

				public void SetFieldCount( int fieldCount ) {
					m_FieldCount = (ushort)fieldCount;
				}

				public int GetObjectSize() {
					return m_ObjectSize;
				}

				public void SetObjectSize( int objectSize ) {
					m_ObjectSize = (ushort)objectSize;
				}

				/// <summary>
				/// For example, 300 is stored as byte 0 = 0x2C and byte 1 = 0x01.
				/// </summary>
				private ushort m_FieldCount {
					get {
						return (ushort)( ( m_Buffer[m_Address + 1] << 8 ) | m_Buffer[m_Address] );
					}
					set {
						m_Buffer[m_Address + 1] = (byte)( value >> 8 );
						m_Buffer[m_Address] = (byte)( value & 0xFF );
					}
				}

				private ushort m_ObjectSize {
					get {
						return (ushort)( ( m_Buffer[m_Address + 3] << 8 ) | m_Buffer[m_Address + 2] );
					}
					set {
						m_Buffer[m_Address + 3] = (byte)( value >> 8 );
						m_Buffer[m_Address + 2] = (byte)( value & 0xFF );
					}
				}

				private byte[] m_Buffer;
				private int m_Address;

			}

			//
			//	Structured Object Definition
			//

			public class StructuredObjectDefinition: ArrayOfBytes< StructuredObjectDefinition > {

				/// <summary>
				/// Two-byte record holding a struct index, little-endian, so an index above 65535
				/// keeps only its low 16 bits.
				/// </summary>
				public const int Alignment = 2;

				public StructuredObjectDefinition() {
					m_Buffer = null;
				}

				public StructuredObjectDefinition( int structIndex ) {

					m_Buffer = new byte[2];
					m_Address = 0;

					m_StructIndex = (ushort)structIndex;

				}

				public StructuredObjectDefinition( byte[] buffer, int address ) {
					m_Buffer = buffer;
					m_Address = address;
				}

				public void Init( byte[] buffer, int address ) {
					m_Buffer = buffer;
					m_Address = address;
				}

				public byte[] GetBuffer( out int address ) {

					address = m_Address;

					return m_Buffer;

				}

				public int GetBufferSize() {
					return 2;
				}

				public void SetValue( StructuredObjectDefinition value ) {

					m_StructIndex = value.m_StructIndex;

				}

				public int GetStructIndex() {
					return m_StructIndex;
				}

				public void SetStructIndex( int structIndex ) {
					m_StructIndex = (ushort)structIndex;
				}

				private ushort m_StructIndex {
					get {
						return (ushort)( ( m_Buffer[m_Address + 1] << 8 ) | m_Buffer[m_Address] );
					}
					set {
						m_Buffer[m_Address + 1] = (byte)( value >> 8 );
						m_Buffer[m_Address] = (byte)( value & 0xFF );
					}
				}

				private byte[] m_Buffer;
				private int m_Address;

			}

			//
			//	Array Object Definition
			//

			public class ArrayObjectDefinition: ArrayOfBytes< ArrayObjectDefinition > {

				/// <summary>
				/// Eight-byte record: the element primitive type in bytes 0–1, its param in bytes
				/// 2–3, and the element count as a 32-bit little-endian int in bytes 4–7.
				/// </summary>
				public const int Alignment = 4;

				public ArrayObjectDefinition() {
					m_Buffer = null;
				}

				/// <summary>
				/// Although four bytes hold the count, it passes through a ushort cast first, so a
				/// size of 70000 is stored as 4464; the same holds for SetSize.
				/// </summary>
				public ArrayObjectDefinition( FieldType type, int size ) {

					m_Buffer = new byte[8];
					m_Address = 0;

					m_PrimitiveType = (ushort)(int)( type.primitiveType );
					m_Param = (ushort)type.param;

					m_Size = (ushort)size;

				}

				public ArrayObjectDefinition( byte[] buffer, int address ) {
					m_Buffer = buffer;
					m_Address = address;
				}

				public void Init( byte[] buffer, int address ) {
					m_Buffer = buffer;
					m_Address = address;
				}

				public byte[] GetBuffer( out int address ) {

					address = m_Address;

					return m_Buffer;

				}

				public int GetBufferSize() {
					return 8;
				}

				public void SetValue( ArrayObjectDefinition value ) {

					m_PrimitiveType = value.m_PrimitiveType;
					m_Param = value.m_Param;

					m_Size = value.m_Size;

				}

				/// <summary>
				/// Rebuilds the element FieldType from the stored type number and param.
				/// </summary>
				public FieldType GetType() {

					return new FieldType( (serialization.PrimitiveType)(int)m_PrimitiveType, m_Param );

				}

				public void SetType( FieldType type ) {
					m_PrimitiveType = (ushort)(int)type.primitiveType;
					m_Param = (ushort)type.param;
				}

				public int GetSize() {
					return m_Size;
				}

				public void SetSize( int size ) {
					m_Size = (ushort)size;
				}

				private ushort m_PrimitiveType {
					get {
						return (UInt16)( ( m_Buffer[m_Address + 1] << 8 ) | m_Buffer[m_Address] );
					}
					set {
						m_Buffer[m_Address + 1] = (byte)( value >> 8 );
						m_Buffer[m_Address] = (byte)( value & 0xFF );
					}
				}

				private ushort m_Param {
					get {
						return (ushort)( ( m_Buffer[m_Address + 3] << 8 ) | m_Buffer[m_Address + 2] );
					}
					set {
						m_Buffer[m_Address + 3] = (byte)( value >> 8 );
						m_Buffer[m_Address + 2] = (byte)( value & 0xFF );
					}
				}

				/// <summary>
				/// Bytes 4–7 are read as a signed 32-bit int, so a top byte of 0x80 or more gives a
				/// negative count.
				/// </summary>
				private int m_Size {
					get {
						return ( m_Buffer[m_Address + 7] << 24 ) | ( m_Buffer[m_Address + 6] << 16 ) | ( m_Buffer[m_Address + 5] << 8 ) | m_Buffer[m_Address + 4];
					}
					set {
						m_Buffer[m_Address + 7] = (byte)( value >> 24 );
						m_Buffer[m_Address + 6] = (byte)( ( value >> 16 ) & 0xFF );
						m_Buffer[m_Address + 5] = (byte)( ( value >> 8 ) & 0xFF );
						m_Buffer[m_Address + 4] = (byte)( value & 0xFF );
					}
				}

				private byte[] m_Buffer;
				private int m_Address;

			}

			//
			//	Struct Definition
			//

			public class StructDefinition: ArrayOfBytes< StructDefinition > {

				/// <summary>
				/// Six-byte record: a name number in bytes 0–1, the field offset in bytes 2–3 and
				/// the field count in bytes 4–5, each 16-bit little-endian and cut to 16 bits when
				/// set.
				/// </summary>
				public const int Alignment = 2;

				public StructDefinition() {
					m_Buffer = null;
				}

				public StructDefinition( int name, int fieldOffset, int fieldCount ) {

					m_Buffer = new byte[6];
					m_Address = 0;

					m_Name = (ushort)name;
					m_FieldOffset = (ushort)fieldOffset;
					m_FieldCount = (ushort)fieldCount;

				}

				public StructDefinition( byte[] buffer, int address ) {
					m_Buffer = buffer;
					m_Address = address;
				}

				public void Init( byte[] buffer, int address ) {
					m_Buffer = buffer;
					m_Address = address;
				}

				public byte[] GetBuffer( out int address ) {

					address = m_Address;

					return m_Buffer;

				}

				public int GetBufferSize() {
					return 6;
				}

				public void SetValue( StructDefinition value ) {

					m_Name = value.m_Name;
					m_FieldOffset = value.m_FieldOffset;
					m_FieldCount = value.m_FieldCount;

				}

				public int GetName() {
					return m_Name;
				}

				public int GetFieldOffset() {
					return m_FieldOffset;
				}

				public int GetFieldCount() {
					return m_FieldCount;
				}

				public void SetName( int name ) {
					m_Name = (ushort)name;
				}

				public void SetFieldOffset( int fieldOffset ) {
					m_FieldOffset = (ushort)fieldOffset;
				}

				public void SetFieldCount( int fieldCount ) {
					m_FieldCount = (ushort)fieldCount;
				}

				private ushort m_Name {
					get {
						return (ushort)( ( m_Buffer[m_Address + 1] << 8 ) | m_Buffer[m_Address] );
					}
					set {
						m_Buffer[m_Address + 1] = (byte)( value >> 8 );
						m_Buffer[m_Address] = (byte)( value & 0xFF );
					}
				}

				private ushort m_FieldOffset {
					get {
						return (ushort)( ( m_Buffer[m_Address + 3] << 8 ) | m_Buffer[m_Address + 2] );
					}
					set {
						m_Buffer[m_Address + 3] = (byte)( value >> 8 );
						m_Buffer[m_Address + 2] = (byte)( value & 0xFF );
					}
				}

				private ushort m_FieldCount {
					get {
						return (UInt16)( ( m_Buffer[m_Address + 5] << 8 ) | m_Buffer[m_Address + 4] );
					}
					set {
						m_Buffer[m_Address + 5] = (byte)( value >> 8 );
						m_Buffer[m_Address + 4] = (byte)( value & 0xFF );
					}
				}

				private byte[] m_Buffer;
				private int m_Address;

			}

			//
			//	Field Definition
			//

			public class FieldDefinition: ArrayOfBytes< FieldDefinition > {

				/// <summary>
				/// Eight-byte record: a name number in bytes 0–1, the primitive type in 2–3, the
				/// byte offset in 4–5 and the type param in 6–7. BoundStructLayout adds GetOffset
				/// to the offsets of enclosing structs, and for an inline struct it reads
				/// GetType().param as the index of the nested struct definition.
				/// </summary>
				public const int Alignment = 2;

				public FieldDefinition() {
					m_Buffer = null;
				}

				/// <summary>
				/// The type and param come from one FieldType but are stored apart, in bytes 2–3
				/// and 6–7, with the offset between them.
				/// </summary>
				public FieldDefinition( int name, FieldType type, ushort offset ) {

					m_Buffer = new byte[8];
					m_Address = 0;

					m_Name = (ushort)name;
					m_PrimitiveType = (ushort)(int)( type.primitiveType );
					m_Offset = offset;
					m_Param = (ushort)type.param;

				}

				public FieldDefinition( byte[] buffer, int address ) {
					m_Buffer = buffer;
					m_Address = address;
				}

				public void Init( byte[] buffer, int address ) {
					m_Buffer = buffer;
					m_Address = address;
				}

				public byte[] GetBuffer( out int address ) {

					address = m_Address;

					return m_Buffer;

				}

				public int GetBufferSize() {
					return 8;
				}

				public void SetValue( FieldDefinition value ) {

					m_Name = value.m_Name;
					m_PrimitiveType = value.m_PrimitiveType;
					m_Offset = value.m_Offset;
					m_Param = value.m_Param;

				}

				public int GetName() {
					return m_Name;
				}

				public void SetName( int name ) {
					m_Name = (ushort)name;
				}

				public serialization.PrimitiveType GetPrimitiveType() {
					return (serialization.PrimitiveType)m_PrimitiveType;
				}

				/// <summary>
				/// Sets only the primitive type and leaves the param bytes as they were, whereas
				/// the FieldType overload replaces both.
				/// </summary>
				public void SetType( serialization.PrimitiveType type ) {
					m_PrimitiveType = (ushort)(int)type;
				}

				public int GetParam() {
					return m_Param;
				}

				public void SetParam( int param ) {
					m_Param = (ushort)param;
				}

				public int GetOffset() {
					return m_Offset;
				}

				public void SetOffset( int offset ) {
					m_Offset = (ushort)offset;
				}

				/// <summary>
				/// Combines bytes 2–3 and 6–7 into the FieldType that BoundStructLayout compares
				/// with the layout's type.
				/// </summary>
				public FieldType GetType() {
					return new FieldType( (serialization.PrimitiveType)(int)m_PrimitiveType, m_Param );
				}

				public void SetType( FieldType type ) {
					m_PrimitiveType = (ushort)(int)type.primitiveType;
					m_Param = (ushort)type.param;
				}

				private ushort m_Name {
					get {
						return (ushort)( ( m_Buffer[m_Address + 1] << 8 ) | m_Buffer[m_Address] );
					}
					set {
						m_Buffer[m_Address + 1] = (byte)( value >> 8 );
						m_Buffer[m_Address] = (byte)( value & 0xFF );
					}
				}

				private ushort m_PrimitiveType {
					get {
						return (ushort)( ( m_Buffer[m_Address + 3] << 8 ) | m_Buffer[m_Address + 2] );
					}
					set {
						m_Buffer[m_Address + 3] = (byte)( value >> 8 );
						m_Buffer[m_Address + 2] = (byte)( value & 0xFF );
					}
				}

				private ushort m_Offset {
					get {
						return (ushort)( ( m_Buffer[m_Address + 5] << 8 ) | m_Buffer[m_Address + 4] );
					}
					set {
						m_Buffer[m_Address + 5] = (byte)( value >> 8 );
						m_Buffer[m_Address + 4] = (byte)( value & 0xFF );
					}
				}

				private ushort m_Param {
					get {
						return (ushort)( ( m_Buffer[m_Address + 7] << 8 ) | m_Buffer[m_Address + 6] );
					}
					set {
						m_Buffer[m_Address + 7] = (byte)( value >> 8 );
						m_Buffer[m_Address + 6] = (byte)( value & 0xFF );
					}
				}

				private byte[] m_Buffer;
				private int m_Address;

			}

		}
	}

}
