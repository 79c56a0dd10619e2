namespace sydaro.event_.state
{
    // who a cinematic follows; read as an int ("Target") from the scene data
    public enum CinematicTarget
    {
        TARGET_DEFAULT,
        TARGET_RACER,
        TARGET_COP,
        TARGET_START,
        TARGET_FINISH
    }
}
