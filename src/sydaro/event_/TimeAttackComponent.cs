using System;
using System.Collections.Generic;

using cynovik;
using cynovik.app;
using cynovik.serialization;
using cynovik.serialization.serialization;

using cynovik.componentsold;
using cynovik.debug;


using general.components;

using sydaro.car;
using sydaro.track;
using sydaro.sound;
using sydaro.debug;

using sydaro.GameEvent;
using sydaro.event_.description;
using sydaro.layers;

using Object = cynovik.serialization.Object;


namespace sydaro.event_
{
    /// <summary>
    /// Per-driver time attack state: the driver's countdown timer and the checklines to be crossed in order.
    /// </summary>
	public class TimeAttackInfo 
	{
	    /// <summary>
	    /// One entry per checkline per driver. Each driver has its own copies, so crossing state is
	    /// never shared between drivers.
	    /// </summary>
	    public class CheckLineInfo
	    {
	        public CheckLineComponent checkLine;
	        public bool crossed;
	    }
        
		public TimeAttackInfo(Driver driver)
		{
			m_CheckLineInfos = new List<CheckLineInfo>();
			
			m_Driver = driver;
			
			m_Timer = new TimerComponent();
			
			// The timer lives on a child actor of the vehicle. It is advanced here through
			// OnFixedUpdate.
			Actor vehicleActor = driver.GetVehicleActor();
			Actor timeAttackActor = new Actor();
			timeAttackActor.AddComponent(m_Timer);
   			vehicleActor.AddChild(timeAttackActor);
		}
		
		public void OnFixedUpdate(Timestep timestep)
		{
			m_Timer.Update(timestep);
		}
		
		public Driver GetDriver()
		{
			return m_Driver;
		}
		
		public TimerComponent GetTimer()
		{
			return m_Timer;
		}
		
		public List<CheckLineInfo> GetCheckLineInfos()
		{
			return m_CheckLineInfos;
		}
		
		public void AddCheckLineInfo(CheckLineInfo info)
		{
			m_CheckLineInfos.Add(info);
		}
		
		public int GetNumCheckLines()
		{
			return m_CheckLineInfos.Count;
		}
		
        public int GetNumCheckLinesCrossed()
        {
            int count = 0;
            
			foreach(CheckLineInfo checkLineInfo in m_CheckLineInfos)
			{
                if (checkLineInfo.crossed)
                {
                    ++count;
                }
            }
            
            return count;
        }
		
		// For each driver
		private Driver m_Driver;
		private TimerComponent m_Timer; 
		private List<CheckLineInfo> m_CheckLineInfos;
	}

    /// <summary>
    /// Component manager for handling time attack race events. Each driver races against a countdown timer.
    /// Crossing the next checkpoint in the sequence adds a fixed amount of time to that timer. The race is won
    /// when all checkpoints have been crossed and lost when the timer runs out.
    /// </summary>
    public class TimeAttackComponent : CheckpointRaceComponent
    {
        #region Public Methods
        public TimeAttackComponent()
        {
            // Created once, so OnEvent reuses the same delegate for every event.
            OnCrossedCheckLineDelegate = new EventDispatch.DispathEventToTypeCallback(OnCrossedCheckLine);
            m_Description = null;
        }

        public static ComponentType Type()
        {
            return result;
        }

        public override ComponentType GetType()
        {
            return Type();
        }


        public static Component Create()
        {
            return new TimeAttackComponent();
        }

        public override void PrepareMultiplayerUpdate(sydaro.multiplayer.RaceUpdate raceState)
        {
		}

        public override void ApplyMultiplayerUpdate(sydaro.multiplayer.RaceUpdate raceState, Timestep delta)
        {
		}

        /// <summary>
        /// Load the data from the Serialized object for this class (as passed in from a fi_ file object in the layers folder)
        /// </summary>
        /// <param name="object_">object to serialize from</param>
        /// <param name="deserializer">Object that allows looking up SceneObjects, and gathering the appropriate data from them
		/// for this race event</param>
        public void LoadData(Object object_, ISceneLookup sceneDeserializer)
        {
            base.LoadData(object_, sceneDeserializer);
        }

