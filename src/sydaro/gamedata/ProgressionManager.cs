using System;
using System.Collections.Generic;
using sydaro.event_;
using sydaro.event_.Rating;
using EventResultType = sydaro.event_.EventResultType;

namespace sydaro.gamedata
{
  /// <summary>
  /// The progression manager records the current level of RANK progression in terms of
  /// Career Points earned per career (managed by this class), and the unlock state of
  /// ranks including new unlocks (managed by ProgressionComponent instances).
  /// </summary>
  public class ProgressionManager
  {
    /// <summary>
    /// Default constructor
    /// </summary>
    public ProgressionManager()
    {
      // The list order is rank, tier, event, car. Every loop in this class visits progressions in
      // that order, so GetNewUnlocks lists rank unlocks before tier, event and car unlocks.
      m_Progressions = new List<Progression>();
      m_NewUnlocks = new List<UnlockInfo>();
      // The selected career starts as cop for each new manager. This class keeps it only in memory
      // and never writes it to the save game.
      m_SelectedCareer = CareerType.CareerType.CareerType_Cop;
      // The version starts at 0 and changes only through NotifyDataChanged. A caller holding 0
      // sees the data as unchanged until the first notification.
      m_VersionNumber = 0;

      m_RankProgression = new RankProgression();
      m_Progressions.Add(m_RankProgression);

      m_TierProgression = new TierProgression();
      m_Progressions.Add(m_TierProgression);

      m_EventProgression = new EventProgression();
      m_Progressions.Add(m_EventProgression);

      m_CarProgression = new CarProgression();
      m_Progressions.Add(m_CarProgression);
    }

    /// <summary>
    /// Loads the Progression of the player from the local SaveGame.
    /// </summary>
    public void LoadProgression()
    {
      // Each progression reads its own part of the save game. The typed fields and the list share
      // the same instances, so no separate load is needed for them.
      foreach (Progression progression in m_Progressions)
      {
        progression.LoadProgression();
      }
    }

    /// <summary>
    /// Initalises the Progression of the player if they haven't got any already.
    /// </summary>
    public void InitProgression()
    {
      foreach (Progression progression in m_Progressions)
      {
        progression.InitProgression();
      }
    }

    /// <summary>
    /// Called every frame updates the current progression
    /// </summary>
    public void UpdateProgression()
    {
      foreach (Progression progression in m_Progressions)
      {
        progression.UpdateProgression();
      }
    }

    /// <summary>
    /// Sets the Progression of the player in the local SaveGame to their default.
    /// </summary>
    public void ResetProgression()
    {
      // These keys mirror those written directly by this class: career points, autolog bonus, tips
      // and quick race info. A key added to a setter here must be unset here too, or it survives a
      // reset.
      cynovik.serialization.Object saveData = cynovik.app.Application.GetApplication().GetSaveGame().GetDatabase().GetRoot();
      saveData.Unset("RacerCareerPoints");
      saveData.Unset("CopCareerPoints");
      saveData.Unset("Tips");
      saveData.Unset("AutologBonusAwarded");
      saveData.Unset("CopQuickRaceCareer");
      saveData.Unset("CopQuickRaceRaceType");
      saveData.Unset("CopQuickRaceEnvironment");
      saveData.Unset("CopQuickRaceCondition");
      saveData.Unset("CopQuickRaceCar");
      saveData.Unset("RacerQuickRaceCareer");
      saveData.Unset("RacerQuickRaceRaceType");
      saveData.Unset("RacerQuickRaceEnvironment");
      saveData.Unset("RacerQuickRaceCondition");
      saveData.Unset("RacerQuickRaceCar");

      // Each progression clears its own data before InitProgression rebuilds the defaults.
      // Initialising first would leave the defaults to be wiped.
      foreach (Progression progression in m_Progressions)
      {
        progression.ResetProgression();
      }

      InitProgression();
      // This runs after InitProgression, so anything the re-init flags as new is cleared as well.
      ResetNewUnlocks();

      // Popup tip state is reset together with the save data, so tips can be shown again.
      sydaro.tips.PopUpTipManager.GetInstance().Reset();
    }

    #region Career Points

    /// <summary>
    /// Returns the number of career points earned by the local player for a career.
    /// </summary>
    /// <returns>Career points</returns>
    public uint GetCareerPoints(CareerType.CareerType type)
    {
      cynovik.serialization.Object saveData = cynovik.app.Application.GetApplication().GetSaveGame().GetDatabase().GetRoot();
      // Any type other than Racer, including CareerType_ALL, reads the cop points. A missing key
      // reads as 0.
      if (type == CareerType.CareerType.CareerType_Racer)
      {
        return saveData.Get<uint>("RacerCareerPoints", 0);
      }
      else
      {
        return saveData.Get<uint>("CopCareerPoints", 0);
      }
    }

    /// <summary>
    /// Sets the number of career points for a career.
    /// </summary>
    public void SetCareerPoints(uint points, CareerType.CareerType type)
    {
      cynovik.serialization.Object saveData = cynovik.app.Application.GetApplication().GetSaveGame().GetDatabase().GetRoot();
      // As in GetCareerPoints, every type other than Racer writes the cop points.
      if (type == CareerType.CareerType.CareerType_Racer)
      {
        saveData.Set<uint>("RacerCareerPoints", points);
      }
      else
      {
        saveData.Set<uint>("CopCareerPoints", points);
      }
    }
    #endregion Career Points

