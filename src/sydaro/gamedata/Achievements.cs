/*
 * Holds every achievement of both careers and routes game flow to them. The constructor registers
 * each achievement once per career it belongs to. StartEvent, UpdateEvent, OnEvent,
 * UpdateProgression and Commit forward only to those whose career matches the selected one, while
 * Reset and IncrementAllAchievementLevels touch all of them. Initialize creates or loads the
 * "Achievements" save object, then merges state reported by LiveProcessor. AchievementReached is
 * the callback through which an achievement reports progress: it records the ID once, awards the
 * platform achievement at max level and sends a level string through IPSP.
 */
using System;
using System.Collections.Generic;
using cynovik.serialization;
using cynovik.app;
using cynovik.ipsp;

using sydaro;
using sydaro.event_;
using sydaro.layers;


namespace sydaro.gamedata
{
	/// <summary>
	/// Implements IEventListener so StartEvent can register it with the player and receive gameplay
	/// events through OnEvent.
	/// </summary>
	public class Achievements : cynovik.IEventListener
	{
		public void AchievementReached(AchievementLogic logic)
		{
			// An ID is recorded only once until ClearAwardedAchievements, whichever career reports
			// it. Later reports for the same ID send nothing further.
			for (int i = 0; i < m_AwardedAchievements.Count; ++i)
			{
				if (m_AwardedAchievements[i] == logic.GetID())
					return;
			}

			m_AwardedAchievements.Add(logic.GetID());

			// The platform achievement is only awarded at the final level. Lower levels still
			// record the ID and send the data string below.
			if (logic.GetLevel() == logic.GetMaxLevel())
			{
				cynovik.app.LiveProcessor.AwardAchievement(logic.GetServerString());
			}

			// Four combined storage IDs are shortened before being sent, and any other storage ID
			// goes out unchanged. For example, level 2 of EVENT_INTERCEPTOR produces "Lv2
			// INTER_HOT".
			string achievementID = logic.GetStorageID();
			if (achievementID == "EVENT_INTERCEPTOR")
			{
				achievementID = "INTER_HOT";
			}
			else if (achievementID == "EVENT_CRACKDOWN_ELIMINATOR")
			{
				achievementID = "CRACK_ELIM";
			}
			else if (achievementID == "EVENT_APB_ROADRACE")
			{
				achievementID = "APB_RACE";
			}
			else if (achievementID == "EVENT_TIMEATTACK_SPEEDTRAP")
			{
				achievementID = "TIME_SPEED";
			}

			string achievementData = cynovik.Format_.Format("Lv{0} {1}", logic.GetLevel(), achievementID);
			cynovik.ipsp.IPSP.GetIPSP().QuaveBex(1092, 15, achievementData);
		}

		public List<sydaro.gamedata.AchievementID.AchievementID> GetAwardedAchievements()
		{
			// Returns the live list, not a copy, so callers see later additions and clears.
			return m_AwardedAchievements;
		}

		public void ClearAwardedAchievements()
		{
			m_AwardedAchievements.Clear();
		}

