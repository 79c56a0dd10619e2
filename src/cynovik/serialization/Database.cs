using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using cynovik.serialization.binary;
using cynovik.serialization.serialization;
namespace cynovik.serialization
{
	/// <summary>
	/// Represents a cohesive set of structure definitions and objects.
	/// </summary>
	public class Database
	{
		#region properties
		bool m_Valid;

		ExtendableArray<binary.StructDefinition> m_StructDefinitions = new ExtendableArray<binary.StructDefinition>();
		ExtendableArray<binary.FieldDefinition> m_FieldDefinitions = new ExtendableArray<binary.FieldDefinition>();
		ExtendableArray<binary.EnumDefinition> m_EnumDefinitions = new ExtendableArray<binary.EnumDefinition>();
		ExtendableArray<binary.ObjectHeaderDefinition> m_ObjectHeaderDefinitions = new ExtendableArray<binary.ObjectHeaderDefinition>();
		ExtendableByteArray m_Objects = new ExtendableByteArray();

		List<String> m_Strings = new List<String>();
		List<Symbol> m_Symbols = new List<Symbol>();

		/// <summary>
		/// Holds the whole loaded file. Load hands slices of it, by section offset, to the arrays'
		/// Reset and to ReadStrings and ReadSymbols.
		/// </summary>
		byte[] m_FixedData;

		/// <summary>
		/// Maps an object index in a source database to the index of its clone here, or -1 when
		/// there is none.
		/// </summary>
		private class CloneIndex 
		{
			public int GetClone(int index)
			{
				int value;
				if (m_CloneIndex.TryGetValue(index, out value))
				{
					return value;
				}
				return -1;
			}
			public void SetClone(int key, int value)
			{
				m_CloneIndex[key] = value;
			}
			Dictionary<int,int> m_CloneIndex = new Dictionary<int,int>();
		}
		/// <summary>
		/// Keeps one clone map per source Database instance, keyed by reference since Database does
		/// not override Equals. It lives as long as this database, so cloning the same source
		/// object again returns the earlier clone.
		/// </summary>
		private Dictionary<Database, CloneIndex> m_CloneLookup = new Dictionary<Database, CloneIndex>();

		/// <summary>
		/// Per-instance view that each unstructured access re-points; read it only right after its
		/// Init.
		/// </summary>
		private binary.UnstructuredObjectDefinition unstructuredObjectDefinition = new binary.UnstructuredObjectDefinition();
		#endregion
		#region misc temp definitions

        /// <summary>
        /// These views are static and shared by every Database. Methods Init them onto a buffer, so
        /// a view returned from one call is re-pointed by the next call that uses it.
        /// </summary>
        private static binary.FieldDefinition fieldDefinition = new binary.FieldDefinition();
		private static binary.ObjectHeaderDefinition objectHeaderDefinition = new binary.ObjectHeaderDefinition();
		private static binary.EnumDefinition enumDefinition = new binary.EnumDefinition();
		private static binary.StructDefinition structDefinition = new binary.StructDefinition();
		private static binary.FileIdentifier identifier = new binary.FileIdentifier();

		/// <summary>
		/// Used only to read the header size of each object kind.
		/// </summary>
		private static binary.StructuredObjectDefinition temp_SOD = new binary.StructuredObjectDefinition();
		private static binary.UnstructuredObjectDefinition temp_UOD = new binary.UnstructuredObjectDefinition();
		private static binary.ArrayObjectDefinition temp_AOD = new binary.ArrayObjectDefinition();
		#endregion
		#region constructor/destructor

		/// <summary>
		/// Initializes a new instance of the database class.  The database is created empty.
		/// </summary>
		public Database()
		{
			m_Valid = true;
			// Index 0 of the string and symbol tables is reserved for the empty entry.
			// WriteStrings and WriteSymbols skip it and the readers add it back, so file entry k
			// loads at index k + 1.
			m_Strings.Add("");
			m_Symbols.Add(new Symbol());
			// Object header 0 becomes the root returned by GetRoot and required by Load.
			CreateObject();
		}

		private Object rootObject;
		private bool wasValid;

		/// <summary>
		/// Initializes a new instance of the database class.  Opens a database from the specified
		/// file path.  Use IsValid to determine if the open was successful.
		/// </summary>
		/// <param name="path">The path of the database that should be loaded</param>
		public Database(string path) 
		{
			Stream iStream = VFS.GetVFS().OpenInputStream(path);

			if (iStream == null)
			{
				m_Valid = false;
				return;
			}

			if (!iStream.CanRead)
			{
				m_Valid = false;
				return;
			}

			// we do this here instead of in the member init to avoid
			// loading twice.
			using (iStream)
			{
				m_Valid = Load(iStream);
			}

		}
		/// <summary>
		/// Initializes a new instance of the database class.  Opens a database from the specified file path.  
		/// If mayNotExist is true, if the database does not exist, no error will be reported.  This can be
		/// used to determine if files are available without logging a bunch of errors.  Use IsValid to determine
		/// if the open was successful.
		/// </summary>
		/// <param name="path">The path of the database that should be loaded.</param>
		/// <param name="mayNotExist">If true, the database may or may not exist.  If false, the database should
		/// definitely exist, and an error will be reported if it doesn't.</param>
		public Database(string path, bool mayNotExist)
		{
			Stream iStream = VFS.GetVFS().OpenInputStream(path);

			if (iStream == null || !iStream.CanRead)
			{
				m_Valid = false;
				return;
			}

			// we do this here instead of in the member init to avoid
			// loading twice.
			using (iStream)
			{
				m_Valid = Load(iStream);
			}
		}

		/// <summary>
		/// Initializes a new instance of the database class.  Opens a database from the specified stream.  Use
		/// IsValid to determine if the open was successful.
		/// </summary>
		/// <param name="stream">The stream that the database should be loaded from.</param>
		public Database(Stream stream)
		{
			// The caller keeps ownership of the stream; unlike the path constructors, this one
			// does not dispose it.
			m_Valid = Load(stream);
		}

		
		#endregion
		#region public interface
		/// <summary>
		/// Determines whether or not the database is valid.  A valid database is a database
		/// that has been successfully opened.  This is useful because the database may silently
		/// fail to open.  If you are interested in when the database fails to open, this function
		/// can be used to determine if was opened properly.
		/// </summary>
		/// <returns>True if valid, false otherwise.</returns>
		/// <see cref="Database#Database(string,bool)"/>
		public bool IsValid()
		{
			return m_Valid;
		}
		/// <summary>
		/// Save the database to the specified file path.  This happens immediately.
		/// </summary>
		/// <param name="path">The filepath the database should be saved to.</param>
		/// <returns>Returns false if the database fails to save for any reason.</returns>
		public bool Save(string path)
		{
			using (Stream oStream = VFS.GetVFS().OpenOutputStream(path))
			{
				if (!oStream.CanWrite)
				{
					return false;
				}

				bool saved = Save(oStream);
				oStream.Flush();
				return saved;
			}
		}
		/// <summary>
		/// Save the database to the specified stream.
		/// </summary>
		/// <param name="stream">Stream that should be saved to.</param>
		/// <returns>Returns false if the database fails to save for any reason.</returns>
		public bool Save(Stream stream)
		{
			bool success = true;
			BinaryWriter writer = new BinaryWriter(stream);
			FileIdentifier fileIdentifier = binary.FileIdentifier.File;
			success &= fileIdentifier.Write(writer);
			// Load reads this count but does not act on it.
			uint identifierCount = 2;
			writer.Write(identifierCount);

			ExtendableByteArray strings = new ExtendableByteArray();
			WriteStrings(strings);

			ExtendableByteArray symbols = new ExtendableByteArray();
			WriteSymbols(symbols);
			m_Objects.AlignVariableSize(4);

			success &= WriteSection(stream, binary.FileIdentifier.SectionStructDefinitions, this.m_StructDefinitions);
			success &= WriteSection(stream, binary.FileIdentifier.SectionFieldDefinitions, this.m_FieldDefinitions);
			success &= WriteSection(stream, binary.FileIdentifier.SectionEnumDefinitions, this.m_EnumDefinitions);
			success &= WriteSection(stream, binary.FileIdentifier.SectionObjectHeaderDefinitions, this.m_ObjectHeaderDefinitions);
			success &= WriteSection(stream, binary.FileIdentifier.SectionObjectData, m_Objects);
			success &= WriteSection(stream, binary.FileIdentifier.SectionStrings, strings);
			success &= WriteSection(stream, binary.FileIdentifier.SectionSymbols, symbols);

			return success;
		}


