/*
 * Runs a one-on-one chase event between a racer car and a cop car. Deserialize calls LoadData,
 * which builds the intro, tutorial, outro and result states and uses placeholders for any missing
 * from the scene data. Initialize then loads both cars, places them and wires each state's
 * completion callback, so the state machine runs intro, then tutorial or in-race, then an outro,
 * then results. During the race, InRaceCallback checks each fixed step whether health has run out,
 * the racer escaped or the race timer expired. The escape countdown, race timer and radius flag
 * are updated on the host and copied to the client through PrepareMultiplayerUpdate and
 * ApplyMultiplayerUpdate.
 */
namespace sydaro.event_
{
	using bullet;
	using driveractions;
	using event_.state;
	using event_.description;
	using gamedata.CareerType;
	using general.components;
	using cynovik;
	using cynovik.app;
	using cynovik.componentsold;
	using cynovik.m3g;
	using cynovik.serialization;
	using multiplayer;
	using sydaro.sound;
	using track;
	using Vectormath.Aos;
	using car;
	using powerups;
	using debug;
	
	
	public class InterceptorComponent : InterceptorBaseComponent
	{
		//------------------------------client-------------------------------
		private const float VOStartDelay = 30.0f;

		//------------------------------shared-------------------------------

		private static cynovik.componentsold.ComponentType result = new cynovik.componentsold.ComponentType( "InterceptorComponent", InterceptorBaseComponent.Type(), new cynovik.componentsold.ComponentType.CreateCallback( Create ), new cynovik.componentsold.ComponentType.DeserializeCallback( Deserialize ) );
		
		private RaycastDriver m_Racer;
		
		private RaycastDriver m_Cop;
		
		private HealthComponent m_RacerHealth;
		
		private HealthComponent m_CopHealth;
		
		/// <summary>
		/// Escape countdown. The constructor makes it count down. It runs only while the racer is
		/// beyond the catch distance. If it reaches zero while the racer is still beyond that
		/// distance, the racer wins.
		/// </summary>
		private TimerComponent m_CountDownTimer;

		private float m_RacerCaughtCountdownTimeSecs;
			
		/// <summary>
		/// The five outro cinematics are chosen in OnRaceEnded from the cop's result and from whose
		/// health reached zero. LoadData gives each one a placeholder if the scene data lacks it.
		/// </summary>
		private CinematicStateComponent m_RacerEscapedOutroState;

		private CinematicStateComponent m_CopLostRacerOutroState;
		
		private CinematicStateComponent m_CopCaughtRacerOutroState;
		
		private CinematicStateComponent m_RacerCrashOutroState;
		
		private CinematicStateComponent m_CopCrashOutroState;

		/// <summary>
		/// The three tutorial fields are set only when the tutorial option is on and the event is
		/// not multiplayer. Otherwise they stay null, and HasTutorialState, Initialize and OnReset
		/// branch on that.
		/// </summary>
		private CinematicStateComponent m_TutorialIntroState;

		private TutorialStateComponent m_TutorialState;

		private CinematicStateComponent m_TutorialOutroState;
		
		/// <summary>
		/// Always a placeholder ResultStateComponent. OnRaceEnded queues it after the outro.
		/// </summary>
		private RaceStateComponent m_ResultState;

		private cynovik.componentsold.Actor m_OpponentPrefabActor;
		
		/// <summary>
		/// Built in GenerateStartPositions once the cars exist. OnStartRace uses them to place the
		/// cars.
		/// </summary>
		private StartPositionComponent m_RacerStartPosition;
		
		private StartPositionComponent m_CopStartPosition;
		
		private sydaro.event_.description.InterceptorDescriptionComponent m_Description;
		
		/// <summary>
		/// Sound base name of the racer's car description, whichever role the local player takes.
		/// StartCopSounds appends it to the intro voice path.
		/// </summary>
		private string m_IntroVO;
		
		/// <summary>
		/// Set in OnRaceEnded to the cop-win or cop-lose line, and played when the outro completes.
		/// </summary>
		private string m_OutroVO;

		/// <summary>
		/// Radius flag from the previous update, so UpdateRacerOutsideRadius can detect crossings.
		/// It starts as true, so the racer's first update inside the distance counts as entering.
		/// </summary>
		private bool m_IsRacerOutsideInterceptorRadius;

		/// <summary>
		/// Bronze time from the event description. The race timer counts down from this value.
		/// </summary>
		private float m_MaximumTime;
		
		/// <summary>
		/// Once latched, InRaceCallback keeps the escape countdown reset and disabled, so the racer
		/// can no longer win by distance. Only OnReset or a host update clears it.
		/// </summary>
		private bool m_ItsTheFinalCountdown;

		/// <summary>
		/// Seconds left before another radius voice line may play.
		/// </summary>
		private float m_VoStartDelay;

		public InterceptorComponent() : base()
		{
			this.m_CountDownTimer = new TimerComponent();
			this.m_RacerCaughtCountdownTimeSecs = 0.0f;
			this.m_Racer = null;
			this.m_Cop = null;
			this.m_CopHealth = null;
			this.m_RacerHealth = null;
			this.m_RacerEscapedOutroState = null;
			this.m_CopLostRacerOutroState = null;
			this.m_CopCaughtRacerOutroState = null;
			this.m_RacerCrashOutroState = null;
			this.m_CopCrashOutroState = null;
			this.m_IsRacerOutsideInterceptorRadius = true;
			this.m_ItsTheFinalCountdown = false;
			this.m_VoStartDelay = VOStartDelay;
			// Makes the countdown run toward zero, which is what OnCheckRaceEndConditions tests
			// for.
			this.m_CountDownTimer.Reverse(true);
		}

		public static cynovik.componentsold.ComponentType Type()
		{
			return result;
		}
		
		public override cynovik.componentsold.ComponentType GetType()
		{
			return InterceptorComponent.Type();
		}
		
		public static cynovik.componentsold.Component Create()
		{
			return new InterceptorComponent();
		}

		public RaycastDriver GetRacer()
		{
			return this.m_Racer;
		}
		
		public override RaycastDriver GetCop()
		{
			return this.m_Cop;
		}

		public HealthComponent GetCopHealthComponent()
		{
			return this.m_CopHealth;
		}

		public HealthComponent GetRacerHealthComponent()
		{
			return this.m_RacerHealth;
		}
		
		public TimerComponent GetCountDownTimer()
		{
			return this.m_CountDownTimer;
		}

		public override bool IsInTutorialIntro()
		{

			// Compares by reference against the stored state object.
			return ( base.GetCurrentState() == this.m_TutorialIntroState );

		}

		public override bool IsInTutorial()
		{

			return ( base.GetCurrentState() == this.GetTutorialState() );

		}

		public override bool HasTutorialState()
		{

			return ( this.GetTutorialState() != null );

		}

		private void SetTutorialState( TutorialStateComponent state )
		{

			this.m_TutorialState = state;

		}

