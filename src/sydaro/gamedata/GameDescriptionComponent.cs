/*
 * Loads the cop and racer career prefabs named in the serialized data and answers game-wide
 * queries about their cars, ranks, tiers and races. LoadData must run first. It deserializes each
 * career prefab, keeps its CareerDescriptionComponent, gives it the bare filename as career ID and
 * this object as parent, then registers every race ID and car ID with the autolog utilities under
 * running indices. Single-career queries pick a career by testing the type for equality, while
 * list queries test flag bits and put cop entries before racer ones. The car, rank and race list
 * queries refill and return shared member lists, so each call overwrites what an earlier call
 * returned.
 */
using System.Collections.Generic;
using sydaro.event_.description;
using sydaro.car;
using cynovik.app;
using cynovik.componentsold;
using cynovik.m3g;
using cynovik.serialization;

namespace sydaro.gamedata
{
    public class GameDescriptionComponent : Component
    {
        /// <summary>
        /// Registers the component under its type name, with Component as its parent type, Create
        /// as its factory and Deserialize as its loader for scene deserialization.
        /// </summary>
        private static ComponentType result = new ComponentType( "GameDescriptionComponent",
                                                                 Component.Type(),
                                                                 Create,
                                                                 Deserialize );

        public static ComponentType Type() { return result; }

        public GameDescriptionComponent()
        {
            m_CarDescriptions = new List< CarDescriptionComponent >();
            m_RankDescriptions = new List < RankDescriptionComponent>();
            m_RaceDescriptions = new List< RaceDescriptionComponent >();
        }

        public override ComponentType GetType()
        {
            return Type();
        }

        public static Component Create()
        {
            return new GameDescriptionComponent();
        }

        /// <summary>
        /// The scene deserializer is passed on as the ISceneLookup that LoadData reads references
        /// through.
        /// </summary>
        public static void Deserialize( Component component, Object object_, SceneDeserializer sceneDeserializer )
        {
            GameDescriptionComponent gdc = component as GameDescriptionComponent;
            gdc.LoadData( sceneDeserializer, object_ );
        }

