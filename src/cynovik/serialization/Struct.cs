using System;
using cynovik.serialization.binary;
using cynovik.serialization.serialization;

namespace cynovik.serialization
{
	/// <summary>
	/// A struct definition of a database: a name and a list of typed fields at fixed offsets.
	/// </summary>
	public class Struct
	{
		internal Database m_Db;
		internal int m_Index;

		public Struct(Database db, int index)
		{
			m_Db = db;
			m_Index = index;
		}

		public bool IsValid()
		{
			return m_Db != null && m_Index != -1;
		}

		public Database GetDatabase()
		{
			return m_Db;
		}

		public int GetStructIndex()
		{
			return m_Index;
		}

		public string GetName()
		{
			if (!IsValid())
			{
				return "";
			}
			return m_Db.GetString(m_Db.GetStructDefinition(m_Index).GetName());
		}

		public int GetFieldCount()
		{
			if (!IsValid())
			{
				return 0;
			}
			return m_Db.GetStructDefinition(m_Index).GetFieldCount();
		}

		/// <summary>
		/// Appends a field to the struct, after the last one and aligned for its type.
		/// </summary>
		public void AddField(string name, FieldType type)
		{
			// The name is stored as a string index of this database.
			FieldDefinition fieldDefinition = m_Db.AddFieldDefinition(m_Db.GetStructDefinition(m_Index), type);
			fieldDefinition.SetName(m_Db.GetString(name));
		}

		/// <summary>
		/// Copies the field definitions of a struct of another database into this one,
		/// whose fields are allocated but not yet set.
		/// </summary>
		public void InternalClone(Struct other)
		{
			Database otherDb = other.GetDatabase();
			StructDefinition otherDefinition = otherDb.GetStructDefinition(other.m_Index);
			for (int i = 0; i < other.GetFieldCount(); i++)
			{
				FieldDefinition otherField = otherDb.GetFieldDefinition(otherDefinition, i);
				FieldType type = otherField.GetType();
				// Names pass through their text, because a string index of the other database
				// means nothing here.
				string name = otherDb.GetString(otherField.GetName());
				// Offsets are kept, so objects of the copy have the same byte layout as the
				// source.
				int offset = otherField.GetOffset();
				if (type.primitiveType == PrimitiveType.PrimitiveTypeInlineStruct)
				{
					// Params indexing the other database are replaced: an inline struct's by its
					// cloned struct, an array's by its cloned field definition.
					type.param = m_Db.CloneStruct(otherDb.GetStruct(type.param)).m_Index;
				}
				else if (type.primitiveType == PrimitiveType.PrimitiveTypeArray)
				{
					type.param = m_Db.CloneField(otherDb, otherDb.GetFieldDefinition(type.param));
				}
				// Field i must already exist in this struct; it is overwritten, never appended.
				FieldDefinition field = m_Db.GetFieldDefinition(m_Db.GetStructDefinition(m_Index), i);
				field.SetName(m_Db.GetString(name));
				field.SetType(type);
				field.SetOffset(offset);
			}
		}
	}
}