		private TutorialStateComponent GetTutorialState()
		{

			return this.m_TutorialState;

		}

		/// <summary>
		/// Reads each named state from the serialized object, and falls back to a placeholder
		/// whenever the lookup returns null. It must run before Initialize, which attaches
		/// callbacks to these states without null checks.
		/// </summary>
		public void LoadData( Object object_, ISceneLookup sceneDeserializer )
		{
			// Tutorials only run in single player, even when the option is on.
			bool playTutorial = Application.GetApplication().GetOptions().playTutorial && !this.IsMultiplayer();

			CinematicStateComponent introState = base.GetRaceStateFromDatabase < CinematicStateComponent > ( object_.GetObject( "IntroState" ), sceneDeserializer, CinematicStateComponent.Type( ) );
			if( introState == null )
			{
				introState = base.CreatePlaceholderState < CinematicStateComponent > ( );
				introState.SetTarget( CinematicTarget.TARGET_START );
			}
			
			// A timed callback on the intro's actor calls StartSounds, which includes the siren
			// and intro voice, when the trigger time of 1.5 is reached.
			TimedCallbackComponent callback = base.CreatePlaceholderState< TimedCallbackComponent >( introState.GetActorUnsafe() );
			callback.SetOnCompleteCallback( new CompleteCallback( this.StartSounds ) );
			callback.SetTriggerTime( 1.5f );

			this.SetIntroState( introState );

			if( playTutorial  == true  )
			{

				this.m_TutorialIntroState = base.GetRaceStateFromDatabase< CinematicStateComponent >( object_.GetObject( "TutorialIntroState" ), sceneDeserializer, CinematicStateComponent.Type( ) );
				// The tutorial state has no cinematic in the scene data and is always created,
				// with a null actor.
				this.SetTutorialState( base.CreatePlaceholderState<TutorialStateComponent>( (Actor)null, new TutorialStateComponent() ) );
				this.m_TutorialOutroState = base.GetRaceStateFromDatabase< CinematicStateComponent >( object_.GetObject( "TutorialOutroState" ), sceneDeserializer, CinematicStateComponent.Type( ) );
				if( this.m_TutorialIntroState == null )
				{
					this.m_TutorialIntroState = base.CreatePlaceholderState < CinematicStateComponent > ( );
					this.m_TutorialIntroState.SetTarget( CinematicTarget.TARGET_START );
				}
				if( this.m_TutorialOutroState == null )
				{
					this.m_TutorialOutroState = base.CreatePlaceholderState < CinematicStateComponent > ( );
					this.m_TutorialOutroState.SetTarget( CinematicTarget.TARGET_START );
				}
				// The tutorial intro starts the base sounds immediately (trigger time 0) and skips
				// the cop siren and voice.
				TimedCallbackComponent tutorialCallback = base.CreatePlaceholderState< TimedCallbackComponent >( this.m_TutorialIntroState.GetActorUnsafe() );
				tutorialCallback.SetOnCompleteCallback( new CompleteCallback( this.StartSoundsNoCopSounds ) );
				tutorialCallback.SetTriggerTime( 0.0f );

			}
			else
			{
				// Create the new states needed to show the event description
				SetupIntroToShowEventDescription();
			}

			// This in-race state does nothing by itself. Initialize hooks its fixed update to
			// InRaceCallback.
			RaceStateComponent inRaceState = base.CreatePlaceholderState<InRaceStateComponent>();
			SetInRaceState(inRaceState);
			
			m_RacerEscapedOutroState =  base.GetRaceStateFromDatabase<CinematicStateComponent>(object_.GetObject("RacerEscapeOutroState"), sceneDeserializer, CinematicStateComponent.Type());
			m_CopLostRacerOutroState =  base.GetRaceStateFromDatabase<CinematicStateComponent>(object_.GetObject("CopLostRacerOutroState"), sceneDeserializer, CinematicStateComponent.Type());
			m_CopCaughtRacerOutroState = base.GetRaceStateFromDatabase<CinematicStateComponent>(object_.GetObject("CopCaughtRacerOutroState"), sceneDeserializer, CinematicStateComponent.Type());
			
			if(m_RacerEscapedOutroState == null)
			{
				m_RacerEscapedOutroState = base.CreatePlaceholderState<CinematicStateComponent>();
				// Placeholders for outros that end a chase get an AnimatedCutsceneComponent on
				// their actor. The crash outro placeholders below do not.
				base.CreatePlaceholderState<AnimatedCutsceneComponent>(m_RacerEscapedOutroState.GetActorUnsafe());
				m_RacerEscapedOutroState.SetTarget(CinematicTarget.TARGET_RACER);
			}
			
			if(m_CopLostRacerOutroState == null)
			{
				m_CopLostRacerOutroState = base.CreatePlaceholderState<CinematicStateComponent>();
				base.CreatePlaceholderState<AnimatedCutsceneComponent>(m_CopLostRacerOutroState.GetActorUnsafe());
				m_CopLostRacerOutroState.SetTarget(CinematicTarget.TARGET_COP);
			}

			if(m_CopCaughtRacerOutroState == null)
			{
				m_CopCaughtRacerOutroState = base.CreatePlaceholderState<CinematicStateComponent>();
				base.CreatePlaceholderState<AnimatedCutsceneComponent>(m_CopCaughtRacerOutroState.GetActorUnsafe());
				m_CopCaughtRacerOutroState.SetTarget(CinematicTarget.TARGET_RACER);
			}
			
			m_RacerCrashOutroState = base.GetRaceStateFromDatabase<CinematicStateComponent>(object_.GetObject("RacerCrashOutroState"), sceneDeserializer, CinematicStateComponent.Type());
			m_CopCrashOutroState = base.GetRaceStateFromDatabase<CinematicStateComponent>(object_.GetObject("CopCrashOutroState"), sceneDeserializer, CinematicStateComponent.Type());
			
			// A racer crash focuses on the racer and a cop crash on the cop. The target is set
			// only on placeholders; loaded states keep their own target.
			if(m_RacerCrashOutroState == null)
			{
				m_RacerCrashOutroState = base.CreatePlaceholderState<CinematicStateComponent>();
				m_RacerCrashOutroState.SetTarget(CinematicTarget.TARGET_RACER);
			}

			if(m_CopCrashOutroState == null)
			{
				m_CopCrashOutroState = base.CreatePlaceholderState<CinematicStateComponent>();
				m_CopCrashOutroState.SetTarget(CinematicTarget.TARGET_COP);
			}

			m_ResultState = base.CreatePlaceholderState<ResultStateComponent>();
		}
		
		/// <summary>
		/// Deserialization callback. Base RaceComponent fields are read first, then LoadData builds
		/// the interceptor's states from the same object.
		/// </summary>
		public static void Deserialize(Component component, Object object_, SceneDeserializer sceneDeserializer)
		{
			RaceComponent.Deserialize(component,object_,sceneDeserializer);
			global::sydaro.event_.InterceptorComponent comp = component as global::sydaro.event_.InterceptorComponent;
			comp.LoadData( object_, sceneDeserializer );
		}
		