        /// <summary>
        /// Every query method below reads the two career fields set here, so none of them can be
        /// used before this has run.
        /// </summary>
        public override void LoadData( ISceneLookup lookup, Object object_ )
        {         
            base.LoadData( lookup, object_ );

            ObjectCache objCache = Application.GetApplication().GetM3GCache();

            string copCareerPrefabFilename = object_.GetString( "CopCareerPrefabFilename" );
            string racerCareerPrefabFilename = object_.GetString( "RacerCareerPrefabFilename" );

            // Builds each prefab path from the bare filename: a value F becomes
            // /published/careers/F.prefabs.sb. The bare F is reused below as the career ID.
            string copCareerPrefab = "/published/careers/" + copCareerPrefabFilename + ".prefabs.sb";
            string racerCareerPrefab = "/published/careers/" + racerCareerPrefabFilename + ".prefabs.sb";

            // Takes the CareerDescriptionComponent from the prefab's root actor. The actor itself
            // is also kept in a field alongside the component.
            Actor copCareerActor = SceneDeserializer.DeserializePrefab( copCareerPrefab, "root", objCache );
            m_CopCareerDescriptionActor = copCareerActor ;
            m_CopCareerDescription = copCareerActor.GetComponent< CareerDescriptionComponent >( CareerDescriptionComponent.Type() );
            m_CopCareerDescription.SetCareerID( copCareerPrefabFilename );
            m_CopCareerDescription.SetParentGame( this );

            Actor racerCareerActor = SceneDeserializer.DeserializePrefab( racerCareerPrefab, "root", objCache );
            m_RacerCareerDescriptionActor = racerCareerActor;
            m_RacerCareerDescription = racerCareerActor.GetComponent< CareerDescriptionComponent >( CareerDescriptionComponent.Type() );
            m_RacerCareerDescription.SetCareerID( racerCareerPrefabFilename );
            m_RacerCareerDescription.SetParentGame( this );

            // Autolog IDS...
            int eventIDStringCounter = 0;
            // Event indices run across both careers, cop first. If the cop career has two tiers
            // with 3 and 2 races, those races get indices 0 to 4 and the first racer race gets 5,
            // so reordering these loops renumbers every logged ID.
            List < TierDescriptionComponent > copTierDescriptions = m_CopCareerDescription.GetTierDescriptions();
            for ( int i = 0; i < copTierDescriptions.Count; i++ )
            {
                List< RaceDescriptionComponent > raceDescriptions = copTierDescriptions[ i ].GetRaceDescriptions();
                for ( int j = 0; j < raceDescriptions.Count; j++ )
                {
                    general.http.autolog.AutologUtilities.SetEventIDString( eventIDStringCounter++, raceDescriptions[ j ].GetRaceID() );
                }
            }

            List < TierDescriptionComponent > racerTierDescriptions = m_RacerCareerDescription.GetTierDescriptions();
            for ( int i = 0; i < racerTierDescriptions.Count; i++ )
            {
                List< RaceDescriptionComponent > raceDescriptions = racerTierDescriptions[ i ].GetRaceDescriptions();
                for ( int j = 0; j < raceDescriptions.Count; j++ )
                {
                    general.http.autolog.AutologUtilities.SetEventIDString( eventIDStringCounter++, raceDescriptions[ j ].GetRaceID() );
                }
            }

            // Vehicle indices restart at zero and follow the same order, cop cars then racer cars,
            // independently of the event counter.
            int vehicleIDStringCounter = 0;
            List < CarDescriptionComponent > copCarDescriptions = m_CopCareerDescription.GetCarDescriptions();
            for ( int i = 0; i < copCarDescriptions.Count; i++ )
            {
                general.http.autolog.AutologUtilities.SetVehicleIDString( vehicleIDStringCounter++, copCarDescriptions[ i ].GetID() );
            }

            List < CarDescriptionComponent > racerCarDescriptions = m_RacerCareerDescription.GetCarDescriptions();
            for ( int i = 0; i < racerCarDescriptions.Count; i++ )
            {
                general.http.autolog.AutologUtilities.SetVehicleIDString( vehicleIDStringCounter++, racerCarDescriptions[ i ].GetID() );
            }
        }

        /// <summary>
        /// Only CareerType_Cop selects the cop career; every other value, including a combined flag
        /// value, returns the racer career. The same equality test routes GetCarDescription,
        /// GetCarDescriptionIndex, GetStartingCarIDs and GetStartingTierID.
        /// </summary>
        public CareerDescriptionComponent GetCareerDescription( CareerType.CareerType careerType )
        {
            if ( careerType == CareerType.CareerType.CareerType_Cop ) 
            {
                return m_CopCareerDescription;
            }
            else
            {
                return m_RacerCareerDescription;
            }
        }

        /// <summary>
        /// Passes CareerType_ALL to the flag-testing overload, so the result holds whichever
        /// careers' cars that value's bits select.
        /// </summary>
        public List < CarDescriptionComponent > GetCarDescriptions()
        {
            return GetCarDescriptions( CareerType.CareerType.CareerType_ALL );
        }

        public List < CarDescriptionComponent > GetCarDescriptions( CareerType.CareerType careerType )
        {
            // The member list is cleared, refilled and returned itself on every call, so a caller
            // holding an earlier result sees it replaced. Copy the list to keep it.
            m_CarDescriptions.Clear();

            // Each bit is tested on its own: a value with both bits set yields cop cars followed
            // by racer cars, and a value with neither bit set yields an empty list.
            if ( ( careerType & CareerType.CareerType.CareerType_Cop ) != 0 ) 
            {
                List < CarDescriptionComponent > copCarDescriptions = m_CopCareerDescription.GetCarDescriptions();
                foreach ( CarDescriptionComponent carDesc in copCarDescriptions )
                {
                    m_CarDescriptions.Add( carDesc );
                }
            }

            if ( ( careerType & CareerType.CareerType.CareerType_Racer ) != 0 ) 
            {
                List < CarDescriptionComponent > racerCarDescriptions = m_RacerCareerDescription.GetCarDescriptions();
                foreach ( CarDescriptionComponent carDesc in racerCarDescriptions )
                {
                    m_CarDescriptions.Add( carDesc );
                }
            }

            return m_CarDescriptions;
        }

