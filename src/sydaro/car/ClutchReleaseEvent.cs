/*
 * Event type with no data of its own, identified to its base only by a fixed numeric ID.
 */
using cynovik; 

namespace sydaro.car
{
	public class ClutchReleaseEvent : BaseEvent
	{
		public ClutchReleaseEvent()
			: base(1022, "")
		{
		}
	}
}
