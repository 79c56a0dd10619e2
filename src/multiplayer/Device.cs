namespace multiplayer
{
    /// <summary>
    /// What this device tells other peers about itself.
    /// </summary>
    public static class Device
    {
        public const int MULTIPLAYER_VERSION = 1;

        public static string GetName()
        {
            // The name the operating system gives this machine.
            return System.Environment.MachineName;
        }

        public static int GetMultiplayerVersion()
        {
            return MULTIPLAYER_VERSION;
        }
    }
}
