using System;
using System.Collections.Generic;
using System.Text;
using cynovik.componentsold;
using cynovik; 
using cynovik.app;
using cynovik.serialization;
using cynovik.debug;
using sydaro.ui;
using sydaro.layers;
using sydaro.track;
using sydaro.car;
using general.components;
using sydaro.event_.description;
using sydaro.driveractions;
using sydaro.traffic;
using sydaro.gamedata;
using sydaro.powerups;
using sydaro.multiplayer;
using sydaro.debug;
using general.math;
using sydaro.event_.state;
using sydaro.physics;
using sydaro.sound;
using Vectormath.Aos;
using tallavo;


namespace sydaro.event_ 
{
    public class RaceComponent : Component, cynovik.IEventListener
    {
        public enum DriverStateMod
        {
            DRIVER_STATE_NONE				                        =   0,
            DRIVER_STATE_INGAME						                =	(int)(DriverFlags.DRIVER_FLAG_CONTROLLER_ENABLED | DriverFlags.DRIVER_FLAG_CONTROLLER_GAME | DriverFlags.DRIVER_FLAG_KINEMATIC_DISABLED | DriverFlags.DRIVER_FLAG_COLLISION_ENABLED | DriverFlags.DRIVER_FLAG_EFFECTS_ENABLED | DriverFlags.DRIVER_FLAG_GRAPHICS_VISIBLE),
            DRIVER_STATE_CUTSCENE_PHYSICS_ONLY						=	(int)(DriverFlags.DRIVER_FLAG_CONTROLLER_DISABLED | DriverFlags.DRIVER_FLAG_CONTROLLER_INTRO_OUTRO | DriverFlags.DRIVER_FLAG_KINEMATIC_DISABLED | DriverFlags.DRIVER_FLAG_COLLISION_ENABLED | DriverFlags.DRIVER_FLAG_EFFECTS_ENABLED),
            DRIVER_STATE_CUTSCENE_ANIMATED							=	(int)(DriverFlags.DRIVER_FLAG_CONTROLLER_DISABLED | DriverFlags.DRIVER_FLAG_CONTROLLER_CUTSCENE | DriverFlags.DRIVER_FLAG_KINEMATIC_ENABLED | DriverFlags.DRIVER_FLAG_COLLISION_DISABLED | DriverFlags.DRIVER_FLAG_EFFECTS_DISABLED | DriverFlags.DRIVER_FLAG_GRAPHICS_VISIBLE),
            DRIVER_STATE_CUTSCENE_ROLLING							=   (int)(DriverFlags.DRIVER_FLAG_CONTROLLER_ENABLED | DriverFlags.DRIVER_FLAG_CONTROLLER_CUTSCENE | DriverFlags.DRIVER_FLAG_KINEMATIC_DISABLED | DriverFlags.DRIVER_FLAG_COLLISION_ENABLED | DriverFlags.DRIVER_FLAG_EFFECTS_DISABLED | DriverFlags.DRIVER_FLAG_GRAPHICS_VISIBLE),
            DRIVER_STATE_CUTSCENE_CRACKDOWN							=	(int)(DriverFlags.DRIVER_FLAG_CONTROLLER_ENABLED | DriverFlags.DRIVER_FLAG_CONTROLLER_INTRO_OUTRO | DriverFlags.DRIVER_FLAG_KINEMATIC_DISABLED | DriverFlags.DRIVER_FLAG_COLLISION_ENABLED | DriverFlags.DRIVER_FLAG_EFFECTS_DISABLED | DriverFlags.DRIVER_FLAG_GRAPHICS_VISIBLE),
            DRIVER_STATE_CUTSCENE_STATIONARY						=	(int)(DriverFlags.DRIVER_FLAG_CONTROLLER_BRAKED | DriverFlags.DRIVER_FLAG_CONTROLLER_CUTSCENE | DriverFlags.DRIVER_FLAG_KINEMATIC_DISABLED | DriverFlags.DRIVER_FLAG_COLLISION_ENABLED | DriverFlags.DRIVER_FLAG_EFFECTS_DISABLED | DriverFlags.DRIVER_FLAG_GRAPHICS_VISIBLE),
            DRIVER_STATE_RESULTS									=	(int)(DriverFlags.DRIVER_FLAG_CONTROLLER_DISABLED | DriverFlags.DRIVER_FLAG_CONTROLLER_INTRO_OUTRO),
            DRIVER_STATE_DISABLED									=	(int)(DriverFlags.DRIVER_FLAG_CONTROLLER_DISABLED | DriverFlags.DRIVER_FLAG_GRAPHICS_HIDDEN),
        }

        public enum DriverFlags
        {
            DRIVER_FLAG_NONE										= 0,
            DRIVER_FLAG_CONTROLLER_ENABLED							= 1 << 0,
            DRIVER_FLAG_CONTROLLER_DISABLED							= 1 << 1,	//can be braking or unbraked
            DRIVER_FLAG_CONTROLLER_BRAKED							= 1 << 2,	//only matters if DISABLED.
            DRIVER_FLAG_CONTROLLER_INTRO_OUTRO						= 1 << 3,	//We are disabling input controllers and enabling "smart" cutscene or intro/outro controllers. They can still be braking, though.
            DRIVER_FLAG_CONTROLLER_CUTSCENE							= 1 << 4,	//For moving cars, enables disabling when hitting into other cars. 
            DRIVER_FLAG_CONTROLLER_GAME								= 1 << 5,	//This will reset the control state (Ex. drift boost timer)! Only call when activating the controller.

            DRIVER_FLAG_KINEMATIC_ENABLED							= 1 << 6,
            DRIVER_FLAG_KINEMATIC_DISABLED							= 1 << 7,

            DRIVER_FLAG_COLLISION_ENABLED							= 1 << 8,
            DRIVER_FLAG_COLLISION_DISABLED							= 1 << 9,

            DRIVER_FLAG_EFFECTS_ENABLED								= 1 << 10, 
            DRIVER_FLAG_EFFECTS_DISABLED							= 1 << 11,

            DRIVER_FLAG_GRAPHICS_VISIBLE							= 1 << 12,
            DRIVER_FLAG_GRAPHICS_HIDDEN								= 1 << 13,
        }

        List<EventResult> m_Results = new List<EventResult>();
        protected NFSScene m_NfsScene;
        RaceDescriptionComponent m_RaceDescription;
        protected List<Driver> m_Drivers = new List<Driver>();
        RaycastDriver m_LocalDriver;
        bool m_IsMultiplayer;
        bool m_IsHost;
        bool m_IsQuickRace;
        bool m_RaceCompleted;
        bool m_RaceEnded;

        RaceStateComponent m_CurrentState;
        RaceStateComponent m_NextState;

        String m_CopEventDescription;
        String m_RacerEventDescription;

        sydaro.event_.state.CinematicStateComponent m_IntroState;
        RaceStateComponent m_InRaceState;

        float m_RaceTime;

        TimerComponent m_RaceTimer;
        sydaro.event_.objectives.EventObjectivesComponent m_EventObjectives;

        private int m_BountyBeforeRace;
        private int m_BountyEarned;
        private int m_BountyEarnedByWinningMultiplayer;
        private int m_BountyEarnedBySucceedingInQuickRace;
        private int m_BountyEarnedByRating;
        private int m_BountyEarnedFromActions;
        private int m_BountyEarnedByOtherMeans;
        private bool m_DisplayCredits;
        private bool m_CareerComplete;

