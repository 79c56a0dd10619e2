/*
 * Acts as the game's single application object: it holds the long-lived subsystems (M3G object
 * cache, save game, options, progression, achievements, game and event descriptions, multiplayer
 * session) and drives the frame loop through the layer stack. CreateMainApplication constructs it,
 * which publishes the instance through globalApplicationMembers, and then FinishConstructor builds
 * placeholder objects. Init later registers component types and loads the description prefabs,
 * progression and debug menu entries, while InitLoadingLayout and InitSound prepare UI layout and
 * audio. Platform lifecycle callbacks save, mute, pause or shut down those subsystems. Each
 * OnUpdate clamps the frame step and passes it to the connection manager, layout factory, layer
 * stack and sound manager in a fixed order.
 */
using microedition.m3g;
using cynovik.ipsp;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using cynovik;
using cynovik.componentsold;
using cynovik.componentsold.m3g;
using cynovik.componentsold.transforms;
using cynovik.debug;
using cynovik.m3g;
using cynovik.ui;
using sydaro;
using sydaro.car;
using sydaro.debug;
using sydaro.event_;
using sydaro.event_.description;
using sydaro.event_.objectives;
using sydaro.event_.state;
using sydaro.gamedata;
using sydaro.layers;
using sydaro.lighting;
using sydaro.multiplayer;
using sydaro.objects;
using sydaro.physics;
using sydaro.rendering;
using sydaro.save;
using sydaro.showroom;
using sydaro.sound;
using sydaro.track;
using sydaro.traffic;
using sydaro.ui;
using System;
using System.Collections.Generic;
using general.http.autolog;
using sydaro.gamedata.CareerType;
using tallavo;
using Rectangle = cynovik.layout.Rectangle;
namespace cynovik.app
{
    public class Application : M3GApplication, IEventListener
    {
        /// <summary>
        /// Device performance class chosen by GetTier. Low and Tier1 are aliases of TIER_LOW and
        /// share its value of 0, so comparisons against any of the three names behave identically.
        /// </summary>
        public enum Tier
        {
            TIER_LOW,
            TIER_HIGH,
            TIER_IPAD,
            TIER_VERYHIGH,
            Low = TIER_LOW,
            Tier1 = TIER_LOW
        }

        /// <summary>
        /// Holds the instance made by CreateMainApplication. GetApplication does not read this
        /// field; it reads globalApplicationMembers.thisApp, which the constructor sets.
        /// </summary>
        private static Application myApp = null;

        /// <summary>
        /// One shared generator is handed out by GetRandomFast, so every caller draws from the same
        /// sequence rather than seeding its own.
        /// </summary>
        private static System.Random s_RandomFast = new System.Random();

        /// <summary>
        /// Its Tick result is turned into the per-frame Timestep in OnUpdate.
        /// </summary>
        private GameTimer m_TimerApp = new GameTimer();

        /// <summary>
        /// Registered as the M3G loader's default cache in OnCreate and again whenever
        /// ClearM3GCache replaces it. The two must stay in step, or loads would go into a cache
        /// this class no longer references.
        /// </summary>
        private ObjectCache m_M3gCache;

        private GameUILayer m_GameUILayer = null;

        private RaceLayer m_RaceLayer;

        private NFSMultiplayer m_NfsMultiplayer = null;

        private ProgressionManager m_ProgressionManager = null;

        private Achievements m_Achievements;

        private Options m_Options = null;

        private SpecialObjectManager m_SpecialObjectManager;

        private SaveGame m_SaveGame = null;

        /// <summary>
        /// Set on every OnActivate from the platform's free-space figure. It is read back through
        /// IsOutOfPersistantMemory and in Init.
        /// </summary>
        private bool m_OutOfPersistantMemory;

        private Actor m_GameDescriptionActor = null;

        private GameDescriptionComponent m_GameDescription = null;

        private Actor m_MultiplayerEventsDescriptionActor = null;

        private MultiplayerEventsDescriptionComponent m_MultiplayerEventsDescription = null;

        private Actor m_QuickRaceEventsDescriptionActor = null;

        private QuickRaceEventsDescriptionComponent m_QuickRaceEventsDescription = null;

        /// <summary>
        /// Plain flag kept here so it outlives individual layers. It is only changed through
        /// SetHasShownUnfinishedEventDialog.
        /// </summary>
        private bool m_HasShownUnfinishedEventDialog = false;

        /// <summary>
        /// Init resets this to -1. Any other value is whatever the last SetVisibleCarIndex call
        /// stored.
        /// </summary>
        private int m_VisibleCarIndex;

        private bool m_DebugShowroom;

        private bool m_WaitingForStoreItems;

        private int m_AutologBackButtonScreen;

        private AutologEventID m_AutologEventID;

        private CareerType m_PreviouslySelectedCareer;

        private bool m_InAutologEvent;

        /// <summary>
        /// Public and reused by LoadEvent: when another layer has already created it, LoadEvent
        /// clears and re-initialises it instead of allocating a new task.
        /// </summary>
        public EventLoaderTask eventLoader;

        public Application() : base()
        {
            // Publishing the instance here, before FinishConstructor runs, makes GetApplication
            // usable from anything the remaining setup constructs.
            globalApplicationMembers.thisApp = this;
        }

