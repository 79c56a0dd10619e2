/*
 * Runs a chase event in which a racer drives from a start line to a finish line while a cop car
 * pursues it. The event moves through intro, optional tutorial, in-race, cinematic, outro and
 * result states; each change is queued with SetNextState and entered with AdvanceState. LoadData
 * builds the states, falling back to placeholders where needed. Initialize then settles the
 * direction of travel, loads both cars and wires each state's completion callback. During the
 * race, InRaceCallback runs a catch countdown while the cop is near and the racer is slow, and
 * tests the racer's main-path distances against the start and finish lines. The race ends on a
 * forward finish crossing, zero racer health, an expired catch countdown, or the race timer
 * reaching zero while the countdown timer is off; OnRaceEnded then picks the outro.
 */
using System;

namespace sydaro.event_
{
    public class HotPursuitComponent : InterceptorBaseComponent
    {
        public HotPursuitComponent()
        {
            // The countdown timer is created here and set to reverse at the end of the
            // constructor. GoToInRaceState and GoToTutorialState later load it with the win-timer
            // tweak, and OnRaceEnded zeroes and disables it.
            m_CountDownTimer = new TimerComponent();
            // Seeded from the catch-time tweak. GoToInRaceState, OnReset and every frame where the
            // catch condition fails restore this same value, and OnCheckRaceEndConditions ends the
            // race once it reaches zero.
            m_RacerCaughtCountdownTimeSecs = sydaro.debug.Tweaks.GetInterceptorCatchRacerCatchTimeSeconds();
            m_Racer = null;
            m_Cop = null;
            m_CopHealth = null;
            m_RacerHealth = null;
            m_RacerEscapedOutroState = null;
            m_CopLostRacerOutroState = null;
            m_CopCaughtRacerOutroState = null;
            m_RacerCrashOutroState = null;
            m_CopCrashOutroState = null;

            // These tracking values match what OnReset restores, so a new component and a reset
            // one start the line-crossing logic the same way: first frame pending, and the start
            // line treated as already crossed.
            m_FirstFrame = 1;
            m_StartMainPathDistance = 0.0f;
            m_EndMainPathDistance = 0.0f;
            m_MainPathTotalSize = 0.0f;
            m_HasRacerCrossedStartLine = true;
            m_RacerPreviousMainPathDistance = 0.0f;
            m_RacerCurrentMainPathDistance = 0.0f;
            m_Reversed = false;
            m_CountDownTimer.Reverse(true);
        }

        /// <summary>
        /// Returns the shared static type descriptor declared at the foot of the class, which links
        /// this component to its parent type and to the Create and Deserialize callbacks.
        /// </summary>
        public static cynovik.componentsold.ComponentType Type()
        {
            return result;
        }

        public override cynovik.componentsold.ComponentType GetType()
        {
            return Type();
        }

        /// <summary>
        /// Factory registered in the type descriptor; it only builds an empty component, and its
        /// state is filled later by Deserialize and Initialize.
        /// </summary>
        public static cynovik.componentsold.Component Create()
        {
            return new HotPursuitComponent();
        }

        /// <summary>
        /// Builds every race state the event can enter, in the numbered order of the comments
        /// below. Each cinematic is first looked up in the serialized data by key, and a
        /// placeholder is made when the lookup yields null. As a result, every state field that
        /// Initialize, OnReset and OnRaceEnded use later is non-null. When the tutorial is skipped,
        /// m_TutorialState stays null, and the rest of the class tests that null to choose the
        /// non-tutorial path.
        /// </summary>
        public void LoadData(cynovik.serialization.Object object_, cynovik.componentsold.ISceneLookup sceneDeserializer)
        {
            // Tutorial states are built only when the application's tutorial option is on and the
            // event is not multiplayer.
            bool tutorial = (cynovik.app.Application.GetApplication().GetOptions().playTutorial && !IsMultiplayer());

            //01 - Intro
            sydaro.event_.state.CinematicStateComponent initCinState = GetRaceStateFromDatabase<sydaro.event_.state.CinematicStateComponent>(object_.GetObject("IntroState"), sceneDeserializer, sydaro.event_.state.CinematicStateComponent.Type());

            //needs a default intro as another state is expecting it to be able to delete one when it loads
            if (initCinState == null)
            {
                initCinState = CreatePlaceholderState<sydaro.event_.state.CinematicStateComponent>();
                initCinState.SetTarget(sydaro.event_.state.CinematicTarget.TARGET_START);
            }

            // A timed callback with trigger time zero, attached to the intro's actor, starts the
            // racer and cop sounds as soon as the intro runs.
            sydaro.event_.state.TimedCallbackComponent racerStartSoundTimedCallbackComponent = CreatePlaceholderState<sydaro.event_.state.TimedCallbackComponent>(initCinState.GetActorUnsafe());
            racerStartSoundTimedCallbackComponent.SetOnCompleteCallback(StartSounds);
            racerStartSoundTimedCallbackComponent.SetTriggerTime(0.0f);

            SetIntroState(initCinState);
            SetupIntroToShowEventDescription();

            if (tutorial)
            {
                //00 - Tutorial intro
                m_TutorialIntroState = GetRaceStateFromDatabase<sydaro.event_.state.CinematicStateComponent>(object_.GetObject("TutorialIntroState"), sceneDeserializer, sydaro.event_.state.CinematicStateComponent.Type());

                //02 - Tutorial
                SetTutorialState(CreatePlaceholderState<sydaro.event_.state.TutorialStateComponent>(null, new sydaro.event_.state.TutorialStateComponent()));

                //03 - Tutorial Outro
                m_TutorialOutroState = CreatePlaceholderState<sydaro.event_.state.CinematicStateComponent>();
                // The tutorial outro gets a spawn-opponent cinematic component on its actor. A
                // callback 3.25 seconds into that outro starts the cop's intro voice line, while
                // the tutorial intro's own callback starts sounds without that line.
                sydaro.event_.state.SpawnOpponentCinematicComponent tutorialSCC = new sydaro.event_.state.SpawnOpponentCinematicComponent();
                m_TutorialOutroState.GetActorUnsafe().AddComponent(tutorialSCC);

                sydaro.event_.state.TimedCallbackComponent racerStartSoundTutIntroTimedCallbackComponent =
                    CreatePlaceholderState<sydaro.event_.state.TimedCallbackComponent>(m_TutorialIntroState.GetActorUnsafe());
                racerStartSoundTutIntroTimedCallbackComponent.SetOnCompleteCallback(StartSoundsNoCopSounds);
                racerStartSoundTutIntroTimedCallbackComponent.SetTriggerTime(0.0f);

                sydaro.event_.state.TimedCallbackComponent copStartSoundTutorialTimedCallbackComponent =
                    CreatePlaceholderState<sydaro.event_.state.TimedCallbackComponent>(m_TutorialOutroState.GetActorUnsafe());
                copStartSoundTutorialTimedCallbackComponent.SetOnCompleteCallback(StartCopSounds);
                copStartSoundTutorialTimedCallbackComponent.SetTriggerTime(3.25f);
            }

            //04 - In Race
            sydaro.event_.state.InRaceStateComponent inRaceState = CreatePlaceholderState<sydaro.event_.state.InRaceStateComponent>();
            // The in-race state applies no driver state modifier and default traffic; the
            // per-frame logic lives in InRaceCallback, which Initialize wires to this state.
            inRaceState.SetNPCState(RaceComponent.DriverStateMod.DRIVER_STATE_NONE);
            inRaceState.SetTrafficState(RaceComponent.TrafficState.TRAFFIC_DEFAULT);
            SetInRaceState(inRaceState);

            //05 - Catch Outro
            m_RacerEscapedOutroState = GetRaceStateFromDatabase<sydaro.event_.state.CinematicStateComponent>(object_.GetObject("RacerEscapeOutroState"), sceneDeserializer, sydaro.event_.state.CinematicStateComponent.Type());
            m_CopLostRacerOutroState = GetRaceStateFromDatabase<sydaro.event_.state.CinematicStateComponent>(object_.GetObject("CopLostRacerOutroState"), sceneDeserializer, sydaro.event_.state.CinematicStateComponent.Type());
            m_CopCaughtRacerOutroState = GetRaceStateFromDatabase<sydaro.event_.state.CinematicStateComponent>(object_.GetObject("CopCaughtRacerOutroState"), sceneDeserializer, sydaro.event_.state.CinematicStateComponent.Type());
            //needs a default intro as another state is expecting it to be able to delete one when it loads
            if (m_RacerEscapedOutroState == null)
            {
                m_RacerEscapedOutroState = CreatePlaceholderState<sydaro.event_.state.CinematicStateComponent>();
                CreatePlaceholderState<sydaro.event_.state.AnimatedCutsceneComponent>(m_RacerEscapedOutroState.GetActorUnsafe());
                m_RacerEscapedOutroState.SetTarget(sydaro.event_.state.CinematicTarget.TARGET_RACER);
            }
            if (m_CopLostRacerOutroState == null)
            {
                m_CopLostRacerOutroState = CreatePlaceholderState<sydaro.event_.state.CinematicStateComponent>();
                CreatePlaceholderState<sydaro.event_.state.AnimatedCutsceneComponent>(m_CopLostRacerOutroState.GetActorUnsafe());
                m_CopLostRacerOutroState.SetTarget(sydaro.event_.state.CinematicTarget.TARGET_COP);
            }
            if (m_CopCaughtRacerOutroState == null)
            {
                m_CopCaughtRacerOutroState = CreatePlaceholderState<sydaro.event_.state.CinematicStateComponent>();
                CreatePlaceholderState<sydaro.event_.state.AnimatedCutsceneComponent>(m_CopCaughtRacerOutroState.GetActorUnsafe());
                m_CopCaughtRacerOutroState.SetTarget(sydaro.event_.state.CinematicTarget.TARGET_RACER);
            }
            // Whichever caught-racer outro ends up in the field, loaded or placeholder, gets a
            // callback that plays the blue flash 0.35 seconds in.
            sydaro.event_.state.TimedCallbackComponent copCaughtRacerVOTimedCallbackComponent = CreatePlaceholderState<sydaro.event_.state.TimedCallbackComponent>(m_CopCaughtRacerOutroState.GetActorUnsafe());
            copCaughtRacerVOTimedCallbackComponent.SetOnCompleteCallback(PlayBlueFlash);
            copCaughtRacerVOTimedCallbackComponent.SetTriggerTime(0.35f);

            //06 - Crash Outro
            m_RacerCrashOutroState = GetRaceStateFromDatabase<sydaro.event_.state.CinematicStateComponent>(object_.GetObject("RacerCrashOutroState"), sceneDeserializer, sydaro.event_.state.CinematicStateComponent.Type());
            m_CopCrashOutroState = GetRaceStateFromDatabase<sydaro.event_.state.CinematicStateComponent>(object_.GetObject("CopCrashOutroState"), sceneDeserializer, sydaro.event_.state.CinematicStateComponent.Type());
            if (m_RacerCrashOutroState == null)
            {
                m_RacerCrashOutroState = CreatePlaceholderState<sydaro.event_.state.CinematicStateComponent>();
                m_RacerCrashOutroState.SetTarget(sydaro.event_.state.CinematicTarget.TARGET_RACER);
            }
            if (m_CopCrashOutroState == null)
            {
                m_CopCrashOutroState = CreatePlaceholderState<sydaro.event_.state.CinematicStateComponent>();
                m_CopCrashOutroState.SetTarget(sydaro.event_.state.CinematicTarget.TARGET_COP);
            }

            //07 - Cop Spawn
            m_SpawnOpponentState = CreatePlaceholderState<sydaro.event_.state.CinematicStateComponent>();
            sydaro.event_.state.SpawnCrackdownOpponentCinematicComponent spawnCopCinematic = new sydaro.event_.state.SpawnCrackdownOpponentCinematicComponent();
            m_SpawnOpponentState.GetActorUnsafe().AddComponent(spawnCopCinematic);

            sydaro.event_.state.TimedCallbackComponent copSpawnVOTimedCallbackComponent = CreatePlaceholderState<sydaro.event_.state.TimedCallbackComponent>(m_SpawnOpponentState.GetActorUnsafe());
            copSpawnVOTimedCallbackComponent.SetOnCompleteCallback(PlaySpawnOpponentVO);
            copSpawnVOTimedCallbackComponent.SetTriggerTime(0.4f);

            //08 - Result Outro
            m_ResultState = CreatePlaceholderState<sydaro.event_.state.ResultStateComponent>();
        }