        bool m_HasReset;
        bool m_UpdateInRaceState;
        bool m_StateAdvanced;

        private static ComponentType result = new ComponentType("RaceComponent", Component.Type());

        public RaceComponent()
        {
            m_NfsScene = null;
            m_IsMultiplayer = false;
            m_IsHost = true;
            m_RaceTime = 0.0f;
            m_RaceTimer = new TimerComponent();
            m_EventObjectives = null;
            m_BountyEarned = 0;
            m_IsQuickRace = false;
            m_RaceEnded = false;
            m_CopEventDescription = null;
            m_RacerEventDescription = null;
            m_DisplayCredits = false;
            m_CareerComplete = false;
            m_HasReset = false;
            m_UpdateInRaceState = false;
            m_StateAdvanced = false;

            DebugMenu.Add("/RaceComponent/reset", new VoidCallerFunction(Reset));
        }

        public override void Destructor()
        {
            m_NfsScene = null;
            base.Destructor();
        }

        public static ComponentType Type()
        {
            return result;
        }

        public override ComponentType GetType()
        {
            return Type();
        }

        public virtual bool RaceCompleteFlagSet()
        {
            return m_RaceCompleted;
        }

        public virtual RaceStateComponent GetCurrentState()
        {
            return m_CurrentState;
        }

        public virtual RaceStateComponent GetNextState()
        {
            return m_NextState;
        }

        public virtual void SetNextState(RaceStateComponent state)
        {
            m_NextState = state;
        }

        public virtual void AdvanceState()
        {
            AdvanceState(false);
        }

        public CinematicStateComponent GetIntroState()
        {
            return m_IntroState;
        }

        public void SetIntroState(CinematicStateComponent introState)
        {
            m_IntroState = introState;
        }

        public RaceStateComponent GetInRaceState()
        {
            return m_InRaceState;
        }

        public void SetInRaceState(RaceStateComponent inRaceState)
        {
            m_InRaceState = inRaceState;
        }

        public virtual List<Driver> GetDrivers()
        {
            return m_Drivers;
        }

        public virtual RaycastDriver GetLocalDriver()
        {
            return m_LocalDriver;
        }

        public virtual NFSScene GetNFSScene()
        {
            return m_NfsScene;
        }

        public virtual void SetNFSScene(NFSScene nfsscene)
        {
            m_NfsScene = nfsscene;
        }

        public virtual bool IsMultiplayer()
        {
            return m_IsMultiplayer;
        }

        public virtual bool IsHost()
        {
            return m_IsHost;
        }

        public virtual void PrepareMultiplayerUpdate(RaceUpdate raceState)
        {
        }

        public virtual void ApplyMultiplayerUpdate(RaceUpdate raceState, Timestep delta)
        {
            
        }

        public TimerComponent GetRaceTimer()
        {
            return m_RaceTimer;
        }

        public RaceDescriptionComponent GetRaceDescription()
        {
            return m_RaceDescription;
        }

        public int GetBountyEarned()
        {
            return m_BountyEarned;
        }

        public int GetBountyFromRating()
        {
            return m_BountyEarnedByRating;
        }

        public int GetBountyFromActions()
        {
            return m_BountyEarnedFromActions;
        }

        public int GetBountyFromAchievements()
        {
            return m_BountyEarnedByOtherMeans;
        }

        public int GetBountyFromMultiplayerWin()
        {
            return m_BountyEarnedByWinningMultiplayer;
        }

        public int GetBountyFromQuickRaceSuccess()
        {
            return m_BountyEarnedBySucceedingInQuickRace;
        }
        
        public bool IsInRace()
        {
            return m_CurrentState == m_InRaceState;
        }

        public virtual bool IsInTutorialIntro()
        {
            return false;
        }
        
        public virtual bool IsInTutorial()
        {
            return false;
        }

        public virtual bool HasTutorialState()
        {
            return false;
        }

        public bool IsQuickRace()
        {
            return m_IsQuickRace;
        }

        public virtual int GetRanking(Driver driver)
        {
            return 0;
        }

        public bool IsRaceEnded()
        {
            return m_RaceEnded;
        }

        public bool ShowCredits()
        {
            return m_DisplayCredits;
        }

        public bool ShowCareerComplete()
        {
            return m_CareerComplete;
        }

        public bool HasReset()
        {
            return m_HasReset;
        }

        public virtual bool OnEvent(Event event_)
        {
            return false;
        }

        protected virtual void OnDriverAdded(Driver driver)
        {
        }

        protected virtual void OnReset()
        {
        }

        protected virtual void OnStartRace()
        {
        }

        protected virtual void OnStateChanged()
        {
        }

        protected virtual bool OnCheckRaceEndConditions()
        {
            return false;

        }

        protected void base__OnResultStateComplete()
        {
        }

        protected virtual void OnResultStateComplete()
        {
        }

        protected virtual void PostCompletionEvent(Rating.Rating rating)
        {
        }

        protected void SetRaceDescription(RaceDescriptionComponent desc)
        {
            m_RaceDescription = desc;
        }

        protected RaceStateComponent GetRaceStateFromDatabase(cynovik.serialization.Object componentRef, ISceneLookup lookup, ComponentType type)
        {
            if (componentRef.IsValid())
            {
                String paths = componentRef.GetString("path");
                return lookup.FindComponent(paths, type) as RaceStateComponent;
            }

            return null;
        }

        public T GetRaceStateFromDatabase<T>(cynovik.serialization.Object componentRef, ISceneLookup lookup, ComponentType type) where T : RaceStateComponent
        {
            return GetRaceStateFromDatabase(componentRef, lookup, type) as T;
        }

        public T CreatePlaceholderState<T>() where T : Component, new()
        {
            return CreatePlaceholderState<T>(null, default(T));
        }

        public T CreatePlaceholderState<T>(Actor parent) where T : Component, new()
        {
            return CreatePlaceholderState<T>(parent, default(T));
        }

        public T CreatePlaceholderState<T>(Actor parent, T state) where T : Component, new()
        {
            if (state == null)
            {
                state = new T();
            }

            Actor stateHolder = new Actor();
            stateHolder.AddComponent(state);

            if (parent == null)
            {
                parent = GetActorUnsafe();
            }

            parent.AddChild(stateHolder);
            return state;
        }

        protected float GetRaceTime()
        {
            return m_RaceTime;
        }

        protected void SetRaceTime(float raceTime)
        {
            m_RaceTime = raceTime;
        }

        protected void SetRaceTimer(TimerComponent timer)
        {
            m_RaceTimer = timer;
        }

        protected sydaro.event_.objectives.EventObjectivesComponent GetEventObjectives()
        {
            return m_EventObjectives;
        }

        protected void SetEventObjectives(sydaro.event_.objectives.EventObjectivesComponent eventObjectives)
        {
            m_EventObjectives = eventObjectives;
        }

        public static void Deserialize(Component component, cynovik.serialization.Object object_, SceneDeserializer sceneDeserializer)
        {
            RaceComponent race = component as RaceComponent;
            race.m_CopEventDescription = object_.GetString("CopIntroDescriptionStringID");
            race.m_RacerEventDescription = object_.GetString("RacerIntroDescriptionStringID");
        }

