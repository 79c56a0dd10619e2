namespace sydaro.minimap
{
	/// <summary>
	/// Radius types pulse in colour and are scaled to a gameplay radius.
	/// </summary>
	public enum MinimapIconType
	{
		PlayerDriverIcon,
		OpponentDriverIcon,
		CopRadiusIcon,
		RoadBlockRadiusIcon,
		CheckLineIcon,
		PowerUpIcon
	}
}
