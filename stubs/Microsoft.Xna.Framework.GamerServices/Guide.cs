// Stand-in for XNA's Microsoft.Xna.Framework.GamerServices.Guide on the phone: the game is in trial mode (unpaid)
// and only a test's own call (SetTrialMode, visible to the test assembly alone) may say otherwise; the
// Marketplace never sells it here.
using System;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Tests")]

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        static bool s_TrialMode = true;

        public static bool IsTrialMode
        {
            get { return s_TrialMode; }
        }

        internal static void SetTrialMode(bool trialMode)
        {
            s_TrialMode = trialMode;
        }

        public static bool IsVisible
        {
            get { return false; }
        }

        public static void ShowMarketplace(PlayerIndex player)
        {
        }
    }

    class CompletedAsyncResult : IAsyncResult
    {
        public object AsyncState { get; private set; }
        public System.Threading.WaitHandle AsyncWaitHandle { get { return new System.Threading.ManualResetEvent(true); } }
        public bool CompletedSynchronously { get { return true; } }
        public bool IsCompleted { get { return true; } }
        public object Result { get; private set; }

        public static IAsyncResult Complete(object result, AsyncCallback callback, object state)
        {
            CompletedAsyncResult r = new CompletedAsyncResult();
            r.Result = result;
            r.AsyncState = state;
            if (callback != null)
            {
                callback(r);
            }
            return r;
        }
    }
}
