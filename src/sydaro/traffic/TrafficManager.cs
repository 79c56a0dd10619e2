/*
 * Manages a fixed pool of traffic cars, one per prefab, loaded at construction and added to the
 * scene as disabled, kinematic vehicles. Each Update counts down a respawn delay and turns
 * destroyed cars into ready-to-spawn cars. While spawn-and-destroy is on and the player is on the
 * track, it also destroys cars too far from the player and spawns one ready car at a time, up to
 * the population limit, near the player. It then sets each car's driving or braking state from
 * look-ahead collision checks. Last, every enabled, spawned car moves. Positions are a path
 * distance plus a lateral lane offset.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace sydaro.traffic
{
    public class TrafficManager
    {
        /// <summary>
        /// population caps how many pool cars may be spawned at once. The delays are in seconds and
        /// bound the random wait between spawns.
        /// </summary>
        public TrafficManager(sydaro.track.TrackComponent trackComponent, sydaro.layers.NFSScene nfsScene, sydaro.physics.PhysicsWorld physicsWorld, int population, float minRespawnDelay, float maxRespawnDelay)
        {
            m_TrackComponent = trackComponent;

            m_SpawnAndDestroyTraffic = false;
            m_ActiveDrivers = new List<TrafficDriver>();
            m_TrafficLanes = new List<float>(); 
            m_CurrentPathComponent = null;

            m_Population = population;
            m_MinRespawnDelay = minRespawnDelay;
            m_MaxRespawnDelay = maxRespawnDelay;
            m_DelayUntilRespawn = 0;

            m_Random = new Random();

            // The pool is exactly one car per listed prefab, seven in total, so a population above
            // seven cannot be reached.
            List<string> traffic_files = new List<string>();

            traffic_files.Add("/published/cars/traffic/traffic_hatch.prefabs.sb");
            traffic_files.Add("/published/cars/traffic/traffic_sedan.prefabs.sb");
            traffic_files.Add("/published/cars/traffic/traffic_suv.prefabs.sb");
            traffic_files.Add("/published/cars/traffic/traffic_truck.prefabs.sb");
            traffic_files.Add("/published/cars/traffic/traffic_van.prefabs.sb");
            traffic_files.Add("/published/cars/traffic/traffic_wagon.prefabs.sb");
            traffic_files.Add("/published/cars/traffic/traffic_taxi.prefabs.sb");

            foreach (string traffic_file in traffic_files)
            {
                TrafficDriver trafficCar;
                trafficCar = CreateNewTrafficCarFromPrefab(nfsScene, physicsWorld, traffic_file);
                m_ActiveDrivers.Add(trafficCar);
            }

            // This is the only lane offset. GetRandomSpawnPoint negates it for backward-travelling
            // cars, so the two directions sit at mirrored offsets.
            m_TrafficLanes.Add(1.7f);
        }

        /// <summary>
        /// Destroys every pool car and empties the list. The manager holds no cars afterwards.
        /// </summary>
        public void Destructor()
        {
            foreach(TrafficDriver driver in m_ActiveDrivers)
            {
                driver.Destructor();
            }
            m_ActiveDrivers.Clear();
        }

        /// <summary>
        /// Needs m_CurrentPathComponent, which Update sets before calling this. The distance is
        /// drawn uniformly between the tuned minimum and maximum, then placed ahead of the player
        /// in the player's direction of travel.
        /// </summary>
        public sydaro.track.TrackSplineCoordinate GetRandomSpawnPoint(sydaro.track.TrackCarDirection.CarDirection trafficCarDirection, sydaro.track.TrackCarDirection.CarDirection playerCarDirection, float playerCarMainSplineDistance)
        {
            float carPathDistance = (float)(m_Random.NextDouble() * (sydaro.debug.Tweaks.GetTrafficMaxSpawnDistance() - sydaro.debug.Tweaks.GetTrafficMinSpawnDistance())
                                      + sydaro.debug.Tweaks.GetTrafficMinSpawnDistance());
            // Example: with min 50, max 150 and a random value of 0.5, the distance is 100. For a
            // backward player at main distance 30, this gives -100 + 30 = -70, which on a 500-long
            // path wraps to 430 before being mapped to the current path.
            if (playerCarDirection == sydaro.track.TrackCarDirection.CarDirection.DIRECTION_BACKWARD)
            {
                carPathDistance = -carPathDistance;
            }
            carPathDistance += playerCarMainSplineDistance; // Map to distance along current path
            
            
            float offset = m_TrafficLanes[m_Random.Next(m_TrafficLanes.Count)];
            if (trafficCarDirection == sydaro.track.TrackCarDirection.CarDirection.DIRECTION_BACKWARD)
            {
                offset = -offset;
            }

            // Make sure the spawn point is contained on the current spline
            if (carPathDistance > m_CurrentPathComponent.GetTotalTrackDistance())
            {
                carPathDistance -= m_CurrentPathComponent.GetTotalTrackDistance();
            }
            else if (carPathDistance < 0.0f)
            {
                carPathDistance += m_CurrentPathComponent.GetTotalTrackDistance();
            }

            // map to index space
            carPathDistance = m_CurrentPathComponent.MapMainPathToCurrentPath(carPathDistance);
            sydaro.track.TrackSplineCoordinate returnValue = new sydaro.track.TrackSplineCoordinate(carPathDistance, offset);

            return returnValue;
        }

        /// <summary>
        /// Loads the prefab through the M3G cache and adds it as a scene root. Lights are enabled
        /// only if an environment variant exists and allows traffic lights. The car gets a 3-second
        /// look-ahead and its own TrafficController, is registered with the scene as a driver, and
        /// gets a kinematic rigid body.
        /// </summary>
        public TrafficDriver CreateNewTrafficCarFromPrefab(sydaro.layers.NFSScene nfsScene, sydaro.physics.PhysicsWorld physicsWorld, string prefabFilename)
        {
            sydaro.car.CarLoader loader = new sydaro.car.CarLoader();
            microedition.m3g.Texture2D spheremap = null;
            cynovik.componentsold.Actor vehicleActor;
            vehicleActor = loader.LoadPrefab(prefabFilename, cynovik.app.Application.GetApplication().GetM3GCache());
            nfsScene.GetScene().AddRootActor(vehicleActor);

            bool lightsEnabled = nfsScene.GetEnvironmentVariant() != null && nfsScene.GetEnvironmentVariant().AreTrafficCarLightsEnabled();
            sydaro.car.LightsComponent lightsComponent = vehicleActor.GetComponent<sydaro.car.LightsComponent>(sydaro.car.LightsComponent.Type());
            if(lightsComponent != null)
                lightsComponent.EnableLights(lightsEnabled);

            TrafficDriver trafficCar = new TrafficDriver();
            trafficCar.SetSecondsToLookAhead(3);
            if (spheremap != null)
            {
                trafficCar.SetHemisphereMap(spheremap);
            }
            trafficCar.SetVehicleActor(vehicleActor);
            TrafficController controller = new TrafficController(trafficCar);
            trafficCar.SetController(controller);
            nfsScene.AddDriver(trafficCar);
            trafficCar.GetRigidBodyComponent().EnableKinematic();

            // The actor is left disabled after loading. Update only spawns cars that are enabled
            // and ready to spawn.
            vehicleActor.SetEnabled(false);

            return trafficCar;
        }

        /// <summary>
        /// Rejects the point if any other pool car reports a collision there at this car's radius.
        /// It also rejects the point if it lies within 20 of the first roadblock while roadblocks
        /// are active. Example: with a spawn at 110 and a roadblock at 100, the distance is 10,
        /// which is below 20, so the point is rejected.
        /// </summary>
        public bool IsValidSpawnPosition(TrafficDriver thisCar, sydaro.track.TrackSplineCoordinate spawnPoint)
        {
            foreach (TrafficDriver driver in m_ActiveDrivers)
            {
                if (driver != thisCar)
                {
                    if (driver.IsCollidingWithCar(spawnPoint.GetDistance(), spawnPoint.GetLateralOffset(), thisCar.GetRadius()))
                    {
                        return false;
                    }
                }
            }

            cynovik.app.Application application = cynovik.app.Application.GetApplication();
            sydaro.track.SpecialObjectManager specialObjectManager = application.GetSpecialObjectManager();
            if (specialObjectManager.AreRoadBlocksActive())
            {
                float roadblockDistance = specialObjectManager.GetRoadBlock(0).GetRoadblockDistance();
                float distance = cynovik.math.math.fabs(spawnPoint.GetDistance() - roadblockDistance);
                if (distance < 20.0f)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Car B counts as a threat only when it is ahead in A's travel direction by a positive gap
        /// smaller than the distance A will cover, and laterally closer than the sum of both radii.
        /// A hit also switches A to braking, which UpdateLookAheadCarCollisions relies on.
        /// </summary>
        public bool CheckCollision(TrafficDriver trafficCar, float radiusB, float splineDistanceA, float splineDistanceB, float offsetB, float distanceMovedA, float lookAheadSecondsA, float speedA)
        {
            float minSepartationDistance = trafficCar.GetRadius() + radiusB;
            // Example: radii 1 and 1.5 give a minimum of 2.5. With A at 100 going forward, B at
            // 130 and 40 still to travel, the gap of 30 lies within (0, 40). Offsets of 1.7 and
            // 0.5 differ by 1.2, which is below 2.5, so A brakes.
            float distanceBetweenCars = splineDistanceB - splineDistanceA;
            if(trafficCar.GetDirection() == sydaro.track.TrackCarDirection.CarDirection.DIRECTION_BACKWARD)
                distanceBetweenCars = -distanceBetweenCars;

            if (distanceBetweenCars < distanceMovedA 
                && distanceBetweenCars > 0 
                && cynovik.math.math.fabs(offsetB - trafficCar.GetOffset()) < minSepartationDistance)
            {
                trafficCar.StateTransition(TrafficDriver.CarState.CARSTATE_BRAKING);
                return true;
            }
            return false;
        }

        public void Update(cynovik.Timestep timestep, sydaro.car.RaycastDriver driver)
        {
            // The delay is clamped at zero because spawning below tests for exactly zero. Example:
            // 0.3 s left minus a 0.5 s step gives -0.2, which is clamped to 0.
            m_DelayUntilRespawn -= timestep.GetSeconds();
            if (m_DelayUntilRespawn < 0)
                m_DelayUntilRespawn = 0;

            // This runs before the destroy pass, so a car destroyed later in this update only
            // becomes ready to spawn on the next update.
            foreach (TrafficDriver trafficDriver in m_ActiveDrivers)
            {
                if (trafficDriver.IsEnabled() && trafficDriver.GetState() == TrafficDriver.CarState.CARSTATE_DESTROYED)
                {
                    trafficDriver.StateTransition(TrafficDriver.CarState.CARSTATE_READYTOSPAWN);
                }
            }

            if (m_SpawnAndDestroyTraffic)
            {
                // Off the track, no cars are destroyed or spawned and no look-ahead runs, but
                // spawned cars still move below.
                if (driver.IsOnTrack())
                {
                    m_CurrentPathComponent = driver.GetTrackPositionComponent().GetPath();
                    float playerTreeDistance = driver.GetTrackPositionComponent().GetMainPathDistance();
                    Vectormath.Aos.Vector3 playerPosition = driver.GetCarPosition();
                    sydaro.track.TrackCarDirection.CarDirection playerDirection = driver.GetTrackPositionComponent().GetDirection();


                    //Destroy cars too far away
                    int currentTrafficSpawnedCount = 0;
                    bool carFoundInForwardDirection = false;
                    bool carFoundInBackwardDirection = false;
                    // Distance to the player is measured along the main path: each car's
                    // current-path distance is first mapped to main-path space. Each destruction
                    // restarts the respawn delay, and cars destroyed here are no longer counted as
                    // spawned.
                    foreach (TrafficDriver trafficDriver in m_ActiveDrivers)
                    {
                        if (trafficDriver.IsEnabled() 
                            && trafficDriver.IsDestroyable() 
                            && m_CurrentPathComponent.GetMainPath().GetAbsoluteDistance(playerTreeDistance, trafficDriver.GetCurrentPath().MapCurrentPathToMainPath(trafficDriver.GetPathDistance()))
                            > sydaro.debug.Tweaks.GetTrafficDestroyDistance())
                        {
                            trafficDriver.StateTransition(TrafficDriver.CarState.CARSTATE_DESTROYED);
                            ResetRespawnDelay();
                        }
                        if (trafficDriver.IsEnabled() && trafficDriver.IsSpawned())
                        {
                            currentTrafficSpawnedCount++;
                            if (trafficDriver.GetDirection() == sydaro.track.TrackCarDirection.CarDirection.DIRECTION_FORWARD)
                                carFoundInForwardDirection = true;
                            else
                                carFoundInBackwardDirection = true;
                        }
                    }

                    // Create cars up to m_Population number of cars
                    if (currentTrafficSpawnedCount < m_Population
                        && m_DelayUntilRespawn == 0)
                    {
                        List<TrafficDriver> carsReadyToSpawn = new List<TrafficDriver>();
                        foreach (TrafficDriver trafficDriver in m_ActiveDrivers)
                        {
                            if (trafficDriver.IsEnabled() && trafficDriver.GetState() == TrafficDriver.CarState.CARSTATE_READYTOSPAWN)
                            {
                                carsReadyToSpawn.Add(trafficDriver);
                            }
                        }

                        if (carsReadyToSpawn.Count > 0)
                        {
                            TrafficDriver trafficCarToSpawn = carsReadyToSpawn[m_Random.Next(carsReadyToSpawn.Count)];

                            // A new car opposes the existing traffic. If any spawned car goes
                            // forward, it goes backward. Otherwise, if any goes backward, it goes
                            // forward. With no traffic, a coin flip decides. So when both
                            // directions are present, the new car goes backward.
                            sydaro.track.TrackCarDirection.CarDirection newTrafficCarDirection = sydaro.track.TrackCarDirection.CarDirection.DIRECTION_FORWARD;
                            if (carFoundInForwardDirection)
                            {
                                newTrafficCarDirection = sydaro.track.TrackCarDirection.CarDirection.DIRECTION_BACKWARD;
                            }
                            else if (carFoundInBackwardDirection)
                            {
                                newTrafficCarDirection = sydaro.track.TrackCarDirection.CarDirection.DIRECTION_FORWARD;
                            }
                            else if (m_Random.Next(2) == 1)
                            {
                                newTrafficCarDirection = sydaro.track.TrackCarDirection.CarDirection.DIRECTION_BACKWARD;
                            }

                            trafficCarToSpawn.SetCurrentPath(m_CurrentPathComponent);
                            sydaro.track.TrackSplineCoordinate spawnPoint = new sydaro.track.TrackSplineCoordinate(0, 0);
                            // Up to ten random points are tried. If none is valid, the car stays
                            // ready and the delay is not reset, so spawning is tried again on the
                            // next update.
                            int attempts;
                            for (attempts = 0; attempts < 10; attempts++)
                            {
                                spawnPoint = GetRandomSpawnPoint(newTrafficCarDirection, playerDirection, playerTreeDistance);
                                if (IsValidSpawnPosition(trafficCarToSpawn, spawnPoint))
                                {
                                    break;
                                }
                            }
                            if (attempts < 10)
                            {
                                trafficCarToSpawn.SetSpeed(TrafficDriver.GetSpeedForDirection(newTrafficCarDirection, playerDirection), 25.0f);
                                trafficCarToSpawn.SpawnCar(spawnPoint, newTrafficCarDirection);
                                ResetRespawnDelay();
                            }
                        }
                        carsReadyToSpawn.Clear();
                    }

                    

                        // The look-ahead pass is called inside this loop, so it runs once per pool
                        // car on every update, using a player radius of 1.5.
                        foreach (TrafficDriver activeCar in m_ActiveDrivers)
                        {
                            activeCar.SetPlayerCarDirection(playerDirection);
                            UpdateLookAheadCarCollisions(driver.GetTrackPositionComponent(), 1.5f);
                        }

                }
            }

            // Now move all cars forward based on any collisions, either forced by the user or from other cars.
            foreach (TrafficDriver currentCar in m_ActiveDrivers)
            {
                // Cars move even when spawn-and-destroy is off or the player is off the track.
                if( currentCar.IsEnabled() && currentCar.IsSpawned())
                    currentCar.Move(timestep);
            }
        }

        /// <summary>
        /// Only driving or braking cars are evaluated. Obstacles are other cars that are collided,
        /// avoiding or braking, plus the player and an active roadblock within 20. A car with no
        /// hit returns to driving, and a car with any hit stays braking.
        /// </summary>
        public void UpdateLookAheadCarCollisions(sydaro.track.TrackPositionComponent playerCarPositionComponet, float playerCarRadius)
        {
            foreach (TrafficDriver driver in m_ActiveDrivers)
            {
                if (driver.GetState() == TrafficDriver.CarState.CARSTATE_DRIVING
                    || driver.GetState() == TrafficDriver.CarState.CARSTATE_BRAKING)
                {
                    bool foundImminentCollision = false;
                    float secondsToLookAhead = driver.GetSecondsToLookAhead(); // Collision detected when the actual cars would hit one another after this many seconds
                    float speedInMetersPerSec = (float)(Math.Max(driver.GetCurrentSpeed(), 20) / 3.6); // Convert from kph to meters/sec
                    // Example: 3 seconds at 10 kph uses the 20 kph floor, giving 5.56 m/s, so a
                    // car ahead counts within about 16.7 m.
                    float distanceFurtherTheCarWillTravel = secondsToLookAhead * speedInMetersPerSec;
                    float vehiclePathDistance = driver.GetPathDistance();

                    foreach (TrafficDriver otherCar in m_ActiveDrivers)
                    {
                        if (otherCar != driver)
                        {
                            if (otherCar.GetState() == TrafficDriver.CarState.CARSTATE_COLLIDED
                            || otherCar.GetState() == TrafficDriver.CarState.CARSTATE_AVOIDING
                            || otherCar.GetState() == TrafficDriver.CarState.CARSTATE_BRAKING)
                            {
                                if (CheckCollision(driver, otherCar.GetRadius(), vehiclePathDistance, otherCar.GetPathDistance(), otherCar.GetOffset(), distanceFurtherTheCarWillTravel, secondsToLookAhead, speedInMetersPerSec))
                                {
                                    foundImminentCollision = true;
                                }
                            }
                        }
                    }

                    if (CheckCollision(driver, playerCarRadius, vehiclePathDistance, playerCarPositionComponet.GetLocalPathDistance(), playerCarPositionComponet.GetSplineOffset(), distanceFurtherTheCarWillTravel, secondsToLookAhead, speedInMetersPerSec))
                    {
                        foundImminentCollision = true;
                    }


                    // Check special objects that block the road
                    cynovik.app.Application application = cynovik.app.Application.GetApplication();
                    sydaro.track.SpecialObjectManager specialObjectManager = application.GetSpecialObjectManager();
                    if (specialObjectManager.AreRoadBlocksActive())
                    {
                        float roadblockDistance = specialObjectManager.GetRoadBlock(0).GetRoadblockDistance();
                        float distance = cynovik.math.math.fabs(vehiclePathDistance - roadblockDistance);
                        if (distance < 20.0f)
                        {
                            driver.StateTransition(TrafficDriver.CarState.CARSTATE_BRAKING);
                            foundImminentCollision = true;
                        }
                    }

                    if (!foundImminentCollision)
                    {
                        driver.StateTransition(TrafficDriver.CarState.CARSTATE_DRIVING);
                    }
                }
            }
        }

        public List<TrafficDriver> GetTrafficDrivers()
        {
            return m_ActiveDrivers;
        }

        /// <summary>
        /// Enabling sends every car not already ready to spawn to the destroyed state, which the
        /// next Update turns into ready to spawn. The delay is zeroed so spawning can start
        /// immediately.
        /// </summary>
        public void SetTrafficEnabled(bool enabled)
        {
            for (int i = 0; i < m_ActiveDrivers.Count; i++)
            {
                TrafficDriver driver = m_ActiveDrivers[i];
                driver.SetEnabled(enabled);
                if (enabled && driver.GetState() != TrafficDriver.CarState.CARSTATE_READYTOSPAWN)
                {
                    driver.StateTransition(TrafficDriver.CarState.CARSTATE_DESTROYED);
                }
            }
            m_DelayUntilRespawn = 0;
        }

        public void SetSpawnAndDestroyTraffic(bool enabled)
        {
            m_SpawnAndDestroyTraffic = enabled;
        }

        private void ResetRespawnDelay()
        {
            // Picks a new wait from a random value between the minimum and maximum delays. Both
            // spawning and destroying a car call this.
            m_DelayUntilRespawn = general.math.MathUtilities.Lerp((float)m_Random.NextDouble(), m_MinRespawnDelay, m_MaxRespawnDelay);
        }

        bool m_SpawnAndDestroyTraffic;
        Random m_Random = new Random();
        List<TrafficDriver> m_ActiveDrivers;
        List<float> m_TrafficLanes;
        /// <summary>
        /// Remains null until an update runs with spawn-and-destroy on and the player on the track.
        /// GetRandomSpawnPoint depends on it.
        /// </summary>
        sydaro.track.PathComponent m_CurrentPathComponent;
        sydaro.track.TrackComponent m_TrackComponent;

        int m_Population;
        float m_MinRespawnDelay;
        float m_MaxRespawnDelay;
        /// <summary>
        /// Seconds until the next spawn is allowed. It is never negative after Update's clamp, and
        /// spawning only happens when it is exactly zero.
        /// </summary>
        float m_DelayUntilRespawn;
    }
}
