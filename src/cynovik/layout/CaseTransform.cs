namespace cynovik.layout
{
	// How a font or a text changes the case of its string.
	public enum CaseTransform
	{
		None,
		Uppercase,
		Lowercase,
		Mixedcase
	}

	public delegate void EntityOnTapCallback();
}
