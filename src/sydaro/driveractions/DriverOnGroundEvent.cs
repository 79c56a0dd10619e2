using cynovik;

namespace sydaro.driveractions
{
    /// <summary>
	/// Empty event used to signal that the driver hit the ground
	/// </summary>
	public class DriverOnGroundEvent : BaseEvent
	{
		/// <summary>
		/// Posts under DRIVERACTION_OnGround with an empty name argument.
		/// </summary>
		public DriverOnGroundEvent()
			: base((int)GameEvent.GameEvent.DRIVERACTION_OnGround, "")
		{

		}
	}
}
