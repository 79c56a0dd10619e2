namespace cynovik.serialization
{
	/// <summary>
	/// The kinds of object a database holds (three bits of the object header).
	/// </summary>
	public enum ObjectType
	{
		/// <summary>
		/// Stored in three bits, so at most eight kinds fit. Values are read back by number, so
		/// their order must stay.
		/// </summary>
		ObjectTypeUnstructured,
		ObjectTypeStructured,
		ObjectTypeArray
	}
}
