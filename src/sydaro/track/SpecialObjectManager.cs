/*
 * Manages the roadblock actors placed on the track and the oil slick, roadblock and spike strip
 * power-ups each driver has running. Roadblock actors are registered disabled through
 * AddSpecialObject. When a roadblock power-up triggers, the manager works out each roadblock's
 * main-path distance on first use, picks the nearest idle roadblock that is far enough from the
 * driver and has a clear spawn point, then enables it, snaps it to the track and records the
 * power-up. Collision events reaching OnEvent are matched back to the running roadblock power-up
 * whose actor was hit. Clear empties every list and forces the distances to be recomputed on the
 * next trigger.
 */
using System;
using System.Collections.Generic;
using cynovik;
using cynovik.app;
using cynovik.componentsold;
using cynovik.componentsold.transforms;
using Vectormath.Aos;
using sydaro.debug;
using sydaro.physics;
using sydaro.track;
using sydaro.powerups;
using sydaro.car;
using sydaro.traffic;
using sydaro.layers;
using sydaro.GameEvent;


namespace sydaro.track
{
    public class SpecialObjectManager : System.Object, IEventListener
    {
        /// <summary>
        /// One registered roadblock actor, its distance along the main path (0 until
        /// UpdateTrackDistances fills it), and whether it is currently deployed. It is a class, so
        /// calling SetActive or SetDistance on a list element changes the stored record rather than
        /// a copy.
        /// </summary>
        private class SpecialObjectRecord
        {
            public SpecialObjectRecord(Actor actor, float distance)
            {
                m_Actor = actor;
                m_Distance = distance;
                m_Active = false;
            }
            public void SetActive(bool active)
            {
                m_Active = active;
            }
            public void SetDistance(float distance)
            {
                m_Distance = distance;
            }

            public Actor m_Actor;
            public float m_Distance;
            public bool m_Active;
        }

        /// <summary>
        /// Pairs a running power-up with the driver who started it. Records are never changed in
        /// place, only added, swapped and removed whole.
        /// </summary>
        private struct DriverPowerUpRecord<T>
        {
            public DriverPowerUpRecord(RaycastDriver driver, T powerUp)
            {
                m_Driver = driver;
                m_PowerUp = powerUp;
            }
            public RaycastDriver m_Driver;
            public T m_PowerUp;
        }
        /// <summary>
        /// Every registered roadblock, deployed or not. Indexes into this list are the roadblock
        /// indices handed out by TriggerRoadBlock and read back through GetRoadblockIndex in
        /// GetRoadBlockRecord.
        /// </summary>
        private List<SpecialObjectRecord> m_RoadBlocks;
        /// <summary>
        /// While true, the next trigger snaps the roadblocks and recomputes their distances. The
        /// constructor and Clear set it to true, and UpdateTrackDistances sets it to false once the
        /// work is done.
        /// </summary>
        private bool m_NeedsActorPositionUpdates;
        /// <summary>
        /// Length of one lap of the local driver's path, used to measure roadblock gaps across the
        /// start/finish line.
        /// </summary>
        private float m_TotalTrackDistance;

        /// <summary>
        /// One record for each running power-up. The Trigger methods only add an entry when the
        /// driver has none yet, so each driver has at most one entry per list.
        /// </summary>
        private List<DriverPowerUpRecord<OilSlickPowerUp>> m_OilSlickPowerUps;
        private List<DriverPowerUpRecord<RoadblockPowerUp>> m_RoadBlockPowerUps;
        private List<DriverPowerUpRecord<SpikeStripPowerUp>> m_SpikeStripPowerUps;

        protected GameEvent.GameEvent EventTypeEvent;
        /// <summary>
        /// Built once in the constructor so that OnEvent reuses the same delegate instances for
        /// every event.
        /// </summary>
        private EventDispatch.DispathEventToTypeCallback OnCollisionEnterDelegate;
        private EventDispatch.DispathEventToTypeCallback OnCollisionStayDelegate;
        private EventDispatch.DispathEventToTypeCallback OnCollisionExitDelegate;