    #region Selected Character ID, Career, Tier, Event and Car
    /// <summary>
    /// Gets the selected CareerType.
    /// </summary>
    public CareerType.CareerType GetSelectedCareer()
    {
      return m_SelectedCareer;
    }

    /// <summary>
    /// Sets the selected CareerType.
    /// </summary>
    /// <param name="careerType">The selected careerType.</param>
    public void SetSelectedCareer(CareerType.CareerType careerType)
    {
      m_SelectedCareer = careerType;
    }

    /// <summary>
    /// Sets the last career raced 
    /// </summary>
    /// <param name="careerType">The last career raced.</param>
    public void SetLastCareerRaced(CareerType.CareerType careerType)
    {
      m_EventProgression.SetLastCareerRaced(careerType);
    }

    /// <summary>
    /// Checks whether the specified career has been completed, based on the last tier
    /// having been unlocked. You can only unlock all tiers in a career by beating at
    /// least one event in all of the other tiers.
    /// </summary>
    /// <param name="careerType">Type of the career.</param>
    /// <returns>Career Complete?</returns>
    public bool IsCareerComplete(CareerType.CareerType careerType)
    {
      // The one-argument overload asks for GOLD. CheckRankUnlockedPopups passes BRONZE instead.
      return IsCareerComplete(careerType, Rating.GOLD);
    }

    /// <summary>
    /// Determines whether the specified type is radcareer complete.
    /// </summary>
    /// <param name="careerType">Type of the radcareer.</param>
    /// <returns>
    ///   <c>true</c> if the specified radcareer type is radcareer complete; otherwise, <c>false</c>.
    /// </returns>
    public bool IsCareerComplete(CareerType.CareerType careerType, Rating rating)
    {
      return m_EventProgression.IsCareerComplete(careerType, rating);
    }
    #endregion Selected Character ID, Career, Tier, Event and Car

    #region Events
    /// <summary>
    /// Gets the unlocked state of the specified event across all local characters.
    /// </summary>
    /// <param name="eventID">Identifier for the event.</param>
    /// <returns>Event unlocked?</returns>
    public bool IsEventUnlocked(string eventID)
    {
      return m_EventProgression.IsEventUnlocked(eventID);
    }

    /// <summary>
    /// Unlocks the specified event across all local characters.
    /// </summary>
    /// <param name="eventID">Identifier for the event.</param>
    public void SetEventUnlocked(string eventID, bool unlocked)
    {
      m_EventProgression.SetEventUnlocked(eventID, unlocked);
    }

    /// <summary>
    /// Determines how many more events need to be completed in tier to unlock the next event
    /// </summary>
    public int GetEventsCompletedRequiredToUnlock(string eventID)
    {
      return m_EventProgression.GetEventsCompletedRequiredToUnlock(eventID);
    }

    /// <summary>
    /// Determines the additional number of events that need to be complete to unlock the event
    /// after the rating requirement is taken into account
    /// </summary>
    public int GetAdditionalEventsCompletedRequiredToUnlock(string eventID)
    {
      return m_EventProgression.GetAdditionalEventsCompletedRequiredToUnlock(eventID);
    }

    /// <summary>
    /// Determines the an additional rank that needs to be unlocked for the player to unlock the 
    /// event based on the rank requirement.
    /// </summary>
    public string GetAdditionalRankRequiredToUnlockEvent(string eventID)
    {
      return m_EventProgression.GetAdditionalRankRequiredToUnlock(eventID);
    }

    /// <summary>
    /// Gets the Rating of event
    /// </summary>
    public Rating GetEventRating(string eventID)
    {
      return m_EventProgression.GetEventRating(eventID);
    }

    /// <summary>
    /// Calculates the All stars achieved in an event.
    /// </summary>
    public int CalculateAllStars(CareerType.CareerType careertype)
    {
      return m_EventProgression.CalculateAllStars(careertype);
    }

    /// <summary>
    /// Record that the rating has been achieved for the specified event across all local characters.
    /// </summary>
    /// <param name="eventID">Event identifier</param>
    /// <param name="rating">Achieved rating</param>
    public void SetEventRating(string eventID, Rating rating)
    {
      m_EventProgression.SetEventRating(eventID, rating);
    }

    /// <summary>
    /// Has the specified event in a given tier been played and the achieved rating received
    /// by the local character?
    /// </summary>
    /// <param name="eventID">Event identifier</param>
    /// <param name="rating">Achieved rating to check</param>
    /// <returns>Achieved this rating?</returns>
    public bool IsEventRatingAchieved(string eventID, Rating rating)
    {
      return m_EventProgression.IsEventRatingAchieved(eventID, rating);
    }

    public List<KeyValuePair<Rating, Rating>> GetEventNewRatingsAchieved()
    {
      return m_EventProgression.GetEventNewRatingsAchieved();
    }

    public void ResetEventNewRatingsAchieved()
    {
      m_EventProgression.ResetEventNewRatingsAchieved();
    }

    /// <summary>
    /// Gets the recorded result of the specified event in a given tier in the selected career.
    /// </summary>
    public float GetEventResult(string eventID)
    {
      return m_EventProgression.GetEventResult(eventID);
    }

