/*
 * Tracks which career tiers are unlocked. LoadProgression must run first: it builds a TierInfo for
 * each tier description, keyed by tier ID, with an unlock index counted separately for cop and
 * racer tiers. Each tier's previous-tier link is the entry just before it in the description list.
 * InitProgression sets unlock flags silently. UpdateProgression unlocks tiers that now qualify and
 * queues an UnlockInfo for each. Both forward every tier to the progression manager. Tier lookups
 * index the dictionary directly, so an unknown ID throws KeyNotFoundException.
 */
using System;
using System.Collections.Generic;
using sydaro.gamedata;
using sydaro.gamedata.ProgressionType;
using sydaro.event_.description;
using cynovik.app;


namespace sydaro.gamedata
{
	public class TierProgression : Progression
	{
	 
          
		public TierProgression()
			: this(sydaro.gamedata.ProgressionType.ProgressionType.ProgressionType_Tier)
		{
		}
		/// <summary>
		/// Keyed by tier ID; a second description with the same ID replaces the first during
		/// loading.
		/// </summary>
		private Dictionary<string, TierInfo> m_TierInfos = new Dictionary<string, TierInfo>();
		/// <summary>
		/// An empty string means no selection; GetSelectedTierID then falls back to the career's
		/// starting tier.
		/// </summary>
		private string m_SelectedCopTierID = "";
		private string m_SelectedRacerTierID = "";
		public TierProgression(sydaro.gamedata.ProgressionType.ProgressionType type) : 
			base(type)
		{
		}
		public override void LoadProgression()
		{
			System.Collections.Generic.List<TierDescriptionComponent> tierDescriptions = new System.Collections.Generic.List<TierDescriptionComponent>();
			cynovik.app.Application.GetApplication().GetGameDescription().GetTierDescriptions(tierDescriptions, CareerType.CareerType.CareerType_ALL);
			uint numCopTiers = 0, numRacerTiers = 0;

			for (int i = 0; i < tierDescriptions.Count; i++)
			{
				TierDescriptionComponent tierDesc = tierDescriptions[i];

				string tierID = tierDesc.GetTierID();
				string parentCareerID = tierDesc.GetParentCareer().GetCareerID();
				bool isCopTier = tierDesc.IsCopTier();

				int eventsCompletedRequired = tierDesc.GetEventsRequiredToUnlock();
				sydaro.event_.Rating.Rating ratingRequired = tierDesc.GetRatingRequiredToUnlock();
				string rankRequiredID = tierDesc.GetRankRequiredToUnlockID();

				// Post-increment numbers each career's tiers from 0 in list order. Example:
				// racerA, copA, racerB get 0, 0 and 1.
				uint tierUnlockIndex = 0;
				if (isCopTier)
				{
					tierUnlockIndex = numCopTiers++;
				}
				else
				{
					tierUnlockIndex = numRacerTiers++;
				}

				string tierBeforeID = "";
				// The first tier of each career gets an empty previous ID, so CheckUnlocked skips
				// its events test. Other tiers link to the entry just before them in the list. In
				// the example above, that makes racerB's previous tier copA.
				if (tierUnlockIndex > 0 && i > 0)
				{
					tierBeforeID = tierDescriptions[i - 1].GetTierID();
				}

				TierInfo tierInfo = new TierInfo(tierID, tierBeforeID, parentCareerID, isCopTier, tierUnlockIndex, eventsCompletedRequired, ratingRequired, rankRequiredID);
				m_TierInfos[tierID] = tierInfo;
			}
		}

