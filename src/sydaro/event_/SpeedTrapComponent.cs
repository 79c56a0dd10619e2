/*
 * Runs a timed speed trap event for the local driver. Each check line crossed in sequence adds the
 * car's speed in whole MPH to a running score. Crossing every line before the countdown drops
 * below zero earns a gold, silver or bronze rating from the description's thresholds. Per-driver
 * progress lives in m_SpeedTrapInfos, which Initialize fills and OnReset clears. After the first
 * line is crossed, a CopSpawner enables a pursuing cop, and InRaceCallback ticks the timer, health
 * and a busted countdown each frame. LoseRace reads that countdown and the racer's health to pick
 * a crash, busted or plain lose outro, while cinematic states swap the player between intro/outro
 * and in-race controllers.
 */
using System;
using System.Collections.Generic;
using System.Text;
using cynovik;
using cynovik.componentsold;
using cynovik.serialization;
using general.components;
using cynovik.app;
using cynovik.m3g;
using bullet;

using Vectormath.Aos;

using sydaro.gamedata;
using sydaro.car;
using sydaro.event_.description;
using sydaro.event_.state;
using sydaro.layers;
using sydaro.track;
using sydaro.sound;
using sydaro.powerups;
using sydaro.driveractions;

using sydaro.event_.Rating;
using sydaro.multiplayer;
using Microsoft.Xna.Framework.GamerServices;

using Object = cynovik.serialization.Object;

namespace sydaro.event_
{
	//a racer must cross all check lines within a time limit to succeed at this event
	public class SpeedTrapComponent : CheckpointRaceComponent
	{
		/// <summary>
		/// Registers the component under its name with CheckpointRaceComponent as parent type,
		/// wiring Create to build instances and Deserialize to load them; Type() and GetType() both
		/// return this one shared instance.
		/// </summary>
		static ComponentType result = new ComponentType(
			"SpeedTrapComponent",
			CheckpointRaceComponent.Type(),
			new ComponentType.CreateCallback(Create),
			new ComponentType.DeserializeCallback(Deserialize));


		//private list of state components used to track speed trap info for each driver
		private List<SpeedTrapInfo> m_SpeedTrapInfos = new List<SpeedTrapInfo>();

		//dispatch callback for crossed check line events
		private EventDispatch.DispathEventToTypeCallback OnCrossedCheckLineDelegate;

		//specific state callbacks
		private CinematicStateComponent m_RacerCrashOutroState;
		/// <summary>
		/// Played when the busted countdown reaches zero; LoadData attaches a timed callback to it
		/// that runs PlayBlueFlash.
		/// </summary>
		private CinematicStateComponent m_RacerBustedOutroState;
		/// <summary>
		/// Played when the CopSpawner reports a cop crash; its completion returns to racing instead
		/// of ending the event.
		/// </summary>
		private CinematicStateComponent m_CopCrashOutroState;
		/// <summary>
		/// Never read from data: LoadData builds it as a placeholder. It is shown when the cop
		/// spawns, and its completion hands the cop its in-race controller and re-enables traffic.
		/// </summary>
		private CinematicStateComponent m_SpawnOpponentState;

		//pointer to the description component of the event
		private SpeedTrapDescriptionComponent m_Description;

		//desc/controller/component for racer cop
		private RaycastDriver m_Cop;
		/// <summary>
		/// Taken from the cop's vehicle actor in LoadCop; OnReset resets it and InRaceCallback
		/// updates it each frame.
		/// </summary>
		private HealthComponent m_CopHealth;

		//controller to spawn and remove cop
		private CopSpawner m_CopSpawner;
		//name of cop sounds. Taken from the SuperCop implementation
		private string m_CopCarSoundName;
		//copy of the adder duration threshold. Used for local calcs, counting frame delta.
		private float m_RacerCaughtCountdownTimeSecs;
		/// <summary>
		/// Kept so OnInRaceCinematicComplete can post the latest check line message when a
		/// cinematic held it back.
		/// </summary>
		private string m_LastCheckLineNotificationString;
		/// <summary>
		/// Set when a line is crossed outside the in-race state and outside a speed trap outro;
		/// cleared once the message is finally posted.
		/// </summary>
		private bool m_DisplayCheckLineNotificationAfterCinematic = false;
		/// <summary>
		/// Timer value at which the three-lines-left event fires, recorded on a crossing;
		/// OnIntroComplete sets it to -1 as the unset value.
		/// </summary>
		private float m_Post3RemainingTime;
		/// <summary>
		/// Like m_Post3RemainingTime but recorded when one line is left; it drives the cop-spawning
		/// timer event.
		/// </summary>
		private float m_Post1RemainingTime;

		/// <summary>
		/// Latch so the low health voice line and event play once per attempt; OnReset clears it.
		/// </summary>
		private bool m_PlayedLowHealthVO;
		/// <summary>
		/// Latch for the critical health voice line, checked before the low one in InRaceCallback.
		/// </summary>
		private bool m_PlayedCriticalHealthVO;

		/// <summary>
		/// Binds the dispatch delegate once so OnEvent reuses it, and seeds the busted countdown
		/// from the tweak value; the cop fields stay null until LoadCop runs in Initialize.
		/// </summary>
		public SpeedTrapComponent()
		{
			OnCrossedCheckLineDelegate = this.OnCrossedCheckLine;
			m_Cop = null;
            m_CopHealth = null;
            m_RacerCaughtCountdownTimeSecs = debug.Tweaks.GetInterceptorCatchRacerCatchTimeSeconds();
            m_CopCarSoundName = null;
            m_PlayedCriticalHealthVO = false;
            m_PlayedLowHealthVO = false;
		}

		public static ComponentType Type()
		{
			return result;
		}

		override public ComponentType GetType()
		{
			return Type();
		}

		/// <summary>
		/// Factory passed to the ComponentType registration above.
		/// </summary>
		public static Component Create()
		{
			return new SpeedTrapComponent();
		}


