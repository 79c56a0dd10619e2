/*
 * Loads a race event as a stepwise state machine: Run swaps the menu UI texture packs for in-game
 * ones, then keeps pumping IPSP and calling LoadNext until progress reaches 1. Each LoadNext call
 * performs one stage and advances m_State. The stages are track and environment variant, race
 * prefab, traffic, drivers and check lines, camera, race layer and HUD, telemetry, and finish.
 * Later stages read what earlier ones stored in m_NfsScene and m_RaceComponent. Init must run
 * first, through the one-argument constructor or explicitly, because it sets the starting state
 * and the event mode flags. LoadRaycastDriver and LoadChopper build into the scene made in
 * TrackLoading, and LoadRaycastDriver also records the car ID that TelemetryPosting sends.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using cynovik;
using cynovik.app;
using cynovik.componentsold;
using cynovik.componentsold.cameras;
using cynovik.ipsp;
using cynovik.m3g;

using sydaro.car;
using sydaro.cameras;
using sydaro.driveractions;
using sydaro.gamedata;
using sydaro.layers;
using sydaro.multiplayer;
using sydaro.objects;
using sydaro.sound;
using sydaro.track;
using sydaro.traffic;
using sydaro.event_.state;
using sydaro.event_.description;

namespace sydaro.event_
{
    public class EventLoaderTask : LayerLoaderTask
    {
        /// <summary>
        /// Stages in the order LoadNext moves through them; each handled case sets the next state
        /// before breaking, so one call does exactly one stage.
        /// </summary>
        public enum State
        {
            TrackLoading,
            RaceLoading,
            TrafficLoading,
            DriverRaceLoading,
            CameraLoading,
            LayerLoading,
            PostSceneLoading,
            TelemetryPosting,
            FinishedLoading
        }

        /// <summary>
        /// Built in LayerLoading and returned by GetGameLayer; null until that stage has run.
        /// </summary>
        private RaceLayer m_RaceLayer; // My result
        private State m_State;
        private NFSScene m_NfsScene;
        /// <summary>
        /// Init always sets this to a new DeviceInputLayer, and LayerLoading hands it to the
        /// RaceLayer.
        /// </summary>
        private DrivingPointerInputLayer m_InputLayer;
        private RaceComponent m_RaceComponent;
        private RaceDescriptionComponent m_RaceDescription;
        private Actor m_EnvironmentVariantActor;
        private EnvironmentVariantComponent m_EnvironmentVariant;
        private DriverActionManager m_DriverActionManager;

        /// <summary>
        /// At most one of the multiplayer, quick race and tutorial flags is true; Init picks them
        /// in that priority order.
        /// </summary>
        private bool m_IsMultiplayer;
        private NFSSessionData m_NfsSessionData;
        private bool m_IsQuickRace;
        private bool m_IsTutorial;

        /// <summary>
        /// Set by LoadRaycastDriver for the local car and sent in TelemetryPosting; it stays null
        /// if no local car was loaded.
        /// </summary>
        private String m_PlayerCarTelemetryID;

        /// <summary>
        /// Leaves every field at its default; Init must be called before Run or LoadNext, which
        /// dereference m_RaceDescription.
        /// </summary>
        public EventLoaderTask()
            : base()
        {
            // Default constructor
        }

        public EventLoaderTask(RaceDescriptionComponent raceDescription)
            : base()
        {
            this.Init(raceDescription);
        }

        /// <summary>
        /// Resets the task to the first stage, clears every loaded object reference and decides the
        /// event mode, so one task can be reused for another event.
        /// </summary>
        public void Init(RaceDescriptionComponent raceDescription)
        {
            m_State = State.TrackLoading;
            m_RaceLayer = null;
            m_NfsScene = null;
            m_RaceComponent = null;
            m_RaceDescription = raceDescription;
            m_EnvironmentVariant = null;
            m_InputLayer = new DeviceInputLayer();

            m_IsMultiplayer = false;
            m_NfsSessionData = null;
            m_IsQuickRace = false;
            m_IsTutorial = false;

            Application nfs = Application.GetApplication();
            // A non-null multiplayer object wins over the quick-race flag, and the tutorial option
            // is read only for other events, so a quick race or multiplayer event never loads the
            // tutorial track.
            if (nfs.GetNFSMultiplayer() != null) // if the user is requesting to play a MP event
            {
                m_IsMultiplayer = true;
                m_NfsSessionData = nfs.GetNFSMultiplayer().GetData();
            }
            else if (raceDescription.IsQuickRace())
            {
                m_IsQuickRace = true;
            }
            else
            {
                m_IsTutorial = Application.GetApplication().GetOptions().playTutorial;
            }

            sydaro.ui.LayoutLayerFactory.GetInstance().ClearEventListeners();
        }

        /// <summary>
        /// Destroys the driver action manager, the race component and the race layer in that order
        /// and nulls each one, so a repeated Clear only resets progress; m_State itself is reset
        /// only by Init.
        /// </summary>
        public void Clear()
        {
            if (m_DriverActionManager != null)
            {
                m_DriverActionManager.Destructor();
            }
            m_DriverActionManager = null;
            if (m_RaceComponent != null)
            {
                m_RaceComponent.Destructor();
            }
            m_RaceComponent = null;
            if (m_RaceLayer != null)
            {
                m_RaceLayer.Destructor();
            }
            m_RaceLayer = null;
            m_NfsScene = null;
            this.SetProgress(0f);
        }

        public NFSScene GetNFSScene()
        {
            return m_NfsScene;
        }

        public DrivingPointerInputLayer GetInputLayer()
        {
            return m_InputLayer;
        }

        public RaceComponent GetRaceComponent()
        {
            return m_RaceComponent;
        }

        public RaceLayer GetRaceLayer()
        {
            return m_RaceLayer;
        }

        public RaceDescriptionComponent GetRaceDescription()
        {
            return m_RaceDescription;
        }

        public DriverActionManager GetDriverActionManager()
        {
            return m_DriverActionManager;
        }

        public bool IsMultiplayer() 
        {
            return m_IsMultiplayer;
        }

        public NFSSessionData GetMultiplayerSessionData()
        {
            return m_NfsSessionData;
        }

        public bool IsQuickRace()
        {
            return m_IsQuickRace;
        }

        public bool IsTutorial()
        {
            return m_IsTutorial;
        }



        /// <summary>
        /// Depth first: strips this actor's name, then recurses into every child.
        /// </summary>
        private static void StripActorNames(Actor actor)
        {
            actor.StripName();
            List<Actor> children = actor.GetChildren();
            foreach (Actor child in children)
            {
                StripActorNames(child);
            }
        }

        /// <summary>
        /// Applies the recursive strip to the actor of each track piece.
        /// </summary>
        private static void StripActorNames(TrackComponent trackComponent)
        {
            List<TrackPieceComponent> trackpieces = trackComponent.GetTrackPieces();
            foreach (TrackPieceComponent tp in trackpieces)
            {
                Actor actor = tp.GetActorUnsafe();
                EventLoaderTask.StripActorNames(actor);
            }
        }

        public override void Run()
        {
            // Registers this task with the shared M3G cache before any prefab or track is loaded
            // through it.
            Application.GetApplication().GetM3GCache().SetTask(this);

            sydaro.ui.LayoutLayerFactory.GetInstance().ReleaseEventSelect();
            sydaro.ui.LayoutLayerFactory.GetInstance().ClearTexturePack("/published/texturepacks_ui/main_menu.m3g");
            sydaro.ui.LayoutLayerFactory.GetInstance().LoadTexturePack("/published/texturepacks_ui/in_game.m3g");
            sydaro.ui.LayoutLayerFactory.GetInstance().LoadTexturePack("/published/texturepacks_ui/dialog.m3g");
            SoundLoader.LoadGameEvents();

            // Only FinishedLoading sets progress to exactly 1.0, so the loop ends there however
            // the deltas add up; IPSP is updated before every stage.
            while (this.GetProgress() < 1.0f)
            {
                IPSP.GetIPSP().Update();
                this.LoadNext();
            }

            // Runs after every stage, so names stay in place while drivers and cameras are set up,
            // and only the track-piece hierarchies are stripped; the scene deserializer is
            // released afterward.
            EventLoaderTask.StripActorNames(m_NfsScene.GetTrackComponent());
            m_NfsScene.SetSceneDeserializer(null);
        }

        public override Layer GetGameLayer()
        {
            return m_RaceLayer;
        }

        public void LoadNext()
        {
            // One nineteenth of the progress range: the stages here add it eight times and pass
            // ten times it to the track loader; TelemetryPosting adds nothing, and FinishedLoading
            // jumps straight to 1.0.
            float delta = 0.05263158f;
            ObjectCache m3gCache = Application.GetApplication().GetM3GCache();

            switch (m_State)
            {
                case State.TrackLoading:
                    {
                        // Only events with a parent tier record the last career type (cop or
                        // racer); events without one skip this.
                        if (m_RaceDescription.GetParentTier() != null)
                        {
                            bool isCopCareer = m_RaceDescription.GetParentTier().GetParentCareer().IsCopCareer();
                            sydaro.gamedata.CareerType.CareerType type = isCopCareer ? sydaro.gamedata.CareerType.CareerType.CareerType_Cop : sydaro.gamedata.CareerType.CareerType.CareerType_Racer;
                            Application.GetApplication().GetProgressionManager().SetLastCareerRaced(type);
                        }

                        string trackFilename = m_RaceDescription.GetTrackFilename();
                        // The tutorial always uses a fixed track, whatever the description names,
                        // but it still uses the description's environment variant.
                        if (m_IsTutorial)
                        {
                            trackFilename = "/published/tracks/mountain_07.scene.sb";
                        }
                        // Start with the environment variant
                        m_EnvironmentVariantActor = SceneDeserializer.DeserializePrefab(m_RaceDescription.GetEnvironmentVariantFilename(), "root", m3gCache);
                        this.SetProgress(this.GetProgress() + delta);
                        // A missing variant prefab leaves m_EnvironmentVariant null; the later
                        // uses in this class check it for null.
                        if (m_EnvironmentVariantActor != null)
                        {
                            m_EnvironmentVariant = m_EnvironmentVariantActor.GetComponent<EnvironmentVariantComponent>(EnvironmentVariantComponent.Type());

                            // Pass the substitution list to the texture finder
                            if (m_EnvironmentVariant != null)
                            {
                                // Installed before the track's deserializer is created on the same
                                // cache, so texture names requested while the track loads pass
                                // through the variant's filter.
                                m3gCache.SetExternalTextureFilenameFilter(m_EnvironmentVariant.FilterTextureFilename);
                            }
                            
                        }
                        // Create the task to load the track in steps
                        TrackLoaderSB trackLoader = new TrackLoaderSB();
                        SceneDeserializer sceneDeserializer = SceneDeserializer.NewInstance(trackFilename, m3gCache);
                        this.SetProgress(this.GetProgress() + delta);
                        m_NfsScene = new NFSScene();
                        m_NfsScene.SetEnvironmentVariant(m_EnvironmentVariant);
                        m_NfsScene.SetSceneDeserializer(sceneDeserializer);
                        TrackLoader.Result result = trackLoader.Load(sceneDeserializer, this, delta * 10f);
                        // A track whose TrackComponent has no fog falls back to a FogComponent
                        // found anywhere in the scene, so the variant's replacement below can
                        // still apply.
                        if (result.GetTrackComponent().GetFogComponent() == null)
                        {
                            result.GetTrackComponent().SetFogComponent(result.GetScene().FindComponent<FogComponent>(FogComponent.Type()));
                        }
                        // The replacement is copied into the existing fog object rather than
                        // swapped in, and it is skipped when either side is missing.
                        if (m_EnvironmentVariant != null && m_EnvironmentVariant.GetFogReplacement() != null
                            && result.GetTrackComponent().GetFogComponent() != null)
                        {
                                result.GetTrackComponent().GetFogComponent().CopyFrom(m_EnvironmentVariant.GetFogReplacement());
                        }
                        m_NfsScene.SetScene(result.GetScene());
                        m_NfsScene.SetTrackComponent(result.GetTrackComponent());
                        m_NfsScene.SetStartTrackPieceComponent(result.GetStartTrackPieceComponent());
                        m_NfsScene.SetCheckLineCollection(result.GetCheckLineComponentCollection());
                        m_NfsScene.SetCheckLineListCollection(result.GetCheckLineListComponentCollection());
                        result = null;
                        // Pass the track to the light nodes
                        m_NfsScene.GetTrackComponent().ApplyEnvironmentVariantToLightNodes(m_RaceDescription.GetEnvironmentVariantFilename());
                        if (m_EnvironmentVariant != null)
                        {
                            // The visibility tag is applied only when a variant exists, and only
                            // after the track component is set on the scene.
                            m_NfsScene.GetTrackComponent().ApplyVisibilityTag(m_EnvironmentVariant.GetVisibilityTag());
                        }
                        // Collidables are snapped against the finished scene, and the culler and
                        // DriverActionManager are created from it after that.
                        m_NfsScene.GetTrackComponent().SnapTrackCollidablesToTrack(m_NfsScene);
                        m_NfsScene.GetTrackCuller().SetTrackComponent(m_NfsScene.GetTrackComponent());
                        m_DriverActionManager = new DriverActionManager(m_NfsScene);
                        if (this.IsMultiplayer())
                        {
                            // Physics is put into multiplayer mode here, before any car is added
                            // in later stages.
                            m_NfsScene.GetPhysicsWorld().SetMultiplayer(true);
                        }
                        this.SetProgress(this.GetProgress() + delta);
                        m_State = State.RaceLoading;

                        break;
                    }
                case State.RaceLoading:
                    {
                        // Create the main race actor from prefab
                        string raceprefab = m_RaceDescription.GetRaceTypeFilename();
                        // The race type prefab must contain a RaceComponent; it is fetched and
                        // linked to the scene right after the actor joins it.
                        Actor raceActor = SceneDeserializer.DeserializePrefab(raceprefab, "root", m3gCache);
                        // Add it to the scene
                        m_NfsScene.AddRootActor(raceActor);
                        m_RaceComponent = raceActor.GetComponent<RaceComponent>(RaceComponent.Type());
                        m_RaceComponent.SetNFSScene(m_NfsScene);
                        if (this.IsMultiplayer())
                        {
                            // The host monitor uses the session data captured in Init and is
                            // stored back into it.
                            HostMonitor hostMonitor = new HostMonitor(m_RaceComponent, m_NfsSessionData.IsHost());
                            m_NfsSessionData.SetHostMonitor(hostMonitor);
                        }
                        this.SetProgress(this.GetProgress() + delta);
                        m_State = State.TrafficLoading;

                        break;
                    }
                case State.TrafficLoading:
                    {
                        // Create traffic manager
                        if (!this.IsMultiplayer())
                        {
                            // Only events that are not multiplayer get traffic, sized and timed by
                            // the race description; multiplayer sets no traffic manager here.
                            m_NfsScene.SetTrafficManager(new TrafficManager(m_NfsScene.GetTrackComponent(), m_NfsScene, m_NfsScene.GetPhysicsWorld(),
                            m_RaceDescription.GetTrafficPopulation(), m_RaceDescription.GetTrafficMinRespawnDelay(), m_RaceDescription.GetTrafficMaxRespawnDelay()));
                        }
                        this.SetProgress(this.GetProgress() + delta);
                        m_State = State.DriverRaceLoading;

                        break;
                    }
                case State.DriverRaceLoading:
                    {
                        // Mode-specific setup runs before the shared Initialize; tutorial and
                        // career events use only the shared one.
                        if (this.IsMultiplayer())
                        {
                            m_RaceComponent.InitializeMultiplayer(this);
                        }
                        else if (this.IsQuickRace())
                        {
                            m_RaceComponent.InitialiseQuickRace(this);
                        }
                        // Let the race loader grab the spot lists as well from the enviromentvariant
                        m_RaceComponent.Initialize(this);
                        if (this.IsMultiplayer())
                        {
                            // Built after Initialize, from the driver the race component reports
                            // as local.
                            RaycastDriverMonitor playerMonitor = new RaycastDriverMonitor(m_RaceComponent.GetLocalDriver());
                            m_NfsSessionData.SetPlayerMonitor(playerMonitor);
                        }
                        // Takes the driver list as it stands after Initialize, and the race
                        // component is registered to listen for its events.
                        CheckLineManager checkLineManager = new CheckLineManager(m_NfsScene.GetCheckLineCollection(), m_RaceComponent.GetDrivers(), m_NfsScene.GetTrackComponent());
                        checkLineManager.RegisterEventListener(m_RaceComponent);
                        m_NfsScene.SetCheckLineManager(checkLineManager);
                        this.SetProgress(this.GetProgress() + delta);
                        m_State = State.CameraLoading;
                        break;
                    }
                case State.CameraLoading:
                    {
                        // Create camera
                        Actor mainCameraActor = new Actor("Camera");
                        CameraComponent mainCamera = new CameraComponent();
                        mainCamera.SetFarClip(500f);
                        mainCameraActor.AddComponent(mainCamera);
                        // The camera becomes the scene default and is added as a root actor before
                        // the controller manager reads it back as the default camera.
                        m_NfsScene.GetScene().SetDefaultCamera(mainCamera);
                        m_NfsScene.GetScene().AddRootActor(mainCameraActor);

                        CameraControllerManager cameramgr = m_NfsScene.GetCameraControllerManager();
                        cameramgr.SetCameraComponent(m_NfsScene.GetScene().GetDefaultCamera());
                        // Uses the scene's player, so this stage must follow DriverRaceLoading; it
                        // then snaps to the in-game camera at once.
                        cameramgr.InitializeInGameCameras(m_NfsScene.GetPlayer());
                        cameramgr.SnapToInGameCamera();

                        m_State = State.LayerLoading;
                        this.SetProgress(this.GetProgress() + delta);
                        break;
                    }
                case State.LayerLoading:
                    {
                        // Make the race layer cause we need the components
                        m_RaceLayer = new RaceLayer(m_NfsScene, m_DriverActionManager, m_InputLayer, m_RaceComponent);
                        // Registered with the application before LoadHUD runs, so code that
                        // reaches the race layer through Application can find the new one.
                        Application.GetApplication().SetRaceLayer(m_RaceLayer);

                        m_RaceLayer.LoadHUD(this);
                        m_RaceLayer.SetRaceDescriptionComponent(m_RaceDescription);
                        this.SetProgress(this.GetProgress() + delta);
                        m_State = State.TelemetryPosting;
                        break;
                    }
                case State.TelemetryPosting:
                    {
                        //Fire Telemetry Event
                        m_RaceLayer.PostTelemetryEventStart();
                        
                        //Post the game type and player car to telemetry
                        string gameTypeStr = "SinglePlayer";
                        // Produces "Multiplayer", "SinglePlayer QuickRace", "SinglePlayer Cop" or
                        // "SinglePlayer Racer"; the last branch requires the description to have a
                        // parent tier.
                        if (this.IsMultiplayer())
                        {
                            gameTypeStr = "Multiplayer";
                        }
                        else if (m_RaceDescription.IsQuickRace())
                        {
                            gameTypeStr += " QuickRace";
                        }
                        else
                        {
                            TierDescriptionComponent tier = m_RaceDescription.GetParentTier();
                            gameTypeStr += tier.IsCopTier() ? " Cop" : " Racer";
                        }

                        // Skipped in trial mode; the car ID comes from the local car built by
                        // LoadRaycastDriver.
                        if(!tallavo.SYDARO.TrialMode)
                        {
                            IPSP.GetIPSP().LogEAServer(30037, 15, m_PlayerCarTelemetryID, 15, gameTypeStr);
                        }

                        // Logging is paused in every mode once the start event has been posted.
                        IPSP.GetIPSP().PauseLogging();


                        // No progress is added here; the next call, in FinishedLoading, sets it to
                        // 1.
                        m_State = State.FinishedLoading;

                        break;
                    }
                case State.FinishedLoading:
                    // Achievements and the application are notified inside the final LoadNext
                    // call, before progress reaches 1.0 and Run returns.
                    Application.GetApplication().GetAchievements().StartEvent(this);
                    Application.GetApplication().FinishLoadEvent(this);
                    this.SetProgress(1.0f);
                    break;
                case State.PostSceneLoading:
                    break;
            }
        }

        /// <summary>
        /// Builds one car: loads its prefab with the given color and links a RaycastDriver to its
        /// RaycastCarComponent and to the track. It adds optional sound, a gear-change flare and,
        /// for non-cops, an overdrive child. The driver gets both the race controller and an AI
        /// outro controller. It must run after TrackLoading because it reads the scene's variant,
        /// track, camera and traffic managers.
        /// </summary>
        public RaycastDriver LoadRaycastDriver(CarDescriptionComponent cardesc, Controller inRaceController, String debugName, bool isLocal, bool isCop, bool enableSound, Color color)
        {
            RaycastDriver raycastDriver = new RaycastDriver(debugName, isCop);
            CarLoader carLoader = new CarLoader();
            ObjectCache m3gCache = Application.GetApplication().GetM3GCache();
            Actor actorOfPrefab = carLoader.LoadPrefab(cardesc.GetPrefabFilename(), m3gCache, color);

            if (m_NfsScene.GetEnvironmentVariant() != null)
            {
                // Hemisphere maps are added on every tier except TIER_VERYHIGH, and only when the
                // variant has a map for this car's side, cop or racer.
                if (m_NfsScene.GetEnvironmentVariant().GetEnvironmentMap(isCop) != null &&
                    Application.GetApplication().GetTier() != Application.Tier.TIER_VERYHIGH)
                {
                    CarLoader.AddHemisphereMap(actorOfPrefab, m_NfsScene.GetEnvironmentVariant().GetEnvironmentMap(isCop), m_NfsScene.GetCameraControllerManager());
                }
                // The nitro camera-space effect is added only for the local car and, as nested
                // here, only when a variant exists.
                if (isLocal)
                {
                    CarLoader.CreateNitroCameraSpaceEffect(actorOfPrefab);
                }
            }
            RaycastCarComponent raycastCarComponent = actorOfPrefab.GetComponent<RaycastCarComponent>(RaycastCarComponent.Type());
            raycastCarComponent.SetDriver(raycastDriver);
            raycastDriver.SetVehicleActor(actorOfPrefab);
            raycastDriver.SetTrackComponent(m_NfsScene.GetTrackComponent());
            CarSoundComponent carSound;
            // Without sound the driver gets no CarSoundComponent, and carSound stays unassigned.
            if (enableSound)
            {
                carSound = new CarSoundComponent(isLocal, isCop, cardesc.GetSoundBaseName());
                actorOfPrefab.AddComponent(carSound);
                raycastDriver.SetSounds(carSound);
            }
            // The flare reads the car's RaycastCarComponent and NitroComponent and lives on its
            // own child actor.
            GearChangeFlareComponent gearChangeFlare = new GearChangeFlareComponent(actorOfPrefab.GetComponent<RaycastCarComponent>(RaycastCarComponent.Type()), actorOfPrefab.GetComponent<NitroComponent>(NitroComponent.Type()));
            Actor flareActor = new Actor();
            flareActor.AddComponent(gearChangeFlare);
            actorOfPrefab.AddChild(flareActor);

            if (!isCop)
            {
                OverdriveComponent overdriveComponent = new OverdriveComponent(actorOfPrefab, isLocal);
                flareActor = new Actor();
                flareActor.AddComponent(overdriveComponent);
                actorOfPrefab.AddChild(flareActor);
            }

            //Refresh the list where the vehicle is positioned, to insure proper execution of the CarSoundComponent
            m_NfsScene.GetComponentUpdateManager().RemoveActor(actorOfPrefab);
            m_NfsScene.GetComponentUpdateManager().AddActor(actorOfPrefab);

            // The flare is activated only after the actor has been re-registered with the update
            // manager.
            gearChangeFlare.Activate();
            raycastDriver.SetInRaceController(inRaceController);


            // The intro/outro controller drives forward in cutscene mode using the scene's traffic
            // manager, which TrafficLoading sets only for events that are not multiplayer.
            AICarController outroController = new AICarController(m_NfsScene.GetTrafficManager(), SteeringAssistController.TrackDirection.TRACKDIRECTION_Forwards, true);
            outroController.SetCutsceneMode(true);
            raycastDriver.SetIntroOutroController(outroController);

            if (isLocal)
            {
                // Drops the first four characters of the manufacturer, which must therefore be at
                // least four characters long, and adds the sound base name; the last local car
                // loaded sets the ID.
                m_PlayerCarTelemetryID = cynovik.Format_.Format("{0} {1}", cardesc.GetManufacturer().Substring(4), cardesc.GetSoundBaseName());
            }
            return raycastDriver;
        }

        /// <summary>
        /// Loads the chopper prefab through the shared cache; its spotlight is on only when the
        /// scene has a variant that enables chopper spotlights.
        /// </summary>
        public Actor LoadChopper()
        {
            ObjectCache cache = Application.GetApplication().GetM3GCache();
            Actor actor = SceneDeserializer.DeserializePrefab("/published/objects/chopper.sb", "root", cache);
            actor.GetComponent<ChopperComponent>(ChopperComponent.Type()).SetSpotlightEnabled(m_NfsScene.GetEnvironmentVariant() != null && m_NfsScene.GetEnvironmentVariant().AreChopperSpotlightsEnabled());
            return actor;
        }
    }
}
