/*
 * Two growable arrays share one addressing scheme: indexes below the fixed size reach into a byte
 * buffer supplied by the caller, and higher indexes reach into a variable region the array owns,
 * which Alloc and Realloc extend at its end. ExtendableArray<T> counts in records of T's buffer
 * size and exposes each record through a T view bound with Init. ExtendableByteArray counts single
 * bytes and keeps spare capacity beyond its logical size. BoundStructLayout matches a caller's
 * StructLayout to a stored struct definition by field name once, then copies values field by field
 * between an object's data bytes and the caller's field interfaces.
 */
using System;
using cynovik.math;
using cynovik.serialization.serialization;

namespace cynovik
{
	namespace serialization
	{
		/// <summary>
		/// Every index and size here counts records, not bytes; variable record k starts at byte k
		/// * m_size of m_Variable.
		/// </summary>
		public class ExtendableArray< T > where T: cynovik.serialization.binary.ArrayOfBytes<T>, new() {

			public ExtendableArray() {

				m_FixedBegin_byte = null;
				m_FixedBegin = null;
				m_FixedSize = 0;
				m_Fixed = new T();

				m_Variable = new byte[0];
				m_VariableSize = 0;

				// m_size comes from a T that has no buffer bound, so GetBufferSize must not read
				// the buffer; Reset leaves it unchanged.
				m_size = m_Fixed.GetBufferSize();

			}

			/// <summary>
			/// Binds fixed record i to fixedBegin at fixedStart + i * m_size; with 4-byte records,
			/// fixedStart 8 and fixedSize 3, the views sit at 8, 12 and 16. The variable part is
			/// dropped, so indexes returned earlier by Alloc no longer name anything.
			/// </summary>
			public void Reset( byte[] fixedBegin, int fixedStart, int fixedSize ) {

				m_FixedBegin_byte = fixedBegin;
				m_FixedBegin_byte_start = fixedStart;

				// m_Fixed is a scratch view that the setter rebinds for each variable record; it
				// holds no data of its own.
				m_Fixed = new T();

				m_FixedBegin = new T[fixedSize];

				int address = fixedStart;
				for( int i = 0; i < fixedSize; i++ ) {

					m_FixedBegin[i] = new T();
					m_FixedBegin[i].Init( fixedBegin, address );

					address += m_size;

				}

				m_FixedSize = fixedSize;

				m_Variable = new byte[0];
				m_VariableSize = 0;

			}

			/// <summary>
			/// Fixed records come from the views cached by Reset, so writes through them land in
			/// the caller's buffer. A variable record is a new view over the m_Variable array
			/// current at the call; Alloc, Realloc and AlignVariableSize replace that array through
			/// Array.Resize whenever its length changes, so a view taken before them still refers
			/// to the previous array.
			/// </summary>
			public T this[int index] {
				get {

					if( index < m_FixedSize ) {
						return m_FixedBegin[index];
					} else {

						T element = new T();
						element.Init( m_Variable, ( index - m_FixedSize ) * m_size );

						return element;

					}

				}
				// Assignment copies value's fields into the addressed record through SetValue; the
				// caller's object itself is not stored, and it must already be bound to a buffer.
				set {
					if( index < m_FixedSize ) {
						m_FixedBegin[index].SetValue( value );
					} else {

						m_Fixed.Init( m_Variable, ( index - m_FixedSize ) * m_size );
						m_Fixed.SetValue( value );

					}

				}
			}

			public int Size() {
				return m_FixedSize + m_VariableSize;
			}

			/// <summary>
			/// Reserves size records at the end of the variable part and returns the combined index
			/// of the first one, so the returned index plus alignmentOffset is the value produced
			/// by math.align. Every byte this call adds, padding included, is set to 0xCD rather
			/// than left zero.
			/// </summary>
			public int Alloc( int size, int alignment, int alignmentOffset ) {

				// The returned index counts the fixed records too, while the new variable size
				// below is computed from the variable count alone.
				int index = math.math.align( m_FixedSize + m_VariableSize + alignmentOffset, alignment ) - alignmentOffset;

				int oldSize = m_VariableSize;

				m_VariableSize = math.math.align( m_VariableSize + alignmentOffset, alignment ) - alignmentOffset + size;

				// When size is 0 and no padding is added, the size is unchanged and the array is
				// left alone.
				if( m_VariableSize != oldSize ) {

					System.Array.Resize( ref m_Variable, m_VariableSize * m_size );

					for( int i = oldSize * m_size; i < m_VariableSize * m_size; i++ ) {
						m_Variable[i] = 0xCD;
					}

				}

				return index;

			}