        public CarDescriptionComponent GetCarDescription( string carID, CareerType.CareerType careerType )
        {
            if ( careerType == CareerType.CareerType.CareerType_Cop ) 
            {
                return m_CopCareerDescription.GetCarDescription( carID );
            }
            else
            {
                return m_RacerCareerDescription.GetCarDescription( carID );
            }
        }

        public int GetCarDescriptionIndex( string carID, CareerType.CareerType careerType )
        {
            if ( careerType == CareerType.CareerType.CareerType_Cop ) 
            {
                return m_CopCareerDescription.GetCarDescriptionIndex( carID );
            }
            else
            {
                return m_RacerCareerDescription.GetCarDescriptionIndex( carID );
            }
        }

        public List < string > GetStartingCarIDs( CareerType.CareerType careerType )
        {
            if ( careerType == CareerType.CareerType.CareerType_Cop ) 
            {
                return m_CopCareerDescription.GetStartingCarIDs();
            }
            else
            {
                return m_RacerCareerDescription.GetStartingCarIDs();
            }
        }

        public List < RankDescriptionComponent > GetRankDescriptions( CareerType.CareerType careerType )
        {
            // Follows the same shared-list pattern as GetCarDescriptions: the list is cleared here
            // and cop ranks are appended before racer ranks.
            m_RankDescriptions.Clear();

            if ( ( careerType & CareerType.CareerType.CareerType_Cop ) != 0 ) 
            {
                List < RankDescriptionComponent > copRanks = m_CopCareerDescription.GetRankDescriptions();
                foreach ( RankDescriptionComponent rankDesc in copRanks )
                {
                    m_RankDescriptions.Add( rankDesc );
                }
            }

            if ( ( careerType & CareerType.CareerType.CareerType_Racer ) != 0 ) 
            {
                List < RankDescriptionComponent > racerRanks = m_RacerCareerDescription.GetRankDescriptions();
                foreach ( RankDescriptionComponent rankDesc in racerRanks )
                {
                    m_RankDescriptions.Add( rankDesc );
                }
            }

            return m_RankDescriptions;
        }

        /// <summary>
        /// Searches cop ranks before racer ranks and returns the first ID match, so an ID present
        /// in both careers resolves to the cop rank. Returns null when nothing matches.
        /// </summary>
        public RankDescriptionComponent GetRankDescription( string rankID )
        {
            List< RankDescriptionComponent > copRanks = m_CopCareerDescription.GetRankDescriptions();
            foreach( RankDescriptionComponent rankDesc in copRanks )
            {
                if ( rankDesc.GetRankID() == rankID )
                {
                    return rankDesc;
                }
            }

            List< RankDescriptionComponent > racerRanks = m_RacerCareerDescription.GetRankDescriptions();
            foreach( RankDescriptionComponent rankDesc in racerRanks )
            {
                if ( rankDesc.GetRankID() == rankID )
                {
                    return rankDesc;
                }
            }

            return null;
        }