        /// <summary>
        /// Deserialization callback. The base race data is read first, then LoadData builds this
        /// event's states from the same object; the cast expects the component to be one made by
        /// Create.
        /// </summary>
        public static void Deserialize(cynovik.componentsold.Component component, cynovik.serialization.Object object_,
            cynovik.componentsold.SceneDeserializer sceneDeserializer)
        {
            RaceComponent.Deserialize(component, object_, sceneDeserializer);
            HotPursuitComponent hotPursuit = component as HotPursuitComponent;
            hotPursuit.LoadData(object_, sceneDeserializer);
        }

        public virtual sydaro.car.RaycastDriver GetRacer()
        {
            return m_Racer;
        }

        public override sydaro.car.RaycastDriver GetCop()
        {
            return m_Cop;
        }

        public sydaro.car.HealthComponent GetCopHealthComponent()
        {
            return m_CopHealth;
        }

        public sydaro.car.HealthComponent GetRacerHealthComponent()
        {
            return m_RacerHealth;
        }

        public TimerComponent GetCountDownTimer()
        {
            return m_CountDownTimer;
        }

        public override bool IsInTutorial()
        {
            return (GetCurrentState() == GetTutorialState());
        }

        public override bool HasTutorialState()
        {
            return (GetTutorialState() != null);
        }

        public sydaro.track.TrackFixedPositionComponent GetFinishLine()
        {
            return m_FinishLine;
        }

        private void SetTutorialState(sydaro.event_.state.TutorialStateComponent state)
        {
            m_TutorialState = state;
        }

        private sydaro.event_.state.TutorialStateComponent GetTutorialState()
        {
            return m_TutorialState;
        }

        /// <summary>
        /// Points a cinematic at the current racer and cop, at the track, and at a start-line
        /// marker 5 meters past the start's main-path distance. The sign of that offset flips when
        /// m_Reversed is set, so the marker follows the chosen direction of travel. Because it
        /// reads m_Racer, m_Cop and m_StartLine, it can only run after InitialiseDrivers and
        /// InitialiseStartFinishLine.
        /// </summary>
        private void SetupCinematicLocators(sydaro.event_.state.CinematicStateComponent state)
        {
            state.SetRacer(m_Racer);
            state.SetCop(m_Cop);

            const float kAngelOfSJunctionMeters = 5.0f;
            float distance = kAngelOfSJunctionMeters;
            if (m_Reversed)
            {
                distance = -distance;
            }

            state.SetStartLinePosition(new sydaro.track.TrackFixedPositionComponent(m_StartLine.GetPathComponent(),
                m_StartMainPathDistance + distance, 0.0f));
            state.SetTrackComponent(m_NfsScene.GetTrackComponent());
        }

        /// <summary>
        /// Completion callback of the cop crash cinematic. The spawner is notified first, then
        /// control returns to the in-race state and the local driver's in-race controller. After
        /// that, the racer's nitro is fully recharged, a cop takedown event is raised on the
        /// racer's vehicle, and traffic is switched off.
        /// </summary>
        private void OnCopCrashCinematicComplete()
        {
            if (m_CopSpawner != null)
            {
                m_CopSpawner.OnEndCopCrashCinematic();
            }
            OnInRaceCinematicComplete();

            //reset nitro
            m_Racer.GetPowerUpManager().SetNitroFullyCharged();

            m_Racer.GetVehicleActor().GetComponent<general.components.EventsComponent>(general.components.EventsComponent.Type())
                .OnEvent(new HotPursuitCopTakedownEvent());
            DisableTraffic();
        }