		#region Multiplayer Functions


        /// <summary>
        /// Both multiplayer overrides do nothing, so this event exchanges no race state in
        /// multiplayer.
        /// </summary>
        public override void PrepareMultiplayerUpdate(RaceUpdate raceState)
        {
        }

        public override void ApplyMultiplayerUpdate(RaceUpdate raceState, Timestep delta)
        {
        }

		#endregion

		#region Action Functions

		public SpeedTrapDescriptionComponent GetDescription()
		{
			return m_Description;
		}

		public RaycastDriver GetCop()
		{
			return m_Cop;
		}

		#endregion

		#region component virtual functions

		/// <summary>
		/// Called from Deserialize after the base data is read. It resolves the cinematic states
		/// named in the data and creates a placeholder targeting the racer when an entry is
		/// missing, so the fields are non-null for Initialize and OnReset.
		/// </summary>
		public void LoadData(Object object_, ISceneLookup sceneDeserializer)
		{
			base.LoadData(object_, sceneDeserializer);


			//load outro/intro states
			m_RacerCrashOutroState = GetRaceStateFromDatabase<CinematicStateComponent>(object_.GetObject("PlayerCrashOutroState"), sceneDeserializer, CinematicStateComponent.Type());
			if (m_RacerCrashOutroState == null)
			{
				m_RacerCrashOutroState = CreatePlaceholderState<CinematicStateComponent>();
				m_RacerCrashOutroState.SetTarget(CinematicTarget.TARGET_RACER);
			}

			// Marking the crash, lose and win outros as speed trap outros lets OnCrossedCheckLine
			// still post the check line message while one of them is the current state.
			m_RacerCrashOutroState.SetSpeedTrapOutroCinematic(true);

			GetLoseOutroState().SetSpeedTrapOutroCinematic(true);
			GetWinOutroState().SetSpeedTrapOutroCinematic(true);

			m_RacerBustedOutroState = GetRaceStateFromDatabase<CinematicStateComponent>(object_.GetObject("RacerBustedOutroState"), sceneDeserializer, CinematicStateComponent.Type());
			if (m_RacerBustedOutroState == null)
			{
				m_RacerBustedOutroState = CreatePlaceholderState<CinematicStateComponent>();
				m_RacerBustedOutroState.SetTarget(CinematicTarget.TARGET_RACER);
			}

			m_RacerBustedOutroState.SetSpeedTrapOutroCinematic(true);
			// A timed callback on the busted cinematic's own actor runs PlayBlueFlash once its
			// trigger time is reached.
			TimedCallbackComponent tcc = CreatePlaceholderState<TimedCallbackComponent>(m_RacerBustedOutroState.GetActorUnsafe());
			tcc.SetOnCompleteCallback(PlayBlueFlash);
			tcc.SetTriggerTime(0.35f);

			m_CopCrashOutroState = GetRaceStateFromDatabase<CinematicStateComponent>(object_.GetObject("CopCrashOutroState"), sceneDeserializer, CinematicStateComponent.Type());
            if (m_CopCrashOutroState == null)
			{
				m_CopCrashOutroState = CreatePlaceholderState<CinematicStateComponent>();
				m_CopCrashOutroState.SetTarget(CinematicTarget.TARGET_RACER);
			}

			// The spawn cinematic is always a placeholder. It gets a spawn-opponent cinematic
			// component plus a timed callback that runs PlaySpawnOpponentVO.
			m_SpawnOpponentState = CreatePlaceholderState<CinematicStateComponent>();
			SpawnCrackdownOpponentCinematicComponent comp = new SpawnCrackdownOpponentCinematicComponent();
			m_SpawnOpponentState.GetActorUnsafe().AddComponent(comp);
			TimedCallbackComponent ccComp = CreatePlaceholderState<TimedCallbackComponent>(m_SpawnOpponentState.GetActorUnsafe());
			ccComp.SetOnCompleteCallback(PlaySpawnOpponentVO);
			ccComp.SetTriggerTime(0.4f);

			// In-race state with no NPC state modifier and default traffic;
			// OnInRaceCinematicComplete returns to it after each in-race cinematic.
			InRaceStateComponent irsc = CreatePlaceholderState<InRaceStateComponent>();
			irsc.SetNPCState(DriverStateMod.DRIVER_STATE_NONE);
            irsc.SetTrafficState(TrafficState.TRAFFIC_DEFAULT);
			SetInRaceState(irsc);
		}

		public static void Deserialize(Component component, Object object_, SceneDeserializer sceneDeserializer)
		{
			// The base deserializer runs first so base data is in place before LoadData; the cast
			// relies on the component having been built by Create.
			CheckpointRaceComponent.Deserialize(component, object_, sceneDeserializer);

			SpeedTrapComponent stc = component as SpeedTrapComponent;
			stc.LoadData(object_, sceneDeserializer);
		}

