using System;
using cynovik.serialization.binary;
using cynovik.serialization.serialization;

namespace cynovik.serialization
{
	/// <summary>
	/// An object of a database: either structured (its fields are those of a struct) or
	/// unstructured (fields are added by name as they are set). An object with index -1 is invalid.
	/// </summary>
	public class Object : ObjectBase<Object, string>, ObjectBaseInterface<string>, IComparable<Object>
	{
		/// <summary>
		/// -1 means unstructured, with fields in the object's own field list. Otherwise the fields
		/// are those of that struct, found from m_DataOffset within the object's data.
		/// </summary>
		internal int m_StructIndex;
		internal int m_DataOffset;

		public Object()
		{
			m_StructIndex = -1;
			m_DataOffset = 0;
		}

		public Object(Database db, int objectIndex) : this(db, objectIndex, -1, 0)
		{
		}

		public Object(Database db, int objectIndex, int structIndex) : this(db, objectIndex, structIndex, 0)
		{
		}

		public Object(Database db, int objectIndex, int structIndex, int dataOffset) : base(db, objectIndex)
		{
			m_StructIndex = structIndex;
			m_DataOffset = dataOffset;
		}

		/// <summary>
		/// An Object from the default constructor has no database and is invalid.
		/// </summary>
		public bool IsValid()
		{
			return m_Db != null && m_ObjectIndex != -1;
		}

		public Struct GetStruct()
		{
			return new Struct(m_Db, IsValid() ? m_StructIndex : -1);
		}

		public bool HasField(string name)
		{
			int ind;
			FieldType fieldType;
			return FindField(name, out fieldType, out ind) != null;
		}

		/// <summary>
		/// Removes a field from an unstructured object (the fields of a struct stay).
		/// </summary>
		public void Unset(string name)
		{
			if (!IsValid() || m_StructIndex != -1)
			{
				return;
			}
			// -1 means the name is not in the string table, so no field can have it.
			int nameIndex = m_Db.GetStringIfExists(name);
			if (nameIndex == -1)
			{
				return;
			}
			ObjectHeaderDefinition header = m_Db.GetObjectHeaderDefinition(m_ObjectIndex);
			FieldDefinition fieldDefinition;
			int ind;
			if (m_Db.GetUnstructuredObjectField(header, nameIndex, out fieldDefinition, out ind) != null)
			{
				m_Db.RemoveUnstructuredObjectField(header, fieldDefinition);
			}
		}

		/// <summary>
		/// Makes this object a deep copy of the other one (which may be in another database).
		/// </summary>
		public void Clone(Object other)
		{
			// Struct definitions reached through array and reference fields are copied into this
			// database before any field data is.
			InternalCloneStructs(other);
			InternalClone(other);
		}

		public int GetFieldCount()
		{
			if (!IsValid())
			{
				return 0;
			}
			if (m_StructIndex != -1)
			{
				return m_Db.GetStructDefinition(m_StructIndex).GetFieldCount();
			}
			return m_Db.GetUnstructuredObjectFieldCount(m_Db.GetObjectHeaderDefinition(m_ObjectIndex));
		}

		public string GetFieldName(int index)
		{
			FieldType fieldType;
			return GetFieldName(index, out fieldType);
		}

		private string GetFieldName(int index, out FieldType fieldType)
		{
			FieldDefinition fieldDefinition;
			if (m_StructIndex != -1)
			{
				fieldDefinition = m_Db.GetFieldDefinition(m_Db.GetStructDefinition(m_StructIndex), index);
			}
			else if (!m_Db.GetUnstructuredObjectFieldByIndex(m_Db.GetObjectHeaderDefinition(m_ObjectIndex), index, out fieldDefinition))
			{
				// The index is past the unstructured field list, so the result is type Unknown and
				// an empty name.
				fieldType = new FieldType(PrimitiveType.PrimitiveTypeUnknown);
				return "";
			}
			fieldType = fieldDefinition.GetType();
			return m_Db.GetString(fieldDefinition.GetName());
		}