        public SpecialObjectManager()
            : base()
        {
            OnCollisionEnterDelegate = new EventDispatch.DispathEventToTypeCallback(OnCollisionEnter);
            OnCollisionStayDelegate = new EventDispatch.DispathEventToTypeCallback(OnCollisionStay);
            OnCollisionExitDelegate = new EventDispatch.DispathEventToTypeCallback(OnCollisionExit);
            
            m_NeedsActorPositionUpdates = true;
            m_RoadBlocks = new List<SpecialObjectRecord>();
            m_OilSlickPowerUps = new List<DriverPowerUpRecord<OilSlickPowerUp>>();
            m_RoadBlockPowerUps = new List<DriverPowerUpRecord<RoadblockPowerUp>>();
            m_SpikeStripPowerUps = new List<DriverPowerUpRecord<SpikeStripPowerUp>>();
        }

        /// <summary>
        /// Only roadblocks are kept, and other special object types are ignored. The actor is
        /// disabled at once, so it stays hidden until TriggerRoadBlock deploys it.
        /// </summary>
        public void AddSpecialObject(SpecialObjectComponent specialObject)
        {
            if(specialObject.GetObjectType() == SpecialObjectType.SpecialObjectType.Roadblock)
            {
                m_RoadBlocks.Add(new SpecialObjectRecord(specialObject.GetActor(), 0.0f));
                specialObject.GetActor().SetEnabled(false);
            }
        }
        /// <summary>
        /// Drops all records without touching the actors' enabled state.
        /// </summary>
        public void  Clear()
        {
           m_RoadBlocks.Clear();
           m_OilSlickPowerUps.Clear();
           m_RoadBlockPowerUps.Clear();
           m_SpikeStripPowerUps.Clear();
           m_NeedsActorPositionUpdates = true;	
        }

        /// <summary>
        /// Linear search by driver reference. It returns default(T), which is null for the power-up
        /// classes, when the driver has no entry, and the Trigger methods treat that null as "not
        /// started yet".
        /// </summary>
        private T FindPowerUpForDriver<T>(List<DriverPowerUpRecord<T>> list, RaycastDriver driver)
        {
            for (int i = 0; i < list.Count; ++i)
            {
                if(list[i].m_Driver == driver)
                {
                    return list[i].m_PowerUp;
                }
            }
            return default(T);
        }

        /// <summary>
        /// No duplicate check is made here, so callers must look up the driver first.
        /// </summary>
        private void StartPowerUp<T>(List<DriverPowerUpRecord<T>> list, T powerUp, RaycastDriver driver)
        {
            list.Add(new DriverPowerUpRecord<T>(driver, powerUp));
        }