        public virtual void Initialize(EventLoaderTask loader)
        {
            base__Initialize(loader);
        }

        public void base__Initialize(EventLoaderTask loader)
        {
            ProgressionManager progression = Application.GetApplication().GetProgressionManager();

            sydaro.gamedata.CareerType.CareerType careerType = progression.GetSelectedCareer();
            m_BountyBeforeRace = (int)progression.GetCareerPoints(careerType);

            m_NfsScene = loader.GetNFSScene();

            SetRaceDescription(loader.GetRaceDescription());
            m_RaceTime = m_RaceDescription.GetRaceTime();

            AddDefaultActions(loader);

            StartMusic();
        }

        protected virtual void StartMusic()
        {
            SoundLoader.LoadMusicEventsLicensed();
            SoundManager.GetSoundManager().StartMusic(SoundLoader.GetRandomLicensedMusicID());
        }

        protected void AddDefaultActions(EventLoaderTask loader)
        {
            NearMissAction nearMissAction = new NearMissAction(loader.GetNFSScene(), loader.GetDriverActionManager(), "NearMissAction");
            NudgeAction nudgeAction = new NudgeAction(loader.GetNFSScene(), loader.GetDriverActionManager(), "NudgeAction");
            NitroAction nitroAction = new NitroAction(loader.GetNFSScene(), loader.GetDriverActionManager(), "NitroAction");
            GrindAction grindAction = new GrindAction(loader.GetNFSScene(), loader.GetDriverActionManager(), "GrindAction");
            DriftAction driftAction = new DriftAction(loader.GetNFSScene(), loader.GetDriverActionManager(), "DriftAction");
            CleanRunAction cleanRunAction = new CleanRunAction(loader.GetNFSScene(), loader.GetDriverActionManager(), "CleanRunAction");
            HandbrakeAction handbrakeAction = new HandbrakeAction(loader.GetNFSScene(), loader.GetDriverActionManager(), "HandbrakeAction");
            WinEventAction winEventAction = new WinEventAction(loader.GetNFSScene(), loader.GetDriverActionManager(), "WinEventAction");
            CheckpointAction checkpointAction = new CheckpointAction(loader.GetNFSScene(), loader.GetDriverActionManager(), "CheckpointAction");
            PowerupAction powerUpAction = new PowerupAction(loader.GetNFSScene(), loader.GetDriverActionManager(), "PowerupAction");

            List<Driver> drivers = GetDrivers();
            foreach (Driver driver in drivers)
            {
                if(driver.GetVehicleActor() != m_LocalDriver.GetVehicleActor())
                {
                    nearMissAction.AddDriver(driver);
                    nudgeAction.AddDriver(driver);
                    grindAction.AddDriver(driver);
                }
            }

            if (loader.GetNFSScene().GetTrafficManager() != null)
            {
                List<sydaro.traffic.TrafficDriver> traffic = loader.GetNFSScene().GetTrafficManager().GetTrafficDrivers();
                foreach (TrafficDriver driver in traffic)
                {
                    nearMissAction.AddDriver(driver);
                    nudgeAction.AddDriver(driver);
                    grindAction.AddDriver(driver);
                }
            }

            loader.GetDriverActionManager().AddDriverAction(nearMissAction);
            loader.GetDriverActionManager().AddDriverAction(nudgeAction);
            loader.GetDriverActionManager().AddDriverAction(nitroAction);
            loader.GetDriverActionManager().AddDriverAction(grindAction);
            loader.GetDriverActionManager().AddDriverAction(driftAction);
            loader.GetDriverActionManager().AddDriverAction(cleanRunAction);
            loader.GetDriverActionManager().AddDriverAction(handbrakeAction);
            loader.GetDriverActionManager().AddDriverAction(winEventAction);
            loader.GetDriverActionManager().AddDriverAction(checkpointAction);
            loader.GetDriverActionManager().AddDriverAction(powerUpAction);
        }

        public virtual void InitializeMultiplayer(EventLoaderTask loader)
        {
            m_IsMultiplayer = true;
            m_IsHost = loader.GetMultiplayerSessionData().IsHost();
        }

        public virtual void InitialiseQuickRace(EventLoaderTask loader)
        {
            m_IsQuickRace = true;
        }

        public void FrameUpdate(Timestep timestep)
        {
            OnFrameUpdate(timestep);
        }

        public void FixedUpdate(Timestep timestep)
        {
            OnFixedUpdate(timestep);
        }

        public bool Event(Event event_)
        {
            if (OnEvent(event_) == true)
                return true;

            return false;
        }

        public bool ShouldDrawHUD()
        {
            if (GetCurrentState() != null)
            {
                if (GetCurrentState().GetType().IsOfType(sydaro.event_.state.InRaceStateComponent.Type()) == true)
                    return true;
                if (GetCurrentState().GetType().IsOfType(sydaro.event_.state.TutorialStateComponent.Type()) == true)
                    return true;
            }
            return false;
        }

        public virtual void CompleteRace()
        {
            if( GetEventResult(GetLocalDriver()) != null 
                && GetEventResult(GetLocalDriver()).GetResult() == EventResultType.EventResultType.RESULTTYPE_WIN)
            {
                GetLocalDriver().GetVehicleActor().GetComponent<EventsComponent>(EventsComponent.Type()).OnEvent(new WinEvent());
            }

            m_RaceEnded = true;

            OnRaceEnded();

            if (IsMultiplayer() == true)
            {
                OnMultiplayerInRaceEnded();
            }
        }

        public virtual void AdvanceState(bool updateInRaceState)
        {
            RaceStateComponent oldState = GetCurrentState();

            if (oldState != null)
            {
                oldState.Deactivate();
            }

            m_CurrentState = m_NextState;

            if (m_CurrentState != null)
            {
                m_CurrentState.Activate();
            }

            m_NextState = null;

            RaceStateChangedEvent raceStateChangedEvent = new RaceStateChangedEvent(oldState, GetCurrentState());
            Application.GetApplication().GetRaceLayer().OnEvent(raceStateChangedEvent);

            OnStateChanged();

            m_UpdateInRaceState = updateInRaceState;
            m_StateAdvanced = true;

            if (m_UpdateInRaceState == true)
            {
                m_InRaceState.UnPause();
            }
        }

        public virtual void OnMultiplayerInRaceEnded()
        {
            NFSMultiplayer mp = Application.GetApplication().GetNFSMultiplayer();

            if (mp != null)
            {
                if (mp.GetData().IsHost() == true)
                {
                    mp.SendResult(GetAllResults());
                }
                mp.SetState(sydaro.multiplayer.NFSState.NFSState.POSTGAME);
            }
        }

        public virtual HostResult GetAllResults()
        {
            return new HostResult();
        }

        public virtual void ApplyResults(HostResult results)
        {
            if (IsHost() == false)
            {
                SetEventResult(GetLocalDriver(), new RatedEventResult((EventResultType.EventResultType)results.clientResult, (Rating.Rating)results.clientRanking));
            }
        }

        public virtual bool Completed()
        {
            return GetCurrentState() == null;
        }

