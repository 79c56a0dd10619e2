/*
 * Holds the running world for a race and drives its per-frame update. Root actors are registered
 * with the wrapped Scene, the ComponentUpdateManager and the PhysicsWorld together, and each
 * driver's vehicle actor is added that way. Physics callbacks registered at construction update
 * traffic, then the track, animators, drivers and fixed-rate components, then camera controllers.
 * Update also runs frame component updates, queries, effects, check lines, camera culling and
 * per-frame driver updates. IsSpawnPointClear tests a stretch of the main path against drivers,
 * traffic and special objects. SetScene and SetTrackComponent must run before the methods that use
 * the scene, effects manager or track unchecked.
 */
using System;
using System.Collections.Generic;
using cynovik;
using cynovik.componentsold;
using cynovik.componentsold.m3g;
using cynovik.debug;
using sydaro.cameras;
using sydaro.car;
using sydaro.event_;
using sydaro.physics;
using sydaro.queries;
using sydaro.rendering;
using sydaro.track;
using sydaro.traffic;
using Vectormath.Aos;
using general.components;
using cynovik.app;
using sydaro.powerups;
using sydaro.sound;
using sydaro.layers.GameObjectFlags;

namespace sydaro.layers
{
    /// <summary>
    /// This class represents scene information. The scene keeps a list of all of its root actors. Any child actors of the root actors
    /// can be accessed via the actor hierarchy.
    /// </summary>
    public class NFSScene
    {
        /// <summary>
        /// Track, traffic, player, scene, deserializer and check-line manager stay null until their
        /// setters run; the physics world, update manager, camera manager, culler and query manager
        /// are built here and can be replaced by setters.
        /// </summary>
        public NFSScene()
        {
            m_Scene = null;
            m_PhysicsWorld = new PhysicsWorld();
            m_ComponentUpdateManager = new ComponentUpdateManager();
            m_Drivers = new List<Driver>();
            m_CameraControllerManager = new CameraControllerManager();
            m_TrackComponent = null;
            m_TrafficManager = null;
            m_EnvironmentVariant = null;
            m_TrackCuller = new TrackCuller();
            m_Player = null;
            m_TrackObjectQueryManager = new TrackObjectQueryManager();
            m_SceneDeserializer = null;
            m_M3gAnimators = new List<M3GAnimatorComponent>();
            m_CheckLineManager = null;
            m_AiCarUpdateIndex = 0;

            //*** Add these in priority order
            m_ComponentUpdateManager.AddLayer("AnimationComponent", 5);
            // Each component group is registered under a type name with a priority number;
            // ChopperComponent alone is given the FixedUpdateComponent update type.
            m_ComponentUpdateManager.AddLayer("RaceRuleChecker", 4);
            m_ComponentUpdateManager.AddLayer("BrakelightComponent", 3);
            m_ComponentUpdateManager.AddLayer("ShadowComponent", 2);
            m_ComponentUpdateManager.AddLayer("ChopperComponent", 1, ComponentUpdateManager.UpdateType.FixedUpdateComponent);

            // Three callbacks hang off the physics world: traffic before transforms, then the
            // scene update and the camera controllers after them, each registered with one of the
            // priority constants declared further down.
            m_PhysicsWorld.AddPreTransformUpdateCallback(PreTransformUpdate, PRE_TRANSFORM_UPDATE_PRIORITY);
            m_PhysicsWorld.AddPostTransformUpdateCallback(PostTransformUpdate, POST_TRANSFORM_UPDATE_PRIORITY);
            m_PhysicsWorld.AddPostTransformUpdateCallback(PostStepCameraUpdate, POST_TRANSFORM_CAMERA_UPDATE_PRIORITY);
        }