    /// <summary>
    /// Sets the recorded result of the given event in the selected tier and career.
    /// </summary>
    /// <param name="eventID">Event identifier</param>
    /// <param name="resultValue">Recorded result value</param>
    public void SetEventResult(string eventID, float resultValue)
    {
      m_EventProgression.SetEventResult(eventID, resultValue);
    }

    /// <summary>
    /// Determines whether the player has unfinished an event that ws pauesd via activity layer
    /// </summary>
    public bool HasUnfinishedEvent()
    {
      return m_EventProgression.HasUnfinishedEvent();
    }

    /// <summary>
    /// Sets whether the player has unfinishes an event doe to pause menu
    /// </summary>
    public void SetHasUnfinishedEvent(bool unfinishedEvent)
    {
      m_EventProgression.SetHasUnfinishedEvent(unfinishedEvent);
    }

    /// <summary>
    /// Gets the selected event for an unspecified tier in the selected career.
    /// </summary>
    public string GetSelectedEventID()
    {
      return m_EventProgression.GetSelectedEventID();
    }

    /// <summary>
    /// Sets the selected event to use for an unspecified tier in the selected career.
    /// </summary>
    /// <param name="eventID">The identifier of the selected event</param>
    public void SetSelectedEventID(string eventID)
    {
      m_EventProgression.SetSelectedEventID(eventID);
    }

    /// <summary>
    /// Initialise the event progression for the specified tier.
    /// </summary>
    /// <param name="tierID">Tier identifier</param>
    public void InitEventProgressionInTier(string tierID)
    {
      if (m_EventProgression != null)
      {
        m_EventProgression.InitProgression(tierID);
      }
    }

    /// <summary>
    /// Update the event progression in the specified tier
    /// </summary>
    /// <param name="tierID">Tier identifier</param>
    public void UpdateEventProgressionInTier(string tierID)
    {
      if (m_EventProgression != null)
      {
        m_EventProgression.UpdateProgression(tierID);
      }
    }

    /// <summary>
    /// Has the tutorial race been completed?
    /// </summary>
    public bool IsTutorialComplete()
    {
      return m_EventProgression.IsTutorialComplete();
    }

    /// <summary>
    /// Set whether or not the tutorial has been completed
    /// </summary>
    /// <param name="tutorialComplete">Race complete?</param>
    public void SetTutorialComplete(bool tutorialComplete)
    {
      m_EventProgression.SetTutorialComplete(tutorialComplete);
    }

    /// <summary>
    /// Get the selected event for the specified Tier
    /// </summary>
    /// <param name="tierID">Tier Identifier</param>
    /// <returns>Event Identifier</returns>
    public string GetSelectedEventIDInTier(string tierID)
    {
      return m_EventProgression.GetSelectedEventIDInTier(tierID);
    }
    #endregion Events

    #region Tiers
    /// <summary>
    /// Gets the unlocked state of the specified tier across all local characters.
    /// </summary>
    /// <param name="tierID">Tier identifier</param>
    /// <returns>Tier unlocked?</returns>
    public bool IsTierUnlocked(string tierID)
    {
      return m_TierProgression.IsTierUnlocked(tierID);
    }

    /// <summary>
    /// Sets the unlocked state of the specified tier across all local characters.
    /// </summary>
    /// <param name="tierID">Tier identifier</param>
    /// <param name="unlocked">Unlocked state</param>
    public void SetTierUnlocked(string tierID, bool unlocked)
    {
      m_TierProgression.SetTierUnlocked(tierID, unlocked);
    }

    public bool IsFirstTierInCareer(string tierID)
    {
      return m_TierProgression.IsFirstTierInCareer(tierID);
    }

    /// <summary>
    /// Gets the previous Tier ID
    /// </summary>
    /// <param name="tierID">Tier ID</param>
    public string GetPreviousTier(string tierID)
    {
      return m_TierProgression.GetPreviousTier(tierID);
    }

    /// <summary>
    /// Determines how many events have been completed in a specified tier
    /// by counting the number of unlocked events in the next tier (there
    /// will be one unlocked event required in a tier to unlock the next
    /// tier. In addition the number of beat events in the tier are included
    /// in the count of completed events.
    /// </summary>
    /// <param name="tierID">The Tier ID</param>
    /// <returns>Number of completed events in the specified Tier</returns>
    public int GetNumberOfEventsCompletedInTier(string tierID)
    {
      // BRONZE is the default requirement for counting completed events.
      return GetNumberOfEventsCompletedInTier(tierID, Rating.BRONZE);
    }

    /// <summary>
    /// Determines how many events have been completed in a specified tier
    /// by counting the number of unlocked events in the next tier (there
    /// will be one unlocked event required in a tier to unlock the next
    /// tier. In addition the number of beat events in the tier are included
    /// in the count of completed events. The ratingRequired also causes
    /// events to be ignored if the requirement has not been fulfilled, this
    /// particularly affecs how a BRONZE event will unlock the next event.
    /// </summary>
    /// <param name="tierID">The Tier ID</param>
    /// <param name="ratingRequired">The requirement needed for BRONZE events to be counted</param>
    /// <returns>Number of completed events in the specified Tier</returns>
    public int GetNumberOfEventsCompletedInTier(string tierID, Rating ratingRequired)
    {
      return m_TierProgression.GetNumberOfEventsCompletedInTier(tierID, ratingRequired);
    }

