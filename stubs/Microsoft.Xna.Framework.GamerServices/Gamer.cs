// Stand-in for XNA's Microsoft.Xna.Framework.GamerServices sign-in on the phone: no gamer ever signs in here,
// so Gamer.SignedInGamers answers null and SignedInGamer.SignedIn is never raised.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class Gamer
    {
        static readonly SignedInGamerCollection s_SignedInGamers = new SignedInGamerCollection();

        public string Gamertag { get; private set; }

        internal Gamer(string gamertag)
        {
            Gamertag = gamertag;
        }

        public static SignedInGamerCollection SignedInGamers
        {
            get { return s_SignedInGamers; }
        }
    }

    public class SignedInGamerCollection
    {
        public SignedInGamer this[PlayerIndex index]
        {
            get { return null; }
        }
    }

    public class SignedInEventArgs : EventArgs
    {
        public SignedInGamer Gamer { get; private set; }

        public SignedInEventArgs(SignedInGamer gamer)
        {
            Gamer = gamer;
        }
    }

    public class SignedInGamer : Gamer
    {
        public static event EventHandler<SignedInEventArgs> SignedIn;

        readonly List<Achievement> m_Earned = new List<Achievement>();

        public LeaderboardWriter LeaderboardWriter { get; private set; }

        internal SignedInGamer(string gamertag) : base(gamertag)
        {
            LeaderboardWriter = new LeaderboardWriter(this);
        }

        /// <summary>
        /// Completes at once, calling the callback before returning, with only the awards made
        /// through this object; the real call runs asynchronously.
        /// </summary>
        public IAsyncResult BeginGetAchievements(AsyncCallback callback, object state)
        {
            return CompletedAsyncResult.Complete(new AchievementCollection(new List<Achievement>(m_Earned)), callback, state);
        }

        public AchievementCollection EndGetAchievements(IAsyncResult result)
        {
            return (AchievementCollection)((CompletedAsyncResult)result).Result;
        }

        public IAsyncResult BeginAwardAchievement(string achievementKey, AsyncCallback callback, object state)
        {
            // Records the award only in this object's list and completes at once.
            m_Earned.Add(new Achievement(achievementKey, 0, true));
            return CompletedAsyncResult.Complete(null, callback, state);
        }

        public void EndAwardAchievement(IAsyncResult result)
        {
        }
    }
}
