/*
 * A single method takes an event and returns a bool; BufferedEventListener always returns true
 * from it.
 */
namespace cynovik
{
	public interface IEventListener
	{
		bool OnEvent(Event event_);
	}
}
