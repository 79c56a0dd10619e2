using cynovik;

namespace sydaro.track
{
    //Contains event data for when a checkline is crossed
    public class CrossedCheckLineEvent : BaseEvent
    {
        /// <summary>
        /// The checkline and direction tell listeners which line was passed and which way the
        /// driver crossed it.
        /// </summary>
        public CrossedCheckLineEvent(CheckLineComponent checkLine, sydaro.car.Driver driver, TrackCarDirection.CarDirection direction) : base(1113)
        {
            m_CheckLine = checkLine;
            m_Driver = driver;
            m_Direction = direction;
        }
        public CheckLineComponent GetCheckLine()
        {
            return m_CheckLine;
        }
        public sydaro.car.Driver GetDriver()
        {
            return m_Driver;
        }
        public TrackCarDirection.CarDirection GetDirection()
        {
            return m_Direction;
        }
        private CheckLineComponent m_CheckLine;
        private sydaro.car.Driver m_Driver;
        private TrackCarDirection.CarDirection m_Direction;
    }

    //Contains event data for when the car crosses the start line
    public class CrossedStartLineEvent : BaseEvent
    {
        /// <summary>
        /// No payload; receivers tell start and finish apart only by the fixed ID given to
        /// BaseEvent.
        /// </summary>
        public CrossedStartLineEvent() : base(1078)
        {
        }
    }
    //Contains event data for when the car crosses the finish line
    public class CrossedFinishLineEvent : BaseEvent
    {
        public CrossedFinishLineEvent() : base(1079)
        {
        }
    }
}