        public static void CreateMainApplication()
        {
            myApp = new Application();
            // The construction order matters: FinishConstructor reads no globals, but later code
            // reaches the instance through GetApplication, which only works after the constructor
            // above has run.
            myApp.FinishConstructor();
        }

        public void FinishConstructor()
        {
            // These objects are placeholders so the getters never return null before Init. Init
            // later replaces the special object manager, and the Load*Description methods replace
            // the description actors and components.
            this.m_SpecialObjectManager = new SpecialObjectManager();
            this.m_M3gCache = new ObjectCache();
            this.m_SaveGame = new SaveGame();
            this.m_GameDescriptionActor = new Actor();
            this.m_GameDescription = new GameDescriptionComponent();
            this.m_MultiplayerEventsDescriptionActor = new Actor();
            this.m_MultiplayerEventsDescription = new MultiplayerEventsDescriptionComponent();
            this.m_QuickRaceEventsDescriptionActor = new Actor();
            this.m_QuickRaceEventsDescription = new QuickRaceEventsDescriptionComponent();
            this.m_Options = new Options();
        }

        public static Application GetApplication()
        {
            return (Application)globalApplicationMembers.thisApp;
        }

        public static System.Random GetRandomFast()
        {
            return s_RandomFast;
        }

        public override void OnCreate()
        {
            base.OnCreate();
            // The accelerometer getter is called here only for its side effect of creating the
            // instance early.
            GameAccelerometer.GetGameAccelerometer();
            // Makes every M3G load that does not name a cache go into m_M3gCache.
            microedition.m3g.Loader.SetDefaultObjectCache(this.m_M3gCache);
            // Pushed first, so the background layer sits at the bottom of the layer stack beneath
            // everything pushed later.
            this.GetLayerStack().Push(new SYDAROBackgroundLayer(Color.BLACK));
        }

        /// <summary>
        /// False until the first OnActivate that finds a view. It separates the first activation,
        /// which shows the intro splash, from later resumes, which may reinitialise sound.
        /// </summary>
        private bool m_HasBeenActivated;

        public override void OnActivate()
        {
            // Activation callbacks that arrive before the base application has been created are
            // ignored entirely, including the free-space check.
            if (!M3GApplication.created)
            {
                return;
            }
            base.OnActivate();
            int deviceFreeSpace = Platform.GetPlatform().GetDeviceFreeSpace();
            // Any free-space value below 2, in whatever unit GetDeviceFreeSpace reports, marks
            // persistent storage as full. The flag is recomputed on each activation, so it can
            // clear again.
            if (deviceFreeSpace < 2)
            {
                this.m_OutOfPersistantMemory = true;
            }
            else
            {
                this.m_OutOfPersistantMemory = false;
            }
            // Without a view none of the resume work runs: no input clear, no IPSP resume, no
            // sound unmute and no intro layer.
            if (Platform.GetPlatform().GetView() != null)
            {
                Platform.GetPlatform().GetView().ClearInput();
                IPSP.GetIPSP().Resume();
                SoundManager soundManager = SoundManager.GetSoundManager();
                // This check runs before m_HasBeenActivated is set further down, so the very first
                // activation never calls Reinit. Only later resumes on the four listed OS versions
                // do.
                if (this.m_HasBeenActivated)
                {
                    if (Platform.GetPlatform().CompareDeviceVersion("4.2") == 0 || Platform.GetPlatform().CompareDeviceVersion("4.0") == 0 || Platform.GetPlatform().CompareDeviceVersion("4.0.1") == 0 || Platform.GetPlatform().CompareDeviceVersion("4.0.2") == 0)
                    {
                        soundManager.Reinit();
                    }
                }
                // Undoes the master mute applied in OnDeactivate.
                soundManager.SetCategoryMute("master", false);
                // Goes through OnEvent, so the event reaches the layer stack.
                this.OnEvent(new ResumedGameEvent());
                if (!this.m_HasBeenActivated)
                {
                    // Only the first successful activation pushes the intro splash, because the
                    // flag is set immediately afterwards.
                    IntroSplashLayer introLayer = new IntroSplashLayer();
                    this.GetLayerStack().Push(introLayer);
                    this.m_HasBeenActivated = true;
                }
            }
        }

        public override void OnDeactivate()
        {
            if (!M3GApplication.created)
            {
                return;
            }
            // Input is cleared first so touches in flight are not delivered after the game
            // resumes.
            Platform.GetPlatform().GetView().ClearInput();            
            if (this.m_NfsMultiplayer != null)
            {
                this.m_NfsMultiplayer.PauseMultiplayer();
            }
            // The save happens before sound and IPSP are paused, so progress is written even if
            // the process is not resumed.
            if (this.m_SaveGame != null)
            {
                this.GetSaveGame().Save();
            }
            SoundManager soundManager = SoundManager.GetSoundManager();
            soundManager.SetCategoryMute("master", true);
            this.OnEvent(new ResumedGameEvent());
            IPSP.GetIPSP().Pause();
            // The base class is called last, after all game subsystems have been quiesced.
            base.OnDeactivate();
        }