        public void Compact()
        {
        }

		#endregion
        #region object creation interface

		public Object CreateObject()
		{
			binary.UnstructuredObjectDefinition unstructuredDefinition = new binary.UnstructuredObjectDefinition();

			int objectHeaderIndex = m_ObjectHeaderDefinitions.Alloc(1);
			int objectDefinitionIndex = m_Objects.Alloc(unstructuredDefinition.GetBufferSize(), 2);

			binary.ObjectHeaderDefinition threadObjectHeader = m_ObjectHeaderDefinitions[objectHeaderIndex];
			threadObjectHeader.SetType(ObjectType.ObjectTypeUnstructured);
			threadObjectHeader.SetOffset((uint)objectDefinitionIndex);

			// The offset is passed by ref and used afterwards as the position within the returned
			// array. Only the updated value pairs with objectDefinitionBytes.
			byte[] objectDefinitionBytes = m_Objects.GetByteArray(ref objectDefinitionIndex);
			binary.UnstructuredObjectDefinition threadUnstructuredObject = new binary.UnstructuredObjectDefinition(objectDefinitionBytes, objectDefinitionIndex);
			threadUnstructuredObject.SetFieldCount(0);
			threadUnstructuredObject.SetObjectSize(unstructuredDefinition.GetBufferSize());

			return new Object(this, objectHeaderIndex);
		}

		public Object CreateObject(Struct structure)
		{
			int structIndex = structure.GetStructIndex();
			binary.StructDefinition structDefinition = m_StructDefinitions[structIndex];

			binary.StructuredObjectDefinition structuredDefinition = new binary.StructuredObjectDefinition();

			int objectHeaderIndex = m_ObjectHeaderDefinitions.Alloc(1);
			// Header and struct payload are allocated as one block. The payload starts
			// GetBufferSize() bytes after the returned offset, which is where InitializeStruct
			// writes below.
			int objectDefinitionIndex = m_Objects.Alloc(structuredDefinition.GetBufferSize() + (GetStructSize(structDefinition)), GetStructAlignment(structDefinition), structuredDefinition.GetBufferSize());

			binary.ObjectHeaderDefinition structuredObjectHeader = m_ObjectHeaderDefinitions[objectHeaderIndex];
			structuredObjectHeader.SetType(ObjectType.ObjectTypeStructured);
			structuredObjectHeader.SetOffset((uint)objectDefinitionIndex);

			byte[] objectDefinitionBytes = m_Objects.GetByteArray(ref objectDefinitionIndex);
			binary.StructuredObjectDefinition structuredObject = new binary.StructuredObjectDefinition(objectDefinitionBytes, objectDefinitionIndex);
			structuredObject.SetStructIndex(structIndex);

			InitializeStruct(structDefinition, objectDefinitionBytes, objectDefinitionIndex+structuredDefinition.GetBufferSize());

			return new Object(this, objectHeaderIndex, structIndex);
		}
		public Array CreateArray(FieldType type, int size)
		{
			binary.ArrayObjectDefinition unstructuredDefinition = new binary.ArrayObjectDefinition();

			int objectHeaderIndex = m_ObjectHeaderDefinitions.Alloc(1);
			// Allocates the header plus size strides, aligned to 4; ten Int16 elements take the
			// header plus 20 bytes.
			int objectDefinitionIndex = m_Objects.Alloc(unstructuredDefinition.GetBufferSize()+GetFieldStride(type)*size, 4);

			binary.ObjectHeaderDefinition threadObjectHeader = m_ObjectHeaderDefinitions[objectHeaderIndex];
			threadObjectHeader.SetType(ObjectType.ObjectTypeArray);
			threadObjectHeader.SetOffset((uint)objectDefinitionIndex);

			byte[] objectDefinitionBytes = m_Objects.GetByteArray(ref objectDefinitionIndex);
			binary.ArrayObjectDefinition threadUnstructuredObject = new binary.ArrayObjectDefinition(objectDefinitionBytes, objectDefinitionIndex);
			threadUnstructuredObject.SetType(type);
			threadUnstructuredObject.SetSize(size);
			InitializeArrayElements(threadUnstructuredObject, 0, size);

			return new Array(this, objectHeaderIndex);
		}

		public Array CreateArray(Struct structure, int size)
		{
			int structIndex = structure.GetStructIndex();
			return CreateArray(new FieldType(PrimitiveType.PrimitiveTypeInlineStruct, structIndex), size);
		}

		public Struct GetStruct(String name)
		{
			int nameIndex = GetStringIfExists(name);
			if (nameIndex != -1)
			{
				for (int i = 0; i < m_StructDefinitions.Size(); ++i)
				{
					if (m_StructDefinitions[i].GetName() == nameIndex)
					{
						return new Struct(this, i);
					}
				}
			}
			return new Struct(this, -1);
		}

		public Struct GetStruct(int index)
		{
			// An index at or past the count gives a Struct with index -1.
			if (index < m_StructDefinitions.Size())
			{
				return new Struct(this, index);
			}
			return new Struct(this, -1);
		}

		public Struct CreateStruct(string name)
		{
			return CreateStruct(name, 0);
		}

		public Enum GetEnum(String name)
		{
			int nameIndex = GetStringIfExists(name);
			if (nameIndex != -1)
			{
				for (int i = 0; i < m_EnumDefinitions.Size(); ++i)
				{
					if (m_EnumDefinitions[i].GetName() == nameIndex)
					{
						return new Enum(this, i);
					}
				}
			}
			return new Enum(this, -1);
		}

		/// <summary>
		/// An enum's names are stored as a string array of count elements, and the definition
		/// records that array's object index.
		/// </summary>
		public Enum CreateEnum(string name, int count)
		{
			int nameIndex = GetString(name);
			Array enumArray = CreateArray(new FieldType(PrimitiveType.PrimitiveTypeString), count);
			int enumIndex = m_EnumDefinitions.Alloc(1);
			binary.EnumDefinition enumDefinition = m_EnumDefinitions[enumIndex];
			enumDefinition.SetName(nameIndex);
			enumDefinition.SetArrayIndex(enumArray.m_ObjectIndex);
			return new Enum(this, enumIndex);
		}

		public Object GetRoot()
		{
			// The cached root is rebuilt whenever validity has changed since it was cached. An
			// invalid database yields an object with index -1.
			if (rootObject == null || wasValid != IsValid())
			{
				if(IsValid())
				{
					rootObject = new Object(this, 0);
				}
				else
				{
					rootObject= new Object(this, -1);
				}
				wasValid = IsValid();
			}
			return rootObject;
		}