    /// <summary>
    /// Determines how many events have been unlocked in a specified tier
    /// </summary>
    /// <param name="tierID">The Tier ID</param>
    /// <returns>Number of unlocked events in the specified Tier</returns>
    public int GetNumberOfEventsUnlockedInTier(string tierID)
    {
      return m_TierProgression.GetNumberOfEventsUnlockedInTier(tierID);
    }

    /// <summary>
    /// Get the selected Tier id for the specified Career
    /// </summary>
    /// <param name="type">Careertype</param>
    /// <returns>TierID</returns>
    public string GetSelectedTierID(CareerType.CareerType type)
    {
      return m_TierProgression.GetSelectedTierID(type);
    }

    /// <summary>
    /// Sets the selected tier for the specified career type.
    /// </summary>
    /// <param name="tierID">Tier Identifier</param>
    /// <param name="type">Career Type</param>
    public void SetSelectedTierID(string tierID, CareerType.CareerType type)
    {
      m_TierProgression.SetSelectedTierID(tierID, type);
    }

    /// <summary>
    /// Get the index of the specified Tier
    /// </summary>
    /// <param name="tierID">Tier Identifier</param>
    /// <returns>Index of the tier</returns>
    public int GetTierIndexInCareer(string tierID)
    {
      return m_TierProgression.GetTierIndexInCareer(tierID);
    }
    #endregion Tiers

    #region Ranks
    /// <summary>
    /// Gets the unlocked state of the specified rank across all local characters.
    /// </summary>
    /// <param name="rankID">Rank identifier</param>
    /// <returns>Rank unlocked?</returns>
    public bool IsRankUnlocked(string rankID)
    {
      return m_RankProgression.IsRankUnlocked(rankID);
    }

    /// <summary>
    /// Sets the unlocked state of the specified rank across all local characters.
    /// </summary>
    /// <param name="rankID">Rank identifier</param>
    /// <param name="unlocked">Unlocked state</param>
    public void SetRankUnlocked(string rankID, bool unlocked)
    {
      m_RankProgression.SetRankUnlocked(rankID, unlocked);
    }

    /// <summary>
    /// Gets the index of the specified rank in the RankList
    /// </summary>
    /// <param name="rankID">The ID of the rank</param>
    public uint GetRankIndex(string rankID)
    {
      return m_RankProgression.GetRankIndex(rankID);
    }
    #endregion Ranks

    #region Cars
    /// <summary>
    /// Gets the unlocked state of the specified car across all local characters.
    /// </summary>
    /// <param name="carID">Car identifier</param>
    /// <returns>Car unlocked?</returns>
    public bool IsCarUnlocked(string carID)
    {
      return m_CarProgression.IsCarUnlocked(carID);
    }

    /// <summary>
    /// Sets the unlocked state of the specified car across all local characters.
    /// </summary>
    /// <param name="carID">Car identifier</param>
    /// <param name="unlocked">Unlocked state</param>
    public void SetCarUnlocked(string carID, bool unlocked)
    {
      m_CarProgression.SetCarUnlocked(carID, unlocked);
    }

    /// <summary>
    /// Gets the selected car ID
    /// </summary>
    /// <returns>Selected car ID</returns>
    public string GetSelectedCar(CareerType.CareerType careerType)
    {
      return m_CarProgression.GetSelectedCar(careerType);
    }

    /// <summary>
    /// Sets the selected car ID
    /// </summary>
    /// <param name="carID">Selected car ID</param>
    public void SetSelectedCar(string carID)
    {
      m_CarProgression.SetSelectedCar(carID);
    }

    /// <summary>
    /// Gets the car color
    /// </summary>
    /// <param name="carID">Special car ID</param>
    /// <returns>Car color</returns>
    public cynovik.Color GetCarColor(string carID)
    {
      return m_CarProgression.GetCarColor(carID); ;
    }

    /// <summary>
    /// Gets the car color as an Hue-sat-value array
    /// </summary>
    /// <param name="carID">Special car ID</param>
    /// <param name="hsvArray">3 integers Hue-sat-value array</param>
    public void GetCarColorHSV(string carID, int[] hsvArray)
    {
      m_CarProgression.GetCarColorHSV(carID, hsvArray);
    }

    /// <summary>
    /// Sets the car colour
    /// </summary>
    /// <param name="color">Car colour</param> 
    public void SetCarColor(string carID, cynovik.Color color)
    {
      m_CarProgression.SetCarColor(carID, color);
    }

    /// <summary>
    /// Sets the car colour
    /// </summary>
    /// <param name="hue">Hue</param> 
    /// <param name="sat">Saturation</param> 
    /// <param name="value">Value</param> 
    public void SetCarColorHSV(string carID, int hue, int sat, int value)
    {
      m_CarProgression.SetCarColorHSV(carID, hue, sat, value);
    }
    #endregion Cars



    #region New Unlocks
    /// <summary>
    /// Gets whether all progressions have access to new unlocks
    /// </summary>
    /// <returns>New unlocks state</returns>
    public bool HasNewUnlocks()
    {
      return HasNewUnlocks(ProgressionType.ProgressionType.ProgressionType_ALL);
    }