		public override void Initialize(EventLoaderTask loader)
		{
			// m_Description is stored before everything else because LoadCop, OnDriverAdded,
			// OnReset and the rating code all read it.
			SetRaceDescription(loader.GetRaceDescription());
			m_Description = loader.GetRaceDescription().GetActorUnsafe().GetComponent<SpeedTrapDescriptionComponent>(SpeedTrapDescriptionComponent.Type());

			base.Initialize(loader);

			// Check lines are looked up by the description's checkpoint sequence name.
			SetCheckLineList(loader.GetNFSScene(), loader.GetNFSScene().GetCheckLineList(m_Description.GetCheckpointSequenceName()));

			LoadCop(loader);

			//Init speed trap for each driver/checkline combo
			foreach (Driver driver in GetDrivers())
			{
				//create and initialize driver speedtrap info with speed trap and drivercomps
				SpeedTrapInfo driverInfo = new SpeedTrapInfo(driver);
				//create checkline comps for this driver
				int index = 0;
				// Each driver gets its own CheckLineInfo list in the check line list's order,
				// numbered from 0. OnCrossedCheckLine relies on this order to enforce sequence,
				// and it shows index + 1 to the player.
				foreach (CheckLineComponent checkline in GetCheckLineList().GetCheckLines())
				{
					//create and initialize checkline info with speed trap and drivercomps & checklinecomp
					SpeedTrapInfo.CheckLineInfo checklineInfo = new SpeedTrapInfo .CheckLineInfo(); 
					checklineInfo.checkLine = checkline;
					checklineInfo.crossed = false;
					checklineInfo.index = index;
					
					//add checklines in the order they are defined in eventdata.xml
                    //CheckpointSequenceList for proper indexing
					driverInfo.AddCheckLineInfo(checklineInfo);
					index++;
				}

				//add driver info to this race
				m_SpeedTrapInfos.Add(driverInfo);
			}

			// Cinematics are initialized here, after LoadCop may have set m_Cop; the spawn
			// cinematic is initialized later, in OnSpawnCop.
			InitializeCinematic(m_RacerCrashOutroState);
			InitializeCinematic(m_RacerBustedOutroState);
			InitializeCinematic(m_CopCrashOutroState);

			InitialiseCopTakedownAction(loader);

			if (m_Cop != null)
			{
				m_CopCrashOutroState.SetCop(m_Cop);
				m_RacerBustedOutroState.SetCop(m_Cop);
			}

			// Racer crash and busted outros end the event through OnOutroComplete, while the cop
			// crash and spawn cinematics resume racing.
			m_RacerCrashOutroState.SetOnCompleteCallback(new RaceStateComponent.rsc_CompleteCallback(OnOutroComplete));
			m_RacerBustedOutroState.SetOnCompleteCallback(new RaceStateComponent.rsc_CompleteCallback(OnOutroComplete));
			m_CopCrashOutroState.SetOnCompleteCallback(new RaceStateComponent.rsc_CompleteCallback(OnCopCrashCinematicComplete));
			m_SpawnOpponentState.SetOnCompleteCallback(new RaceStateComponent.rsc_CompleteCallback(OnSpawnOpponentCinematicComplete));

			// The cop is reset only when LoadCop created one; an empty opponent prefab name leaves
			// m_Cop null.
			ResetDriver(GetLocalDriver());
			if(m_Cop != null)
				ResetDriver(m_Cop);
		}

		public override void InitializeMultiplayer(EventLoaderTask loader)
		{
			base.InitializeMultiplayer(loader);
		}

		public override bool OnEvent(Event event_)
		{
			EventDispatch ed = new EventDispatch(event_);
			// Only TRACK_CROSSED_CHECK_LINE is routed, to OnCrossedCheckLine; the method returns
			// false whatever the dispatch does.
			ed.Dispatch<SpeedTrapComponent>(this, this.OnCrossedCheckLineDelegate, GameEvent.GameEvent.TRACK_CROSSED_CHECK_LINE);

			return false;
		}
		#endregion

		#region speed trap handling functions

		//return the total speed trap score of the given driver
		public float GetSpeedTrapValue(Driver driver)
		{
			// Linear search by driver reference; a driver with no info scores 0.
			foreach (SpeedTrapInfo info in m_SpeedTrapInfos)
			{
				if (info.GetDriver() == driver)
					return info.GetSpeedTrapValue();
			}
			return 0;
		}

		public float GetSpeedTrapTarget()
		{
			// Bronze is the lowest score that CalculateRating rates, so it serves as the target.
			return m_Description.GetBronzeSpeedScore();
		}

		#endregion

		#region event handling

		//returns true if all checkpoints are complete
		protected bool CheckpointsComplete(List<SpeedTrapInfo.CheckLineInfo> info, out int totalCount, out int completed)
		{
			// Counts lines and crossed lines in one pass; an empty list gives 0 and 0 and returns
			// true.
			totalCount = 0;
			completed = 0;

			foreach(SpeedTrapInfo.CheckLineInfo i in info)
			{
				totalCount ++;
				if(i.crossed==true) completed ++;
			}

			return (totalCount==completed);
		}