        public override void OnDestroy()
        {
            // Saving comes first so the write happens while every subsystem is still alive.
            if (this.m_SaveGame != null)
            {
                this.GetSaveGame().Save();
            }
            IPSP.Shutdown();
            // The layer references are dropped before multiplayer and the connection manager are
            // torn down, and base.OnDestroy runs last.
            this.m_RaceLayer = null;
            this.m_GameUILayer = null;
            ParticleSystemLoader.Shutdown();
            m_NfsMultiplayer = null;
            multiplayer.ConnectionManager.GetConnectionManager().Destroy();
            base.OnDestroy();
        }

        protected override void OnUpdate()
        {
            // Whenever the platform Guide overlay is visible, OnSuspend runs again on every update
            // call until the overlay closes.
            if (Guide.IsVisible)
            {
                this.OnSuspend();
            }
            Timestep updateStep = new Timestep(this.m_TimerApp.Tick());
            // A zero or negative tick is replaced by 1 ms, so no consumer ever receives a
            // non-positive step. For example, a tick of 0 becomes Timestep(1).
            if (updateStep.GetMilliseconds() <= 0)
            {
                updateStep = new Timestep(1);
            }
            // mpStep is what the game layers see. updateStep stays unscaled and uncapped and goes
            // only to the sound manager.
            Timestep mpStep = updateStep;
            multiplayer.ConnectionManager connectionManager = multiplayer.ConnectionManager.GetConnectionManager();
            // While a multiplayer session is synchronised the raw step is used unchanged, with no
            // slow motion and no cap, so every peer advances by real time.
            if (!connectionManager.IsSynchronised())
            {
                // We do global slowmo ONLY for single player, in MP is not supported
                mpStep = sydaro.debug.DebugOptions.ApplyGlobalSlowMotionScale(mpStep);

                // Cap time-step at 100ms, to avoid a massive leap
                int maxTimestepMs = 100;
                // For example, a 250 ms hitch in single player is cut to 100 ms, while a 40 ms
                // frame passes through. The cap is applied after slow-motion scaling.
                if (mpStep.GetMilliseconds() > maxTimestepMs)
                {
                    mpStep = new Timestep(maxTimestepMs);
                }
            }
            // The connection manager updates before the layout factory and layer stack, so the
            // layers see this frame's network state.
            connectionManager.OnUpdate(mpStep);
            LayoutLayerFactory.GetInstance().OnUpdate(mpStep);
            this.GetLayerStack().OnUpdate(mpStep);
            SoundManager soundManager = SoundManager.GetSoundManager();
            soundManager.OnUpdate(updateStep);
            // The flush comes last so that events queued by the layers during this update go out
            // in the same frame.
            connectionManager.FlushOutgoingEvents();
        }

        protected override void OnPostRender()
        {
            SoundManager soundManager = SoundManager.GetSoundManager();
            // Runs after rendering rather than in OnUpdate, once per rendered frame.
            soundManager.UpdateInterpolatedUserProperties();
        }

        public void OnHardBackKeyEvent()
        {
            this.GetLayerStack().OnHardBackKeyEvent();
        }

        public virtual bool OnEvent(Event event_)
        {
            // Every event is forwarded to the whole layer stack, and the method reports it as
            // handled whatever the layers do.
            this.GetLayerStack().OnEvent(event_);
            return true;
        }

        public override void OnSuspend()
        {
            Platform.GetPlatform().GetView().ClearInput();
            if (m_NfsMultiplayer != null)
            {
                // Suspension ends the multiplayer session outright, which goes further than the
                // pause done in OnDeactivate.
                m_NfsMultiplayer.ShutdownOnApplicationSuspended();
            }
            multiplayer.ConnectionManager connectionManager = multiplayer.ConnectionManager.GetConnectionManager();
            connectionManager.OnSuspended();
            
            // IPSP is moved to the background before the base class suspends, and OnResume brings
            // it back to the foreground after the base class resumes.
            IPSP.GetIPSP().EnterBackground();
               
            base.OnSuspend();
        }

        public override void OnResume()
        {
            base.OnResume();
            IPSP.GetIPSP().EnterForeground();
        }

        public override void OnOrientationChange()
        {
            Orientation newViewOrientation = Platform.GetPlatform().GetOrientation();
            // The change is acted on only if width, height or counter-clockwise rotation differs
            // from the current view orientation; identical notifications are ignored.
            if (newViewOrientation.GetWidth() != this.m_M3gView.GetOrientation().GetWidth() || newViewOrientation.GetHeight() != this.m_M3gView.GetOrientation().GetHeight() || newViewOrientation.GetDegreesCCW() != this.m_M3gView.GetOrientation().GetDegreesCCW())
            {
                // Changing the orientation on iPad is dealt with via notifications from UIKit on specific events.
                if (Platform.GetPlatform().IsDeviceiPad())
                {
                    return;
                }
                // Only landscape orientations (width greater than height) are applied. A portrait
                // report is ignored, so the view stays in its last landscape orientation.
                if (newViewOrientation.GetWidth() > newViewOrientation.GetHeight())
                {
                    // The platform view, layer stack and accelerometer are all updated together so
                    // touch layout and tilt input match the new rotation.
                    Platform.GetPlatform().SetViewOrientation(newViewOrientation);
                    this.m_LayerStack.SetOrientation(newViewOrientation);
                    IAccelerometer accelerometer = IAccelerometer.GetAccelerometer();
                    if (accelerometer != null)
                    {
                        accelerometer.SetOrientation(newViewOrientation);
                    }
                }
            }
        }

