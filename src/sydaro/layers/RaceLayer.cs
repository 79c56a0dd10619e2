/*
 * Runs a single race as a layer. Each frame it advances the race scene, driver actions and race
 * logic, renders the scene through the default camera, and places the 3D sound listener at the
 * player's car. A physics callback registered in the constructor runs the fixed-step race logic,
 * achievements and the race clock. OnUpdate handles the fade-out, reset and fade-in restart
 * sequence and the hand-off to the results screen. LoadHUD has to choose and load the HUD before
 * the LETS_RACE event, which inserts the input, HUD and game UI layers and starts the race;
 * telemetry helpers report race events and cache the strings they send.
 */
using System;
using cynovik;
using cynovik.app;
using cynovik.ipsp;
using sydaro.debug;
using sydaro.driveractions;
using sydaro.event_;
using sydaro.event_.description;
using sydaro.event_.Rating;
using sydaro.multiplayer.NFSState;
using sydaro.physics;
using sydaro.sound;
using sydaro.track;
using sydaro.ui;
using Vector3 = Vectormath.Aos.Vector3;

namespace sydaro.layers
{
    public class RaceLayer : Layer
    {
        /// <summary>
        /// The HUD stays null until LoadHUD runs, and the restart fields stay empty until
        /// BeginRestart.
        /// </summary>
        public RaceLayer(NFSScene nfsScene, DriverActionManager driverActionManager, DrivingPointerInputLayer drivingPointerInputLayer, RaceComponent raceComponent)
        {
            m_NfsScene = nfsScene;
            m_InputLayer = drivingPointerInputLayer;
            m_Background = new microedition.m3g.Background();
            m_HudLayer = null;
            m_DriverActionManager = driverActionManager;
            m_RaceTimeMillis = 0;
            m_ViewProjectionTransform = new Vectormath.Aos.Matrix4();
            m_RaceComponent = raceComponent;
            m_M3gWorld = new microedition.m3g.World();
            m_Completed = false;
            m_Paused = false;
            m_RestartingFadeLayer = null;
            m_RestartPending = false;
            m_TimestepScale = 1.0f;
            m_AABuffer = null;
            // Each draw clears only depth and leaves the colour buffer as it is.
            m_Background.SetDepthClearEnable(true);
            m_Background.SetColorClearEnable(false);
            SoundManager.GetSoundManager().SetMasterPitch(0.0f);
            m_ViewProjectionTransform = Vectormath.Aos.Matrix4.identity();
            // Fixed-step race logic is driven by the physics world through this callback at
            // priority -10, not from OnUpdate.
            m_NfsScene.GetPhysicsWorld().AddPostTransformUpdateCallback(OnFixedUpdate, -10);
        }

        public override void Destructor()
        {
            // The lock is static, so destruction is serialized across all RaceLayer instances;
            // each reference is nulled after its Destructor, so a repeated call skips it.
            lock (RaceLayer.destructorLock)
            {
                if (m_NfsScene != null)
                {
                    m_NfsScene.Destructor();
                    m_NfsScene = null;
                }

                if (m_HudLayer != null)
                {
                    m_HudLayer.Destructor();
                    m_HudLayer = null;
                }
                
                if (m_M3gWorld != null)
                {
                    m_M3gWorld.Destructor();
                    m_M3gWorld = null;
                }
            }
        }

        public static void AosToFMOD(Vector3 v, ref FMOD_VECTOR result)
        {
            // Converts through the Bullet vector type and the sound manager's Bullet-to-FMOD
            // conversion, writing into the caller's FMOD_VECTOR.
            GlobalMembersSoundManager.BulletToFMOD(cynovik.physics.BulletConversion.AosToBullet(v), ref result);
        }

