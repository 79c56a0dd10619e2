/*
 * Tracks career-mode events in the save-game database: whether each event is unlocked, which medal
 * ratings it has earned and its result, plus some career-wide flags. LoadProgression must run
 * first. It builds one EventInfo per race description, keyed by race ID, and attaches any event
 * objects already stored in the save's "Events" array. Rating and result reads and writes go
 * through GetEventObject, which creates and appends a stored object the first time an event is
 * touched, so a query alone can add save entries. Unlock state is recomputed per tier, and fresh
 * unlocks and newly set medals are queued for the caller to collect.
 */
using System;
using System.Collections.Generic;

using cynovik.app;
using cynovik.serialization;
using cynovik.ipsp;

using sydaro;
using tallavo;
using sydaro.event_.description;
using sydaro.gamedata.CareerType;
using sydaro.gamedata;
using sydaro.gamedata.ProgressionType;
using sydaro.event_.Rating;
using sydaro.powerups;

using Object = cynovik.serialization.Object;
using Array = cynovik.serialization.Array;

namespace sydaro.gamedata
{
	/**
	 * Progression for the career mode events.
	 **/
	public class EventProgression :	Progression
	{
        #region constants

        /// <summary>
        /// Keys read and written on each stored event object, keyed by its ID, three medal flags
        /// and a float result.
        /// </summary>
        private const String DATABASE_EVENT_ARRAY_ID = "Events";
        private const String DATABASE_EVENT_ID = "EventID";
        private const String DATABASE_EVENT_GOLD_RATING_ACHIEVED_ID = "EventGoldRatingAchieved";
        private const String DATABASE_EVENT_SILVER_RATING_ACHIEVED_ID = "EventSilverRatingAchieved";
        private const String DATABASE_EVENT_BRONZE_RATING_ACHIEVED_ID = "EventBronzeRatingAchieved";
        private const String DATABASE_EVENT_RESULT_ID = "EventResult";

        /// <summary>
        /// Keys stored directly on the database root rather than per event; ResetProgression unsets
        /// each of these.
        /// </summary>
        private const String DATABASE_EVENT_HAS_UNFINISHED_ID = "HasUnfinishedEvent";
        private const String DATABASE_EVENT_SELECTED_ID = "SelectedEvent";
        private const String DATABASE_EVENT_TUTORIAL_COMPLETE_ID = "TutorialComplete";
        private const String DATABASE_EVENT_LAST_CAREER_RACED = "LastCareerRaced";
        private const String DATABASE_EVENT_PLAYED_EMP_EVENT_ID = "EMPEventPlayed";
        private const String DATABASE_EVENT_PLAYED_ROADBLOCK_EVENT_ID = "RoadblockEventPlayed";
        private const String DATABASE_EVENT_PLAYED_SPIKESTRIP_ID = "SpikeStripEventPlayed";
        private const String DATABASE_EVENT_PLAYED_JAMMER_EVENT_ID = "JammerEventPlayed";
        private const String DATABASE_EVENT_PLAYED_OVERDRIVE_EVENT_ID = "OverdriveEventPlayed"; 
        private const String DATABASE_EVENT_PLAYED_OILSLICK_ID = "OilslickEventPlayed"; 

        /// <summary>
        /// Suffix appended to a tier ID to form that tier's selected-event key, so tier "T1" stores
        /// under "T1EVENT_SELECTED".
        /// </summary>
        private const String DATABASE_SELECTED_EVENT_ID = "EVENT_SELECTED";

        #endregion

        /// <summary>
        /// One entry per race description, keyed by race ID; a duplicate race ID keeps only the
        /// last description loaded.
        /// </summary>
        private Dictionary<String, EventInfo> m_EventInfos = new Dictionary<String, EventInfo>();
        /// <summary>
        /// Each pair is (best rating before the call, medal flag newly set) from SetEventRating; it
        /// grows until ResetEventNewRatingsAchieved clears it.
        /// </summary>
        private List<KeyValuePair<Rating, Rating>> m_NewRatingsAchieved = new List<KeyValuePair<Rating, Rating>>();

