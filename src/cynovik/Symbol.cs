using System;
using System.Collections.Generic;
using System.Text;

namespace cynovik
{
	/// <summary>
	/// An interned name: symbols with the same text share one table entry and compare by it.
	/// </summary>
	public class Symbol : IComparable<Symbol>
	{
		/// <summary>
		/// Keyed and valued by the same text, so equal names reuse the string stored when that text
		/// was first seen.
		/// </summary>
		private static Dictionary<string, string> s_Table = new Dictionary<string, string>();

		private string m_Name;

		public static void Init()
		{
			// Replaces the table. Symbols created earlier keep their own strings.
			s_Table = new Dictionary<string, string>();
		}

		public static void Shutdown()
		{
			s_Table.Clear();
		}

		public Symbol()
		{
			m_Name = "";
		}

		public Symbol(string name)
		{
			string interned;
			if (!s_Table.TryGetValue(name, out interned))
			{
				interned = name;
				s_Table[name] = name;
			}
			m_Name = interned;
		}

		/// <summary>
		/// A symbol from a C string: the bytes up to the first zero.
		/// </summary>
		public Symbol(byte[] c_str) : this(FromCString(c_str))
		{
		}

		private static string FromCString(byte[] c_str)
		{
			// IndexOf gives -1 when there is no zero byte, and then the whole array is decoded.
			// For example, {65, 66, 0, 67} gives "AB".
			int length = System.Array.IndexOf(c_str, (byte)0);
			return Encoding.UTF8.GetString(c_str, 0, length == -1 ? c_str.Length : length);
		}

		public string GetName()
		{
			return m_Name;
		}

		/// <summary>
		/// The name as a zero terminated C string.
		/// </summary>
		public byte[] c_str()
		{
			byte[] text = Encoding.UTF8.GetBytes(m_Name);
			// The new array is zero-filled, so its last byte is the terminator. "AB" becomes 3
			// bytes.
			byte[] result = new byte[text.Length + 1];
			System.Array.Copy(text, result, text.Length);
			return result;
		}

		public int CompareTo(Symbol other)
		{
			return string.CompareOrdinal(m_Name, other.m_Name);
		}

		public override bool Equals(object other)
		{
			return other is Symbol && ((Symbol)other).m_Name == m_Name;
		}

		public override int GetHashCode()
		{
			return m_Name.GetHashCode();
		}

		public override string ToString()
		{
			return m_Name;
		}
	}
}