        public override void OnMusicPlayerStateChange()
        {
            SoundManager soundManager = SoundManager.GetSoundManager();
            // Delegated to the sound manager, which decides between stopping and resuming music
            // based on whether the user's own music is playing.
            soundManager.KillOrResumeMusicIfUserMusic();
        }

        protected override int GetMaxSamples()
        {
            // Reports zero to the base class on every device, regardless of tier.
            return 0;
        }

        public Tier GetTier()
        {
            // Device types not listed, including any newer ones, fall to TIER_VERYHIGH.
            switch (Platform.GetPlatform().GetDeviceType())
            {
                case DevicePlatform.iPhoneGen1:
                case DevicePlatform.iPodGen1:
                case DevicePlatform.iPhoneGen13G:
                case DevicePlatform.iPodGen2:
                    {
                        return Tier.TIER_LOW;
                    }
                case DevicePlatform.iPad:
                case DevicePlatform.iPadUnknown:
                    {
                        return Tier.TIER_IPAD;
                    }
                case DevicePlatform.iPhone3GS:
                case DevicePlatform.iPodGen3:
                    {
                        return Tier.TIER_HIGH;
                    }
                default:
                    {
                        return Tier.TIER_VERYHIGH;
                    }
            }
        }

        public GameUILayer GetGameUILayer()
        {
            return this.m_GameUILayer;
        }

        public RaceLayer GetRaceLayer()
        {
            return this.m_RaceLayer;
        }

        public void SetRaceLayer(RaceLayer layer)
        {
            this.m_RaceLayer = layer;
        }

        /// <summary>
        /// Only valid while a race layer is set; with m_RaceLayer null the call throws a
        /// NullReferenceException.
        /// </summary>
        public NFSScene GetNFSScene()
        {
            return this.GetRaceLayer().GetNFSScene();
        }

        public ObjectCache GetM3GCache()
        {
            return this.m_M3gCache;
        }

        public void ClearM3GCache()
        {
            // Objects are cleared before the reference is dropped, so anything still holding the
            // old cache sees it empty.
            if (this.m_M3gCache != null)
            {
                this.m_M3gCache.ClearObjects();
            }
            this.m_M3gCache = null;
            // A forced collection followed by waiting for finalizers lets the cleared objects be
            // reclaimed before the replacement cache starts filling.
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            ObjectCache newM3gCache = new ObjectCache();
            this.m_M3gCache = newM3gCache;
            // Re-registering is required: without it the M3G loader would keep filling the
            // discarded cache.
            microedition.m3g.Loader.SetDefaultObjectCache(this.m_M3gCache);
        }

        public void ClearGameLayers()
        {
            // The race layer is dropped while the UI layer is replaced with a fresh instance, so
            // GetGameUILayer stays non-null after this call.
            this.m_RaceLayer = null;
            this.m_GameUILayer = null;
            GameUILayer newGameUILayer = new GameUILayer();
            this.m_GameUILayer = newGameUILayer;
        }

        public void LoadEvent(RaceDescriptionComponent raceDesc)
        {
            // Defaults to a faded transition.
            this.LoadEvent(raceDesc, true);
        }

        public void LoadEvent(RaceDescriptionComponent raceDesc, bool fade)
        {
            // Special objects from the previous event are cleared before the new one loads.
            this.m_SpecialObjectManager.Clear();
            // Try to reuse the eventLoader task, which was already created/ loaded by some other LayoutLayer (mostly to optimize memory)
            if (eventLoader != null)
            {
                eventLoader.Clear();
                eventLoader.Init(raceDesc);
            }
            else
            {
                eventLoader = new EventLoaderTask(raceDesc);
            }
            // The same loading screen is used on both paths; only the way it appears on the stack
            // differs.
            LoadingScreenLayer loadingScreenLayer = new LoadingScreenLayer(eventLoader, false);
            if (fade)
            {
                // The fader is pushed first and then given the loading screen to fade to, so the
                // loading layer does not appear abruptly.
                FadeLayer fader = new FadeLayer();
                this.GetLayerStack().Push(fader);
                fader.StartFade(loadingScreenLayer, true);
            }
            else
            {
                this.GetLayerStack().Push(loadingScreenLayer);
            }
        }

        /// <summary>
        /// The parameter shadows the eventLoader field; only the argument passed in is inspected.
        /// </summary>
        public void FinishLoadEvent(EventLoaderTask eventLoader)
        {
            if (eventLoader.IsMultiplayer())
            {
                // For multiplayer events m_NfsMultiplayer must already be set through
                // SetNFSMultiplayer, otherwise this line throws.
                m_NfsMultiplayer.SetData(eventLoader.GetMultiplayerSessionData());
                // Host monitoring begins only after the session data from the loader has been
                // installed.
                m_NfsMultiplayer.GetData().GetHostMonitor().StartListening();
            }
        }

        public bool UseReducedPhysics()
        {
            // Returns true for the same four device types that GetTier maps to TIER_LOW.
            switch (Platform.GetPlatform().GetDeviceType())
            {
                case DevicePlatform.iPhoneGen1:
                case DevicePlatform.iPodGen1:
                case DevicePlatform.iPhoneGen13G:
                case DevicePlatform.iPodGen2:
                    {
                        return true;
                    }
            }
            return false;
        }