        public void SetStateForRaycastDriver(RaycastDriver driver, DriverStateMod state)
        {
            // Controller enable-disable handling
            if (((DriverFlags)state & DriverFlags.DRIVER_FLAG_GRAPHICS_VISIBLE) != 0)
            {
                driver.SetEnabled(true); // force enable (this is a good time since we know the controllers below were created correctly)
            }

            if (((DriverFlags)state & DriverFlags.DRIVER_FLAG_CONTROLLER_INTRO_OUTRO) != 0)
            {	// Set the intro/outro controller, which makes rolling cutscenes happen, as long as the driver is enabled.
                if (driver.GetIntroOutroController() != null && driver.GetController() != driver.GetIntroOutroController())
                {
                    driver.SetController(driver.GetIntroOutroController());
                }
            }
            else if (((DriverFlags)state & DriverFlags.DRIVER_FLAG_CONTROLLER_CUTSCENE) != 0)
            {	// Set the cutscene controller, which will steer toward a fixed point
                if (driver.GetController() != driver.GetCutsceneController())
                    driver.CreateCutsceneControllerAndSetCurrent();
            }
            else if (((DriverFlags)state & DriverFlags.DRIVER_FLAG_CONTROLLER_GAME) != 0)
            {	// Set the regular gameplay controller
                if (driver.GetController() != driver.GetInRaceController())
                {
                    driver.SetController(driver.GetInRaceController());
                }
            }

            // Set the enabled, disabled, and braked states
            if (((DriverFlags)state & DriverFlags.DRIVER_FLAG_CONTROLLER_ENABLED) != 0)
            {	// This turns the controller on.
                driver.GetController().SetActive(true);
            }
            else if (((DriverFlags)state & DriverFlags.DRIVER_FLAG_CONTROLLER_DISABLED) != 0)
            {	// This turns the controller off.
                driver.GetController().SetActive(false);
            }
            else if (((DriverFlags)state & DriverFlags.DRIVER_FLAG_CONTROLLER_BRAKED) != 0)
            {	// You can burnout and jump in the air but cannot drive
                driver.GetController().SetActive(false);
                driver.GetController().ApplyBrake();
            }

            // Visibility on the driver... cuts all other processing!
            if (((DriverFlags)state & DriverFlags.DRIVER_FLAG_GRAPHICS_HIDDEN) != 0)
            {
                driver.SetEnabled(false);
                return;
            }

            // Scene handling
            RigidBodyComponent rigidBody = driver.GetRigidBodyComponent();

            // Check for visiblity on graphics
            if (driver.IsEnabled())
            {
                driver.SetVisibility(true);
            }

            // Kinematic state
            if (((DriverFlags)state & DriverFlags.DRIVER_FLAG_KINEMATIC_ENABLED) != 0)
            {
                // Set to kinematic. If already, no need to reset again... due to crash report in details box
                if (rigidBody.IsKinematic() == false)
                    rigidBody.EnableKinematic();
            }
            else if (((DriverFlags)state & DriverFlags.DRIVER_FLAG_KINEMATIC_DISABLED) != 0)
            {
                // Set to dynamic. If already, no need to reset again... due to crash report in details box
                if (rigidBody.IsKinematic())
                    rigidBody.DisableKinematic();
            }

            // Collidable states (enabled implies is dynamic)
            if (((DriverFlags)state & DriverFlags.DRIVER_FLAG_COLLISION_ENABLED) != 0)
            {
                if (rigidBody.GetCollisionGroup() != (int)RigidBodyComponent.CollisionGroup.CLSN_GRP_RACE_OPPONENT)
                    rigidBody.SetCollisionGroup((int)RigidBodyComponent.CollisionGroup.CLSN_GRP_RACE_OPPONENT);
            }
            else if (((DriverFlags)state & DriverFlags.DRIVER_FLAG_COLLISION_DISABLED) != 0)
            {
                if (rigidBody.GetCollisionGroup() != (int)RigidBodyComponent.CollisionGroup.CLSN_GRP_NONE)
                    rigidBody.SetCollisionGroup((int)RigidBodyComponent.CollisionGroup.CLSN_GRP_NONE);
            }
        }