		/// <summary>
		/// Gives a cinematic both drivers and the track's start line. This needs m_Racer and m_Cop,
		/// so it may only run after InitialiseDrivers.
		/// </summary>
		private void SetupCinematicLocators(CinematicStateComponent state)
		{
			state.SetRacer(m_Racer);
			state.SetCop(m_Cop);
			state.SetStartLinePosition(m_NfsScene.GetTrackComponent().GetLinePosition());
			state.SetTrackComponent(m_NfsScene.GetTrackComponent());
		}

		/// <summary>
		/// The description is read first because m_MaximumTime and HasChopper come from it. The
		/// cars are loaded before the chopper, start positions, driver actions and cinematic
		/// locators, since all of these use m_Racer and m_Cop. Completion callbacks are attached
		/// last, once every state exists.
		/// </summary>
		public override void Initialize(EventLoaderTask loader)
		{
			base.Initialize(loader);
			
			m_Description = loader.GetRaceDescription().GetActorUnsafe().GetComponent<InterceptorDescriptionComponent>(InterceptorDescriptionComponent.Type());
			m_MaximumTime =   m_Description.GetBronzeTime();
			
			InitialiseDrivers(loader);
			
			if(m_Description.HasChopper())
			{
				// The chopper is set up only outside tutorials. The cop owns it and it targets the
				// racer.
				if ( HasTutorialState() == false )
				{
					LoadChopper(loader);
					GetChopperComponent().SetCopDriver(m_Cop);
					if ( GetTutorialState() == null )
					{
						GetChopperComponent().SetTargetDriver(m_Racer);
					}
					GetChopperComponent().ResetChopper();
				}
			}
			
			// The tutorial intro replaces the normal intro as the first state when a tutorial is
			// set up.
			if( GetTutorialState() != null )
			{
				SetNextState( m_TutorialIntroState );
			}
			else
			{
				SetNextState(GetIntroState());
			}

			GenerateStartPositions(loader);
			
			base.Initialize(loader);
			
			InitialiseEvadePursuitActions(loader);
			InitialiseTakedownAction(loader);
			
			SetupCinematicLocators(GetIntroState());
			SetupCinematicLocators(m_RacerEscapedOutroState);
			SetupCinematicLocators(m_CopLostRacerOutroState);
			SetupCinematicLocators(m_CopCaughtRacerOutroState);
			SetupCinematicLocators(m_RacerCrashOutroState);
			SetupCinematicLocators(m_CopCrashOutroState);

			if( m_TutorialIntroState != null && m_TutorialOutroState != null )
			{
				SetupCinematicLocators( m_TutorialIntroState );
				SetupCinematicLocators( m_TutorialOutroState );
				// Tutorial cinematics show only the local player's car. The other role is cleared
				// and the tutorial outro targets the local car.
				if ( this.GetLocalDriver().IsCop() == true )
				{
					m_TutorialIntroState.SetRacer( null );
					m_TutorialOutroState.SetRacer( null );
					m_TutorialOutroState.SetTarget( CinematicTarget.TARGET_COP );
				}
				else
				{
					m_TutorialIntroState.SetCop( null );
					m_TutorialOutroState.SetCop( null );
					m_TutorialOutroState.SetTarget( CinematicTarget.TARGET_RACER );
				}
			}
			
			// The normal intro and the tutorial intro both finish in OnIntroComplete, which then
			// picks between the tutorial and the race.
			GetIntroState().SetOnCompleteCallback(new RaceStateComponent.rsc_CompleteCallback(OnIntroComplete));

			if ( GetTutorialState() != null )
			{
				m_TutorialIntroState.SetOnCompleteCallback( new RaceStateComponent.rsc_CompleteCallback( OnIntroComplete ) );
				GetTutorialState().SetOnCompleteCallback( new RaceStateComponent.rsc_CompleteCallback( this.OnTutorialComplete ) );
				m_TutorialOutroState.SetOnCompleteCallback( new RaceStateComponent.rsc_CompleteCallback( this.OnTutorialOutroComplete ) );
			}

			// All five outros finish in OnOutroComplete, which plays the outro voice line and
			// advances to the result state that OnRaceEnded queued.
			m_RacerEscapedOutroState.SetOnCompleteCallback(new RaceStateComponent.rsc_CompleteCallback(OnOutroComplete));
			m_CopLostRacerOutroState.SetOnCompleteCallback(new RaceStateComponent.rsc_CompleteCallback(OnOutroComplete));
			m_CopCaughtRacerOutroState.SetOnCompleteCallback(new RaceStateComponent.rsc_CompleteCallback(OnOutroComplete));
			m_RacerCrashOutroState.SetOnCompleteCallback(new RaceStateComponent.rsc_CompleteCallback(OnOutroComplete));
			m_CopCrashOutroState.SetOnCompleteCallback(new RaceStateComponent.rsc_CompleteCallback(OnOutroComplete));
			
			m_ResultState.SetOnCompleteCallback(new RaceStateComponent.rsc_CompleteCallback(OnResultStateComplete));
			
			GetInRaceState().SetOnFixedUpdateCallback(new RaceStateComponent.rsc_UpdateCallback(InRaceCallback));
		}

		/// <summary>
		/// Elapsed time is the maximum minus what is left on the count-down race timer. For
		/// example, with a maximum of 180 and 130 seconds left, it returns 50.
		/// </summary>
		public override float GetRacePlayingTime()
		{
			return this.m_MaximumTime - GetRaceTimer().GetSeconds();
		}
		
		/// <summary>
		/// Turns back on the sound that OnStartRace disabled, queues and enters the in-race state,
		/// and starts the race timer counting down from m_MaximumTime. The escape countdown gets
		/// the single-player or multiplayer win time.
		/// </summary>
		private void GoToInRaceState()
		{
			m_Cop.SetEnableSFX(true);
			m_Racer.SetEnableSFX(true);
			SetNextState(GetInRaceState());
			GetRaceTimer().Enable();
			GetRaceTimer().Reverse(true);
			GetRaceTimer().SetSeconds(this.m_MaximumTime);

			if(IsMultiplayer()) {
				m_CountDownTimer.SetSeconds(Tweaks.GetMultiplayerWinTimer());
				m_RacerCaughtCountdownTimeSecs = Tweaks.GetMultiplayerCatchRacerCatchTimeSeconds();
			}else {
				m_CountDownTimer.SetSeconds(Tweaks.GetInterceptorWinTimer());
				m_RacerCaughtCountdownTimeSecs = Tweaks.GetInterceptorCatchRacerCatchTimeSeconds();
			}

			AdvanceState();
		}