    /// <summary>
    /// Gets whether the specified progressions have access to new unlocks
    /// </summary>
    /// <returns>New unlocks state</returns>
    public bool HasNewUnlocks(ProgressionType.ProgressionType type)
    {
      // The flags of every progression whose type bit matches are OR-ed together. For example,
      // Rank | Car (4 | 8 = 12) asks only those two. A type matching no progression returns false.
      bool bHasNewUnlocks = false;

      foreach (Progression progression in m_Progressions)
      {
        if ((progression.GetType() & type) != 0)
        {
          // |= calls HasNewUnlocks on every matching progression, without stopping at the first
          // true.
          bHasNewUnlocks |= progression.HasNewUnlocks();
        }
      }

      return bHasNewUnlocks;
    }

    /// <summary>
    /// Gets all new unlocks from all progressions
    /// </summary>
    public void GetNewUnlocks(ref List<UnlockInfo> unlockInfos)
    {
      GetNewUnlocks(ref unlockInfos, ProgressionType.ProgressionType.ProgressionType_ALL);
    }

    /// <summary>
    /// Gets all new unlocks from the specified progression
    /// </summary>
    public void GetNewUnlocks(ref List<UnlockInfo> unlockInfos, ProgressionType.ProgressionType type)
    {
      // The caller's list is emptied first, so earlier contents are lost even when nothing
      // matches.
      unlockInfos.Clear();

      List<UnlockInfo> progressionUnlockInfos;

      foreach (Progression progression in m_Progressions)
      {
        if ((progression.GetType() & type) != 0)
        {
          // Items are copied into the caller's list, and the progression's own list is not kept.
          progressionUnlockInfos = progression.GetNewUnlocks();

          foreach (UnlockInfo unlockInfo in progressionUnlockInfos)
          {
            unlockInfos.Add(unlockInfo);
          }
        }
      }
    }

    /// <summary>
    /// Resets all new unlocks from all progressions
    /// </summary>
    public void ResetNewUnlocks()
    {
      ResetNewUnlocks(ProgressionType.ProgressionType.ProgressionType_ALL);
    }

    /// <summary>
    /// Resets all new unlocks from the specified progressions
    /// </summary>
    public void ResetNewUnlocks(ProgressionType.ProgressionType type)
    {
      foreach (Progression progression in m_Progressions)
      {
        if ((progression.GetType() & type) != 0)
        {
          progression.ResetNewUnlocks();
        }
      }
    }


    //Tips =======================================
    public void MarkTipAsDisplayed(string tipID)
    {
      // The tip ID itself is the key. A tip never marked reads as false in HasTipBeenDisplayed.
      cynovik.serialization.Object saveData = GlobalMembersProgressionManager.GetTipsObject();
      saveData.Set<bool>(tipID, true);
    }

    public bool HasTipBeenDisplayed(string tipID)
    {
      cynovik.serialization.Object saveData = GlobalMembersProgressionManager.GetTipsObject();
      return saveData.Get<bool>(tipID, false);
    }


    // Powerups

    public void SetPowerupEventPlayed(sydaro.powerups.PowerUpID powerupID, bool eventPlayed)
    {
      m_EventProgression.SetPowerupEventPlayed(powerupID, eventPlayed);
    }

    public bool GetPowerupEventPlayed(sydaro.powerups.PowerUpID powerupID)
    {
      return m_EventProgression.GetPowerupEventPlayed(powerupID);
    }

    #endregion New Unlocks

    #region Version Numbers
    /// <summary>
    /// Gets the current data version number.
    /// </summary>
    /// <returns>Data version number</returns>
    public uint GetVersionNumber()
    {
      return m_VersionNumber;
    }

    /// <summary>
    /// Increments the data version number.
    /// </summary>
    public void NotifyDataChanged()
    {
      // In the default unchecked context, the counter wraps to 0 after uint.MaxValue.
      ++m_VersionNumber;
    }

    /// <summary>
    /// Returns whether the current progression data version matches the specified version number.
    /// Also updates the specified version number to that of the current data state if not.
    /// </summary>
    /// <param name="versionNumber">Data version number</param>
    /// <returns>Is the progression data unchanged since the last call?</returns>
    public bool CheckChanged(ref uint versionNumber)
    {
      // The method returns true when nothing changed, and it always syncs the caller's copy.
      // Example: the manager is at 5 and the caller holds 3, so it returns false and the caller
      // now holds 5. An immediate second call returns true.
      bool bUnchanged = (m_VersionNumber == versionNumber);
      versionNumber = m_VersionNumber;

      return bUnchanged;
    }
    #endregion Version Numbers