		public override void InitProgression()
		{
			// Initially set unlocked based on event completion
			Dictionary<string, TierInfo>.ValueCollection tierInfos = m_TierInfos.Values;
			foreach (TierInfo tierInfo in tierInfos)
			{
				// Sets the flag both ways from the rules and queues no unlock notices, unlike
				// UpdateProgression.
				tierInfo.SetUnlocked(CheckUnlocked(tierInfo));
				cynovik.app.Application.GetApplication().GetProgressionManager().InitEventProgressionInTier(tierInfo.GetTierID());
			}
		}
		public override void UpdateProgression()
		{
			Dictionary<string, TierInfo>.ValueCollection tierInfos = m_TierInfos.Values;
			foreach (TierInfo tierInfo in tierInfos)
			{
				bool currentlyUnlocked = tierInfo.IsUnlocked();
				bool nowUnlocked = CheckUnlocked(tierInfo);
				// Only moves tiers from locked to unlocked; a tier that no longer qualifies stays
				// unlocked.
				if (!currentlyUnlocked)
				{
					if (nowUnlocked)
					{
						SetUnlocked(tierInfo, nowUnlocked);

						UnlockInfo unlock = new UnlockInfo(tierInfo.GetTierID(), sydaro.gamedata.ProgressionType.ProgressionType.ProgressionType_Tier);
						this.AddNewUnlock(unlock);
					}
				}
				// Runs for every tier on every update, whether or not the tier changed.
				cynovik.app.Application.GetApplication().GetProgressionManager().UpdateEventProgressionInTier(tierInfo.GetTierID());
			}
		}
		public override void ResetProgression()
		{
			Dictionary<string, TierInfo>.ValueCollection tierInfos = m_TierInfos.Values;
			foreach (TierInfo tierInfo in tierInfos)
			{
				tierInfo.Reset();
			}
			// After a reset the selections point at the starting tiers rather than being empty.
			m_SelectedCopTierID = cynovik.app.Application.GetApplication().GetGameDescription().GetStartingTierID(CareerType.CareerType.CareerType_Cop);
			m_SelectedRacerTierID = cynovik.app.Application.GetApplication().GetGameDescription().GetStartingTierID(CareerType.CareerType.CareerType_Racer);
		}

		public bool IsTierUnlocked(string tierID)
		{
			TierInfo tierInfo = GetTierInfo(tierID);
			return tierInfo.IsUnlocked();
		}

		public void SetTierUnlocked(string tierID, bool unlocked)
		{
			TierInfo tierInfo = GetTierInfo(tierID);
			SetUnlocked(tierInfo, unlocked);
		}

		public bool IsFirstTierInCareer(string tierID)
		{
			TierInfo tierInfo = GetTierInfo(tierID);
			return tierInfo.IsFirstTierInCareer();
		}

		public string GetPreviousTier(string tierID)
		{
			TierInfo tierInfo = GetTierInfo(tierID);
			return tierInfo.GetPreviousTierID();
		}

		/// <summary>
		/// An event counts when its stored rating compares at or below ratingRequired. Tiers with
		/// no races return 0.
		/// </summary>
		public int GetNumberOfEventsCompletedInTier(string tierID, sydaro.event_.Rating.Rating ratingRequired)
		{
			int nComplete = 0;
			sydaro.gamedata.TierDescriptionComponent tierDesc = cynovik.app.Application.GetApplication().GetGameDescription().GetTierDescription(tierID);
			foreach (sydaro.event_.description.RaceDescriptionComponent raceDescription in tierDesc.GetRaceDescriptions())
			{
                if (cynovik.app.Application.GetApplication().GetProgressionManager().GetEventRating(raceDescription.GetRaceID()) <= ratingRequired)
				{
					nComplete++;
				}
			}
			return nComplete;
		}

		/// <summary>
		/// A locked tier reports 0 without asking about its events.
		/// </summary>
		public int GetNumberOfEventsUnlockedInTier(string tierID)
		{
			int nUnlock = 0;
			if (IsTierUnlocked(tierID))
			{
				sydaro.gamedata.TierDescriptionComponent tierDesc = cynovik.app.Application.GetApplication().GetGameDescription().GetTierDescription(tierID);
				foreach (sydaro.event_.description.RaceDescriptionComponent raceDescription in tierDesc.GetRaceDescriptions())
				{
                    if (cynovik.app.Application.GetApplication().GetProgressionManager().IsEventUnlocked(raceDescription.GetRaceID()))
					{
						nUnlock++;
					}
				}
			}
			return nUnlock;
		}