		/// <summary>
		/// Only the local car makes sound. The countdown gets the win time, and the local driver
		/// switches to its in-race controller after the state has been entered.
		/// </summary>
		private void GoToTutorialState()
		{
			this.GetLocalDriver().SetEnableSFX(true);
			this.GetOpponent().SetEnableSFX(false);
			SetNextState( this.GetTutorialState() );
			m_CountDownTimer.SetSeconds( Tweaks.GetInterceptorWinTimer() );
			AdvanceState();
			if ( this.GetLocalDriver().GetInRaceController() != null )
			{
				this.GetLocalDriver().SetController( this.GetLocalDriver().GetInRaceController() );
			}
		}

		/// <summary>
		/// Runs after either intro. A tutorial takes the tutorial path and never reaches the
		/// in-race state.
		/// </summary>
		protected override void OnIntroComplete()
		{
			base.OnIntroComplete();

			if ( this.GetTutorialState() != null )
			{
				this.GoToTutorialState();
				return;
			}

			this.GoToInRaceState();
		}

		/// <summary>
		/// Finishing the tutorial posts event 1090 and commits achievements, then ends the race
		/// through CompleteRace, which leads to OnRaceEnded queuing the tutorial outro.
		/// </summary>
		protected virtual void OnTutorialComplete()
		{
			this.m_NfsScene.GetPlayer().PostEvent( new BaseEvent( 1090 ) );
			Application.GetApplication().GetAchievements().Commit();
			this.CompleteRace();
		}

		/// <summary>
		/// Advances from the tutorial outro to the result state that OnRaceEnded queued after it.
		/// </summary>
		protected virtual void OnTutorialOutroComplete()
		{
			AdvanceState();
		}
		
		protected override void OnOutroComplete()
		{
			base.OnOutroComplete();
			new global::sydaro.sound.Sound( m_OutroVO, new btVector3( 0, 0, 0 ), true );

			AdvanceState();
		}
		
		/// <summary>
		/// Silences the siren and the local engine before the base result handling and the final
		/// state advance.
		/// </summary>
		protected override void OnResultStateComplete()
		{
			m_Cop.GetSounds().StopSirenSound();
			this.GetLocalDriver().GetSounds().StopEngineSound();
			base.OnResultStateComplete();
			AdvanceState();
		}
		
		protected override void OnStateChanged()
		{
			RaceStateComponent state = GetCurrentState();
		}

		/// <summary>
		/// Freezes the escape countdown and mutes both cars, then unmutes only the car that the
		/// chosen outro focuses on. Power-ups are cancelled, the result state is queued behind the
		/// outro, and nitro is turned off on both cars.
		/// </summary>
		protected override void OnRaceEnded()
		{
			base.OnRaceEnded();
			
			m_CountDownTimer.SetSeconds(0.0f);
			m_CountDownTimer.Disable();
			m_Cop.SetEnableSFX(false);
			m_Racer.SetEnableSFX(false);

			if(HasTutorialState()) {
				SetNextState(m_TutorialOutroState);
			}else{
				// The cop's result was stored by SetResults when OnCheckRaceEndConditions detected
				// the end. A cop win picks the racer crash outro if the racer's health reached
				// zero, and otherwise the caught outro.
				if (  this.GetEventResult( this.m_Cop ).GetResult() == EventResultType.EventResultType.SUCCESS )
				{
					m_OutroVO = "vo/outro/cop_win";
					m_Racer.SetEnableSFX(true);
					
						if ( m_RacerHealth.GetHealth() <= 0.0f )
						{
							SetNextState( m_RacerCrashOutroState );
						}
						else
						{
							SetNextState( m_CopCaughtRacerOutroState );
						}
						PlayerCarController pcc = this.m_Cop.GetController() as PlayerCarController;
						if ( pcc != null )
						{
							pcc.ForceBrakes();
						}
						AICarController aicc = this.m_Cop.GetIntroOutroController() as AICarController;
						if ( aicc != null )
						{
							aicc.ForceBrakes();
						}
					// Every cop win sends the takedown event to the cop's vehicle, including
					// catches where no car crashed.
					m_Cop.GetVehicleActor().GetComponent<EventsComponent>(EventsComponent.Type()).OnEvent(new InterceptorTakedownEvent());
				}
				else
				{
					m_OutroVO = "vo/outro/cop_lose";
					
					// On a cop loss, a wrecked cop gives the crash outro and a takedown event for
					// the racer. Otherwise the outro is chosen by the local player's role.
					if ( m_CopHealth.GetHealth() <= 0.0f  )
					{
						m_Cop.SetEnableSFX(true);
						
						SetNextState( m_CopCrashOutroState );
						m_Racer.GetVehicleActor().GetComponent<EventsComponent>(EventsComponent.Type()).OnEvent(new InterceptorTakedownEvent());
					}
					else if ( GetLocalDriver().IsCop() )
					{
						SetNextState( m_CopLostRacerOutroState );
					} 
					else 
					{
						SetNextState( m_RacerEscapedOutroState );
					}
				}
			}
	
			// Crash outros cancel only non-road-block power-ups. Every other ending cancels them
			// all. Both cases keep the power-up graphics after deactivation.
			if ( (GetNextState() == m_RacerCrashOutroState) || (GetNextState() == m_CopCrashOutroState) )
			{
				foreach(Driver driver in GetDrivers())
				{
					PowerUpManager powerups = driver.GetPowerUpManager();
					if ( powerups != null )
					{
						powerups.KeepGraphicAfterDeactivatedAllPowerUps();
						powerups.CancelNonRoadBlockPowerUps();
					}
				}
			}
			else
			{
				foreach(Driver driver in GetDrivers())
				{
					PowerUpManager powerups = driver.GetPowerUpManager();
					if ( powerups != null )
					{
						powerups.KeepGraphicAfterDeactivatedAllPowerUps();
						powerups.CancelAllPowerUps();							
					}
				}
			}				

			// If no outro was queued, the result state is entered at once. Otherwise the outro is
			// entered first and the result state is queued, so the outro's completion callback
			// advances into it.
			if(GetNextState() == null) {
				SetNextState(m_ResultState);
				AdvanceState();
			}else {
				AdvanceState();
				SetNextState(m_ResultState);
			}

			// Disable nitro
			m_Racer.GetRaycastCarComponent().GetActorUnsafe().GetComponent<EngineComponent>(EngineComponent.Type()).DisableNitro();
			m_Cop.GetRaycastCarComponent().GetActorUnsafe().GetComponent<EngineComponent>(EngineComponent.Type()).DisableNitro();
		
		}