        public void SetDriverStates(DriverStateMod playerState, DriverStateMod npcState, TrafficState trafficState)
        {
            NFSScene nfsScene = m_NfsScene;

            foreach (Driver current in m_Drivers)
            {
                RaycastDriver rcd = current as RaycastDriver;

                if (rcd != null)
                {
                    if (rcd == m_LocalDriver)
                    {
                        SetStateForRaycastDriver(rcd, playerState);
                    }
                    else
                    {
                        SetStateForRaycastDriver(rcd, npcState);
                    }
                }
            }

            if (trafficState != TrafficState.TRAFFIC_DEFAULT)
            {
                TrafficManager tm = nfsScene.GetTrafficManager();
                if (tm != null)
                {
                    switch (trafficState)
                    {
                        case TrafficState.TRAFFIC_ACTIVE:
                            tm.SetTrafficEnabled(true);
                            tm.SetSpawnAndDestroyTraffic(true); 
                            break;
                        case TrafficState.TRAFFIC_ALLOW_SPAWN:
                            tm.SetSpawnAndDestroyTraffic(true);
                            break;
                        case TrafficState.TRAFFIC_STOP_SPAWN:
                            tm.SetSpawnAndDestroyTraffic(false);
                            break;
                        case TrafficState.TRAFFIC_INACTIVE:
                            tm.SetTrafficEnabled(false);
                            tm.SetSpawnAndDestroyTraffic(false);
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        public void DisableTraffic()
        {
            TrafficManager tm = m_NfsScene.GetTrafficManager();
            tm.SetTrafficEnabled(false);
            tm.SetSpawnAndDestroyTraffic(false);
        }

        public void EnableTraffic()
        {
            TrafficManager tm = m_NfsScene.GetTrafficManager();
            tm.SetTrafficEnabled(true);
            tm.SetSpawnAndDestroyTraffic(true);
        }

        public virtual bool IsPathBackwards()
        {
            return false;
        }

        public enum TrafficState
        {
            TRAFFIC_DEFAULT = 0,                    //!< No change is made to the current traffic state
            TRAFFIC_ACTIVE = 1,                     //!< Traffic is set to active and spawning
            TRAFFIC_ALLOW_SPAWN = 2,                //!< Spawning is enabled and existing vehicles are destroyed
            TRAFFIC_STOP_SPAWN = 3,                 //!< Spawning is disabled and existing vehicles are not destroyed
            TRAFFIC_INACTIVE = 4,                   //!< All traffic on the map is disabled and not spawning
        }

        public virtual void AddDriver(Driver driver)
        {
            m_Drivers.Add(driver);
            m_Results.Add(null);
            OnDriverAdded(driver);

            driver.SetController(driver.GetInRaceController());     
        }

        protected Controller CreatePlayerController(EventLoaderTask loader)
        {
            if (loader.IsMultiplayer() && Settings.UseAIDriver())
            {
                return new MultiplayerTestAIController(loader.GetNFSScene().GetTrafficManager());
            }
            return new PlayerCarController();
        }

        protected Controller CreateMultiplayerController(EventLoaderTask loader, Opponent opponent)
        {
            return new MultiplayerCarController(opponent);
        }

        protected Controller CreateAIController(EventLoaderTask loader, OpponentsComponent.OpponentDescription opponentDesc, SteeringAssistController.TrackDirection targetDirection, bool canChangeDirection, bool useBranchPrediction)
        {
            AICarController carController = new AICarController(loader.GetNFSScene().GetTrafficManager(), targetDirection, canChangeDirection);
            carController.SetOpponentDescription(opponentDesc);
            carController.SetBranchPredictionEnabled(useBranchPrediction);
            return carController;
        }

        protected CarDescriptionComponent GetPlayerCarDescription()
        {
            Application app = Application.GetApplication();
            if (IsQuickRace() == true)
            {
                return app.GetQuickRaceEventsDescription().GetSelectedCar();
            }

            sydaro.gamedata.CareerType.CareerType career = app.GetProgressionManager().GetSelectedCareer();
            String carFileName = app.GetProgressionManager().GetSelectedCar(career);
            return app.GetGameDescription().GetCarDescription(carFileName, career);
        }

        static String tempFileNameForEach = null;

        protected void InitWheelSmoke(Actor ref_, String filename)
        {
            if (Application.GetApplication().UseReducedPhysics() == false)
            {
                tempFileNameForEach = filename;
                ref_.ForEachActor(WheelSmokeSetup);
                tempFileNameForEach = null;
            }
        }

        protected void WheelSmokeSetup(Actor ref_)
        {
            if (ref_.GetName() == "wheelsmoke")
            {
                cynovik.m3g.ObjectCache cache = Application.GetApplication().GetM3GCache();
                Actor root = SceneDeserializer.DeserializePrefab(tempFileNameForEach, "root", ref_, cache);
                if (root == null)
                    return;
                WheelEffectsComponent effectsComp = new WheelEffectsComponent();
                ref_.AddComponent(effectsComp);
            }
        }

        protected RaycastDriver LoadRaycastDriver(EventLoaderTask loader, String debugName, CarDescriptionComponent car, Controller inRaceController, bool isLocal, bool isCop, Color color)
        {
            RaycastDriver driver = loader.LoadRaycastDriver(car, inRaceController, debugName, isLocal, isCop, true, color);

            if (isLocal)
            {
                loader.GetNFSScene().SetPlayer(driver);
                m_LocalDriver = driver;
                InitWheelSmoke(driver.GetVehicleActor(), "/published/cars/effects/local_wheel_smoke.prefabs.sb");
            }
            else
            {
                InitWheelSmoke(driver.GetVehicleActor(), "/published/cars/effects/enemy_wheel_smoke.prefabs.sb");
            }

            PlayerCarController playerCarController = inRaceController as PlayerCarController;
            if (playerCarController != null)
            {
                loader.GetInputLayer().AddEventListener(playerCarController);
            }

            AddDriver(driver);
            driver.InitDebug(debugName, driver);
            loader.GetNFSScene().AddDriver(driver);
            SetAiPowerupChargeTimes(driver);

            bool enableLights = loader.GetNFSScene().GetEnvironmentVariant() != null && loader.GetNFSScene().GetEnvironmentVariant().AreRaycastCarLightsEnabled();

            LightsComponent lights = driver.GetVehicleActor().GetComponent<LightsComponent>(LightsComponent.Type());
            if (lights != null)
            {
                lights.EnableLights(enableLights);
            }

            return driver;
        }

        protected virtual void OnFrameUpdate(Timestep timestep)
        {
            RaceStateComponent state = GetCurrentState();

            if (state != null)
            {
                state.FrameUpdate(timestep);           
            }

            if (m_UpdateInRaceState == true && m_InRaceState != null)
            {
                m_InRaceState.FrameUpdate(timestep);
            }
        }

        protected virtual void OnFixedUpdate(Timestep timestep)
        {
            m_StateAdvanced = false;

            RaceStateComponent state = GetCurrentState();
            if (state != null)
            {
                state.FixedUpdate(timestep);                
            }

            if (m_UpdateInRaceState == true && m_InRaceState != null)
            {
                m_InRaceState.FixedUpdate(timestep);
            }

            if (m_StateAdvanced == true && GetCurrentState() != null)
            {
                GetCurrentState().FixedUpdate(timestep);
            }
        }

        protected virtual void OnIntroComplete()
        {
            base__OnIntroComplete();
        }

        protected void base__OnIntroComplete()
        {
            GetLocalDriver().GetSounds().SetVOQueueBlocked(false);
        }

        protected virtual void StartSounds()
        {
            base__StartSounds();
        }

        protected void base__StartSounds()
        {
            SoundManager.GetSoundManager().StartCategoryFade("sounds/in_game", SoundManager.FadeSpeed.Slow, 1.0f);
            GetLocalDriver().GetSounds().StartEngineSound();
        }

        protected virtual void OnOutroComplete()
        {
            base__OnOutroComplete();
        }

        protected void base__OnOutroComplete()
        {
            SoundManager.GetSoundManager().StartCategoryFade("sounds/in_game", SoundManager.FadeSpeed.Slow, 0.0f);
        }
        
        public string GetTimeOfDayStringID()
        {
            return m_RaceDescription.GetTimeOfDayStringID();
        }

        public void RespawnDriver(RaycastDriver driver, TrackSplinePointInfo splinePointInfo)
        {
            driver.SetCarPosition(splinePointInfo.GetPosition());
            driver.resetOrientation();
            GetNFSScene().GetCameraControllerManager().GetChaseCameraController().ResetToCarRotation();

            Application.GetApplication().GetRaceLayer().PlayWhiteFlash(1.0f);
        }

        public virtual EventResult GetEventResult(Driver driver)
        {
            for (int i = 0; i < m_Drivers.Count; i++)
            {
                if (m_Drivers[i] == driver)
                {
                    return m_Results[i];
                }
            }
            return null;
        }

        public virtual void SetEventResult(Driver driver, EventResult eventResult)
        {
            for (int i = 0; i < m_Drivers.Count; i++)
            {
                if (m_Drivers[i] == driver)
                {
                    m_Results[i] = eventResult;
                }
            }
        }

        public virtual void Reset()
        {
            m_HasReset = true;

            GetLocalDriver().GetSounds().SetVOQueueBlocked(true);
            GetLocalDriver().GetSounds().PurgeVOQueue();

            if (SoundManager.GetSoundManager().IsMusicPlaying() == false)
            {
                StartMusic();
            }

            //NOTE: do this before m_RaceEnded=false;
            m_NfsScene.GetTrackComponent().ResetTrackCollidables();

            m_RaceEnded = false;
            m_RaceCompleted = false;

            //Used mostly in multiplayer race reset
            m_DisplayCredits = false;
            m_CareerComplete = false;

            RaceStateComponent state = GetCurrentState();
            for (int i = 0; i < m_Results.Count; i++)
            {
                m_Results[i] = null;
            }

            OnReset();

            m_IntroState.Reset();
            m_InRaceState.Reset();

            m_NfsScene.GetPhysicsWorld().Reset();

            foreach (Driver driver in m_Drivers)
            {
                PowerUpManager pwrManager = driver.GetPowerUpManager();
                if (pwrManager != null)
                {
                    pwrManager.KillGraphicAfterDeactivatedAllPowerUps();
                    pwrManager.CancelAllPowerUps();
                }
                if (driver.GetIntroOutroController() != null)
                    driver.GetIntroOutroController().Reset();
                if (driver.GetInRaceController() != null)
                    driver.GetInRaceController().Reset();
                RaycastDriver rcDriver = driver as RaycastDriver;
                if (rcDriver != null)
                {
                    rcDriver.Reset();
                    rcDriver.SetEnabled(true);
                    if (rcDriver.GetInRaceController() != null)
                        rcDriver.GetInRaceController().SetActive(true);
                }
            }

            RaceStateChangedEvent raceStateChangedEvent = new RaceStateChangedEvent(state, GetCurrentState());
            Application.GetApplication().GetRaceLayer().OnEvent(raceStateChangedEvent);

            //Reset timeouts after multiplayer races
            HUDLayer hud = Application.GetApplication().GetRaceLayer().GetHUDLayer();

            if (hud != null)
            {
                hud.Reset();
            }

            ProgressionManager progression = Application.GetApplication().GetProgressionManager();

            sydaro.gamedata.CareerType.CareerType careerType = progression.GetSelectedCareer();
            m_BountyEarned = 0;
            m_BountyBeforeRace = (int)progression.GetCareerPoints(careerType);

            StartRace();
        }

        public virtual void StartRace()
        {
            m_RaceCompleted = false;
            OnStartRace();
        }

        protected Actor CreateCrossableLine(NFSScene nfsScene, String prefabName, TrackFixedPositionComponent position)
        {
            Actor line = InstancePrefabAtPosition(position, prefabName);
            nfsScene.ExtractM3GAnimators(line);

            Quat rotationForLight = Quat.rotation(-0.34903097f, new Vector3(1.0f, 0.0f, 0.0f));

            TrackSplinePointInfo splinePointInfo = position.GetSplinePointInfo();

            line.GetTransformComponent().SetLocalPosition(splinePointInfo.GetClosestPointOnSpline());

            Actor flare1 = line.FindChild("flare1");
            if (flare1 != null)
            {
                float position1 = splinePointInfo.GetRoadWidthMin();
                if (position1 < -0.0001f)
                {
                    flare1.GetTransformComponent().SetLocalPosition(new Vector3(0.0f, 0.0f, position1));
                }

                flare1.GetTransformComponent().SetLocalRotation(rotationForLight);
            }

            Actor flare2 = line.FindChild("flare2");
            if (flare2 != null)
            {
                float position2 = splinePointInfo.GetRoadWidthMax();
                if (position2 > 0.0001f)
                {
                    flare2.GetTransformComponent().SetLocalPosition(new Vector3(0.0f, 0.0f, position2));
                }

                flare2.GetTransformComponent().SetLocalRotation(rotationForLight);
            }

            return line;
        }

        protected TrackFixedPositionComponent GetPositionOfLine(String lineActorName, NFSScene nfsScene)
        {
            List<Actor> rootActors = nfsScene.GetScene().GetRootActors();
            for (int i = 0; i < rootActors.Count; i++)
            {
                if (rootActors[i].GetName() == lineActorName)
                {
                    return rootActors[i].GetComponent<TrackFixedPositionComponent>(TrackFixedPositionComponent.Type());
                }
            }

            return null;
        }

        public void CheckRaceEndConditions()
        {
            bool conditionsMet = false;

            if (IsHost())
            {
                // Base classes check for race complete conditions.
                conditionsMet = OnCheckRaceEndConditions();
            }
            else
            {
                // Check if results are received.
                if (null != GetEventResult(GetLocalDriver()))
                {
                    conditionsMet = true;
                }
            }

            if (conditionsMet == true)
            {
                CompleteRace();
            }
        }

        public virtual RaycastDriver GetRaycastDriver(Actor vehicleActor)
        {
            foreach (Driver driver in m_Drivers)
            {
                if (driver.GetVehicleActor() == vehicleActor)
                {
                    return driver as RaycastDriver;
                }
            }

            return null;
        }
        
        public virtual bool DriverGoingWrongWay(Driver driver)
        {
            return false;
        }

        public virtual float GetRacePlayingTime()
        {
            return m_InRaceState != null ? m_InRaceState.GetFixedTimeRunningSeconds() : 0.0f;
        }

        public bool IsInIntro()
        {
            return m_CurrentState == m_IntroState;
        }

        protected virtual Actor InstancePrefabAtPosition(TrackFixedPositionComponent position, String prefab)
        {
            cynovik.m3g.ObjectCache cache = Application.GetApplication().GetM3GCache();
            Actor groundEffect = SceneDeserializer.DeserializePrefab(prefab, "root", m_NfsScene.GetScene(), cache);

            TrackSplinePointInfo splinePointInfo = position.GetSplinePointInfo();

            groundEffect.GetTransformComponent().SetLocalPosition(splinePointInfo.GetPosition());

            float yaw = MathUtilities.GetYawAngleFromVector(splinePointInfo.GetNormal());
            groundEffect.GetTransformComponent().SetLocalRotation(Quat.rotationY(yaw));

            return groundEffect;
        }

        protected void SetupIntroToShowEventDescription()
        {
            TimedCallbackComponent delay = CreatePlaceholderState<TimedCallbackComponent>(m_IntroState.GetActorUnsafe());
            delay.SetOnCompleteCallback(ShowEventDescription);
            delay.SetTriggerTime(SYDARO.TrialMode == true ? 0.0f : 2.0f);
        }

        protected void ShowEventDescription()
        {
            TutorialHUD tutorialHud = Application.GetApplication().GetRaceLayer().GetHUDLayer().GetTutorialHUD();

            if (SYDARO.TrialMode)
            {
                sydaro.gamedata.CareerType.CareerType career = Application.GetApplication().GetProgressionManager().GetSelectedCareer();
                String gold = EventSelectLayoutLayer.GetStarRequirementsString(m_RaceDescription, career, sydaro.event_.Rating.Rating.BRONZE);
                String silver = EventSelectLayoutLayer.GetStarRequirementsString(m_RaceDescription, career, sydaro.event_.Rating.Rating.SILVER);
                String bronze = EventSelectLayoutLayer.GetStarRequirementsString(m_RaceDescription, career, sydaro.event_.Rating.Rating.GOLD);

                sydaro.event_.Rating.Rating rating = Application.GetApplication().GetProgressionManager().GetEventRating(m_RaceDescription.GetRaceID());
                String text1 = Format_.Format("{0} - {1}", LocaleUtilities.GetBountyString(m_RaceDescription.GetReward(sydaro.event_.Rating.Rating.BRONZE, rating)), gold);
                String text2 = Format_.Format("{0} - {1}", LocaleUtilities.GetBountyString(m_RaceDescription.GetReward(sydaro.event_.Rating.Rating.SILVER, rating)), silver);
                String text3 = Format_.Format("{0} - {1}", LocaleUtilities.GetBountyString(m_RaceDescription.GetReward(sydaro.event_.Rating.Rating.GOLD, rating)), bronze);

                tutorialHud.ShowFirstPlayableText(text1, text2, text3);
            }
            else
            {
                if (GetLocalDriver().IsCop() == true)
                {
                    tutorialHud.ShowTutorialText(m_CopEventDescription);
                }
                else
                {
                    tutorialHud.ShowTutorialText(m_RacerEventDescription);
                }
            }

            tutorialHud.HideAllTutorialAnimations();
        }

        protected void LoadPowerUps(RaycastDriver driver, bool nitroOnly)
        {
            if (driver != null)
            {
                PowerUpManager pm = driver.GetPowerUpManager();
                if (pm != null)
                {
                    int firstPowerUpIndex = 0;
                    int lastPowerUpIndex = 3;
                    if (driver.IsCop())
                    {
                        firstPowerUpIndex = 3;
                        lastPowerUpIndex = 6;

                        if (nitroOnly == true)
                        {
                            lastPowerUpIndex = 3;
                        }
                    }
                    else
                    {
                        if (nitroOnly == true)
                        {
                            firstPowerUpIndex = 3;
                        }
                    }

                    for (int i = firstPowerUpIndex; i <= lastPowerUpIndex; i++)
                    {
                        PowerUp pup = null;
                        float time = 0;
                        float cooltime = 0;
                        switch (i)
                        {
                            case 0:
                                pup = new OverdrivePowerUp();
                                time = Tweaks.GetOverdriveChargeupTime();
                                cooltime = Tweaks.GetOverdriveCooldownTime();
                                if (IsMultiplayer())
                                {
                                    time = Tweaks.GetOverdriveMultiplayerChargeupTime();
                                    cooltime = Tweaks.GetOverdriveMultiplayerCooldownTime();
                                }
                                break;
                            case 1:
                                pup = new OilSlickPowerUp();
                                time = Tweaks.GetOilSlickChargeupTime();
                                cooltime = Tweaks.GetOilSlickCooldownTime();
                                if (IsMultiplayer())
                                {
                                    time = Tweaks.GetOverdriveMultiplayerChargeupTime();
                                    cooltime = Tweaks.GetOverdriveMultiplayerCooldownTime();
                                }
                                break;
                            case 2:
                                pup = new JammerPowerUp();
                                time = Tweaks.GetJammerChargeupTime();
                                cooltime = Tweaks.GetJammerCooldownTime();
                                if (IsMultiplayer())
                                {
                                    time = Tweaks.GetJammerMultiplayerChargeupTime();
                                    cooltime = Tweaks.GetJammerMultiplayerCooldownTime();
                                }
                                break;
                            case 3:
                                pup = new NitroPowerUp(driver.IsCop() == false, driver.GetRaycastCarComponent().GetActorUnsafe().GetComponent<EngineComponent>(EngineComponent.Type()), driver.GetSounds());
                                break;
                            case 4:
                                pup = new RoadblockPowerUp();
                                time = Tweaks.GetRoadblockChargeupTime();
                                cooltime = Tweaks.GetRoadblockCooldownTime();
                                if (IsMultiplayer())
                                {
                                    time = Tweaks.GetRoadblockMultiplayerChargeupTime();
                                    cooltime = Tweaks.GetRoadblockMultiplayerCooldownTime();
                                }
                                break;
                            case 5:
                                pup = new SpikeStripPowerUp();
                                time = Tweaks.GetSpikeStripChargeupTime(); 
                                cooltime = Tweaks.GetSpikeStripCooldownTime();
                                if (IsMultiplayer())
                                {
                                    time = Tweaks.GetSpikeStripMultiplayerChargeupTime();
                                    cooltime = Tweaks.GetSpikeStripMultiplayerCooldownTime();
                                }
                                break;
                            case 6:
                                pup = new EMPPowerUp();
                                time = Tweaks.GetEMPChargeupTime();
                                cooltime = Tweaks.GetEMPCooldownTime();
                                if (IsMultiplayer())
                                {
                                    time = Tweaks.GetEMPMultiplayerChargeupTime();
                                    cooltime = Tweaks.GetEMPMultiplayerCooldownTime();
                                }
                                break;
                            default:
                                break;
                        }

                        if(m_RaceDescription.IsPowerUpEnabled((PowerUpID)i))
                        {
                            PowerUpState puState = new PowerUpState(pup, cooltime, time, time);
                            pm.AddPowerUp(puState);
                        }
                    }

                    if (IsMultiplayer() && driver != GetLocalDriver())
                    {
                        pm.EnableMultiplayer();
                    }
                }
            }
        }

        protected virtual void OnRaceEnded()
        {
            base__OnRaceEnded();
        }

        protected void base__OnRaceEnded()
        {
            GetLocalDriver().GetSounds().SetVOQueueBlocked(true);
            GetLocalDriver().GetSounds().PurgeVOQueue();

            sydaro.gamedata.ProgressionManager p = Application.GetApplication().GetProgressionManager();

            m_BountyEarnedByRating = 0;
            m_BountyEarnedByWinningMultiplayer = 0;
            m_BountyEarnedBySucceedingInQuickRace = 0;

            if (IsMultiplayer())
            {
                GetLocalDriver().PostEvent(new BaseEvent(1091));

                if (GetEventResult(GetLocalDriver()).GetResult() == EventResultType.EventResultType.RESULTTYPE_WIN)
                {
                    GetLocalDriver().PostEvent(new BaseEvent(1092));
                    m_BountyEarnedByWinningMultiplayer = Tweaks.GetMultiplayerWinBounty();
                }
            }
            else if (IsQuickRace() == true)
            {
                if (GetEventResult(GetLocalDriver()).GetResult() == EventResultType.EventResultType.RESULTTYPE_WIN)
                {
                    RatedEventResult r = GetEventResult(GetLocalDriver()) as RatedEventResult;
                    switch (r.GetRating())
                    {
                        case sydaro.event_.Rating.Rating.GOLD:
                            m_BountyEarnedBySucceedingInQuickRace = Tweaks.GetQuickRaceWinBounty1st();
                            break;

                        case sydaro.event_.Rating.Rating.SILVER:
                            m_BountyEarnedBySucceedingInQuickRace = Tweaks.GetQuickRaceWinBounty2nd();
                            break;

                        case sydaro.event_.Rating.Rating.BRONZE:
                            m_BountyEarnedBySucceedingInQuickRace = Tweaks.GetQuickRaceWinBounty3rd();
                            break;

                        default:
                            m_BountyEarnedBySucceedingInQuickRace = 0;
                            break;
                    }
                }
            }
            else
            {
                if (HasTutorialState() == false)
                {
                    // Drivers that finished the main race get rated.
                    RatedEventResult rating = GetEventResult(GetLocalDriver()) as RatedEventResult;
                    RaceDescriptionComponent raceDesc = GetRaceDescription();
                    sydaro.event_.Rating.Rating oldRating = p.GetEventRating(raceDesc.GetRaceID());
                    sydaro.event_.Rating.Rating newRating = rating.GetRating();
                    p.SetEventRating(raceDesc.GetRaceID(), newRating);
                    PostCompletionEvent(newRating);

                    m_BountyEarnedByRating = raceDesc.GetReward(newRating, oldRating);

                    int allStars = p.CalculateAllStars(Application.GetApplication().GetProgressionManager().GetSelectedCareer());
                    LiveProcessor.NewLeaderboardStars(allStars, Application.GetApplication().GetProgressionManager().GetSelectedCareer());

                    if (oldRating != sydaro.event_.Rating.Rating.GOLD && newRating == sydaro.event_.Rating.Rating.GOLD)
                    {
                        if (p.IsCareerComplete(sydaro.gamedata.CareerType.CareerType.CareerType_Cop) && p.IsCareerComplete(sydaro.gamedata.CareerType.CareerType.CareerType_Racer))
                        {
                            m_CareerComplete = true;
                        }
                    }

                    if (oldRating == sydaro.event_.Rating.Rating.UNRATED && newRating < oldRating)
                    {	// Bail if not on last race of tier - credits not required to finish the tier
                        TierDescriptionComponent tierDesc = raceDesc.GetParentTier();
                        if (tierDesc.GetRaceDescriptions()[tierDesc.GetRaceDescriptions().Count - 1].GetRaceID() == raceDesc.GetRaceID())
                        {	// Bail if not on last tier - credits require beating last race at last tier
                            CareerDescriptionComponent careerDesc = tierDesc.GetParentCareer();
                            if (careerDesc.GetTierDescriptions()[careerDesc.GetTierDescriptions().Count - 1].GetTierID() == tierDesc.GetTierID())
                            {
                                m_DisplayCredits = true;
                            }
                        }
                    }
                }
            }

            m_BountyEarnedFromActions = 0;

            DriverActionManager driverActions = Application.GetApplication().GetRaceLayer().GetDriverActionManager();
            driverActions.OnRaceEnded();
            m_BountyEarnedFromActions = driverActions.GetTotalDriverActionPoints();

            m_BountyEarned = m_BountyEarnedByRating + m_BountyEarnedBySucceedingInQuickRace + m_BountyEarnedByWinningMultiplayer + m_BountyEarnedFromActions;
            sydaro.gamedata.CareerType.CareerType careerType = Application.GetApplication().GetProgressionManager().GetSelectedCareer();
            if (IsMultiplayer() == true)
            {
                NFSMultiplayer mp = Application.GetApplication().GetNFSMultiplayer();
                careerType = mp.GetData().IsCop() == true ? sydaro.gamedata.CareerType.CareerType.CareerType_Cop : sydaro.gamedata.CareerType.CareerType.CareerType_Racer;
            }
            uint wallet = p.GetCareerPoints(careerType);
            uint newPoints = wallet + (uint)m_BountyEarned;

            p.SetCareerPoints(newPoints, careerType);

            uint newWallet = 0;

            do
            {
                newWallet = newPoints;

                p.UpdateProgression();

                if (SYDARO.TrialMode == false)
                {
                    Application.GetApplication().GetAchievements().UpdateProgression();
                    Application.GetApplication().GetAchievements().Commit();
                }

                p.UpdateProgression();

                if (SYDARO.TrialMode == false)
                {
                    Application.GetApplication().GetAchievements().UpdateProgression();
                    Application.GetApplication().GetAchievements().Commit();
                }

                newPoints = p.GetCareerPoints(careerType);
            }
            while (newPoints != newWallet);
            
            m_BountyEarned = (int)newPoints - m_BountyBeforeRace;

            m_BountyEarnedByOtherMeans = m_BountyEarned - m_BountyEarnedByWinningMultiplayer - m_BountyEarnedBySucceedingInQuickRace - m_BountyEarnedByRating - m_BountyEarnedFromActions;

            LiveProcessor.NewLeaderboardMoney(newPoints, careerType);

#if DEBUG
            Debug.Print(Debug.Channel.Papa, "IsMultiplayer : " + ((IsMultiplayer()) ? 1 : 0));
            Debug.Print(Debug.Channel.Papa, "                     ");
            Debug.Print(Debug.Channel.Papa, "Bounties recap");
            Debug.Print(Debug.Channel.Papa, "                     ");
            Debug.Print(Debug.Channel.Papa, " BountyEarnedByWinningMultiplayer      : " + m_BountyEarnedByWinningMultiplayer);
            Debug.Print(Debug.Channel.Papa, " BountyEarnedSucceedingInQuickRace     : " + m_BountyEarnedBySucceedingInQuickRace);
            Debug.Print(Debug.Channel.Papa, " BountyEarnedByRating                  : " + m_BountyEarnedByRating);
            Debug.Print(Debug.Channel.Papa, " BountyEarnedFromActions               : " + m_BountyEarnedFromActions);
            Debug.Print(Debug.Channel.Papa, " BountyEarnedByOtherMeans              : " + m_BountyEarnedByOtherMeans);
            Debug.Print(Debug.Channel.Papa, "                     ");
            Debug.Print(Debug.Channel.Papa, "                     ");
#endif

            Application.GetApplication().GetSaveGame().Save();
        }

        protected void SetAiPowerupChargeTimes(RaycastDriver driver)
        {
            AICarController aiCarController = driver.GetInRaceController() as AICarController;
            if (aiCarController != null)
            {
                PowerUpManager pwrups = driver.GetPowerUpManager(); ;
                OpponentsComponent.OpponentDescription opponentDesc = aiCarController.GetOpponentDescription();
                if (pwrups.IsPowerUpAvailable(PowerUpID.Overdrive))
                {
                    pwrups.GetPowerUpState(PowerUpID.Overdrive).SetChargeTimes(opponentDesc.m_OverDriveMinTime, opponentDesc.m_OverDriveMaxTime);
                }
                if (pwrups.IsPowerUpAvailable(PowerUpID.OilSlick))
                {
                    pwrups.GetPowerUpState(PowerUpID.OilSlick).SetChargeTimes(opponentDesc.m_OilSlickMinTime, opponentDesc.m_OilSlickMaxTime);
                }
                if (pwrups.IsPowerUpAvailable(PowerUpID.Jammer))
                {
                    pwrups.GetPowerUpState(PowerUpID.Jammer).SetChargeTimes(opponentDesc.m_JammerMinTime, opponentDesc.m_JammerMaxTime);
                }
                if (pwrups.IsPowerUpAvailable(PowerUpID.Roadblock))
                {
                    pwrups.GetPowerUpState(PowerUpID.Roadblock).SetChargeTimes(opponentDesc.m_RoadBlockMinTime, opponentDesc.m_RoadBlockMaxTime);
                }
                if (pwrups.IsPowerUpAvailable(PowerUpID.SpikeStrip))
                {
                    pwrups.GetPowerUpState(PowerUpID.SpikeStrip).SetChargeTimes(opponentDesc.m_SpikeStripMinTime, opponentDesc.m_SpikeStripMaxTime);
                }
                if (pwrups.IsPowerUpAvailable(PowerUpID.EMP))
                {
                    pwrups.GetPowerUpState(PowerUpID.EMP).SetChargeTimes(opponentDesc.m_EmpMinTime, opponentDesc.m_EmpMaxTime);
                    EMPPowerUp emp = pwrups.GetPowerUpUnsafe(PowerUpID.EMP) as EMPPowerUp;
                    emp.SetLockOnRange(Tweaks.GetEMPAILockOnRange());
                }
            }
        }

        public bool ShouldDrawHUDMessagesInOutro()
        {
            if (GetCurrentState() != null)
            {
                if (GetCurrentState().GetType().IsOfType(CinematicStateComponent.Type()) == true)
                {
                    if (GetCurrentState().IsSpeedTrapOutroCinematic() == true)
                        return true;
                }
            }
            return false;
        }
    }
}