    #region Unlock Check
    /// <summary>
    /// Checks if the all achievements has been unlocked for any career, enqueuing the 
    /// popup if it isn't already set.
    /// </summary>
    public void CheckAllAchievementsUnlockedPopup()
    {
      CareerType.CareerType allCareerType = cynovik.app.Application.GetApplication().GetAchievements().CheckAllAchievementsComplete();
      // Only exact Cop, Racer or ALL results queue a popup; any other value queues nothing. Each
      // popup is enqueued only while its ShouldCheck() is true.
      switch (allCareerType)
      {
        case CareerType.CareerType.CareerType_Cop:
          if (sydaro.tips.PopUpTipManager.GetInstance().achievementAllCop1.ShouldCheck())
          {
            sydaro.tips.PopUpTipManager.GetInstance().achievementAllCop1.Enqueue();
          }
          break;
        case CareerType.CareerType.CareerType_Racer:
          if (sydaro.tips.PopUpTipManager.GetInstance().achievementAllRacer1.ShouldCheck())
          {
            sydaro.tips.PopUpTipManager.GetInstance().achievementAllRacer1.Enqueue();
          }
          break;
        case CareerType.CareerType.CareerType_ALL:
          if (sydaro.tips.PopUpTipManager.GetInstance().achievementAllCareer.ShouldCheck())
          {
            sydaro.tips.PopUpTipManager.GetInstance().achievementAllCareer.Enqueue();
          }
          break;

        default:
          break;
      } //of switch (allCareerType)
    } //of void CheckAllAchievementsUnlockedPopup()

    /// <summary>
    /// Following the same pattern as achievement popups, check that the popup for rank 
    /// unlocks (copRank15Unlocked and racerRank15Unlocked) is not already set for either career, if so
    /// and the player's current rank index and last rank index allow the popup to be shown, 
    /// enqueue the popup.  
    /// </summary>
    public void CheckRankUnlockedPopups()
    {
      // Get Last (max) rank index by career type
      uint copMaxRankIndex = m_RankProgression.GetMaxRankUnlockIndex(CareerType.CareerType.CareerType_Cop);
      // Rank indexes are zero-based, as the + 1 before SetCopRank shows. Index 14 is therefore the
      // fifteenth rank named by the Rank15 popups.
      uint racerMaxRankIndex = m_RankProgression.GetMaxRankUnlockIndex(CareerType.CareerType.CareerType_Racer);

      if (copMaxRankIndex >= 14)
      {
        // Each career checks the other one. If the other career has also reached index 14 and is
        // complete at BRONZE, the "Single" popup is queued instead of the per-career one.
        if (racerMaxRankIndex >= 14
            && IsCareerComplete(CareerType.CareerType.CareerType_Racer, Rating.BRONZE))
        {
          // Single popup (customisation incentive) when both ranks will be unlocked.
          if (sydaro.tips.PopUpTipManager.GetInstance().copRank15UnlockedSingle.ShouldCheck())
          {
            sydaro.tips.PopUpTipManager.GetInstance().copRank15UnlockedSingle.Enqueue();
          }
        }
        else if (sydaro.tips.PopUpTipManager.GetInstance().copRank15Unlocked.ShouldCheck())
        {
          sydaro.tips.PopUpTipManager.GetInstance().copRank15Unlocked.Enqueue();
        }
      }

      if (racerMaxRankIndex >= 14)
      {
        // This mirrors the cop branch above with the careers swapped. When both conditions hold,
        // both Single popups are offered, each under its own ShouldCheck.
        if (copMaxRankIndex >= 14
            && IsCareerComplete(CareerType.CareerType.CareerType_Cop, Rating.BRONZE))
        {
          // Single popup (customisation incentive) when both ranks will be unlocked.
          if (sydaro.tips.PopUpTipManager.GetInstance().racerRank15UnlockedSingle.ShouldCheck())
          {
            sydaro.tips.PopUpTipManager.GetInstance().racerRank15UnlockedSingle.Enqueue();
          }
        }
        else if (sydaro.tips.PopUpTipManager.GetInstance().racerRank15Unlocked.ShouldCheck())
        {
          sydaro.tips.PopUpTipManager.GetInstance().racerRank15Unlocked.Enqueue();
        }
      }

      // Call function that shows popup when player first unlocks a rank.
      CheckFirstRankUpPopup();
    } //of CheckRankUnlockedPopups()

    /// <summary>
    /// Shows special message when player first unlocks a (Racer or Cop) rank.
    /// </summary>
    public void CheckFirstRankUpPopup()
    {
      // Get Last (max) rank index by career type
      uint copMaxRankIndex = m_RankProgression.GetMaxRankUnlockIndex(CareerType.CareerType.CareerType_Cop);
      uint racerMaxRankIndex = m_RankProgression.GetMaxRankUnlockIndex(CareerType.CareerType.CareerType_Racer);

      // A maximum index above 0 in either career means a rank past the first has been unlocked.
      if (copMaxRankIndex > 0 || racerMaxRankIndex > 0)
      {
        // Trial mode never queues this popup.
        if (!tallavo.SYDARO.TrialMode
            && sydaro.tips.PopUpTipManager.GetInstance().firstRankUnlocked.ShouldCheck())
        {
          sydaro.tips.PopUpTipManager.GetInstance().firstRankUnlocked.Enqueue();
        }
      }
    } //of CheckFirstRankUpPopup()
    #endregion Unlock Check

    #region Tier Unlock Popups