		/// <summary>
		/// Creates a deep clone of an object.  Makes a copy of the object and all structs used to define it.
		/// Provided that copy database does not already have definitions for the structs and enums used by
		/// the object, which is created uninitialized.  The object is capable of referring to other objects in the source
		/// database, cloneObject is used to create a self contained object.  It instead takes an existing source
		/// object, makes a copy of it, and copies any dependencies.  All dependencies of the existing object
		/// are also cloned into the new DB.
		/// </summary>
		/// <param name="other">object to clone</param>
		/// <returns>deep clone of the object.  can be found in the current database.</returns>
		public Object CloneObject(Object other)
		{
			if (!other.IsValid())
			{
				return new Object();
			}

			// An earlier clone of the same source object is reused, so an object shared by several
			// others is cloned once.
			CloneIndex cloneIndex = GetCloneIndex(other.GetDatabase());
			int existingCloneIndex = cloneIndex.GetClone(other.GetObjectIndex());
			if (existingCloneIndex != -1)
			{
				return GetObject(existingCloneIndex);
			}
			Object clonedObject;
			// A structured source gets its struct cloned by name into this database first, so the
			// clone is created with a matching layout.
			Struct structureDefinition = other.GetStruct();
			if (structureDefinition.IsValid())
			{
				clonedObject = CreateObject(CloneStruct(other.GetStruct()));
			}
			else
			{
				clonedObject = CreateObject();
			}
			clonedObject.InternalCloneStructs(other);
			clonedObject.InternalClone(other);
			cloneIndex.SetClone(other.GetObjectIndex(), clonedObject.GetObjectIndex());
			return clonedObject;
		}

		/// <summary>
		/// Creates a deep clone of an array object.  Makes a copy of the object and all structs used to define it.
		/// Provided that copy database does not already have definitions for the structs and enums used by
		/// the object, which is created uninitialized.  The object is capable of referring to other objects in the source
		/// database, cloneObject is used to create a self contained object.  It instead takes an existing source
		/// object, makes a copy of it, and copies any dependencies.  All dependencies of the existing object
		/// are also cloned into the new DB.
		/// </summary>
		/// <param name="other">array to clone</param>
		/// <returns>deep clone of the object.  can be found in the current database.</returns>
		public Array CloneObject(Array other)
		{
			if (!other.IsValid())
			{
				return new Array();
			}

			CloneIndex cloneIndex = GetCloneIndex(other.GetDatabase());
			int existingCloneIndex = cloneIndex.GetClone(other.GetObjectIndex());
			if (existingCloneIndex != -1)
			{
				return GetArray(existingCloneIndex);
			}

			FieldType childType = other.GetType();
			Array clonedArray;
			if (childType.primitiveType == PrimitiveType.PrimitiveTypeInlineStruct)
			{
				//the array contains inline structs
				//clone the referenced class and set the type in our copy to the index of that class
				childType = new FieldType(PrimitiveType.PrimitiveTypeInlineStruct, CloneStruct(other.GetDatabase().GetStruct(childType.param)).m_Index);
				//create the array using that type
				clonedArray = CreateArray(childType, other.Size());
			}
			else
			{
				//create the array using that type
				clonedArray = CreateArray(childType, other.Size());

			}
			//clone any structs the object itself uses
			clonedArray.InternalCloneStructs(other);
			//clone any dependency objects, and copy all data
			clonedArray.InternalClone(other);
			cloneIndex.SetClone(other.GetObjectIndex(), clonedArray.GetObjectIndex());
			return clonedArray;
		}

		#endregion
		#region object creation helper functions
		/// <summary>
		/// Creates a nameless field definition at offset 0; string index 0 is the empty string. It
		/// describes a type rather than a struct member.
		/// </summary>
		public int AllocateArrayField(PrimitiveType type, int param)
		{
			int index = m_FieldDefinitions.Alloc(1);
			m_FieldDefinitions[index].SetType(type);
			m_FieldDefinitions[index].SetParam(param);
			m_FieldDefinitions[index].SetName(0);
			m_FieldDefinitions[index].SetOffset(0);
			return index;
		}

		#endregion
		#region database internal interface
		/// <summary>
		/// Interns s by linear search, so each call is O(n) in the table size. An equal existing
		/// string returns its index and nothing is added.
		/// </summary>
		public int GetString(String s)
		{
			int index = m_Strings.IndexOf(s);
			if (index != -1)
			{
				return index;
			}

			m_Strings.Add(s);
			return m_Strings.Count - 1;
		}

		/// <summary>
		/// Lookup only: returns -1 and adds nothing when missing, so searching by name never grows
		/// the table.
		/// </summary>
		public int GetStringIfExists(String s)
		{
			return m_Strings.IndexOf(s);
		}


		/// <summary>
		/// Out-of-range indexes, including -1, return the empty string.
		/// </summary>
		public String GetString(int index)
		{
			if (index >= 0 && index < m_Strings.Count)
			{
				return m_Strings[index];
			}
			return "";
		}

		public int GetSymbol(Symbol s)
		{
			int index = m_Symbols.IndexOf(s);
			if (index != -1)
			{
				return index;
			}

			m_Symbols.Add(s);
			return m_Symbols.Count - 1;
		}
		private int GetSymbolIfExists(Symbol s)
		{
			return m_Symbols.IndexOf(s);
		}
		public Symbol GetSymbol(int index)
		{
			if (index >= 0 && index < m_Symbols.Count)
			{
				return m_Symbols[index];
			}
			return new Symbol();
		}
		#endregion
		#region internal load/save
		/// <summary>
		/// Load a database from a stream
		/// </summary>
		/// <param name="sourceStream">The stream that should be loaded</param>
		/// <returns></returns>
		private bool Load(Stream sourceStream)
		{
			//read in the the database
			m_FixedData = new byte[sourceStream.Length];
			// Stream.Length is used, so the stream must support it. The whole file is then parsed
			// from this one buffer.
			sourceStream.Read(m_FixedData, 0, (int)sourceStream.Length);

			//treat the database like a stream
			MemoryStream iStream = new MemoryStream(m_FixedData);
			BinaryReader binaryReader = new BinaryReader(iStream);

			//read the file identifier, if it fails our database is invalid
			FileIdentifier temp = new FileIdentifier();
			if (!temp.Read(binaryReader) || temp != binary.FileIdentifier.File)
			{
				return false;
			}
			//check for failure
			if (iStream.Position + 4 <= iStream.Length)
			{
				// This count is read only to step past it; sections are read until the data ends,
				// whatever its value.
				uint identifierCount = binaryReader.ReadUInt32();
			}
			else
			{
				return false;
			}

			//keep track of whether we've loaded something
			bool loadedAnythingYet = false;

			// Loops until the position lands exactly on the end. Section order in the file does
			// not matter, because ReadSection dispatches on each identifier.
			while (iStream.Position != m_FixedData.Length)
			{
				if (!ReadSection(iStream, binaryReader))
				{
					return false;
				}
				loadedAnythingYet = true;
			}

			//if we haven't loaded anything we're done
			if (!loadedAnythingYet)
			{
				return false;
			}

			// A valid database needs object header 0 to exist and to be unstructured, because
			// GetRoot returns object 0 as the root.
			if (m_ObjectHeaderDefinitions.Size() < 1)
			{
				return false;
			}

			if (GetObjectHeaderDefinition(0).GetType() != ObjectType.ObjectTypeUnstructured)
			{
				return false;
			}

			return true;
		}