        /// <summary>
        /// Deserializes data from the fi_ file so that it can be accessed in c# code.
        /// </summary>
        /// <param name="component">Component to deserialize onto</param>
        /// <param name="object_">Object that is of the Type of this class that we want to pass to the base class for its own Deserialization</param>
        /// <param name="deserializer">Utility class to facilitate gathering the data from the File</param>
        public static void Deserialize(Component component, Object object_, SceneDeserializer sceneDeserializer)
        {
            /// Pass it up to the base class (which will pass it up to its base class) for deserialization
            CheckpointRaceComponent.Deserialize(component, object_, sceneDeserializer);
        }

        /// <summary>
        /// Initializes the components and information for this Race event.
        /// </summary>
        /// <param name="loader">Load task for the race event. Holds all of the basic data needed for this component to initialize</param>
		public override void Initialize(EventLoaderTask loader)
        {
			SetRaceDescription(loader.GetRaceDescription());
            base.Initialize(loader);
			
			// The description must be read before the checkline list, because the list is looked
			// up by its sequence name.
			m_Description = loader.GetRaceDescription().GetActorUnsafe().GetComponent<TimeAttackDescriptionComponent>(TimeAttackDescriptionComponent.Type());
			
			SetCheckLineList(loader.GetNFSScene(), loader.GetNFSScene().GetCheckLineList(m_Description.GetCheckpointSequenceName()));
			
			// Create the Time Attack Information for each Driver
			foreach(Driver driver in GetDrivers())
			{
				TimeAttackInfo timeAttackInfo = new TimeAttackInfo(driver);
			
				// Every driver gets its own countdown, but only the local driver's timer becomes
				// the race timer.
				if (driver == this.GetLocalDriver())
				{
					this.SetRaceTimer(timeAttackInfo.GetTimer());
				}
			
				// Create Check line Info for containing checklines to be crossed
				foreach (CheckLineComponent checkline in GetCheckLineList().GetCheckLines())
				{
					TimeAttackInfo.CheckLineInfo clInfo = new TimeAttackInfo.CheckLineInfo();
					clInfo.checkLine = checkline;
					clInfo.crossed = false;
					
					timeAttackInfo.AddCheckLineInfo(clInfo);
				}
				// Mapping driver to their time attack information (including timer)
				m_TimeAttackInfos.Add(timeAttackInfo);
			}
			
       		// Runs after all infos exist.
       		ResetDriver(this.GetLocalDriver());
		}

        
		public override void InitializeMultiplayer(EventLoaderTask loader)
		{		
			base.InitializeMultiplayer(loader);
		}

        public override bool OnEvent(cynovik.Event event_)
        {
			EventDispatch eventDispatch = new EventDispatch(event_);
			// Only checkline-crossed events are routed to the handler. OnEvent always returns
			// false, whatever was handled.
			eventDispatch.Dispatch<TimeAttackComponent>
				(this, OnCrossedCheckLineDelegate, GameEvent.GameEvent.TRACK_CROSSED_CHECK_LINE);
			
            return false;
        }

        #endregion

        #region Protected Methods

		
        /// <summary>
        /// Counts the checklines and how many of them have been crossed.
        /// </summary>
        /// <param name="info">Checkline information to count</param>
        /// <param name="totalCount">Number of checklines</param>
        /// <param name="completed">Number of crossed checklines</param>
        /// <returns>true if all checklines have been crossed</returns>
		protected bool CheckpointsComplete(List<TimeAttackInfo.CheckLineInfo> info, out int totalCount, out int completed)
		{
            totalCount = 0;
            completed = 0;
                
            foreach (TimeAttackInfo.CheckLineInfo clInfo in info)
            {
                totalCount++;

                if (clInfo.crossed)
                {
                    ++completed;
                }
            }
			
			return totalCount == completed;
		}

