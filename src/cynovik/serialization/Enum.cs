using System;
using cynovik.serialization.binary;

namespace cynovik.serialization
{
	/// <summary>
	/// An enum definition of a database: a name and an array of value names.
	/// </summary>
	public class Enum
	{
		internal Database m_Db;
		internal int m_Index;

		public Enum(Database db, int index)
		{
			m_Db = db;
			m_Index = index;
		}

		/// <summary>
		/// A null database or an index of -1 marks an empty handle; the getters then return an
		/// empty name or an array built with index -1 instead of reading the database.
		/// </summary>
		public bool IsValid()
		{
			return m_Db != null && m_Index != -1;
		}

		public string GetName()
		{
			if (!IsValid())
			{
				return "";
			}
			return m_Db.GetString(m_Db.GetEnumDefinition(m_Index).GetName());
		}

		/// <summary>
		/// The names of the values, in value order.
		/// </summary>
		public Array GetValues()
		{
			if (!IsValid())
			{
				return new Array(m_Db, -1);
			}
			return m_Db.GetArray(m_Db.GetEnumDefinition(m_Index).GetArrayIndex());
		}
	}
}
