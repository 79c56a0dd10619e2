/*
 * Tracks rank unlocks by comparing a career's points against each rank's required points, which
 * are taken from the game description. Progression holds a type and a list of newly unlocked
 * entries that subclasses append to and callers read and clear. In RankProgression,
 * LoadProgression must run first, because Init, Update and Reset only walk the ranks it builds.
 * InitProgression then sets the unlock state without reporting anything, and UpdateProgression
 * unlocks ranks that newly qualify and records them. RankDescriptionComponent is the
 * deserializable component that supplies each rank's title and points threshold.
 */
using System;
using System.Collections.Generic;
using cynovik.serialization;
using cynovik.componentsold;
using cynovik.app;
using sydaro;

namespace sydaro.gamedata
{
    /// <summary>
    /// The four virtual hooks are empty here, so a plain Progression only carries its type and the
    /// list of new unlocks.
    /// </summary>
    public class Progression
    {
        private ProgressionType.ProgressionType m_ProgressionType;
        /// <summary>
        /// Entries build up until ResetNewUnlocks is called. GetNewUnlocks hands out this same
        /// list, so callers see later additions and clears.
        /// </summary>
        private List<UnlockInfo> m_NewUnlocks;

        public Progression(ProgressionType.ProgressionType type)
        {
            m_ProgressionType = type;
            m_NewUnlocks = new List<UnlockInfo>();
        }

        virtual public void LoadProgression()
        {
        }

        virtual public void InitProgression()
        {
        }

        virtual public void UpdateProgression()
        {
        }

        virtual public void ResetProgression()
        {
        }

        public bool HasNewUnlocks()
        {
            return (m_NewUnlocks.Count > 0);
        }

        public List<UnlockInfo> GetNewUnlocks()
        {
            return m_NewUnlocks;
        }

        public void ResetNewUnlocks()
        {
            m_NewUnlocks.Clear();
        }

        public ProgressionType.ProgressionType GetType()
        {
            return m_ProgressionType;
        }

        protected void AddNewUnlock(UnlockInfo unlockInfo)
        {
            m_NewUnlocks.Add(unlockInfo);
        }
    }

    public class RankProgression : Progression
    {
        /// <summary>
        /// Keyed by rank ID. A later description with the same ID replaces the earlier entry.
        /// </summary>
        private Dictionary<string, RankInfo> m_RankInfos = new Dictionary<string, RankInfo>();

        public RankProgression() : this(ProgressionType.ProgressionType.ProgressionType_Rank){ }

        public RankProgression(ProgressionType.ProgressionType type) : base(type)
        {
        }

        public override void LoadProgression()
        {
            // Get rank descriptions for all careers so we can have separate indices for cop ranks and racer ranks.
            List<RankDescriptionComponent> rankDescriptions = Application.GetApplication().GetGameDescription().GetRankDescriptions(CareerType.CareerType.CareerType_ALL);

            // Two separate counters number the cop ranks and the racer ranks independently, in
            // description order. For example, cop A, racer B and cop C get indices 0, 0 and 1.
            uint copIndexer = 0;
            uint racerIndexer = 0;

            foreach (RankDescriptionComponent rankDescription in rankDescriptions)
            {
                string id = rankDescription.GetRankID();
                int careerPointsRequired = rankDescription.GetCareerPointsRequired();
                bool isCopRank = rankDescription.IsCopRank();
                uint indexInCareer = 0;   // generic rank indexing for the career, starting at 0 and increasing
                                          // alongside each other, making it a bit confusing.

                if (isCopRank)
                {
                    indexInCareer = copIndexer++;
                }
                else
                {
                    indexInCareer = racerIndexer++;
                }

                RankInfo rankInfo = new RankInfo(id, careerPointsRequired, isCopRank, indexInCareer);
                // If an ID appears twice, the entry is overwritten but the counter has already
                // advanced, so that career's indices skip a number.
                m_RankInfos[id] = rankInfo;
            }
        }