        /// <summary>
        /// Any type other than CareerType_Racer, combined flags included, reads the cop career
        /// here. GetCareerDescription does the opposite and defaults to racer.
        /// </summary>
        public RankDescriptionComponent GetCurrentRank( CareerType.CareerType careerType, int careerPoints )
        {
            CareerDescriptionComponent careerDescription = m_CopCareerDescription;
            if ( careerType == CareerType.CareerType.CareerType_Racer )
                careerDescription = m_RacerCareerDescription;

            List< RankDescriptionComponent > rankDescriptions = careerDescription.GetRankDescriptions();
            // Walks from the last rank down to index 1 and returns the first rank whose required
            // points the player has reached, which assumes ranks are ordered by rising
            // requirement. With requirements 0, 100 and 250, a score of 180 skips index 2 and
            // returns index 1.
            for ( int i = rankDescriptions.Count - 1; i > 0; i-- )
            {
                RankDescriptionComponent rankDesc = rankDescriptions[ i ];
                if ( careerPoints >= rankDesc.GetCareerPointsRequired() )
                {
                    return rankDesc;
                }
            }

            // Index 0 is returned whenever no higher rank qualifies, whatever its own requirement.
            // The career must have at least one rank, or this index throws.
            return rankDescriptions[ 0 ];
        }

        /// <summary>
        /// Returns the first rank in list order whose requirement exceeds careerPoints. With
        /// requirements 0, 100 and 250, a score of 180 gives the 250 rank, and 250 or more gives
        /// null. The career is chosen the same way as in GetCurrentRank.
        /// </summary>
        public RankDescriptionComponent GetNextRank( CareerType.CareerType careerType, int careerPoints )
        {
            CareerDescriptionComponent careerDescription = m_CopCareerDescription;
            if ( careerType == CareerType.CareerType.CareerType_Racer )
                careerDescription = m_RacerCareerDescription;

            List< RankDescriptionComponent > rankDescriptions = careerDescription.GetRankDescriptions();
            foreach( RankDescriptionComponent rankDesc in rankDescriptions )
            {
                if ( careerPoints < rankDesc.GetCareerPointsRequired() )
                {
                    return rankDesc;
                }
            }

            return null;
        }

        public string GetStartingTierID( CareerType.CareerType careerType )
        {
            if ( careerType == CareerType.CareerType.CareerType_Cop ) 
            {
                return m_CopCareerDescription.GetStartingTierID();
            }
            else
            {
                return m_RacerCareerDescription.GetStartingTierID();
            }
        }

        /// <summary>
        /// Fills a list supplied by the caller instead of a member list, clearing it first, so the
        /// result does not collide with other queries. Cop tiers come before racer tiers.
        /// </summary>
        public void GetTierDescriptions( List< TierDescriptionComponent > tierDescriptions, CareerType.CareerType careerType )
        {
            tierDescriptions.Clear();

            if ( ( careerType & CareerType.CareerType.CareerType_Cop ) != 0 ) 
            {
                List < TierDescriptionComponent > copTierDescriptions = m_CopCareerDescription.GetTierDescriptions();
                foreach ( TierDescriptionComponent tierDesc in copTierDescriptions )
                {
                    tierDescriptions.Add( tierDesc );
                }
            }

            if ( ( careerType & CareerType.CareerType.CareerType_Racer ) != 0 ) 
            {
                List < TierDescriptionComponent > racerTierDescriptions = m_RacerCareerDescription.GetTierDescriptions();
                foreach ( TierDescriptionComponent tierDesc in racerTierDescriptions )
                {
                    tierDescriptions.Add( tierDesc );
                }
            }
        }

        /// <summary>
        /// Cop tiers are searched first, so a tier ID present in both careers resolves to the cop
        /// tier. Returns null when neither career matches.
        /// </summary>
        public TierDescriptionComponent GetTierDescription( string tierID )
        {
            List < TierDescriptionComponent > copTierDescriptions = m_CopCareerDescription.GetTierDescriptions();
            foreach ( TierDescriptionComponent tierDesc in copTierDescriptions )
            {
                if ( tierDesc.GetTierID() == tierID )
                {
                    return tierDesc;
                }
            }

            List < TierDescriptionComponent > racerTierDescriptions = m_RacerCareerDescription.GetTierDescriptions();
            foreach ( TierDescriptionComponent tierDesc in racerTierDescriptions )
            {
                if ( tierDesc.GetTierID() == tierID )
                {
                    return tierDesc;
                }
            }

            return null;
        }