			public int Alloc( int size, int alignment ) {
				return Alloc( size, alignment, 0 );
			}

			public int Alloc( int size ) {
				return Alloc( size, 1, 0 );
			}

			/// <summary>
			/// Grows the block of size records at index to newSize and returns where the block now
			/// lives; a request that does not grow it returns index untouched. Growing in place
			/// needs the block to end exactly at Size(), to start strictly after index m_FixedSize
			/// and to sit on the alignment already. For example, with fixed size 2, a block at 10
			/// of size 4 and Size() 14 grows in place. Otherwise a new block is allocated, the
			/// first size records are copied one by one, and the old block stays allocated.
			/// </summary>
			public int Realloc( int index, int size, int newSize, int alignment ) {

				if( newSize <= size ) {
					return index;
				}

				if( index + size == Size() && index > m_FixedSize && math.math.align( index, alignment ) == index ) {

					// Array.Resize zero-fills the added bytes here, unlike the 0xCD fill done by
					// Alloc.
					System.Array.Resize( ref m_Variable, ( m_VariableSize + newSize - size ) * m_size );
					m_VariableSize += newSize - size;

					return index;

				} else {

					int newIndex = Alloc( newSize, alignment );

					// The copy runs after Alloc has resized m_Variable, so each view the indexer
					// creates reads the current array.
					ExtendableArray< T > a = this;

					for( int i = 0; i < size; i++ ) {
						a[newIndex + i].SetValue( a[index + i] );
					}

					return newIndex;

				}

			}

			public int Realloc( int index, int size, int newSize ) {
				return Realloc( index, size, newSize, 1 );
			}

			public byte[] GetFixedBegin() {
				return m_FixedBegin_byte;
			}

			public int GetFixedStart() {
				return m_FixedBegin_byte_start;
			}

			public int GetFixedSize()
			{
				return m_FixedSize;
			}

			public byte[] GetVariableBegin() {
				return m_Variable;
			}
			
			/// <summary>
			/// Derived from the array length; this class always sizes m_Variable to exactly
			/// m_VariableSize records, so the result equals the logical variable count.
			/// </summary>
			public int GetVariableSize()
			{
				return m_Variable.Length / m_size;
			}

			/// <summary>
			/// Pads the variable count with math.align and resizes the array to match; the added
			/// bytes are zero, not 0xCD.
			/// </summary>
			public void AlignVariableSize( int alignment ) {

				m_VariableSize = math.math.align( m_VariableSize, alignment );
				System.Array.Resize( ref m_Variable, m_VariableSize * m_size );

			}

			private byte[] m_FixedBegin_byte;
			private T[] m_FixedBegin;
			private int m_FixedSize;
			private T m_Fixed;
			private int m_FixedBegin_byte_start;

			private byte[] m_Variable;
			private int m_VariableSize;

			private int m_size;

		}

		/// <summary>
		/// Same scheme at byte granularity. m_VariableSize is the logical length, while m_Variable
		/// may be longer, so only indexes below Size() belong to the array.
		/// </summary>
		public class ExtendableByteArray {

			public ExtendableByteArray() {

				m_FixedBegin = null;
				m_FixedSize = 0;

				m_Variable = new byte[0];
				m_VariableSize = 0;

			}

			public void Reset( byte[] fixedBegin, int fixedStart, int fixedSize ) {

				m_FixedBegin = fixedBegin;
				m_FixedStart = fixedStart;
				m_FixedSize = fixedSize;

				m_Variable = new byte[0];
				m_VariableSize = 0;

			}

			/// <summary>
			/// Index 0 maps to m_FixedBegin[m_FixedStart], and the variable part starts at index
			/// m_FixedSize; with a fixed size of 16, index 20 reads m_Variable[4].
			/// </summary>
			public byte this[int index] {
				get {
					if( index < m_FixedSize ) {
						return m_FixedBegin[index + m_FixedStart];
					} else {
						return m_Variable[index - m_FixedSize];
					}
				}
				set {
					if( index < m_FixedSize ) {
						m_FixedBegin[index + m_FixedStart] = value;
					} else {
						m_Variable[index - m_FixedSize] = value;
					}
				}
			}