		private bool ReadSection(MemoryStream stream, BinaryReader dis)
		{
			if (!identifier.Read(dis))
			{
				return false;
			}

			int size;
			if (stream.Position + 4 <= stream.Length)
			{
				size = dis.ReadInt32();
			}
			else
			{
				return false;
			}
			if (size > stream.Length - stream.Position)
			{
				return false;
			}

			uint checksumvalue;
			if (stream.Position + 4 <= stream.Length)
			{
				checksumvalue = dis.ReadUInt32();
			}
			else
			{
				return false;
			}

			binary.Checksum checksum = new binary.Checksum();
			checksum.Add(m_FixedData, (int)stream.Position, size);
			if (checksum.GetValue() != checksumvalue)
			{
				return false;
			}

			if (identifier == binary.FileIdentifier.SectionStructDefinitions)
			{
				// Only whole elements are kept and any remainder is dropped: 20 bytes of 8-byte
				// elements give 2.
				m_StructDefinitions.Reset(m_FixedData, (int)stream.Position, size / structDefinition.GetBufferSize());
			}
			else if (identifier == binary.FileIdentifier.SectionFieldDefinitions)
			{
				m_FieldDefinitions.Reset(m_FixedData, (int)stream.Position, size / fieldDefinition.GetBufferSize());
			}
			else if (identifier == binary.FileIdentifier.SectionEnumDefinitions)
			{
				m_EnumDefinitions.Reset(m_FixedData, (int)stream.Position, size / enumDefinition.GetBufferSize());
			}
			else if (identifier == binary.FileIdentifier.SectionObjectHeaderDefinitions)
			{
				m_ObjectHeaderDefinitions.Reset(m_FixedData, (int)stream.Position, size / objectHeaderDefinition.GetBufferSize());
			}
			else if (identifier == binary.FileIdentifier.SectionObjectData)
			{
				m_Objects.Reset(m_FixedData, (int)stream.Position, size);
			}
			else if (identifier == binary.FileIdentifier.SectionStrings)
			{
				ReadStrings(m_FixedData, (int)stream.Position, size);
			}
			else if (identifier == binary.FileIdentifier.SectionSymbols)
			{
				ReadSymbols(m_FixedData, (int)stream.Position, size);
			}

			//align the stream pointer to 4 bytes
			stream.Position += math.math.align(size, 4);
			return true;
		}

		private bool ReadStrings(byte[] begin, int start, int length)
		{
			// Rebuilds the table from the section: an int32 count, then for each string an int32
			// byte length and that many UTF-8 bytes. Decoding throws on invalid UTF-8 rather than
			// returning false.
			m_Strings.Clear();
			m_Strings.Add("");
			MemoryStream stream = new MemoryStream(begin, start, length);
			BinaryReader reader = new BinaryReader(stream);
			int stringCount;

			//we don't use datareader because strings are utf encoded.
			//construct a UTF8Encoding
			Encoding utfEncoding = new UTF8Encoding(true, true);
			//check for failure
			if (stream.Position + sizeof(int) <= stream.Length)
			{
				stringCount = reader.ReadInt32();
			}
			else
			{
				return false;
			}
			//for each string in the string section
			for (int i = 0; i < stringCount; i++)
			{
				//read in the length of the string
				int thisStringLength;

				//check for failure
				if (stream.Position + sizeof(int) <= stream.Length)
				{
					thisStringLength = reader.ReadInt32();
				}
				else
				{
					return false;
				}
				//check if read length is beyond the end of the file
				if (thisStringLength > 0)
				{
					if (stream.Position + thisStringLength > stream.Length)
					{
						return false;
					}
				}
				//retrieve the string using GetString since it's utf encoded
				m_Strings.Add(utfEncoding.GetString(begin, (int)stream.Position + start, thisStringLength));
				//move the stream position over however many bytes we didn't read because they are utf encoded, there are probably better ways
				stream.Position += thisStringLength;
			}
			return true;
		}
		private bool ReadSymbols(byte[] begin, int start, int length)
		{
			m_Symbols.Clear();
			m_Symbols.Add(new Symbol());
			MemoryStream stream = new MemoryStream(begin, start, length);
			BinaryReader reader = new BinaryReader(stream);
			int symbolCount;

			//check for failure
			if (stream.Position + sizeof(int) <= stream.Length)
			{
				symbolCount = reader.ReadInt32();
			}
			else
			{
				return false;
			}
			//for each symbol in the symbol section
			for (int i = 0; i < symbolCount; i++)
			{
				//read in the length of the symbol
				int thisSymbolLength;

				//check for failure
				if (stream.Position + sizeof(int) <= stream.Length)
				{
					thisSymbolLength = reader.ReadInt32();
				}
				else
				{
					return false;
				}
				//get the symbol
				byte[] symbol_c_str = new byte[thisSymbolLength];

				//check if read length is beyond the end of the file
				if (thisSymbolLength > 0)
				{
					if (stream.Position + thisSymbolLength > stream.Length)
					{
						return false;
					}
				}

				// A zero-length symbol is read as an empty byte array.
				if (thisSymbolLength > 0)
				{
					reader.Read(symbol_c_str, 0, thisSymbolLength);
				}
				//replace it to Symbol
				m_Symbols.Add(new Symbol(symbol_c_str));
			}
			return true;
		}
		/// <summary>
		/// Writes the layout ReadStrings expects. The count excludes reserved index 0, and "abc" is
		/// written as length 3 followed by 3 bytes with no terminator. GetBytes emits no byte order
		/// mark.
		/// </summary>
		private void WriteStrings(ExtendableByteArray data)
		{
			// Allocate space for number of strings
			int headerRow = data.Alloc(sizeof(int));
			// Write the number of strings (not including the empty string)
			data.WriteInt(headerRow, m_Strings.Count - 1);

			Encoding utfEncoding = new UTF8Encoding(true, true);
			for (int i = 1; i < m_Strings.Count; i++)
			{
				string writeString = m_Strings[i];

				//obtain the utf encoded bytes and length
				byte[] stringBytes = utfEncoding.GetBytes(writeString);
				int stringLength = stringBytes.GetLength(0);
				
				// Allocate space for the length of the string
				headerRow = data.Alloc(sizeof(int));
				// Write the length of the string
				data.WriteInt(headerRow, stringLength);

				// Allocate space for the actual string
				headerRow = data.Alloc(stringLength);
				// Get the ExtendableByteArray bytes
				byte[] buffer = data.GetByteArray(ref headerRow);
				// Copy write bytes into data bytes at headerRow
				System.Array.Copy(stringBytes, 0, buffer, headerRow, stringLength);
			}
		}

		/// <summary>
		/// Same layout as WriteStrings, using the raw bytes from c_str.
		/// </summary>
		private void WriteSymbols(ExtendableByteArray data)
		{
			// Allocate space for number of symbols
			int headerRow = data.Alloc(sizeof(int));
			// Write number of symbols (not including empty symbol)
			data.WriteInt(headerRow, m_Symbols.Count - 1);

			for (int i = 1; i < m_Symbols.Count; i++)
			{
				Symbol writeSymbol = m_Symbols[i];

				//obtain the symbol bytes and length
				byte[] symbolBytes = writeSymbol.c_str();
				int symbolLength = symbolBytes.GetLength(0);

				// Allocate space for the length of the symbol name
				headerRow = data.Alloc(sizeof(int));
				// Write the length of the symbol name
				data.WriteInt(headerRow, symbolLength);

				// Allocate space for the symbol name
				headerRow = data.Alloc(symbolLength);
				// Get the ExtendableByteArray bytes
				byte[] buffer = data.GetByteArray(ref headerRow);
				// Copy write bytes into data bytes at headerRow
				System.Array.Copy(symbolBytes, 0, buffer, headerRow, symbolLength);
			}
		}

