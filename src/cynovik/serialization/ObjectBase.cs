using System;
using cynovik.serialization.internal_;

namespace cynovik.serialization
{
	/// <summary>
	/// How an object or an array finds the bytes of one of its fields (by name) or elements (by index).
	/// </summary>
	public interface ObjectBaseInterface<K>
	{
		FieldType GetFieldType(K key);
		byte[] GetData(K key, out int ind);
		byte[] GetDataForWrite(K key, FieldType fieldType, out int ind);
		int GetDataOffset();
		FieldType GetFieldTypeForWrite<T>(K key, T value) where T : IComparable<T>, new();
		FieldType GetFieldTypeForWrite(K key, string value);
	}

	/// <summary>
	/// Typed access to the fields of a database object (D is Object, K a field name) or the
	/// elements of an array (D is Array, K an index). Values are converted to the type asked for.
	/// </summary>
	public class ObjectBase<D, K>
	{
		internal Database m_Db;
		internal int m_ObjectIndex;

		public ObjectBase()
		{
			m_Db = null;
			m_ObjectIndex = -1;
		}

		public ObjectBase(Database db, int objectIndex)
		{
			m_Db = db;
			m_ObjectIndex = objectIndex;
		}

		private ObjectBaseInterface<K> Fields()
		{
			// D must implement ObjectBaseInterface<K>; otherwise the cast throws
			// InvalidCastException.
			return (ObjectBaseInterface<K>)this;
		}

		public Database GetDatabase()
		{
			return m_Db;
		}

		public int GetObjectIndex()
		{
			return m_ObjectIndex;
		}

		public bool Read<T>(K key, ref T value) where T : IComparable<T>, new()
		{
			int ind;
			byte[] data = Fields().GetData(key, out ind);
			if (data == null)
			{
				// When the field is missing or the object invalid, value is left untouched.
				return false;
			}
			// The stored field type is passed so the bytes are converted to T.
			return TypeConversion.Read<T>(m_Db, m_ObjectIndex, Fields().GetDataOffset(), data, ind, Fields().GetFieldType(key), ref value);
		}

		public bool Read(K key, ref string value)
		{
			int ind;
			byte[] data = Fields().GetData(key, out ind);
			if (data == null)
			{
				return false;
			}
			return TypeConversion.Read(m_Db, m_ObjectIndex, Fields().GetDataOffset(), data, ind, Fields().GetFieldType(key), ref value);
		}

		public T Get<T>(K key) where T : IComparable<T>, new()
		{
			return Get<T>(key, new T());
		}

		public T Get<T>(K key, T defaultValue) where T : IComparable<T>, new()
		{
			T value = defaultValue;
			// On a failed read the default is returned, whatever Read may have left in value.
			if (!Read<T>(key, ref value))
			{
				return defaultValue;
			}
			return value;
		}

		public string Get(K key)
		{
			return Get(key, "");
		}

		public string Get(K key, string defaultValue)
		{
			string value = defaultValue;
			if (!Read(key, ref value))
			{
				return defaultValue;
			}
			return value;
		}

		public string GetString(K key)
		{
			return Get(key, "");
		}

		public string GetString(K key, string defaultValue)
		{
			return Get(key, defaultValue);
		}

		public float GetFloat(K key)
		{
			return Get<float>(key, 0.0f);
		}

		public float GetFloat(K key, float defaultValue)
		{
			return Get<float>(key, defaultValue);
		}

		public int GetInt(K key)
		{
			return Get<int>(key, 0);
		}

		public int GetInt(K key, int defaultValue)
		{
			return Get<int>(key, defaultValue);
		}

		public uint GetUnsignedInt(K key)
		{
			return Get<uint>(key, 0);
		}

		public byte GetUnsignedChar(K key)
		{
			return Get<byte>(key, 0);
		}

		public bool GetBoolean(K key)
		{
			return Get<bool>(key, false);
		}

		public bool GetBoolean(K key, bool defaultValue)
		{
			return Get<bool>(key, defaultValue);
		}

		public bool GetB(K key)
		{
			return Get<bool>(key, false);
		}

		public Symbol GetSymbol(K key)
		{
			return Get<Symbol>(key, new Symbol());
		}

		public Object GetObject(K key)
		{
			// A missing field gives an invalid Object of this database, never null.
			return Get<Object>(key, new Object(m_Db, -1));
		}

		public Array GetArray(K key)
		{
			return Get<Array>(key, new Array(m_Db, -1));
		}

		public bool Set<T>(K key, T value) where T : IComparable<T>, new()
		{
			// The type comes first: for an unstructured object it decides the type the field is
			// created or recreated with.
			FieldType fieldType = Fields().GetFieldTypeForWrite<T>(key, value);
			int ind;
			byte[] data = Fields().GetDataForWrite(key, fieldType, out ind);
			if (data == null)
			{
				// False when no slot can be had: an invalid object, or a structured one whose
				// struct lacks the field.
				return false;
			}
			return TypeConversion.Write<T>(m_Db, data, ind, fieldType, value);
		}

		public bool Set(K key, string value)
		{
			FieldType fieldType = Fields().GetFieldTypeForWrite(key, value);
			int ind;
			byte[] data = Fields().GetDataForWrite(key, fieldType, out ind);
			if (data == null)
			{
				return false;
			}
			return TypeConversion.Write<string>(m_Db, data, ind, fieldType, value);
		}
	}
}
