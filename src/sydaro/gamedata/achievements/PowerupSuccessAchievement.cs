/*
 * Counts the player's successful uses of one power-up and turns that count into achievement levels
 * that pay career points. OnEvent routes POWERUP_SUCCESS events to OnPowerupSuccess, which only
 * raises the live count. Commit compares the level at the last commit with the current level, adds
 * the reward of each level crossed to the career, notifies the owner, and stores the count under
 * "Count". Initialize and Reset reload the count from that stored data, so any increments since
 * the last Commit are dropped.
 */
using System;
using cynovik.serialization;
using cynovik.app;
using cynovik;
using sydaro.powerups;
using sydaro.GameEvent;
using sydaro.gamedata.AchievementID;
using sydaro.gamedata.CareerType;

namespace sydaro.gamedata.achievements
{
   /// <summary>
   /// Awarded when the player uses a specific power-up successfuly.
   /// </summary>
    public class PowerupSuccessAchievement : AchievementLogic
    {
        protected PowerUpID     m_Powerup;
        protected int           m_SuccessCount;
        /// <summary>
        /// Count as of the last Commit or Reset; Commit pays rewards only for the levels between
        /// this count and m_SuccessCount.
        /// </summary>
        protected int           m_PriorSuccessCount;
        /// <summary>
        /// Entry i is the success count needed for level i + 1, so the array length is the maximum
        /// level.
        /// </summary>
        protected readonly int[] m_Requirements;
        EventDispatch.DispathEventToTypeCallback OnPowerupSuccessDelegate;

        /// <summary>
        /// Attempt to create an achievement.
        /// </summary>
        public PowerupSuccessAchievement( PowerUpID         powerup,
                                          int[]             requirements,
                                          int[]             reward,
                                          Achievements      owner,
                                          CareerType.CareerType career,
                                          AchievementID.AchievementID id,
                                          string            idstring,
                                          int[]             wp7_APoints)
            : base(owner, career, id, idstring, reward, wp7_APoints)
        {
        	// Built once here and reused by every OnEvent dispatch.
        	OnPowerupSuccessDelegate = new EventDispatch.DispathEventToTypeCallback(OnPowerupSuccess);
            m_Powerup               = powerup;
            m_Requirements          = requirements;
        }

        public override void Initialize( cynovik.serialization.Object rootObject )
        {
            base.Initialize( rootObject );
            // Reset reads m_Data, so it runs after base.Initialize.
            Reset();
        }

        public override void Commit()
        {
            ProgressionManager progressionManager = Application.GetApplication().GetProgressionManager();

            int priorLevel = GetPrivateLevel( m_PriorSuccessCount );
            int level      = GetPrivateLevel( m_SuccessCount );

            if ( priorLevel != level )
            {
                // Adds the reward for each level crossed: with requirements {5,10,20}, a prior
                // count of 4 (level 0) and a count of 12 (level 2) add m_Reward[0] and then
                // m_Reward[1] to the career's points.
                for ( ; priorLevel != level; ++priorLevel )
                {
                    progressionManager.SetCareerPoints( progressionManager.GetCareerPoints(GetCareer()) + (UInt32)m_Reward[priorLevel], GetCareer() );
                }

                // The owner is told once per Commit, however many levels were crossed.
                m_Owner.AchievementReached( this );
            }

            // Moving the baseline after paying keeps the next Commit from rewarding the same
            // levels again.
            m_PriorSuccessCount = m_SuccessCount;
            m_Data.Set<int>("Count",m_SuccessCount);
        }

        public override void Reset()
        {
            m_SuccessCount = m_Data.Get<int>("Count",0);
            m_PriorSuccessCount = m_SuccessCount;
        }

        public override int GetLevel()
        {
            return GetPrivateLevel( m_SuccessCount );
        }

        public override int GetMaxLevel()
        {
            return m_Requirements.Length;
        }

        public override void SetFullAwarded()
        {
            // Sets both counts to the last threshold, so GetLevel reports the maximum level and
            // the next Commit pays nothing.
            m_PriorSuccessCount = m_SuccessCount = m_Requirements[m_Requirements.Length - 1];
        }

        public override bool OnEvent( Event event_ )
        {
            EventDispatch dispatch = new EventDispatch( event_ );
            dispatch.Dispatch<PowerupSuccessAchievement>( this, OnPowerupSuccessDelegate, GameEvent.GameEvent.POWERUP_SUCCESS);
            return (dispatch.GetResult());
        }

        public virtual bool OnPowerupSuccess( Event event_ )
        {
            PowerupSuccessEvent e = event_ as PowerupSuccessEvent;
            if ( e == null )
            {
                return false;
            }

            // Only uses by the player of the tracked power-up are counted; the method returns
            // false in every case.
            if ( e.m_FromPlayer == true && e.m_PowerUpID == m_Powerup )
            {
                ++m_SuccessCount;
            }
            return (false);
        }

        public override void SetSuccessCount(float newValue)
        {
            // The fraction is truncated, and any level change is paid only at the next Commit.
            m_SuccessCount = (int)newValue;
        }

        public override int GetRequirements( int level )
        {
            // Levels are 1-based: level 1 reads m_Requirements[0], and 0 or any level past the
            // maximum gives 0.
            if (level > 0 && level <= GetMaxLevel())
            {
                return m_Requirements[level - 1];
            }
            return 0;
        }

        protected int GetPrivateLevel( int successCount )
        {
            // Scans from the highest threshold down and returns the first one met: with {5,10,20},
            // a count of 12 fails 20 and meets 10, giving level 2, and a count below 5 gives level
            // 0.
            for ( int i = m_Requirements.Length - 1; i >= 0; --i )
            {
                if ( successCount >= m_Requirements[i] )
                {
                    return i + 1;
                }
            }

            return 0;
        }
    }
}