		//virtual OnCrossedCheckLine(im.Event) function is called when the event is dispatched by the crosscheckline event listener for this world
		//all events are dispatched by this listener and therefore we have to sort the event semi manually
		protected virtual bool OnCrossedCheckLine(Event e)
		{
			// Crossings by anyone but the local driver are dropped. So are crossings against the
			// race direction (forward when reversed, backward when not) and any after the
			// race-complete flag is set.
			CrossedCheckLineEvent cre = e as CrossedCheckLineEvent;
			CheckLineComponent checkline = cre.GetCheckLine();
			Driver driver = cre.GetDriver();

            if(driver != GetLocalDriver())
                return false;

			if (cre.GetDirection() == TrackCarDirection.CarDirection.DIRECTION_FORWARD && IsReversed() == true)
				return false;

			if (cre.GetDirection() == TrackCarDirection.CarDirection.DIRECTION_BACKWARD && IsReversed() == false)
				return false;

			if (RaceCompleteFlagSet())
				return false;

			    
			//for this driver, find this checkline and set crossed, increase score
			foreach (SpeedTrapInfo info in m_SpeedTrapInfos)
			{
                if (info.GetDriver() != null && info.GetDriver() == driver)
				{
					// The walk stops at the first uncrossed line: if that is the crossed line it
					// scores, otherwise the crossing is out of order and ignored. Example: with
					// lines A, B, C and A crossed, crossing C skips A, reaches uncrossed B and
					// breaks, so C does not count.
					foreach (SpeedTrapInfo.CheckLineInfo info_checkline in info.GetCheckLineInfos())
					{
						if (info_checkline.checkLine == checkline)
						{
							//car speed in MPH equal to abs(metres per second * 2.2)
							float speedmps = Math.Abs(driver.GetScaledSpeed());
							// The speed is made positive, converted to MPH and truncated, so 30.7
							// MPH adds 30 to the score.
							int speedmph = (int)general.math.MathUtilities.MStoMPH(speedmps);

							//already crossed so do nothing.
							if (info_checkline.crossed == true) break;
	
							info_checkline.crossed = true;

							float score = info.GetSpeedTrapValue();
							// The score sums whole MPH per line; crossing at 80, 95 and 102 MPH
							// gives 277.
							info.SetSpeedTrapValue(score + speedmph);

							int unitSpeed = HUDLayer.MphToCurrentUnit(speedmph);
							// The message shows the one-based line number and the speed converted
							// to the HUD's current units.
							m_LastCheckLineNotificationString = Format_.Format(TextManager.GetInstance().GetString("SPEEDTRAP_CHECKPOINT"), info_checkline.index + 1, unitSpeed, HUDLayer.GetCurrentUnitsString());
							HUDMessageOptions hudmessageoptions = new HUDMessageOptions(m_LastCheckLineNotificationString, 0, false, debug.Tweaks.GetEventHUDMessageDisplayTime(), 2, true);
						
							// During any other cinematic the message is deferred and posted by
							// OnInRaceCinematicComplete.
							if(IsInRace() || GetCurrentState().IsSpeedTrapOutroCinematic())
							{
								Application.GetApplication().GetRaceLayer().GetHUDLayer().PostEventMessage(hudmessageoptions);
								m_DisplayCheckLineNotificationAfterCinematic = false;
							}
							else
							{
								//speedtrap cam is active, dont display the message...		
								m_DisplayCheckLineNotificationAfterCinematic = true;
							}

							int totalCount = 0;
							int complete = 0;

							//have we completed this speedtrap?
							if (CheckpointsComplete(info.GetCheckLineInfos(), out totalCount, out complete))
							{
								// On the last line the timer stops and the win outro is queued,
								// but the rating decides the result: a score below bronze still
								// finishes the race, as a failure.
								GetRaceTimer().Disable();
								SetNextState(GetWinOutroState());
								// We finished the race, so award a rating
								Rating.Rating completionRating = CalculateRating((int)info.GetSpeedTrapValue());
								if (completionRating != Rating.Rating.UNRATED)
                                { 
									SetEventResult(GetDriver(), new RatedEventResult(EventResultType.EventResultType.SUCCESS, completionRating));
								}

								else
                                {
                                    SetEventResult(GetDriver(), new RatedEventResult(EventResultType.EventResultType.FAILURE, Rating.Rating.UNRATED));
                                }

								CompleteRace();
							}
							else
							{
								// Otherwise the crossed line's mesh is hidden, the next uncrossed
								// line's mesh is shown, and the event is forwarded to the
								// vehicle's EventsComponent.
								DisableChecklineMesh(info_checkline.checkLine);

								EnableNextCheckline(GetLocalDriver());

								driver.GetVehicleActor().GetComponent<EventsComponent>(EventsComponent.Type()).OnEvent(cre);

								// The recorded time sits half a second past the HUD message time,
								// so InRaceCallback fires the event after the checkpoint message.
								// Example: 40 s left with a 3 s message time gives 36.5 s.
								float franticTimeRequirement = debug.Tweaks.GetEventHUDMessageDisplayTime() + 0.5f;
								// These marks are set only when exactly three or exactly one line
								// remains.
								if (totalCount == complete + 3)
								{
									m_Post3RemainingTime = GetRaceTimer().GetSeconds() - franticTimeRequirement;
								}
								else if (totalCount == complete + 1)
								{
									m_Post1RemainingTime = GetRaceTimer().GetSeconds() - franticTimeRequirement;
								}
								// The cop is enabled right after the first line is crossed.
								if (complete == 1 && m_CopSpawner != null)
								{
									m_CopSpawner.EnableCop();
								}
							}

							// The flash and sound play for every scoring crossing, the final one
							// included.
							Application.GetApplication().GetRaceLayer().PlayWhiteFlash(0.7f);
							Sound checkpointSound = new sydaro.sound.Sound("effects/checkpoints/speedtrap", new btVector3(0f, 0f, 0f), true);
						
							break;
						}
						else
						{
							// Lines already crossed are skipped; reaching an uncrossed line other
							// than this one means the crossing is out of order.
							if (info_checkline.crossed == true) continue;
							
							break;
						}
					}
					// Only the first info whose driver matches is processed.
					break;
				}
			}

			return false;
		}

		protected override void OnDriverAdded(Driver driver)
		{
			// Every driver gets a new HealthComponent on its vehicle actor. The local driver uses
			// the description's player health and player damage tables; any other driver gets a
			// fixed 100 and the AI tables.
			base.OnDriverAdded(driver);

			//initializes the driver's health component based on the event 
			Actor vehicleActor = driver.GetVehicleActor();
			HealthComponent healthComponent = new HealthComponent();
			vehicleActor.AddComponent(healthComponent);

			if (driver == GetLocalDriver())
			{
				healthComponent.SetMaxHealth(m_Description.GetPlayerHealth());
				// Only the local driver's health component is stored on the driver here.
				GetLocalDriver().SetHealthComponent(healthComponent);
				healthComponent.SetCarDamageAmountCollection(debug.Tweaks.GetPlayerCarDamageAmountCollection());
				healthComponent.SetTrafficDamageAmountCollection(debug.Tweaks.GetPlayerTrafficDamageAmountCollection());
				healthComponent.SetWallDamageAmountCollection(debug.Tweaks.GetPlayerWallDamageAmountCollection());
				healthComponent.SetMultiplayer(false);
				healthComponent.SetIsPlayer(true);
			}
			else
			{
				healthComponent.SetMaxHealth(100f); // we use a different cop health setup
				healthComponent.SetCarDamageAmountCollection(debug.Tweaks.GetAICarDamageAmountCollection());
				healthComponent.SetTrafficDamageAmountCollection(debug.Tweaks.GetAITrafficDamageAmountCollection());
				healthComponent.SetWallDamageAmountCollection(debug.Tweaks.GetAIWallDamageAmountCollection());
				healthComponent.SetMultiplayer(false);
				healthComponent.SetIsPlayer(false);
			}
		}

