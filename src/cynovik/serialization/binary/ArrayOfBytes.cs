namespace cynovik.serialization.binary
{
	/// <summary>
	/// A record that is a view on a few bytes of a buffer, as kept in an ExtendableArray.
	/// </summary>
	public interface ArrayOfBytes<T>
	{
		/// <summary>
		/// Rebinds the view to the bytes at address in buffer; nothing is copied.
		/// </summary>
		void Init(byte[] buffer, int address);
		byte[] GetBuffer(out int address);
		int GetBufferSize();
		/// <summary>
		/// Writes the other record's fields into this view's bytes; the two may live in different
		/// buffers.
		/// </summary>
		void SetValue(T value);
	}
}