        public void LoadHUD(Task task)
        {
            // Race component types are tested in this order and the first match decides which HUD
            // layer is created.
            if (m_RaceComponent.GetType().IsOfType(sydaro.event_.TimeAttackComponent.Type()))
            {
                m_HudLayer = new TimeAttackHUDLayer(m_NfsScene, m_RaceComponent);
            }
            else if (m_RaceComponent.GetType().IsOfType(sydaro.event_.InterceptorComponent.Type()))
            {
                m_HudLayer = new InterceptorHUDLayer(m_NfsScene, m_RaceComponent);
            }
            else if (m_RaceComponent.GetType().IsOfType(sydaro.event_.RoadRaceComponent.Type()))
            {
                m_HudLayer = new RoadRaceHUDLayer(m_NfsScene, m_RaceComponent);
            }
            else if (m_RaceComponent.GetType().IsOfType(sydaro.event_.SpeedTrapComponent.Type()))
            {
                m_HudLayer = new SpeedTrapHUDLayer(m_NfsScene, m_RaceComponent);
            }
            else if (m_RaceComponent.GetType().IsOfType(sydaro.event_.CrackdownComponent.Type()))
            {
                m_HudLayer = new CrackdownHUDLayer(m_NfsScene, m_RaceComponent);
            }
            else if (m_RaceComponent.GetType().IsOfType(sydaro.event_.HotPursuitComponent.Type()))
            {
                m_HudLayer = new HotPursuitHUDLayer(m_NfsScene, m_RaceComponent);
            }
            else if (m_RaceComponent.GetType().IsOfType(sydaro.event_.FreeDriveComponent.Type()))
            {
                m_HudLayer = new FreeDriveHUDLayer(m_NfsScene, m_RaceComponent);
            }

            // The HUD loads through the given task; afterwards FirstRenderTextureUpload runs with
            // the renderer to upload mesh textures.
            m_HudLayer.Load(task);

            task.RunWithRenderer(FirstRenderTextureUpload);
        }

        public override void OnDraw(microedition.m3g.Renderer renderer)
        {
            microedition.m3g.Renderer renderer_local = renderer;
            cynovik.componentsold.Scene scene = m_NfsScene.GetScene();
            // Without a scene or a default camera nothing is drawn, not even the clear.
            if (scene != null && scene.GetDefaultCamera() != null)
            {
                renderer_local.Clear(m_Background);

                sydaro.track.FogComponent fogComponent = m_NfsScene.GetTrackComponent().GetFogComponent();
                if (fogComponent != null)
                {
                    renderer_local.SetFog(fogComponent.GetFog());
                }

                cynovik.componentsold.cameras.CameraComponent camera = scene.GetDefaultCamera();
                cynovik.componentsold.transforms.TransformComponent cameraTransformComp = camera.GetActorUnsafe().GetTransformComponent();
                // These static transforms are shared by every RaceLayer and overwritten on each
                // draw.
                RaceLayer.transform.Set(cameraTransformComp.GetWorldTransform());
                renderer_local.SetCamera(camera.GetM3GCamera(), RaceLayer.transform);

                Vectormath.Aos.Matrix4 cameraWorldInverse = Vectormath.Aos.Matrix4.inverse(cameraTransformComp.GetWorldTransform());
                camera.GetM3GCamera().GetProjection(RaceLayer.projectionTransform);
                // The view-projection matrix is the projection times the inverse camera world
                // transform, so it maps world space to clip space. It is passed to the game UI
                // layer and kept for GetViewProjectionTransform.
                m_ViewProjectionTransform = RaceLayer.projectionTransform.GetMatrix() * cameraWorldInverse;

                Application.GetApplication().GetGameUILayer().SetViewProjectionTransform(m_ViewProjectionTransform);

                renderer_local.Render(m_M3gWorld, scene);

                if (sydaro.debug.Tweaks.GetRenderCollisionDebugInfo())
                {
                    m_NfsScene.GetPhysicsWorld().RenderCCDOBBs();
                }

                // Fog is cleared after rendering so later draws on the same renderer are not
                // fogged.
                renderer_local.SetFog(null);
            }            
        }

