/*
 * Plain container for an animation's repeat mode, start time and duration as integers. Each setter
 * stores its value as given with no range check, and nothing here reads these values to drive
 * playback.
 */
namespace microedition.m3g {

    public class Animation
    {
        public Animation()
        {
        }
        
        public int GetRepeatMode()
        {
            return m_RepeatMode;
        }
        
        public void SetRepeatMode(int repeatMode)
        {
            m_RepeatMode = repeatMode;
        }
        
        public int GetStartTime()
        {
            return m_StartTime;
        }
        
        public void SetStartTime(int startTime)
        {
            m_StartTime = startTime;
        }
        
        public int GetDuration()
        {
            return m_Duration;
        }
        
        public void SetDuration(int duration)
        {
            m_Duration = duration;
        }
        
        private int m_RepeatMode;
        private int m_StartTime;
        private int m_Duration;
    }
}