		public Achievements()
		{
			// Rating tiers are registered twice under the same ID, once per career, so lookups by
			// ID need the career to pick the right entry. TUTORIAL is likewise registered for both
			// careers with different arguments. The order of these calls is kept in
			// m_Achievements.
			AddAchievement(new sydaro.gamedata.achievements.StarAchievement(3, new int[] { 50000 }, this, sydaro.gamedata.CareerType.CareerType.CareerType_Cop, sydaro.gamedata.AchievementID.AchievementID.TIER1_RATING, "TIER1_RATING", 0, new int[] { 5 }));
			AddAchievement(new sydaro.gamedata.achievements.StarAchievement(3, new int[] { 50000 }, this, sydaro.gamedata.CareerType.CareerType.CareerType_Racer, sydaro.gamedata.AchievementID.AchievementID.TIER1_RATING, "TIER1_RATING", 0, new int[] { 5 }));
				
			AddAchievement(new sydaro.gamedata.achievements.StarAchievement(3, new int[] { 75000 }, this, sydaro.gamedata.CareerType.CareerType.CareerType_Cop, sydaro.gamedata.AchievementID.AchievementID.TIER2_RATING, "TIER2_RATING", 1, new int[] { 10 }));
			AddAchievement(new sydaro.gamedata.achievements.StarAchievement(3, new int[] { 75000 }, this, sydaro.gamedata.CareerType.CareerType.CareerType_Racer, sydaro.gamedata.AchievementID.AchievementID.TIER2_RATING, "TIER2_RATING", 1, new int[] { 10 }));
				
			AddAchievement(new sydaro.gamedata.achievements.StarAchievement(3, new int[] { 100000 }, this, sydaro.gamedata.CareerType.CareerType.CareerType_Cop, sydaro.gamedata.AchievementID.AchievementID.TIER3_RATING, "TIER3_RATING", 2, new int[] { 15 }));
			AddAchievement(new sydaro.gamedata.achievements.StarAchievement(3, new int[] { 100000 }, this, sydaro.gamedata.CareerType.CareerType.CareerType_Racer, sydaro.gamedata.AchievementID.AchievementID.TIER3_RATING, "TIER3_RATING", 2, new int[] { 15 }));
				
			AddAchievement(new sydaro.gamedata.achievements.StarAchievement(3, new int[] { 275000 }, this, sydaro.gamedata.CareerType.CareerType.CareerType_Cop, sydaro.gamedata.AchievementID.AchievementID.TIER4_RATING, "TIER4_RATING", 3, new int[] { 20 }));
			AddAchievement(new sydaro.gamedata.achievements.StarAchievement(3, new int[] { 275000 }, this, sydaro.gamedata.CareerType.CareerType.CareerType_Racer, sydaro.gamedata.AchievementID.AchievementID.TIER4_RATING, "TIER4_RATING", 3, new int[] { 20 }));

			AddAchievement(new sydaro.gamedata.achievements.NitrousAchievement(new float[] { 1000.0f }, new int[] { 10000 }, this, sydaro.gamedata.CareerType.CareerType.CareerType_Racer, sydaro.gamedata.AchievementID.AchievementID.NITROUS, "NITROUS", new int[] { 5 }));

			AddAchievement(new sydaro.gamedata.achievements.PowerupSuccessAchievement(sydaro.powerups.PowerUpID.SpikeStrip, new int[] { 50 }, new int[] { 10000 }, this, sydaro.gamedata.CareerType.CareerType.CareerType_Cop, sydaro.gamedata.AchievementID.AchievementID.SPIKESTRIP_OILSLICK, "SPIKESTRIP_OILSLICK", new int[] { 10 }));
			AddAchievement(new sydaro.gamedata.achievements.PowerupSuccessAchievement(sydaro.powerups.PowerUpID.Roadblock, new int[] { 100 }, new int[] { 50000 }, this, sydaro.gamedata.CareerType.CareerType.CareerType_Cop, sydaro.gamedata.AchievementID.AchievementID.ROADBLOCK_OVERDRIVE, "ROADBLOCK_OVERDRIVE", new int[] { 10 }));

			AddAchievement(new sydaro.gamedata.achievements.DriftAchievement(new float[] { 250.0f }, new int[] { 50000 }, this, sydaro.gamedata.CareerType.CareerType.CareerType_Racer, sydaro.gamedata.AchievementID.AchievementID.DRIFT, "DRIFT", new int[] { 10 }));
			
			AddAchievement(new sydaro.gamedata.achievements.ActionAchievement((int)ActionLogic.EVENTTYPE.NEARMISS, new int[] { 50 }, new int[] { 5000 }, this, sydaro.gamedata.CareerType.CareerType.CareerType_Racer, sydaro.gamedata.AchievementID.AchievementID.NEARMISS, "NEARMISS", new int[] { 10 }));
			AddAchievement(new sydaro.gamedata.achievements.ActionAchievement((int)ActionLogic.EVENTTYPE.NUDGE, new int[] { 200 }, new int[] { 10000 }, this, sydaro.gamedata.CareerType.CareerType.CareerType_Cop, sydaro.gamedata.AchievementID.AchievementID.NUDGE, "NUDGE", new int[] { 10 }));
			AddAchievement(new sydaro.gamedata.achievements.ActionAchievement((int)ActionLogic.EVENTTYPE.HANDBRAKE, new int[] { 10 }, new int[] { 5000 }, this, sydaro.gamedata.CareerType.CareerType.CareerType_Racer, sydaro.gamedata.AchievementID.AchievementID.HANDBRAKE, "HANDBRAKE", new int[] { 5 }));
			AddAchievement(new sydaro.gamedata.achievements.ActionAchievement((int)ActionLogic.EVENTTYPE.TUTORIALCOP, new int[] { 1 }, new int[] { 5000 }, this, sydaro.gamedata.CareerType.CareerType.CareerType_Cop, sydaro.gamedata.AchievementID.AchievementID.TUTORIAL, "TUTORIAL", new int[] { 1 }));
			AddAchievement(new sydaro.gamedata.achievements.ActionAchievement((int)ActionLogic.EVENTTYPE.TUTORIALRACER, new int[] { 100 }, new int[] { 50000 }, this, sydaro.gamedata.CareerType.CareerType.CareerType_Racer, sydaro.gamedata.AchievementID.AchievementID.TUTORIAL, "TUTORIAL", new int[] { 10 }));
			AddAchievement(new sydaro.gamedata.achievements.ActionAchievement((int)ActionLogic.EVENTTYPE.CLEANDRIVINGCOP, new int[] { 250 }, new int[] { 25000 }, this, sydaro.gamedata.CareerType.CareerType.CareerType_Cop, sydaro.gamedata.AchievementID.AchievementID.CLEANDRIVING, "CLEANDRIVING", new int[] { 13 }));
			
			AddAchievement(new sydaro.gamedata.achievements.DistanceAchievement(new double[] { 100000 }, new int[] { 5000 }, this, sydaro.gamedata.CareerType.CareerType.CareerType_Cop, sydaro.gamedata.AchievementID.AchievementID.DISTANCE, "DISTANCE", new int[] { 6 }));
			AddAchievement(new sydaro.gamedata.achievements.TopSpeedAchievement(new float[]{ 400.0f }, new int[] { 10000 }, this, sydaro.gamedata.CareerType.CareerType.CareerType_Racer, sydaro.gamedata.AchievementID.AchievementID.SPEED, "SPEED", new int[] { 10 }));
		}

