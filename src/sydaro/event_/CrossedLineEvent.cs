/*
 * Carries which driver crossed which line position, plus the running crossing count. The two
 * subclasses only fix the race event type code and name passed to BaseEvent, so listeners can tell
 * start-line crossings from finish-line crossings by type.
 */
using sydaro.car;
using sydaro.track;

using cynovik;

namespace sydaro.event_ {
	public class CrossedLineEvent : BaseEvent {

		private Driver m_Driver = null;
		private TrackFixedPositionComponent m_LinePosition = null;
		/// <summary>
		/// The constructor always overwrites this with the caller's count. CheckLineCrossComponent
		/// increments before sending, so its first crossing arrives as 1.
		/// </summary>
		private int m_TimesCrossed = -1;


		public CrossedLineEvent(int type, string name, Driver driver, TrackFixedPositionComponent linePosition, int timesCrossed) 
			: base(type, name) {

			m_Driver = driver;
			m_LinePosition = linePosition;
			m_TimesCrossed = timesCrossed;
		}


		public Driver GetDriver() {
			return m_Driver;
		}

		public TrackFixedPositionComponent GetLinePosition() {
			return m_LinePosition;
		}

		public int GetTimesCrossed() {
			return m_TimesCrossed;
		}
	}

	public class CrossedStartLineEvent : CrossedLineEvent {

		public CrossedStartLineEvent(Driver driver, TrackFixedPositionComponent linePosition, int timesCrossed) 
			: base((int)RaceEventType.RaceEventType_CrossedStartLine, "_CrossedStartLine", driver, linePosition, timesCrossed) {
		}
	}

	public class CrossedFinishLineEvent : CrossedLineEvent {

		public CrossedFinishLineEvent(Driver driver, TrackFixedPositionComponent linePosition, int timesCrossed) 
			: base((int)RaceEventType.RaceEventType_CrossedFinishLine, "_CrossedFinishLine", driver, linePosition, timesCrossed) {
		}
	}

}