        /// <summary>
        /// Handles the local driver crossing a checkline: marks it crossed, adds time or completes the race.
        /// </summary>
        /// <param name="e">The crossed checkline event</param>
        /// <returns>Always false</returns>
        protected virtual bool OnCrossedCheckLine(cynovik.Event e)
        {
			// The dispatch routes only checkline-crossed events here, so the cast is expected to
			// succeed.
			CrossedCheckLineEvent crossedCheckEvent = e as CrossedCheckLineEvent;
			CheckLineComponent crossed = crossedCheckEvent.GetCheckLine();
			Driver driver = crossedCheckEvent.GetDriver();

            // Guard: Crossed checkline must be the local player's
            if (driver != this.GetLocalDriver())
            {
				return false;
			}

            // Guard: Must have crossed in the correct direction
            if (crossedCheckEvent.GetDirection() == sydaro.track.TrackCarDirection.CarDirection.DIRECTION_FORWARD && IsReversed())
            {
                return false;
            }
            else if (crossedCheckEvent.GetDirection() == sydaro.track.TrackCarDirection.CarDirection.DIRECTION_BACKWARD && !IsReversed())
            {
                return false;
            }

            // Guard: Race must not be over
            if (RaceCompleteFlagSet())
            {
                return false;
            }

            // Guard: Must be in the Race
            if (GetCurrentState() != GetInRaceState())
            {
                return false;
            }

            // Find out crossed checkline information (time added associated with checkline)
			foreach(TimeAttackInfo timeAttackInfo in this.m_TimeAttackInfos)
			{
				if (timeAttackInfo.GetDriver() != null && timeAttackInfo.GetDriver() == driver)
				{
					foreach(TimeAttackInfo.CheckLineInfo checkLineInfo in timeAttackInfo.GetCheckLineInfos())
					{
						// Entries are walked in sequence order. Crossed entries before the
						// matching line are skipped; the first uncrossed entry that is not this
						// line ends the search. Crossing a line ahead of the next one therefore
						// does nothing.
						if(checkLineInfo.checkLine == crossed)
						{
							// Guard for when user might re cross the same checkline again before driving away.
							// We don't want to add the same time twice.
							if (checkLineInfo.crossed) 
							{
								break;
							}
							
							checkLineInfo.crossed = true;
							
							// Determine whether race is complete...
                            int total = 0, completed = 0;

							// The last checkline adds no time. The race is rated on the seconds
							// left at that moment.
							if (this.CheckpointsComplete(timeAttackInfo.GetCheckLineInfos(), out total, out completed))
							{
								// Stop Timer
								TimerComponent raceTimer = timeAttackInfo.GetTimer();
								// The timer is stopped before it is read so the rated time is the
								// time at the final crossing.
								raceTimer.Disable();
								
								SetNextState(GetWinOutroState());
								SetEventResult(this.GetDriver(), new RatedEventResult(EventResultType.EventResultType.SUCCESS, CalculateRating(raceTimer.GetSeconds())));
								this.CompleteRace();
							}
                            else
                            {
                                DisableChecklineMesh(checkLineInfo.checkLine);
                                EnableNextCheckline(this.GetLocalDriver());
 
                                TimerComponent raceTimer = timeAttackInfo.GetTimer();
                                float time = raceTimer.GetSeconds();
								// Adds to the countdown; for example, 12.5 s left with 10 s per
								// checkpoint gives 22.5 s.
								raceTimer.SetSeconds(time + m_Description.GetTimePerCheckpoint());
									
								driver.GetVehicleActor().GetComponent<EventsComponent>(EventsComponent.Type()).OnEvent(crossedCheckEvent);
								
								string checkMessage = Format_.Format(TextManager.GetInstance().GetString("TIMEATTACK_CHECKPOINT"), new Format_.Timespan(m_Description.GetTimePerCheckpoint()));
								HUDMessageOptions options = new HUDMessageOptions(checkMessage, 0, true, Tweaks.GetEventHUDMessageDisplayTime(), 2, true);
								Application.GetApplication().GetRaceLayer().GetHUDLayer().PostEventMessage(options);
						
								// Warnings are armed to fire once the countdown has run past the
								// checkpoint message's display time plus 0.5 s. For example, 30 s
								// left with a 2 s display gives a threshold of 27.5.
								float remainingTime = Tweaks.GetEventHUDMessageDisplayTime() + 0.5f;
								// total == completed + 3 means three checkpoints remain; for
								// example, 7 of 10 crossed.
								if (total == completed + 3)
								{
									m_Post3RemainingTime = timeAttackInfo.GetTimer().GetSeconds() - remainingTime;
								}
								else if (total == completed + 1)
								{
									m_Post1RemainingTime = timeAttackInfo.GetTimer().GetSeconds() - remainingTime;
								}
							
							}

						    // Flash feedback
						    Application.GetApplication().GetRaceLayer().PlayWhiteFlash(0.7f);
							Sound sound = new sydaro.sound.Sound("effects/checkpoints/timeattack", new bullet.btVector3(0,0,0), true);
						
							break;
						}
						// If didn't cross previous checkline, don't allow to cross next checkline.
						else if (!(checkLineInfo.crossed))
						{
							break;
						}
					}

					// Only the first info for this driver is considered.
					break;
				}
			}
			return false;
		}

