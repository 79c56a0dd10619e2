using System;
using cynovik.serialization.serialization;

namespace cynovik.serialization
{
	/// <summary>
	/// The type of a field: a primitive type and its parameter (struct index, enum index, POD size...).
	/// </summary>
	public struct FieldType
	{
		/// <summary>
		/// param's meaning depends on primitiveType; it takes part in equality and hashing, so the
		/// same primitive type with another param is another type.
		/// </summary>
		public PrimitiveType primitiveType;
		public int param;

		public FieldType(PrimitiveType type)
		{
			primitiveType = type;
			param = 0;
		}

		public FieldType(PrimitiveType type, int param_)
		{
			primitiveType = type;
			param = param_;
		}

		/// <summary>
		/// Booleans, chars, enums and bit fields count as numeric; strings, symbols, references,
		/// arrays, inline structs and POD do not.
		/// </summary>
		public bool IsNumeric()
		{
			switch (primitiveType)
			{
				case PrimitiveType.PrimitiveTypeInt8:
				case PrimitiveType.PrimitiveTypeUint8:
				case PrimitiveType.PrimitiveTypeInt16:
				case PrimitiveType.PrimitiveTypeUint16:
				case PrimitiveType.PrimitiveTypeInt32:
				case PrimitiveType.PrimitiveTypeUint32:
				case PrimitiveType.PrimitiveTypeInt64:
				case PrimitiveType.PrimitiveTypeUint64:
				case PrimitiveType.PrimitiveTypeBoolean:
				case PrimitiveType.PrimitiveTypeFloat:
				case PrimitiveType.PrimitiveTypeDouble:
				case PrimitiveType.PrimitiveTypeChar:
				case PrimitiveType.PrimitiveTypeEnum:
				case PrimitiveType.PrimitiveTypeBitField:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// The primitive type a value of the C# type T is stored as.
		/// </summary>
		public static PrimitiveType FromCType<T>()
		{
			// Only exact type matches count. Object and Array resolve to this namespace's database
			// types, not System.Object or System.Array. Any other type, including enums and types
			// derived from these, falls through to POD.
			Type t = typeof(T);
			if (t == typeof(sbyte)) return PrimitiveType.PrimitiveTypeInt8;
			if (t == typeof(byte)) return PrimitiveType.PrimitiveTypeUint8;
			if (t == typeof(short)) return PrimitiveType.PrimitiveTypeInt16;
			if (t == typeof(ushort)) return PrimitiveType.PrimitiveTypeUint16;
			if (t == typeof(int)) return PrimitiveType.PrimitiveTypeInt32;
			if (t == typeof(uint)) return PrimitiveType.PrimitiveTypeUint32;
			if (t == typeof(long)) return PrimitiveType.PrimitiveTypeInt64;
			if (t == typeof(ulong)) return PrimitiveType.PrimitiveTypeUint64;
			if (t == typeof(bool)) return PrimitiveType.PrimitiveTypeBoolean;
			if (t == typeof(float)) return PrimitiveType.PrimitiveTypeFloat;
			if (t == typeof(double)) return PrimitiveType.PrimitiveTypeDouble;
			if (t == typeof(char)) return PrimitiveType.PrimitiveTypeChar;
			if (t == typeof(string)) return PrimitiveType.PrimitiveTypeString;
			if (t == typeof(Symbol)) return PrimitiveType.PrimitiveTypeSymbol;
			if (t == typeof(Object)) return PrimitiveType.PrimitiveTypeReference;
			if (t == typeof(Array)) return PrimitiveType.PrimitiveTypeArray;
			return PrimitiveType.PrimitiveTypePOD;
		}

		public static bool operator ==(FieldType first, FieldType other)
		{
			return first.primitiveType == other.primitiveType && first.param == other.param;
		}

		public static bool operator !=(FieldType first, FieldType other)
		{
			return !(first == other);
		}

		public override bool Equals(object b)
		{
			return b is FieldType && this == (FieldType)b;
		}

		public override int GetHashCode()
		{
			// Agrees with ==: equal types always give equal hashes.
			return ((int)primitiveType << 16) ^ param;
		}
	}
}