		/// <summary>
		/// Walks array and reference fields and clones the structs their objects use, so they exist
		/// here before InternalClone writes data referring to them.
		/// </summary>
		public void InternalCloneStructs(Object other)
		{
			for (int i = 0; i < other.GetFieldCount(); i++)
			{
				FieldType fieldType;
				string name = other.GetFieldName(i, out fieldType);
				if (fieldType.primitiveType == PrimitiveType.PrimitiveTypeArray)
				{
					m_Db.CloneObjectStructs(other.GetArray(name));
				}
				else if (fieldType.primitiveType == PrimitiveType.PrimitiveTypeReference)
				{
					Object o = other.GetObject(name);
					// A reference field may point at an array object. It is then read as an Array
					// so its elements are walked too.
					if (o.IsValid() && o.GetDatabase().ObjectIsArray(o))
					{
						m_Db.CloneObjectStructs(other.GetArray(name));
					}
					else
					{
						m_Db.CloneObjectStructs(o);
					}
				}
			}
		}

		public void InternalClone(Object other)
		{
			for (int i = 0; i < other.GetFieldCount(); i++)
			{
				FieldType fieldType;
				string name = other.GetFieldName(i, out fieldType);
				FieldType writeType = fieldType;
				// A structured target's own struct fixes the type. In the default case below,
				// bytes are copied only when it matches the source type.
				if (m_StructIndex != -1)
				{
					writeType = GetFieldType(name);
				}
				else if (fieldType.primitiveType == PrimitiveType.PrimitiveTypeInlineStruct)
				{
					// An inline struct's param is a struct index of the other database. It is
					// replaced by the index of the copy made here.
					writeType.param = m_Db.CloneStruct(other.GetDatabase().GetStruct(fieldType.param)).m_Index;
				}
				else if (fieldType.primitiveType == PrimitiveType.PrimitiveTypeArray)
				{
					writeType.param = 0;
				}

				int ind;
				byte[] data;
				switch (fieldType.primitiveType)
				{
					case PrimitiveType.PrimitiveTypeReference:
					case PrimitiveType.PrimitiveTypeArray:
						{
							// An invalid source reference leaves -1, so the copy holds an invalid
							// reference too.
							int objectIndex = -1;
							Object o = other.GetObject(name);
							if (fieldType.primitiveType == PrimitiveType.PrimitiveTypeArray || (o.IsValid() && o.GetDatabase().ObjectIsArray(o)))
							{
								objectIndex = m_Db.CloneObject(other.GetArray(name)).GetObjectIndex();
							}
							else if (o.IsValid())
							{
								objectIndex = m_Db.CloneObject(o).GetObjectIndex();
							}
							data = GetDataForWrite(name, writeType, out ind);
							if (data != null)
							{
								WriteInt(data, ind, objectIndex);
							}
						}
						break;
					case PrimitiveType.PrimitiveTypeString:
						Set(name, other.GetString(name));
						break;
					case PrimitiveType.PrimitiveTypeSymbol:
						Set<Symbol>(name, other.GetSymbol(name));
						break;
					case PrimitiveType.PrimitiveTypeInlineStruct:
						{
							if (GetDataForWrite(name, writeType, out ind) != null)
							{
								// A view on the inline struct inside this object is read, then
								// filled from the source's inline value.
								Object inline = new Object(m_Db, -1);
								Read<Object>(name, ref inline);
								inline.Clone(other.Get<Object>(name, new Object()));
							}
						}
						break;
					default:
						{
							data = GetDataForWrite(name, writeType, out ind);
							int otherInd;
							byte[] otherData = other.GetData(name, out otherInd);
							// Raw bytes are copied only when both fields exist and have the very
							// same type. There is no conversion, so a field of another type keeps
							// its value.
							if (data != null && otherData != null && writeType == fieldType)
							{
								System.Array.Copy(otherData, otherInd, data, ind, m_Db.GetFieldSize(fieldType));
							}
						}
						break;
				}
			}
		}

		/// <summary>
		/// Little-endian: -1 is written as FF FF FF FF, and 258 as 02 01 00 00.
		/// </summary>
		private static void WriteInt(byte[] data, int ind, int value)
		{
			data[ind] = (byte)(value & 0xFF);
			data[ind + 1] = (byte)((value >> 8) & 0xFF);
			data[ind + 2] = (byte)((value >> 16) & 0xFF);
			data[ind + 3] = (byte)((value >> 24) & 0xFF);
		}