        public override bool OnUpdate(Timestep timestep)
        {
            // BeginRestart starts a fade-out and sets m_RestartPending. When that fade ends, the
            // race is reset, unpaused and faded back in, and the flag is cleared. When the fade-in
            // ends, the fade layer is removed.
            if (m_RestartingFadeLayer != null)
            {
                if (m_RestartingFadeLayer.FadeFinished())
                {
                    if (m_RestartPending)
                    {
                        m_RestartPending = false;
                        Reset();
                        SetPaused(false);
                        m_RestartingFadeLayer.FadeIn();
                    }
                    else
                    {
                        GetLayerStack().Remove(m_RestartingFadeLayer);
                        m_RestartingFadeLayer = null;
                    }
                }

                // While a restart is pending the scene does not advance, so nothing moves behind
                // the fade-out.
                if (m_RestartPending)
                    return false;
            }

            // Once completion has been handled, later updates return here, so the results layer is
            // pushed only once.
            if (m_RaceComponent.Completed() && m_Completed)
            {
                return false;
            }

            Application application = Application.GetApplication();
            Timestep newTimestep = new Timestep(timestep.GetMilliseconds());
            sydaro.multiplayer.NFSMultiplayer multiplayer = application.GetNFSMultiplayer();
            // A multiplayer session in RESTART state is moved to PREGAME while the race is still
            // in its intro.
            if (multiplayer != null && multiplayer.GetState() == NFSState.RESTART && m_RaceComponent.IsInIntro())
            {
                multiplayer.SetState(NFSState.PREGAME);
            }
            // Debug slow motion applies only when there is no multiplayer session.
            if (multiplayer == null)
            {
                newTimestep = DebugOptions.ApplyInEventSlowMotionScale(timestep);
            }

            // A scale other than 1 is computed from the original timestep and replaces any
            // slow-motion value; for example, 33 ms at 0.5 becomes 16 ms after truncation.
            if (m_TimestepScale != 1.0f)
            {
                newTimestep = new Timestep((int)((float)timestep.GetMilliseconds() * m_TimestepScale));
            }

            // The scene, driver actions, race logic and sound all receive the same adjusted
            // timestep.
            m_NfsScene.Update(newTimestep);
            m_DriverActionManager.OnUpdate(newTimestep);
            m_RaceComponent.FrameUpdate(newTimestep);

            UpdateSound(newTimestep);

            if (multiplayer != null)
            {
                // The multiplayer session always receives the unadjusted timestep.
                multiplayer.OnUpdate(timestep);
            }

            if (m_RaceComponent.Completed())
            {
                // Pushes the results layout, marks the race completed and logs completion
                // telemetry, which also sends the race time.
                Application.GetApplication().GetLayerStack().Push(LayoutLayerFactory.GetInstance().CreateLayoutLayer((int)LayoutLayerFactory.PopLayersTo.POP_TO_EVENT_RESULTS));
                m_Completed = true;
                PostTelemetryEventComplete();
            }

            return false;
        }

        public void OnFixedUpdate(Timestep timestep)
        {
            Application application = Application.GetApplication();
            // Slow motion follows the same rule as in OnUpdate, but m_TimestepScale is not applied
            // here.
            Timestep newTimestep = new Timestep(timestep.GetMilliseconds());
            if (application.GetNFSMultiplayer() == null)
            {
                newTimestep = DebugOptions.ApplyInEventSlowMotionScale(timestep);
            }

            if (m_RaceComponent.IsInRace())
            {
                // Achievements advance only while the race is running, and they get the unadjusted
                // timestep.
                Application.GetApplication().GetAchievements().UpdateEvent(timestep);
            }

            // The clock adds the step after slow-motion scaling, so slow motion also slows the
            // race clock.
            m_RaceTimeMillis += newTimestep.GetMilliseconds();

            m_RaceComponent.FixedUpdate(newTimestep);
        }

        public void SetPaused(bool paused)
        {
            // The HUD is hidden while paused and shown again on unpause; m_Paused itself is only
            // the flag that IsPaused returns.
            if (GetHUDLayer() != null)
            {
                GetHUDLayer().SetVisible(!paused);
            }

            m_Paused = paused;
        }

        public bool IsPaused()
        {
            return m_Paused;
        }

        public void UpdateSound(cynovik.Timestep timestep)
        {
            m_NfsScene.UpdateDriverSounds(timestep);

            // The listener takes the position and linear velocity of the player's rigid body.
            RigidBodyComponent playerRigidBody = m_NfsScene.GetPlayer().GetRigidBodyComponent();

            AosToFMOD(playerRigidBody.GetPosition(), ref listenerPos);
            AosToFMOD(playerRigidBody.GetLinearVelocity(), ref listenerVel);
            SoundManager.GetSoundManager().Set3DListenerAttributes(listenerPos, listenerVel);
        }