			/// <summary>
			/// Converts a combined offset into the backing array and a local offset. With fixed
			/// start 100 and fixed size 16, offset 5 becomes 105 in the fixed buffer and offset 20
			/// becomes 4 in m_Variable. The region is chosen from the starting offset alone.
			/// </summary>
			public byte[] GetByteArray( ref int offset ) {
				if( offset < m_FixedSize ) {
					offset = offset + m_FixedStart;
					return m_FixedBegin;
				} else {
					offset = offset - m_FixedSize;
					return m_Variable;
				}
			}

			/// <summary>
			/// Stores value little-endian through the indexer one byte at a time, so the four bytes
			/// can fall in different regions; 0x11223344 at offset 8 puts 0x44 at 8 and 0x11 at 11.
			/// The cast to byte keeps only the low eight bits, so the top byte needs no mask.
			/// </summary>
			public void WriteInt( int offset, int value ) {

				this[offset + 3] = (byte)( value >> 24 );
				this[offset + 2] = (byte)( ( value >> 16 ) & 0xff );
				this[offset + 1] = (byte)( ( value >> 8 ) & 0xff );
				this[offset] = (byte)( value & 0xff );

			}

			public int Size() {
				return m_FixedSize + m_VariableSize;
			}

			/// <summary>
			/// Capacity starts at 1024 and doubles until it covers the requested length, so 1500
			/// gives 2048 and 100 gives 1024. The parameter hides the field of the same name.
			/// </summary>
			private int GetNextBufferSize( int m_VariableSize ) {

				int size = 1024;

				for( ; size < m_VariableSize; size *= 2 ) {

				}

				return size;

			}

			/// <summary>
			/// Index and padding rules match ExtendableArray.Alloc but count bytes; the buffer is
			/// only reallocated when its capacity is too small, and only the bytes between the old
			/// and new logical length are set to 0xCD.
			/// </summary>
			public int Alloc( int size, int alignment, int alignmentOffset ) {

				int index = math.math.align( m_FixedSize + m_VariableSize + alignmentOffset, alignment ) - alignmentOffset;

				int oldSize = m_VariableSize;

				m_VariableSize = math.math.align( m_VariableSize + alignmentOffset, alignment ) - alignmentOffset + size;

				if( m_VariableSize != oldSize ) {

					if( m_Variable.Length < m_VariableSize ) {
						System.Array.Resize( ref m_Variable, GetNextBufferSize( m_VariableSize ) );
					}

					for( int i = oldSize; i < m_VariableSize; i++ ) {
						m_Variable[i] = 0xCD;
					}

				}

				return index;

			}

			public int Alloc( int size, int alignment ) {
				return Alloc( size, alignment, 0 );
			}

			public int Alloc( int size ) {
				return Alloc( size, 1, 0 );
			}

			public int Realloc( int index, int size, int newSize, int alignment ) {

				if( newSize <= size ) {
					return index;
				}

				// Growing in place only moves the logical length, so the added bytes are not set
				// to 0xCD.
				if( index + size == Size() && index > m_FixedSize && math.math.align( index, alignment ) == index ) {

					m_VariableSize += newSize - size;

					if( m_Variable.Length < m_VariableSize ) {
						System.Array.Resize( ref m_Variable, GetNextBufferSize( m_VariableSize ) );
					}

					return index;

				} else {

					int newIndex = Alloc( newSize, alignment );

					ExtendableByteArray a = this;

					for( int i = 0; i < size; i++ ) {
						a[newIndex + i] = a[index + i];
					}

					return newIndex;

				}

			}

			public int Realloc( int index, int size, int newSize ) {
				return Realloc( index, size, newSize, 1 );
			}

			public byte[] GetFixedBegin() {
				return m_FixedBegin;
			}

			public int GetFixedStart() {
				return m_FixedStart;
			}
			
			public int GetFixedSize()
			{
				return m_FixedSize;
			}

			public byte[] GetVariableBegin() {
				return m_Variable;
			}
			
			/// <summary>
			/// The logical length, which can be smaller than GetVariableBegin().Length.
			/// </summary>
			public int GetVariableSize() {
				return m_VariableSize;
			}