        #region debug
        /// <summary>
        /// Gates every diagnostic log call in this class; no method here changes it, so while false
        /// the logging branches never run.
        /// </summary>
        private bool showDebug = false;
        #endregion

		/// <summary>
		/// The parameterless form tags this progression with the event progression type.
		/// </summary>
		public EventProgression() : this( ProgressionType.ProgressionType.ProgressionType_Event )
		{
		}

		public EventProgression( ProgressionType.ProgressionType type) : base( type )
		{
            m_EventInfos = new Dictionary<String, EventInfo>();
            m_NewRatingsAchieved = new List<KeyValuePair<Rating, Rating>>();
        }

        #region Overrides

        /// <summary>
        /// Must run before any per-event lookup, since every other method reads m_EventInfos and
        /// GetEventInfo uses the dictionary indexer.
        /// </summary>
        public override void LoadProgression()
        {
            // create event progressions.
            List<RaceDescriptionComponent> raceDescriptions = Application.GetApplication().GetGameDescription().GetRaceDescriptions( CareerType.CareerType.CareerType_ALL );
            // Descriptions are fetched for all careers, so cop and racer events share the one
            // dictionary and are told apart by IsCopEvent.
            foreach ( RaceDescriptionComponent raceDesc in raceDescriptions )
            {
                String eventID = raceDesc.GetRaceID();
                String tierID = raceDesc.GetParentTier().GetTierID();
                bool isCopEvent = raceDesc.IsCopEvent();
                int eventsRequiredToUnlock = raceDesc.GetEventsRequiredToUnlock();
                String rankRequiredToUnlockID = raceDesc.GetRankRequiredToUnlockID();

                EventInfo info = new EventInfo( eventID, tierID, isCopEvent, eventsRequiredToUnlock, rankRequiredToUnlockID );
                m_EventInfos[ eventID ] = info;
            }

            // link the stored database entries to the events.
            Database db = Application.GetApplication().GetSaveGame().GetDatabase();

            Object root = db.GetRoot();
            // No array means no event has been saved yet; every EventInfo then keeps no object
            // until GetEventObject creates one.
            Array events = root.GetArray( DATABASE_EVENT_ARRAY_ID );

            if ( !events.IsValid() )
                return;

            int size = events.Size();
            for ( int i = 0; i < size; i++ )
            {
                Object obj = events.GetObject( i );

                String eventID = obj.GetString( DATABASE_EVENT_ID );
                // A stored ID that matches no race description makes the indexer throw
                // KeyNotFoundException, so saved IDs must match the loaded descriptions.
                m_EventInfos[ eventID ].SetObject( obj );
            }
        }

        public override void InitProgression()
        {
        }

        /// <summary>
        /// Sums medal stars for one career: bronze 1, silver 2, gold 3, unrated 0. Two gold events
        /// and one bronze give 3+3+1 = 7.
        /// </summary>
        public int CalculateAllStars( CareerType.CareerType careertype )
        {
            int stars = 0;
            Dictionary<String, EventInfo>.ValueCollection eventCollection = m_EventInfos.Values;
            foreach ( EventInfo eventInfo in eventCollection )
            {
                // Only Cop or Racer selects events; any other career value, such as
                // CareerType_ALL, matches neither branch and totals 0.
                if ( ( eventInfo.IsCopEvent() && careertype == CareerType.CareerType.CareerType_Cop )
                    || ( !eventInfo.IsCopEvent() && careertype == CareerType.CareerType.CareerType_Racer ) )
                {
                    // GetEventRating returns the best flag set, so a gold event scores 3 even
                    // though its silver and bronze flags are also set.
                    Rating rating = GetEventRating( eventInfo.GetEventID() );
                    if ( rating == Rating.BRONZE )
                        stars += 1;
                    else if ( rating == Rating.SILVER )
                        stars += 2;
                    else if ( rating == Rating.GOLD )
                        stars += 3;
                }
            }            
            return stars;
        }