        //Called once the track descriptor has loaded the event
        public override void Initialize(sydaro.event_.EventLoaderTask loader)
        {
            base.Initialize(loader);
            // The description may be absent, in which case m_Reversed defaults to false; the start
            // and finish comparison below may still change it either way.
            m_Description = loader.GetRaceDescription().GetActorUnsafe().GetComponent<sydaro.event_.description.HotPursuitDescriptionComponent>(
                sydaro.event_.description.HotPursuitDescriptionComponent.Type());
            if (m_Description != null)
            {
                m_Reversed = m_Description.GetTrackReversed();
            }
            else
            {
                m_Reversed = false;
            }

            //start and finish distances are needed to decide the direction of travel
            sydaro.track.TrackFixedPositionComponent startLinePos = GetPositionOfLine(loader.GetRaceDescription().GetActorUnsafe().GetComponent<sydaro.event_.description.StartLineNameComponent>(sydaro.event_.description.StartLineNameComponent.Type()).GetName(), loader.GetNFSScene());
            sydaro.track.TrackFixedPositionComponent finishLinePos = GetPositionOfLine(loader.GetRaceDescription().GetActorUnsafe().GetComponent<sydaro.event_.description.FinishLineNameComponent>(sydaro.event_.description.FinishLineNameComponent.Type()).GetName(), loader.GetNFSScene());
            m_StartMainPathDistance = startLinePos.GetPathComponent().MapCurrentPathToMainPath(startLinePos.GetDistance());
            m_EndMainPathDistance = finishLinePos.GetPathComponent().MapCurrentPathToMainPath(finishLinePos.GetDistance());
            m_MainPathTotalSize = finishLinePos.GetPathComponent().GetMainPath().GetEndDistance();

            //reverse track
            if (m_StartMainPathDistance != m_EndMainPathDistance)
            {
                if (m_EndMainPathDistance > m_StartMainPathDistance)
                {
                    if (m_NfsScene.GetTrackComponent().GetLooped())
                    {
                        float distanceA = m_EndMainPathDistance - m_StartMainPathDistance;
                        float distanceB = m_MainPathTotalSize - m_EndMainPathDistance + m_StartMainPathDistance;
                        if (distanceB < distanceA)
                        {
                            m_Reversed = !m_Reversed;
                        }
                    }
                    else
                    {
                        //track is not looped so we should run it forwards if we are beyond the end of the track
                        m_Reversed = false;
                    }
                }
                else if (m_NfsScene.GetTrackComponent().GetLooped())
                {
                    //flip the direction of travel if the path will run shorter in the other direction.
                    float distanceA = m_StartMainPathDistance - m_EndMainPathDistance;
                    float distanceB = m_MainPathTotalSize - m_StartMainPathDistance + m_EndMainPathDistance;
                    if (distanceA < distanceB)
                    {
                        m_Reversed = !m_Reversed;
                    }
                }
                else
                {
                    //track is not looped so we should run it backwards
                    m_Reversed = true;
                }
            }

            // The race timer's starting seconds come from the description's initial time;
            // GoToInRaceState loads them into the reversed race timer.
            m_MaximumTime = m_Description.GetInitialTime();

            // Drivers are created only after m_Reversed is settled, because the cop spawner built
            // in InitialiseDrivers receives that direction.
            InitialiseDrivers(loader);

            // A chopper is loaded only outside multiplayer and only when the description asks for
            // one. It is given a target driver only when no tutorial state exists.
            if (m_Description.HasChopper() && !IsMultiplayer())
            {
                LoadChopper(loader);
                GetChopperComponent().SetCopDriver(m_Cop);
                if (GetTutorialState() == null)
                {
                    GetChopperComponent().SetTargetDriver(m_Racer);
                }

                GetChopperComponent().ResetChopper();
            }

            // The first state is the tutorial intro when a tutorial was built. Otherwise it is the
            // normal intro, with the local driver switched to its intro and outro controller for
            // the cinematic.
            if (GetTutorialState() != null)
            {
                SetNextState(m_TutorialIntroState);
            }
            else
            {
                SetNextState(GetIntroState());
                //set the intro stuff for the cop
                GetLocalDriver().SetController(GetLocalDriver().GetIntroOutroController());
            }

            // Start and finish lines are set up after the drivers because the start positions are
            // built for m_Racer and m_Cop.
            InitialiseStartFinishLine(loader);

            //ensure this is inline so we can set trigger regions after having initialized them
            base__Initialize(loader);

            // The finish-line mesh, the takedown action and the cinematic locators all need the
            // lines and drivers set up above.
            CreateFinishLineMesh(loader);
            InitialiseCopTakedownAction(loader);
            SetupCinematicLocators(GetIntroState());
            SetupCinematicLocators(m_RacerEscapedOutroState);
            SetupCinematicLocators(m_CopLostRacerOutroState);
            SetupCinematicLocators(m_CopCaughtRacerOutroState);
            SetupCinematicLocators(m_RacerCrashOutroState);
            SetupCinematicLocators(m_CopCrashOutroState);

            // In the tutorial intro only one of the two drivers stays set: the cop slot is cleared
            // when the opponent is a cop, and the racer slot otherwise.
            if (m_TutorialIntroState != null && m_TutorialOutroState != null)
            {
                SetupCinematicLocators(m_TutorialIntroState);
                SetupCinematicLocators(m_TutorialOutroState);
                if (GetOpponent().IsCop())
                {
                    m_TutorialIntroState.SetCop(null);
                }
                else
                {
                    m_TutorialIntroState.SetRacer(null);
                }
            }

            //set the race state callbacks
            GetIntroState().SetOnCompleteCallback(OnIntroComplete);
            if (GetTutorialState() != null)
            {
                m_TutorialIntroState.SetOnCompleteCallback(OnIntroComplete);
                GetTutorialState().SetOnCompleteCallback(OnTutorialComplete);
                m_TutorialOutroState.SetOnCompleteCallback(OnTutorialOutroComplete);
            }

            // Both intros finish through OnIntroComplete, which checks for the tutorial itself.
            // The four catch and racer crash outros share OnOutroComplete, while the cop crash
            // outro resumes the race instead of ending it.
            m_RacerEscapedOutroState.SetOnCompleteCallback(OnOutroComplete); //cop lost
            m_CopLostRacerOutroState.SetOnCompleteCallback(OnOutroComplete); //cop lost
            m_CopCaughtRacerOutroState.SetOnCompleteCallback(OnOutroComplete); //cop won
            m_RacerCrashOutroState.SetOnCompleteCallback(OnOutroComplete); //cop won
            m_CopCrashOutroState.SetOnCompleteCallback(OnCopCrashCinematicComplete); //cop crash
            m_SpawnOpponentState.SetOnCompleteCallback(OnSpawnOpponentCinematicComplete); //cop spawn
            m_ResultState.SetOnCompleteCallback(OnResultStateComplete); //gameover
            GetInRaceState().SetOnFixedUpdateCallback(InRaceCallback);
            // Arms the first-frame guard in InRaceCallback, so the first on-track sample
            // initializes the racer's distances instead of testing for a crossing.
            m_FirstFrame = 1;
        }

        /// <summary>
        /// Enters the chase. The race timer is enabled and reversed to count down from
        /// m_MaximumTime, the countdown timer gets the win-timer tweak, and the catch countdown is
        /// refilled. SetNextState only queues the state; AdvanceState makes it current.
        /// </summary>
        private void GoToInRaceState()
        {
            m_Racer.SetEnableSFX(true);
            SetNextState(GetInRaceState());
            GetRaceTimer().Enable();
            GetRaceTimer().Reverse(true);
            GetRaceTimer().SetSeconds(m_MaximumTime);
            m_CountDownTimer.SetSeconds(sydaro.debug.Tweaks.GetInterceptorWinTimer());
            m_RacerCaughtCountdownTimeSecs = sydaro.debug.Tweaks.GetInterceptorCatchRacerCatchTimeSeconds();
            AdvanceState();
        }

        /// <summary>
        /// Enters the tutorial: local driver sounds on, opponent sounds off, and the countdown
        /// loaded. After the state change, the local driver takes its in-race controller when one
        /// exists. Unlike GoToInRaceState, this leaves the race timer untouched.
        /// </summary>
        private void GoToTutorialState()
        {
            GetLocalDriver().SetEnableSFX(true);
            GetOpponent().SetEnableSFX(false);

            SetNextState(GetTutorialState());
            m_CountDownTimer.SetSeconds(sydaro.debug.Tweaks.GetInterceptorWinTimer());
            AdvanceState();
            if (GetLocalDriver().GetInRaceController() != null)
            {
                //set the cop to want to race
                GetLocalDriver().SetController(GetLocalDriver().GetInRaceController());
            }
        }

        /// <summary>
        /// Shared completion callback for the normal and tutorial intros. Without a tutorial the
        /// race starts, and the cop, which OnStartRace disabled, is enabled only now that the
        /// cinematic is over.
        /// </summary>
        protected override void OnIntroComplete()
        {
            base__OnIntroComplete();

            if (GetTutorialState() != null)
            {
                GoToTutorialState();
            }
            else
            {
                GoToInRaceState();

                //only enable the cop after the cinematic has played
                if (m_CopSpawner != null)
                {
                    m_CopSpawner.EnableCop();
                }
            }
        }

        /// <summary>
        /// Tutorial end: a tutorial-complete game event is posted to the player, achievements are
        /// committed, and CompleteRace ends the event.
        /// </summary>
        protected virtual void OnTutorialComplete()
        {
            m_NfsScene.GetPlayer().PostEvent(new cynovik.BaseEvent((int)sydaro.GameEvent.GameEvent.HOT_PURSUIT_TUTORIAL_COMPLETE));
            cynovik.app.Application.GetApplication().GetAchievements().Commit();
            CompleteRace();
        }

        protected virtual void OnTutorialOutroComplete()
        {
            AdvanceState();
        }

        /// <summary>
        /// Completion of any catch outro or racer crash outro. The cop brakes, the voice line
        /// picked in OnRaceEnded plays, and the state advances to the result state that OnRaceEnded
        /// queued.
        /// </summary>
        protected override void OnOutroComplete()
        {
            base__OnOutroComplete();
            m_Cop.GetController().ApplyBrake();
            new sydaro.sound.Sound(m_OutroVO, new bullet.btVector3(0.0f, 0.0f, 0.0f), true);
            AdvanceState();
        }

        /// <summary>
        /// Stops the siren and the local engine before the base completion, then advances past the
        /// result state.
        /// </summary>
        protected override void OnResultStateComplete()
        {
            m_Cop.GetSounds().StopSirenSound();
            GetLocalDriver().GetSounds().StopEngineSound();
            base__OnResultStateComplete();
            AdvanceState();
        }

        /// <summary>
        /// Records entry into the result state; the flag is cleared in OnStartRace and read by
        /// ChopperShouldLeavePatrol.
        /// </summary>
        protected override void OnStateChanged()
        {
            if (GetCurrentState() == m_ResultState)
            {
                m_InResultsState = true;
            }
        }

