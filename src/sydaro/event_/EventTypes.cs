namespace sydaro.event_.Rating
{
    // a lower value is a better rating
    public enum Rating
    {
        GOLD = 0,
        SILVER = 1,
        BRONZE = 2,
        UNRATED = 3,
        /// <summary>
        /// ZERO_STAR has the same value as GOLD, so the two compare equal.
        /// </summary>
        ZERO_STAR = GOLD
    };
}

namespace sydaro.event_.EventResultType
{
    public enum EventResultType
    {
        SUCCESS,
        FAILURE,
        UNKNOWN,
        /// <summary>
        /// The aliases below reuse existing values, so the count stays 3 and covers only SUCCESS,
        /// FAILURE and UNKNOWN.
        /// </summary>
        EventResultType_Count,
        NONE = UNKNOWN,
        RESULTTYPE_WIN = SUCCESS,
        EventResultType_Win = SUCCESS
    };
}

namespace sydaro.event_
{
    public enum RaceEventType
    {
        RaceEventType_CrossedStartLine = sydaro.GameEvent.GameEvent.TRACK_CROSSED_START_LINE,
        RaceEventType_CrossedFinishLine = sydaro.GameEvent.GameEvent.TRACK_CROSSED_FINISH_LINE
    }
}