    /// <summary>
    /// Follows the pattern of other popups but handles multiple tier unlocks per career.
    /// </summary>
    public void CheckTierUnlockedPopups()
    {
      // Cop Careers
      if (m_SelectedCareer == CareerType.CareerType.CareerType_Cop)
      {
        // Only the highest unlocked tier index is checked. If two tiers unlock between calls, only
        // the popup for the later tier is offered. Index 1 is the second tier, so it maps to
        // copTier2Unlocked.
        uint tier = m_TierProgression.GetMaxTierUnlockIndex(CareerType.CareerType.CareerType_Cop);

        // Index 0 and indexes above 3 queue nothing.
        switch (tier)
        {
          case 1:
            if (sydaro.tips.PopUpTipManager.GetInstance().copTier2Unlocked.ShouldCheck())
            {
              sydaro.tips.PopUpTipManager.GetInstance().copTier2Unlocked.Enqueue();
            }
            break;

          case 2:
            if (sydaro.tips.PopUpTipManager.GetInstance().copTier3Unlocked.ShouldCheck())
            {
              sydaro.tips.PopUpTipManager.GetInstance().copTier3Unlocked.Enqueue();
            }
            break;

          case 3:
            if (sydaro.tips.PopUpTipManager.GetInstance().copTier4Unlocked.ShouldCheck())
            {
              sydaro.tips.PopUpTipManager.GetInstance().copTier4Unlocked.Enqueue();
            }
            break;
        }
      }

      // Racer Careers
      if (m_SelectedCareer == CareerType.CareerType.CareerType_Racer)
      {
        uint tier = m_TierProgression.GetMaxTierUnlockIndex(CareerType.CareerType.CareerType_Racer);

        switch (tier)
        {
          case 1:
            if (sydaro.tips.PopUpTipManager.GetInstance().racerTier2Unlocked.ShouldCheck())
            {
              sydaro.tips.PopUpTipManager.GetInstance().racerTier2Unlocked.Enqueue();
            }
            break;

          case 2:
            if (sydaro.tips.PopUpTipManager.GetInstance().racerTier3Unlocked.ShouldCheck())
            {
              sydaro.tips.PopUpTipManager.GetInstance().racerTier3Unlocked.Enqueue();
            }
            break;

          case 3:
            if (sydaro.tips.PopUpTipManager.GetInstance().racerTier4Unlocked.ShouldCheck())
            {
              sydaro.tips.PopUpTipManager.GetInstance().racerTier4Unlocked.Enqueue();
            }
            break;
        }
      }
    } //of CheckTierUnlockedPopups()

    #endregion Tier Unlock Popups

    #region QuickRace

    /// <summary>
    /// Sets the quick race info for the given career type
    /// </summary>
    /// <param name="quickRaceInfo">Quick Race Info</param>
    /// <param name="careerType">Career type</param>
    public void SetQuickRaceInfo(QuickRaceInfo quickRaceInfo, CareerType.CareerType careerType)
    {
      cynovik.serialization.Object saveData = cynovik.app.Application.GetApplication().GetSaveGame().GetDatabase().GetRoot();

      // Every career other than Racer uses the "Cop" prefix. For example, Racer gives
      // "RacerQuickRaceCar". These keys must match the Unset list in ResetProgression.
      string prefix = "Cop";
      if (careerType == CareerType.CareerType.CareerType_Racer)
      {
        prefix = "Racer";
      }
      saveData.Set(prefix + "QuickRaceCareer", quickRaceInfo.Career);
      saveData.Set(prefix + "QuickRaceRaceType", quickRaceInfo.RaceType);
      saveData.Set(prefix + "QuickRaceEnvironment", quickRaceInfo.Environment);
      saveData.Set(prefix + "QuickRaceCondition", quickRaceInfo.Conditions);
      saveData.Set(prefix + "QuickRaceCar", quickRaceInfo.Car);
    }

    /// <summary>
    /// Returns the quick race information for a given career type
    /// </summary>
    /// <param name="careerType">Career Type</param>
    /// <returns>QuickRaceInfo</returns>
    public QuickRaceInfo GetQuickRaceInfo(CareerType.CareerType careerType)
    {
      QuickRaceInfo quickRaceInfo = new QuickRaceInfo();
      cynovik.serialization.Object saveData = cynovik.app.Application.GetApplication().GetSaveGame().GetDatabase().GetRoot();

      // The prefix rule is the same as in SetQuickRaceInfo, so a career reads back what was stored
      // for it.
      string prefix = "Cop";
      if (careerType == CareerType.CareerType.CareerType_Racer)
      {
        prefix = "Racer";
      }
      quickRaceInfo.Career = saveData.Get(prefix + "QuickRaceCareer");
      quickRaceInfo.RaceType = saveData.Get(prefix + "QuickRaceRaceType");
      quickRaceInfo.Environment = saveData.Get(prefix + "QuickRaceEnvironment");
      quickRaceInfo.Conditions = saveData.Get(prefix + "QuickRaceCondition");
      quickRaceInfo.Car = saveData.Get(prefix + "QuickRaceCar");

      return quickRaceInfo;
    }
    #endregion QuickRace

    #region Autolog

