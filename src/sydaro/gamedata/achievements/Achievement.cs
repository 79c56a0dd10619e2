/*
 * Defines two kinds of achievement progress. EventTypeRatingAchievement scores a single level from
 * the medal of a race completion. FloatingPointAchievementInt maps an integer value onto tiered
 * levels through the thresholds in m_Requirements, and BountyAchievement feeds that value from
 * career points. Each keeps a committed value and a pending one: events or progression change the
 * pending value, and Commit pays m_Reward career points for every level crossed, tells the owner
 * and saves to m_Data. Reset reloads the saved value, so uncommitted progress is dropped.
 */
using System;
using cynovik;
using cynovik.serialization;
using sydaro.GameEvent;
using sydaro.gamedata.CareerType;
using sydaro.event_;


namespace sydaro.gamedata.achievements
	{
		public class EventTypeRatingAchievement: AchievementLogic
		{
			protected GameEvent.GameEvent EventTypeEvent;
			/// <summary>
			/// Pending level; m_PriorBestRating holds the last committed one.
			/// </summary>
			protected int m_BestRating;
 			protected int  m_PriorBestRating;
			
			protected int m_NumStarsToAchieve;
		
		private EventDispatch.DispathEventToTypeCallback OnEventWonDelegate;
	
		public EventTypeRatingAchievement(int numStarsToAchieve, GameEvent.GameEvent event_, int[] reward, Achievements owner, CareerType.CareerType career, AchievementID.AchievementID id, string idstring, int[] wp7_APoints) 
			: base(owner, career, id, idstring, reward, wp7_APoints)
		{
			m_NumStarsToAchieve = numStarsToAchieve;
			OnEventWonDelegate = OnEventWon;
			EventTypeEvent = event_;
		}
		
		public override void Initialize(cynovik.serialization.Object rootObject)
		{
			base.Initialize(rootObject);
			
			Reset();
		}
		
		public override void Commit()
		{
			ProgressionManager progressionManager = cynovik.app.Application.GetApplication().GetProgressionManager();
			// Pays m_Reward[i] for each level from the committed rating up to the new one, so
			// going from 0 to 1 adds m_Reward[0] once.
			if( m_PriorBestRating != m_BestRating )
			{
				while(m_PriorBestRating != m_BestRating)
				{
					progressionManager.SetCareerPoints((uint)(progressionManager.GetCareerPoints(GetCareer())+m_Reward[m_PriorBestRating]), this.GetCareer());
					m_PriorBestRating++;
				}
				m_Owner.AchievementReached(this);
			}
			m_PriorBestRating = m_BestRating;
			m_Data.Set("BestRating", m_BestRating);
		}

		public int GeNumStarsToAchieve()
		{
			return m_NumStarsToAchieve;
		}
		
		public override void Reset()
		{
			// Reloads the saved rating, discarding any level reached since the last Commit.
			m_BestRating = m_Data.Get("BestRating", 0);
			m_PriorBestRating = m_BestRating;
		}

		public override int GetLevel ()
		{
			return m_BestRating;
		}
		

	    public override bool OnEvent(cynovik.Event event_)
	    {
	        cynovik.EventDispatch dispatch = new cynovik.EventDispatch(event_);
			dispatch.Dispatch(this, OnEventWonDelegate, this.EventTypeEvent);
	        return dispatch.GetResult();
	    }
	    
		public override int GetMaxLevel()
		{
			// cop/racer/time
			return m_Reward.Length;
		}
		
		
		public override void SetFullAwarded()
		{
			// Setting both values equal leaves a later Commit nothing to pay.
			m_BestRating = m_PriorBestRating = m_Reward.Length;
		}

		public virtual bool OnEventWon(cynovik.Event ev)
		{
			event_.RaceCompletionEvent raceCompletionEvent = ev as event_.RaceCompletionEvent;

			if(raceCompletionEvent == null)
			{
				return false;
			}

		        // newBest is only ever 0 or 1. Gold always counts, silver counts when at most 2
		        // stars are required, and bronze counts only when 1 is required; with 2 required,
		        // silver scores 1 and bronze scores 0.
		        int newBest = 0;
	        switch (raceCompletionEvent.m_Rating)
	        {
			case event_.Rating.Rating.GOLD:
				newBest = 1;
				break;
			case event_.Rating.Rating.SILVER:
				if (m_NumStarsToAchieve <= 2)
				{
					newBest = 1;
				}
				break;
			case event_.Rating.Rating.BRONZE:
				if (m_NumStarsToAchieve == 1)
				{
					newBest = 1;
				}
				break;
			case event_.Rating.Rating.UNRATED:
				break;
	        }

	        // A result never lowers the rating, and the rating never drops below the committed
	        // value.
	        if (newBest > m_BestRating)
	        {
				m_BestRating = newBest;
	        	if(m_BestRating < m_PriorBestRating)
	        	{
	        		m_BestRating = m_PriorBestRating;
	        	}
	        }

	        // The handler returns false on every path.
	        return false;
	    }
	    
		public override void SetSuccessCount(float newValue)
		{
			m_BestRating = (int)newValue;
		}

	    public override int GetRequirements(int level)
	    {
	    	// Within range, the requirement for a level is the level number itself; beyond the
	    	// maximum it is 0.
	    	if(level<=GetMaxLevel())
	    		return level;
	    		
	    	return 0;
	    }
	}
	
    public class FloatingPointAchievementInt : AchievementLogic
    {
    	protected int m_PriorValue;
        protected int m_Value;
        
        /// <summary>
        /// Thresholds are indexed by level minus one and need at least m_Reward.Length entries.
        /// </summary>
        protected readonly int[] m_Requirements;
	    protected sydaro.powerups.PowerUpManager m_Manager;
	    protected sydaro.car.RaycastDriver m_Driver;
	    protected event_.RaceComponent m_RaceComponent;

        public FloatingPointAchievementInt(int[] requirements, int[] reward, Achievements owner, CareerType.CareerType career, AchievementID.AchievementID id, string idstring, int[] wp7_APoints) 
            : base(owner, career, id, idstring, reward, wp7_APoints)
        {
			m_Requirements = requirements;
		}

	    public override int GetMaxLevel()
	    {
	        return m_Reward.Length;
	    }

	    public override void SetFullAwarded()
	    {
	        // The last threshold puts the value exactly at the top level, and matching prior and
	        // current values leave Commit nothing to pay.
	        m_PriorValue = m_Value = m_Requirements[m_Reward.Length - 1];
	    }

		public override void Initialize(cynovik.serialization.Object rootObject)
		{
			base.Initialize(rootObject);

			Reset();
		}

		public override void Commit()
		{
			ProgressionManager progressionManager = cynovik.app.Application.GetApplication().GetProgressionManager();
			// Levels crossed between the committed value and the current one are paid one reward
			// each: going from level 0 to level 2 adds m_Reward[0] and m_Reward[1].
			int prior = GetPrivateLevel(m_PriorValue);
			int cur = GetPrivateLevel(m_Value);
			
			if( prior != cur )
			{
				while ( prior != cur )
				{
					progressionManager.SetCareerPoints((uint)(progressionManager.GetCareerPoints(GetCareer())+m_Reward[prior]), this.GetCareer());
					prior++;
				}
				m_Owner.AchievementReached(this);
			}
			m_PriorValue = m_Value;
			m_Data.Set("Value", m_Value);
		}

		public override void Reset()
		{
			m_Value = m_Data.Get("Value", 0);
			m_PriorValue = m_Value;
		}

		public override int GetLevel()
		{
			return GetPrivateLevel(m_Value);
		}

		protected int GetPrivateLevel(int value)
		{
		    // Scans from the highest level down and returns the first level whose threshold the
		    // value meets. With thresholds {100, 500, 1000}, a value of 600 gives level 2 and a
		    // value of 50 gives 0.
		    for (int i = m_Reward.Length - 1; i >= 0; i--)
	        {
	            if (value >= m_Requirements[i])
	            {
					return i+1;
	            }
	        }
			return 0;
		}

	    public override void StartEvent(EventLoaderTask loader)
	    {
		    // Caches the player's power-up manager, driver and race component from the loader's
		    // scene when an event starts.
		    m_Manager = loader.GetNFSScene().GetPlayer().GetPowerUpManager();
		    m_Driver = loader.GetNFSScene().GetPlayer();
		    m_RaceComponent = loader.GetRaceComponent();
	    }
	    
	    
	    public override void SetSuccessCount(float newValue)
	    {
	        m_Value = (int)newValue;
	    }

	    public override int GetRequirements(int level)
	    {
	        // Levels are 1-based: 0, or anything above the maximum, gives 0.
	        if (level > 0 && level <= GetMaxLevel())
	        {
	            return m_Requirements[level - 1];
	        }
	        return 0;
	    }
    }
        
    public class BountyAchievement : FloatingPointAchievementInt
    {
        public BountyAchievement(int[] requirements, int[] reward, Achievements owner, CareerType.CareerType career, AchievementID.AchievementID id, string idstring, int[] wp7_APoints) 
            : base(requirements, reward, owner, career, id, idstring, wp7_APoints)
        {
        }

	    public override void UpdateProgression()
	    {
	        ProgressionManager progressionManager = cynovik.app.Application.GetApplication().GetProgressionManager();
	        // The value is the career's current points cast to int, so rewards paid by any Commit
	        // also raise it on the next update.
	        m_Value = (int)progressionManager.GetCareerPoints(this.GetCareer());
	        base.UpdateProgression();
	    }

        public override void GrantLevel()
        {
        	ProgressionManager progressionManager = cynovik.app.Application.GetApplication().GetProgressionManager();

            // Tops up career points to exactly the next level's threshold when they fall short. At
            // level 1 with a next threshold of 500 and 320 points, points become 500; at the
            // maximum level nothing changes.
            if (GetLevel() < GetMaxLevel() && progressionManager.GetCareerPoints(GetCareer()) < GetRequirements(GetLevel() + 1))
            {
				progressionManager.SetCareerPoints((uint)(GetRequirements(GetLevel() + 1)), this.GetCareer());
            }
        }
    }
}	