		/// <summary>
		/// Stores results for both drivers from the local driver's point of view. The opposite
		/// result goes to the opponent, and only the winner keeps the rating passed in. For
		/// example, a local cop after a racer wreck calls this with SUCCESS and a rating, and the
		/// opponent racer is given FAILURE and UNRATED.
		/// </summary>
		public virtual void SetResults( EventResultType.EventResultType result, Rating.Rating ranking )
		{
			if ( result == EventResultType.EventResultType.SUCCESS )
			{
				this.SetEventResult( this.GetOpponent(), new RatedEventResult( EventResultType.EventResultType.FAILURE, Rating.Rating.UNRATED ) );
				this.SetEventResult( this.GetLocalDriver(), new RatedEventResult( result, ranking ) );
			}
			else
			{
				this.SetEventResult( this.GetOpponent(), new RatedEventResult( EventResultType.EventResultType.SUCCESS, ranking ) );
				this.SetEventResult( this.GetLocalDriver(), new RatedEventResult( result, Rating.Rating.UNRATED ) );
			}
		}

		/// <summary>
		/// Checks in priority order: racer wrecked (cop wins), cop wrecked (racer wins), racer
		/// beyond the distance with the countdown at zero (racer wins), race timer at zero (racer
		/// wins). A winning local driver is rated from the remaining race time.
		/// </summary>
		protected override bool OnCheckRaceEndConditions()
		{
			bool isCop = GetLocalDriver().IsCop();
			
			if(m_RacerHealth.GetHealth() <= 0.0f)
			{
				if(isCop)
				{
                    SetResults(EventResultType.EventResultType.SUCCESS, CalculateRating(GetRaceTimer().GetSeconds()));
				}else{
                    SetResults(EventResultType.EventResultType.FAILURE, Rating.Rating.UNRATED);
				}
				return true;
			}else if(m_CopHealth.GetHealth() <= 0.0f){
				if(isCop)
				{
                    SetResults(EventResultType.EventResultType.FAILURE, Rating.Rating.UNRATED);
				}else{
                    SetResults(EventResultType.EventResultType.SUCCESS, CalculateRating(GetRaceTimer().GetSeconds()));
				}
				return true;
			}else{
				float maxDist = IsMultiplayer() ? Tweaks.GetMultiplayerDistance() : Tweaks.GetInterceptorDistance();
				// Both conditions must hold at the same check. A racer back within the distance
				// does not win even if the countdown reads zero.
				if(GetDistanceBetweenRacerAndCop() > maxDist && m_CountDownTimer.GetSeconds() <= 0.0f)  
				{
					if(isCop)
					{
		                SetResults(EventResultType.EventResultType.FAILURE, Rating.Rating.UNRATED);
					}else{
		                SetResults(EventResultType.EventResultType.SUCCESS, CalculateRating(GetRaceTimer().GetSeconds()));
					}
					return true;
				}
				else if( InOvertime() )
				{
					if( isCop )
					{
						SetResults(EventResultType.EventResultType.FAILURE, Rating.Rating.UNRATED);
					}else{
		               	SetResults(EventResultType.EventResultType.SUCCESS, CalculateRating(GetRaceTimer().GetSeconds()));
					}
					return true;
				}
				else{
					return false;
				}
			}
		}
		
		/// <summary>
		/// End conditions are checked first, against last step's timers and health. The countdown
		/// and timers are updated afterwards, so the effects of this step are judged on the next
		/// one.
		/// </summary>
		protected override void InRaceCallback(Timestep timestep)
		{
			base.InRaceCallback(timestep);
			
			CheckRaceEndConditions();
			
			
			float maxDistanceToCaughtRacer = IsMultiplayer() ? Tweaks.GetMultiplayerDistance() : Tweaks.GetInterceptorDistance();
			float distanceBetweenRacerAndCop = GetDistanceBetweenRacerAndCop();
			// Strictly greater, so a racer exactly at the distance counts as inside.
			bool racerOutsideInterceptorRadius = distanceBetweenRacerAndCop > maxDistanceToCaughtRacer;
			
			if(IsHost()) {
				float itsFinalCountDownTimer = IsMultiplayer() ? Tweaks.GetMultiplayerIntensityTimer() : Tweaks.GetInterceptorIntensityTimer();
				// Latches once the countdown is not running and the race timer is at or below the
				// intensity threshold. For example, with a threshold of 20 and the racer inside
				// the distance at 19.9 seconds left, the latch sets and the escape countdown can
				// no longer start.
				if(!m_ItsTheFinalCountdown &&
					!m_CountDownTimer.Enabled() &&
					GetRaceTimer().GetSeconds() <= itsFinalCountDownTimer) 
				{
					m_ItsTheFinalCountdown = true;
				}
				
				// Re-entering the distance resets the countdown to the full win time, so the racer
				// must stay outside for the whole win time without a break.
				if(racerOutsideInterceptorRadius && !m_ItsTheFinalCountdown) 
				{
					m_CountDownTimer.Enable();
				}else{
					float defaultSeconds = IsMultiplayer() ? Tweaks.GetMultiplayerWinTimer() : Tweaks.GetInterceptorWinTimer();
					m_CountDownTimer.SetSeconds(defaultSeconds);
					m_CountDownTimer.Disable();
				}
			}

			// Runs on every machine. On a client, the enabled state and seconds come from
			// ApplyMultiplayerUpdate.
			m_CountDownTimer.Update(timestep);
			
			m_RacerHealth.Update(timestep);
			// Critical is checked before low. If health drops from above 50 to 25 or below in one
			// step, the critical line plays first and the low line plays on a later step.
			if ( this.m_RacerHealth.GetHealthPercent() > 0.0f )
			{
                if ( !this.m_PlayedCriticalHealthVO && ( this.m_RacerHealth.GetHealthPercent() <= 25.0f ) )
                {
                    this.m_Cop.GetSounds().PlayVOCareer( "racer_health/critical", CarSoundComponent.VOPriority.Notification );
                    this.GetLocalDriver().PostEvent( new BaseEvent( 1137 ) );
                    this.m_PlayedCriticalHealthVO = true;
                }
                else if ( !this.m_PlayedLowHealthVO && ( this.m_RacerHealth.GetHealthPercent() <= 50.0f ) )
                {
                    this.m_Cop.GetSounds().PlayVOCareer( "racer_health/low", CarSoundComponent.VOPriority.Notification );
                    this.GetLocalDriver().PostEvent( new BaseEvent( 1136 ) );
                    this.m_PlayedLowHealthVO = true;
                }
            }

			this.m_CopHealth.Update(timestep);
			
			// The value from before the update detects crossings: event 1134 when the time left
			// passes 60 seconds, and event 1135 when it passes VOStartDelay. The timer is clamped
			// at zero, so InOvertime stays true once it is reached.
			float oldRaceTime = GetRaceTimer().GetSeconds();
			GetRaceTimer().Update(timestep);
			
            if ( GetRaceTimer().GetSeconds() < 0.0f )
            {
                GetRaceTimer().SetSeconds( 0.0f );
            }
            else if ( ( oldRaceTime > 60.0f ) && ( GetRaceTimer().GetSeconds() <= 60.0f ) )
            {
                this.GetLocalDriver().PostEvent( new BaseEvent( 1134 ) );
            }
            else if ( ( oldRaceTime > InterceptorComponent.VOStartDelay ) && ( GetRaceTimer().GetSeconds() <= InterceptorComponent.VOStartDelay ) )
            {
                this.GetLocalDriver().PostEvent( new BaseEvent( 1135 ) );
            }

			// Only the host evaluates radius voice lines here. Clients get them through
			// ApplyMultiplayerUpdate with the host's flag.
			if(IsHost()) {
				UpdateRacerOutsideRadius(timestep, racerOutsideInterceptorRadius);
			}
		}
		