        /// <summary>
        /// Sets each tier event's unlock state from CheckUnlocked without queuing unlock notices,
        /// and can lock as well as unlock; UpdateProgression is the path that reports new unlocks.
        /// </summary>
        public void InitProgression( String tierID )
        {
            Dictionary<String, EventInfo>.ValueCollection eventCollection = m_EventInfos.Values;

            if ( showDebug )
                Log.LogMessage( "Init Progression for tier '" + tierID + "'" );

            foreach ( EventInfo eventInfo in eventCollection )
            {
                if ( eventInfo.GetTierID() == tierID )
                {
                    eventInfo.SetUnlocked( CheckUnlocked( eventInfo ) );
                }
            }
        }

        public override void UpdateProgression()
        {
        }

        /// <summary>
        /// Clears every stored event and career flag, then resets the in-memory EventInfo entries.
        /// </summary>
        public override void ResetProgression()
        {
            // remove all event objects from the database.
            Database db = Application.GetApplication().GetSaveGame().GetDatabase();

            Object root = db.GetRoot();
            root.Unset( DATABASE_EVENT_ARRAY_ID );
            root.Unset( DATABASE_EVENT_TUTORIAL_COMPLETE_ID );
            root.Unset( DATABASE_EVENT_LAST_CAREER_RACED );
            root.Unset( DATABASE_EVENT_PLAYED_EMP_EVENT_ID );
            root.Unset( DATABASE_EVENT_PLAYED_ROADBLOCK_EVENT_ID );
            root.Unset( DATABASE_EVENT_PLAYED_SPIKESTRIP_ID );
            root.Unset( DATABASE_EVENT_PLAYED_JAMMER_EVENT_ID );
            root.Unset( DATABASE_EVENT_PLAYED_OVERDRIVE_EVENT_ID );
            root.Unset( DATABASE_EVENT_PLAYED_OILSLICK_ID );
            root.Unset( DATABASE_EVENT_SELECTED_ID );
            root.Unset( DATABASE_EVENT_HAS_UNFINISHED_ID );

            // Per-tier selected-event keys are built from tier IDs, so every tier in every career
            // is enumerated to unset each one.
            List<TierDescriptionComponent> tiers = new List<TierDescriptionComponent>();
            Application.GetApplication().GetGameDescription().GetTierDescriptions( tiers, CareerType.CareerType.CareerType_ALL );
            foreach ( TierDescriptionComponent tier in tiers )
            {
                root.Unset( tier.GetTierID() + DATABASE_SELECTED_EVENT_ID );
            }

            // reset event progression settings.
            Dictionary<String, EventInfo>.ValueCollection eventCollection = m_EventInfos.Values;
            foreach ( EventInfo eventInfo in eventCollection )
            {
                eventInfo.Reset();
            }
        }

