namespace sydaro.event_.state
{
    // who a cinematic follows; read as an int ("Target") from the scene data
    public enum CinematicTarget
    {
        /// <summary>
        /// Order matters: scene data stores the int, so 0 is TARGET_DEFAULT and new values belong
        /// at the end.
        /// </summary>
        TARGET_DEFAULT,
        TARGET_RACER,
        TARGET_COP,
        TARGET_START,
        TARGET_FINISH
    }
}

namespace sydaro.event_.state
{
    // what a cutscene does with a driver; read as an int ("PlayerState", "NPCState") from the scene data
    public enum DriverState
    {
        /// <summary>
        /// Stored as an int in scene data, so reordering these changes what existing data means.
        /// </summary>
        DRIVER_STATE_MOVING,
        DRIVER_STATE_STATIONARY,
        DRIVER_STATE_LEAVE_ALONE,
        DRIVER_STATE_DISABLE
    }
}
