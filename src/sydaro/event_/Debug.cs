using System;

namespace sydaro.event_
{
    // Debug trace of the race rules, by channel (the race component's bounty recap prints on Papa).
    public static class Debug
    {
        public enum Channel
        {
            Papa
        }

        /// <summary>
        /// Calls vanish in builds without DEBUG defined, because Debug.WriteLine is conditional.
        /// </summary>
        public static void Print(Channel channel, String message)
        {
            System.Diagnostics.Debug.WriteLine(channel + ": " + message);
        }
    }
}
