namespace sydaro.track
{
	public static class TrackCarDirection
	{
		public enum CarDirection
		{
			/// <summary>
			/// GetDirection only ever returns FORWARD or BACKWARD, never DIRECTION_NONE.
			/// </summary>
			DIRECTION_NONE,
			DIRECTION_FORWARD,
			DIRECTION_BACKWARD
		}
	}
}
