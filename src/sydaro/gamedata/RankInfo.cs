using System;

namespace sydaro.gamedata
{
    /// <summary>
    /// This class defines a rank and its requirements.
    /// </summary>
    public class RankInfo
    {
        private String  m_RankID;
        /// <summary>
        /// Any value is stored as given, with no check for zero or negative amounts.
        /// </summary>
        private Int32   m_CareerPointsRequiredToUnlock;
        private Boolean m_IsCopRank;
        /// <summary>
        /// The index counts within one career only, so a cop rank and a racer rank may share it;
        /// read it together with IsCopRank.
        /// </summary>
        private UInt32  m_IndexInCareer;
        private Boolean m_Unlocked;

        /// <summary>
        /// Create and initialize a rank.
        /// </summary>
        /// <param name="rankID">The ID of the rank.</param>
        /// <param name="careerPointsRequiredToUnlock">The number of career points required to unlock it.</param>
        /// <param name="isCopRank">True if it is a rank for the cop career, false otherwise.</param>
        /// <param name="indexInCareer">The index of the rank in its career.</param>
        public RankInfo( String    rankID,
                         Int32     careerPointsRequiredToUnlock,
                         Boolean   isCopRank,
                         UInt32    indexInCareer )
        {
            // A null ID is not rejected and GetRankID returns it unchanged.
            m_RankID                      = rankID;
            m_CareerPointsRequiredToUnlock = careerPointsRequiredToUnlock;
            m_IsCopRank                   = isCopRank;
            m_IndexInCareer               = indexInCareer;
            // Every rank starts locked; only SetUnlocked changes this afterwards.
            m_Unlocked                    = false;
        }

        /// <summary>
        /// Returns the rank ID.
        /// </summary>
        public String GetRankID()
        {
            return m_RankID;
        }

        /// <summary>
        /// Return the number of career points required to unlock this rank.
        /// </summary>
        public Int32 GetCareerPointsRequiredToUnlock()
        {
            return m_CareerPointsRequiredToUnlock;
        }

        /// <summary>
        /// Return true if this rank is usable for the cop career, false otherwise.
        /// </summary>
        public Boolean IsCopRank() 
        {
            return m_IsCopRank;
        }

        /// <summary>
        /// Returns the index of the rank in the cop or racer career, depending on the state of IsCopRank.
        /// </summary>
        public UInt32 GetIndexInCareer()
        {
            return m_IndexInCareer;
        }

        /// <summary>
        /// Returns true if this rank is already unlocked, false otherwise.
        /// </summary>
        public Boolean IsUnlocked()
        {
            return m_Unlocked;
        }

        /// <summary>
        /// Sets the unlocked state of this rank.
        /// </summary>
        public void SetUnlocked( Boolean unlocked )
        {
            m_Unlocked = unlocked;
        }

        /// <summary>
        /// Resets the rank to its lock state.
        /// </summary>
        public void Reset()
        {
            // Only the unlock flag is cleared; ID, required points, career and index keep the
            // values given at construction, so a reset rank matches a newly created one.
            m_Unlocked = false;
        }
    }
}