        /// <summary>
        /// Rigid bodies are removed from physics before any actor is destroyed. The track's root
        /// actor is taken out of the scene before the track and scene are destroyed, so m_Scene
        /// must still be set whenever a track is. Null entries in the driver list are skipped, the
        /// list is emptied, and game sound events are unloaded last.
        /// </summary>
        public virtual void Destructor()
        {
            m_PhysicsWorld.RemoveRigidBodies();

            if (m_TrackComponent != null)
            {
                m_Scene.RemoveRootActor(m_TrackComponent.GetActor());
                m_TrackComponent.Destructor();
                m_TrackComponent = null;
            }

            if (m_EffectsManager != null)
            {
                m_EffectsManager.Destructor();
                m_EffectsManager = null;
            }

            if (m_TrafficManager != null)
            {
                m_TrafficManager.Destructor();
                m_TrafficManager = null;
            }

            if (m_SceneDeserializer != null)
            {
                m_SceneDeserializer.Destructor();
                m_SceneDeserializer = null;
            }

            if (m_Scene != null)
            {
                m_Scene.Destructor();
                m_Scene = null;
            }

            if (m_Player != null)
            {
                m_Player.Destructor();
                m_Player = null;
            }

            foreach (Driver driver in m_Drivers)
            {
                if (driver != null)
                {
                    driver.Destructor();
                }
            }

            m_Drivers.Clear();

            SoundLoader.UnloadGameEvents();
        }

        /**********************************************************************************
        * Member Functions - Public
        **********************************************************************************/
        public void AddRootActor(Actor actor)
        {
            // The scene must be set first; the actor then gets the same component and physics
            // registration SetScene gives actors already in a scene.
            m_Scene.AddRootActor(actor);
            //*** Setup for componentUpdate managers 
            m_ComponentUpdateManager.AddActor(actor);
            m_PhysicsWorld.OnActorAddedToScene(actor);
        }

        public void AddDriver(Driver driver)
        {
            // A null driver is ignored. If the track is already known it is handed over now;
            // otherwise SetTrackComponent hands it to every listed driver later. Adding the same
            // driver twice lists it twice.
            if (driver != null)
            {
                if (m_TrackComponent != null)
                    driver.SetTrackComponent(m_TrackComponent);

                AddRootActor(driver.GetVehicleActor());
                m_Drivers.Add(driver);
            }
        }

        public void RemoveDriver(Driver driver)
        {
            // Only the first match is removed, and the break is needed because removing from a
            // List while foreach walks it throws on the next step. Only the component update
            // manager forgets the vehicle actor here; the scene and physics registrations made by
            // AddRootActor are left as they are.
            foreach (Driver d in m_Drivers)
            {
                if (d == driver)
                {
                    m_ComponentUpdateManager.RemoveActor(d.GetVehicleActor());
                    m_Drivers.Remove(d);
                    break;
                }
            }
        }

        /**********************************************************************************
        * Member Data - Getters
        **********************************************************************************/
        public CameraControllerManager GetCameraControllerManager()
        {
            return m_CameraControllerManager;
        }

        public int GetDriverCount()
        {
            return m_Drivers.Count;
        }

        public Driver GetDriver(int index)
        {
            // The index must be in 0 to GetDriverCount() - 1; List throws
            // ArgumentOutOfRangeException otherwise.
            return m_Drivers[index];
        }

        public RaycastDriver GetPlayer()
        {
            return m_Player;
        }

        public PhysicsWorld GetPhysicsWorld()
        {
            return m_PhysicsWorld;
        }

        public Scene GetScene()
        {
            return m_Scene;
        }

        public TrackComponent GetTrackComponent()
        {
            return m_TrackComponent;
        }

        public TrackPieceComponent GetStartTrackPieceComponent()
        {
            return m_StartTrackPieceComponent;
        }

        public TrafficManager GetTrafficManager()
        {
            return m_TrafficManager;
        }

        public EnvironmentVariantComponent GetEnvironmentVariant()
        {
            return m_EnvironmentVariant;
        }

        public TrackCuller GetTrackCuller()
        {
            return m_TrackCuller;
        }

        /// <summary>
        /// Priorities handed to PhysicsWorld callbacks: 0 for the pre-transform traffic update, 10
        /// for the post-transform scene update and -20 for cameras, with -10 lying between the
        /// camera and scene values.
        /// </summary>
        public const int PRE_TRANSFORM_UPDATE_PRIORITY = 0;
        public const int POST_TRANSFORM_UPDATE_PRIORITY = 10;
        public const int POST_TRANSFORM_RACE_FIXED_UPDATE_PRIORITY = -10;
        public const int POST_TRANSFORM_CAMERA_UPDATE_PRIORITY = -20;