        /// <summary>
        /// Finds the first record whose power-up Equals the given one and removes it by swapping it
        /// with the last record. This avoids shifting the rest of the list but reorders it: ending
        /// A in [A,B,C] leaves [C,B]. Indices passed to GetOilSlick and the other getters are
        /// therefore only valid until the next End call. Returns false when the power-up is not
        /// found.
        /// </summary>
        private bool EndPowerUp<T>(List<DriverPowerUpRecord<T>> list, T powerUp)
        {
            for (int i = 0; i < list.Count; ++i)
            {
                if(list[i].m_PowerUp.Equals(powerUp))
                {
                    // swap with the last element and remove it
                    DriverPowerUpRecord<T> record = list[i];
                    list[i] = list[list.Count - 1];
                    list[list.Count - 1] = record;
                    list.RemoveAt(list.Count - 1);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Routes the three rigid-body collision event types to their handlers; the returned value
        /// is whatever the dispatcher reports.
        /// </summary>
        public virtual bool OnEvent(Event event_)
        {
            cynovik.EventDispatch ed = new cynovik.EventDispatch(event_);
            ed.Dispatch<SpecialObjectManager>(this, OnCollisionEnterDelegate, GameEvent.GameEvent.RIGIDBODY_OnCollisionEnter);
            ed.Dispatch<SpecialObjectManager>(this, OnCollisionStayDelegate, GameEvent.GameEvent.RIGIDBODY_OnCollisionStay);
            ed.Dispatch<SpecialObjectManager>(this, OnCollisionExitDelegate, GameEvent.GameEvent.RIGIDBODY_OnCollisionExit);
            
            return ed.GetResult();
        }

        /// <summary>
        /// Distances are refreshed before the search so GetClosestRoadBlock compares up-to-date
        /// values. The roadblockIndex passed in is overwritten. If no roadblock qualifies it equals
        /// m_RoadBlocks.Count, and the other overload then returns false.
        /// </summary>
        public bool TriggerRoadBlock(RoadblockPowerUp caller, float driverDistance, bool backwards, ref float roadblockDistance, ref uint roadblockIndex)
        {
            UpdateTrackDistances();

            roadblockIndex = GetClosestRoadBlock(driverDistance, Tweaks.GetRoadblockMinSpawnDistance(), backwards);

            return TriggerRoadBlock(caller, ref roadblockDistance, ref roadblockIndex);
        }

        /// <summary>
        /// Returns true even when the driver already had a spike strip running, in which case
        /// nothing new is recorded.
        /// </summary>
        public bool TriggerSpikeStrip(SpikeStripPowerUp caller)
        {
            if(FindPowerUpForDriver<SpikeStripPowerUp>(m_SpikeStripPowerUps, caller.GetDriver()) == null)
            {
                StartPowerUp(m_SpikeStripPowerUps, caller, caller.GetDriver());
            }

            return true;
        }

        /// <summary>
        /// Same pattern as TriggerSpikeStrip: one record per driver, and it always reports success.
        /// </summary>
        public bool TriggerOilSlick(OilSlickPowerUp caller)
        {
            if(FindPowerUpForDriver<OilSlickPowerUp>(m_OilSlickPowerUps, caller.GetDriver()) == null)
            {
                StartPowerUp(m_OilSlickPowerUps, caller, caller.GetDriver());
            }
            return true;
        }

        /// <summary>
        /// Deploys the roadblock at the given index into m_RoadBlocks. An index past the end
        /// changes nothing and returns false.
        /// </summary>
        public bool TriggerRoadBlock(RoadblockPowerUp caller, ref float roadblockDistance, ref uint index)
        {
            UpdateTrackDistances();

            if(index < m_RoadBlocks.Count)
            {
                // The actor is enabled and reset, marked active so GetClosestRoadBlock skips it,
                // and its collision group 32 bodies are hooked up to OnEvent through
                // EnableCollisions.
                m_RoadBlocks[(int)index].m_Actor.SetEnabled(true);
                m_RoadBlocks[(int)index].m_Actor.GetComponent<ResettableComponent>(ResettableComponent.Type()).Reset();
                m_RoadBlocks[(int)index].SetActive(true);
                EnableCollisions(m_RoadBlocks[(int)index].m_Actor);

                // Lifts each of the roadblock's rigid bodies onto the track surface at its current
                // position.
                SnapToTrack(m_RoadBlocks[(int)index].m_Actor, Application.GetApplication().GetRaceLayer().GetNFSScene()); 

                // Reports the roadblock's main-path distance to the caller, the same value the
                // traffic check below uses.
                roadblockDistance = m_RoadBlocks[(int)index].m_Distance;

                if(FindPowerUpForDriver<RoadblockPowerUp>(m_RoadBlockPowerUps, caller.GetDriver()) == null)
                {
                    StartPowerUp(m_RoadBlockPowerUps, caller, caller.GetDriver());
                }

                Application app = Application.GetApplication();
                if(app.GetRaceLayer().GetNFSScene().GetTrafficManager() != null)
                {
                    List<TrafficDriver> trafDrivers = app.GetRaceLayer().GetNFSScene().GetTrafficManager().GetTrafficDrivers();
                    foreach(TrafficDriver trafDriver in trafDrivers)
                    {
                        // Traffic within 20 units either side of the roadblock is pushed 20 units
                        // along its spline. For a roadblock at 500, cars at 490 or 515 are moved
                        // and a car at 470 is not.
                        if(cynovik.math.math.fabs(trafDriver.GetPathDistance()-roadblockDistance)<20.0f)
                        {
                            trafDriver.MoveAlongSpline(20.0f);
                        }
                    }
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Each End method returns false when the caller has no running record in that list.
        /// </summary>
        public bool EndOilSlick(OilSlickPowerUp caller) 
        {
            return EndPowerUp(m_OilSlickPowerUps, caller);
        }

        public bool EndRoadBlock(RoadblockPowerUp caller)
        {
            return EndPowerUp(m_RoadBlockPowerUps, caller);
        }

        public bool EndSpikeStrip(SpikeStripPowerUp caller) 
        {
            return EndPowerUp(m_SpikeStripPowerUps, caller);
        }

        /// <summary>
        /// These checks count running power-up records, not roadblock actors flagged active in
        /// m_RoadBlocks.
        /// </summary>
        public bool AreOilSlicksActive()
        {            
            return GetActiveOilSlickCount() != 0;
        }

        public bool AreRoadBlocksActive()
        {            
            return GetActiveRoadBlockCount() != 0;
        }

        public bool AreSpikeStripsActive()
        {            
            return GetActiveSpikeStripCount() != 0;
        }

        public uint GetActiveOilSlickCount()
        {
            return (uint)m_OilSlickPowerUps.Count;
        }

        public uint GetActiveRoadBlockCount()
        {
            return (uint)m_RoadBlockPowerUps.Count;
        }

        public uint GetActiveSpikeStripCount()
        {
            return (uint)m_SpikeStripPowerUps.Count;
        }

        /// <summary>
        /// Index in current list order, which EndPowerUp can reorder. An index outside the list
        /// throws from the List indexer.
        /// </summary>
        public OilSlickPowerUp GetOilSlick(uint index)
        {
            return m_OilSlickPowerUps[(int)index].m_PowerUp;
        }

        public RoadblockPowerUp GetRoadBlock(uint index)
        {
            return m_RoadBlockPowerUps[(int)index].m_PowerUp;
        }

        public SpikeStripPowerUp GetSpikeStrip(uint index)
        {
            return m_SpikeStripPowerUps[(int)index].m_PowerUp;
        }

        /// <summary>
        /// Reacts only when the other body is in collision group 2 and this body belongs to a
        /// deployed roadblock. The owning power-up is then given the other body and the absolute
        /// relative normal velocity of the hit. It always returns false.
        /// </summary>
        public bool OnCollisionEnter(Event e)
        {
            OnCollisionEnterEvent ce = e as OnCollisionEnterEvent;
            int index = 0;
            bool isRoadblock = ce.GetCollisionInfo().GetOtherRigidBodyComponent().GetCollisionGroup() == 2;
            if(isRoadblock && 
                    IsRoadblockCollision(ce.GetCollisionInfo().GetRigidBodyComponent(), ref index)) {
                Vector3 otherLinVel = ce.GetCollisionInfo().GetOtherRigidBodyComponent().GetLinearVelocity();
                Vector3 normal = ce.GetCollisionInfo().GetNormal();
                float vel = cynovik.math.math.fabs(ce.GetCollisionInfo().GetCollisionRelativeNormalVelocity());
                m_RoadBlockPowerUps[index].m_PowerUp.OnRoadBlockHit(ce.GetCollisionInfo().GetOtherRigidBodyComponent(), vel);
            }

            return false;
        }

        /// <summary>
        /// Stay and exit events are accepted but ignored.
        /// </summary>
        public bool OnCollisionStay(Event e)
        {
            return false;
        }

        public bool OnCollisionExit(Event e)
        {
            return false;
        }

        /// <summary>
        /// The hit body's parent actor is taken as the roadblock actor. Only running roadblock
        /// power-ups are searched, each mapped to its m_RoadBlocks record, so the index returned is
        /// a position in m_RoadBlockPowerUps, not in m_RoadBlocks. On a false result
        /// outRoadblockIndex is left unchanged.
        /// </summary>
        public bool IsRoadblockCollision(RigidBodyComponent rigidBody, ref int outRoadblockIndex)
        {
            Actor roadblockActor = rigidBody.GetActor().GetParent();
            if(roadblockActor == null)
            {
                return false;
            }

            for(int i=0; i<m_RoadBlockPowerUps.Count; ++i)
            {
                if(GetRoadBlockRecord(i).m_Actor == roadblockActor)
                {
                    outRoadblockIndex = i;
                    return true;
                }
            }
            return false;
        }

        public void DebugDraw()
        {
        }

        /// <summary>
        /// The actor is disabled even if it was never registered. The first matching record is
        /// marked inactive so GetClosestRoadBlock can pick it again. Any running roadblock power-up
        /// record is left in place.
        /// </summary>
        public void DisableRoadBlock(Actor actor)
        {
            if(actor != null)
            {
                actor.SetEnabled(false);
                for(int i=0; i<m_RoadBlocks.Count; ++i) 
                {
                    if(m_RoadBlocks[i].m_Actor == actor) 
                    {
                        m_RoadBlocks[i].SetActive(false);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Any PowerUpID other than the three tracked types reports false.
        /// </summary>
        public bool ArePowerUpsActive(PowerUpID type)
        {
            switch(type) 
            {
            case PowerUpID.OilSlick:
                return AreOilSlicksActive();
            case PowerUpID.Roadblock:
                return AreRoadBlocksActive();
            case PowerUpID.SpikeStrip:
                return AreSpikeStripsActive();
            default:
                return false;        // invalid
            }
        }
        public bool IsPowerUpTypeTracked(PowerUpID type)
        {
            switch(type) 
            {
            case PowerUpID.OilSlick:
            case PowerUpID.Roadblock:
            case PowerUpID.SpikeStrip:
                return true;
            }
            return false;
        }
        /// <summary>
        /// Unknown types give the zero vector. For known types the index must be valid in that
        /// type's list, or the getter throws.
        /// </summary>
        public Vector3 GetPowerUpWorldPosition(PowerUpID type, uint index)
        {
            switch(type)
            {
            case PowerUpID.OilSlick:
                return GetOilSlick(index).GetWorldPosition();          
            case PowerUpID.Roadblock:
                return GetRoadBlock(index).GetWorldPosition();          
            case PowerUpID.SpikeStrip:
                return GetSpikeStrip(index).GetWorldPosition();          
            default:
                return new Vector3(0,0,0);
            }
        }
        public Vector3 GetPowerUpWorldFacing(PowerUpID type, uint index)
        {
            switch(type)
            {
            case PowerUpID.OilSlick:
                return GetOilSlick(index).GetWorldFacing();          
            case PowerUpID.Roadblock:
                return GetRoadBlock(index).GetWorldFacing();          
            case PowerUpID.SpikeStrip:
                return GetSpikeStrip(index).GetWorldFacing();          
            default:
                return new Vector3(0,0,0);
            }
        }

        // function for external usage
        public Actor GetRoadBlockActor(uint index)
        {
            return m_RoadBlocks[(int)index].m_Actor;
        }

        /// <summary>
        /// For each child rigid body where the track reports a height, y becomes trackHeight +
        /// |halfExtent.y| − center.y + 0.1. For a height of 5, a half extent of 0.5 and a center of
        /// 0.2, that gives 5 + 0.3 + 0.1 = 5.4. Bodies with no track height under them keep their
        /// position.
        /// </summary>
        public void SnapToTrack(Actor actor, NFSScene nfsScene) 
        {
            PhysicsWorld world = nfsScene.GetPhysicsWorld();
            TransformComponent transform = actor.GetComponent<TransformComponent>(TransformComponent.Type());
            TrackComponent track = nfsScene.GetTrackComponent();

            List<RigidBodyComponent> rigidBodies = new List<RigidBodyComponent>();
            actor.GetComponentsInChildren<RigidBodyComponent>(rigidBodies);
            float trackHeight = 0.0f;
            for (int i = 0; i < rigidBodies.Count; ++i) 
            {
                if(track.GetHeight(rigidBodies[i].GetPosition(), ref trackHeight)) 
                {
                    float ccdYOffset;
                    general.math.BoundingBox bb = rigidBodies[i].GetCCDBoundingBox();
                    ccdYOffset = (System.Math.Abs(bb.GetHalfExtents().mY) - rigidBodies[i].GetCCDBoundingBox().GetCenterPosition().mY) + 0.1f;
                    rigidBodies[i].SetPosition(new Vector3(rigidBodies[i].GetPosition().mX, trackHeight + ccdYOffset, rigidBodies[i].GetPosition().mZ));
                }
            }
        }

        /// <summary>
        /// The work runs only once after construction or Clear. It takes the lap length from the
        /// local driver's path, so a local driver must exist by the first trigger.
        /// </summary>
        private void UpdateTrackDistances()
        {
            if (m_NeedsActorPositionUpdates)
            {
                UpdateTrackDistances(m_RoadBlocks);
               
                //use player to calculate track total distance
                Application app = Application.GetApplication();
                RaycastDriver driver = app.GetRaceLayer().GetRaceComponent().GetLocalDriver();
                m_TotalTrackDistance = driver.GetTrackPositionComponent().GetPath().GetTotalTrackDistance();
                
                m_NeedsActorPositionUpdates = false;
            }
        }

        /// <summary>
        /// Each roadblock is snapped first, so the track position read from its transform reflects
        /// the adjusted height. Its local path distance is then mapped onto the main path, so all
        /// roadblocks share one coordinate with the driver distance passed to GetClosestRoadBlock.
        /// </summary>
        private void UpdateTrackDistances(List<SpecialObjectRecord> list)
        {
            Application app = Application.GetApplication();
            TrackComponent track = app.GetRaceLayer().GetNFSScene().GetTrackComponent();

            for (int i = 0; i < list.Count; ++i)
            {
                SnapToTrack(list[i].m_Actor, Application.GetApplication().GetRaceLayer().GetNFSScene());
            
                TrackPositionComponent trackPos = list[i].m_Actor.GetComponent<TrackPositionComponent>(TrackPositionComponent.Type());
                trackPos.SetTrackComponent(track);
                trackPos.UpdateFromTransformComponent();
                float dist = trackPos.GetLocalPathDistance();
                
                // its possible to optimise a bit here if you assume that track positions will only get handled 
                // once any track positions are setup/changed then this can push back into the list
                // i.e. the positions are stored/cached slightly differently
                float mainTrackDistance = trackPos.GetPath().MapCurrentPathToMainPath(dist);
                list[i].SetDistance(mainTrackDistance);
            }
        }
        /// <summary>
        /// Returns the index of the idle roadblock with the smallest gap that is at least
        /// minDistance and has a clear spawn area, or list.Count when none qualifies. For example,
        /// on a 1000-unit lap with the driver at 900 going forward and a minimum of 50, a roadblock
        /// at 100 gives gaps of −800 and 200, and 200 is used.
        /// </summary>
        private uint GetClosestRoadBlock(float driverDistance, float minDistance, bool backwards)
        {  
            // find the closest road block             
            List<SpecialObjectRecord> list = m_RoadBlocks;
            uint closestIndex = (uint)list.Count;       // invalid
            float closestDistance = 0.0f; 

            NFSScene nfsScene = Application.GetApplication().GetNFSScene();
            for(int i=0; i<list.Count; ++i)
            {
                if(!list[i].m_Active)
                {
                    float[] distances = new float[2];
                    // The first entry is the direct gap in the travel direction. The second adds
                    // one lap so that roadblocks just past the start/finish line still count as
                    // ahead.
                    distances[0] = backwards? driverDistance-list[i].m_Distance: list[i].m_Distance-driverDistance;
                    distances[1] = backwards? driverDistance-list[i].m_Distance+m_TotalTrackDistance: list[i].m_Distance-driverDistance+m_TotalTrackDistance;

                    bool triedClearPoint = false;
                    bool validForSpawn = false;
                    for(int j=0; j < 2; ++j)
                    {
                        // closestDistance starts at 0, so the first candidate is accepted by the
                        // index test alone; after that only equal or smaller gaps replace it.
                        if(closestIndex >= list.Count || distances[j] <= closestDistance)
                        {
                            if(distances[j] >= minDistance)
                            {
                                // Clearance is tested only once per roadblock, at the first gap
                                // that passes the distance filters. If that test fails,
                                // validForSpawn stays false, so the roadblock's other gap is not
                                // used either.
                                if(!triedClearPoint)            // once we've found a "clear point" - we don't need to keep testing (not sure about this logic)
                                {
                                    validForSpawn = true;
                                    triedClearPoint = true;
                                    // The spawn area must be free of raycast drivers within
                                    // minDistance either side and of traffic within 10 units
                                    // either side.
                                    if(!nfsScene.IsSpawnPointClear(list[i].m_Distance-minDistance,
                                        list[i].m_Distance+minDistance, layers.GameObjectFlags.GameObjectFlags.RaycastDrivers))
                                    {
                                        validForSpawn = false;
                                        continue;
                                    }

                                    if(!nfsScene.IsSpawnPointClear(list[i].m_Distance - 10.0f,
                                        list[i].m_Distance + 10.0f, layers.GameObjectFlags.GameObjectFlags.TrafficDrivers))
                                    {
                                        validForSpawn = false;
                                        continue;
                                    }
                                }
                                if(validForSpawn)
                                { 
                                    closestIndex = (uint)i;
                                    closestDistance = distances[j];
                                }
                            }
                        }
                    }
                }
            }
            return closestIndex;
        }
        //=====================================================
        private SpecialObjectRecord GetRoadBlockRecord(int index)
        {
            return m_RoadBlocks[(int)GetRoadBlock((uint)index).GetRoadblockIndex()];
        }
        /// <summary>
        /// Bodies in collision group 32 get this manager registered for their events, which is how
        /// collisions reach OnEvent. Every body is forced active.
        /// </summary>
        private void EnableCollisions(Actor actor)
        {
            List<RigidBodyComponent> rigidBodies = new List<RigidBodyComponent>();
            actor.GetComponentsInChildren<RigidBodyComponent>(rigidBodies);
            for(int i=0; i<rigidBodies.Count; ++i) 
            {
                if(rigidBodies[i].GetCollisionGroup() == 32)
                {
                    rigidBodies[i].GetEventsComponent().RegisterEvent(this);
                }
                rigidBodies[i].ForceActive();
            }
        }

        /// <summary>
        /// Moves every child rigid body into collision group 0.
        /// </summary>
        private void DisableCollisions(Actor actor)
        {
            List<RigidBodyComponent> rigidBodies = new List<RigidBodyComponent>();
            actor.GetComponentsInChildren<RigidBodyComponent>(rigidBodies);
            for(int i=0; i<rigidBodies.Count; ++i) 
            {
                rigidBodies[i].SetCollisionGroup(0);
            }
        }
    }
}