		public void UpdateEvent(cynovik.Timestep timestep) 
		{
			// Only achievements of the selected career advance. The career is read on every call,
			// so switching career changes which set updates.
			sydaro.gamedata.CareerType.CareerType careerType = cynovik.app.Application.GetApplication().GetProgressionManager().GetSelectedCareer();
			for (int i = 0; i < m_Achievements.Count; ++i)
			{
				if (m_Achievements[i].GetCareer() == careerType)
					m_Achievements[i].UpdateEvent(timestep);
			}
		}

		public void UpdateProgression() 
		{
			sydaro.gamedata.CareerType.CareerType careerType = cynovik.app.Application.GetApplication().GetProgressionManager().GetSelectedCareer();
			for (int i = 0; i < m_Achievements.Count; ++i)
			{
				if (m_Achievements[i].GetCareer() == careerType)
					m_Achievements[i].UpdateProgression();
			}
		}

		public void StartEvent(EventLoaderTask loader) 
		{
			sydaro.gamedata.CareerType.CareerType careerType = cynovik.app.Application.GetApplication().GetProgressionManager().GetSelectedCareer();
			// The player must have this listener registered before its events reach OnEvent.
			loader.GetNFSScene().GetPlayer().AddEventListener(this);
			for (int i = 0; i < m_Achievements.Count; ++i)
			{
				if (m_Achievements[i].GetCareer() == careerType)
					m_Achievements[i].StartEvent(loader);
			}

		}


		public void Commit() 
		{
			sydaro.gamedata.CareerType.CareerType careerType = cynovik.app.Application.GetApplication().GetProgressionManager().GetSelectedCareer();
			for (int i = 0; i < m_Achievements.Count; ++i)
			{
				if (m_Achievements[i].GetCareer() == careerType)
					m_Achievements[i].Commit();
			}
			// Runs only after every matching achievement has committed.
			Application.GetApplication().GetProgressionManager().UpdateProgression();
		}