		/// <summary>
		/// Section layout: identifier, int32 byte size, uint32 checksum, the bytes, then zero
		/// padding to a multiple of 4. The fixed and variable parts are written back to back, so
		/// ReadSection sees them as one run of sectionSize bytes.
		/// </summary>
		private bool WriteSection(Stream stream, binary.FileIdentifier identifier, byte[] fixedBegin, int fixedStart, int fixedSize, byte[] variableBegin, int variableSize)
		{
			// The writer is not disposed, because disposing a BinaryWriter closes the stream the
			// remaining sections still need. BinaryWriter does not buffer, so its writes and the
			// direct stream.Write calls below stay in order.
			BinaryWriter writer = new BinaryWriter(stream);

			//write the header for this section
			bool success = true;
			success &= identifier.Write(writer);
			//write the length of this section
			int sectionSize = fixedSize + variableSize;
			writer.Write(sectionSize);
			//write the checksum of this section
			binary.Checksum checksum = new binary.Checksum();
			// ReadSection checks one Add over the whole contiguous section. The two Add calls here
			// must give the same value as one Add over the joined bytes.
			checksum.Add(fixedBegin, fixedStart, fixedSize);
			checksum.Add(variableBegin, 0, variableSize);
			writer.Write(checksum.GetValue());

			//write the fixed stuff
			if (fixedSize != 0)
			{
				stream.Write(fixedBegin, fixedStart, fixedSize);
			}
			//write the variable stuff
			if (variableSize != 0)
			{
				stream.Write(variableBegin, 0, variableSize);
			}

			//pad stream to 4 bytes
			int padding = math.math.align(sectionSize, 4) - sectionSize;

			for (int i = 0; i < padding; ++i)
			{
				writer.Write((byte)0);
			}

			return success;
		}

		private bool WriteSection<T>(Stream stream, binary.FileIdentifier identifier, ExtendableArray<T> data) where T : binary.ArrayOfBytes<T>, new()
		{
			byte[] fixedBegin = data.GetFixedBegin();
			byte[] variableBegin = data.GetVariableBegin();
			T temp = new T();
			return WriteSection(stream, identifier, fixedBegin, data.GetFixedStart(), data.GetFixedSize()*temp.GetBufferSize(), variableBegin, data.GetVariableSize()*temp.GetBufferSize());
		}
		private bool WriteSection(Stream stream, binary.FileIdentifier identifier, ExtendableByteArray data)
		{
			byte[] fixedBegin = data.GetFixedBegin();
			byte[] variableBegin = data.GetVariableBegin();
			return WriteSection(stream, identifier, fixedBegin, data.GetFixedStart(), data.GetFixedSize(), variableBegin, data.GetVariableSize());
		}

		#endregion
		#region component access internal
		private int GetFieldSize(binary.FieldDefinition fieldDefinition)
		{
			return GetFieldSize(fieldDefinition.GetType());
		}

		public int GetFieldSize(FieldType fieldType)
		{
			switch (fieldType.primitiveType)
			{
				case PrimitiveType.PrimitiveTypeUnknown: return 0;
				case PrimitiveType.PrimitiveTypeInt8: return 1;
				case PrimitiveType.PrimitiveTypeUint8: return 1;
				case PrimitiveType.PrimitiveTypeInt16: return 2;
				case PrimitiveType.PrimitiveTypeUint16: return 2;
				case PrimitiveType.PrimitiveTypeInt32: return 4;
				case PrimitiveType.PrimitiveTypeUint32: return 4;
				case PrimitiveType.PrimitiveTypeInt64: return 8;
				case PrimitiveType.PrimitiveTypeUint64: return 8;
				case PrimitiveType.PrimitiveTypeBoolean: return 1;
				case PrimitiveType.PrimitiveTypeFloat: return 4;
				case PrimitiveType.PrimitiveTypeDouble: return 8;
				case PrimitiveType.PrimitiveTypeChar: return 2;
				case PrimitiveType.PrimitiveTypeString: return 2;
				case PrimitiveType.PrimitiveTypePOD: return fieldType.param;
				case PrimitiveType.PrimitiveTypeReference: return 4;
				case PrimitiveType.PrimitiveTypeArray: return 4;
				case PrimitiveType.PrimitiveTypeEnum: return 4;
				case PrimitiveType.PrimitiveTypeBitField: return 4;
				case PrimitiveType.PrimitiveTypeSymbol: return 2;
				case PrimitiveType.PrimitiveTypeInlineStruct: return GetStructSize(GetStructDefinition(fieldType.param));
				default: return 0;
			}
		}

		private int GetFieldAlign(FieldType fieldType)
		{
			switch(fieldType.primitiveType)
			{
				// A POD aligns to its size when under 3 bytes, otherwise to 4. An inline struct
				// uses its widest field's alignment, or 0 when it has no fields. Every other type
				// aligns to its own size, so Int64 and Double align to 8.
				case PrimitiveType.PrimitiveTypePOD:
					if (fieldType.param < 3)
					{
						return fieldType.param;
					}
					return 4;
				case PrimitiveType.PrimitiveTypeInlineStruct:
					int alignment = 0;
					StructDefinition inlineStruct = GetStructDefinition(fieldType.param);
					for (int i = 0; i < inlineStruct.GetFieldCount(); ++i)
					{
						FieldDefinition fieldDefinition = GetFieldDefinition(inlineStruct, i);
						alignment = System.Math.Max(alignment, GetFieldAlign(fieldDefinition.GetType()));
					}
					return alignment;
				case PrimitiveType.PrimitiveTypeReference:
				default:
					return GetFieldSize(fieldType);
			}
		}

		public int GetFieldStride(FieldType fieldType)
		{
			// Pads the size to the field's alignment. A 6-byte POD aligns to 4 and strides 8,
			// while an inline struct of three Int16 fields has size 6, align 2 and stride 6.
			return math.math.align(GetFieldSize(fieldType), GetFieldAlign(fieldType));
		}

		public binary.FieldDefinition GetFieldDefinition(int index)
		{
			return m_FieldDefinitions[index];
		}
		public binary.StructDefinition GetStructDefinition(int structIndex)
		{
			if (structIndex == -1)
			{
				return null;
			}
			return m_StructDefinitions[structIndex];
		}
		/// <summary>
		/// A struct's fields form one contiguous block in m_FieldDefinitions, and fields can only
		/// be appended. Realloc may move that block, so the new start is stored before the new
		/// field is addressed.
		/// </summary>
		public binary.FieldDefinition AddFieldDefinition(StructDefinition structDefinition, FieldType fieldType)
		{
			int numFields = structDefinition.GetFieldCount();
			int fieldOffset = structDefinition.GetFieldOffset();
			fieldOffset = m_FieldDefinitions.Realloc(fieldOffset, numFields, numFields + 1);
			structDefinition.SetFieldOffset(fieldOffset);
			structDefinition.SetFieldCount(numFields + 1);

			binary.FieldDefinition newlyAllocatedField = m_FieldDefinitions[fieldOffset + numFields];
			newlyAllocatedField.SetType(fieldType);

			if (numFields != 0)
			{
				SetFieldOffset(newlyAllocatedField, m_FieldDefinitions[fieldOffset + numFields - 1]);
			}
			else
			{
				SetFieldOffset(newlyAllocatedField, null);
			}

			return newlyAllocatedField;
			
		}