        /// <summary>
        /// The state is set directly and nothing is added to the new unlocks, so ranks already
        /// earned at load are not reported, and a rank whose points fall short is set locked.
        /// </summary>
        public override void InitProgression()
        {
            Dictionary<string, RankInfo>.ValueCollection rankInfoValues = m_RankInfos.Values;
            foreach (RankInfo rankInfo in rankInfoValues)
            {
                rankInfo.SetUnlocked(CheckUnlocked(rankInfo));
            }
        }

        public override void UpdateProgression()
        {
            Dictionary<string, RankInfo>.ValueCollection rankInfoValues = m_RankInfos.Values;
            foreach (RankInfo rankInfo in rankInfoValues)
            {
                // if previously unlocked, never lock it again
                bool previouslyUnlocked = rankInfo.IsUnlocked();
                // The points check runs for every rank, including ones that are already unlocked.
                bool nowUnlocked = CheckUnlocked(rankInfo);

                // Only a change from locked to unlocked acts here. The rank is reported once, on
                // the call where it flips, and is not locked again if the points later drop.
                if (!previouslyUnlocked)
                {
                    if (nowUnlocked)
                    {
                        SetUnlocked(rankInfo, nowUnlocked);
                        // The entry is tagged ProgressionType_Rank, whatever type was passed to
                        // the constructor.
                        UnlockInfo unlockInfo = new UnlockInfo(rankInfo.GetRankID(), ProgressionType.ProgressionType.ProgressionType_Rank);
                        AddNewUnlock(unlockInfo);
                    }
                }
            }
        }

        /// <summary>
        /// Each RankInfo does its own reset. The new-unlock list is not cleared here.
        /// </summary>
        public override void ResetProgression()
        {
            Dictionary<string, RankInfo>.ValueCollection rankInfoValues = m_RankInfos.Values;
            foreach (RankInfo rankInfo in rankInfoValues)
            {
                rankInfo.Reset();
            }
        }
        
        //------------------------------------------------------------------------------------------------------
        // GETTERS AND SETTERS
        //------------------------------------------------------------------------------------------------------

        public bool IsRankUnlocked(string rankID)
        {
            // This throws KeyNotFoundException for an ID that LoadProgression did not add, as does
            // every getter below that uses GetRankInfo.
            RankInfo rankInfo = GetRankInfo(rankID);
            return rankInfo.IsUnlocked();
        }

        public void SetRankUnlocked(string rankID, bool unlocked)
        {
            RankInfo rankInfo = GetRankInfo(rankID);
            // Changing the state here bypasses the new-unlock list.
            SetUnlocked(rankInfo, unlocked);
        }

        public uint GetRankIndex(string rankID)
        {
            RankInfo rankInfo = GetRankInfo(rankID);
            return rankInfo.GetIndexInCareer();
        }

        // Returns the highest index in the given career among the ranks that are unlocked.
        public uint GetMaxRankUnlockIndex(CareerType.CareerType career)
        {
            // Any career other than Cop is matched against the racer ranks.
            bool isCop = (career == CareerType.CareerType.CareerType_Cop);
            // When nothing is unlocked the result is 0, the same as when only the first rank is.
            // If racer indices 0 and 2 are unlocked, the result is 2.
            uint rankIndex = 0;

            Dictionary<string, RankInfo>.ValueCollection rankInfoValues = m_RankInfos.Values;
            foreach (RankInfo rankInfo in rankInfoValues)
            {
                if (rankInfo.IsUnlocked() && 
                    isCop == rankInfo.IsCopRank())
                {
                    rankIndex = Math.Max(rankIndex, rankInfo.GetIndexInCareer());
                }
            }

            return rankIndex;
        }

        //------------------------------------------------------------------------------------------------------
        // INTERNAL
        //------------------------------------------------------------------------------------------------------