        public List<RaceDescriptionComponent> GetRaceDescriptionComponents()
        {
            return this.m_GameDescription.GetRaceDescriptions();
        }

        public NFSMultiplayer GetNFSMultiplayer()
        {
            return m_NfsMultiplayer;
        }

        public void SetNFSMultiplayer(NFSMultiplayer nfsm)
        {
            m_NfsMultiplayer = nfsm;
        }

        public ProgressionManager GetProgressionManager()
        {
            return this.m_ProgressionManager;
        }

        public SpecialObjectManager GetSpecialObjectManager()
        {
            return this.m_SpecialObjectManager;
        }

        public SaveGame GetSaveGame()
        {
            return this.m_SaveGame;
        }

        public Options GetOptions()
        {
            return this.m_Options;
        }

        public Achievements GetAchievements()
        {
            return this.m_Achievements;
        }

        public GameDescriptionComponent GetGameDescription()
        {
            return this.m_GameDescription;
        }

        public MultiplayerEventsDescriptionComponent GetMultiplayerEventsDescription()
        {
            return this.m_MultiplayerEventsDescription;
        }

        public QuickRaceEventsDescriptionComponent GetQuickRaceEventsDescription()
        {
            return this.m_QuickRaceEventsDescription;
        }

        public bool GetHasShownUnfinishedEventDialog()
        {
            return this.m_HasShownUnfinishedEventDialog;
        }

        public void SetHasShownUnfinishedEventDialog(bool hasShownDialog)
        {
            this.m_HasShownUnfinishedEventDialog = hasShownDialog;
        }

        public int GetVisibleCarIndex()
        {
            return this.m_VisibleCarIndex;
        }

        public void SetVisibleCarIndex(int visibleCarIndex)
        {
            this.m_VisibleCarIndex = visibleCarIndex;
        }

        /// <summary>
        /// Filled by AddUploadTextureMesh and emptied by FlushUploadTextureQueue.
        /// </summary>
        private List<Texture2D> m_UploadTextureArray = new List<Texture2D>();

        public void AddUploadTextureMesh(Mesh mesh)
        {
            int submeshIndex;
            int submeshCount = mesh.GetSubmeshCount();
            // Every submesh is visited, from index 0 up to but excluding the count; a mesh with
            // zero submeshes adds nothing.
            for (submeshIndex = 0; submeshIndex != submeshCount; submeshIndex++)
            {
                Appearance app = mesh.GetAppearance(submeshIndex);
                if (app != null)
                {
                    // Only texture units 0 and 1 are collected, each only when non-null, and a
                    // texture shared by several submeshes is added once per use.
                    Texture2D tex0 = app.GetTexture(0);
                    if (tex0 != null)
                    {
                        this.m_UploadTextureArray.Add(tex0);
                    }
                    Texture2D tex1 = app.GetTexture(1);
                    if (tex1 != null)
                    {
                        this.m_UploadTextureArray.Add(tex1);
                    }
                }
            }
        }

        public void FlushUploadTextureQueue(Renderer renderer)
        {
            // Empties the queue collected by AddUploadTextureMesh.
            this.m_UploadTextureArray.Clear();
        }

