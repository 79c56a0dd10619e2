namespace cynovik
{
	// The kind of keyboard a text input view asks for.
	public enum TextInputStyle
	{
		Default
	}
}
