using System;
using System.Collections.Generic;
using cynovik.serialization.serialization;

namespace cynovik.serialization
{
	/// <summary>
	/// Receives the fields of a database object bound by a BoundStructLayout, by their layout offset.
	/// </summary>
	public interface IFieldForDeserialization
	{
		/// <summary>
		/// offset is the field's offset in the layout; ptr is where its bytes start in data.
		/// </summary>
		void SetValue(int offset, byte[] data, int ptr);
		void SetValue(int offset, string data);
		void SetValue(int offset, Symbol data);
	}

	/// <summary>
	/// Gives the fields written to a database object by a BoundStructLayout, by their layout offset.
	/// </summary>
	public interface IFieldForSerialization
	{
		void GetValue(int offset, ref byte[] data, int ptr);
		void GetValue(int offset, ref string data);
		void GetValue(int offset, ref Symbol data);
	}

	/// <summary>
	/// The in-memory layout of a C# value: named fields at offsets. An inline struct field is
	/// followed by the fields of its struct (their count is its param), at offsets from the outer value.
	/// </summary>
	public class StructLayout
	{
		public struct Field
		{
			public string name;
			public FieldType type;
			public int offset;
			/// <summary>
			/// -1 when the field has no enum layout.
			/// </summary>
			public int enumIndex;
		}

		internal List<Field> m_Fields = new List<Field>();
		internal List<EnumLayout> m_EnumLayouts = new List<EnumLayout>();

		private void AddField(string name, int offset, FieldType type)
		{
			Field field = new Field();
			field.name = name;
			field.type = type;
			field.offset = offset;
			field.enumIndex = -1;
			m_Fields.Add(field);
		}

		public void AddFieldFloat(string name, int offset)
		{
			AddField(name, offset, new FieldType(PrimitiveType.PrimitiveTypeFloat));
		}

		public void AddFieldInt(string name, int offset)
		{
			AddField(name, offset, new FieldType(PrimitiveType.PrimitiveTypeInt32));
		}

		public void AddInlineStructField(string name, int offset, StructLayout layout)
		{
			// param counts every field copied below, including headers of nested inline structs,
			// so the whole struct can be skipped. Example: an inner field at 4 in a struct placed
			// at 8 is added at 12.
			AddField(name, offset, new FieldType(PrimitiveType.PrimitiveTypeInlineStruct, layout.m_Fields.Count));
			foreach (Field field in layout.m_Fields)
			{
				AddField(field.name, offset + field.offset, field.type);
			}
		}
	}

	/// <summary>
	/// The value names of a C# enum, in value order.
	/// </summary>
	public class EnumLayout
	{
		internal List<string> m_Values = new List<string>();
	}

	/// <summary>
	/// An EnumLayout bound to an enum of a database.
	/// </summary>
	public class BoundEnumLayout
	{
		private EnumLayout m_Layout;
		private Enum m_Enum;

		public BoundEnumLayout(EnumLayout layout, Enum e)
		{
			m_Layout = layout;
			m_Enum = e;
		}

		/// <summary>
		/// True when the database enum has the same value names in the same order.
		/// </summary>
		public bool IsMappingExact()
		{
			// Sizes are compared first, so the loop never indexes past either list.
			Array values = m_Enum.GetValues();
			if (values.Size() != m_Layout.m_Values.Count)
			{
				return false;
			}
			for (int i = 0; i < values.Size(); i++)
			{
				// Names compare ordinally and case-sensitively, so a renamed or reordered value
				// breaks the exact mapping.
				if (values.GetString(i) != m_Layout.m_Values[i])
				{
					return false;
				}
			}
			return true;
		}
	}
}