        /**********************************************************************************
        * Member Data - Setters
        **********************************************************************************/
        public void SetCameraControllerManager(CameraControllerManager cameraControllerManager)
        {
            m_CameraControllerManager = cameraControllerManager;
        }

        public void SetPlayer(RaycastDriver player)
        {
            m_Player = player;
        }

        public void SetPhysicsWorld(PhysicsWorld physicsWorld)
        {
            m_PhysicsWorld = physicsWorld;
        }

        public void SetScene(Scene scene)
        {
            // Root actors already in the new scene are registered for component updates and
            // physics just as AddRootActor does for new ones. A new EffectsManager is built for
            // the scene on every call, including a null scene.
            m_Scene = scene;

            if (m_Scene != null)
            {
                List<Actor> rootActors = m_Scene.GetRootActors();
                foreach (Actor rootActor in rootActors)
                {
                    String name = rootActor.GetName();
                    m_ComponentUpdateManager.AddActor(rootActor);
                    m_PhysicsWorld.OnActorAddedToScene(rootActor);
                }
            }

            m_EffectsManager = new EffectsManager(m_Scene);
        }

        public void SetTrackComponent(TrackComponent trackComponent)
        {
            // The track must not be null since SetScene is called on it straight away. Drivers
            // added earlier get it here; later ones get it in AddDriver.
            m_TrackComponent = trackComponent;
            m_TrackComponent.SetScene(this);

            foreach (Driver driver in m_Drivers)
            {
                driver.SetTrackComponent(m_TrackComponent);
            }

            // Animators from every track piece are appended to m_M3gAnimators so
            // PostTransformUpdate animates them; setting a track again appends its animators to
            // those already listed.
            List<TrackPieceComponent> trackPieces = trackComponent.GetTrackPieces();
            foreach (TrackPieceComponent trackPiece in trackPieces)
            {
                ExtractM3GAnimators(trackPiece.GetActor());
            }
        }

        public void SetStartTrackPieceComponent(TrackPieceComponent startTrackPieceComponent)
        {
            m_StartTrackPieceComponent = startTrackPieceComponent;
        }

        public void SetTrackCuller(TrackCuller trackCuller)
        {
            m_TrackCuller = trackCuller;
        }

        public void SetTrafficManager(TrafficManager trafficManager)
        {
            m_TrafficManager = trafficManager;
        }

        public void SetEnvironmentVariant(EnvironmentVariantComponent environmentVariant)
        {
            if (environmentVariant != null)
            {
                // The actor is cached alongside the component, and both become null together.
                m_EnvironmentVariantActor = environmentVariant.GetActor();
            }
            else
            {
                m_EnvironmentVariantActor = null;
            }

            m_EnvironmentVariant = environmentVariant;
        }

        public void ExtractM3GAnimators(Actor actorWithAnimators)
        {
            // Appends to the shared list rather than replacing it.
            actorWithAnimators.GetComponentsInChildren<M3GAnimatorComponent>(m_M3gAnimators);
        }