        protected override void OnDriverAdded(Driver driver)
        {
            base.OnDriverAdded(driver);
        }


        #endregion

        #region Ratings
        
        /// <summary>
        /// Calculates the rating for this component.
        /// </summary>
        /// <param name="time"></param>
        public Rating.Rating CalculateRating(float time)
        {
            // time is seconds remaining, so more is better. Any completed race gets at least
            // bronze, never UNRATED. For example, with gold 30 and silver 15, 20 s gives silver.
            if (time >= m_Description.GetGoldTimeRemaining())
            {
                return Rating.Rating.GOLD;
            }
            else if (time >= m_Description.GetSilverTimeRemaining())
            {
                return Rating.Rating.SILVER;
            }
            else
            {
                return Rating.Rating.BRONZE;
            }
        }

        #endregion

        #region RaceComponent Virtual Overrides

        /// <summary>
        /// Resets the race component - stops and clears the timers and marks all checklines as not crossed.
        /// </summary>
        protected override void OnReset()
        {
            base.OnReset();
			
			foreach (TimeAttackInfo timeAttackInfo in this.m_TimeAttackInfos)
			{
				// Timers are stopped and zeroed here. They are restarted with the initial time in
				// OnIntroComplete.
				TimerComponent timer = timeAttackInfo.GetTimer();
				timer.Disable();
            	timer.SetSeconds(0.0f);
				foreach(TimeAttackInfo.CheckLineInfo checkLineInfo in timeAttackInfo.GetCheckLineInfos())
				{
					checkLineInfo.crossed = false;
				}
			}
		}

        /// <summary>
        /// Starts the race; allows everyone to move about.
        /// </summary>
        protected override void OnStartRace()
        {
            base.OnStartRace();
			
            // All meshes are hidden first so only the next line to cross is shown.
            DisableChecklineMeshes();
            EnableNextCheckline(this.GetLocalDriver());
        }
		
		/// <summary>
		/// Shows the mesh of the driver's first uncrossed checkline. Does nothing if the driver has
		/// no info or every line is crossed.
		/// </summary>
		protected void EnableNextCheckline(Driver driver)
		{
			// Search for correct driver information
			foreach(TimeAttackInfo timeAttackInfo in this.m_TimeAttackInfos)
			{
				if (timeAttackInfo.GetDriver() == driver)
				{
					// Enable first checkline not crossed (should be the first checkline since we're reseting the race).
            		foreach(TimeAttackInfo.CheckLineInfo checkLineInfo in timeAttackInfo.GetCheckLineInfos())
            		{
            			if (!(checkLineInfo.crossed))
        					{
                			EnableChecklineMesh(checkLineInfo.checkLine);
                			return;
                		}
                	}
 				}
 			}
		}

        /// <summary>
        /// Starts the countdown timers at the initial time.
        /// </summary>
        protected override void OnIntroComplete()
        {
            base.OnIntroComplete();
			
			foreach (TimeAttackInfo timeAttackInfo in this.m_TimeAttackInfos)
			{
        		TimerComponent raceTimer = timeAttackInfo.GetTimer();
        		// Reverse(true) makes the timer count down from the initial time.
        		raceTimer.Enable();
        		raceTimer.Reverse(true);
        		raceTimer.SetSeconds(m_Description.GetInitialTime());
			}
				
			// -1 marks that no warning is pending. Thresholds are set only when a checkpoint is
			// crossed.
			m_Post3RemainingTime = -1;
			m_Post1RemainingTime = -1;
			
		}
		