        public override void SetOrientation(Orientation orientation)
        {
            base.SetOrientation(orientation);

            // The float casts avoid integer division; for example, 960 by 640 gives 1.5.
            float screenAR = (float)GetWidth() / (float)GetHeight();

            if (m_NfsScene.GetScene().GetDefaultCamera() != null)
            {
                m_NfsScene.GetScene().GetDefaultCamera().SetAspectRatio(screenAR);
            }
        }

        public int GetRaceTime()
        {
            return m_RaceTimeMillis;
        }

        /// <summary>
        /// Does not clear the cached telemetry strings or the restart fields; OnUpdate handles
        /// those around this call during a restart.
        /// </summary>
        public void Reset()
        {
            m_Completed = false;
            m_RaceTimeMillis = 0;
            m_TimestepScale = 1.0f;
            SoundManager.GetSoundManager().SetMasterPitch(0.0f);
            m_DriverActionManager.Reset();
            m_RaceComponent.Reset();
            Application.GetApplication().GetAchievements().Reset();
            GetNFSScene().GetEffectsManager().Reset();
        }

        public void SetRaceTime(int newTime)
        {
            m_RaceTimeMillis = newTime;
        }

        public NFSScene GetNFSScene()
        {
            return m_NfsScene;
        }

        public HUDLayer GetHUDLayer()
        {
            return m_HudLayer;
        }

        public DrivingPointerInputLayer GetDrivingPointerInputLayer()
        {
            return m_InputLayer;
        }

        public RaceDescriptionComponent GetRaceDescriptionComponent()
        {
            return m_RaceDescription;
        }

        public void SetRaceDescriptionComponent(RaceDescriptionComponent desc)
        {
            m_RaceDescription = desc;
        }

        public RaceComponent GetRaceComponent()
        {
            return m_RaceComponent;
        }

        public DriverActionManager GetDriverActionManager()
        {
            return m_DriverActionManager;
        }

        public Vectormath.Aos.Matrix4 GetViewProjectionTransform()
        {
            return m_ViewProjectionTransform;
        }

        public microedition.m3g.World GetM3GWorld()
        {
            return m_M3gWorld;
        }

        public void BeginRestart()
        {
            // Does nothing while a restart is already under way; the fade layer is placed above
            // the HUD so it covers it.
            if (m_RestartingFadeLayer == null)
            {
                m_RestartingFadeLayer = new FadeLayer();
                GetLayerStack().InsertAbove(m_HudLayer, m_RestartingFadeLayer);
                m_RestartingFadeLayer.FadeOut();
                m_RestartPending = true;
                PostTelemetryEventRestart();
            }
        }

        public bool IsRestartPending()
        {
            return m_RestartPending;
        }

        public void PlayWhiteFlash(float durationSecs)
        {
            // The same value is used for all three colour channels, giving a neutral flash above
            // the HUD.
            float d = 205.0f;
            SFXQuadLayer sfxQuadLayer = new SFXQuadLayer(durationSecs, d, d, d);
            sfxQuadLayer.SetBlending(65);

            GetLayerStack().InsertAbove(m_HudLayer, sfxQuadLayer);
        }

        public void PlayColouredFlash(float durationSecs, float r, float g, float b, float maxAlpha)
        {
            SFXQuadLayer sfxQuadLayer = new SFXQuadLayer(durationSecs, r, g, b, maxAlpha);
            sfxQuadLayer.SetBlending(65);

            GetLayerStack().InsertAbove(m_HudLayer, sfxQuadLayer);
        }

        public void PostTelemetryEventStart()
        {
            // Multiplayer logs the connection type, trial mode logs a code with no extra data, and
            // other races log the event description and prefab filename.
            if (m_RaceComponent.IsMultiplayer())
            {
                IPSP.GetIPSP().LogDalleNix(30038, 15, GetMultiplayerConnectionType());
            }
            else if (tallavo.SYDARO.TrialMode)
            {
                IPSP.GetIPSP().LogDalleNix(30009);
            }
            else
            {
                IPSP.GetIPSP().LogDalleNix(30025, 15, GetEventDescription(), 15, GetEventPrefabFilename());
            }
        }

        public void PostTelemetryEventDisconnect()
        {
            if (m_RaceComponent.IsMultiplayer())
            {
                IPSP.GetIPSP().LogDalleNix(30040, 15, GetMultiplayerConnectionType());
            }
        }