		/// <summary>
		/// Thresholds are tested from gold down, so the highest one met wins. Example: with gold
		/// 900, silver 800 and bronze 700, a score of 850 rates SILVER and 650 is UNRATED.
		/// </summary>
		protected Rating.Rating CalculateRating(int speedtrapscore)
		{
			/* Speedtrap ratings work through threshold boundary based results, so GoldValue, SilverValue, BronzeValue */
			if (speedtrapscore >= m_Description.GetGoldSpeedScore())
			{	return Rating.Rating.GOLD; } 
			else if (speedtrapscore >= m_Description.GetSilverSpeedScore())
			{	return Rating.Rating.SILVER;	}
			else if (speedtrapscore >= m_Description.GetBronzeSpeedScore())
			{	return Rating.Rating.BRONZE;	}
			else
			{ return Rating.Rating.UNRATED;	}
		}

		protected override void OnReset()
		{
			// Restores the time limit on a disabled timer, which runs only once the intro
			// completes. It also clears scores and crossed flags, restores the player's max
			// health, and resets every cinematic, the voice latches, the cop and the busted
			// countdown.
			base.OnReset();

			GetRaceTimer().Disable();
			GetRaceTimer().SetSeconds(m_Description.GetTimeLimit());

			HUDLayer hudLayer = Application.GetApplication().GetRaceLayer().GetHUDLayer();

			hudLayer.SetWarningMessageVisible(false);

			//reset each drivers speed trap and checkpoints
			foreach (SpeedTrapInfo info in m_SpeedTrapInfos)
			{
				info.SetSpeedTrapValue(0);
				foreach (SpeedTrapInfo.CheckLineInfo driverinfo in info.GetCheckLineInfos())
				{
					driverinfo.crossed = false;
				}
			}

			if (GetLocalDriver().IsRacer())
			{
				GetLocalDriver().GetHealthComponent().SetMaxHealth(m_Description.GetPlayerHealth());
			}

			m_RacerCrashOutroState.Reset();
			m_RacerBustedOutroState.Reset();
			m_CopCrashOutroState.Reset();
			m_SpawnOpponentState.Reset();
            m_PlayedLowHealthVO = false;
            m_PlayedCriticalHealthVO = false;

			// The cop is reset only when LoadCop produced both the cop and its health component.
			if (m_Cop != null && m_CopHealth != null)
			{
				m_Cop.GetSounds().StopSirenSound();
				m_CopHealth.Reset();
				ResetDriver(m_Cop);
			}

            m_RacerCaughtCountdownTimeSecs = debug.Tweaks.GetInterceptorCatchRacerCatchTimeSeconds();
		}

        protected override void OnStartRace()
        {
            base.OnStartRace();

			// All check line meshes are hidden, then only the first uncrossed one is shown; the
			// cop stays disabled until the first crossing.
			DisableChecklineMeshes();
			EnableNextCheckline(GetLocalDriver());

            if(m_CopSpawner != null)
                m_CopSpawner.DisableCop();
			
			DisableTraffic();
        }

		//virtual function that turns on the mesh of the driver's next uncrossed checkline
		public virtual void EnableNextCheckline(Driver driver)
		{
			//for this driver, turn on the current checklines meshes
			foreach (SpeedTrapInfo info in m_SpeedTrapInfos)
			{
				// Shows the mesh of the driver's first uncrossed line and returns; nothing is
				// shown when every line is crossed or the driver has no info.
				if (info.GetDriver() == driver)
				{
					foreach (SpeedTrapInfo.CheckLineInfo info_checkline in info.GetCheckLineInfos())
					{
						if (info_checkline.crossed == false)
						{
							EnableChecklineMesh(info_checkline.checkLine);
							return;
						}
					}
				}
			}
		}

		protected override void OnIntroComplete()
		{
			base.OnIntroComplete();

			// The timer is reversed so it counts down from the time limit; the checkpoint timer
			// marks go back to -1 for the new attempt.
			GetRaceTimer().Enable();
			GetRaceTimer().Reverse(true);
			GetRaceTimer().SetSeconds(m_Description.GetTimeLimit());

			m_Post3RemainingTime = -1;
			m_Post1RemainingTime = -1;
		}