		public void Reset() 
		{
			// Unlike the forwarding methods above, this ignores the selected career and resets
			// both sets.
			for (int i = 0; i < m_Achievements.Count; ++i)
			{
				m_Achievements[i].Reset();
			}
		}

		public void Erase()
		{
			// Removes only the saved "Achievements" object from the database root; the in-memory
			// achievement objects are not touched here.
			Database db = Application.GetApplication().GetSaveGame().GetDatabase();

			cynovik.serialization.Object root = db.GetRoot();
			cynovik.serialization.Object obj = root.GetObject("Achievements");
			if (obj.IsValid())
			{
				root.Unset("Achievements");
			}

		}

		public void Initialize()
		{
			Database db = Application.GetApplication().GetSaveGame().GetDatabase();

			cynovik.serialization.Object root = db.GetRoot();
			cynovik.serialization.Object achievementsRoot = root.GetObject("Achievements");

			// A missing object is created with empty "Cop" and "Racer" children before any
			// achievement initializes from it.
			if (!achievementsRoot.IsValid())
			{
				achievementsRoot = db.CreateObject();
				root.Set("Achievements", achievementsRoot);
				achievementsRoot.Set("Cop", db.CreateObject());
				achievementsRoot.Set("Racer", db.CreateObject());
			}

			for (int i = 0; i < m_Achievements.Count; ++i)
			{
				m_Achievements[i].Initialize(achievementsRoot);
			}


			


			// Server state is merged after local data has been read, so an achievement reported as
			// earned is marked fully awarded and committed. Entries are matched by key through
			// FindAchievement(string), and keys with no match are skipped.
			if (LiveProcessor.m_Achievements != null && (LiveProcessor.m_Achievements.Count > 0))
			{
				
				foreach (Microsoft.Xna.Framework.GamerServices.Achievement achievement in LiveProcessor.m_Achievements)
				{
					AchievementLogic ac = FindAchievement(achievement.Key);

					if (ac != null)
					{
						ac.SetWP7_AvievementPointsFromServer(achievement.GamerScore);

						if (achievement.IsEarned)
						{
							ac.SetFullAwarded();
						}
						ac.Commit();
					}

				}
				
			}

			
		}

		public virtual bool OnEvent(cynovik.Event event_)
		{

			bool eventHandled = false;
			// Events are processed only during a race, except the cop tutorial event type, which
			// is accepted at any time.
			if (cynovik.app.Application.GetApplication().GetRaceLayer().GetRaceComponent().IsInRace() 
				||  event_.GetType() == (int)ActionLogic.EVENTTYPE.TUTORIALCOP)
			{
				// The |= operator evaluates every call, so each matching achievement sees the
				// event even after another has handled it. The result is true if any of them
				// handled it.
				sydaro.gamedata.CareerType.CareerType careerType = cynovik.app.Application.GetApplication().GetProgressionManager().GetSelectedCareer();
				for (int i = 0; i < m_Achievements.Count; ++i)
				{
					if (m_Achievements[i].GetCareer() == careerType)
						eventHandled |= m_Achievements[i].OnEvent(event_);
				}
			}
			return eventHandled;
		}

		public void IncrementAllAchievementLevels()
		{
			foreach (AchievementLogic logic in m_Achievements)
			{
				// Raises achievements of both careers.
				logic.GrantLevel();
			}
		}

		public float GetAchievementRequirement(AchievementID.AchievementID id, int level, sydaro.gamedata.CareerType.CareerType careerType)
		{
			// The first entry with that ID and career answers, and with no match the requirement
			// is 0. GetAchievementReward and GetWP7_AvievementPoints follow the same rule.
			foreach (AchievementLogic logic in m_Achievements)
			{
				if (logic.GetID() == id && logic.GetCareer() == careerType)
				{
					return logic.GetRequirements(level);
				}
			}

			return 0.0f;
		}