        public void Update(Timestep timestep)
        {
            // The callbacks registered in the constructor belong to this physics world, so
            // traffic, track, driver and camera-controller updates are tied to its stepping rather
            // than called from Update.
            m_PhysicsWorld.StepSimulation(timestep.GetSeconds());
            m_ComponentUpdateManager.FrameUpdate(timestep);
            m_TrackObjectQueryManager.OnUpdate();
            // m_EffectsManager only exists after SetScene, so Update must not run before it.
            m_EffectsManager.Update(timestep);

            if (m_CheckLineManager != null)
            {
                m_CheckLineManager.OnUpdate(timestep);
            }

            // With a camera manager present the track must be set. The skydome follows the
            // camera's world position, and the culler receives the camera's world transform and
            // frustum before TrackLayerer gets the visible pieces.
            if (m_CameraControllerManager != null)
            {
                m_CameraControllerManager.UpdateCompositeCamera(timestep);
                Vector3 cameraWorldPosition = m_CameraControllerManager.GetTransformComponent().GetWorldPosition();
                m_TrackComponent.UpdateSkydomePosition(cameraWorldPosition);

                Matrix4 cameraTransform = m_CameraControllerManager.GetCameraComponent().GetActorUnsafe().GetTransformComponent().GetWorldTransform();
                m_TrackCuller.Update(cameraTransform, m_CameraControllerManager.GetCullingFrustum(), null);
                TrackLayerer.Update(m_TrackCuller.GetVisibleTrackPieces());
            }

            // Per-frame driver updates run last, after camera and culling; Driver.Update runs
            // separately in PostTransformUpdate.
            foreach (Driver driver in m_Drivers)
            {
                driver.FrameUpdate(timestep);
            }
        }

        public void PreTransformUpdate(Timestep timestep)
        {
            if (m_TrafficManager != null)
            {
                // m_Player may still be null here; it is passed through as is.
                m_TrafficManager.Update(timestep, m_Player);
            }
        }

        public void PostTransformUpdate(Timestep timestep)
        {
            // The track is updated before animators and drivers, and fixed-rate component updates
            // run after the drivers; this callback needs the track to be set.
            m_TrackComponent.Update(timestep);

            foreach (M3GAnimatorComponent m3gAnimator in m_M3gAnimators)
            {
                m3gAnimator.Animate(timestep);
            }

            Application.GetApplication().GetTier();

            foreach (Driver driver in m_Drivers)
            {
                driver.Update(timestep);
            }

            m_ComponentUpdateManager.FixedUpdate(timestep);
        }

        public void PostStepCameraUpdate(Timestep timestep)
        {
            if (m_CameraControllerManager != null)
            {
                m_CameraControllerManager.UpdateControllers(timestep);
            }
        }

        /// <summary>
        /// Not called from Update; driver sounds advance only when the owner calls this separately.
        /// </summary>
        public void UpdateDriverSounds(Timestep timestep)
        {
            foreach (Driver driver in m_Drivers)
            {
                driver.UpdateSounds(timestep);
            }
        }

        public void SetSceneDeserializer(SceneDeserializer sceneDsz)
        {
            // A previous deserializer is destroyed before the new one is stored, so the scene
            // holds at most one.
            if (m_SceneDeserializer != null)
            {
                m_SceneDeserializer.Destructor();
                m_SceneDeserializer = null;
            }
            m_SceneDeserializer = sceneDsz;
        }

        public TrackObjectQueryManager GetTrackObjectQueryManager()
        {
            return m_TrackObjectQueryManager;
        }

        public ComponentUpdateManager GetComponentUpdateManager()
        {
            return m_ComponentUpdateManager;
        }

        public void SwitchInGameCamera(CameraType cameraType)
        {
            GetCameraControllerManager().SwitchInGameCamera(cameraType);

            if (m_Player != null && m_Player.GetVehicleActor() != null)
            {
                // The player's hemisphere map uses the world transform for every camera except the
                // bonnet camera.
                HemisphereMapComponent hemiSphere = m_Player.GetVehicleActor().GetComponent<HemisphereMapComponent>(HemisphereMapComponent.Type());
                if (hemiSphere != null)
                {
                    hemiSphere.SetUseWorldTransform(cameraType != CameraType.CameraBonnet);
                }
            }
        }

        public EffectsManager GetEffectsManager()
        {
            return m_EffectsManager;
        }

        public CheckLineComponent GetCheckLine(String actorName)
        {
            // Linear search returning the first check line whose actor name matches, or null; the
            // collection must have been set, or the foreach throws on null.
            foreach (CheckLineComponent checkLine in m_CheckLineCollection)
            {
                if (checkLine.GetActor().GetName() == actorName)
                {
                    return checkLine;
                }
            }

            return null;
        }

        public List<CheckLineComponent> GetCheckLineCollection()
        {
            return m_CheckLineCollection;
        }