       	protected override void InRaceCallback(Timestep timestep)
		{
			// Per-frame event logic runs only while in race: timer tick, timeout and time
			// warnings, checkpoint timer events, health loss, the busted check, cop and health
			// updates, and health voice lines.
			base.InRaceCallback(timestep);
            
            if(IsInRace())
            {
                // Threshold events fire on the frame the timer crosses a value, comparing before
                // and after the update; for example, 60.02 to 59.98 posts TIME_HALF_WAY once.
                float oldTimeRemaining = GetRaceTimer().GetSeconds();

				//tick the clock down
				GetRaceTimer().Update(timestep);
            
				// Dropping below zero loses. The else-if chain lets at most one of timeout, 60 s
				// and 30 s act per frame.
				if((GetRaceTimer().GetSeconds() < 0) )
				    LoseRace();

				else if(oldTimeRemaining > 60.0f && GetRaceTimer().GetSeconds() <= 60.0f)
				{
					GetLocalDriver().PostEvent(new BaseEvent((int)GameEvent.GameEvent.TIME_HALF_WAY));
				}
				else if(oldTimeRemaining > 30.0f && GetRaceTimer().GetSeconds() <= 30.0f)
				{
					GetLocalDriver().PostEvent(new BaseEvent((int)GameEvent.GameEvent.SPEED_TRAP_ALMOST_OUT_OF_TIME));
				}

				if (oldTimeRemaining > m_Post3RemainingTime && GetRaceTimer().GetSeconds() <= m_Post3RemainingTime)
				{
					GetLocalDriver().PostEvent(new BaseEvent((int)GameEvent.GameEvent.POST_X_CHECKPOINTS_TIMER_SPEED_TRAP));
				}

				if (oldTimeRemaining > m_Post1RemainingTime && GetRaceTimer().GetSeconds() <= m_Post1RemainingTime)
				{
					GetLocalDriver().PostEvent(new BaseEvent((int)GameEvent.GameEvent.POST_X_CHECKPOINTS_TIMER_COP_SPAWNING));
				}

				// Zero health also loses; LoseRace checks health first, so this picks the crash
				// outro.
				if (GetLocalDriver().IsRacer() && GetLocalDriver().GetHealthComponent().GetHealth() <= 0.0f)
                {
                    LoseRace();
                }

                // If SuperCop is spawned, and not flipped
                if(m_Cop != null && m_Cop.IsEnabled() && m_CopSpawner.GetCopState() == CopSpawner.CopState.Spawned && !m_Cop.IsFlipped(new Timestep(0)))
                {
                    // Check the distance between racer and cop
                    float fDistCopSq = Vector3.lengthSqr(GetLocalDriver().GetRigidBodyComponent().GetPosition() - m_Cop.GetRigidBodyComponent().GetPosition());

                    // The racer counts as caught when within the distance threshold and slower
                    // than the speed threshold, both compared squared. Example: a threshold of 10
                    // with the cars 6 m apart gives 36 < 100.
                    bool doCount = false;
					float fDistThresholdSq = debug.Tweaks.GetInterceptorCatchRacerDistanceThreshold();
                    fDistThresholdSq *= fDistThresholdSq;
					if (fDistCopSq < fDistThresholdSq)
					{
                        // check racer's velocity - if the racer's velocity is less than a threshold do the catch
                        float playerSpeedSq = Vector3.lengthSqr(GetLocalDriver().GetRigidBodyComponent().GetLinearVelocity());
                        float playerSpeedThreshold = debug.Tweaks.GetInterceptorCatchRacerSpeedThreshold();
						if (playerSpeedSq < playerSpeedThreshold * playerSpeedThreshold)
						{
							doCount = true;
						}
					}

                    if(doCount)
                    {
                        // While caught, the countdown drops by the frame time and the HUD warning
                        // shows it, clamped at 0.
                        m_RacerCaughtCountdownTimeSecs -= timestep.GetSeconds();

                        string text = Format_.Format(TextManager.GetInstance().GetString("UI_BUSTED_COUNTDOWN"), Math.Max(m_RacerCaughtCountdownTimeSecs, 0));
                        Application.GetApplication().GetRaceLayer().GetHUDLayer().SetWarningMessageString(text);

						if (!Application.GetApplication().GetRaceLayer().GetHUDLayer().GetWarningMessageVisible())
						{
							Application.GetApplication().GetRaceLayer().GetHUDLayer().SetWarningMessageVisible(true);
						}
					}
                    else
                    {
                        // Escaping restores the full countdown and hides the warning only when it
                        // is in the generic state, leaving other warnings showing.
                        m_RacerCaughtCountdownTimeSecs = debug.Tweaks.GetInterceptorCatchRacerCatchTimeSeconds();
                        if(Application.GetApplication().GetRaceLayer().GetHUDLayer().GetWarningMessageVisible()
							&& Application.GetApplication().GetRaceLayer().GetHUDLayer().GetWarningMessageState() == HUDLayer.WarningMessageState.WARNINGMESSAGE_OTHER)
                        {
                            Application.GetApplication().GetRaceLayer().GetHUDLayer().SetWarningMessageVisible(false);
                        }
                    }

                    // A countdown at or below zero loses; LoseRace then picks the busted outro
                    // unless health is also gone.
                    if (m_RacerCaughtCountdownTimeSecs <= 0.0f)
                    {
                        LoseRace();
                    }
                }

                if (m_CopSpawner != null)
                {
                    m_CopSpawner.UpdateCop(timestep, GetLocalDriver());
                }

                if (m_CopHealth != null)
                {
                    m_CopHealth.Update(timestep);
                }

                HealthComponent healthComp = GetLocalDriver().GetHealthComponent();
                if (healthComp != null)
                {
                    healthComp.Update(timestep);
                }

				// Each voice line plays once per attempt. A drop straight to 20% plays critical on
				// that frame and low on a later one, because the low check runs once critical is
				// latched.
				if (healthComp.GetHealthPercent() > 0)
				{
					if (!m_PlayedCriticalHealthVO && healthComp.GetHealthPercent() <= 25)
					{
						GetLocalDriver().GetSounds().PlayVOCareer("racer_health/critical", CarSoundComponent.VOPriority.Notification);
						GetLocalDriver().PostEvent(new BaseEvent((int)GameEvent.GameEvent.PLAYER_HEALTH_CRITICAL));
						m_PlayedCriticalHealthVO = true;
					}
					else if (!m_PlayedLowHealthVO && healthComp.GetHealthPercent() <= 50)
					{
						GetLocalDriver().GetSounds().PlayVOCareer("racer_health/low", CarSoundComponent.VOPriority.Notification);
						GetLocalDriver().PostEvent(new BaseEvent((int)GameEvent.GameEvent.PLAYER_HEALTH_LOW));
						m_PlayedLowHealthVO = true;
					}
				}
            }
		}

		public int GetNumCheckLines()
		{
			// Counts come from the local driver's info, or 0 when that driver has none.
			foreach (SpeedTrapInfo info in m_SpeedTrapInfos)
			{
				if (info.GetDriver() != null && info.GetDriver() == GetLocalDriver())
				{
					return info.GetNumCheckLines();
				}
			}

			return 0;
		}

		public int GetNumCheckLinesCrossed()
		{
			foreach (SpeedTrapInfo info in m_SpeedTrapInfos)
			{
				if (info.GetDriver() != null && info.GetDriver() == GetLocalDriver())
				{
					return info.GetNumCheckLinesCrossed();
				}
			}

			return 0;
		}

