/*
 * Describes one career tier. LoadData reads the tier's name and unlock requirements and
 * deserializes one event prefab per listed filename, keeping the prefab actor, its
 * RaceDescriptionComponent and its race ID in three parallel lists. The tier ID and parent career
 * are not read from the data and must be supplied by the owner through their setters. SetIsCopTier
 * pushes the cop flag down to every loaded race, so it affects races only when called after
 * LoadData.
 */
using System.Collections.Generic;
using sydaro.event_;
using sydaro.event_.Rating;
using sydaro.event_.description;
using cynovik.app;
using cynovik.componentsold;
using cynovik.m3g;
using cynovik.serialization;

namespace sydaro.gamedata
{
    public class TierDescriptionComponent : Component
    {
        static ComponentType result = new ComponentType( "TierDescriptionComponent",
                                                          Component.Type(),
                                                          Create,
                                                          Deserialize );

        public static ComponentType Type() { return result; }

        public override ComponentType GetType()
        {
            return Type();
        }

        public static Component Create()
        {
            return new TierDescriptionComponent();
        }

        public static void Deserialize( Component component, Object object_, SceneDeserializer sceneDeserializer )
        {
            TierDescriptionComponent tierDescriptionComponent = component as TierDescriptionComponent;
            tierDescriptionComponent.LoadData( sceneDeserializer, object_ );
        }

        /// <summary>
        /// These defaults hold until LoadData runs: a cop tier with no event requirement and a
        /// BRONZE rating requirement.
        /// </summary>
        public TierDescriptionComponent()
        {
            m_TierID = null;
            m_TierName = null;
            m_IsCopTier = true;

            m_RaceDescriptionActors = new List< Actor >();
            m_RaceDescriptions = new List< RaceDescriptionComponent >();
            m_RaceIDs = new List< string >();

            m_EventsRequiredToUnlock = 0;
            m_RatingRequiredToUnlock = Rating.BRONZE;
        }

        public override void LoadData( ISceneLookup lookup, Object object_ )
        {
            base.LoadData( lookup, object_ );

            m_TierName      = object_.GetString( "TierName" );
            m_EventsRequiredToUnlock = object_.GetInt( "EventsRequiredToUnlock" );
            // The stored integer is cast directly to the Rating enum.
            m_RatingRequiredToUnlock = (Rating)( object_.GetInt( "RatingRequiredToUnlock" ) );
            // The rank requirement is optional: a missing key yields the fallback passed here.
            m_RankRequiredToUnlockID = object_.GetString( "RankRequiredToUnlock", "" );

            Array eventPrefabsArray = object_.GetArray( "EventPrefabFilenames" );
            for ( int i = 0; i < eventPrefabsArray.Size(); i++ )
            {   
                // Each entry's Filename F loads /published/event/F.prefabs.sb. The bare F becomes
                // the race ID, and the full path is stored on the race as its filename.
                string filename = eventPrefabsArray.GetObject( i ).GetString( "Filename" );
                string prefabFilename = "/published/event/" + filename + ".prefabs.sb";
                ObjectCache objCache = Application.GetApplication().GetM3GCache();
                Actor raceDescriptionActor = SceneDeserializer.DeserializePrefab( prefabFilename, "root", objCache );

                RaceDescriptionComponent raceDescription = raceDescriptionActor.GetComponent < RaceDescriptionComponent > ( RaceDescriptionComponent.Type() );
                raceDescription.SetFilename( prefabFilename );
                raceDescription.SetRaceID( filename );
                raceDescription.SetParentTier( this );

                // All three lists are appended together, so index i refers to the same event in
                // each. Keep them in step when changing this loop.
                m_RaceDescriptionActors.Add( raceDescriptionActor );
                m_RaceDescriptions.Add( raceDescription );
                m_RaceIDs.Add( filename );
            }            
        }

        // Getters...
        public string GetTierID() { return m_TierID; }
        public string GetTierName() { return m_TierName; }
        public bool IsCopTier() { return m_IsCopTier; }
        public List< Actor > GetRaceDescriptionActors() { return m_RaceDescriptionActors; }
        public List< RaceDescriptionComponent > GetRaceDescriptions() { return m_RaceDescriptions; }
        public List< string > GetRaceIDs() { return m_RaceIDs; }
        public CareerDescriptionComponent GetParentCareer() { return m_ParentCareer; }
        public int GetEventsRequiredToUnlock() { return m_EventsRequiredToUnlock; }
        public Rating GetRatingRequiredToUnlock() { return m_RatingRequiredToUnlock; }
        public string GetRankRequiredToUnlockID() { return m_RankRequiredToUnlockID; }

        /// <summary>
        /// Linear search by race ID that returns the first match, or null when the tier has no such
        /// race.
        /// </summary>
        public RaceDescriptionComponent GetRaceDescription( string raceID )
        {
            foreach( RaceDescriptionComponent raceDesc in m_RaceDescriptions )
            {
                if ( raceDesc.GetRaceID() == raceID )
                {
                    return raceDesc;
                }
            }

            return null;
        }

        /// <summary>
        /// Indexes the list directly, so an index outside 0 to Count-1 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public RaceDescriptionComponent GetRaceDescription( int index )
        {
            return m_RaceDescriptions[ index ];
        }
        
        // Setters...
        public void SetTierID( string tierID ) { m_TierID = tierID; }
        /// <summary>
        /// Also sets the cop flag on each race already loaded. Races added by a later LoadData keep
        /// whatever flag they had.
        /// </summary>
        public void SetIsCopTier( bool isCopTier ) 
        { 
            m_IsCopTier = isCopTier;

            foreach ( RaceDescriptionComponent raceDescComp in m_RaceDescriptions )
            {
                raceDescComp.SetIsCopEvent( isCopTier );
            }
        }
        public void SetParentCareer( CareerDescriptionComponent parent ) { m_ParentCareer = parent; }

        string m_TierID;
        string m_TierName;
        bool m_IsCopTier;

        int m_EventsRequiredToUnlock;
        Rating m_RatingRequiredToUnlock;
        string m_RankRequiredToUnlockID;

        List< Actor > m_RaceDescriptionActors;
        List< RaceDescriptionComponent > m_RaceDescriptions;
        List< string > m_RaceIDs;

        CareerDescriptionComponent m_ParentCareer;    
    }
}
