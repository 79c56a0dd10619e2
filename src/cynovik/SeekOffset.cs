namespace cynovik
{
	// Where a stream position is counted from (the values of System.IO.SeekOrigin).
	public enum SeekOffset
	{
		BEGIN,
		CURRENT,
		END
	}
}
