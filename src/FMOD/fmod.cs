// FMOD_RESULT and FMOD_VECTOR stand outside the FMOD namespace: the game's files name them without it.
public enum FMOD_RESULT
{
    FMOD_OK,
    FMOD_ERR_FILE_NOTFOUND,
    FMOD_ERR_INVALID_HANDLE,
    FMOD_ERR_INVALID_PARAM,
    FMOD_ERR_UNIMPLEMENTED,
    FMOD_ERR_EVENT_FAILED,
    FMOD_ERR_EVENT_NOTFOUND,
    FMOD_ERR_EVENT_MISMATCH
}

public class FMOD_VECTOR
{
    public float x;
    public float y;
    public float z;
}

namespace FMOD
{
    public static class EVENT_MODE
    {
        /// <summary>
        /// Zero is the only mode defined.
        /// </summary>
        public const uint EVENT_DEFAULT = 0;
    }

    public enum EVENT_STATE : uint
    {
        /// <summary>
        /// Same number as Event's playing state, so a cast state compares equal to it.
        /// </summary>
        PLAYING = Event.FMOD_EVENT_STATE_PLAYING
    }
}