    /// <summary>
    /// Updates the Autolog Database Event details with up to date board value
    /// </summary>
    public void UpdateCurrentEventDetails()
    {
      // The event and vehicle come from the current selections: the selected event and the car of
      // the selected career.
      general.http.autolog.AutologEventID eventID = general.http.autolog.AutologUtilities.GetEventIDFromName(GetSelectedEventID());
      general.http.autolog.AutologVehicleID vehicle = general.http.autolog.AutologUtilities.GetVehicleIDFromName(GetSelectedCar(GetSelectedCareer()));

      // Nothing is recorded, including attempts, unless a race layer with a race component exists.
      if (cynovik.app.Application.GetApplication().GetRaceLayer() != null && cynovik.app.Application.GetApplication().GetRaceLayer().GetRaceComponent() != null)
      {
        RaceComponent raceComponent = cynovik.app.Application.GetApplication().GetRaceLayer().GetRaceComponent();

        if (raceComponent != null)
        {
          EventStringDescription.EventType eventType = EventStringDescription.GetEventType(raceComponent);
          // The time is stored in whole milliseconds and truncated. For example, 83.4567 s becomes
          // 83456.
          int time = (int)(raceComponent.GetRacePlayingTime() * 1000);
          // The speed stays 0 unless the race component is a SpeedTrapComponent. The value read
          // from it is truncated to an int.
          int speedTrapspeed = 0;
          SpeedTrapComponent speedTrapComponent = raceComponent as SpeedTrapComponent;
          if (speedTrapComponent != null)
          {
            speedTrapspeed = (int)(speedTrapComponent.GetSpeedTrapValue(raceComponent.GetLocalDriver()));
          }

          EventResult eventResult = raceComponent.GetEventResult(raceComponent.GetLocalDriver());
          // A missing result counts as FAILURE, so only the attempt counter moves.
          EventResultType.EventResultType result = eventResult != null ? eventResult.GetResult() : EventResultType.EventResultType.FAILURE;

          RatedEventResult ratedResult = eventResult as RatedEventResult;

          general.http.autolog.DriverDetails driverDetails = general.http.autolog.Autolog.GetInstance().GetDriverDetails();
          general.http.autolog.EventDetails details = general.http.autolog.Autolog.GetInstance().GetEventDetailsFromDatabase(eventID);


          GameDescriptionComponent gameDescription = cynovik.app.Application.GetApplication().GetGameDescription();


          float copPoints = GetCareerPoints(CareerType.CareerType.CareerType_Cop);
          RankDescriptionComponent copRank = gameDescription.GetCurrentRank(CareerType.CareerType.CareerType_Cop, (int)copPoints);

          float racerPoints = GetCareerPoints(CareerType.CareerType.CareerType_Racer);
          RankDescriptionComponent racerRank = gameDescription.GetCurrentRank(CareerType.CareerType.CareerType_Racer, (int)racerPoints);

          // Rank indexes are zero-based, and Autolog receives them one-based. For example, index 0
          // is sent as rank 1.
          driverDetails.SetCopRank((int)GetRankIndex(copRank.GetRankID()) + 1);
          driverDetails.SetRacerRank((int)GetRankIndex(racerRank.GetRankID()) + 1);

          //update the attempts
          details.SetAttempts(details.GetAttempts() + 1);

          if (result != EventResultType.EventResultType.FAILURE)
          {
            if (eventType == EventStringDescription.EventType.EVENTTYPE_SPEEDTRAP)
            {
              //if speed trap
              if ((details.GetRaceResultValue() < speedTrapspeed) || (details.GetRaceResultValue() == -1))
              {
                details.SetRaceResultValue(speedTrapspeed);
                details.SetVehicleID(vehicle);
                details.SetUploaded(false);
                details.SetSpeedtrap(true);
              }
            }
            else if ((eventType != EventStringDescription.EventType.EVENTTYPE_CRACKDOWN)
                || ((eventType == EventStringDescription.EventType.EVENTTYPE_CRACKDOWN) && ((ratedResult.GetRating() == Rating.ZERO_STAR))))
            {
              if ((details.GetRaceResultValue() > time) || (details.GetRaceResultValue() == -1))
              {
                details.SetRaceResultValue(time);
                details.SetVehicleID(vehicle);
                details.SetUploaded(false);
                details.SetSpeedtrap(false);
              }

            }
          }
        }
      }
    }

    /// <summary>
    /// Determines whether the autolog bonus has been awarded
    /// </summary>
    public bool HasAutologBonusBeenAwarded()
    {
      cynovik.serialization.Object saveData = cynovik.app.Application.GetApplication().GetSaveGame().GetDatabase().GetRoot();
      // When the key is absent, the bonus reads as not awarded. ResetProgression unsets it.
      return saveData.Get<bool>("AutologBonusAwarded", false);
    }

    /// <summary>
    /// Sets whether the autlog bonus has been awarded
    /// </summary>
    public void SetAutologBonusAwarded(bool bonusAwarded)
    {
      cynovik.serialization.Object saveData = cynovik.app.Application.GetApplication().GetSaveGame().GetDatabase().GetRoot();
      saveData.Set<bool>("AutologBonusAwarded", bonusAwarded);
    }
    #endregion Autolog

    #region Member variables

    /// <summary>
    /// These four instances are the same objects held in m_Progressions. The typed fields give
    /// direct access, while the list drives the shared loops.
    /// </summary>
    EventProgression m_EventProgression;
    TierProgression m_TierProgression;
    RankProgression m_RankProgression;
    CarProgression m_CarProgression;

    List<Progression> m_Progressions;
    List<UnlockInfo> m_NewUnlocks;
    
    CareerType.CareerType m_SelectedCareer;

    uint m_VersionNumber;      //Version number that increments whenever a progression change occurs.

    #endregion Member variables
  }
}