        private bool CheckUnlocked(RankInfo rankInfo)
        {
            int careerPoints = 0;
            if(rankInfo.IsCopRank())
            {
                // Points are cast to int and then compared with >=, so 500 points against a
                // threshold of 500 unlocks the rank.
                careerPoints = (int)Application.GetApplication().GetProgressionManager().GetCareerPoints(CareerType.CareerType.CareerType_Cop);
            }
            else
            {
                careerPoints = (int)Application.GetApplication().GetProgressionManager().GetCareerPoints(CareerType.CareerType.CareerType_Racer);
            }
            
            bool unlocked = careerPoints >= rankInfo.GetCareerPointsRequiredToUnlock();
            return unlocked;
        }

        private void SetUnlocked(RankInfo rankInfo, bool unlocked)
        {
            rankInfo.SetUnlocked(unlocked);
        }

        private RankInfo GetRankInfo(string rankID)
        {
            RankInfo rankInfo = m_RankInfos[rankID];
            return rankInfo;
        }
    }

    // RankDescriptionComponent data
    public class RankDescriptionComponent : Component
    {
        /// <summary>
        /// Returns the shared ComponentType declared at the bottom, which wires in Create and
        /// Deserialize.
        /// </summary>
        public static new ComponentType Type()
        {
            return _type;
        }

        public override ComponentType GetType()
        {
            return Type();
        }

        public static new Component Create()
        {
            return new RankDescriptionComponent();
        }

        /// <summary>
        /// The `as` cast gives null for any other component type, and that null would then throw on
        /// the LoadData call.
        /// </summary>
        public static void Deserialize(Component component, cynovik.serialization.Object object_, SceneDeserializer sceneDeserializer)
        {
            RankDescriptionComponent rankdescription = component as RankDescriptionComponent;
            rankdescription.LoadData(sceneDeserializer, object_);
        }

        /// <summary>
        /// Only the title and the required points come from the data. The ID, the cop flag and the
        /// parent career are set through the setters.
        /// </summary>
        public override void LoadData(cynovik.componentsold.ISceneLookup lookup, cynovik.serialization.Object object_)
        {
            base.LoadData(lookup, object_);
            m_RankTitle = object_.GetString("RankTitle");
            m_CareerPointsRequired = object_.GetInt("CareerPointsRequired");
        }

        public RankDescriptionComponent()
        {
            m_RankTitle = null;
            // Every rank counts as a cop rank until SetIsCopRank says otherwise.
            m_IsCopRank = true;
            m_CareerPointsRequired = 0;
        }

        public string GetRankID()
        {
            return m_RankID;
        }

        public void SetRankID(string id)
        {
            m_RankID = id;
        }

        public string GetRankTitle()
        {
            return m_RankTitle;
        }

        public bool IsCopRank()
        {
            return m_IsCopRank;
        }

        public void SetIsCopRank(bool isCopRank)
        {
            m_IsCopRank = isCopRank;
        }
        
        public int GetCareerPointsRequired()
        {
            return m_CareerPointsRequired;
        }

        public CareerDescriptionComponent GetParentCareer()
        {
            return m_ParentCareer;
        }

        public void SetParentCareer(CareerDescriptionComponent parent)
        {
            m_ParentCareer = parent;
        }
        
        private String m_RankID;
        private string m_RankTitle;
        private bool m_IsCopRank;
        private int m_CareerPointsRequired;
        CareerDescriptionComponent m_ParentCareer;
        /// <summary>
        /// Registers this component under its name, with Component as its parent type and the two
        /// static callbacks above.
        /// </summary>
        static readonly ComponentType _type = new ComponentType(
            /** name */ "RankDescriptionComponent",
            /** parentType */ Component.Type(),
            /** createCallback */ new ComponentType.CreateCallback(Create),
            /** deserialize */ new ComponentType.DeserializeCallback(Deserialize)
        );

    }
}