		/// <summary>
		/// While the cooldown is running it only counts down, but the flag is still saved at the
		/// end, so crossings during the cooldown produce no line. Entering the distance plays a
		/// line on both cars; leaving it plays one on the cop only. Each line restarts the
		/// 30-second cooldown.
		/// </summary>
		private void UpdateRacerOutsideRadius(Timestep timestep, bool isOutsideRadius)
		{
			if ( m_VoStartDelay > 0.0f )
			{
				m_VoStartDelay -= timestep.GetSeconds();
			}
			else if ( (m_IsRacerOutsideInterceptorRadius == true) && (isOutsideRadius == false) )
			{
				m_Cop.GetSounds().PlayVOCareer("radius/enter_outer", CarSoundComponent.VOPriority.Chatter);
				m_Racer.GetSounds().PlayVOCareer("radius/enter_outer", CarSoundComponent.VOPriority.Chatter);
				m_VoStartDelay = VOStartDelay;
			}
			else if (m_IsRacerOutsideInterceptorRadius == false)
			{
				if (isOutsideRadius == true)
				{
					m_Cop.GetSounds().PlayVOCareer("radius/exit_outer", CarSoundComponent.VOPriority.Chatter);
					m_VoStartDelay = VOStartDelay;
				}
			}

			m_IsRacerOutsideInterceptorRadius = isOutsideRadius;

		}

		protected override void PostCompletionEvent(Rating.Rating rating)
		{
			GetLocalDriver().PostEvent(new WinInterceptorEvent(rating));
		}
		
		private void InitialiseDrivers(EventLoaderTask loader)
		{
			// The local role comes from the session in multiplayer and from the selected career in
			// single player.
			bool isCop = true;
			if(IsMultiplayer()) {
				isCop = loader.GetMultiplayerSessionData().IsCop();
			}else{
				isCop = Application.GetApplication().GetProgressionManager().GetSelectedCareer() == CareerType.CareerType_Cop;
			}
			
			Controller controller = CreatePlayerController(loader);
			Controller controller2 = null;

			CarDescriptionComponent localDesc = null;
			CarDescriptionComponent opponentDesc = null;

            Color colorLocal = Color.WHITE;
            Color colorOpponent = Color.YELLOW;

			// The racer and cop healths
			float healthRacer = 0.0f, healthCop = 0.0f;
			
			//
			// First figure out what cars we wanna load
			//
			if(isCop)
			{
				// In single player, healthRacer ends up holding the opponent's value and healthCop
				// the local car's value. The assignments below put them back onto the right cars.
				healthRacer = Tweaks.GetInterceptorRacerHealth();
				healthCop = Tweaks.GetInterceptorCopHealth();
			}else{
				healthCop = Tweaks.GetInterceptorRacerHealth();
				healthRacer = Tweaks.GetInterceptorCopHealth();
			}
			
			if(IsMultiplayer())
			{
				NFSSessionData session = loader.GetMultiplayerSessionData();
				isCop = session.IsCop();
				localDesc = session.GetCarDescription();
				colorLocal = session.GetCarColour();
	
				// Multiplayer uses the first opponent in the session, with a network-driven
				// controller.
				Opponent opponent = session.GetOpponents()[0];
				controller2 = CreateMultiplayerController(loader, opponent);
				opponentDesc = opponent.GetCarDescription();
				colorOpponent = opponent.GetCarColour();
			}
			else
			{
				InterceptorDescriptionComponent interceptorDescription = loader.GetRaceDescription().GetActorUnsafe().GetComponent<InterceptorDescriptionComponent>(InterceptorDescriptionComponent.Type());

				gamedata.CareerType.CareerType careerType = Application.GetApplication().GetProgressionManager().GetSelectedCareer();
				
				if(interceptorDescription != null)
				{
	                const string carPath = "/published/cars/";
					ObjectCache m_GlobalTextureCache = Application.GetApplication().GetM3GCache();

					// Get the opponent health from the event settings
					healthRacer = interceptorDescription.GetOpponent().m_Health;

					// Get the car to load from the event setting
					string carToLoad = interceptorDescription.GetOpponent().m_PrefabName;
					// Tutorials replace the event's opponent prefab with the tutorial opponent car
					// for the selected career.
					if( loader.IsTutorial() == true )
					{
						if( careerType == CareerType.CareerType_Cop )
						{
							carToLoad = Tweaks.GetCopTutorialOpponentCarID() + ".prefabs.sb";
						}
						else
						{
							carToLoad = Tweaks.GetRacerTutorialOpponentCarID() + ".prefabs.sb";
						}
					}

					// An empty prefab name loads nothing. The null opponentDesc then takes the
					// fallback below, which uses the car the progression manager has selected for
					// the opponent's career.
					if (carToLoad.Length > 0)
					{
						m_OpponentPrefabActor = SceneDeserializer.DeserializePrefab(carPath + carToLoad, "root", m_GlobalTextureCache);
						if (m_OpponentPrefabActor != null)
						{
							opponentDesc = m_OpponentPrefabActor.GetComponent<CarDescriptionComponent>(CarDescriptionComponent.Type());
						}
					}
				}
				
				// The local car desc
				if( loader.IsTutorial() == true )
				{
					string localCarID;
					if ( careerType == CareerType.CareerType_Cop )
					{
						localCarID = Tweaks.GetCopTutorialPlayerCarID();
					}
					else
					{
						localCarID = Tweaks.GetRacerTutorialPlayerCarID();
					}
					localDesc = Application.GetApplication().GetGameDescription().GetCarDescription( localCarID, careerType );
				}
				else
				{
					localDesc = GetPlayerCarDescription();
				}
				
				//
				// The opponent desc is a bit more tricky, it sometimes come from the event description, sometimes from the career type
				//
				gamedata.CareerType.CareerType opponentCareerType;
				string opponentCarID;
				// The AI controller type follows the opponent's role. The opponent's colour comes
				// from the event for a racer opponent, while a cop opponent's colour is only set
				// by the fallback below.
				if(careerType == CareerType.CareerType_Cop)
				{
					opponentCareerType = CareerType.CareerType_Racer;
					opponentCarID = Application.GetApplication().GetProgressionManager().GetSelectedCar(opponentCareerType);
					
					controller2 = CreateRacerAIController(loader, interceptorDescription.GetOpponent());
					colorOpponent = interceptorDescription.GetOpponent().m_Color;
				}
				else
				{
					opponentCareerType = CareerType.CareerType_Cop;
					opponentCarID = Application.GetApplication().GetProgressionManager().GetSelectedCar(CareerType.CareerType_Cop);

					controller2 = CreateCopAIController(loader, interceptorDescription.GetOpponent());
					colorLocal = Application.GetApplication().GetProgressionManager().GetCarColor( localDesc.GetID() );
				}
				
				// This fallback overwrites the opponent colour taken from the event.
				if(opponentDesc == null)
				{
					opponentDesc = Application.GetApplication().GetGameDescription().GetCarDescription(opponentCarID, opponentCareerType);
					colorOpponent = Application.GetApplication().GetProgressionManager().GetCarColor( opponentDesc.GetID() );
				}
			}

			//
			// Now finally, let's load the cars!
			//
			if(isCop)
			{
				// Tutorials use the racer car's default colour, and the cop car is always loaded
				// white. The local car gets the player controller and the opponent gets
				// controller2.
				if(loader.IsTutorial())
				{
					colorOpponent = opponentDesc.GetDefaultColor();
				}

				opponentDesc.SetIsCop(false);
				localDesc.SetIsCop(true);
				m_Racer = LoadCar(loader, "Racer", opponentDesc, controller2, false, colorOpponent);
				m_Cop = LoadCar(loader, "Cop", localDesc, controller, true, Color.WHITE);
				m_IntroVO = opponentDesc.GetSoundBaseName();
			}else{
				if(loader.IsTutorial())
				{
					colorLocal = localDesc.GetDefaultColor();
				}

				opponentDesc.SetIsCop(true);
				localDesc.SetIsCop(false);
				m_Racer = LoadCar(loader, "Racer", localDesc, controller, true, colorLocal);
				m_Cop = LoadCar(loader, "Cop", opponentDesc, controller2, false, Color.WHITE);
				m_IntroVO = localDesc.GetSoundBaseName();
				// The AI cop is told to chase the local racer.
				controller2.SetTarget(m_Racer);
			}
			
			// Setup health
			m_CopHealth = m_Cop.GetVehicleActor().GetComponent<HealthComponent>(HealthComponent.Type());
			m_RacerHealth = m_Racer.GetVehicleActor().GetComponent<HealthComponent>(HealthComponent.Type());
			
			// Multiplayer uses fixed health values for each role and scales the cop's acceleration
			// and top speed.
			if(IsMultiplayer()) {
				m_RacerHealth.SetMaxHealth(Tweaks.GetMultiplayerRacerHealth());
				m_CopHealth.SetMaxHealth(Tweaks.GetMultiplayerCopHealth());
				
				Actor copCar = m_Cop.GetVehicleActor();

				if (copCar != null)
				{
					EngineComponent copEngine = copCar.GetComponent<EngineComponent>( EngineComponent.Type() );
					if (copEngine != null)
					{
						copEngine.SetAccelerationScale( Tweaks.GetMultiplayerCopAccelerationScale() );
						copEngine.SetSpeedScale( Tweaks.GetMultiplayerCopSpeedScale() );
					}
				}
			}else{
				// Net effect in single player: the AI opponent gets the description's m_Health and
				// the local car gets the tweak for its role. For a local racer this swap puts the
				// two values back on the right cars.
				if(isCop)
				{
					m_RacerHealth.SetMaxHealth(healthRacer);
					m_CopHealth.SetMaxHealth(healthCop);
				}else{
					m_RacerHealth.SetMaxHealth(healthCop);
					m_CopHealth.SetMaxHealth(healthRacer);
				}
			}
		}