        public List < RaceDescriptionComponent > GetRaceDescriptions()
        {
            return GetRaceDescriptions( CareerType.CareerType.CareerType_ALL );
        }

        /// <summary>
        /// Flattens races tier by tier into the shared member list, cop career first, keeping each
        /// tier's race order.
        /// </summary>
        public List < RaceDescriptionComponent > GetRaceDescriptions( CareerType.CareerType careerType )
        {
            m_RaceDescriptions.Clear();

            if ( ( careerType & CareerType.CareerType.CareerType_Cop ) != 0 )  
            {
                List < TierDescriptionComponent > copTierDescriptions = m_CopCareerDescription.GetTierDescriptions();
                foreach ( TierDescriptionComponent tierDesc in copTierDescriptions )
                {
                    List < RaceDescriptionComponent > raceDescriptions = tierDesc.GetRaceDescriptions();
                    foreach ( RaceDescriptionComponent raceDesc in raceDescriptions )
                    {
                        m_RaceDescriptions.Add( raceDesc );
                    }
                }
            }

            if ( ( careerType & CareerType.CareerType.CareerType_Racer ) != 0 )  
            {
                List < TierDescriptionComponent > racerTierDescriptions = m_RacerCareerDescription.GetTierDescriptions();
                foreach ( TierDescriptionComponent tierDesc in racerTierDescriptions )
                {
                    List < RaceDescriptionComponent > raceDescriptions = tierDesc.GetRaceDescriptions();
                    foreach ( RaceDescriptionComponent raceDesc in raceDescriptions )
                    {
                        m_RaceDescriptions.Add( raceDesc );
                    }
                }
            }

            return m_RaceDescriptions;
        }

        /// <summary>
        /// The tier is looked up only in the career chosen by equality with CareerType_Cop. If that
        /// career has no such tier, tierDesc is null and the call that follows throws, so tierID
        /// must belong to that career.
        /// </summary>
        public RaceDescriptionComponent GetRaceDescription( CareerType.CareerType careerType, string tierID, string eventID )
        {
            TierDescriptionComponent tierDesc;
            if ( careerType == CareerType.CareerType.CareerType_Cop )
            {
                tierDesc = m_CopCareerDescription.GetTierDescription( tierID );
            }
            else
            {
                tierDesc = m_RacerCareerDescription.GetTierDescription( tierID );
            }

            RaceDescriptionComponent raceDesc = tierDesc.GetRaceDescription( eventID );

            return raceDesc;
        }

        /// <summary>
        /// Goes through GetRaceDescriptions, which refills the shared race list, so a list returned
        /// by an earlier GetRaceDescriptions call is rebuilt as a side effect. With duplicate IDs
        /// the cop race is returned.
        /// </summary>
        public RaceDescriptionComponent GetRaceDescription( string eventID )
        {
            List< RaceDescriptionComponent > raceDescriptions = GetRaceDescriptions();

            foreach( RaceDescriptionComponent raceDesc in raceDescriptions )
            {
                if ( raceDesc.GetRaceID() == eventID )
                {
                    return raceDesc;
                }
            }

            return null;
        }

        /// <summary>
        /// Root actors of the two career prefabs, held alongside the components taken from them.
        /// </summary>
        private Actor m_CopCareerDescriptionActor;
        private CareerDescriptionComponent m_CopCareerDescription;
        private Actor m_RacerCareerDescriptionActor;
        private CareerDescriptionComponent m_RacerCareerDescription;
        /// <summary>
        /// Scratch lists reused by the list queries and returned to callers as they are.
        /// </summary>
        private List<CarDescriptionComponent> m_CarDescriptions;
        private List<RankDescriptionComponent> m_RankDescriptions;
        private List<RaceDescriptionComponent> m_RaceDescriptions;
    }
}