		public int GetAchievementReward(AchievementID.AchievementID id, int level, sydaro.gamedata.CareerType.CareerType careerType)
		{
			foreach (AchievementLogic logic in m_Achievements)
			{
				if (logic.GetID() == id && logic.GetCareer() == careerType)
				{
					return logic.GetReward(level);
				}
			}

			return 0;
		}

		public int GetWP7_AvievementPoints(AchievementID.AchievementID id, int level, sydaro.gamedata.CareerType.CareerType careerType)
		{
			foreach (AchievementLogic logic in m_Achievements)
			{
				if (logic.GetID() == id && logic.GetCareer() == careerType)
				{
					return logic.GetWP7_AvievementPoints(level);
				}
			}

			return 0;
		}

		public int GetAchievementLevel(AchievementID.AchievementID id, sydaro.gamedata.CareerType.CareerType career)
		{
			AchievementLogic achievement = FindAchievement(id, career);

			return achievement.GetLevel();
		}

		public int GetMaxAchievementLevel(AchievementID.AchievementID id, sydaro.gamedata.CareerType.CareerType career)
		{
			AchievementLogic achievement = FindAchievement(id, career);

			return achievement.GetMaxLevel();
		}

		public int CalculateAwardedWP7Points(sydaro.gamedata.CareerType.CareerType careerType)
		{
			int totalScore = 0;

			

			foreach (AchievementLogic logic in m_Achievements)
			{
				if (logic.GetCareer() == careerType)
				{
					// Only achievements at their maximum level count here, while
					// CalculateAllWP7Points adds every achievement of the career regardless of
					// level.
					if (logic.GetLevel() == logic.GetMaxLevel())
					{
						totalScore += logic.GetWP7_AvievementPoints();
					}
				}
					

					
				}

			return totalScore;
			
		}

		public int CalculateAllWP7Points(sydaro.gamedata.CareerType.CareerType careerType)
		{
			int totalScore = 0;



			foreach (AchievementLogic logic in m_Achievements)
			{
				if (logic.GetCareer() == careerType)
				{
						totalScore += logic.GetWP7_AvievementPoints();
				}

			}

			return totalScore;

		}

        public sydaro.gamedata.CareerType.CareerType CheckAllAchievementsComplete()
		{
            // Starts with all career bits set and clears the career bits of each achievement below
            // its max level. A career's bits therefore survive only when none of its achievements
            // is unfinished.
            sydaro.gamedata.CareerType.CareerType AllAchievementsComplete = sydaro.gamedata.CareerType.CareerType.CareerType_ALL;

			foreach (AchievementLogic logic in m_Achievements)
			{
				if ( logic.GetLevel() < logic.GetMaxLevel() )
				{
					AllAchievementsComplete = ( AllAchievementsComplete & ~logic.GetCareer() );
				}
			}

			return AllAchievementsComplete;
		}

		/// <summary>
		/// Returns the first achievement matching both ID and career, or null when none does.
		/// </summary>
		public AchievementLogic FindAchievement(AchievementID.AchievementID id, sydaro.gamedata.CareerType.CareerType career)
		{
			for (int i = 0; i < m_Achievements.Count; ++i)
			{
				if ((m_Achievements[i].GetID() == id) && (m_Achievements[i].GetCareer() == career))
				{
					return m_Achievements[i];
				}
			}

			return null;
		}

		public AchievementLogic FindAchievement(string id)
		{
			for (int i = 0; i < m_Achievements.Count; ++i)
			{
				// Matches on the server string and ignores career, so the first registered match
				// wins.
				if ( (id == m_Achievements[i].GetServerString()) )
				{
					return m_Achievements[i];
				}
			}

			return null;
		}

		private void AddAchievement(AchievementLogic logic)
		{
			m_Achievements.Add(logic);
		}

		/// <summary>
		/// Kept in constructor registration order, and every lookup here returns the first match in
		/// this order.
		/// </summary>
		private List<AchievementLogic> m_Achievements = new List<AchievementLogic>();
		/// <summary>
		/// IDs reported through AchievementReached since the last clear.
		/// </summary>
		private List<sydaro.gamedata.AchievementID.AchievementID> m_AwardedAchievements = new List<sydaro.gamedata.AchievementID.AchievementID>();
	}
}
