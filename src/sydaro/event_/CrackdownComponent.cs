using System;
using System.Collections.Generic;
using bullet;
using general.components;
using cynovik;
using cynovik.app;
using cynovik.componentsold;
using cynovik.debug;
using cynovik.m3g;
using cynovik.serialization;
using sydaro.car;
using sydaro.debug;
using sydaro.driveractions;
using sydaro.event_.description;
using sydaro.event_.Rating;
using sydaro.event_.state;
using sydaro.gamedata;
using sydaro.multiplayer;
using sydaro.powerups;
using sydaro.sound;
using sydaro.track;
using Vectormath.Aos;
namespace sydaro.event_{
	public class CrackdownComponent : InterceptorBaseComponent
	{
		/// <summary>
		/// Per-opponent record kept in m_Opponents in load order. m_Enabled is true from
		/// SpawnOpponent until the defeat cinematic completes. m_Defeated is set by DefeatOpponent
		/// and cleared by OnReset and OnIntroComplete. m_TakedownTime holds race playing time in
		/// seconds at the takedown, and 0 until then.
		/// </summary>
		public class CrackdownOpponent
		{
			public RaycastDriver m_Racer;
			public HealthComponent m_Health;
			public bool m_Enabled;
			public bool m_Defeated;
			public float m_TakedownTime = 0f;
			public StartPositionComponent m_StartPosition;
			/// <summary>
			/// Taken from the car description's sound base name; an empty string makes
			/// PlaySpawnOpponentVO skip this opponent.
			/// </summary>
			public string m_IntroVO;
		}
		private const int SPAWN_DELAY_MILLIS = 2000;
		protected RaycastDriver m_Cop;
		protected RaycastDriver m_ActiveOpponent;
		protected HealthComponent m_ActiveOpponentHealth;
		protected HealthComponent m_CopHealth;
		protected StartPositionComponent m_CopStartPosition;
		/// <summary>
		/// List order is spawn order, because SpawnNextOpponent picks the first record that is not
		/// defeated.
		/// </summary>
		protected List<CrackdownComponent.CrackdownOpponent> m_Opponents = new List<CrackdownComponent.CrackdownOpponent>();
		/// <summary>
		/// Defeated racers that are still enabled in the world; CheckDisableDefeatedOpponents
		/// disables each one once it is off track or far enough from the cop.
		/// </summary>
		protected List<RaycastDriver> m_DefeatedActiveOpponentList = new List<RaycastDriver>();
		/// <summary>
		/// Set by DefeatOpponent when exactly one opponent remains, and cleared by InRaceCallback
		/// after it posts its event, so that event is posted once per occurrence.
		/// </summary>
		protected bool m_PostOneEnemyLeftEvent;
		/// <summary>
		/// Counts down from m_TotalTime. It is enabled only when the intro completes, and a reading
		/// of zero or less triggers the time-up outro.
		/// </summary>
		protected TimerComponent m_MainTimer;
		protected CinematicStateComponent m_DefeatOpponentState;
		protected CinematicStateComponent m_SpawnOpponentState;
		protected CinematicStateComponent m_TimeUpOutroState;
		protected CinematicStateComponent m_CompleteOutroState;
		protected RaceStateComponent m_ResultState;
		protected StartLineNameComponent m_StartLine;
		protected CrackdownDescriptionComponent m_Description;
		protected Random m_Random = new Random();
		protected string m_IntroVO;
		protected PursuitAction m_PursuitAction;
		protected float m_TotalTime;
		/// <summary>
		/// Milliseconds left before the next spawn. A positive value means a spawn is pending; zero
		/// or less means no spawn is scheduled.
		/// </summary>
		private int m_SpawnTimer;
		private static ComponentType result;
		public CrackdownComponent()
		{
			this.m_MainTimer = new TimerComponent();
		}
		public static ComponentType Type()
		{
			return CrackdownComponent.result;
		}
		public override ComponentType GetType()
		{
			return CrackdownComponent.Type();
		}
		public static Component Create()
		{
			return new CrackdownComponent();
		}
		/// <summary>
		/// Indexes in load order; an out-of-range idx throws from the List indexer.
		/// </summary>
		public RaycastDriver GetOpponent(int idx)
		{
			return this.m_Opponents[idx].m_Racer;
		}
		public override RaycastDriver GetCop()
		{
			return this.m_Cop;
		}
		/// <summary>
		/// No crackdown state is packed into or read from multiplayer race updates.
		/// </summary>
		public override void PrepareMultiplayerUpdate(RaceUpdate raceState)
		{
		}
		public override void ApplyMultiplayerUpdate(RaceUpdate raceState, Timestep delta)
		{
		}
		public HealthComponent GetLocalDriverHealthComponent()
		{
			return this.m_CopHealth;
		}
		/// <summary>
		/// Null while no opponent is active, for example during the spawn delay.
		/// </summary>
		public HealthComponent GetOpponentHealthComponent()
		{
			return this.m_ActiveOpponentHealth;
		}
		public TimerComponent GetCountdownTimer()
		{
			return this.m_MainTimer;
		}
		public RaycastDriver GetActiveOpponent()
		{
			return this.m_ActiveOpponent;
		}
		/// <summary>
		/// Each of the intro, time-up, complete and defeat states is looked up by name in the
		/// serialized object, and a placeholder with a fixed cinematic target is created when the
		/// lookup returns null. The spawn and result states are always built here.
		/// </summary>
		public void LoadData(cynovik.serialization.Object object_, ISceneLookup sceneDeserializer)
		{
			CinematicStateComponent cinematicStateComponent = base.GetRaceStateFromDatabase<CinematicStateComponent>(object_.GetObject("IntroState"), sceneDeserializer, CinematicStateComponent.Type());
			if (cinematicStateComponent == null)
			{
				// The placeholder intro gets an AnimatedIntroComponent on the same actor and
				// targets the start line.
				cinematicStateComponent = base.CreatePlaceholderState<CinematicStateComponent>();
				base.CreatePlaceholderState<AnimatedIntroComponent>(cinematicStateComponent.GetActorUnsafe());
				cinematicStateComponent.SetTarget(CinematicTarget.TARGET_START);
			}
			// Attached to the intro actor whether it was loaded or created, so StartSounds fires
			// at trigger time 2.5 in either case.
			TimedCallbackComponent timedCallbackComponent = base.CreatePlaceholderState<TimedCallbackComponent>(cinematicStateComponent.GetActorUnsafe());
			timedCallbackComponent.SetOnCompleteCallback(new CompleteCallback(this.StartSounds));
			timedCallbackComponent.SetTriggerTime(2.5f);
			base.SetIntroState(cinematicStateComponent);
			base.SetupIntroToShowEventDescription();
			InRaceStateComponent inRaceStateComponent = base.CreatePlaceholderState<InRaceStateComponent>();
			inRaceStateComponent.SetNPCState(RaceComponent.DriverStateMod.DRIVER_STATE_NONE);
			base.SetInRaceState(inRaceStateComponent);
			this.m_TimeUpOutroState = base.GetRaceStateFromDatabase<CinematicStateComponent>(object_.GetObject("TimeUpOutroState"), sceneDeserializer, CinematicStateComponent.Type());
			if (this.m_TimeUpOutroState == null)
			{
				this.m_TimeUpOutroState = base.CreatePlaceholderState<CinematicStateComponent>();
				this.m_TimeUpOutroState.SetTarget(CinematicTarget.TARGET_COP);
			}
			this.m_CompleteOutroState = base.GetRaceStateFromDatabase<CinematicStateComponent>(object_.GetObject("CompleteOutroState"), sceneDeserializer, CinematicStateComponent.Type());
			if (this.m_CompleteOutroState == null)
			{
				this.m_CompleteOutroState = base.CreatePlaceholderState<CinematicStateComponent>();
				this.m_CompleteOutroState.SetTarget(CinematicTarget.TARGET_RACER);
			}
			this.m_DefeatOpponentState = base.GetRaceStateFromDatabase<CinematicStateComponent>(object_.GetObject("DefeatOpponentState"), sceneDeserializer, CinematicStateComponent.Type());
			if (this.m_DefeatOpponentState == null)
			{
				this.m_DefeatOpponentState = base.CreatePlaceholderState<CinematicStateComponent>();
				this.m_DefeatOpponentState.SetTarget(CinematicTarget.TARGET_RACER);
			}
			// The spawn state has a SpawnCrackdownOpponentCinematicComponent and a callback at
			// trigger time 0.4 into PlaySpawnOpponentVO. That callback reads m_ActiveOpponent, so
			// SpawnOpponent must run before this state plays, as InRaceCallback ensures.
			this.m_SpawnOpponentState = base.CreatePlaceholderState<CinematicStateComponent>();
			SpawnCrackdownOpponentCinematicComponent component = new SpawnCrackdownOpponentCinematicComponent();
			this.m_SpawnOpponentState.GetActorUnsafe().AddComponent(component);
			TimedCallbackComponent spawnVOCallback = base.CreatePlaceholderState<TimedCallbackComponent>(this.m_SpawnOpponentState.GetActorUnsafe());
			spawnVOCallback.SetOnCompleteCallback(new CompleteCallback(this.PlaySpawnOpponentVO));
			spawnVOCallback.SetTriggerTime(0.4f);
			this.m_ResultState = base.CreatePlaceholderState<ResultStateComponent>();
		}
		/// <summary>
		/// Base race data is read first, then LoadData. The cast relies on the registered Create
		/// callback producing a CrackdownComponent; any other component gives null and LoadData
		/// throws.
		/// </summary>
		public static void Deserialize(Component component, cynovik.serialization.Object object_, SceneDeserializer sceneDeserializer)
		{
			RaceComponent.Deserialize(component, object_, sceneDeserializer);
			CrackdownComponent crackdownComponent = component as CrackdownComponent;
			crackdownComponent.LoadData(object_, sceneDeserializer);
		}
		/// <summary>
		/// InitialiseDrivers runs first because the chopper setup, GenerateStartPositions and
		/// SetupCinematicLocators all read m_Cop or m_Opponents. GenerateStartPositions also runs
		/// before base__Initialize.
		/// </summary>
		public override void Initialize(EventLoaderTask loader)
		{
			base.Initialize(loader);
			this.InitialiseDrivers(loader);
			this.m_Description = loader.GetRaceDescription().GetActorUnsafe().GetComponent<CrackdownDescriptionComponent>(CrackdownDescriptionComponent.Type());
			// The chopper is loaded only when the description asks for one and the event is not
			// multiplayer.
			if (this.m_Description.HasChopper() && !base.IsMultiplayer())
			{
				base.LoadChopper(loader);
				base.GetChopperComponent().SetCopDriver(base.GetLocalDriver());
				base.GetChopperComponent().ResetChopper();
			}
			this.m_TotalTime = this.m_Description.GetTotalTime();
			this.m_IntroVO = this.m_Description.GetIntroVO();
			base.SetNextState(base.GetIntroState());
			this.GenerateStartPositions(loader);
			base.base__Initialize(loader);
			this.InitialiseTakedownAction(loader);
			this.InitialiseEvadePursuitActions(loader);
			// On a new component no opponent has spawned yet, so the racer locator is null here.
			// OnStartRace and DefeatOpponent call SetupCinematicLocators again before the intro
			// and complete outro play.
			this.SetupCinematicLocators(base.GetIntroState());
			this.SetupCinematicLocators(this.m_TimeUpOutroState);
			this.SetupCinematicLocators(this.m_CompleteOutroState);
			base.GetIntroState().SetOnCompleteCallback(new RaceStateComponent.rsc_CompleteCallback(this.OnIntroComplete));
			this.m_TimeUpOutroState.SetOnCompleteCallback(new RaceStateComponent.rsc_CompleteCallback(this.OnOutroComplete));
			this.m_CompleteOutroState.SetOnCompleteCallback(new RaceStateComponent.rsc_CompleteCallback(this.OnOutroComplete));
			this.m_DefeatOpponentState.SetOnCompleteCallback(new RaceStateComponent.rsc_CompleteCallback(this.OnDefeatOpponentCinematicComplete));
			this.m_SpawnOpponentState.SetOnCompleteCallback(new RaceStateComponent.rsc_CompleteCallback(this.OnSpawnOpponentCinematicComplete));
			this.m_ResultState.SetOnCompleteCallback(new RaceStateComponent.rsc_CompleteCallback(this.OnResultStateComplete));
			base.GetInRaceState().SetOnFixedUpdateCallback(new RaceStateComponent.rsc_UpdateCallback(this.InRaceCallback));
			// Configured as a countdown from m_TotalTime but left disabled until OnIntroComplete.
			this.m_MainTimer.Reverse(true);
			this.m_MainTimer.SetSeconds(this.m_TotalTime);
			this.m_MainTimer.Disable();
		}
		/// <summary>
		/// Returns every driver to its start position, hides all opponents and clears their flags,
		/// empties the pending-disable list and resets every event state, so the event can be
		/// replayed from the intro.
		/// </summary>
		protected override void OnReset()
		{
			base.OnReset();
			this.m_Cop.GetSounds().StopSirenSound();
			base.GetLocalDriver().GetSounds().StopEngineSound();
			this.m_CopStartPosition.SetDriverToStartPosition();
			base.SetNextState(base.GetIntroState());
			foreach (CrackdownComponent.CrackdownOpponent current in this.m_Opponents)
			{
				current.m_Racer.SetEnabled(false);
				current.m_Enabled = false;
				current.m_Defeated = false;
				current.m_StartPosition.SetDriverToStartPosition();
			}
			this.m_DefeatedActiveOpponentList.Clear();
			this.m_DefeatOpponentState.Reset();
			this.m_SpawnOpponentState.Reset();
			this.m_SpawnOpponentState.Reset();
			this.m_TimeUpOutroState.Reset();
			this.m_CompleteOutroState.Reset();
			this.m_ResultState.Reset();
			// The cop's result defaults to an unrated failure; only DefeatOpponent upgrades it,
			// once a rating threshold is met.
			base.SetEventResult(this.m_Cop, new RatedEventResult(EventResultType.EventResultType.FAILURE, Rating.Rating.UNRATED));
		}
		/// <summary>
		/// OnReset already queues the intro, so AdvanceState enters it with freshly set locators.
		/// </summary>
		protected override void OnStartRace()
		{
			this.OnReset();
			this.SetupCinematicLocators(base.GetIntroState());
			base.AdvanceState();
		}
		/// <summary>
		/// Elapsed seconds are derived from the countdown: with m_TotalTime 180 and 135 seconds
		/// left, this returns 45.
		/// </summary>
		public override float GetRacePlayingTime()
		{
			return this.m_TotalTime - this.m_MainTimer.GetSeconds();
		}
		/// <summary>
		/// Restarts both countdowns at m_TotalTime. The race timer runs alongside m_MainTimer and
		/// is used only for the 60 and 30 second warnings in InRaceCallback.
		/// </summary>
		protected override void OnIntroComplete()
		{
			base.base__OnIntroComplete();
			base.SetNextState(base.GetInRaceState());
			this.m_MainTimer.SetSeconds(this.m_TotalTime);
			this.m_MainTimer.Enable();
			base.GetRaceTimer().Enable();
			base.GetRaceTimer().Reverse(true);
			base.GetRaceTimer().SetSeconds(this.m_TotalTime);
			this.m_PostOneEnemyLeftEvent = false;
			foreach (CrackdownComponent.CrackdownOpponent current in this.m_Opponents)
			{
				current.m_Enabled = false;
				current.m_Defeated = false;
				current.m_TakedownTime = 0f;
				current.m_Racer.SetEnabled(false);
			}
			// The first opponent spawns once InRaceCallback has counted these 2000 ms down.
			this.m_SpawnTimer = 2000;
			base.AdvanceState();
		}
		/// <summary>
		/// Returns true for an empty opponent list.
		/// </summary>
		private bool DefeatedAllRacers()
		{
			using (List<CrackdownComponent.CrackdownOpponent>.Enumerator enumerator = this.m_Opponents.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					CrackdownComponent.CrackdownOpponent current = enumerator.Current;
					if (!current.m_Defeated)
					{
						return false;
					}
				}
			}
			return true;
		}
		/// <summary>
		/// Called from InRaceCallback when the active opponent's health reaches zero. A single pass
		/// over m_Opponents both defeats the record matching m_ActiveOpponent and counts every
		/// defeated record, so defeatedCount includes this takedown.
		/// </summary>
		protected void DefeatOpponent()
		{
			int defeatedCount = 0;
			using (List<CrackdownComponent.CrackdownOpponent>.Enumerator enumerator = this.m_Opponents.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					CrackdownComponent.CrackdownOpponent current = enumerator.Current;
					if (current.m_Racer == this.m_ActiveOpponent)
					{
						current.m_Defeated = true;
						this.m_Cop.GetVehicleActor().GetComponent<EventsComponent>(EventsComponent.Type()).OnEvent(new CrackdownTakedownEvent());
						current.m_TakedownTime = this.GetRacePlayingTime();
						// The AI controller is deactivated before the intro/outro controller takes
						// over, so it stops driving the defeated car.
						current.m_Racer.GetController().SetActive(false);
						if (current.m_Racer.GetIntroOutroController() != null)
						{
							current.m_Racer.SetController(current.m_Racer.GetIntroOutroController());
						}
						PowerUpManager powerUpManager = current.m_Racer.GetPowerUpManager();
						if (powerUpManager != null)
						{
							powerUpManager.CancelAllPowerUps();
						}
						current.m_Racer.GetRaycastCarComponent().GetActorUnsafe().GetComponent<EngineComponent>(EngineComponent.Type()).DisableNitro();
						// Each defeated racer records an unrated failure, and the cop drops
						// power-ups aimed at it.
						base.SetEventResult(current.m_Racer, new RatedEventResult(EventResultType.EventResultType.FAILURE, Rating.Rating.UNRATED));
						PowerUpManager copPowerUpManager = this.m_Cop.GetPowerUpManager();
						if (copPowerUpManager != null)
						{
							copPowerUpManager.CancelPowerUpsTargettingDriver(this.m_ActiveOpponent);
						}
					}
					if (current.m_Defeated)
					{
						defeatedCount++;
					}
				}
			}
			// Exactly one opponent left: with 4 opponents and 3 defeated the flag is set. With a
			// single opponent the count can never equal 0 after a takedown, so the flag is not
			// set.
			if (defeatedCount == this.m_Opponents.Count - 1)
			{
				this.m_PostOneEnemyLeftEvent = true;
			}
			// The rating uses the total defeated so far. When it is UNRATED the cop's result stays
			// at the failure set by OnReset.
			Rating.Rating rating = this.CalculateRating(defeatedCount);
			if (rating != Rating.Rating.UNRATED)
			{
				base.SetEventResult(this.m_Cop, new RatedEventResult(EventResultType.EventResultType.SUCCESS, rating));
			}
			this.m_ActiveOpponent.SetVisibility(true);
			// The last takedown queues the complete outro and completes the race, and an AI-driven
			// cop is braked. Otherwise the defeat cinematic starts at once and the cop is handed
			// to its intro/outro controller until OnDefeatOpponentCinematicComplete restores the
			// in-race controller.
			if (this.DefeatedAllRacers())
			{
				this.SetupCinematicLocators(this.m_CompleteOutroState);
				base.SetNextState(this.m_CompleteOutroState);
				base.CompleteRace();
				AICarController aICarController = this.m_Cop.GetController() as AICarController;
				if (aICarController != null)
				{
					aICarController.ForceBrakes();
					return;
				}
			}
			else
			{
				this.m_DefeatOpponentState.Reset();
				this.SetupCinematicLocators(this.m_DefeatOpponentState);
				base.SetNextState(this.m_DefeatOpponentState);
				base.AdvanceState();
				this.m_Cop.SetController(this.m_Cop.GetIntroOutroController());
			}
		}
		/// <summary>
		/// Thresholds are checked from gold down and the first one met wins. For example, with gold
		/// 5, silver 3 and bronze 1, a count of 3 gives SILVER and 0 gives UNRATED.
		/// </summary>
		public Rating.Rating CalculateRating(int count)
		{
			if (count >= this.m_Description.GetGoldOpponentsToBeat())
			{
				return Rating.Rating.GOLD;
			}
			if (count >= this.m_Description.GetSilverOpponentsToBeat())
			{
				return Rating.Rating.SILVER;
			}
			if (count >= this.m_Description.GetBronzeOpponentsToBeat())
			{
				return Rating.Rating.BRONZE;
			}
			return Rating.Rating.UNRATED;
		}
		public int GetOpponentCount()
		{
			return this.m_Opponents.Count;
		}
		public int GetNumTakedowns()
		{
			int numTakedowns = 0;
			using (List<CrackdownComponent.CrackdownOpponent>.Enumerator enumerator = this.m_Opponents.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					CrackdownComponent.CrackdownOpponent current = enumerator.Current;
					if (current.m_Defeated)
					{
						numTakedowns++;
					}
				}
			}
			return numTakedowns;
		}
		/// <summary>
		/// Returns -1 for an index at or beyond the count; a negative index reaches the List
		/// indexer and throws.
		/// </summary>
		public float GetOpponentTakedownTime(int index)
		{
			if (index < this.GetOpponentCount())
			{
				return this.m_Opponents[index].m_TakedownTime;
			}
			return -1f;
		}
		public void InitialiseTakedownAction(EventLoaderTask loader)
		{
			DriverActionManager driverActionManager = loader.GetDriverActionManager();
			TakedownAction a = new TakedownAction(loader.GetNFSScene(), driverActionManager, "TakedownAction");
			driverActionManager.AddDriverAction(a);
		}
		/// <summary>
		/// The defeated racer is not disabled here. It is queued in m_DefeatedActiveOpponentList
		/// for CheckDisableDefeatedOpponents, and its controller is deactivated and the flip flags
		/// given by 4 are disabled.
		/// </summary>
		public void OnDefeatOpponentCinematicComplete()
		{
			this.m_Cop.GetCarPosition();
			using (List<CrackdownComponent.CrackdownOpponent>.Enumerator enumerator = this.m_Opponents.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					CrackdownComponent.CrackdownOpponent current = enumerator.Current;
					if (current.m_Racer == this.m_ActiveOpponent)
					{
						current.m_Racer.DisableFlipFlags(4);
						current.m_Racer.GetController().SetActive(false);
						current.m_Enabled = false;
						this.m_DefeatedActiveOpponentList.Add(current.m_Racer);
						break;
					}
				}
			}
			// Clearing the health reference stops InRaceCallback from calling DefeatOpponent again
			// and stops the health voice checks until the next spawn.
			this.m_ActiveOpponent = null;
			this.m_ActiveOpponentHealth = null;
			this.m_Cop.SetController(this.m_Cop.GetInRaceController());
			// Restarts the 2000 ms delay before SpawnNextOpponent brings in the next opponent.
			this.m_SpawnTimer = 2000;
			base.SetNextState(base.GetInRaceState());
			base.AdvanceState();
		}
		/// <summary>
		/// Replaces the intro/outro controller set by SpawnOpponent with the in-race controller. A
		/// racer without an in-race controller keeps driving with its current one.
		/// </summary>
		protected virtual void OnSpawnOpponentCinematicComplete()
		{
			if (this.m_ActiveOpponent.GetInRaceController() != null)
			{
				this.m_ActiveOpponent.SetController(this.m_ActiveOpponent.GetInRaceController());
				this.m_ActiveOpponent.GetController().SetActive(true);
			}
			base.SetNextState(base.GetInRaceState());
			base.AdvanceState();
		}
		protected override void OnOutroComplete()
		{
			base.base__OnOutroComplete();
			base.AdvanceState();
		}
		protected override void OnResultStateComplete()
		{
			base.base__OnResultStateComplete();
			base.AdvanceState();
		}
		/// <summary>
		/// After a full clear, roadblock power-ups stay active; in every other ending all power-ups
		/// are cancelled. Both paths keep the power-up graphics after deactivation.
		/// </summary>
		protected override void OnRaceEnded()
		{
			base.base__OnRaceEnded();
			if (base.GetNextState() == this.m_CompleteOutroState)
			{
				foreach (Driver current in base.GetDrivers())
				{
					PowerUpManager powerUpManager = current.GetPowerUpManager();
					if (powerUpManager != null)
					{
						powerUpManager.KeepGraphicAfterDeactivatedAllPowerUps();
						powerUpManager.CancelNonRoadBlockPowerUps();
					}
				}
			}
			else
			{
				foreach (Driver current in base.GetDrivers())
				{
					PowerUpManager powerUpManager = current.GetPowerUpManager();
					if (powerUpManager != null)
					{
						powerUpManager.KeepGraphicAfterDeactivatedAllPowerUps();
						powerUpManager.CancelAllPowerUps();
					}
				}
			}
			base.GetLocalDriver().GetSounds().StopEngineSound();
			// Without a queued outro the result state is entered directly. Otherwise the outro is
			// entered and the result state is queued behind it, so OnOutroComplete's AdvanceState
			// reaches the result.
			if (base.GetNextState() == null)
			{
				base.SetNextState(this.m_ResultState);
				base.AdvanceState();
				return;
			}
			base.AdvanceState();
			base.SetNextState(this.m_ResultState);
		}
		public override RaycastDriver GetOpponent()
		{
			return this.m_ActiveOpponent;
		}
		/// <summary>
		/// Throws a NullReferenceException while no opponent is active.
		/// </summary>
		public float GetOpponentHealthPercent()
		{
			return this.m_ActiveOpponentHealth.GetHealthPercent();
		}
		public float GetPlayerHealthPercent()
		{
			return this.m_CopHealth.GetHealthPercent();
		}
		/// <summary>
		/// Runs from the intro's timed callback; the intro voice line plays only when the
		/// description gave a non-empty name.
		/// </summary>
		protected override void StartSounds()
		{
			base.base__StartSounds();
			this.m_Cop.GetSounds().StartSirenSound();
			if (this.m_IntroVO.Length > 0)
			{
				new Sound("vo/intro/" + this.m_IntroVO, new btVector3(0f, 0f, 0f), true);
			}
		}
		/// <summary>
		/// Fixed-step handler for the in-race state. Its steps run in this order: one-left event,
		/// time-up check, spawn countdown, cleanup of defeated racers, defeat check, health voice
		/// lines, timer updates, then time warnings.
		/// </summary>
		public void InRaceCallback(Timestep timestep)
		{
			base.InRaceCallback(timestep);
			if (this.m_PostOneEnemyLeftEvent)
			{
				base.GetLocalDriver().PostEvent(new BaseEvent(1140));
				this.m_PostOneEnemyLeftEvent = false;
			}
			// Does not return, so the rest of this step still runs after the time-up outro is
			// queued.
			if (this.m_MainTimer.GetSeconds() <= 0f)
			{
				if (this.GetOpponent() != null)
				{
					this.GetOpponent().SetEnabled(false);
				}
				base.SetNextState(this.m_TimeUpOutroState);
				base.CompleteRace();
			}
			// Counts the delay down by each step's milliseconds; with 16 ms steps, 2000 ms lasts
			// 125 steps. Once it reaches zero or less it stays there, so only one spawn happens
			// until the timer is set to 2000 again.
			if (0 < this.m_SpawnTimer)
			{
				this.m_SpawnTimer -= timestep.GetMilliseconds();
				if (this.m_SpawnTimer <= 0)
				{
					this.SpawnNextOpponent();
					// The state is reset and its locators are set after SpawnNextOpponent, so the
					// cinematic targets the newly active racer.
					this.m_SpawnOpponentState.Reset();
					this.SetupCinematicLocators(this.m_SpawnOpponentState);
					base.SetNextState(this.m_SpawnOpponentState);
					base.AdvanceState();
				}
			}
			if (this.m_DefeatedActiveOpponentList.Count != 0)
			{
				this.CheckDisableDefeatedOpponents();
			}
			if (this.m_ActiveOpponentHealth != null && this.m_ActiveOpponentHealth.GetHealth() <= 0f)
			{
				this.DefeatOpponent();
			}
			// Each line plays once per opponent, because SpawnOpponent clears both flags. If a hit
			// drops health from 60% to 20%, the critical line plays on that step and the low line
			// on the next step, because the else branch is only reached once the critical flag is
			// set.
			if (this.m_ActiveOpponentHealth != null && this.m_ActiveOpponentHealth.GetHealthPercent() > 0f)
			{
				if (!this.m_PlayedCriticalHealthVO && this.m_ActiveOpponentHealth.GetHealthPercent() <= 25f)
				{
					this.m_Cop.GetSounds().PlayVOCareer("racer_health/critical", CarSoundComponent.VOPriority.Notification);
					this.m_PlayedCriticalHealthVO = true;
				}
				else
				{
					if (!this.m_PlayedLowHealthVO && this.m_ActiveOpponentHealth.GetHealthPercent() <= 50f)
					{
						this.m_Cop.GetSounds().PlayVOCareer("racer_health/low", CarSoundComponent.VOPriority.Notification);
						this.m_PlayedLowHealthVO = true;
					}
				}
			}
			// The timers advance after the checks above, so those checks see values from the
			// previous step.
			this.m_MainTimer.Update(timestep);
			if (this.m_ActiveOpponentHealth != null)
			{
				this.m_ActiveOpponentHealth.Update(timestep);
			}
			this.m_CopHealth.Update(timestep);
			// The previous reading is kept so a crossing can be detected: going from 60.01 to
			// 59.99 posts the 60-second event once. That branch returns, so a single step crossing
			// both 60 and 30 posts only the first event.
			float seconds = base.GetRaceTimer().GetSeconds();
			base.GetRaceTimer().Update(timestep);
			if (base.GetRaceTimer().GetSeconds() < 0f)
			{
				base.GetRaceTimer().SetSeconds(0f);
				return;
			}
			if (seconds > 60f && base.GetRaceTimer().GetSeconds() <= 60f)
			{
				base.GetLocalDriver().PostEvent(new BaseEvent(1134));
				return;
			}
			if (seconds > 30f && base.GetRaceTimer().GetSeconds() <= 30f)
			{
				base.GetLocalDriver().PostEvent(new BaseEvent(1135));
			}
		}
		/// <summary>
		/// The racer locator is the active opponent and may be null.
		/// </summary>
		public void SetupCinematicLocators(CinematicStateComponent state)
		{
			state.SetRacer(this.GetOpponent());
			state.SetCop(this.m_Cop);
			state.SetStartLinePosition(this.al.GetLinePosition());
			state.SetTrackComponent(this.m_NfsScene.GetTrackComponent());
		}
		/// <summary>
		/// The cop uses the player's selected car for the selected career, flagged as a cop, with
		/// the player controller, and its maximum health comes from Tweaks. Each opponent prefab is
		/// read from "/published/cars/" plus its prefab name, named Opp0, Opp1 and so on, given a
		/// racer AI controller, and its maximum health comes from the description. Maximum health
		/// is set only when a HealthComponent is found.
		/// </summary>
		public void InitialiseDrivers(EventLoaderTask loader)
		{
			Controller controller = base.CreatePlayerController(loader);
			sydaro.gamedata.CareerType.CareerType selectedCareer = Application.GetApplication().GetProgressionManager().GetSelectedCareer();
			string selectedCar = Application.GetApplication().GetProgressionManager().GetSelectedCar(selectedCareer);
			CarDescriptionComponent carDescription = Application.GetApplication().GetGameDescription().GetCarDescription(selectedCar, selectedCareer);
			carDescription.SetIsCop(true);
			this.m_Cop = base.LoadCar(loader, "Cop", carDescription, controller, true, Color.WHITE);
			this.m_CopHealth = this.m_Cop.GetVehicleActor().GetComponent<HealthComponent>(HealthComponent.Type());
			if (this.m_CopHealth != null)
			{
				this.m_CopHealth.SetMaxHealth(Tweaks.GetCrackdownCopHealth());
			}
			OpponentsComponent opponentsComponent = loader.GetRaceDescription().GetActor().GetComponent<OpponentsComponent>(OpponentsComponent.Type());
			List<OpponentsComponent.OpponentDescription> opponentList = opponentsComponent.GetOpponentList();
			string objectName = "/published/cars/";
			ObjectCache m3GCache = Application.GetApplication().GetM3GCache();
			for (int i = 0; i < opponentList.Count; i++)
			{
				Actor actor = SceneDeserializer.DeserializePrefab(objectName + opponentList[i].m_PrefabName, "root", m3GCache);
				CarDescriptionComponent opponentCarDescription = actor.GetComponent<CarDescriptionComponent>(CarDescriptionComponent.Type());
				CrackdownComponent.CrackdownOpponent crackdownOpponent = new CrackdownComponent.CrackdownOpponent();
				opponentCarDescription.SetIsCop(false);
				string name = Format_.Format("Opp{0}", i);
				crackdownOpponent.m_Racer = base.LoadCar(loader, name, opponentCarDescription, base.CreateRacerAIController(loader, opponentList[i]), false, opponentList[i].m_Color);
				crackdownOpponent.m_Health = crackdownOpponent.m_Racer.GetVehicleActor().GetComponent<HealthComponent>(HealthComponent.Type());
				crackdownOpponent.m_IntroVO = opponentCarDescription.GetSoundBaseName();
				if (crackdownOpponent.m_Health != null)
				{
					crackdownOpponent.m_Health.SetMaxHealth(opponentList[i].m_Health);
				}
				this.m_Opponents.Add(crackdownOpponent);
			}
		}
		/// <summary>
		/// The cop gets the arguments 2, 1 and -2. Opponent i gets 1, i % 2 and 2 - 4i: i=0 gives 0
		/// and 2, i=1 gives 1 and -2, i=2 gives 0 and -6.
		/// </summary>
		public void GenerateStartPositions(EventLoaderTask loader)
		{
			TrackComponent trackComponent = this.m_NfsScene.GetTrackComponent();
			this.m_CopStartPosition = new StartPositionComponent(this.m_Cop, trackComponent, this.al.GetLinePosition(), 2, 1f, -2f);
			for (int i = 0; i < this.m_Opponents.Count; i++)
			{
				CrackdownComponent.CrackdownOpponent crackdownOpponent = this.m_Opponents[i];
				crackdownOpponent.m_StartPosition = new StartPositionComponent(this.m_Opponents[i].m_Racer, trackComponent, this.al.GetLinePosition(), 1, (float)(i % 2), (float)(2 - i * 4));
			}
		}
		/// <summary>
		/// Must run before any spawn, since SpawnOpponent adds each racer to m_PursuitAction.
		/// </summary>
		public void InitialiseEvadePursuitActions(EventLoaderTask loader)
		{
			DriverActionManager driverActionManager = loader.GetDriverActionManager();
			driverActionManager.SetIsPlayingRacer(false);
			this.m_PursuitAction = new PursuitAction(loader.GetNFSScene(), driverActionManager, "PursuitAction");
			driverActionManager.AddDriverAction(this.m_PursuitAction);
		}
		public override bool ChopperShouldLeavePatrol()
		{
			// The chopper leaves patrol only while racing and while the active opponent is
			// enabled.
			return this.IsInRace() && this.m_ActiveOpponent != null && this.m_ActiveOpponent.IsEnabled();
		}
		public override bool DriverGoingWrongWay(Driver driver)
		{
			// Wrong way applies only to the local driver, when the chase check reports
			// CHASING_FLEEING and its track direction differs from the active opponent's.
			return this.IsInRace() && this.m_ActiveOpponent != null && base.GetLocalDriver() == driver && base.CheckDriverChasingOtherDriver(driver, this.m_ActiveOpponent) == InterceptorBaseComponent.DriverChasingReturn.CHASING_FLEEING && base.GetLocalDriver().GetTrackPositionComponent().GetDirection() != this.m_ActiveOpponent.GetTrackPositionComponent().GetDirection();
		}
		protected override void PostCompletionEvent(Rating.Rating rating)
		{
			base.GetLocalDriver().PostEvent(new WinCrackdownEvent(rating));
		}
		/// <summary>
		/// When every opponent is defeated, nothing is spawned and m_ActiveOpponent keeps its
		/// current value.
		/// </summary>
		public void SpawnNextOpponent()
		{
			using (List<CrackdownComponent.CrackdownOpponent>.Enumerator enumerator = this.m_Opponents.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					CrackdownComponent.CrackdownOpponent current = enumerator.Current;
					if (!current.m_Defeated)
					{
						this.SpawnOpponent(current);
						break;
					}
				}
			}
		}
		/// <summary>
		/// Makes the opponent active with full health and places it on the cop's path at a random
		/// distance ahead. It starts under its intro/outro controller and becomes a pursuit and
		/// chopper target.
		/// </summary>
		public void SpawnOpponent(CrackdownComponent.CrackdownOpponent opponent)
		{
			RaycastDriver racer = opponent.m_Racer;
			this.m_ActiveOpponent = racer;
			this.m_ActiveOpponentHealth = opponent.m_Health;
			this.m_ActiveOpponentHealth.Reset();
			new Sound("effects/eventeffects/crackdown_carintro", new btVector3(0f, 0f, 0f), true);
			racer.SetEnabled(true);
			racer.SetVisibility(true);
			opponent.m_Enabled = true;
			float lateralOffset = 0f;
			// The AI intro/outro controller's lateral offset becomes the spawn's lateral spline
			// offset; without one the racer spawns at offset 0.
			Controller introOutroController = racer.GetIntroOutroController();
			if (introOutroController != null)
			{
				racer.SetController(introOutroController);
				AICarController aICarController = introOutroController as AICarController;
				if (aICarController != null)
				{
					lateralOffset = aICarController.GetSteeringAssistController().GetLateralOffset();
				}
			}
			racer.GetController().SetActive(true);
			this.m_PursuitAction.AddTargetToPursuit(racer);
			if (base.GetChopperComponent() != null)
			{
				base.GetChopperComponent().SetTargetDriver(racer);
			}
			TrackSplineCoordinate distance = new TrackSplineCoordinate(this.CalculateRandomSpawnDistance(), lateralOffset);
			// The cop's path is assigned before the coordinate is applied, because
			// CalculateRandomSpawnDistance returns a distance on that path.
			racer.GetTrackPositionComponent().SetPath(this.m_Cop.GetTrackPositionComponent().GetPath());
			racer.GetTrackPositionComponent().UpdateFromSplineCoordinate(distance);
			TrackSplinePointInfo splinePointInfo = racer.GetTrackPositionComponent().GetSplinePointInfo();
			Vector3 position = new Vector3(splinePointInfo.GetPosition());
			// The spline point is on the road surface, so the chassis rest height lifts the car to
			// ride height.
			position.mY += racer.GetRaycastCarComponent().GetChassisRestHeight();
			racer.GetRigidBodyComponent().SetPosition(position);
			racer.SetCarPosition(position);
			TrackCarDirection.CarDirection direction = this.m_Cop.GetTrackPositionComponent().GetDirection();
			Vector3 heading = splinePointInfo.GetTangent();
			// A cop travelling backward along the spline makes the racer face and move against the
			// tangent.
			if (direction == TrackCarDirection.CarDirection.DIRECTION_BACKWARD)
			{
				heading = -splinePointInfo.GetTangent();
			}
			racer.SetCarToFaceDown(heading);
			// Speed is at least 20: a cop speed of 12 gives 20, and 35 gives 35.
			racer.SetCarVelocity(heading * Math.Max(20f, this.m_Cop.GetSpeed()));
			// The physics step transform is taken from the new world transform so the teleport is
			// not treated as motion.
			racer.GetRigidBodyComponent().SetInitialPhysicsStepTransform(racer.GetVehicleActor().GetTransformComponent().GetWorldTransform());
			this.m_PlayedLowHealthVO = false;
			this.m_PlayedCriticalHealthVO = false;
		}
		/// <summary>
		/// Fires at trigger time 0.4 into the spawn cinematic and plays the active opponent's intro
		/// line on the local driver's sounds at critical priority.
		/// </summary>
		public void PlaySpawnOpponentVO()
		{
			if (this.m_ActiveOpponent != null)
			{
				using (List<CrackdownComponent.CrackdownOpponent>.Enumerator enumerator = this.m_Opponents.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						CrackdownComponent.CrackdownOpponent current = enumerator.Current;
						if (this.m_ActiveOpponent == current.m_Racer)
						{
							if (current.m_IntroVO.Length <= 0)
							{
								break;
							}
							base.GetLocalDriver().GetSounds().PlayVOCanonical("vo/intro/" + current.m_IntroVO, CarSoundComponent.VOPriority.Critical);
							break;
						}
					}
				}
			}
		}
		/// <summary>
		/// Works in main-path distances. A uniform random offset in [min, max) from Tweaks is
		/// negated when travelling backward and added to the cop's mapped distance, then normalised
		/// to the path length. For example, with min 100, max 200 and NextDouble 0.5, a forward cop
		/// at 900 gives 1050.
		/// </summary>
		public float CalculateRandomSpawnDistance()
		{
			TrackPositionComponent trackPositionComponent = this.m_Cop.GetTrackPositionComponent();
			float mainPathDistance = trackPositionComponent.GetPath().MapCurrentPathToMainPath(trackPositionComponent.GetSplineCoordinate().GetDistance());
			TrackCarDirection.CarDirection direction = trackPositionComponent.GetDirection();
			PathComponent mainPath = trackPositionComponent.GetPath().GetMainPath();
			float spawnDistance = (float)(this.m_Random.NextDouble() * (Tweaks.GetCrackdownMaxSpawnDistance() - Tweaks.GetCrackdownMinSpawnDistance())) + Tweaks.GetCrackdownMinSpawnDistance();
			if (direction == TrackCarDirection.CarDirection.DIRECTION_BACKWARD)
			{
				spawnDistance = -spawnDistance;
			}
			spawnDistance = mainPath.GetNormalisedDistance(spawnDistance + mainPathDistance);
			float searchStep = (direction == TrackCarDirection.CarDirection.DIRECTION_BACKWARD) ? -10f : 10f;
			// Up to ten candidates are tested for a clear 20-unit window, each failure moving 10
			// units further in the travel direction. After ten failures the last candidate, 100
			// units past the first, is returned without a check.
			for (int i = 0; i < 10; i++)
			{
				if (this.GetNFSScene().IsSpawnPointClear(spawnDistance - 10f, spawnDistance + 10f))
				{
					break;
				}
				spawnDistance = mainPath.GetNormalisedDistance(spawnDistance + searchStep);
			}
			return trackPositionComponent.GetPath().MapMainPathToCurrentPath(spawnDistance);
		}
		/// <summary>
		/// Nothing is checked while the cop is off track. A queued racer that is off track is
		/// disabled. One on track is disabled when its main-path separation from the cop is over
		/// 300 and under the path length minus 300, so on a looped path of 5000 a cop at 100 and a
		/// racer at 4900 (4800 apart, really 200 across the start) are kept.
		/// </summary>
		public void CheckDisableDefeatedOpponents()
		{
			TrackPositionComponent trackPositionComponent = this.m_Cop.GetTrackPositionComponent();
			if (!trackPositionComponent.IsOnTrack())
			{
				return;
			}
			PathComponent mainPath = trackPositionComponent.GetPath().GetMainPath();
			float mainPathDistance = trackPositionComponent.GetMainPathDistance();
			List<RaycastDriver> remainingOpponents = new List<RaycastDriver>();
			bool disabledAny = false;
			foreach (RaycastDriver current in this.m_DefeatedActiveOpponentList)
			{
				TrackPositionComponent opponentTrackPosition = current.GetTrackPositionComponent();
				if (opponentTrackPosition.IsOnTrack())
				{
					float opponentMainPathDistance = current.GetTrackPositionComponent().GetMainPathDistance();
					float distanceApart = Math.Abs(mainPathDistance - opponentMainPathDistance);
					if (300f < distanceApart && distanceApart < mainPath.GetLength() - 300f)
					{
						current.SetEnabled(false);
						disabledAny = true;
					}
					else
					{
						remainingOpponents.Add(current);
					}
				}
				else
				{
					current.SetEnabled(false);
					disabledAny = true;
				}
			}
			// The list is replaced only when something was disabled; otherwise it is left as it
			// was.
			if (disabledAny)
			{
				this.m_DefeatedActiveOpponentList.Clear();
				this.m_DefeatedActiveOpponentList = remainingOpponents;
				return;
			}
			remainingOpponents.Clear();
		}
		/// <summary>
		/// Registers the component type with its parent type and the create and deserialize
		/// callbacks; Type() returns it.
		/// </summary>
		static CrackdownComponent()
		{
			CrackdownComponent.result = new ComponentType("CrackdownComponent", InterceptorBaseComponent.Type(), new ComponentType.CreateCallback(CrackdownComponent.Create), new ComponentType.DeserializeCallback(CrackdownComponent.Deserialize));
		}
	}
}
