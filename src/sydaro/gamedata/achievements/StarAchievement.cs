/*
 * Tracks a one-level achievement that is earned when every race in one career tier is rated well
 * enough for the required number of stars. UpdateProgression recomputes the awarded level from the
 * progression manager and never lets it drop below the level already held. Commit then pays career
 * points for each newly gained level, notifies the owner and stores the level in m_Data. Reset
 * reloads the stored level and sets the prior level to match, so no points are paid until
 * progression rises again.
 */
using cynovik;
using cynovik.app;
using cynovik.serialization;
using sydaro.gamedata;

namespace sydaro.gamedata.achievements
{
    public class StarAchievement : AchievementLogic
    {
        public StarAchievement(int numStarsToAchieve, int[] bounty, Achievements owner, sydaro.gamedata.CareerType.CareerType career, sydaro.gamedata.AchievementID.AchievementID id, string idstring, uint tierIndex, int[] wp7_APoints)
          : base(owner, career, id, idstring, bounty, wp7_APoints)
        {
            m_NumStarsToAchieve = numStarsToAchieve;
            // Position in the career's list of tier IDs; UpdateProgression uses it to choose which
            // tier's races are checked.
            m_TierIndex = tierIndex;
        }

        public override void Initialize(cynovik.serialization.Object rootObject)
        {
            base.Initialize(rootObject);
            // Reset reads m_Data, so it runs after the base initialization.
            Reset();
        }

        public override void Commit()
        {
            ProgressionManager pm = Application.GetApplication().GetProgressionManager();
           
            // Points are paid only when the level rose; otherwise the unchanged level is still
            // written back.
            if (m_PriorLevel < m_AwardedLevel)
            {
                // apply XP for all of the level we went up
                while (m_PriorLevel != m_AwardedLevel)
                {
                    // Each step pays the reward of the level being left, so a rise from 0 to 1
                    // adds m_Reward[0] to the career's current points.
                    pm.SetCareerPoints((uint)(pm.GetCareerPoints(GetCareer())+ m_Reward[m_PriorLevel]), GetCareer());
                    m_PriorLevel++;
                }

                // The owner is notified once per Commit, however many levels were gained.
                m_Owner.AchievementReached(this);
            }
            m_Data.Set("AwardedLevel", m_AwardedLevel);
        }
            
        public override void Reset()
        {
            m_AwardedLevel = m_Data.Get("AwardedLevel", 0);
            // With prior equal to awarded, a Commit straight after Reset adds no points.
            m_PriorLevel = m_AwardedLevel;
        }

        public int GeNumStarsToAchieve()
        {
            return m_NumStarsToAchieve;
        }

        public override int GetLevel()
        {
            return m_AwardedLevel;
        }

        public override int GetMaxLevel()
        {
            // There is one level per entry in the reward array.
            return m_Reward.Length;
        }

        public override void SetFullAwarded()
        {
            // Both levels are set together, so a later Commit stores the full level but pays no
            // points.
            m_PriorLevel = m_AwardedLevel = m_Reward.Length;
        }
            
        public override void UpdateProgression()
        {
            GameDescriptionComponent gameDesc = Application.GetApplication().GetGameDescription();
            ProgressionManager pm = Application.GetApplication().GetProgressionManager();

            CareerDescriptionComponent careerDesc = gameDesc.GetCareerDescription(GetCareer());
            // m_TierIndex picks a tier ID by position, and that ID then selects the tier
            // description.
            TierDescriptionComponent tier = careerDesc.GetTierDescription(careerDesc.GetTierIDs()[(int)m_TierIndex]);

            System.Collections.Generic.List<string> raceIDs = tier.GetRaceIDs();

            // The loop starts at GOLD and keeps the largest enum value, so larger values count as
            // worse ratings; a tier with no races stays at GOLD and earns level 1.
            sydaro.event_.Rating.Rating worst_rating = sydaro.event_.Rating.Rating.GOLD;
            foreach (string raceID in raceIDs)
            {
                worst_rating = (sydaro.event_.Rating.Rating)System.Math.Max((int)worst_rating, (int)pm.GetEventRating(raceID));
            }

            // Three stars need every race at GOLD, two accept SILVER and one accepts BRONZE. For
            // example, a worst rating of SILVER gives level 1 when m_NumStarsToAchieve is 2, but
            // leaves the level unchanged when it is 3. Any other rating also leaves the level
            // unchanged.
            switch (worst_rating)
            {
                case sydaro.event_.Rating.Rating.GOLD:
                    m_AwardedLevel = 1;
                    break;
                case sydaro.event_.Rating.Rating.SILVER:
                    if (m_NumStarsToAchieve <= 2)
                        m_AwardedLevel = 1;
                    break;
                case sydaro.event_.Rating.Rating.BRONZE:
                    if (m_NumStarsToAchieve == 1)
                        m_AwardedLevel = 1;
                    break;
                case sydaro.event_.Rating.Rating.UNRATED:
                    m_AwardedLevel = 0;
                    break;
            }

            // Keep what has already been awarded - can't lose them!  Only gain...
            if (m_AwardedLevel < m_PriorLevel)
            {
                m_AwardedLevel = m_PriorLevel;
            }
        }

        public override void SetSuccessCount(float newValue)
        {
            // The cast truncates, so 1.9 gives level 1; this skips both the rating check and the
            // rule that stops a level being lost.
            m_AwardedLevel = (int)newValue;
        }

        public override int GetRequirements(int level)
        {
            // With a maximum of 1, level 1 requires 1 and any higher level returns 0.
            return level <= GetMaxLevel() ? level : 0;
        }

        protected uint m_TierIndex;
        /// <summary>
        /// Level held at the last Reset or Commit; Commit pays for each level from here up to
        /// m_AwardedLevel.
        /// </summary>
        protected int m_PriorLevel;
        protected int m_AwardedLevel;
        protected int m_NumStarsToAchieve;
    }
}