		/// <summary>
		/// Places a field right after the previous one, rounded up to its own alignment. An Int8 at
		/// 0 followed by an Int32 puts the Int32 at 4, and the first field goes at 0.
		/// </summary>
		public void SetFieldOffset(FieldDefinition current, FieldDefinition previous)
		{
			FieldType CurrentType = current.GetType();

			if (previous != null)
			{
				int offset = previous.GetOffset() + GetFieldSize(previous);
				offset = math.math.align(offset, GetFieldAlign(CurrentType));
				current.SetOffset(offset);
			}
			else
			{
				int offset = 0;
				offset = math.math.align(offset, GetFieldAlign(CurrentType));
				current.SetOffset(offset);
			}
		}

		public binary.FieldDefinition GetFieldDefinition(StructDefinition structDefinition, int fieldIndex)
		{
			return m_FieldDefinitions[structDefinition.GetFieldOffset() + fieldIndex];
		}
		public binary.FieldDefinition GetFieldDefinitionByName(StructDefinition structDefinition, int nameIndex)
		{
			for (int i = 0; i < structDefinition.GetFieldCount(); i++)
			{
				binary.FieldDefinition fieldDef = m_FieldDefinitions[structDefinition.GetFieldOffset() + i];
				if (fieldDef.GetName() == nameIndex)
				{
					return fieldDef;
				}
			}
			return null;
		}
		/// <summary>
		/// Ends at the last field's end with no tail padding: an Int32 at 0 followed by an Int8 at
		/// 4 gives 5. GetFieldStride adds the padding for arrays.
		/// </summary>
		private int GetStructSize(binary.StructDefinition structDefinition)
		{
			if (structDefinition.GetFieldCount() == 0)
			{
				return 0;
			}
			binary.FieldDefinition last = GetFieldDefinition(structDefinition, structDefinition.GetFieldCount() - 1);
			return last.GetOffset() + GetFieldSize(last);
		}

		private int GetStructAlignment(binary.StructDefinition structDefinition)
		{
			// Unlike GetFieldAlign for an inline struct, a whole object's struct payload is
			// aligned to at least 2.
			int alignment = 2;
			for (int i = 0; i < structDefinition.GetFieldCount(); ++i)
			{
				binary.FieldDefinition fieldDefinition = GetFieldDefinition(structDefinition, i);
				alignment = System.Math.Max(alignment, GetFieldAlign(fieldDefinition.GetType()));
			}
			return alignment;
		}

		public binary.EnumDefinition GetEnumDefinition(int enumIndex)
		{
			if (enumIndex == -1)
			{
				return null;
			}
			return m_EnumDefinitions[enumIndex];
		}
		public binary.ObjectHeaderDefinition GetObjectHeaderDefinition(int objectIndex)
		{
			if (objectIndex == -1)
			{
				return null;
			}
			return m_ObjectHeaderDefinitions[objectIndex];
		}
		public int GetObjectDefinitionSize(binary.ObjectHeaderDefinition objectHeaderDefinition)
		{
			switch (objectHeaderDefinition.GetType())
			{
				case ObjectType.ObjectTypeStructured:
					return temp_SOD.GetBufferSize();
				case ObjectType.ObjectTypeUnstructured:
					return temp_UOD.GetBufferSize();
				case ObjectType.ObjectTypeArray:
					return temp_AOD.GetBufferSize();
				default:
					return 0;
			}
		}

		/// <summary>
		/// The header stores an offset into the object store; index comes back as the position
		/// within the returned array.
		/// </summary>
		public byte[] GetObjectData(binary.ObjectHeaderDefinition objectHeaderDefinition, out int index)
		{
			index = (int)objectHeaderDefinition.GetOffset();
			return m_Objects.GetByteArray(ref index);
		}

		/// <summary>
		/// Gets the object identified by the objectIndex parameter
		/// </summary>
		/// <param name="objectIndex"></param>
		/// <returns></returns>
		public Object GetObject(int objectIndex)
		{
			binary.ObjectHeaderDefinition headerDefinition = GetObjectHeaderDefinition(objectIndex);
			if (headerDefinition == null)
			{
				return new Object(this, -1);
			}
			// Unstructured objects carry no struct index; every other type is read as structured.
			if (headerDefinition.GetType() == ObjectType.ObjectTypeUnstructured)
			{
				return new Object(this, objectIndex);
			}
			else
			{
				int baseIndex;
				byte[] objectData = GetObjectData(headerDefinition, out baseIndex);
				binary.StructuredObjectDefinition structuredObjectDefinition = new binary.StructuredObjectDefinition(objectData, baseIndex);
				int structIndex = structuredObjectDefinition.GetStructIndex();

				return new Object(this, objectIndex, structIndex);
			}
		}

		private byte[] GetObjectData(binary.ObjectHeaderDefinition objectHeaderDefinition, int nameIndex, out binary.FieldDefinition fieldDefinitionResult, out int index)
		{
			byte[] objectData = GetObjectData(objectHeaderDefinition, out index);
			switch (objectHeaderDefinition.GetType())
			{
				case ObjectType.ObjectTypeStructured:
					{
						binary.StructuredObjectDefinition structuredObjectDefinition = new binary.StructuredObjectDefinition(objectData, index);
						binary.StructDefinition structDefinition = GetStructDefinition(structuredObjectDefinition.GetStructIndex());
						binary.FieldDefinition fieldDefinition = GetFieldDefinitionByName(structDefinition, nameIndex);
						if (fieldDefinition == null)
						{
							fieldDefinitionResult = null;
							return null;
						}
						else
						{
							fieldDefinitionResult = fieldDefinition;
							index = index + fieldDefinition.GetOffset();
							return objectData;
						}
					}
				case ObjectType.ObjectTypeUnstructured:
					{
						return GetUnstructuredObjectField(objectHeaderDefinition, nameIndex, out fieldDefinitionResult, out index);
					}
				case ObjectType.ObjectTypeArray:
					{
						fieldDefinitionResult = null;
						return null;
					}
				default:
                    {
						fieldDefinitionResult = null;
						return null;
					}
			}
		}
		/// <summary>
		/// Turns a position in an object's buffer into an offset from the start of its payload,
		/// which follows the definition header.
		/// </summary>
		public int GetObjectDataOffset(int objectIndex, byte[] data, ref int index)
		{
			binary.ObjectHeaderDefinition headerDefinition = GetObjectHeaderDefinition(objectIndex);
			int baseIndex;
			byte[] objectData = GetObjectData(headerDefinition, out baseIndex);
			return index - baseIndex - GetObjectDefinitionSize(headerDefinition);
		}
		/// <summary>
		/// dataOffset selects a struct inside the object's payload, so an inline struct can be
		/// addressed at its own offset.
		/// </summary>
		public byte[] GetStructuredObjectField(binary.ObjectHeaderDefinition objectHeaderDefinition, int structIndex, int dataOffset, int nameIndex, out binary.FieldDefinition fieldDefinitionResult, out int index)
		{
			byte[] data = GetObjectData(objectHeaderDefinition, out index);
			index = index + GetObjectDefinitionSize(objectHeaderDefinition) + dataOffset;
			binary.StructDefinition structDefinition = GetStructDefinition(structIndex);
			binary.FieldDefinition fieldDefinition = GetFieldDefinitionByName(structDefinition, nameIndex);
			if (fieldDefinition == null)
			{
				fieldDefinitionResult = null;
				return null;
			}
			else
			{
				fieldDefinitionResult = fieldDefinition;
				index = index + fieldDefinition.GetOffset();
				return data;
			}
		}

