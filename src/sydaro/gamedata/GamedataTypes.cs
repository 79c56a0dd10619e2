namespace sydaro.gamedata.CareerType
{
    // bit flags: CareerType_ALL & ~career leaves the other career
    public enum CareerType
    {
        /// <summary>
        /// Each value is its own bit, so CareerType_ALL holds both careers. A further career would
        /// need the next power of two.
        /// </summary>
        CareerType_Cop = 1,
        CareerType_Racer = 2,
        CareerType_ALL = CareerType_Cop | CareerType_Racer
    };
}

namespace sydaro.gamedata.ProgressionType
{
    // bit flags: a progression answers to (GetType() & type) != 0
    public enum ProgressionType
    {
        /// <summary>
        /// Each type takes its own bit because ProgressionManager filters with (GetType() &amp;
        /// type) != 0. A value sharing a bit would match two progressions.
        /// </summary>
        ProgressionType_Event = 1,
        ProgressionType_Tier = 2,
        ProgressionType_Rank = 4,
        ProgressionType_Car = 8,
        ProgressionType_ALL = ProgressionType_Event | ProgressionType_Tier | ProgressionType_Rank | ProgressionType_Car
    };
}

namespace sydaro.gamedata.AchievementID
{
    // ordinal order of the career stats icon tables (24 entries)
    public enum AchievementID
    {
        TUTORIAL,
        BOUNTY,
        TIER1_RATING,
        TIER2_RATING,
        TIER3_RATING,
        TIER4_RATING,
        EVENT_INTERCEPTOR,
        EVENT_CRACKDOWN_ELIMINATOR,
        EVENT_APB_ROADRACE,
        EVENT_TIMEATTACK_SPEEDTRAP,
        MULTIPLAYER_PLAYED,
        MULTIPLAYER_WON,
        SPIKESTRIP_OILSLICK,
        ROADBLOCK_OVERDRIVE,
        EMP_JAMMER,
        NITROUS,
        DRIFT,
        NEARMISS,
        NUDGE,
        HANDBRAKE,
        COLLIDABLES,
        SPEED,
        CLEANDRIVING,
        DISTANCE
    };
}

namespace sydaro.gamedata
{
    // phases of a HUD message: fades in, shows for its time, fades out
    public enum HUDMessageState
    {
        TransitioningIn,
        Active,
        TransitioningOut
    };
}
