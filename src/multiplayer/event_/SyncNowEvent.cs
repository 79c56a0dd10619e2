using cynovik;

namespace multiplayer.event_
{
    /// <summary>
    /// Sent when every peer has answered the synchronisation: the race clock is to be set to the target time.
    /// </summary>
    public class SyncNowEvent : CloneableBaseEvent
    {
        private uint m_TargetTime;

        public SyncNowEvent(uint targetTime) : base(1061, "multiplayer::SyncNowEvent")
        {
            m_TargetTime = targetTime;
        }

        public uint GetTargetTime()
        {
            return m_TargetTime;
        }

        /// <summary>
        /// The copy keeps the target time, so every copy sets the clock to the same value.
        /// </summary>
        public override Event Clone()
        {
            return new SyncNowEvent(m_TargetTime);
        }
    }
}