        /// <summary>
        /// Chooses and starts the ending. Counting stops and both drivers go silent. With a
        /// tutorial, the next state is the tutorial outro; otherwise it depends on the cop's
        /// result. A cop success leads to the racer crash outro if the racer's health is at or
        /// below zero, or else to the caught outro with a coloured flash. Any other cop result
        /// leads to the escape outro.
        /// </summary>
        protected override void OnRaceEnded()
        {
            base__OnRaceEnded();
            m_CountDownTimer.SetSeconds(0.0f);
            m_CountDownTimer.Disable();
            m_Cop.SetEnableSFX(false);
            m_Racer.SetEnableSFX(false);
            GetLocalDriver().GetSounds().StopOverdriveSound();
            if (HasTutorialState())
            {
                SetNextState(m_TutorialOutroState);
            }
            else if (GetEventResult(m_Cop).GetResult() == sydaro.event_.EventResultType.EventResultType.SUCCESS)
            {
                m_OutroVO = "vo/outro/cop_win";
                m_Racer.SetEnableSFX(true);

                if (m_RacerHealth.GetHealth() <= 0)
                {
                    SetNextState(m_RacerCrashOutroState);
                }
                else
                {
                    SetNextState(m_CopCaughtRacerOutroState);

                    cynovik.app.Application.GetApplication().GetRaceLayer().PlayColouredFlash(1.2f, 255, 0, 0, 205);
                }

                m_Cop.GetVehicleActor().GetComponent<general.components.EventsComponent>(general.components.EventsComponent.Type())
                    .OnEvent(new HotPursuitTakedownEvent());
            }
            else
            {
                SetNextState(m_RacerEscapedOutroState);
                m_OutroVO = "vo/outro/cop_lose";
            }

            // Power-ups are cancelled before the cinematic. The crash outros keep road-block
            // power-ups, while every other path cancels all of them.
            if (GetNextState() == m_RacerCrashOutroState || GetNextState() == m_CopCrashOutroState)
            {
                foreach (sydaro.car.Driver driver in GetDrivers())
                {
                    sydaro.powerups.PowerUpManager powerUpManager = driver.GetPowerUpManager();
                    if (powerUpManager != null)
                    {
                        powerUpManager.KeepGraphicAfterDeactivatedAllPowerUps();
                        //the cinematic camera muddies up render targets, meaning any snapshot made after the cinematic will not be visible on-screen
                        powerUpManager.CancelNonRoadBlockPowerUps();
                    }
                }
            }
            else
            {
                foreach (sydaro.car.Driver driver in GetDrivers())
                {
                    sydaro.powerups.PowerUpManager powerUpManager = driver.GetPowerUpManager();
                    if (powerUpManager != null)
                    {
                        powerUpManager.KeepGraphicAfterDeactivatedAllPowerUps();
                        //the cinematic camera muddies up render targets, meaning any snapshot made after the cinematic will not be visible on-screen
                        powerUpManager.CancelAllPowerUps();
                    }
                }
            }

            // If no outro was chosen, the result state is entered at once. Otherwise the outro is
            // entered first and the result state is queued, so the outro's completion callback
            // advances into it.
            if (GetNextState() == null)
            {
                SetNextState(m_ResultState);
                AdvanceState();
            }
            else
            {
                AdvanceState();
                SetNextState(m_ResultState);
            }

            // Nitro is disabled on both cars' engines last, after the state change.
            m_Racer.GetRaycastCarComponent().GetActorUnsafe().GetComponent<sydaro.car.EngineComponent>(
                sydaro.car.EngineComponent.Type()).DisableNitro();
            m_Cop.GetRaycastCarComponent().GetActorUnsafe().GetComponent<sydaro.car.EngineComponent>(
                sydaro.car.EngineComponent.Type()).DisableNitro();
        }

        /// <summary>
        /// The result passed in is the local driver's outcome, and the opponent always gets the
        /// opposite. The ranking goes to whichever side succeeds and the losing side is UNRATED.
        /// For example, SUCCESS with GOLD gives the local driver SUCCESS and GOLD, and the opponent
        /// FAILURE and UNRATED.
        /// </summary>
        public virtual void SetResults(sydaro.event_.EventResultType.EventResultType result, sydaro.event_.Rating.Rating ranking)
        {
            if (result == sydaro.event_.EventResultType.EventResultType.SUCCESS)
            {
                SetEventResult(GetOpponent(), new RatedEventResult(sydaro.event_.EventResultType.EventResultType.FAILURE, sydaro.event_.Rating.Rating.UNRATED));
                SetEventResult(GetLocalDriver(), new RatedEventResult(result, ranking));
            }
            else
            {
                SetEventResult(GetOpponent(), new RatedEventResult(sydaro.event_.EventResultType.EventResultType.SUCCESS, ranking));
                SetEventResult(GetLocalDriver(), new RatedEventResult(result, sydaro.event_.Rating.Rating.UNRATED));
            }
        }