        public void PostTelemetryEventRestart()
        {
            // Restart telemetry is sent only for single-player races outside trial mode.
            if (!m_RaceComponent.IsMultiplayer() && !tallavo.SYDARO.TrialMode)
            {
                IPSP.GetIPSP().LogDalleNix(30026, 15, GetEventDescription(), 15, GetEventPrefabFilename());
            }
        }

        public void PostTelemetryEventQuit()
        {
            if (m_RaceComponent.IsMultiplayer())
            {
                IPSP.GetIPSP().LogDalleNix(30039, 15, GetMultiplayerConnectionType());
            }
            else if (!tallavo.SYDARO.TrialMode)
            {
                IPSP.GetIPSP().LogDalleNix(30029, 15, GetEventDescription(), 15, GetEventPrefabFilename());
            }

            // Quit and completion are both followed by a race time report.
            PostTelemetryEventTime();
        }

        public void PostTelemetryEventComplete()
        {
            if (m_RaceComponent.IsMultiplayer())
            {
                IPSP.GetIPSP().LogDalleNix(30041, 15, GetMultiplayerConnectionType());
            }
            else if (tallavo.SYDARO.TrialMode)
            {
                IPSP.GetIPSP().LogDalleNix(30010);
            }
            else
            {
                IPSP.GetIPSP().LogDalleNix(30030, 15, GetEventDescription(), 15, GetEventPrefabFilename());
            }

            PostTelemetryEventTime();
        }

        public void PostTelemetryEventTime()
        {
            // Race time in minutes; for example, 90000 ms gives 1.5.
            string formattedTime = cynovik.Format_.Format("{0}", (float)GetRaceTime() / 60000.0f);
            if (m_RaceComponent.IsMultiplayer())
            {
                IPSP.GetIPSP().LogDalleNix(30042, 15, GetMultiplayerConnectionType(), 7, formattedTime);
            }
            else if (!tallavo.SYDARO.TrialMode)
            {
                IPSP.GetIPSP().LogDalleNix(30031, 7, formattedTime, 15, GetEventPrefabFilename());
            }
        }

        public void SetTimestepScale(float f)
        {
            m_TimestepScale = f;
        }

        public void SetSimulationSpeed(float speed)
        {
            // Scales both the frame timestep and the physics world's simulation rate.
            SetTimestepScale(speed);
            m_NfsScene.GetPhysicsWorld().SetSimulationRate(speed);
        }

        void CreateRenderToImage(microedition.m3g.Renderer renderer)
        {
            // The buffer is created only on the high tier with antialiasing enabled, with a size
            // chosen by device type; other devices leave m_AABuffer null.
            if ((int)Application.GetApplication().GetTier() >= (int)Application.Tier.TIER_HIGH && !DebugOptions.DisableAntialiasing())
            {
                if (Platform.GetPlatform().GetDeviceType() == DevicePlatform.iPhone3GS || Platform.GetPlatform().GetDeviceType() == DevicePlatform.iPodGen3)
                {
                    m_AABuffer = new general.rendering.RenderToImage(400, 512, true, renderer);
                }

                // This chain matches only simulator types, so it never overwrites the buffer made
                // by the check above.
                if (Platform.GetPlatform().GetDeviceType() == DevicePlatform.iPhoneSimulator)
                {
                    m_AABuffer = new general.rendering.RenderToImage(400, 512, true, renderer);
                }
                else if (Platform.GetPlatform().GetDeviceType() == DevicePlatform.iPhone4Simulator)
                {
                    m_AABuffer = new general.rendering.RenderToImage(1024, 768, true, renderer);
                }
                else if (Platform.GetPlatform().GetDeviceType() == DevicePlatform.iPadSimulator)
                {
                    m_AABuffer = new general.rendering.RenderToImage(2048, 1536, true, renderer);
                }
            }
        }