		/// <summary>
		/// Returns the buffer holding the field, with its start in ind. Returns null with type
		/// Unknown when the object is invalid, the name is not a stored string, or there is no such
		/// field.
		/// </summary>
		private byte[] FindField(string name, out FieldType fieldType, out int ind)
		{
			fieldType = new FieldType(PrimitiveType.PrimitiveTypeUnknown);
			ind = 0;
			if (!IsValid())
			{
				return null;
			}
			int nameIndex = m_Db.GetStringIfExists(name);
			if (nameIndex == -1)
			{
				return null;
			}
			ObjectHeaderDefinition header = m_Db.GetObjectHeaderDefinition(m_ObjectIndex);
			FieldDefinition fieldDefinition;
			byte[] data;
			if (m_StructIndex != -1)
			{
				data = m_Db.GetStructuredObjectField(header, m_StructIndex, m_DataOffset, nameIndex, out fieldDefinition, out ind);
			}
			else
			{
				data = m_Db.GetUnstructuredObjectField(header, nameIndex, out fieldDefinition, out ind);
			}
			if (data != null)
			{
				fieldType = fieldDefinition.GetType();
			}
			return data;
		}

		public FieldType GetFieldType(string name)
		{
			FieldType fieldType;
			int ind;
			FindField(name, out fieldType, out ind);
			return fieldType;
		}

		public byte[] GetData(string name, out int ind)
		{
			FieldType fieldType;
			return FindField(name, out fieldType, out ind);
		}

		/// <summary>
		/// A structured object can only return an existing field, or null. An unstructured one
		/// reuses a field of the same type. A field of another type is removed and added again, so
		/// its bytes are sized for the new type. A missing field is added.
		/// </summary>
		public byte[] GetDataForWrite(string name, FieldType fieldType, out int ind)
		{
			FieldType existingType;
			byte[] data = FindField(name, out existingType, out ind);
			if (!IsValid() || m_StructIndex != -1)
			{
				return data;
			}
			ObjectHeaderDefinition header = m_Db.GetObjectHeaderDefinition(m_ObjectIndex);
			if (data != null)
			{
				if (existingType == fieldType)
				{
					return data;
				}
				Unset(name);
			}
			return m_Db.AddUnstructuredObjectField(header, m_Db.GetString(name), fieldType, out ind);
		}

		public int GetDataOffset()
		{
			return m_DataOffset;
		}

		/// <summary>
		/// For a structured object this is the declared type, Unknown if the struct has no such
		/// field. For an unstructured one it is the type T maps to.
		/// </summary>
		public FieldType GetFieldTypeForWrite<T>(string name, T value) where T : IComparable<T>, new()
		{
			if (m_StructIndex != -1)
			{
				return GetFieldType(name);
			}
			return new FieldType(FieldType.FromCType<T>());
		}

		public FieldType GetFieldTypeForWrite(string name, string value)
		{
			if (m_StructIndex != -1)
			{
				return GetFieldType(name);
			}
			return new FieldType(PrimitiveType.PrimitiveTypeString);
		}

		public int CompareTo(Object other)
		{
			// Only tells equal (0) from not equal (-1); it gives no order.
			return this == other ? 0 : -1;
		}

		public static bool operator ==(Object first, Object other)
		{
			if ((object)first == null || (object)other == null)
			{
				return (object)first == (object)other;
			}
			// Views of one object with another struct index or data offset are different Objects.
			return first.m_Db == other.m_Db && first.m_ObjectIndex == other.m_ObjectIndex && first.m_StructIndex == other.m_StructIndex && first.m_DataOffset == other.m_DataOffset;
		}

		public static bool operator !=(Object first, Object other)
		{
			return !(first == other);
		}

		public override bool Equals(object b)
		{
			return b is Object && this == (Object)b;
		}

		public override int GetHashCode()
		{
			// Agrees with ==: equal Objects always share index and offset, so their hashes match.
			return m_ObjectIndex ^ (m_DataOffset << 16);
		}
	}
}
