namespace cynovik.serialization.serialization
{
	/// <summary>
	/// The primitive types a field of a database object can hold.
	/// </summary>
	public enum PrimitiveType
	{
		/// <summary>
		/// Listed first so it takes the value zero. Members have implicit values, so reordering or
		/// inserting changes the number of every member after it.
		/// </summary>
		PrimitiveTypeUnknown,
		PrimitiveTypeInt8,
		PrimitiveTypeUint8,
		PrimitiveTypeInt16,
		PrimitiveTypeUint16,
		PrimitiveTypeInt32,
		PrimitiveTypeUint32,
		PrimitiveTypeInt64,
		PrimitiveTypeUint64,
		PrimitiveTypeBoolean,
		PrimitiveTypeFloat,
		PrimitiveTypeDouble,
		PrimitiveTypeChar,
		PrimitiveTypeString,
		PrimitiveTypePOD,
		PrimitiveTypeReference,
		PrimitiveTypeArray,
		PrimitiveTypeEnum,
		PrimitiveTypeBitField,
		PrimitiveTypeSymbol,
		PrimitiveTypeInlineStruct
	}
}
