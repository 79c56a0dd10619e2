// Stand-in for XNA's Microsoft.Xna.Framework.GamerServices leaderboards on the phone: there is no server, so a
// leaderboard holds what was written to it in this run, best rating first.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum LeaderboardKey
    {
        BestScoreLifeTime
    }

    public struct LeaderboardIdentity
    {
        public LeaderboardKey Key;
        public int GameMode;

        public static LeaderboardIdentity Create(LeaderboardKey key, int gameMode)
        {
            LeaderboardIdentity id;
            id.Key = key;
            id.GameMode = gameMode;
            return id;
        }
    }

    public class PropertyDictionary
    {
        readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();

        public void SetValue(string key, DateTime value)
        {
            m_Values[key] = value;
        }

        internal void SetValue(string key, long value)
        {
            m_Values[key] = value;
        }

        public int GetValueInt32(string key)
        {
            object value;
            return m_Values.TryGetValue(key, out value) ? Convert.ToInt32(value) : 0;
        }

        internal long GetValueInt64(string key)
        {
            object value;
            return m_Values.TryGetValue(key, out value) ? Convert.ToInt64(value) : 0;
        }
    }

    public class LeaderboardEntry
    {
        public Gamer Gamer { get; private set; }
        public PropertyDictionary Columns { get; private set; }

        // The rating is the leaderboard's "BestScore" column.
        public long Rating
        {
            get { return Columns.GetValueInt64("BestScore"); }
            set { Columns.SetValue("BestScore", value); }
        }

        internal LeaderboardEntry(Gamer gamer)
        {
            Gamer = gamer;
            Columns = new PropertyDictionary();
        }
    }

    public class LeaderboardWriter
    {
        internal static readonly Dictionary<LeaderboardIdentity, List<LeaderboardEntry>> s_Boards =
            new Dictionary<LeaderboardIdentity, List<LeaderboardEntry>>();

        readonly Gamer m_Gamer;

        internal LeaderboardWriter(Gamer gamer)
        {
            m_Gamer = gamer;
        }

        public LeaderboardEntry GetLeaderboard(LeaderboardIdentity identity)
        {
            List<LeaderboardEntry> board;
            if (!s_Boards.TryGetValue(identity, out board))
            {
                board = new List<LeaderboardEntry>();
                s_Boards[identity] = board;
            }
            foreach (LeaderboardEntry e in board)
            {
                if (e.Gamer == m_Gamer)
                {
                    return e;
                }
            }
            LeaderboardEntry entry = new LeaderboardEntry(m_Gamer);
            board.Add(entry);
            return entry;
        }
    }

    public class LeaderboardReader
    {
        readonly List<LeaderboardEntry> m_All;
        readonly int m_PageSize;
        int m_Start;

        public ReadOnlyCollection<LeaderboardEntry> Entries { get; private set; }

        public bool CanPageUp
        {
            get { return m_Start > 0; }
        }

        public bool CanPageDown
        {
            get { return m_Start + m_PageSize < m_All.Count; }
        }

        LeaderboardReader(LeaderboardIdentity identity, Gamer pivotGamer, int pageSize)
        {
            List<LeaderboardEntry> board;
            m_All = LeaderboardWriter.s_Boards.TryGetValue(identity, out board)
                ? new List<LeaderboardEntry>(board) : new List<LeaderboardEntry>();
            m_All.Sort((a, b) => b.Rating.CompareTo(a.Rating));
            m_PageSize = pageSize;
            int pivot = m_All.FindIndex(e => e.Gamer == pivotGamer);
            SetStart(pivot < 0 ? 0 : pivot - pivot % pageSize);
        }

        void SetStart(int start)
        {
            m_Start = start;
            Entries = m_All.GetRange(start, Math.Min(m_PageSize, m_All.Count - start)).AsReadOnly();
        }

        /// <summary>
        /// Reads this run's in-memory boards and completes at once, where XNA queries the Xbox LIVE
        /// leaderboard service.
        /// </summary>
        public static IAsyncResult BeginRead(LeaderboardIdentity identity, Gamer pivotGamer, int pageSize,
            AsyncCallback callback, object state)
        {
            return CompletedAsyncResult.Complete(new LeaderboardReader(identity, pivotGamer, pageSize), callback, state);
        }

        public static LeaderboardReader EndRead(IAsyncResult result)
        {
            return (LeaderboardReader)((CompletedAsyncResult)result).Result;
        }

        public IAsyncResult BeginPageUp(AsyncCallback callback, object state)
        {
            SetStart(Math.Max(0, m_Start - m_PageSize));
            return CompletedAsyncResult.Complete(this, callback, state);
        }

        public void EndPageUp(IAsyncResult result)
        {
        }

        public IAsyncResult BeginPageDown(AsyncCallback callback, object state)
        {
            if (CanPageDown)
            {
                SetStart(m_Start + m_PageSize);
            }
            return CompletedAsyncResult.Complete(this, callback, state);
        }

        public void EndPageDown(IAsyncResult result)
        {
        }
    }
}