		public string GetSelectedTierID(sydaro.gamedata.CareerType.CareerType careerType)
		{
			string tierID = "";
			if (careerType == sydaro.gamedata.CareerType.CareerType.CareerType_Cop)
			{
				tierID = m_SelectedCopTierID;
			}
			else if (careerType == sydaro.gamedata.CareerType.CareerType.CareerType_Racer)
			{
				tierID = m_SelectedRacerTierID;
			}

			// Career types other than cop and racer leave tierID empty and so also get the
			// starting tier.
			if (tierID == "")
			{
				tierID = cynovik.app.Application.GetApplication().GetGameDescription().GetStartingTierID(careerType);
			}

			return tierID;
		}

		/// <summary>
		/// Career types other than cop and racer are ignored.
		/// </summary>
		public void SetSelectedTierID(string tierID, sydaro.gamedata.CareerType.CareerType careerType)
		{
			if (careerType == sydaro.gamedata.CareerType.CareerType.CareerType_Cop)
			{
				m_SelectedCopTierID = tierID;
			}
			else if (careerType == sydaro.gamedata.CareerType.CareerType.CareerType_Racer)
			{
				m_SelectedRacerTierID = tierID;
			}
		}

		public int GetTierIndexInCareer(string tierID)
		{
			return (int)this.GetTierInfo(tierID).GetIndexInCareer();
		}

		/// <summary>
		/// Returns the highest unlock index among unlocked tiers of one career. It returns 0 both
		/// when only the first tier is unlocked and when none is.
		/// </summary>
		public uint GetMaxTierUnlockIndex(sydaro.gamedata.CareerType.CareerType career)
		{
			uint maxUnlock = 0;
			bool cop = (career == sydaro.gamedata.CareerType.CareerType.CareerType_Cop);
			foreach (TierInfo tierInfo in m_TierInfos.Values)
			{
				if (tierInfo.IsUnlocked() && tierInfo.IsCopTier() == cop)
				{
					maxUnlock = Math.Max(maxUnlock, tierInfo.GetIndexInCareer());
				}
			}
			return maxUnlock;
		}

		/// <summary>
		/// Starts unlocked and ANDs in each configured requirement. A tier with no previous tier,
		/// zero required events and no rank requirement always passes. Example: 3 events required
		/// and 2 completed at the required rating in the previous tier leaves it locked.
		/// </summary>
		private bool CheckUnlocked(TierInfo tierInfo)
		{
			// Obtain number of events completed
			bool unlocked = true;
			string prevTierID = tierInfo.GetPreviousTierID();
			if (prevTierID != "" && tierInfo.GetEventsCompletedRequiredToUnlock() != 0)
			{
				int numCompleted = GetNumberOfEventsCompletedInTier(prevTierID, tierInfo.GetRatingRequiredToUnlock());
				int required = tierInfo.GetEventsCompletedRequiredToUnlock();
				bool unlockedEvent = numCompleted >= required;
				unlocked &= unlockedEvent;
			}

			// Obtain rank unlocked
			if (tierInfo.GetRankRequiredToUnlockID().Length > 0)
			{
				bool unlockedRank = cynovik.app.Application.GetApplication().GetProgressionManager().IsRankUnlocked(tierInfo.GetRankRequiredToUnlockID());
				unlocked &= unlockedRank;
			}

			return unlocked;
		}
		private void SetUnlocked(TierInfo tierInfo, bool unlocked)
		{
			tierInfo.SetUnlocked(unlocked);
		}
		private TierInfo GetTierInfo(string tierID)
		{
			// The dictionary indexer throws KeyNotFoundException for an ID that was not loaded, so
			// every public lookup relies on LoadProgression having run.
			TierInfo tierInfo = m_TierInfos[tierID];
			return tierInfo;
		}
	};
}