        /// <summary>
        /// Only moves events from locked to unlocked. An unlocked event is never relocked here, and
        /// each fresh unlock queues one UnlockInfo through AddNewUnlock.
        /// </summary>
        public void UpdateProgression( String tierID )
        {
            Dictionary<String, EventInfo>.ValueCollection eventCollection = m_EventInfos.Values;

            if ( showDebug )
                Log.LogMessage( "Update Progression for tier '" + tierID + "'" );

            foreach ( EventInfo eventInfo in eventCollection )
            {
                if ( eventInfo.GetTierID() == tierID )
                {
                    bool previouslyUnlocked = eventInfo.IsUnlocked();                
                    bool unlocked = CheckUnlocked( eventInfo );                
                    if ( previouslyUnlocked == false )
                    {
                        if ( unlocked == true )
                        {
                            eventInfo.SetUnlocked( unlocked );

                            // create unlock
                            UnlockInfo unlockInfo = new UnlockInfo( eventInfo.GetEventID(), ProgressionType.ProgressionType.ProgressionType_Event );
                            AddNewUnlock( unlockInfo );
                        }
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Throws through GetEventInfo for an unknown ID; returns the cached flag without
        /// recomputing it.
        /// </summary>
        public bool IsEventUnlocked( String eventID )
        {
            EventInfo eventInfo = GetEventInfo( eventID );
            bool unlocked = eventInfo.IsUnlocked();

            if ( showDebug )
                Log.LogMessage( "Event '" + eventInfo.GetEventID() + "' in tier '" + eventInfo.GetTierID() + "' is unlocked (" + unlocked + ")" );

            return unlocked;
        }

        public void SetEventUnlocked( String eventID, bool unlocked )
        {
            if ( showDebug )
                Log.LogMessage( "Set unlocked to " + unlocked + " for event (" + eventID + ")" );

            EventInfo eventInfo = GetEventInfo( eventID );
            eventInfo.SetUnlocked( unlocked );
        }

        /// <summary>
        /// Lower rating values are better, so complete means any of gold, silver or bronze;
        /// GetEventRating gives UNRATED when no flag is set. Reading the rating also creates the
        /// stored object if missing.
        /// </summary>
        public bool IsEventComplete( String eventID )
        {
            bool complete = ( (int)GetEventRating( eventID ) <= (int)Rating.BRONZE );

            if (showDebug)
                Log.LogMessage( "Event '" + eventID + "' complete = " + complete );

            return complete;
        }

        public int GetEventsCompletedRequiredToUnlock( String eventID )
        {
            if ( showDebug )
                Log.LogMessage( "Event '" + eventID + "' events required to unlock: " );

            EventInfo eventInfo = GetEventInfo( eventID );
            return eventInfo.GetEventsCompletedRequiredToUnlock();
        }

        /// <summary>
        /// Returns required minus completed in the event's tier, which can be zero or negative once
        /// enough are done: required 5 with 3 completed gives 2, with 7 completed gives -2.
        /// </summary>
        public int GetAdditionalEventsCompletedRequiredToUnlock( String eventID )
        {
            if ( showDebug )
                Log.LogMessage( "Event '" + eventID + "' events additional required to unlock: " );

            EventInfo eventInfo = GetEventInfo( eventID );

            // Get the number of events the player has completed in this events tier.
            int playerTierEventsCompleted = Application.GetApplication().GetProgressionManager().GetNumberOfEventsCompletedInTier( eventInfo.GetTierID() );

            // Get the number of events that need to be completed to unlock this event.
            int requiredTierEventsCompleted = eventInfo.GetEventsCompletedRequiredToUnlock();
            int count = requiredTierEventsCompleted - playerTierEventsCompleted;
            
            if ( showDebug )
                Log.LogMessage( count );

            return count;
        }

        /// <summary>
        /// Returns the rank ID only while that rank is still locked; an event with no rank
        /// requirement, or whose rank is unlocked, yields "".
        /// </summary>
        public String GetAdditionalRankRequiredToUnlock( String eventID )
        {
            if ( showDebug )
                Log.LogMessage( "Event '" + eventID + "' additional rank required to unlock: " );

            EventInfo eventInfo = GetEventInfo( eventID );
            if ( ( eventInfo.GetRankRequiredToUnlockID().Length > 0 ) && ( !Application.GetApplication().GetProgressionManager().IsRankUnlocked( eventInfo.GetRankRequiredToUnlockID() ) ) )
            {
                if ( showDebug )
                    Log.LogMessage( eventInfo.GetRankRequiredToUnlockID() );
                return eventInfo.GetRankRequiredToUnlockID();
            }
            
            if ( showDebug )
                Log.LogMessage( "None" );

            return "";
        }

        /// <summary>
        /// Flags are checked from GOLD toward BRONZE, so the first set flag is the best one earned.
        /// Creates the stored object on first access.
        /// </summary>
        public Rating GetEventRating( String eventID )
        {
            if ( showDebug )
                Log.LogMessage( "Event '" + eventID + "' rating = " );

            Object obj = GetEventObject( eventID );

            // lower rating value, means a better rating.
            for ( int i = (int)Rating.GOLD; i <= (int)Rating.BRONZE; i++ )
            {
                Rating rating = (Rating)i;
                if ( obj.GetB( GetEventRatingAchievedID( rating ) ) )
                {
                    if (showDebug)
                        Log.LogMessage( rating );

                    return rating;
                }
            }

            if ( showDebug )
                Log.LogMessage( Rating.UNRATED );

            return Rating.UNRATED;
        }

        /// <summary>
        /// Sets the flag for the given rating and every worse one not already set, and never clears
        /// better flags. From UNRATED, setting SILVER sets SILVER and BRONZE and queues (UNRATED,
        /// SILVER) and (UNRATED, BRONZE).
        /// </summary>
        public void SetEventRating( String eventID, Rating rating )
        {
            Object obj = GetEventObject( eventID );

            // Read once before the loop, so every pair queued by this call shares the same
            // previous rating.
            Rating oldRating = GetEventRating( eventID );

            //lower rating value, means a better rating.
            for ( int i = (int)Rating.GOLD; i <= (int)Rating.BRONZE; i++ )
            {
                Rating r = (Rating)i;
                String id = GetEventRatingAchievedID( r );
                // r >= rating picks the given rating and the worse ones. A later GOLD call then
                // sets only GOLD and queues (SILVER, GOLD), and a worse rating after a better one
                // queues nothing.
                if ( ( r >= rating ) && ( !obj.GetB( id ) ) )
                {
                    obj.Set<bool>( id, true );
                    m_NewRatingsAchieved.Add( new KeyValuePair<Rating, Rating>( oldRating, r ) );
                }
            }
        }

        /// <summary>
        /// Checks a single flag. A gold event also reports silver and bronze as achieved because
        /// SetEventRating sets all three.
        /// </summary>
        public bool IsEventRatingAchieved( String eventID, Rating rating )
        {
            Object obj = GetEventObject( eventID );
            bool res = obj.GetB( GetEventRatingAchievedID( rating ) );

            if ( showDebug )
                Log.LogMessage( "Event '" + eventID + "' rating '" + rating + "' achieved = " + res );

            return res;
        }

        /// <summary>
        /// Returns the live list rather than a copy, so callers see later additions and clearing.
        /// </summary>
        public List<KeyValuePair<Rating, Rating>> GetEventNewRatingsAchieved()
        {
            return m_NewRatingsAchieved;
        }

        public void ResetEventNewRatingsAchieved()
        {
            m_NewRatingsAchieved.Clear();
        }

        /// <summary>
        /// Yields 0.0 for an event whose object was just created by GetEventObject.
        /// </summary>
        public float GetEventResult( String eventID )
        {
            Object obj = GetEventObject( eventID );

            float result = obj.GetFloat( DATABASE_EVENT_RESULT_ID );
          
            if ( showDebug )
                Log.LogMessage( "Event '" + eventID + "' result = " + result );

            return result;
        }

        public void SetEventResult( String eventID, float resultValue )
        {
            if ( showDebug )
                Log.LogMessage( "Set event '" + eventID + "' with result '" + resultValue + "'" );

            Object obj = GetEventObject( eventID );
            obj.Set<float>( DATABASE_EVENT_RESULT_ID, resultValue );
        }

        public bool HasUnfinishedEvent()
        {
            Database db = Application.GetApplication().GetSaveGame().GetDatabase();
            Object root = db.GetRoot();

            // check if the current career has an unfinished event.
            bool state = root.Get( DATABASE_EVENT_HAS_UNFINISHED_ID, false );
            
            return state;
        }

        public void SetHasUnfinishedEvent( bool hasUnfinished )
        {
            Database db = Application.GetApplication().GetSaveGame().GetDatabase();
            Object root = db.GetRoot();

            root.Set<bool >( DATABASE_EVENT_HAS_UNFINISHED_ID, hasUnfinished );

            if ( showDebug )
                Log.LogMessage( "Set has unfinished events '" + hasUnfinished + "'" );
        }

        public String GetSelectedEventID()
        {
            Database db = Application.GetApplication().GetSaveGame().GetDatabase();
            Object root = db.GetRoot();

            String eventID = root.Get( DATABASE_EVENT_SELECTED_ID );

            if ( showDebug )
                Log.LogMessage( "Selected event = " + eventID );

            return eventID;
        }

        /// <summary>
        /// Falls back to "" when no event has been selected in that tier.
        /// </summary>
        public String GetSelectedEventIDInTier( String tierID )
        {
            Database db = Application.GetApplication().GetSaveGame().GetDatabase();
            Object root = db.GetRoot();

            String eventID = root.Get( tierID + DATABASE_SELECTED_EVENT_ID, "" );

            if ( showDebug )
                Log.LogMessage( "Selected event = " + eventID );

            return eventID;
        }

        /// <summary>
        /// Writes both the global selection and the per-tier selection under the event's own tier.
        /// The tier lookup happens after the global write.
        /// </summary>
        public void SetSelectedEventID( String eventID )
        {
            Database db = Application.GetApplication().GetSaveGame().GetDatabase();
            Object root = db.GetRoot();

            root.Set( DATABASE_EVENT_SELECTED_ID, eventID );
            root.Set( GetEventInfo( eventID ).GetTierID() + DATABASE_SELECTED_EVENT_ID, eventID );

            if (showDebug)
                Log.LogMessage( "Set selected event  = " + eventID );
        }

        public bool IsTutorialComplete()
        {
            Database db = Application.GetApplication().GetSaveGame().GetDatabase();
            Object root = db.GetRoot();

            return root.Get( DATABASE_EVENT_TUTORIAL_COMPLETE_ID, false );
        }

        public void SetTutorialComplete( bool tutorialComplete )
        {
            Database db = Application.GetApplication().GetSaveGame().GetDatabase();
            Object root = db.GetRoot();

            root.Set(  DATABASE_EVENT_TUTORIAL_COMPLETE_ID, tutorialComplete );
        }

        /// <summary>
        /// Stores the new career, then sends a swap message to the server only when a previous
        /// career was recorded (nonzero), it differs, and trial mode is off.
        /// </summary>
        public void SetLastCareerRaced( CareerType.CareerType careerType )
        {
            Database db = Application.GetApplication().GetSaveGame().GetDatabase();
            Object root = db.GetRoot();

            // log progression state.
            int lastCareer = root.Get( DATABASE_EVENT_LAST_CAREER_RACED, 0);
            
            root.Set( DATABASE_EVENT_LAST_CAREER_RACED, (int)careerType );

            if ( lastCareer != 0 && lastCareer != (int)careerType && !SYDARO.TrialMode )
            {
                String careerChange = "Unknown";
                // Careers other than Cop and Racer are reported as "Unknown".
                switch (careerType) 
                {
                    case CareerType.CareerType.CareerType_Cop:
                        careerChange = "Swapped to Cop";
                        break;

                    case CareerType.CareerType.CareerType_Racer:
                        careerChange = "Swapped to Racer";
                        break;
                }

                IPSP.GetIPSP().LogEAServer( 1091, 15, careerChange );
            }
        }

        /// <summary>
        /// Each power-up has its own root flag; IDs outside the six cases are ignored.
        /// </summary>
        public void SetPowerupEventPlayed( PowerUpID powerupID, bool eventPlayed )
        {
            Database db = Application.GetApplication().GetSaveGame().GetDatabase();
            Object root = db.GetRoot();

            switch (powerupID)
            {
                case PowerUpID.EMP:
                    root.Set( DATABASE_EVENT_PLAYED_EMP_EVENT_ID, eventPlayed );
                    break;
                case PowerUpID.Roadblock:
                    root.Set( DATABASE_EVENT_PLAYED_ROADBLOCK_EVENT_ID, eventPlayed );
                    break;
                case PowerUpID.SpikeStrip:
                    root.Set( DATABASE_EVENT_PLAYED_SPIKESTRIP_ID, eventPlayed );
                    break;
                case PowerUpID.Jammer:
                    root.Set( DATABASE_EVENT_PLAYED_JAMMER_EVENT_ID, eventPlayed );
                    break;
                case PowerUpID.Overdrive:
                    root.Set( DATABASE_EVENT_PLAYED_OVERDRIVE_EVENT_ID, eventPlayed );
                    break;
                case PowerUpID.OilSlick:
                    root.Set( DATABASE_EVENT_PLAYED_OILSLICK_ID, eventPlayed );
                    break;
            }
        }

        /// <summary>
        /// Power-up IDs without a stored flag, and flags never written, both read as false.
        /// </summary>
        public bool GetPowerupEventPlayed( PowerUpID powerupID )
        {
            Database db = Application.GetApplication().GetSaveGame().GetDatabase();
            Object root = db.GetRoot();

            switch (powerupID)
            {
                case PowerUpID.EMP:
                    return root.Get( DATABASE_EVENT_PLAYED_EMP_EVENT_ID, false );

                case PowerUpID.Roadblock:
                    return root.Get( DATABASE_EVENT_PLAYED_ROADBLOCK_EVENT_ID, false );

                case PowerUpID.SpikeStrip:
                    return root.Get( DATABASE_EVENT_PLAYED_SPIKESTRIP_ID, false );

                case PowerUpID.Jammer:
                    return root.Get( DATABASE_EVENT_PLAYED_JAMMER_EVENT_ID, false );

                case PowerUpID.Overdrive:
                    return root.Get( DATABASE_EVENT_PLAYED_OVERDRIVE_EVENT_ID, false );

                case PowerUpID.OilSlick:
                    return root.Get( DATABASE_EVENT_PLAYED_OILSLICK_ID, false );

                default:
                    return false;
            }
        }

        /// <summary>
        /// Shorthand for requiring gold on every event of the career.
        /// </summary>
        public bool IsCareerComplete( CareerType.CareerType careerType )
        {
            return IsCareerComplete( careerType, Rating.GOLD );
        }

        #region private helper methods

        /// <summary>
        /// An event unlocks only if its tier is unlocked, enough events in that tier are completed,
        /// and its rank is unlocked when one is named. A locked tier returns at once without the
        /// other checks.
        /// </summary>
        private bool CheckUnlocked( EventInfo eventInfo )
        {
            bool unlocked = true;

            if ( showDebug )
                Log.LogMessage( " - Check Unlocked for event '" + eventInfo.GetEventID() + "' in tier '" + eventInfo.GetTierID() + "'" );

            // First we should make sure the tier this event is part of is unlocked.
            bool tierUnlocked = Application.GetApplication().GetProgressionManager().IsTierUnlocked( eventInfo.GetTierID() );
            
            if ( showDebug )
                Log.LogMessage( "   * tier unlocked = " + tierUnlocked );

            if ( tierUnlocked == false )
            {
                unlocked = false;
                return false;
            }

            // Get the number of events the player has completed in this events tier.
            int playerTierEventsCompleted = Application.GetApplication().GetProgressionManager().GetNumberOfEventsCompletedInTier( eventInfo.GetTierID() );

            // Get the number of events that need to be completed to unlock this event.
            int requiredTierEventsCompleted = eventInfo.GetEventsCompletedRequiredToUnlock();

            // With 3 required and 3 completed the test passes; needing 0 passes even for a player
            // with none.
            bool eventsCompleted = requiredTierEventsCompleted <= playerTierEventsCompleted;

            if ( showDebug )
                Log.LogMessage( "   * events completed in tier = " + eventsCompleted + " (" + playerTierEventsCompleted + "/" + requiredTierEventsCompleted + ")" );
            
            // Non-short-circuit &, so the rank check below still runs and logs even when
            // eventsCompleted is false.
            unlocked = unlocked & eventsCompleted;
            
            // check if there is a required rank.
            if ( eventInfo.GetRankRequiredToUnlockID().Length > 0 )
            {
                // Check the player has unlocked the required rank
                bool rankUnlocked = Application.GetApplication().GetProgressionManager().IsRankUnlocked( eventInfo.GetRankRequiredToUnlockID() );

                if ( showDebug )
                    Log.LogMessage( "   * rank unlocked = " + rankUnlocked );

                unlocked = unlocked & rankUnlocked;
            }

            if ( showDebug )
                Log.LogMessage( "   = event unlocked = " + unlocked );

            return unlocked;
        }

        /// <summary>
        /// Central lookup used by most public methods; an ID missing from m_EventInfos throws
        /// KeyNotFoundException.
        /// </summary>
        private EventInfo GetEventInfo( String eventID )
        {
            EventInfo info = m_EventInfos[ eventID ];

            if ( showDebug )
                Log.LogMessage( "Get event info for event '" + eventID + "', in tier '" + info.GetTierID() + "'" );

            return info;
        }

        /// <summary>
        /// Lazily creates the stored object. An EventInfo without a valid object gets a new default
        /// object appended to the "Events" array, and the array itself is created and set on the
        /// root if absent.
        /// </summary>
        private Object GetEventObject( String eventID )
        {
            EventInfo info = GetEventInfo( eventID );
            Object obj = info.GetObject();
            if ( !obj.IsValid() )
            {
                Database db = Application.GetApplication().GetSaveGame().GetDatabase();
                Object root = db.GetRoot();

                Array eventObjects = root.GetArray( DATABASE_EVENT_ARRAY_ID );
                if ( !eventObjects.IsValid() )
                {
                    eventObjects = db.CreateArray( new FieldType( cynovik.serialization.serialization.PrimitiveType.PrimitiveTypeReference), 0 );
                    root.Set<Array>( DATABASE_EVENT_ARRAY_ID, eventObjects );
                }

                obj = CreateNewEventObject( eventID );
                // Grows the array by one, then writes the new object at the new last index, Size()
                // - 1.
                eventObjects.Resize( eventObjects.Size() + 1 );
                eventObjects.Set<Object>( eventObjects.Size() - 1, obj );

                // Linking the object to the EventInfo keeps later calls from appending a second
                // object for the same event.
                info.SetObject( obj );
            }

            return obj;
        }

        /// <summary>
        /// Any career other than Racer counts as cop, CareerType_ALL included. Each matching event
        /// is checked for the given flag, and the first miss returns false. No matching events
        /// returns true.
        /// </summary>
        public bool IsCareerComplete( CareerType.CareerType careerType, Rating rating )
        {            
            bool isCop = true;
            if ( careerType == CareerType.CareerType.CareerType_Racer )
                isCop = false;

            if ( showDebug )
                Log.LogMessage( "Is career '" + careerType + "' complete with rating '" + rating + "' = " );

            Dictionary<String, EventInfo>.ValueCollection eventCollection = m_EventInfos.Values;
            foreach ( EventInfo eventInfo in eventCollection )
            {
                if ( ( eventInfo.IsCopEvent() && isCop != false ) || ( !eventInfo.IsCopEvent() && isCop == false ) )
                {
                    // Goes through GetEventObject, so checking completion creates stored objects
                    // for events not yet played.
                    if ( !IsEventRatingAchieved( eventInfo.GetEventID(), rating ) )
                    {
                        if ( showDebug )
                            Log.LogMessage( false );

                        return false;
                    }
                }
            }
            
            if ( showDebug )
                Log.LogMessage( true );

            return true;
        }

        /// <summary>
        /// New objects start with all medal flags false and result 0.0, which GetEventRating reads
        /// as UNRATED. The caller must append the object to the array.
        /// </summary>
        private Object CreateNewEventObject( String eventID )
        {
            EventInfo info = GetEventInfo( eventID );

            Database db = Application.GetApplication().GetSaveGame().GetDatabase();

            Object obj = db.CreateObject();
            obj.Set( DATABASE_EVENT_ID, info.GetEventID() );
            obj.Set<bool>( DATABASE_EVENT_GOLD_RATING_ACHIEVED_ID, false );
            obj.Set<bool>( DATABASE_EVENT_SILVER_RATING_ACHIEVED_ID, false );
            obj.Set<bool>( DATABASE_EVENT_BRONZE_RATING_ACHIEVED_ID, false );
            obj.Set<float>( DATABASE_EVENT_RESULT_ID, 0.0f );

            info.SetObject( obj );

            return obj;
        }

        /// <summary>
        /// Maps the three medal ratings to their flag keys; any other rating, such as UNRATED,
        /// returns "".
        /// </summary>
        private String GetEventRatingAchievedID( Rating rating )
        {
            if ( rating == Rating.BRONZE )
                return DATABASE_EVENT_BRONZE_RATING_ACHIEVED_ID;
            
            if ( rating == Rating.SILVER )
                return DATABASE_EVENT_SILVER_RATING_ACHIEVED_ID;
            
            if ( rating == Rating.GOLD )
                return DATABASE_EVENT_GOLD_RATING_ACHIEVED_ID;
            
            return "";
        }



        #endregion

    }
}
