namespace multiplayer.data
{
    /// <summary>
    /// The data of a proceed signal: the stage that every peer moves on to.
    /// </summary>
    public class Proceed
    {
        /// <summary>
        /// Starts at 0 in the manager, before any proceed is signalled.
        /// </summary>
        public int proceedStage;

        public Proceed(int stage)
        {
            proceedStage = stage;
        }
    }
}