        /// <summary>
        /// The local driver fails when the racer's health is at or below zero, when the catch
        /// countdown has run out, or when the race timer has reached zero while the countdown timer
        /// is disabled. Each case records the results through SetResults before reporting that the
        /// race is over.
        /// </summary>
        protected override bool OnCheckRaceEndConditions()
        {
            if (m_RacerHealth.GetHealth() <= 0 || m_RacerCaughtCountdownTimeSecs <= 0)
            {
                SetResults(sydaro.event_.EventResultType.EventResultType.FAILURE, sydaro.event_.Rating.Rating.UNRATED);
                return true;
            }

            if (InOvertime() && !m_CountDownTimer.Enabled())
            {
                //race is over because race timer expired while the count down timer was not active
                SetResults(sydaro.event_.EventResultType.EventResultType.FAILURE, sydaro.event_.Rating.Rating.UNRATED);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Per-frame logic of the in-race state, wired in Initialize. End conditions are checked
        /// first, then timers and health, the catch test, the cop spawner and the race-timer
        /// warnings. The finish and start line crossing tests, which use the racer's main-path
        /// distances, come last.
        /// </summary>
        protected override void InRaceCallback(cynovik.Timestep timestep)
        {
            base.InRaceCallback(timestep);

            CheckRaceEndConditions();

            m_CountDownTimer.Update(timestep);

            m_RacerHealth.Update(timestep);
            // Each health voice line plays once, gated by its flag. The critical test comes first,
            // so a racer already at or below 25 percent triggers the critical line rather than the
            // low one on that frame; a racer at zero percent triggers neither.
            if (m_RacerHealth.GetHealthPercent() > 0)
            {
                if (!m_PlayedCriticalHealthVO && m_RacerHealth.GetHealthPercent() <= 25)
                {
                    GetLocalDriver().GetSounds().PlayVOCareer("racer_health/critical", sydaro.car.CarSoundComponent.VOPriority.Notification);
                    GetLocalDriver().PostEvent(new cynovik.BaseEvent((int)sydaro.GameEvent.GameEvent.INTERCEPTOR_VO_RACER_HEALTH_CRITICAL));
                    m_PlayedCriticalHealthVO = true;
                }
                else if (!m_PlayedLowHealthVO && m_RacerHealth.GetHealthPercent() <= 50)
                {
                    GetLocalDriver().GetSounds().PlayVOCareer("racer_health/low", sydaro.car.CarSoundComponent.VOPriority.Notification);
                    GetLocalDriver().PostEvent(new cynovik.BaseEvent((int)sydaro.GameEvent.GameEvent.INTERCEPTOR_VO_RACER_HEALTH_LOW));
                    m_PlayedLowHealthVO = true;
                }
            }

            // The catch test only runs while the cop exists, is enabled, has been spawned by the
            // spawner and is not flipped.
            if (m_Cop != null && m_Cop.IsEnabled() && m_CopSpawner.GetCopState() == sydaro.car.CopSpawner.CopState.Spawned &&
                !m_Cop.IsFlipped(new cynovik.Timestep(0)))
            {
                Vectormath.Aos.Vector3 copPos = m_Cop.GetRigidBodyComponent().GetPosition();
                Vectormath.Aos.Vector3 racerPos = GetLocalDriver().GetRigidBodyComponent().GetPosition();
                // Squared lengths avoid square roots, so the tweak thresholds are squared to
                // match. With a 10 meter threshold, the racer counts as within reach when the
                // squared distance is below 100.
                float distance = Vectormath.Aos.Vector3.lengthSqr(racerPos - copPos);

                bool racerDecreasingHealth = false;
                float distanceThreshold = sydaro.debug.Tweaks.GetInterceptorCatchRacerDistanceThreshold();
                distanceThreshold *= distanceThreshold;
                if (distance < distanceThreshold)
                {
                    float speed = Vectormath.Aos.Vector3.lengthSqr(GetLocalDriver().GetRigidBodyComponent().GetLinearVelocity());
                    float speedThreshold = sydaro.debug.Tweaks.GetInterceptorCatchRacerSpeedThreshold();
                    // The racer must also be slower than the speed tweak; only both conditions
                    // together drain the catch countdown.
                    if (speed < speedThreshold * speedThreshold)
                    {
                        racerDecreasingHealth = true;
                    }
                }

                if (racerDecreasingHealth)
                {
                    // While caught, the countdown drops by the frame's seconds and the busted
                    // warning shows the remaining time, clamped at zero for display. With 3
                    // seconds left and a 0.5 second step, 2.5 is shown.
                    m_RacerCaughtCountdownTimeSecs -= timestep.GetSeconds();
                    string displayString = cynovik.Format_.Format(cynovik.TextManager.GetInstance().GetString("UI_BUSTED_COUNTDOWN"), Math.Max(m_RacerCaughtCountdownTimeSecs, 0));
                    cynovik.app.Application.GetApplication().GetRaceLayer().GetHUDLayer().SetWarningMessageString(displayString);

                    if (!cynovik.app.Application.GetApplication().GetRaceLayer().GetHUDLayer().GetWarningMessageVisible())
                    {
                        cynovik.app.Application.GetApplication().GetRaceLayer().GetHUDLayer().SetWarningMessageVisible(true);
                    }
                }
                else
                {
                    // Any frame that breaks the catch condition refills the countdown to the full
                    // tweak value, so the racer must stay caught for one unbroken stretch. The
                    // warning is hidden only when its state is WARNINGMESSAGE_OTHER.
                    m_RacerCaughtCountdownTimeSecs = sydaro.debug.Tweaks.GetInterceptorCatchRacerCatchTimeSeconds();
                    if (cynovik.app.Application.GetApplication().GetRaceLayer().GetHUDLayer().GetWarningMessageVisible() &&
                        cynovik.app.Application.GetApplication().GetRaceLayer().GetHUDLayer().GetWarningMessageState() == sydaro.layers.HUDLayer.WarningMessageState.WARNINGMESSAGE_OTHER)
                    {
                        cynovik.app.Application.GetApplication().GetRaceLayer().GetHUDLayer().SetWarningMessageVisible(false);
                    }
                }
            }

            if (m_CopSpawner != null)
            {
                m_CopSpawner.UpdateCop(timestep, GetLocalDriver());
            }
            m_CopHealth.Update(timestep);

            // The previous reading lets each warning fire once, on the frame the timer crosses it:
            // going from 60.02 to 59.99 posts the 60 second event. A negative result is clamped to
            // zero, the value InOvertime tests. Because of the else, a single step that crosses
            // both 60 and 30 posts only the 60 second event.
            float previousTime = GetRaceTimer().GetSeconds();
            GetRaceTimer().Update(timestep);
            if (GetRaceTimer().GetSeconds() < 0.0f)
            {
                GetRaceTimer().SetSeconds(0.0f);
            }
            else
            {
                if (previousTime > 60.0f && GetRaceTimer().GetSeconds() <= 60.0f)
                {
                    GetLocalDriver().PostEvent(new cynovik.BaseEvent((int)sydaro.GameEvent.GameEvent.HOT_PURSUIT_TIME_REMAINING_60S));
                }
                else if (previousTime > 30.0f && GetRaceTimer().GetSeconds() <= 30.0f)
                {
                    GetLocalDriver().PostEvent(new cynovik.BaseEvent((int)sydaro.GameEvent.GameEvent.HOT_PURSUIT_TIME_REMAINING_30S));
                }
            }

            // Distances are only sampled while the racer is on the track; off-track frames keep
            // the last two samples.
            if (m_Racer.GetTrackPositionComponent().IsOnTrack())
            {
                m_RacerPreviousMainPathDistance = m_RacerCurrentMainPathDistance;
                m_RacerCurrentMainPathDistance = m_Racer.GetTrackPositionComponent().GetMainPathDistance();

                //on the first frame of the race the racer will appear to cross the end line
                //unless we intervene - so just initialize the positions instead.
                if (m_FirstFrame > 0)
                {
                    m_RacerPreviousMainPathDistance = m_RacerCurrentMainPathDistance;
                    m_HasRacerCrossedStartLine = true;
                    m_FirstFrame = 0;
                }
                else
                {
                    bool crossedBackwards;
                    // Finish crossing rules: a backwards crossing clears
                    // m_HasRacerCrossedStartLine, and the next forward crossing only sets it
                    // again. Only a forward crossing while the flag is already set finishes the
                    // race, so after backing over the line the racer must cross it forwards twice.
                    bool crossedLine = CheckRacerCrossedLine(m_EndMainPathDistance, out crossedBackwards);
                    if (crossedLine)
                    {
                        if (!crossedBackwards && !m_HasRacerCrossedStartLine)
                        {
                            //this prevents race finishing when crossing in the wrong direction
                            m_HasRacerCrossedStartLine = true;
                        }
                        else if (crossedBackwards)
                        {
                            m_HasRacerCrossedStartLine = false;
                        }
                        else
                        {
                            RacerCrossedFinishLine();
                        }
                    }
                }
            }

            // This check runs every frame, on or off the track, against a line placed a tweak
            // distance behind the start relative to the direction of travel. The offset is
            // subtracted on a forward track and added on a reversed one. Crossing that line
            // backwards respawns the racer at the start line.
            bool crossedStart = false;
            float resetDistanceBehindStartLine = sydaro.debug.Tweaks.GetResetDistanceBehindStartLine() * (m_Reversed ? 1.0f : -1.0f);
            bool hasCrossedSL = CheckRacerCrossedLine(m_StartMainPathDistance + resetDistanceBehindStartLine, out crossedStart);
            if (hasCrossedSL)
            {
                if (crossedStart)
                {
                    RespawnDriver(m_Racer, m_StartLine.GetSplinePointInfo());
                }
            }
        }

        protected override void PostCompletionEvent(sydaro.event_.Rating.Rating rating)
        {
            GetLocalDriver().PostEvent(new WinHotPursuitEvent(rating));
        }

        /// <summary>
        /// Builds both cars and their health. Cop health starts from a tweak and is replaced by the
        /// description's opponent health when a description is found, while racer health stays 0
        /// without one. The cop car comes from the opponent prefab when it loads with a car
        /// description, and otherwise from the cop car selected in progression. The tutorial swaps
        /// in tweak-chosen cars for both sides.
        /// </summary>
        private void InitialiseDrivers(EventLoaderTask loader)
        {
            sydaro.car.CarDescriptionComponent playerCarCDC = null;
            sydaro.car.CarDescriptionComponent copCarCDC = null;
            cynovik.Color copCol;

            float copHealth = 0.0f;
            float racerHealth = 0.0f;

            copHealth = debug.Tweaks.GetInterceptorCopHealth();
            sydaro.event_.description.HotPursuitDescriptionComponent hotPursuitDescription = loader.GetRaceDescription().GetActorUnsafe().GetComponent<sydaro.event_.description.HotPursuitDescriptionComponent>(sydaro.event_.description.HotPursuitDescriptionComponent.Type());
            if (hotPursuitDescription != null)
            {
                string path = "/published/cars/";
                cynovik.m3g.ObjectCache cache = cynovik.app.Application.GetApplication().GetM3GCache();
                copHealth = hotPursuitDescription.GetOpponent().m_Health;
                float copDifficulty = hotPursuitDescription.GetOpponent().m_Difficulty;
                racerHealth = hotPursuitDescription.GetPlayerHealth();
                string copPrefabName = hotPursuitDescription.GetOpponent().m_PrefabName;
                if (loader.IsTutorial())
                {
                    copPrefabName = debug.Tweaks.GetRacerTutorialOpponentCarID() + ".prefabs.sb";
                }
                string fullPrefabName = path + copPrefabName;
                // An empty prefab name skips loading, leaving the progression fallback below.
                if (copPrefabName.Length > 0)
                {
                    m_OpponentPrefabActor = cynovik.componentsold.SceneDeserializer.DeserializePrefab(fullPrefabName, "root", cache);
                    if (m_OpponentPrefabActor != null)
                    {
                        copCarCDC = m_OpponentPrefabActor.GetComponent<sydaro.car.CarDescriptionComponent>(sydaro.car.CarDescriptionComponent.Type());
                    }
                }
            }

            if (loader.IsTutorial())
            {
                String carName = sydaro.debug.Tweaks.GetRacerTutorialPlayerCarID();
                playerCarCDC = cynovik.app.Application.GetApplication().GetGameDescription().GetCarDescription(carName,
                    gamedata.CareerType.CareerType.CareerType_Racer);
            }
            else
            {
                playerCarCDC = GetPlayerCarDescription();
            }
            gamedata.CareerType.CareerType copCarType = gamedata.CareerType.CareerType.CareerType_Cop;
            string cop_car = cynovik.app.Application.GetApplication().GetProgressionManager().GetSelectedCar(copCarType);

            sydaro.car.Controller playerController = CreatePlayerController(loader);
            sydaro.car.Controller copController = CreateCopAIController(loader, hotPursuitDescription.GetOpponent());

            // Racer colour comes from progression and is replaced by the car's default colour in
            // the tutorial; the cop is always white.
            cynovik.Color racerCarColor = cynovik.app.Application.GetApplication().GetProgressionManager().GetCarColor(playerCarCDC.GetID());
            if (copCarCDC == null)
            {
                copCarCDC = cynovik.app.Application.GetApplication().GetGameDescription().GetCarDescription(cop_car, copCarType);
                cynovik.app.Application.GetApplication().GetProgressionManager().GetCarColor(copCarCDC.GetID());
            }

            if (loader.IsTutorial())
            {
                racerCarColor = playerCarCDC.GetDefaultColor();
            }

            copCol = cynovik.Color.WHITE;

            // The cop flags are set on the descriptions before LoadCar builds the cars from them.
            copCarCDC.SetIsCop(true);
            playerCarCDC.SetIsCop(false);
            m_Racer = LoadCar(loader, "Racer", playerCarCDC, playerController, true, racerCarColor);
            m_Cop = LoadCar(loader, "Cop", copCarCDC, copController, false, copCol);

            // The cop's AI controller is given m_Racer as its target, which exists only after
            // LoadCar.
            copController.SetTarget(m_Racer);

            //set up vo using car sound base name so use "01_Racer" instead of racer
            m_IntroVO = playerCarCDC.GetSoundBaseName();
            // Health components are read from the vehicle actors, handed to the drivers and given
            // their maximums; OnStartRace resets them for each race.
            m_CopHealth = m_Cop.GetVehicleActor().GetComponent<sydaro.car.HealthComponent>(sydaro.car.HealthComponent.Type());
            m_RacerHealth = m_Racer.GetVehicleActor().GetComponent<sydaro.car.HealthComponent>(sydaro.car.HealthComponent.Type());
            m_Cop.SetHealthComponent(m_CopHealth);
            m_Racer.SetHealthComponent(m_RacerHealth);
            m_RacerHealth.SetMaxHealth(racerHealth);
            m_CopHealth.SetMaxHealth(copHealth);

            // The spawner receives the cop, the crash and spawn callbacks, and the direction, so
            // m_Reversed must already be settled when this runs.
            m_CopSpawner = new sydaro.car.CopSpawner(m_Cop, StartCopCrashCinematic, OnSpawnCop, m_Reversed);
        }

        /// <summary>
        /// Turns the named lines into crossable lines and builds start positions for both drivers.
        /// It then recomputes the main-path distances and length with the same mapping Initialize
        /// used. Finally it stores the raw line positions that SetupCinematicLocators and
        /// GetFinishLine read.
        /// </summary>
        private void InitialiseStartFinishLine(EventLoaderTask loader)
        {
            //Initialize start line
            sydaro.event_.description.StartLineNameComponent startLine = loader.GetRaceDescription().GetActorUnsafe().GetComponent<sydaro.event_.description.StartLineNameComponent>(sydaro.event_.description.StartLineNameComponent.Type());
            sydaro.track.TrackFixedPositionComponent startLinePosition = GetPositionOfLine(startLine.GetName(), loader.GetNFSScene());
            m_StartLinePosition = new sydaro.track.CrossableLine(startLinePosition, sydaro.track.CrossableLine.LineType.StartLine);

            //Initialize finish line
            sydaro.event_.description.FinishLineNameComponent finishLine = loader.GetRaceDescription().GetActorUnsafe().GetComponent<sydaro.event_.description.FinishLineNameComponent>(sydaro.event_.description.FinishLineNameComponent.Type());
            sydaro.track.TrackFixedPositionComponent finishLinePosition = GetPositionOfLine(finishLine.GetName(), loader.GetNFSScene());
            m_FinishLinePosition = new sydaro.track.CrossableLine(finishLinePosition, sydaro.track.CrossableLine.LineType.StartLine);

            //Initialise start positions
            sydaro.track.TrackComponent trCom = m_NfsScene.GetTrackComponent();
            m_RacerStartPosition = new StartPositionComponent(m_Racer, trCom, m_StartLinePosition.GetLinePosition(),
                                                            1, 0.0f, 2.0f);
            m_CopStartPosition = new StartPositionComponent(m_Cop, trCom, m_StartLinePosition.GetLinePosition(),
                                                            2, 1.0f, -2.0f);

            m_StartMainPathDistance = startLinePosition.GetPathComponent().MapCurrentPathToMainPath(startLinePosition.GetDistance());
            m_EndMainPathDistance = finishLinePosition.GetPathComponent().MapCurrentPathToMainPath(finishLinePosition.GetDistance());

            m_StartLine = startLinePosition;
            m_FinishLine = finishLinePosition;

            m_MainPathTotalSize = finishLinePosition.GetPathComponent().GetMainPath().GetEndDistance();
        }

        protected override void OnReset()
        {
            //reset sets local driver to opponent - so we are resetting onto the other car.
            //this is needed so the intro cinematics mark the correct driver.

            base.OnReset();

            // Both drivers are re-enabled and the intro is queued again, with the local driver on
            // its intro controller; the warning banner is hidden and the siren stopped.
            GetOpponent().SetEnabled(true);
            GetLocalDriver().SetEnabled(true);

            SetNextState(GetIntroState());
            GetLocalDriver().SetController(GetLocalDriver().GetIntroOutroController());
            cynovik.app.Application.GetApplication().GetRaceLayer().GetHUDLayer().SetWarningMessageVisible(false);
            m_Cop.GetSounds().StopSirenSound();
            // Every outro, the spawn cinematic and the result state are reset so they can replay;
            // tutorial states are reset only when they were built.
            m_RacerEscapedOutroState.Reset();
            m_CopLostRacerOutroState.Reset();
            m_CopCaughtRacerOutroState.Reset();
            m_RacerCrashOutroState.Reset();
            m_CopCrashOutroState.Reset();
            m_SpawnOpponentState.Reset();
            if (m_TutorialIntroState != null)
            {
                m_TutorialIntroState.Reset();
            }
            if (GetTutorialState() != null)
            {
                GetTutorialState().Reset();
            }
            if (m_TutorialOutroState != null)
            {
                m_TutorialOutroState.Reset();
            }
            m_ResultState.Reset();

            // Line tracking and the catch countdown return to their constructor values.
            m_FirstFrame = 1;
            m_HasRacerCrossedStartLine = true;
            m_RacerPreviousMainPathDistance = 0.0f;
            m_RacerCurrentMainPathDistance = 0.0f;
            m_RacerCaughtCountdownTimeSecs = sydaro.debug.Tweaks.GetInterceptorCatchRacerCatchTimeSeconds();
        }

        /// <summary>
        /// Starts a race. The results flag is cleared, health refilled, cop sounds turned off and
        /// the racer engine started, and both cars are placed at their start positions; then the
        /// state advances to the queued intro. The cop stays disabled and traffic off until
        /// OnIntroComplete and OnSpawnOpponentCinematicComplete turn them back on.
        /// </summary>
        protected override void OnStartRace()
        {
            base.OnStartRace();

            m_InResultsState = false;
            m_CopHealth.Reset();
            m_RacerHealth.Reset();
            m_Cop.SetEnableSFX(false);
            m_Cop.GetSounds().StopSirenSound();
            m_Racer.SetEnableSFX(true);
            m_Racer.GetSounds().StartEngineSound();
            m_CopStartPosition.SetDriverToStartPosition();
            m_RacerStartPosition.SetDriverToStartPosition();

            AdvanceState();

            if (m_CopSpawner != null)
            {
                m_CopSpawner.DisableCop();
            }
            DisableTraffic();
        }

        /// <summary>
        /// Returns the true straight-line distance, unlike the squared distance used by the catch
        /// test.
        /// </summary>
        public float GetDistanceBetweenRacerAndCop()
        {
            return Vectormath.Aos.Vector3.length(m_Racer.GetRigidBodyComponent().GetPosition() -
                m_Cop.GetRigidBodyComponent().GetPosition());
        }

        /// <summary>
        /// Sends the countdown timer's enabled flag and seconds, plus the race timer's seconds.
        /// </summary>
        public override void PrepareMultiplayerUpdate(sydaro.multiplayer.RaceUpdate raceState)
        {
            raceState.interceptor.countDownTimerEnabled = m_CountDownTimer.Enabled();
            raceState.interceptor.countDownTimer = m_CountDownTimer.GetSeconds();
            raceState.interceptor.raceTimer = GetRaceTimer().GetSeconds();
        }

        /// <summary>
        /// Mirrors the sent timers. An enabled countdown gets the received value plus the delta's
        /// seconds, a disabled one is zeroed, and the race timer is copied as sent.
        /// </summary>
        public override void ApplyMultiplayerUpdate(sydaro.multiplayer.RaceUpdate raceState, cynovik.Timestep delta)
        {
            if (raceState.interceptor.countDownTimerEnabled)
            {
                m_CountDownTimer.Enable();
                float countdown = raceState.interceptor.countDownTimer + delta.GetSeconds();
                m_CountDownTimer.SetSeconds(countdown);
            }
            else
            {
                m_CountDownTimer.Disable();
                m_CountDownTimer.SetSeconds(0);
            }
            GetRaceTimer().SetSeconds(raceState.interceptor.raceTimer);
        }

        /// <summary>
        /// Packs results from the local side: the local driver's result and rating fill the host
        /// fields, and the opponent's fill the client fields. Both are read as RatedEventResult,
        /// the type SetResults and ApplyResults store.
        /// </summary>
        public override sydaro.multiplayer.HostResult GetAllResults()
        {
            sydaro.multiplayer.HostResult results;
            RatedEventResult hostResult = GetEventResult(GetLocalDriver()) as RatedEventResult;
            results.hostResult = (int)hostResult.GetResult();
            results.hostRanking = (int)hostResult.GetRating();

            RatedEventResult clientResult = GetEventResult(GetOpponent()) as RatedEventResult;
            results.clientResult = (int)clientResult.GetResult();
            results.clientRanking = (int)clientResult.GetRating();

            return results;
        }

        /// <summary>
        /// Only the client writes results: its local driver takes the client fields and its
        /// opponent the host fields. On the host, the results already set locally are left as they
        /// are.
        /// </summary>
        public override void ApplyResults(sydaro.multiplayer.HostResult results)
        {
            if (!IsHost())
            {
                //if we are the client we must swap the host and client results

                //opponent will be the host, as IsHost() will check if the opponent is the host
                SetEventResult(GetLocalDriver(), new RatedEventResult((sydaro.event_.EventResultType.EventResultType)results.clientResult,
                    (sydaro.event_.Rating.Rating)results.clientRanking));
                SetEventResult(GetOpponent(), new RatedEventResult((sydaro.event_.EventResultType.EventResultType)results.hostResult,
                    (sydaro.event_.Rating.Rating)results.hostRanking));
            }
        }

        /// <summary>
        /// Rates the finish by remaining seconds: at least the gold threshold gives GOLD, at least
        /// the silver threshold gives SILVER, and anything else BRONZE. With thresholds of 60 and
        /// 30, 45 seconds left gives SILVER and exactly 60 gives GOLD.
        /// </summary>
        private sydaro.event_.Rating.Rating CalculateRating(float time)
        {
            if (time >= m_Description.GetGoldTimeRemaining())
            {
                return sydaro.event_.Rating.Rating.GOLD;
            }
            else if (time >= m_Description.GetSilverTimeRemaining())
            {
                return sydaro.event_.Rating.Rating.SILVER;
            }
            else
            {
                return sydaro.event_.Rating.Rating.BRONZE;
            }
        }

        /// <summary>
        /// Chooses by reference comparison with m_Racer: a local racer sees the cop's health, and a
        /// local cop sees the racer's.
        /// </summary>
        public float GetOpponentHealthPercent()
        {
            if (GetLocalDriver() == m_Racer)
            {
                return m_CopHealth.GetHealthPercent();
            }
            else
            {
                return m_RacerHealth.GetHealthPercent();
            }
        }

        /// <summary>
        /// Uses the local driver's IsRacer flag rather than the reference check in
        /// GetOpponentHealthPercent.
        /// </summary>
        public float GetPlayerHealthPercent()
        {
            if (GetLocalDriver().IsRacer() == true)
            {
                return m_RacerHealth.GetHealthPercent();
            }
            else
            {
                return m_CopHealth.GetHealthPercent();
            }
        }

        /// <summary>
        /// The chopper leaves patrol, outside the results state, once racer health is below 50
        /// percent or 60 or fewer race seconds remain; for example, 40 percent health with 120
        /// seconds left qualifies.
        /// </summary>
        public override bool ChopperShouldLeavePatrol()
        {
            return (!m_InResultsState && (m_RacerHealth.GetHealthPercent() < 50.0f || GetRaceTimer().GetSeconds() <= 60));
        }

        /// <summary>
        /// Outside the race this is always false. Inside, it reads the local driver's track
        /// direction: backward is wrong on a forward track, and forward is wrong on a reversed one.
        /// </summary>
        public override bool DriverGoingWrongWay(sydaro.car.Driver driver)
        {
            if (IsInRace())
            {
                sydaro.track.TrackCarDirection.CarDirection direction = GetLocalDriver().GetTrackPositionComponent().GetDirection();

                if (m_Reversed)
                {
                    return (direction == sydaro.track.TrackCarDirection.CarDirection.DIRECTION_FORWARD);
                }

                return (direction == sydaro.track.TrackCarDirection.CarDirection.DIRECTION_BACKWARD);
            }
            return false;
        }

        /// <summary>
        /// Progress is the travelled main-path distance over the start-to-finish distance, both
        /// measured by SignedDistance and clamped to 0..1. With start 200, finish 700, forward
        /// travel and the racer at 450, this gives 250 over 500, or 0.5. It reports 0 while
        /// m_HasRacerCrossedStartLine is clear.
        /// </summary>
        public float GetLocalDriverPercentComplete()
        {
            if (!m_HasRacerCrossedStartLine)
            {
                return 0.0f;
            }

            float progress = SignedDistance(m_RacerCurrentMainPathDistance);
            progress = progress / SignedDistance(m_EndMainPathDistance);
            if (progress > 1.0f)
            {
                return 1.0f;
            }
            else if (progress < 0.0f)
            {
                return 0.0f;
            }
            return progress;
        }

        /// <summary>
        /// Distance from the start to a main-path position along the chosen direction, wrapping
        /// around the path length. Forward, with start 200 and length 1000, a position of 500 gives
        /// 300 and 100 gives 900. Reversed, 100 gives 100 and 500 gives 700.
        /// </summary>
        protected float SignedDistance(float to)
        {
            if (m_Reversed)
            {
                if (to > m_StartMainPathDistance)
                {
                    return m_MainPathTotalSize - to + m_StartMainPathDistance;
                }
                return m_StartMainPathDistance - to;
            }
            else
            {
                if (to > m_StartMainPathDistance)
                {
                    return to - m_StartMainPathDistance;
                }
                return m_MainPathTotalSize - m_StartMainPathDistance + to;
            }
        }

        /// <summary>
        /// The opponent is whichever of m_Racer and m_Cop is not the local driver, compared by
        /// reference.
        /// </summary>
        public override sydaro.car.RaycastDriver GetOpponent()
        {
            if (GetLocalDriver() == m_Racer)
            {
                return m_Cop;
            }

            return m_Racer;
        }

        /// <summary>
        /// Intro sounds: the base sounds, then the cop intro voice line. The tutorial intro uses
        /// StartSoundsNoCopSounds instead and plays that line later from the tutorial outro.
        /// </summary>
        protected override void StartSounds()
        {
            base__StartSounds();
            StartCopSounds();
        }

        private void StartSoundsNoCopSounds()
        {
            base__StartSounds();
        }

        /// <summary>
        /// Builds the voice path from m_IntroVO, which InitialiseDrivers sets to the racer car's
        /// sound base name.
        /// </summary>
        private void StartCopSounds()
        {
            new sydaro.sound.Sound("vo/intro/" + m_IntroVO, new bullet.btVector3(0.0f, 0.0f, 0.0f), true);
        }

        public sydaro.car.HealthComponent GetLocalDriverHealthComponent()
        {
            return GetLocalDriver().GetHealthComponent();
        }

        public sydaro.car.HealthComponent GetOpponentHealthComponent()
        {
            return GetOpponent().GetHealthComponent();
        }

        /// <summary>
        /// Since InRaceCallback clamps the race timer at zero, overtime in practice means the timer
        /// reads exactly zero.
        /// </summary>
        public bool InOvertime()
        {
            return GetRaceTimer().GetSeconds() <= 0.0f;
        }

        /// <summary>
        /// Places the finish-line prefab at the finish line built by InitialiseStartFinishLine,
        /// which must run first.
        /// </summary>
        private void CreateFinishLineMesh(EventLoaderTask loader)
        {
            //Create finish line models
            string name = "/published/objects/finishline.prefabs.sb";
            CreateCrossableLine(loader.GetNFSScene(), name, m_FinishLinePosition.GetLinePosition());
        }

        /// <summary>
        /// Tests whether the racer's last step, from the previous to the current main-path
        /// distance, passed lineToCheck. On a looped track a step is treated as wrapping when going
        /// the other way round is shorter, and the lower end is shifted up by the path length. With
        /// length 1000, previous 990 and current 10, the direct gap of 980 exceeds the wrap gap of
        /// 20, so current becomes 1010 and a line at 5 becomes 1005.
        /// </summary>
        private bool CheckRacerCrossedLine(float lineToCheck, out bool crossedBackwards)
        {
            float prevPos = m_RacerPreviousMainPathDistance;
            float currPos = m_RacerCurrentMainPathDistance;
            float check = lineToCheck;
            bool reversed = m_Reversed;

            //check if we have gone past the end of the track
            if (m_NfsScene.GetTrackComponent().GetLooped())
            {
                if (prevPos > currPos)
                {
                    float distanceA = prevPos - currPos;
                    float distanceB = currPos + m_MainPathTotalSize - prevPos;
                    if (distanceA > distanceB) //we have crossed the end of the track
                    {
                        currPos += m_MainPathTotalSize;
                        if (check < prevPos)
                        {
                            check += m_MainPathTotalSize;
                        }
                    }
                }
                else
                {
                    float distanceA = currPos - prevPos;
                    float distanceB = prevPos + m_MainPathTotalSize - currPos;
                    if (distanceA > distanceB) //we have crossed the end of the track
                    {
                        prevPos += m_MainPathTotalSize;
                        if (check < currPos)
                        {
                            check += m_MainPathTotalSize;
                        }
                    }
                }
            }

            // A decreasing main-path distance across the line is forward travel on a reversed
            // track and backward travel otherwise; an increasing one is the opposite. Continuing
            // the example, a step from 990 to 1010 across 1005 on a forward track returns true
            // with crossedBackwards false.
            crossedBackwards = false;
            //check if we went over it
            if (check <= prevPos && check > currPos)
            {
                if (reversed)
                {
                    //crossed end going forwards!
                    return true;
                }
                crossedBackwards = true;
                return true;
            }
            else if (check >= prevPos && check < currPos)
            {
                if (reversed)
                {
                    crossedBackwards = true;
                    return true;
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Records a local success rated by the remaining race seconds, ends the race and plays a
        /// white flash; it always returns true.
        /// </summary>
        private bool RacerCrossedFinishLine()
        {
            //Winner!
            SetResults(sydaro.event_.EventResultType.EventResultType.SUCCESS, CalculateRating(GetRaceTimer().GetSeconds()));
            OnRaceEnded();
            cynovik.app.Application.GetApplication().GetRaceLayer().PlayWhiteFlash(0.7f);
            return true;
        }

        /// <summary>
        /// Called by the cop spawner when the cop crashes. The local driver's power-ups aimed at
        /// the cop are cancelled, and the crash cinematic is reset and pointed at the local driver
        /// and the cop. An OTHER-state warning banner is hidden and the cinematic becomes current.
        /// The local driver then moves to its intro and outro controller until
        /// OnCopCrashCinematicComplete restores the in-race one.
        /// </summary>
        private void StartCopCrashCinematic()
        {
            if (m_CopSpawner != null)
            {
                m_CopSpawner.OnStartCopCrashCinematic();
            }

            //prevent cop from using pit maneuver to stop fading
            sydaro.powerups.PowerUpManager powerUp = GetLocalDriver().GetPowerUpManager();
            if (powerUp != null)
            {
                powerUp.CancelPowerUpsTargettingDriver(m_Cop);
            }

            m_CopCrashOutroState.Reset();
            m_CopCrashOutroState.SetRacer(GetLocalDriver());
            if (m_Cop != null)
            {
                m_CopCrashOutroState.SetCop(m_Cop);
            }

            //hides banner for crash cinematics
            if (cynovik.app.Application.GetApplication().GetRaceLayer().GetHUDLayer().GetWarningMessageVisible() &&
                cynovik.app.Application.GetApplication().GetRaceLayer().GetHUDLayer().GetWarningMessageState() == sydaro.layers.HUDLayer.WarningMessageState.WARNINGMESSAGE_OTHER)
            {
                cynovik.app.Application.GetApplication().GetRaceLayer().GetHUDLayer().SetWarningMessageVisible(false);
            }

            SetNextState(m_CopCrashOutroState);
            AdvanceState();

            GetLocalDriver().SetController(GetLocalDriver().GetIntroOutroController());
        }

        private void PlaySpawnOpponentVO()
        {
        }

        /// <summary>
        /// After the spawn cinematic, the cop gets its in-race controller and activates it when it
        /// has one; then traffic returns and the in-race state resumes.
        /// </summary>
        private void OnSpawnOpponentCinematicComplete()
        {
            if (m_Cop.GetInRaceController() != null)
            {
                m_Cop.SetController(m_Cop.GetInRaceController());
                m_Cop.GetController().SetActive(true);
            }
            EnableTraffic();
            OnInRaceCinematicComplete();
        }

        /// <summary>
        /// Spawner callback: the spawn cinematic is reset and relocated, then given the local
        /// driver in its cop slot and m_Cop in its racer slot before it becomes current.
        /// </summary>
        private void OnSpawnCop()
        {
            m_SpawnOpponentState.Reset();
            SetupCinematicLocators(m_SpawnOpponentState);
            if (m_Cop != null)
            {
                m_SpawnOpponentState.SetCop(GetLocalDriver());
                m_SpawnOpponentState.SetRacer(m_Cop);
            }
            SetNextState(m_SpawnOpponentState);
            AdvanceState();
        }

        /// <summary>
        /// Shared return path from mid-race cinematics: back to the in-race state, with the local
        /// driver on its in-race controller.
        /// </summary>
        private void OnInRaceCinematicComplete()
        {
            SetNextState(GetInRaceState());
            AdvanceState();
            GetLocalDriver().SetController(GetLocalDriver().GetInRaceController());
        }

        /// <summary>
        /// False when no spawner exists.
        /// </summary>
        public bool IsCopSpawned()
        {
            return (m_CopSpawner != null && m_CopSpawner.GetCopState() == sydaro.car.CopSpawner.CopState.Spawned);
        }

        /// <summary>
        /// Registers a cop takedown action with the loader's driver action manager.
        /// </summary>
        private void InitialiseCopTakedownAction(EventLoaderTask loader)
        {
            sydaro.driveractions.DriverActionManager actionManager = loader.GetDriverActionManager();
            sydaro.driveractions.CopTakedownAction takeDownAction = new sydaro.driveractions.CopTakedownAction(loader.GetNFSScene(), actionManager, "CopTakedownAction");
            actionManager.AddDriverAction(takeDownAction);
        }

        private void PlayBlueFlash()
        {
            (cynovik.app.Application.GetApplication().GetRaceLayer()).PlayColouredFlash(1.2f, 0, 0, 255, 205);
        }

        /// <summary>
        /// Type descriptor returned by Type(); it names InterceptorBaseComponent's type as parent
        /// and registers Create and Deserialize as callbacks.
        /// </summary>
        private static cynovik.componentsold.ComponentType result = new cynovik.componentsold.ComponentType("HotPursuitComponent",
            InterceptorBaseComponent.Type(), new cynovik.componentsold.ComponentType.CreateCallback(Create),
            new cynovik.componentsold.ComponentType.DeserializeCallback(Deserialize));

        /// <summary>
        /// Set when the result state becomes current, and cleared in OnStartRace.
        /// </summary>
        private bool m_InResultsState;
        private sydaro.car.RaycastDriver m_Racer;
        private sydaro.car.RaycastDriver m_Cop;
        private sydaro.car.HealthComponent m_RacerHealth;
        private sydaro.car.HealthComponent m_CopHealth;
        /// <summary>
        /// Created in InitialiseDrivers; several methods check it for null before use.
        /// </summary>
        private sydaro.car.CopSpawner m_CopSpawner;
        private TimerComponent m_CountDownTimer;
        /// <summary>
        /// Seconds of continuous catching left before the racer is busted; refilled whenever the
        /// catch condition breaks.
        /// </summary>
        private float m_RacerCaughtCountdownTimeSecs;

        private sydaro.event_.state.CinematicStateComponent m_RacerEscapedOutroState;
        private sydaro.event_.state.CinematicStateComponent m_CopLostRacerOutroState;
        private sydaro.event_.state.CinematicStateComponent m_CopCaughtRacerOutroState;
        private sydaro.event_.state.CinematicStateComponent m_RacerCrashOutroState;
        private sydaro.event_.state.CinematicStateComponent m_CopCrashOutroState;

        private sydaro.event_.state.CinematicStateComponent m_SpawnOpponentState;

        private sydaro.event_.state.CinematicStateComponent m_TutorialIntroState;
        /// <summary>
        /// Null when LoadData skipped the tutorial; that null is the tutorial switch tested across
        /// the class.
        /// </summary>
        private sydaro.event_.state.TutorialStateComponent m_TutorialState;
        private sydaro.event_.state.CinematicStateComponent m_TutorialOutroState;

        private sydaro.event_.RaceStateComponent m_ResultState;
        private cynovik.componentsold.Actor m_OpponentPrefabActor;

        private StartPositionComponent m_RacerStartPosition;
        private StartPositionComponent m_CopStartPosition;

        private sydaro.event_.description.HotPursuitDescriptionComponent m_Description;

        private string m_IntroVO;
        /// <summary>
        /// Outro voice path, picked in OnRaceEnded and played in OnOutroComplete.
        /// </summary>
        private string m_OutroVO;
        /// <summary>
        /// Starting race-timer seconds, taken from the description's initial time.
        /// </summary>
        private float m_MaximumTime;

        private sydaro.track.TrackFixedPositionComponent m_StartLine;
        private sydaro.track.TrackFixedPositionComponent m_FinishLine;

        private sydaro.track.CrossableLine m_StartLinePosition;
        private sydaro.track.CrossableLine m_FinishLinePosition;

        /// <summary>
        /// Start and finish positions mapped onto the main path, plus the main path's end distance
        /// used as its total length for wrapping.
        /// </summary>
        private float m_StartMainPathDistance;
        private float m_EndMainPathDistance;
        private float m_MainPathTotalSize;

        /// <summary>
        /// Nonzero until the first on-track frame initializes the racer's distances.
        /// </summary>
        private int m_FirstFrame;
        /// <summary>
        /// Cleared by a backwards finish-line crossing and set again by the next forward one; the
        /// finish only counts while it is set.
        /// </summary>
        private bool m_HasRacerCrossedStartLine;
        /// <summary>
        /// The racer's last two on-track main-path samples, compared by CheckRacerCrossedLine.
        /// </summary>
        private float m_RacerPreviousMainPathDistance;
        private float m_RacerCurrentMainPathDistance;
        /// <summary>
        /// True when travel runs toward decreasing main-path distance, which is how
        /// CheckRacerCrossedLine and SignedDistance treat it.
        /// </summary>
        private bool m_Reversed;
    }
}