        public void Init()
        {
            // All component types are registered here, before any prefab below is deserialized
            // through SceneDeserializer.
            ComponentType.RegisterComponentType(ResettableComponent.Type());
            ComponentType.RegisterComponentType(TransformComponent.Type());
            ComponentType.RegisterComponentType(GroupComponent.Type());
            ComponentType.RegisterComponentType(MeshComponent.Type());
            ComponentType.RegisterComponentType(NodeComponent.Type());
            ComponentType.RegisterComponentType(M3GAnimatorComponent.Type());
            ComponentType.RegisterComponentType(AmbientLightingComponent.Type());
            ComponentType.RegisterComponentType(AmbientLightingNodeComponent.Type());
            ComponentType.RegisterComponentType(BoxColliderComponent.Type());
            ComponentType.RegisterComponentType(MeshShapeComponent.Type());
            ComponentType.RegisterComponentType(GroundColliderComponent.Type());
            ComponentType.RegisterComponentType(MeshColliderComponent.Type());
            ComponentType.RegisterComponentType(RigidBodyComponent.Type());
            ComponentType.RegisterComponentType(TrackCollidableComponent.Type());
            ComponentType.RegisterComponentType(TrackComponent.Type());
            ComponentType.RegisterComponentType(TrackPieceComponent.Type());
            ComponentType.RegisterComponentType(TrackSplineComponent.Type());
            ComponentType.RegisterComponentType(TrackWallShapeComponent.Type());
            ComponentType.RegisterComponentType(PathComponent.Type());
            ComponentType.RegisterComponentType(PathNodeComponent.Type());
            ComponentType.RegisterComponentType(SkydomeComponent.Type());
            ComponentType.RegisterComponentType(FogComponent.Type());
            ComponentType.RegisterComponentType(StartTrackPieceComponent.Type());
            ComponentType.RegisterComponentType(HeightMapComponent.Type());
            ComponentType.RegisterComponentType(TrackFixedPositionComponent.Type());
            ComponentType.RegisterComponentType(TrackFollowingComponent.Type());
            ComponentType.RegisterComponentType(TrackPositionComponent.Type());
            ComponentType.RegisterComponentType(TrafficLaneComponent.Type());
            ComponentType.RegisterComponentType(SpecialObjectComponent.Type());
            ComponentType.RegisterComponentType(EnvironmentVariantComponent.Type());
            ComponentType.RegisterComponentType(TrafficDescriptionComponent.Type());
            ComponentType.RegisterComponentType(TrafficDriverWheelComponent.Type());
            ComponentType.RegisterComponentType(BrakelightComponent.Type());
            ComponentType.RegisterComponentType(RaycastWheelComponent.Type());
            ComponentType.RegisterComponentType(RaycastAxleComponent.Type());
            ComponentType.RegisterComponentType(RaycastCarComponent.Type());
            ComponentType.RegisterComponentType(EngineComponent.Type());
            ComponentType.RegisterComponentType(VehicleInputStateComponent.Type());
            ComponentType.RegisterComponentType(CarDescriptionComponent.Type());
            ComponentType.RegisterComponentType(ShadowComponent.Type());
            ComponentType.RegisterComponentType(AnimationComponent.Type());
            ComponentType.RegisterComponentType(ParticleInstanceComponent.Type());
            ComponentType.RegisterComponentType(AnimatedMeshComponent.Type());
            ComponentType.RegisterComponentType(CarBonnetComponent.Type());
            ComponentType.RegisterComponentType(NitroComponent.Type());
            ComponentType.RegisterComponentType(LightsComponent.Type());
            ComponentType.RegisterComponentType(PositionalSoundComponent.Type());
            ComponentType.RegisterComponentType(RepeatingSoundComponent.Type());
            ComponentType.RegisterComponentType(ChopperComponent.Type());
            ComponentType.RegisterComponentType(general.rendering.TextureSwapComponent.Type());
            ComponentType.RegisterComponentType(OpponentsComponent.Type());
            ComponentType.RegisterComponentType(GameDescriptionComponent.Type());
            ComponentType.RegisterComponentType(CareerDescriptionComponent.Type());
            ComponentType.RegisterComponentType(TierDescriptionComponent.Type());
            ComponentType.RegisterComponentType(RankDescriptionComponent.Type());
            ComponentType.RegisterComponentType(MultiplayerEventsDescriptionComponent.Type());
            ComponentType.RegisterComponentType(QuickRaceEventsDescriptionComponent.Type());
            ComponentType.RegisterComponentType(TimeAttackDescriptionComponent.Type());
            ComponentType.RegisterComponentType(SpeedTrapDescriptionComponent.Type());
            ComponentType.RegisterComponentType(HotPursuitDescriptionComponent.Type());
            ComponentType.RegisterComponentType(InterceptorDescriptionComponent.Type());
            ComponentType.RegisterComponentType(FreeDriveDescriptionComponent.Type());
            ComponentType.RegisterComponentType(RaceDescriptionComponent.Type());
            ComponentType.RegisterComponentType(RoadRaceDescriptionComponent.Type());
            ComponentType.RegisterComponentType(CheckpointRaceDescriptionComponent.Type());
            ComponentType.RegisterComponentType(StartLineNameComponent.Type());
            ComponentType.RegisterComponentType(FinishLineNameComponent.Type());
            ComponentType.RegisterComponentType(CrackdownDescriptionComponent.Type());
            ComponentType.RegisterComponentType(ValueBasedObjectivesComponent.Type());
            ComponentType.RegisterComponentType(SpeedTrapComponent.Type());
            ComponentType.RegisterComponentType(TimeAttackComponent.Type());
            ComponentType.RegisterComponentType(HotPursuitComponent.Type());
            ComponentType.RegisterComponentType(InterceptorComponent.Type());
            ComponentType.RegisterComponentType(FreeDriveComponent.Type());
            ComponentType.RegisterComponentType(RoadRaceComponent.Type());
            ComponentType.RegisterComponentType(EliminatorComponent.Type());
            ComponentType.RegisterComponentType(StartingGridComponent.Type());
            ComponentType.RegisterComponentType(CrackdownComponent.Type());
            ComponentType.RegisterComponentType(InRaceStateComponent.Type());
            ComponentType.RegisterComponentType(ResultStateComponent.Type());
            ComponentType.RegisterComponentType(CinematicStateComponent.Type());
            ComponentType.RegisterComponentType(TimedCallbackComponent.Type());
            ComponentType.RegisterComponentType(FixedUpdateTimedCallbackComponent.Type());
            ComponentType.RegisterComponentType(ExplodeCarCinematicComponent.Type());
            ComponentType.RegisterComponentType(EscapeCarCinematicComponent.Type());
            ComponentType.RegisterComponentType(AnimatedCutsceneComponent.Type());
            ComponentType.RegisterComponentType(AnimatedIntroComponent.Type());
            ComponentType.RegisterComponentType(CheckLineComponent.Type());
            ComponentType.RegisterComponentType(CheckLineListComponent.Type());
            // Sets the identifier the connection manager uses for multiplayer sessions.
            multiplayer.ConnectionManager.GetConnectionManager().GetSettings().SetGameIdentifier("sydaro");

            // Create file system.
            {
                // The getter is called only so the file system exists before the description files
                // are read.
                Platform.GetPlatform().GetFileSystem();
            }

            // Load Game Description
            LoadGameDescription();
            // If trial mode don't load multiplayer events description
            if (!SYDARO.TrialMode)
            {
                // Load Multiplayer Events Description
                LoadMultiplayerEventsDescription();
                // Load Quick Race Events Description
                LoadQuickRaceEventsDescription();
            }
            // The UI layer is created only after the description prefabs have loaded.
            GameUILayer newGameUILayer = new GameUILayer();
            this.m_GameUILayer = newGameUILayer;
            DebugMenu.SetActivationRegion(new Rectangle(100, 0, 160, 60));
            Cheats.InitializeDebugMenu("Cheats");
            DebugMenu.Load("Cheats");
            DebugMenu.AddAutosaveItem("Cheats");

            // Debug menu wiring for cheats and options comes before progression loads.
            this.m_Options.AddToDebugMenu("Options");

            ProgressionManager progManager = new ProgressionManager();
            this.m_ProgressionManager = progManager;
            // Saved progression is loaded first, and InitProgression then runs over that loaded
            // state.
            this.m_ProgressionManager.LoadProgression();
            this.m_ProgressionManager.InitProgression();
            this.m_Achievements = new Achievements();
            this.m_Achievements.Initialize();

            // This replaces the manager created in FinishConstructor, so any reference taken
            // before Init points at the old instance.
            this.m_SpecialObjectManager = new SpecialObjectManager();
            IPSP.Init();
            this.m_DebugShowroom = false;
            DebugMenu.Add("Cheats/Showroom", new VoidCallerFunction(this.GoToShowroom));

            // In trial mode don't play flow or tutorial on first start
            if (!SYDARO.TrialMode)
            {

                // Every branch of this block sets both flags to false, so neither the tutorial nor
                // the first-play flow is enabled on start, whatever the trial mode or storage
                // state.
                if (this.m_OutOfPersistantMemory)
                {
                    this.GetOptions().playTutorial = false;
                    this.GetOptions().firstPlayFlow = false;
                }
                else
                {
                    this.GetOptions().playTutorial = false;
                    this.GetOptions().firstPlayFlow = false;
                }
            }
            else
            {
                this.GetOptions().playTutorial = false;
                this.GetOptions().firstPlayFlow = false;
            }
            // These are the start-of-session defaults: no visible car index (-1), back-button
            // screen 0, no autolog event and the cop career as the previous selection.
            this.m_VisibleCarIndex = -1;
            this.m_WaitingForStoreItems = false;
            this.m_AutologBackButtonScreen = 0;
            this.m_AutologEventID = AutologEventID.EVENT_NONE;
            this.m_PreviouslySelectedCareer = CareerType.CareerType_Cop;
            // In trial mode the save game is reset on each Init, so no progress carries over
            // between trial sessions.
            if (SYDARO.TrialMode)
            {
                // Trial mode, just reset save game
                m_SaveGame.Reset(true, false);
            }
        }

