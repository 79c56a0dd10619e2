using cynovik.ipsp;

namespace sydaro.ui
{
    public static class GlobalMembersCareerStatsLayoutLayer
    {
        // Log which stats screen the player opened
        public static void PostStatsEvent(string statName)
        {
            // Only statName changes; every other argument is the same for each stats event.
            IPSP.GetIPSP().LogEAServer(50014, 15, "Stats Menu", 15, statName);
        }
    }
}