        public void SetCheckLineCollection(List<CheckLineComponent> collection)
        {
            m_CheckLineCollection = collection;
        }

        public CheckLineListComponent GetCheckLineList(String actorName)
        {
            // Same search over check-line lists, with the same need for the collection to be set.
            foreach (CheckLineListComponent checkLine in m_CheckLineListCollection)
            {
                if (checkLine.GetActor().GetName() == actorName)
                {
                    return checkLine;
                }
            }

            return null;
        }

        public List<CheckLineListComponent> GetCheckLineListCollection()
        {
            return m_CheckLineListCollection;
        }

        public void SetCheckLineListCollection(List<CheckLineListComponent> collection)
        {
            m_CheckLineListCollection = collection;
        }

        public CheckLineManager GetCheckLineManager()
        {
            return m_CheckLineManager;
        }

        public void SetCheckLineManager(CheckLineManager checkLineManager)
        {
            m_CheckLineManager = checkLineManager;
        }

        public bool IsSpawnPointClear(float startMainPathDistance, float endMainPathDistance)
        {
            // Tests against every object kind.
            return IsSpawnPointClear(startMainPathDistance, endMainPathDistance, GameObjectFlags.GameObjectFlags.All);
        }

        public bool IsSpawnPointClear(float startMainPathDistance, float endMainPathDistance, GameObjectFlags.GameObjectFlags objects)
        {
            // With no object kinds selected, nothing can block.
            if (objects == GameObjectFlags.GameObjectFlags.None)
            {
                return true;
            }

            // Both ends are normalised along the main path before being compared with object
            // distances.
            startMainPathDistance = GetTrackComponent().GetMainPath().GetNormalisedDistance(startMainPathDistance);
            endMainPathDistance = GetTrackComponent().GetMainPath().GetNormalisedDistance(endMainPathDistance);

            // A start beyond the end is treated as a span that wraps past the end of the path. The
            // bounds are swapped and inversed flips each test, so an object blocks when it lies
            // outside the swapped interval. With start 900 and end 100 after normalising, the
            // range becomes 100 to 900 with inversed true. An object at 950 is out of range, false
            // differs from true, and it blocks; one at 500 does not. Objects exactly on a bound
            // count as in range.
            bool inversed = false;
            if (startMainPathDistance > endMainPathDistance)
            {
                inversed = true;
                float temp = startMainPathDistance;
                startMainPathDistance = endMainPathDistance;
                endMainPathDistance = temp;
            }

            if ((objects & GameObjectFlags.GameObjectFlags.RaycastDrivers) != 0)
            {
                // Racing drivers come from the race component, not from m_Drivers; disabled
                // vehicles and drivers off the track are skipped.
                List<Driver> drivers = Application.GetApplication().GetRaceLayer().GetRaceComponent().GetDrivers();

                foreach (Driver driver in drivers)
                {
                    if (driver.GetVehicleActor().IsEnabled())
                    {
                        if (driver.GetTrackPositionComponent().IsOnTrack())
                        {
                            float distance = driver.GetTrackPositionComponent().GetMainPathDistance();
                            if (inversed != (distance >= startMainPathDistance && distance <= endMainPathDistance))
                            {
                                return false;
                            }
                        }
                    }
                }
            }

            if ((objects & GameObjectFlags.GameObjectFlags.TrafficDrivers) != 0)
            {
                // Without a traffic manager, traffic cannot block.
                if (m_TrafficManager != null)
                {
                    List<TrafficDriver> trafficDrivers = m_TrafficManager.GetTrafficDrivers();

                    foreach (TrafficDriver trafficDriver in trafficDrivers)
                    {
                        if (trafficDriver.GetVehicleActor().IsEnabled())
                        {
                            if (trafficDriver.GetTrackPositionComponent().IsOnTrack())
                            {
                                float distance = trafficDriver.GetTrackPositionComponent().GetMainPathDistance();
                                if (inversed != (distance >= startMainPathDistance && distance <= endMainPathDistance))
                                {
                                    return false;
                                }
                            }
                        }
                    }
                }
            }

            SpecialObjectManager soMgr = Application.GetApplication().GetSpecialObjectManager();

            // Special objects
            if ((objects & GameObjectFlags.GameObjectFlags.OilSlicks) != 0)
            {
                // Each active oil-slick power-up can hold several slicks; every slick's world
                // position is mapped to a spline coordinate on the track and its distance tested.
                for (int i = 0; i < soMgr.GetActiveOilSlickCount(); ++i)
                {
                    OilSlickPowerUp oilSlickPowerUp = soMgr.GetOilSlick((uint)i);
                    for (int j = 0; j < oilSlickPowerUp.GetOilSlickCount(); ++j)
                    {
                        TrackSplineCoordinate distance = m_TrackComponent.GetSplineCoordinate(oilSlickPowerUp.GetOilSlickPosition((uint)j));
                        float mpDistance = distance.GetDistance();
                        if (inversed != (mpDistance >= startMainPathDistance && mpDistance <= endMainPathDistance))
                        {
                            return false;
                        }
                    }
                }
            }

            if ((objects & GameObjectFlags.GameObjectFlags.RoadBlocks) != 0)
            {
                for (int i = 0; i < soMgr.GetActiveRoadBlockCount(); ++i)
                {
                    RoadblockPowerUp roadblockPowerUp = soMgr.GetRoadBlock((uint)i);
                    // Roadblocks supply their path distance directly, with no spline lookup.
                    float distance = roadblockPowerUp.GetRoadblockDistance();
                    if (inversed != (distance >= startMainPathDistance && distance <= endMainPathDistance))
                    {
                        return false;
                    }
                }
            }

            if ((objects & GameObjectFlags.GameObjectFlags.SpikeStrips) != 0)
            {
                for (int i = 0; i < soMgr.GetActiveSpikeStripCount(); ++i)
                {
                    SpikeStripPowerUp spikeStripPowerUp = soMgr.GetSpikeStrip((uint)i);
                    // Spike strips are located by world position, as oil slicks are.
                    TrackSplineCoordinate distance = m_TrackComponent.GetSplineCoordinate(spikeStripPowerUp.GetWorldPosition());
                    float mpDistance = distance.GetDistance();
                    if (inversed != (mpDistance >= startMainPathDistance && mpDistance <= endMainPathDistance))
                    {
                        return false;
                    }
                }
            }

            // Reached only when no selected object fell inside the span.
            return true;
        }

