// Stand-in for XNA's Microsoft.Xna.Framework.GamerServices achievements on the phone: a gamer's list holds only
// what was awarded in this run.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class Achievement
    {
        public string Key { get; private set; }
        public int GamerScore { get; private set; }
        public bool IsEarned { get; private set; }

        internal Achievement(string key, int gamerScore, bool isEarned)
        {
            Key = key;
            GamerScore = gamerScore;
            IsEarned = isEarned;
        }
    }

    public class AchievementCollection : ReadOnlyCollection<Achievement>
    {
        internal AchievementCollection(IList<Achievement> achievements) : base(achievements)
        {
        }
    }
}