		//Find the two start points
		private void GenerateStartPositions(EventLoaderTask loader)
		{
			TrackComponent m_TrackComponent = m_NfsScene.GetTrackComponent();

			// Both cars start from the track's line position, in slot 1 for the racer and slot 2
			// for the cop.
			m_RacerStartPosition = new StartPositionComponent(m_Racer, m_TrackComponent, m_TrackComponent.GetLinePosition(), 1 /* racer */, 0.0f, 2.0f);
			m_CopStartPosition = new StartPositionComponent(m_Cop, m_TrackComponent, m_TrackComponent.GetLinePosition(), 2 /* cop */, 1.0f, -2.0f);		
		}

		private void InitialiseEvadePursuitActions(EventLoaderTask loader)
		{
			DriverActionManager driverActionManager = loader.GetDriverActionManager();
			
			// The role is read from the scene's player. The racer gets an evade action against the
			// cop, and the cop a pursuit action against the racer.
			bool isRacer = loader.GetNFSScene().GetPlayer().IsRacer();
			driverActionManager.SetIsPlayingRacer( isRacer );
						
			if ( isRacer )
			{
				EvadeAction evadeAction = new EvadeAction( loader.GetNFSScene(), driverActionManager, "EvadeAction" );
				evadeAction.AddTargetToEvade( this.GetCop() );
				driverActionManager.AddDriverAction( evadeAction );
			}
			else
			{
				PursuitAction pursuitAction = new PursuitAction( loader.GetNFSScene(), driverActionManager, "PursuitAction" );
				pursuitAction.AddTargetToPursuit( this.GetRacer() );
				driverActionManager.AddDriverAction( pursuitAction );
			}
		}
		
		private void InitialiseTakedownAction(EventLoaderTask loader)
		{
			DriverActionManager driverActionManager = loader.GetDriverActionManager();
			
			TakedownAction takedownAction = new TakedownAction( loader.GetNFSScene(), driverActionManager, "TakedownAction" );
			driverActionManager.AddDriverAction( takedownAction );
		}

		/// <summary>
		/// Restarts from the normal intro even when a tutorial exists. All states are reset, along
		/// with the final-countdown latch and the radius voice-line tracking.
		/// </summary>
		protected override void OnReset()
		{
			base.OnReset();
			m_ItsTheFinalCountdown = false;
			
			GetOpponent().SetEnabled(true);
			GetLocalDriver().SetEnabled(true);
			SetNextState(GetIntroState());
			
			m_Cop.GetSounds().StopSirenSound();
			
			m_RacerEscapedOutroState.Reset();
			m_CopLostRacerOutroState.Reset();
			m_CopCaughtRacerOutroState.Reset();
			m_RacerCrashOutroState.Reset();
			m_CopCrashOutroState.Reset();

			if ( this.m_TutorialIntroState != null )
			{
				this.m_TutorialIntroState.Reset();
			}

			if ( this.GetTutorialState() != null  )
			{
				this.GetTutorialState().Reset();
			}

			if ( this.m_TutorialOutroState != null )
			{
				this.m_TutorialOutroState.Reset();
			}

			m_ResultState.Reset();
			m_IsRacerOutsideInterceptorRadius = true;
			m_VoStartDelay = VOStartDelay;
		}