			/// <summary>
			/// Pads the logical length with math.align; the padding bytes are not filled.
			/// </summary>
			public void AlignVariableSize( int alignment ) {

				m_VariableSize = math.math.align( m_VariableSize, alignment );

				if( m_Variable.Length < m_VariableSize ) {
					System.Array.Resize( ref m_Variable, GetNextBufferSize( m_VariableSize ) );
				}

			}

			private byte[] m_FixedBegin;
			private int m_FixedStart;
			private int m_FixedSize;

			private byte[] m_Variable;
			private int m_VariableSize;

		}

		/// <summary>
		/// Holds the matches between one StructLayout and the stored definition of one Struct; they
		/// are built once here and reused by every Serialize and Deserialize call.
		/// </summary>
		public class BoundStructLayout {

			public BoundStructLayout( StructLayout layout, Struct s ) {

				m_Struct = s;

				Database db = s.GetDatabase();

				binary.StructDefinition structDefinition = db.GetStructDefinition( s.GetStructIndex() );

				// With no stored definition no fields are bound, so later copies move no fields.
				if( structDefinition == null ) {
					return;
				}

				BindFields( db, layout, layout.m_Fields, 0, layout.m_Fields.Count, structDefinition, 0 );

			}

			/// <summary>
			/// Returns false at once if the object belongs to a different struct. Field data starts
			/// after the object's definition header plus the object's own data offset, and each
			/// bound field sits structOffset bytes further on. POD fields are handed over as raw
			/// buffer bytes and do not affect the result. Strings, symbols and other types are
			/// converted, and any conversion that returns false makes the call return false, while
			/// the remaining fields are still copied.
			/// </summary>
			public bool Deserialize< T >( Object object_, ref T dest ) where T: IFieldForDeserialization {

				Database db = object_.GetDatabase();

				if( object_.m_StructIndex != m_Struct.m_Index ) {
					return false;
				}

				binary.ObjectHeaderDefinition oh = db.GetObjectHeaderDefinition( object_.m_ObjectIndex );

				int address;
				byte[] buffer = db.GetObjectData( oh, out address );

				address += db.GetObjectDefinitionSize( oh ) + object_.m_DataOffset;

				bool success = true;

				foreach( BoundField field in m_BoundFields ) {

					int fieldAddress = address + field.structOffset;

					if( field.structType.primitiveType == PrimitiveType.PrimitiveTypePOD ) {

						dest.SetValue( field.layoutOffset, buffer, fieldAddress );

					} else if( field.structType.primitiveType == PrimitiveType.PrimitiveTypeString ) {

						string temp = "";

						success &= cynovik.serialization.internal_.TypeConversion.Read( db, -1, -1, buffer, fieldAddress, field.structType, ref temp );

						dest.SetValue( field.layoutOffset, temp );

					} else if( field.structType.primitiveType == PrimitiveType.PrimitiveTypeSymbol ) {

						Symbol temp = new Symbol();

						success &= cynovik.serialization.internal_.TypeConversion.Read< Symbol >( db, -1, -1, buffer, fieldAddress, field.structType, ref temp );

						dest.SetValue( field.layoutOffset, temp );

					} else {

						// Numbers are converted into the shared static 4-byte buffer in the
						// layout's type, then handed to dest from offset 0.
						success &= cynovik.serialization.internal_.TypeConversion.ConvertNumeric( temp, 0, field.layoutType, buffer, fieldAddress, field.structType );

						dest.SetValue( field.layoutOffset, temp, 0 );

					}

				}

				return success;

			}