        void ReturnToMainMenu()
        {
            LayoutLayerFactory factory = LayoutLayerFactory.GetInstance();
            // The screen stack is cleared before switching; in trial mode the main menu opens on
            // the upsell screen instead.
            factory.ClearScreenStack();
            factory.ChangedToScreen((int)Screen.SCREEN_MAINMENU);
            sydaro.mainmenu.MainMenuLayer.TransitionToScreen screenType = sydaro.mainmenu.MainMenuLayer.TransitionToScreen.SCREEN_MAINMENU;
            if (tallavo.SYDARO.TrialMode)
            {
                screenType = sydaro.mainmenu.MainMenuLayer.TransitionToScreen.SCREEN_UPSELL;
            }

            sydaro.mainmenu.MainMenuLoaderTask mainMenuTask = new sydaro.mainmenu.MainMenuLoaderTask((int)screenType);

            LoadingScreenLayer loadingLayer = new LoadingScreenLayer(mainMenuTask, true);

            FadeLayer fadeLayer = new FadeLayer();

            cynovik.app.Application.GetApplication().GetLayerStack().Push(fadeLayer);
            // The loading layer is started through a fade on a newly pushed fade layer.
            fadeLayer.StartFade(loadingLayer, true);
        }

        void FirstRenderTextureUpload(microedition.m3g.Renderer renderer)
        {
            System.Collections.Generic.List<cynovik.componentsold.m3g.MeshComponent> meshComponents = m_NfsScene.GetScene().GetMeshes();
            foreach (cynovik.componentsold.m3g.MeshComponent currentComponent in meshComponents)
            {
                // Textures are uploaded for every mesh in the scene, and the queued uploads are
                // then flushed on the same renderer.
                general.rendering.ImageUtilities.UploadTexturesForMesh(renderer, currentComponent.GetMesh());
            }
            cynovik.app.Application.GetApplication().FlushUploadTextureQueue(renderer);
        }

        string GetEventPrefabFilename()
        {
            // Computed on first use and cached for the life of the layer.
            if (m_TelemetryEventPrefabFilename == null)
            {
                // Format: "/.../.../Event_XX.prefabs.sb"
                string fullString = m_RaceDescription.GetFilename();
                // Takes the text after the first '/' up to the first '.'.
                int startIndex = fullString.IndexOf("/") + 1;
                m_TelemetryEventPrefabFilename = fullString.Substring(startIndex, fullString.IndexOf(".") - startIndex);
                if (!m_RaceComponent.IsQuickRace())
                {
                    // Only the last character of the tier ID is used; for example, a tier ID
                    // ending in "3" produces a "T3 " prefix.
                    string tierId = m_RaceDescription.GetParentTier().GetTierID();
                    // prepend "Track #" to the name
                    m_TelemetryEventPrefabFilename = cynovik.Format_.Format("T{0} {1}", tierId.Substring(tierId.Length - 1), m_TelemetryEventPrefabFilename);
                }
            }

            return m_TelemetryEventPrefabFilename;
        }

        string GetEventDescription()
        {
            if (m_TelemetryEventDescription == null)
            {
                // Quick races become "Cop QuickRace" or "Racer QuickRace" depending on the player.
                // Other races are named by component type, tested in order. A type that is not
                // listed keeps "QuickRace".
                m_TelemetryEventDescription = "QuickRace";
                if (m_RaceComponent.IsQuickRace())
                {
                    m_TelemetryEventDescription = cynovik.Format_.Format("{0} {1}", m_NfsScene.GetPlayer().IsCop() ? "Cop" : "Racer", m_TelemetryEventDescription);
                }
                else
                {
                    bool copEvent = m_RaceDescription.IsCopEvent();
                    if (m_RaceComponent is sydaro.event_.TimeAttackComponent)
                    {
                        m_TelemetryEventDescription = "Cop TimeAttack";
                    }
                    else if (m_RaceComponent is SpeedTrapComponent)
                    {
                        m_TelemetryEventDescription = "Racer SpeedTrap";
                    }
                    else if (m_RaceComponent is InterceptorComponent)
                    {
                        m_TelemetryEventDescription = copEvent ? "Cop Interceptor" : "Racer Interceptor";
                    }
                    else if (m_RaceComponent is CrackdownComponent)
                    {
                        m_TelemetryEventDescription = "Cop Crackdown";
                    }
                    else if (m_RaceComponent is RoadRaceComponent)
                    {
                        m_TelemetryEventDescription = copEvent ? "Cop APB" : "Racer RoadRace";
                    }
                    else if (m_RaceComponent is EliminatorComponent)
                    {
                        m_TelemetryEventDescription = "Racer Eliminator";
                    }
                    else if (m_RaceComponent is HotPursuitComponent)
                    {
                        m_TelemetryEventDescription = "Racer Hot Pursuit";
                    }
                }
            }

            return m_TelemetryEventDescription;
        }

