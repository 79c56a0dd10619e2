namespace cynovik.app
{
	// The performance tiers of the devices, by speed.
	public static class SystemTier
	{
		/// <summary>
		/// Alias for the highest tier, so callers can ask for the fastest devices by intent.
		/// </summary>
		public const Application.Tier TIER_FASTEST = Application.Tier.TIER_VERYHIGH;
	}
}