		/// <summary>
		/// Copies GetStructSize bytes, so tail padding is not copied.
		/// </summary>
		public void CopyStructuredObjectData(byte[] dest, int ind, Object object_)
		{
			binary.ObjectHeaderDefinition objectHeaderDefinition = GetObjectHeaderDefinition(object_.m_ObjectIndex);
			int index;
			byte[] source = GetObjectData(objectHeaderDefinition, out index);
			index += GetObjectDefinitionSize(objectHeaderDefinition) + object_.m_DataOffset;
			binary.StructDefinition structDefinition = GetStructDefinition(object_.m_StructIndex);
			int length = GetStructSize(structDefinition);
			System.Array.Copy(source, index, dest, ind, length);
		}

		//unstructured components
		public int GetUnstructuredObjectFieldCount(binary.ObjectHeaderDefinition objectHeaderDefinition)
		{
			int index;
			byte[] unstructuredData = GetObjectData(objectHeaderDefinition, out index);
			unstructuredObjectDefinition.Init(unstructuredData, index);
			return unstructuredObjectDefinition.GetFieldCount();
		}
		/// <summary>
		/// Walks the field records of an unstructured object. Each record sits at a position
		/// relative to the object start, and its data sits at the record's own offset. The next
		/// record starts after that data, rounded up to 2 bytes, and the first record follows the
		/// unstructured header. The returned definition is the shared static view, so the next
		/// lookup on any Database re-points it.
		/// </summary>
		public byte[] GetUnstructuredObjectField(binary.ObjectHeaderDefinition objectHeaderDefinition, int nameIndex, out binary.FieldDefinition fieldDefinitionResult, out int index)
		{
			byte[] objectData = GetObjectData(objectHeaderDefinition, out index);
			unstructuredObjectDefinition.Init(objectData, index);
			int objectSize = unstructuredObjectDefinition.GetObjectSize();
			int position = GetObjectDefinitionSize(objectHeaderDefinition);
			while (position < objectSize)
			{
				fieldDefinition.Init(objectData, index + position);
				int offset = fieldDefinition.GetOffset();
				if (fieldDefinition.GetName() == nameIndex)
				{
					fieldDefinitionResult = fieldDefinition;
					index = index + offset;
					return objectData;
				}
				position = offset + GetFieldSize(fieldDefinition);
				position = math.math.align(position, 2);
			}
			fieldDefinitionResult = null;
			return null;
		}
		public bool GetUnstructuredObjectFieldByIndex(binary.ObjectHeaderDefinition objectHeaderDefinition, int index, out binary.FieldDefinition fieldDefinitionResult)
		{
			int objectIndex;
			byte[] objectData = GetObjectData(objectHeaderDefinition, out objectIndex);
			unstructuredObjectDefinition.Init(objectData, objectIndex);
			int objectSize = unstructuredObjectDefinition.GetObjectSize();
			int position = GetObjectDefinitionSize(objectHeaderDefinition);
			while (position < objectSize)
			{
				fieldDefinition.Init(objectData, objectIndex + position);
				int offset = fieldDefinition.GetOffset();
				//deleted
				if (fieldDefinition.GetName() != 65535)
				{
					if (index == 0)
					{
						fieldDefinitionResult = fieldDefinition;
						return true;
					}
					--index;
				}
				position = offset + GetFieldSize(fieldDefinition);
				position = math.math.align(position, 2);
			}
			fieldDefinitionResult = null;
			return false;
		}

		/// <summary>
		/// Appends a field record and its data to the end of an unstructured object. Worked
		/// example, assuming an 8-byte field record: an object at offset 100 of size 13 gets its
		/// record at 14 (113 rounded to 2). An Int32 field's data then goes at 24 (122 rounded to
		/// 4, minus 100), and the object grows by 24 + 4 - 13 = 15 bytes to 28. Data alignment is
		/// computed against the object's current absolute offset.
		/// </summary>
		public byte[] AddUnstructuredObjectField(binary.ObjectHeaderDefinition objectHeaderDefinition, int nameIndex, FieldType fieldType, out int index)
		{
			byte[] objectData = GetObjectData(objectHeaderDefinition, out index);
			unstructuredObjectDefinition.Init(objectData, index);
			int originObjectIndex = (int)objectHeaderDefinition.GetOffset();
			int originObjectSize = unstructuredObjectDefinition.GetObjectSize();
			int headerPadding = math.math.align(originObjectIndex + originObjectSize, 2) - originObjectIndex;
			int newFieldIndex = math.math.align(originObjectIndex + headerPadding + fieldDefinition.GetBufferSize(), GetFieldAlign(fieldType)) - originObjectIndex;
			int increaseSize = newFieldIndex + GetFieldSize(fieldType) - originObjectSize;
			// Realloc may move the object, so the header offset is updated and the buffer and
			// index are fetched again. The objectData and index from before this line must not be
			// used after it.
			objectHeaderDefinition.SetOffset((uint)m_Objects.Realloc(originObjectIndex, originObjectSize, originObjectSize + increaseSize, 2));
			index = (int)objectHeaderDefinition.GetOffset();
			objectData = m_Objects.GetByteArray(ref index);
			unstructuredObjectDefinition.Init(objectData, index);
			unstructuredObjectDefinition.SetFieldCount(unstructuredObjectDefinition.GetFieldCount() + 1);
			unstructuredObjectDefinition.SetObjectSize(originObjectSize + increaseSize);
			fieldDefinition.Init(objectData, index + headerPadding);
			fieldDefinition.SetName(nameIndex);
			fieldDefinition.SetType(fieldType);
			fieldDefinition.SetOffset(newFieldIndex);
			index += newFieldIndex;
			return objectData;
		}
		/// <summary>
		/// Only marks the field deleted and lowers the field count. Its record and data stay in
		/// place and the object size is unchanged, so later walks still step over it.
		/// </summary>
		public void RemoveUnstructuredObjectField(binary.ObjectHeaderDefinition objectHeaderDefinition, binary.FieldDefinition fieldDefinition)
		{
			int index;
			byte[] objectData = GetObjectData(objectHeaderDefinition, out index);
			unstructuredObjectDefinition.Init(objectData, index);
			int objectFieldCount = unstructuredObjectDefinition.GetFieldCount();
			unstructuredObjectDefinition.SetFieldCount(objectFieldCount - 1);
			fieldDefinition.SetName(-1);
		}

		//array components
		public Array GetArray(int objectIndex)
		{
			if (objectIndex != -1)
			{
				binary.ObjectHeaderDefinition headerDefinition = GetObjectHeaderDefinition(objectIndex);
				if (headerDefinition.GetType() == ObjectType.ObjectTypeArray)
				{
					return new Array(this, objectIndex);
				}
			}
			return new Array(this, -1);
		}

		private void InitializeArrayElements(binary.ArrayObjectDefinition arrayObjectDefinition, int start, int count)
		{
			FieldType elementType = arrayObjectDefinition.GetType();
			int stride = GetFieldStride(elementType);
			int index;
			byte[] buffer = arrayObjectDefinition.GetBuffer(out index);
			index += arrayObjectDefinition.GetBufferSize() + start*stride;
			for (int i = start; i < start + count; ++i )
			{
				// Reference and array slots are filled with 0xFF bytes, which read as -1 as a
				// 32-bit index, the value treated here as no object. Inline structs are filled
				// field by field and everything else is zeroed.
				if (elementType.primitiveType == PrimitiveType.PrimitiveTypeReference || elementType.primitiveType == PrimitiveType.PrimitiveTypeArray)
				{
					for (int j = 0; j < 4; ++j)
					{
						buffer[index+j] = 0xFF;
					}
				}
				else if (elementType.primitiveType == PrimitiveType.PrimitiveTypeInlineStruct)
				{
					InitializeStruct(GetStructDefinition(elementType.param), buffer, index);
				}
				else
				{
					for (int j = 0; j < GetFieldSize(elementType); ++j)
					{
						buffer[index+j] = 0;
					}
				}
				index += stride;
			}
		}