		public SpeedTrapInfo GetSpeedTrapInfo(Driver driver)
		{
			// Returns null when no info matches the driver.
			foreach (SpeedTrapInfo info in m_SpeedTrapInfos)
			{
				if (info.GetDriver() != null && info.GetDriver() == driver)
				{
					return info;
				}
			}

			return null;
		}

		public float GetSpeedTrapAverageSpeed(Driver driver)
		{
			// The average is the score over crossed lines: 277 over 3 lines gives about 92.3, and
			// it is 0 before any crossing.
			SpeedTrapInfo info = GetSpeedTrapInfo(driver);
			if (info != null)
			{
				int crossedCount = info.GetNumCheckLinesCrossed();
				if (crossedCount > 0)
				{
					return info.GetSpeedTrapValue() / crossedCount;
				}
			}

			return 0f;
		}

		public float GetNextCheckLineSpeedRequirement(Driver driver)
		{
			// Returns the speed requirement of the next line SpeedTrapInfo reports, or 0 when
			// there is no info or next line.
			SpeedTrapInfo info = GetSpeedTrapInfo(driver);
			if (info != null)
			{
				SpeedTrapInfo.CheckLineInfo checklineInfo = info.GetNextCheckLineInfo();
				if (checklineInfo != null)
				{
					return checklineInfo.checkLine.GetSpeedRequirement();
				}
			}

			return 0f;
		}

		#endregion

        // Manage Lose race
        protected void LoseRace()
        {
            // The outro is chosen by cause, in priority order: zero racer health gives crash, an
            // expired busted countdown gives busted plus a coloured flash, and anything else gives
            // the plain lose outro. The result is always failure, and the timer is pinned to 0.
            if (GetLocalDriver().IsRacer() && GetLocalDriver().GetHealthComponent().GetHealth() <= 0)
            {
                SetNextState(m_RacerCrashOutroState);
            }
            else if (m_RacerCaughtCountdownTimeSecs <= 0)
            {
                SetNextState(m_RacerBustedOutroState);
                Application.GetApplication().GetRaceLayer().PlayColouredFlash(1.2f, 255, 0, 0, 205);
            }
            else
            {
                SetNextState(GetLoseOutroState());
            }

			SetEventResult(GetDriver(), new RatedEventResult(EventResultType.EventResultType.FAILURE, Rating.Rating.UNRATED));

            CompleteRace();
            GetRaceTimer().SetSeconds(0.0f);
		}

		protected override void OnOutroComplete()
		{
			base.OnOutroComplete();
		}

		private void OnCopCrashCinematicComplete()
		{
			// After the cop crash the spawner is told and racing resumes. The player's nitro is
			// filled, a takedown event is sent, and traffic is turned off again.
			if (m_CopSpawner != null)
			{
				m_CopSpawner.OnEndCopCrashCinematic();
			}

			OnInRaceCinematicComplete();
			
			GetLocalDriver().GetPowerUpManager().SetNitroFullyCharged();
			GetLocalDriver().GetVehicleActor().GetComponent<EventsComponent>(EventsComponent.Type()).OnEvent(new HotPursuitCopTakedownEvent()); // Send an event so everything else can report back

			DisableTraffic();
		}

		protected void LoadCop(EventLoaderTask loader)
		{
			//default values
			CarDescriptionComponent car_desc = null;
			float fCarHealth = 0;

			// The tweak health is the default, replaced by the opponent's health when a
			// description exists.
			fCarHealth = debug.Tweaks.GetInterceptorCopHealth();

			if (m_Description != null)
            {
                const string strPrefabBasePath = @"/published/cars/";

                ObjectCache objectCache = Application.GetApplication().GetM3GCache();

                fCarHealth = m_Description.GetOpponent().m_Health;
                float fCarDifficulty = m_Description.GetOpponent().m_Difficulty;

				string strPrefabName = m_Description.GetOpponent().m_PrefabName;
				// An empty prefab name returns before any cop is created, leaving m_Cop,
				// m_CopHealth and m_CopSpawner null, which the rest of the class checks.
				if (strPrefabName.Length > 0)
				{
					Actor prefab;
					prefab = SceneDeserializer.DeserializePrefab(strPrefabBasePath + strPrefabName, "root", objectCache);
					if (prefab != null)
					{
						car_desc = prefab.GetComponent<CarDescriptionComponent>(CarDescriptionComponent.Type());
					}
				}
				else
				{
					return;
				}
			}

            // Prepare the cop
            // Get the interceptor cars from the progression manager
            gamedata.CareerType.CareerType careerType = gamedata.CareerType.CareerType.CareerType_Cop;
            string carId = Application.GetApplication().GetProgressionManager().GetSelectedCar(gamedata.CareerType.CareerType.CareerType_Cop);

            Controller cop_controller = CreateCopAIController(loader, m_Description.GetOpponent()); 

            // A prefab that fails to load or lacks a car description falls back to the car
            // selected for the cop career.
            if (car_desc == null)
            {
                // we failed to load a cop car from the prefab
                // so use the player's interceptor
			    car_desc = Application.GetApplication().GetGameDescription().GetCarDescription(carId, careerType);

			    Application.GetApplication().GetProgressionManager().GetCarColor(car_desc.GetID());
            }

            // Set the sound base name of the car to the correct cop car sound
            m_CopCarSoundName = car_desc.GetSoundBaseName();
            
            // Configure and create the cop
            cop_controller.SetTarget(GetLocalDriver());
            car_desc.SetIsCop(true);

		    m_Cop = LoadRaycastDriver(loader, "Cop", car_desc, cop_controller, false, true, Color.WHITE);
		    m_Cop.SetFlipFlags(1);

			m_CopHealth = m_Cop.GetVehicleActor().GetComponent<HealthComponent>(HealthComponent.Type());
			m_Cop.SetHealthComponent(m_CopHealth);
            // Storing the cop's in-race controller lets OnSpawnOpponentCinematicComplete
            // reactivate it after the spawn cinematic.
            m_Cop.SetInRaceController(m_Cop.GetController());

			m_CopHealth.SetMaxHealth(fCarHealth);

			// The spawner calls StartCopCrashCinematic on a cop crash and OnSpawnCop when the cop
			// appears.
			m_CopSpawner = new CopSpawner(m_Cop, new CopSpawner.CinematicStateCallback(StartCopCrashCinematic), new CopSpawner.CinematicStateCallback(OnSpawnCop), IsReversed());
		}

