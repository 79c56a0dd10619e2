/*
 * Event that DefeatOpponent raises on the cop's EventsComponent at each takedown.
 */
using cynovik;
namespace sydaro.event_{
	public class CrackdownTakedownEvent : BaseEvent
	{
		public CrackdownTakedownEvent() : base(1083, "CrackdownTakedownEvent")
		{
		}
	}
}