		//changes the size of an object (will cause it to relocate in memory) if necessary
		public void ResizeArray(binary.ObjectHeaderDefinition objectHeaderDefinition, int size)
		{
			// Realloc may relocate the array, so the header offset and buffer are read again and
			// the element type is written back. When growing, only the elements from originSize on
			// are initialised. When shrinking, the count passed is negative and nothing is
			// initialised.
			int originIndex;
			byte[] originData = GetObjectData(objectHeaderDefinition, out originIndex);
			binary.ArrayObjectDefinition originArray = new binary.ArrayObjectDefinition(originData, originIndex);
			int originSize = originArray.GetSize();
			FieldType elementType = originArray.GetType();
			int stride = GetFieldStride(originArray.GetType());
			int originOffset = (int)objectHeaderDefinition.GetOffset();
			int originObjectSize = originArray.GetBufferSize() + originSize*stride;
			int newObjectSize = originArray.GetBufferSize() + size*stride;
			objectHeaderDefinition.SetOffset((uint)m_Objects.Realloc(originOffset, originObjectSize, newObjectSize, 4));
			originIndex = (int)objectHeaderDefinition.GetOffset();
			originData = m_Objects.GetByteArray(ref originIndex);
			originArray = new binary.ArrayObjectDefinition(originData, originIndex);
			originArray.SetSize(size);
			originArray.SetType(elementType);
			InitializeArrayElements(originArray, originSize, size - originSize);
		}

		public void RemoveArrayElement(binary.ObjectHeaderDefinition objectHeaderDefinition, int index)
		{
			int baseIndex;
			byte[] objectData = GetObjectData(objectHeaderDefinition, out baseIndex);
			binary.ArrayObjectDefinition arrayObjectDefinition = new binary.ArrayObjectDefinition(objectData, baseIndex);
			baseIndex += arrayObjectDefinition.GetBufferSize();
			int size = arrayObjectDefinition.GetSize();
			// Shifts the later elements down one stride, byte by byte: with size 5, removing index
			// 1 at stride 4 moves 12 bytes. Removing the last element only lowers the size, and
			// the storage is never shrunk.
			if (index < size - 1)
			{
				int stride = GetFieldStride(arrayObjectDefinition.GetType());
				for (int i = 0; i < (size - index - 1)*stride; ++i)
				{
					objectData[baseIndex + index*stride + i] = objectData[baseIndex + (index + 1)*stride + i];
				}
			}
			arrayObjectDefinition.SetSize(size - 1);
		}

		//struct components
		private void InitializeStruct(binary.StructDefinition structDefinition, byte[] location, int index)
		{
			for (int i = 0; i < structDefinition.GetFieldCount(); ++i)
			{
				binary.FieldDefinition fieldDefinition = GetFieldDefinition(structDefinition, i);
				byte[] data = location;
				int fieldIndex = index + fieldDefinition.GetOffset();
				// Same fill rule as InitializeArrayElements, applied recursively to inline structs
				// at their own offset.
				if (fieldDefinition.GetType().primitiveType == PrimitiveType.PrimitiveTypeReference || fieldDefinition.GetType().primitiveType == PrimitiveType.PrimitiveTypeArray)
				{
					for (int j = 0; j < 4; ++j)
					{
						data[fieldIndex + j] = 0xFF;
					}
				}
				else if (fieldDefinition.GetType().primitiveType == PrimitiveType.PrimitiveTypeInlineStruct)
				{
					InitializeStruct(GetStructDefinition(fieldDefinition.GetType().param), data, fieldIndex);
				}
				else
				{
					for (int j = 0; j < GetFieldSize(fieldDefinition.GetType()); ++j)
					{
						data[fieldIndex + j] = 0;
					}
				}
			}
		}

		private Struct CreateStruct(String name, uint fieldCount)
		{
			int nameIndex = GetString(name);
			int firstField = m_FieldDefinitions.Alloc((int)fieldCount);
			int index = m_StructDefinitions.Alloc(1);
			binary.StructDefinition structDefinition = m_StructDefinitions[index];
			structDefinition.SetName(nameIndex);
			structDefinition.SetFieldOffset(firstField);
			structDefinition.SetFieldCount((int)fieldCount);
			return new Struct(this, index);
		}

		/// <summary>
		/// Structs are matched by name only. An existing struct with the same name is reused as is,
		/// without comparing its fields.
		/// </summary>
		public Struct CloneStruct(Struct otherStruct)
		{
			Struct thisStruct = GetStruct(otherStruct.GetName());
			if (!thisStruct.IsValid())
			{
				thisStruct = CreateStruct(otherStruct.GetName(), (uint)otherStruct.GetFieldCount());
				thisStruct.InternalClone(otherStruct);
			}
			return thisStruct;
		}
		public void CloneObjectStructs(Object other)
		{
			if (!other.IsValid())
			{
				return;
			}
			Struct structure = other.GetStruct();
			if (structure.IsValid())
			{
				CloneStruct(structure);
			}
		}
		public void CloneObjectStructs(Array other)
		{
			if (!other.IsValid())
			{
				return;
			}
			FieldType primitiveType = other.GetType();
			if (primitiveType.primitiveType == PrimitiveType.PrimitiveTypeInlineStruct)
			{
				   CloneStruct(other.GetDatabase().GetStruct(primitiveType.param));
			}
		}
		/// <summary>
		/// Copies a field type into this database and returns the new field definition index.
		/// Inline struct params are struct indexes and are remapped through CloneStruct. Array
		/// params are field definition indexes for the element type and are cloned recursively.
		/// </summary>
		public int CloneField(Database otherdb, FieldDefinition otherdef)
		{
			if (otherdef.GetPrimitiveType() == PrimitiveType.PrimitiveTypeInlineStruct)
			{
				Struct struct_ = CloneStruct(otherdb.GetStruct(otherdef.GetParam()));
				return AllocateArrayField(otherdef.GetPrimitiveType(), struct_.m_Index);
			}
			else if (otherdef.GetPrimitiveType() == PrimitiveType.PrimitiveTypeArray)
			{
				return AllocateArrayField(otherdef.GetPrimitiveType(), CloneField(otherdb, otherdb.GetFieldDefinition(otherdef.GetParam())));
			}
			else
			{
				return AllocateArrayField(otherdef.GetPrimitiveType(), otherdef.GetParam());
			}
		}

		public bool ObjectIsArray(Object object_)
		{
			binary.ObjectHeaderDefinition headerDefinition = GetObjectHeaderDefinition(object_.GetObjectIndex());
			if (headerDefinition.GetType() == ObjectType.ObjectTypeArray)
			{
				return true;
			}
			return false;
		}

		private CloneIndex GetCloneIndex(Database src) 
		{
			CloneIndex cloneIndex;
			if (m_CloneLookup.TryGetValue(src, out cloneIndex))
			{
				return cloneIndex;
			}

			CloneIndex newIndex = new CloneIndex();
			m_CloneLookup[src] = newIndex;
			return newIndex;
		}

		#endregion
	}
}