        /// <summary>
        /// Only the layout data and the loading-screen texture pack are loaded here, which is
        /// enough to show a loading screen before other UI assets exist.
        /// </summary>
        public void InitLoadingLayout()
        {
            // Load Layout Data.
            LayoutLayerFactory.GetInstance().LoadLayoutData("/published/layoutdata/layouts.xml.sb");
            // Load Loading Screen M3G.
            LayoutLayerFactory.GetInstance().LoadTexturePack("/published/texturepacks_ui/loading.m3g");
        }

        public void InitSound()
        {
            // Init sound
            SoundManager soundManager = SoundManager.GetSoundManager();
            soundManager.Init();
            // Checked immediately after Init so the user's own music decides whether game music
            // starts.
            soundManager.KillOrResumeMusicIfUserMusic();

            // Load UI Events
            SoundLoader.LoadUIEvents();
            SoundLoader.LoadMusicEventsComposed();

            // Load sound volumes
            soundManager.SetCategoryVolume("sounds", this.m_Options.soundVolume.GetValue());
            // Music is played at 70 percent of the option value; for example, a music option of
            // 1.0 gives a category volume of 0.7.
            soundManager.SetCategoryVolume("music", this.m_Options.musicVolume.GetValue() * 0.7f);
            soundManager.SetCategoryVolume("master", this.m_Options.masterVolume.GetValue());

            // The UI sub-category is fixed at 0.5 and is not tied to any option.
            soundManager.SetCategoryVolume("sounds/ui", 0.5f);
        }

        public void StartTutorial(CareerType careerType)
        {
            // Defaults to a faded transition.
            this.StartTutorial(careerType, true);
        }

        public void StartTutorial(CareerType careerType, bool fade)
        {
            List<RaceDescriptionComponent> raceDescs = this.GetGameDescription().GetRaceDescriptions(careerType);
            // A career with no race descriptions makes this a no-op: no screens are preloaded and
            // no event is loaded.
            if (raceDescs.Count >= 1)
            {
                // We need to preload these too. Normally they don't matter but 
                // these menu screens show up behind the game pause menu and will
                // flicker smoke in and out as they initialise.
                LayoutLayerFactory.GetInstance().ChangedToScreen((int)Screen.SCREEN_MAIN_MENU);
                LayoutLayerFactory.GetInstance().ChangedToScreen((int)Screen.SCREEN_CAREER_SELECT);
                LayoutLayerFactory.GetInstance().ChangedToScreen(6);

                // Career, tier and event selection are written to the progression manager before
                // LoadEvent so the loaded event matches the stored selection. The tier comes from
                // the first race's parent tier.
                GetProgressionManager().SetSelectedCareer(careerType);
                GetProgressionManager().SetSelectedTierID(raceDescs[0].GetParentTier().GetTierID(), careerType);
                GetProgressionManager().SetSelectedEventID(raceDescs[0].GetRaceID());
                this.LoadEvent(raceDescs[0], fade);
            }
        }