		/// <summary>
		/// Resets health, mutes both cars until GoToInRaceState, places them on their start
		/// positions, then enters the state queued by Initialize or OnReset.
		/// </summary>
		protected override void OnStartRace()
		{
			base.OnStartRace();

			m_CopHealth.Reset();
			m_RacerHealth.Reset();
			
			m_Cop.SetEnableSFX(false);
			m_Racer.SetEnableSFX(false);
			
			m_CopStartPosition.SetDriverToStartPosition();
			m_RacerStartPosition.SetDriverToStartPosition();
			AdvanceState();
		}

		public float GetDistanceBetweenRacerAndCop()
		{
            // Straight-line distance between the two rigid bodies, not distance along the track.
            return Vector3.length( this.m_Racer.GetRigidBodyComponent().GetPosition() - this.m_Cop.GetRigidBodyComponent().GetPosition() );
		}

		public override void PrepareMultiplayerUpdate( RaceUpdate raceState )
		{
			// The host sends the countdown, race timer, radius flag and final-countdown latch each
			// update.
			raceState.interceptor.countDownTimerEnabled = m_CountDownTimer.Enabled();
			raceState.interceptor.countDownTimer = m_CountDownTimer.GetSeconds();
			raceState.interceptor.raceTimer = GetRaceTimer().GetSeconds();
			raceState.interceptor.isOutsideRadius = m_IsRacerOutsideInterceptorRadius;
			raceState.interceptor.finalCountdown = m_ItsTheFinalCountdown;
		}

		public override void ApplyMultiplayerUpdate( RaceUpdate raceState, Timestep delta )
		{
			// The client mirrors the host's countdown, adding the update's delta seconds to the
			// received value.
			if( raceState.interceptor.countDownTimerEnabled ) {
				m_CountDownTimer.Enable();

				// Take into account network lag
				float secondsToSet = raceState.interceptor.countDownTimer + delta.GetSeconds();
				m_CountDownTimer.SetSeconds(secondsToSet);
			}else {
				m_CountDownTimer.Disable();
				m_CountDownTimer.SetSeconds(0.0f);
			}

			GetRaceTimer().SetSeconds(raceState.interceptor.raceTimer);

			// Uses the host's radius flag, so the client plays the same enter and exit lines with
			// its own cooldown.
			UpdateRacerOutsideRadius(delta, raceState.interceptor.isOutsideRadius);

			m_ItsTheFinalCountdown = raceState.interceptor.finalCountdown;
		}

		public override HostResult GetAllResults()
		{
			// From the host's view, the local driver is the host and the opponent is the client.
			HostResult results;

			RatedEventResult result = GetEventResult(GetLocalDriver()) as RatedEventResult;
			results.hostResult = (int)result.GetResult();
			results.hostRanking = (int)result.GetRating();

			RatedEventResult result2 = GetEventResult(GetOpponent()) as RatedEventResult;
			results.clientResult = (int)result2.GetResult();
			results.clientRanking = (int)result2.GetRating();

			return results;
		}

		public override void ApplyResults(HostResult results)
		{
			// On a client the two halves are swapped, so the client's own driver receives
			// clientResult.
			if(!IsHost())
			{
				SetEventResult(GetLocalDriver(), new RatedEventResult((EventResultType.EventResultType)results.clientResult, (Rating.Rating)results.clientRanking));
				SetEventResult(GetOpponent(), new RatedEventResult((EventResultType.EventResultType)results.hostResult, (Rating.Rating)results.hostRanking));
			}
		}
		
		/// <summary>
		/// Takes the remaining race time and rates the elapsed time. For example, with a maximum of
		/// 180, gold 60 and silver 120: 130 left means 50 elapsed, which is GOLD; 40 left means 140
		/// elapsed, which is BRONZE. In overtime the elapsed time equals the bronze time.
		/// </summary>
		private Rating.Rating CalculateRating(float time)
		{
			if((m_MaximumTime - time) <= m_Description.GetGoldTime())
			{
				return Rating.Rating.GOLD;
			}
			else if((m_MaximumTime - time) <= m_Description.GetSilverTime())
			{
				return Rating.Rating.SILVER;
			}
			else
			{
				return Rating.Rating.BRONZE;
			}
		}
		
		public float GetOpponentHealthPercent()
		{
			// Compares driver references to find the local driver's role.
			if(GetLocalDriver() == m_Racer){
				return m_CopHealth.GetHealthPercent();
			}else{
				return m_RacerHealth.GetHealthPercent();
			}
		}

		public float GetPlayerHealthPercent()
		{
			if(GetLocalDriver().IsRacer()){
				return m_RacerHealth.GetHealthPercent();
			}else{
				return m_CopHealth.GetHealthPercent(); 
			}
		}

		public override bool ChopperShouldLeavePatrol()
		{
			// The chopper leaves patrol while the escape countdown is running, that is, while the
			// racer is outside the distance before the final countdown.
			return m_CountDownTimer.Enabled();
		}

		public override bool DriverGoingWrongWay(Driver driver)
		{
			if(!IsInRace()) {
				return false;
			}

			// Only the cop can be reported going the wrong way: when the chase check returns
			// CHASING_FLEEING and the two cars' track directions differ.
			return (m_Cop == driver) && 
					CheckDriverChasingOtherDriver(driver, m_Racer) == DriverChasingReturn.CHASING_FLEEING &&
					!(m_Cop.GetTrackPositionComponent().GetDirection() == m_Racer.GetTrackPositionComponent().GetDirection());
		}

		public override RaycastDriver GetOpponent()
		{
			if(GetLocalDriver() == m_Racer){
				return m_Cop;
			}else{
				return m_Racer;
			}
		}
		
		/// <summary>
		/// Used by the normal intro's timed callback. The tutorial intro calls
		/// StartSoundsNoCopSounds instead.
		/// </summary>
		protected override void StartSounds()
		{
			base.StartSounds();
			StartCopSounds();
		}

		private void StartSoundsNoCopSounds()
		{
			base.StartSounds();
		}
		
		private void StartCopSounds()
		{
			m_Cop.GetSounds().StartSirenSound();
			// Plays the intro voice line for the racer's car along with the car intro effect.
			new global::sydaro.sound.Sound( "vo/intro/" + m_IntroVO,new btVector3( 0, 0, 0 ), true );
			new global::sydaro.sound.Sound( "effects/eventeffects/crackdown_carintro",new btVector3( 0, 0, 0 ), true );
			
		}

		public HealthComponent GetLocalDriverHealthComponent()
		{
			return GetLocalDriver().GetHealthComponent();
		}
		
		public HealthComponent GetOpponentHealthComponent()
		{
			return GetOpponent().GetHealthComponent();
		}

		public bool InOvertime()
		{
			// InRaceCallback clamps the race timer at zero, so this stays true once time runs out.
			return GetRaceTimer().GetSeconds() <= 0.0f;
		}

		public bool IsItTheFinalCountdown()
		{
			return m_ItsTheFinalCountdown;		
		}
	}
}
