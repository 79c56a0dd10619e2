namespace general.http.blaze
{
	// The state of a friend in the online persona's friend list: an accepted friend, or a request waiting for an answer.
	public enum FriendState
	{
		FRIENDSTATE_FRIEND,
		FRIENDSTATE_REQUESTED
	}
}