			/// <summary>
			/// Creates a new object of the bound struct in the database and fills its data bytes
			/// from src field by field, with the same addressing as Deserialize and the conversions
			/// run the other way.
			/// </summary>
			public cynovik.serialization.Object Serialize( IFieldForSerialization src ) {

				Database db = m_Struct.GetDatabase();

				Object object_ = db.CreateObject( m_Struct );

				binary.ObjectHeaderDefinition oh = db.GetObjectHeaderDefinition( object_.m_ObjectIndex );

				int address;
				byte[] buffer = db.GetObjectData( oh, out address );

				address += db.GetObjectDefinitionSize( oh ) + object_.m_DataOffset;

				bool success = true;

				foreach( BoundField field in m_BoundFields ) {

					int fieldAddress = address + field.structOffset;

					if( field.structType.primitiveType == PrimitiveType.PrimitiveTypePOD ) {

						// For POD fields, src writes its bytes straight into the object's data
						// buffer at the field's address.
						src.GetValue( field.layoutOffset, ref buffer, fieldAddress );

					} else if( field.structType.primitiveType == PrimitiveType.PrimitiveTypeString ) {

						string temp = "";

						src.GetValue( field.layoutOffset, ref temp );

						success &= internal_.TypeConversion.Write< string >( db, buffer, fieldAddress, field.structType, temp );

					} else if( field.structType.primitiveType == PrimitiveType.PrimitiveTypeSymbol ) {

						Symbol temp = new Symbol();

						src.GetValue( field.layoutOffset, ref temp );

						success &= internal_.TypeConversion.Write< Symbol >( db, buffer, fieldAddress, field.structType, temp );

					} else {

						src.GetValue( field.layoutOffset, ref temp, 0 );

						success &= internal_.TypeConversion.ConvertNumeric( buffer, fieldAddress, field.structType, temp, 0, field.layoutType );

					}

				}

				return object_;

			}

			/// <summary>
			/// Walks layout entries begin to end - 1 and keeps those whose name matches a field of
			/// structDefinition with a compatible type: both numeric, or exactly the same type.
			/// dataOffset adds up the offsets of enclosing inline structs, so structOffset is
			/// measured from the start of the object's data. For inline structs, param counts the
			/// entries that follow: with A, B(param 2), B.x, B.y, C, the call recurses over B.x and
			/// B.y with B's stored offset, then resumes at C.
			/// </summary>
			private void BindFields( Database db, StructLayout layout, System.Collections.Generic.List< StructLayout.Field > fieldList, int begin, int end, binary.StructDefinition structDefinition, int dataOffset ) {

				for( int i = begin; i < end; i++ ) {

					StructLayout.Field field = fieldList[i];

					int fieldName = db.GetStringIfExists( field.name );

					binary.FieldDefinition structField = db.GetFieldDefinitionByName( structDefinition, fieldName );

					if( field.type.primitiveType == PrimitiveType.PrimitiveTypeInlineStruct ) {

						if( structField != null && structField.GetType().primitiveType == PrimitiveType.PrimitiveTypeInlineStruct ) {

							int structIndex = structField.GetType().param;

							binary.StructDefinition structDefinition2 = db.GetStructDefinition( structIndex );

							BindFields( db, layout, fieldList, i + 1, i + field.type.param + 1, structDefinition2, structField.GetOffset() + dataOffset );

						}

						// These members are skipped even when the stored struct has no matching
						// inline struct, so they are never bound at the outer level.
						i += field.type.param;

					} else if( structField != null ) {

						if( ( structField.GetType().IsNumeric() && field.type.IsNumeric() ) || structField.GetType() == field.type ) {

							if( ( ( field.type.primitiveType == PrimitiveType.PrimitiveTypeEnum ) || ( field.type.primitiveType == PrimitiveType.PrimitiveTypeBitField ) ) && field.type.primitiveType == structField.GetType().primitiveType ) {

								EnumLayout a = layout.m_EnumLayouts[field.enumIndex];

								Enum b = new Enum( db, structField.GetType().param );

								BoundEnumLayout be = new BoundEnumLayout( a, b );

								be.IsMappingExact();

							}

							BoundField boundField = new BoundField();

							boundField.layoutType = field.type;
							boundField.layoutOffset = field.offset;
							boundField.structType = structField.GetType();
							boundField.structOffset = structField.GetOffset() + dataOffset;

							m_BoundFields.Add( boundField );

						}

					}

				}

			}

			/// <summary>
			/// layoutOffset addresses the value on the caller's side; structOffset is the byte
			/// offset within the object's data, with nested struct offsets already added.
			/// </summary>
			struct BoundField {
				public FieldType layoutType;
				public FieldType structType;
				public int layoutOffset;
				public int structOffset;
			}

			Struct m_Struct;
			System.Collections.Generic.List< BoundField > m_BoundFields = new System.Collections.Generic.List< BoundField >();

			/// <summary>
			/// Scratch space for numeric conversion, shared by every instance and every call.
			/// </summary>
			static byte[] temp = new byte[4];

		}
	}
}