		protected override void InRaceCallback(Timestep timestep)
		{
			base.InRaceCallback(timestep);

			foreach (TimeAttackInfo timeAttackInfo in this.m_TimeAttackInfos)
			{
				// Read before the update so each threshold is detected on the step it is passed,
				// and only once.
				float prevSeconds = timeAttackInfo.GetTimer().GetSeconds();

				// Every driver's timer advances, but only the local driver's timer can end the
				// race.
				timeAttackInfo.OnFixedUpdate(timestep);

				// Check timer for each racer
				if (timeAttackInfo.GetDriver() != null && timeAttackInfo.GetDriver() == GetLocalDriver()) // Only for player's timer
				{
					// Clamped because the timer itself does not stop at zero.
					if (timeAttackInfo.GetTimer().GetSeconds() <= 0)
					{
						timeAttackInfo.GetTimer().SetSeconds(0);
						SetNextState(GetLoseOutroState());
						SetEventResult(this.GetDriver(), new RatedEventResult(EventResultType.EventResultType.FAILURE, Rating.Rating.UNRATED));
						CompleteRace();
					}
					// Check if warning messages need to be posted
					if (prevSeconds > m_Post3RemainingTime && timeAttackInfo.GetTimer().GetSeconds() <= m_Post3RemainingTime)
					{
						GetLocalDriver().PostEvent(new BaseEvent((int)GameEvent.GameEvent.TIMEATTACK_3_CHECKPOINTS));
						// Disarmed so the warning is posted only once per threshold.
						m_Post3RemainingTime = -1;
					}
					if (prevSeconds > m_Post1RemainingTime && timeAttackInfo.GetTimer().GetSeconds() <= m_Post1RemainingTime)
					{
						GetLocalDriver().PostEvent(new BaseEvent((int)GameEvent.GameEvent.TIMEATTACK_1_CHECKPOINT));
						m_Post1RemainingTime = -1;
					}
				}
			}
		}

		////////////////////////////////////////////////////////////////////////////////
		// Accessors
		////////////////////////////////////////////////////////////////////////////////
		
        /// <summary>
        /// Getter method to retrieve the number of checkpoints.
        /// </summary>
        /// <returns>number of checkpoints for this race</returns>
        public int GetNumCheckLines()
        {
			// Local driver only. Returns 0 when the local driver has no info.
			foreach (TimeAttackInfo timeAttackInfo in this.m_TimeAttackInfos)
			{
				if (timeAttackInfo.GetDriver() != null && timeAttackInfo.GetDriver() == GetLocalDriver())
				{
					return timeAttackInfo.GetNumCheckLines();
				}
			}
            return 0;
		}

        /// <summary>
        /// Getter method to retrieve the number of checkpoints that have been crossed in this checkpointbased race.
        /// </summary>
        /// <returns>number of checkpoints crossed in this race</returns>
        public int GetNumCheckLinesCrossed()
        {
			foreach (TimeAttackInfo timeAttackInfo in this.m_TimeAttackInfos)
			{
				if (timeAttackInfo.GetDriver() != null && timeAttackInfo.GetDriver() == GetLocalDriver())
				{
					return timeAttackInfo.GetNumCheckLinesCrossed();
				}
			}
            return 0;
		}

        /// <summary>
        /// Getter method to retrieve the amount of time added per checkpoint
        /// </summary>
        /// <returns>The amount of time (in seconds) to be added per checkpoint.</returns>
        public float GetTimeAddedPerCheckpoint()
        {
            return m_Description.GetTimePerCheckpoint();
        }

        /// <summary>
        /// Getter method to retrieve the amount of time remaining in this race.
        /// </summary>
        /// <returns>The time left in this race (in seconds)</returns>
        public float GetTimeRemaining()
        {
			foreach (TimeAttackInfo timeAttackInfo in this.m_TimeAttackInfos)
			{
				if (timeAttackInfo.GetDriver() != null && timeAttackInfo.GetDriver() == GetLocalDriver())
				{
					return timeAttackInfo.GetTimer().GetSeconds();
				}
			}
            return 0.0f;
		}
		
		////////////////////////////////////////////////////////////////////////////////
		// Member Variables
		////////////////////////////////////////////////////////////////////////////////
		
		private float m_Post3RemainingTime;
		private float m_Post1RemainingTime;
		private TimeAttackDescriptionComponent m_Description;
		private EventDispatch.DispathEventToTypeCallback OnCrossedCheckLineDelegate;
		private List<TimeAttackInfo> m_TimeAttackInfos = new List<TimeAttackInfo>();
		
		
        /// <summary>
        /// Registered as a subtype of CheckpointRaceComponent, with its own create and deserialize
        /// callbacks.
        /// </summary>
        private static ComponentType result = new ComponentType("TimeAttackComponent", 
                                                                CheckpointRaceComponent.Type(), 
                                                                new ComponentType.CreateCallback(TimeAttackComponent.Create),
                                                                new ComponentType.DeserializeCallback(TimeAttackComponent.Deserialize));
        #endregion
    }
}