        private Controller CreateCopAIController(EventLoaderTask loader, OpponentsComponent.OpponentDescription opponentDesc)
        {
            // The AI steering direction follows IsReversed so the cop drives the event's
            // direction.
            SteeringAssistController.TrackDirection dir = SteeringAssistController.TrackDirection.TRACKDIRECTION_Forwards;
            if(IsReversed() == true)
            {
                dir = SteeringAssistController.TrackDirection.TRACKDIRECTION_Backwards;
            }

            AICarController AI_cop_controller = new InterceptorCopAIController(loader.GetNFSScene().GetTrafficManager(), dir);
            AI_cop_controller.SetOpponentDescription(opponentDesc);

            return AI_cop_controller;
        }

		protected override void OnRaceEnded()
		{
			// Once the race ends, the cop's sound effects, siren and nitro are turned off.
			base.OnRaceEnded();
			if (m_Cop != null)
			{
				m_Cop.SetEnableSFX(false);
				m_Cop.GetSounds().StopSirenSound();
				m_Cop.GetRaycastCarComponent().GetActorUnsafe().GetComponent<EngineComponent>(EngineComponent.Type()).DisableNitro();
			}
		}

		private void StartCopCrashCinematic()
		{
			// Power-ups aimed at the cop are cancelled and the cinematic is rebound to the current
			// drivers. A generic warning is hidden, the cop crash state is entered at once, and
			// the player has the intro/outro controller until OnCopCrashCinematicComplete.
			if (m_CopSpawner != null)
			{
				m_CopSpawner.OnStartCopCrashCinematic();
			}

			PowerUpManager powerUpManager = GetLocalDriver().GetPowerUpManager();
			if (powerUpManager != null)
			{
				powerUpManager.CancelPowerUpsTargettingDriver(m_Cop);
			}

			m_CopCrashOutroState.Reset();
			m_CopCrashOutroState.SetRacer(GetLocalDriver());
			if (m_Cop != null)
			{
				m_CopCrashOutroState.SetCop(m_Cop);
			}

			if (Application.GetApplication().GetRaceLayer().GetHUDLayer().GetWarningMessageVisible() 
				&& Application.GetApplication().GetRaceLayer().GetHUDLayer().GetWarningMessageState() == HUDLayer.WarningMessageState.WARNINGMESSAGE_OTHER)
			{
				Application.GetApplication().GetRaceLayer().GetHUDLayer().SetWarningMessageVisible(false);
			}

			SetNextState(m_CopCrashOutroState);
			AdvanceState(true);

			GetLocalDriver().SetController(GetLocalDriver().GetIntroOutroController());
		}

		private void PlaySpawnOpponentVO()
		{
		}

		private void OnSpawnOpponentCinematicComplete()
		{
			// Runs when the spawn cinematic ends: the cop returns to its stored in-race
			// controller, which is activated, and traffic resumes.
			if (m_Cop.GetInRaceController() != null)
			{   
                m_Cop.SetController(m_Cop.GetInRaceController());
                m_Cop.GetController().SetActive(true);
            }
            
            EnableTraffic();
			OnInRaceCinematicComplete();
		}

		private void OnSpawnCop()
		{
			// The spawn cinematic is reset and initialized again on every spawn, then entered at
			// once with the player on the intro/outro controller.
			m_SpawnOpponentState.Reset();
			InitializeCinematic(m_SpawnOpponentState);
			if (m_Cop != null)
			{
				m_SpawnOpponentState.SetCop(GetLocalDriver());
				m_SpawnOpponentState.SetRacer(m_Cop);
			}
			SetNextState(m_SpawnOpponentState);
			AdvanceState(true);

			GetLocalDriver().SetController(GetLocalDriver().GetIntroOutroController());
		}

		private void OnInRaceCinematicComplete()
		{
			// Common exit from in-race cinematics: back to the in-race state and controller, then
			// any check line message deferred during the cinematic is posted.
			SetNextState(GetInRaceState());
			AdvanceState();
			
			GetLocalDriver().SetController(GetLocalDriver().GetInRaceController());

			if (m_DisplayCheckLineNotificationAfterCinematic)
			{
				HUDMessageOptions hudmessageoptions = new HUDMessageOptions(m_LastCheckLineNotificationString, 0, false, debug.Tweaks.GetEventHUDMessageDisplayTime(), 2, true);
				Application.GetApplication().GetRaceLayer().GetHUDLayer().PostEventMessage(hudmessageoptions);
				m_DisplayCheckLineNotificationAfterCinematic = false;
			}
		}

		public bool IsCopSpawned()
		{
			return (m_CopSpawner != null && m_CopSpawner.GetCopState() == CopSpawner.CopState.Spawned);
		}

		private void InitialiseCopTakedownAction(EventLoaderTask loader)
		{
			// Registers a cop takedown action with the loader's driver action manager.
			DriverActionManager driverActionManager = loader.GetDriverActionManager();
			CopTakedownAction copTakeDownAction = new CopTakedownAction(loader.GetNFSScene(), driverActionManager, "CopTakedownAction");
			driverActionManager.AddDriverAction(copTakeDownAction);
		}

		private void PlayBlueFlash()
		{
			Application.GetApplication().GetRaceLayer().PlayColouredFlash(1.2f, 0, 0, 255, 205);
		}
	}
}