        public bool IsOutOfPersistantMemory()
        {
            return this.m_OutOfPersistantMemory;
        }

        public void GoToShowroom()
        {
            m_DebugShowroom = true;
            // Uses the same loading-screen-behind-a-fader pattern as LoadEvent. m_DebugShowroom
            // stays true until ResetDebugShowroom.
            ShowroomLoaderTask loaderTask = new ShowroomLoaderTask(0);
            LoadingScreenLayer loadingLayer = new LoadingScreenLayer(loaderTask, true);
            FadeLayer faderLayer = new FadeLayer();
            GetApplication().GetLayerStack().Push(faderLayer);
            faderLayer.StartFade(loadingLayer, true);
        }

        public void ResetDebugShowroom()
        {
            m_DebugShowroom = false;
        }

        public bool GetDebugShowroom()
        {
            return m_DebugShowroom;
        }

        public bool GetWaitingForStoreItems()
        {
            return m_WaitingForStoreItems;
        }

        public int GetAutologBackButtonScreen()
        {
            return m_AutologBackButtonScreen;
        }

        public void SetAutologBackButtonScreen(int autologBackButton)
        {
            m_AutologBackButtonScreen = autologBackButton;
        }

        public AutologEventID GetAutologEventID()
        {
            return m_AutologEventID;
        }

        public void SetAutologEventID(AutologEventID autologEventID)
        {
            m_AutologEventID = autologEventID;
        }

        public void SetPreviouslySelectedCareer(CareerType career)
        {
            m_PreviouslySelectedCareer = career;
        }

        public CareerType GetPreviouslySelectedCareer()
        {
            return m_PreviouslySelectedCareer;
        }

        public void SetInAutologEvent(bool set)
        {
            m_InAutologEvent = set;
        }

        public bool InAutologEvent()
        {
            return false;
        }

        public void PreInit()
        {
            // Reads the locale through GetApplication, so it needs the instance published and
            // m_Options created by FinishConstructor first.
            LocaleUtilities.LoadStrings((LocaleUtilities.Locale)GetApplication().GetOptions().locale.GetValue());
        }

        private void LoadGameDescription()
        {
            string gameFilename = "/published/game/game.prefabs.sb";
            // The "root" prefab is deserialized into the current M3G cache, and the game
            // description component is then taken from that actor.
            Actor gameDescriptionActor = SceneDeserializer.DeserializePrefab(gameFilename, "root", this.m_M3gCache);
            this.m_GameDescriptionActor = gameDescriptionActor;
            this.m_GameDescription = gameDescriptionActor.GetComponent<GameDescriptionComponent>(GameDescriptionComponent.Type());
        }

        private void LoadMultiplayerEventsDescription()
        {
            string eventsFilename = "/published/multiplayer/multiplayer.prefabs.sb";
            // Same pattern as LoadGameDescription. Init skips this in trial mode, leaving the
            // placeholder component from FinishConstructor in place.
            Actor eventsDescriptionActor = SceneDeserializer.DeserializePrefab(eventsFilename, "root", this.m_M3gCache);
            this.m_MultiplayerEventsDescriptionActor = eventsDescriptionActor;
            this.m_MultiplayerEventsDescription = eventsDescriptionActor.GetComponent<MultiplayerEventsDescriptionComponent>(MultiplayerEventsDescriptionComponent.Type());
        }

        private void LoadQuickRaceEventsDescription()
        {
            string eventsFilename = "/published/quickrace/quickrace.prefabs.sb";
            // Same pattern as LoadGameDescription. Init also skips this in trial mode.
            Actor eventsDescriptionActor = SceneDeserializer.DeserializePrefab(eventsFilename, "root", this.m_M3gCache);
            this.m_QuickRaceEventsDescriptionActor = eventsDescriptionActor;
            this.m_QuickRaceEventsDescription = eventsDescriptionActor.GetComponent<QuickRaceEventsDescriptionComponent>(QuickRaceEventsDescriptionComponent.Type());
        }

        protected override IViewM3G CreateM3GView()
        {
            // A default config leaves every channel size at zero. Only non-low tiers override the
            // sizes below.
            GLESConfig cfg = default(GLESConfig);

            // Specify which buffer formats to use.
            // On devices that support it, 16bit-per-pixel buffers are used by default, to save memory.
            if (GetTier() != Tier.TIER_LOW)
            {
                cfg.redSize = 8;
                cfg.greenSize = 8;
                cfg.blueSize = 8;
                cfg.alphaSize = 8;
            }

            // The view is created with the explicit config and then given its starting orientation
            // before being returned to the base class.
            IViewM3G view = IViewGLES.CreateViewGLES(m_EventListener, cfg);

            Orientation orientation = CreateInitialOrientation(view);
            view.SetOrientation(orientation);

            return view;
        }
    }
}