        public virtual bool OnEvent(Event event_)
        {
            bool listenedTo = false;
            foreach (Driver driver in m_Drivers)
            {
                // |= rather than || so every driver's EventsComponent sees the event even after
                // one has handled it; each vehicle actor must carry an EventsComponent, and the
                // result is true if any of them handled the event.
                listenedTo |= driver.GetVehicleActor().GetComponent<EventsComponent>(EventsComponent.Type()).OnEvent(event_);
            }

            return listenedTo;
        }

        private Scene m_Scene;
        private List<Driver> m_Drivers; // This includes the player.
        private RaycastDriver m_Player; // This is a pointer to the player.
        private ComponentUpdateManager m_ComponentUpdateManager; // Used to do frame/fixed updates for groups of component types in the correct order.
        private PhysicsWorld m_PhysicsWorld; // Provides the physics simulation.
        private CameraControllerManager m_CameraControllerManager; // Used to add cameras and select which camera is rendered from.
        private TrackComponent m_TrackComponent;
        private TrackPieceComponent m_StartTrackPieceComponent;
        private TrackCuller m_TrackCuller;
        private TrafficManager m_TrafficManager;
        private Actor m_EnvironmentVariantActor;
        private EnvironmentVariantComponent m_EnvironmentVariant;
        private SceneDeserializer m_SceneDeserializer;
        private TrackObjectQueryManager m_TrackObjectQueryManager;
        private EffectsManager m_EffectsManager;
        private List<M3GAnimatorComponent> m_M3gAnimators;
        private List<CheckLineComponent> m_CheckLineCollection;
        private List<CheckLineListComponent> m_CheckLineListCollection;
        private CheckLineManager m_CheckLineManager;
        private int m_AiCarUpdateIndex;
    }
}