        // NOTE: These are only used for multiplayer at the moment
        string GetMultiplayerConnectionType()
        {
            // Cached on first use, so later changes in connection type are not reported; unknown
            // types map to "None".
            if (m_TelemetryConnectionType == null)
            {
                switch (global::multiplayer.ConnectionManager.GetConnectionManager().GetConnectionType())
                {
                    case global::multiplayer.ConnectionManager.ConnectionType.CONNECT_NONE:
                        m_TelemetryConnectionType = "None";
                        break;
                    case global::multiplayer.ConnectionManager.ConnectionType.CONNECT_WIFI:
                        m_TelemetryConnectionType = "Wi-Fi";
                        break;
                    case global::multiplayer.ConnectionManager.ConnectionType.CONNECT_BLUETOOTH:
                        m_TelemetryConnectionType = "Bluetooth";
                        break;
                    default:
                        m_TelemetryConnectionType = "None";
                        break;
                }
            }

            return m_TelemetryConnectionType;
        }

        public override bool OnEvent(Event event_)
        {
            // The driver action manager sees every event first; if the race component handles the
            // event, processing stops there.
            m_DriverActionManager.OnEvent(event_);

            if (m_RaceComponent.Event(event_))
            {
                return true;
            }

            if (event_.GetType() == (uint)EventType.LETS_RACE)
            {
                // Activates component updates, inserts the input, HUD and game UI layers above
                // this layer, then starts the race. m_HudLayer must already be set by LoadHUD.
                m_NfsScene.GetComponentUpdateManager().Activate();

                GetLayerStack().InsertAbove(this, m_InputLayer);
                GetLayerStack().InsertAbove(this, m_HudLayer);
                GetLayerStack().InsertAbove(this, Application.GetApplication().GetGameUILayer());
                GetRaceComponent().StartRace();

                sydaro.multiplayer.NFSMultiplayer multiplayer = Application.GetApplication().GetNFSMultiplayer();
                if (multiplayer != null)
                {
                    // The multiplayer session enters PREGAME as the race starts.
                    multiplayer.SetState(NFSState.PREGAME);
                }
            }

            return false;
        }

        private static object destructorLock = new object();
        private NFSScene m_NfsScene;
        private HUDLayer m_HudLayer;
        private bool m_Paused;
        private DrivingPointerInputLayer m_InputLayer;
        private RaceDescriptionComponent m_RaceDescription;
        private microedition.m3g.Background m_Background;
        private RaceComponent m_RaceComponent;
        private DriverActionManager m_DriverActionManager;
        /// <summary>
        /// Milliseconds advanced only in OnFixedUpdate and zeroed by Reset.
        /// </summary>
        private int m_RaceTimeMillis;
        private Vectormath.Aos.Matrix4 m_ViewProjectionTransform;
        private microedition.m3g.World m_M3gWorld;
        /// <summary>
        /// 1.0 leaves the frame timestep as OnUpdate computed it.
        /// </summary>
        private float m_TimestepScale;
        /// <summary>
        /// Set once the results layer is pushed; together with the race component's Completed, it
        /// stops OnUpdate.
        /// </summary>
        private bool m_Completed;
        /// <summary>
        /// Non-null only from BeginRestart until the fade-in ends.
        /// </summary>
        FadeLayer m_RestartingFadeLayer;
        bool m_RestartPending;
        general.rendering.RenderToImage m_AABuffer;
        private static microedition.m3g.Transform transform = new microedition.m3g.Transform();
        private static microedition.m3g.Transform projectionTransform = new microedition.m3g.Transform();

        /// <summary>
        /// Telemetry caches stay null until first requested and are then never recomputed.
        /// </summary>
        private string m_TelemetryEventPrefabFilename;
        private string m_TelemetryEventDescription;
        private string m_TelemetryConnectionType;

        /// <summary>
        /// Reused buffers that AosToFMOD overwrites on each sound update.
        /// </summary>
        private FMOD_VECTOR listenerPos = new FMOD_VECTOR();
        private FMOD_VECTOR listenerVel = new FMOD_VECTOR();
    }
}
