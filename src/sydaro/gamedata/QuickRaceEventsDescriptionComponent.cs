/*
 * Loads quick-race event descriptions from prefab files named in serialized data and serves them
 * filtered by career and environment, along with the times of day each environment offers.
 * LoadData runs LoadRaceDescriptions on the cop list, then on the racer list. Each prefab's
 * description is configured, kept with its actor, and given a filename format keyed by race ID.
 * GetRaceDescriptions rebuilds its cached list only when career or environment changes, and an
 * environment change also empties the time list that GetTimesOfDay refills, so GetRaceDescriptions
 * must run first. ChangeTimeOfDay uses the stored format to point a race at another variant file.
 */
namespace sydaro.gamedata
{
	public class QuickRaceEventsDescriptionComponent : cynovik.componentsold.Component
	{
		private sydaro.gamedata.CareerType.CareerType m_CurrentCareer;

		private string m_CurrentEnvironment;

		private sydaro.event_.description.RaceDescriptionComponent m_SelectedRace;

		private sydaro.car.CarDescriptionComponent m_SelectedCar;

		private System.Collections.Generic.List<cynovik.componentsold.Actor> m_RaceDescriptionActors = new System.Collections.Generic.List<cynovik.componentsold.Actor>();

		private System.Collections.Generic.List<sydaro.event_.description.RaceDescriptionComponent> m_RaceDescriptions = new System.Collections.Generic.List<sydaro.event_.description.RaceDescriptionComponent>();

		/// <summary>
		/// Maps a race ID (the prefab filename without extension) to a variant filename format
		/// holding a {0} slot for the lowercase time-of-day name.
		/// </summary>
		private System.Collections.Generic.Dictionary<string, string> m_TimeChangeFormats = new System.Collections.Generic.Dictionary<string, string>();

		/// <summary>
		/// Cached results are handed out by reference: callers hold these very lists, which later
		/// calls clear and refill.
		/// </summary>
		private System.Collections.Generic.List<sydaro.event_.description.RaceDescriptionComponent> m_CurrentRaces = new System.Collections.Generic.List<sydaro.event_.description.RaceDescriptionComponent>();

		private System.Collections.Generic.List<string> m_CurrentTimes = new System.Collections.Generic.List<string>();

		public QuickRaceEventsDescriptionComponent()
		{
		}

		public static cynovik.componentsold.ComponentType Type()
		{
			return Type_result;
		}

		public override cynovik.componentsold.ComponentType GetType()
		{
			return Type();
		}

		public static cynovik.componentsold.Component Create()
		{
			return new sydaro.gamedata.QuickRaceEventsDescriptionComponent();
		}

		public static void Deserialize(cynovik.componentsold.Component component, cynovik.serialization.Object object_, cynovik.componentsold.SceneDeserializer sceneDeserializer)
		{
			sydaro.gamedata.QuickRaceEventsDescriptionComponent quickRaceEventsDescriptionComponent;
			// The as cast gives null for a component of any other type, so this callback only
			// works with instances of this class.
			quickRaceEventsDescriptionComponent = component as sydaro.gamedata.QuickRaceEventsDescriptionComponent;
			quickRaceEventsDescriptionComponent.LoadData(sceneDeserializer, object_);
		}

		public override void LoadData(cynovik.componentsold.ISceneLookup lookup, cynovik.serialization.Object object_)
		{
			base.LoadData(lookup, object_);
			// Cop descriptions are appended before racer ones, and the filtered list keeps that
			// order.
			this.LoadRaceDescriptions(object_.GetArray("CopEventPrefabFilenames"), true);
			this.LoadRaceDescriptions(object_.GetArray("RacerEventPrefabFilenames"), false);
		}

		public System.Collections.Generic.List<sydaro.event_.description.RaceDescriptionComponent> GetRaceDescriptions(sydaro.gamedata.CareerType.CareerType career, string environment)
		{
			// A repeat call with the same career and environment skips the scan and returns the
			// cached list unchanged.
			if (career != m_CurrentCareer || environment != m_CurrentEnvironment)
			{
				m_CurrentRaces.Clear();
				m_CurrentCareer = career;
				// Times of day depend only on the environment, so a change of career alone keeps
				// them.
				if (environment != m_CurrentEnvironment)
				{
					m_CurrentEnvironment = environment;
					m_CurrentTimes.Clear();
				}
				bool isCop;
				isCop = career == sydaro.gamedata.CareerType.CareerType.CareerType_Cop;
				for (int i = 0; i < m_RaceDescriptions.Count; ++i)
				{
					sydaro.event_.description.RaceDescriptionComponent raceDescription;
					raceDescription = m_RaceDescriptions[i];
					// Strings compare by value here; for example, a cop career with UI_DESERT
					// keeps only cop events whose environment ID is UI_DESERT.
					if (raceDescription.IsCopEvent() == isCop && raceDescription.GetEnvironmentStringID() == m_CurrentEnvironment)
					{
						m_CurrentRaces.Add(raceDescription);
					}
				}
			}
			return m_CurrentRaces;
		}

		public System.Collections.Generic.List<string> GetTimesOfDay()
		{
			// An empty list marks the times as not yet built; once built it always holds UI_DAY,
			// so it is rebuilt only after GetRaceDescriptions clears it for a new environment.
			if (m_CurrentTimes.Count == 0)
			{
				m_CurrentTimes.Add("UI_DAY");
				// For example, UI_COASTAL yields UI_DAY, UI_DUSK and UI_STORM; an environment not
				// listed here, or null, gets UI_DAY alone.
				if ("UI_MOUNTAINS" == m_CurrentEnvironment)
				{
					m_CurrentTimes.Add("UI_NIGHT");
					m_CurrentTimes.Add("UI_STORM");
				}
				else if ("UI_COASTAL" == m_CurrentEnvironment)
				{
					m_CurrentTimes.Add("UI_DUSK");
					m_CurrentTimes.Add("UI_STORM");
				}
				else if ("UI_DESERT" == m_CurrentEnvironment)
				{
					m_CurrentTimes.Add("UI_DUSK");
					m_CurrentTimes.Add("UI_NIGHT");
				}
			}
			return m_CurrentTimes;
		}

		public void ChangeTimeOfDay(sydaro.event_.description.RaceDescriptionComponent raceDescription, string timeOfDayStringID)
		{
			string format;
			// Races loaded without a format entry are left untouched.
			if (m_TimeChangeFormats.TryGetValue(raceDescription.GetRaceID(), out format))
			{
				string changedFilename;
				changedFilename = null;
				// An ID not matched below leaves changedFilename null, and that null is still
				// passed to the description.
				if ("UI_DAY" == timeOfDayStringID)
				{
					changedFilename = cynovik.Format_.Format(format, "day");
				}
				else if ("UI_DUSK" == timeOfDayStringID)
				{
					changedFilename = cynovik.Format_.Format(format, "dusk");
				}
				else if ("UI_NIGHT" == timeOfDayStringID)
				{
					changedFilename = cynovik.Format_.Format(format, "night");
				}
				else if ("UI_STORM" == timeOfDayStringID)
				{
					changedFilename = cynovik.Format_.Format(format, "storm");
				}
				raceDescription.SetEnvironmentVariantFilename(changedFilename);
			}
		}

		public void BeginQuickRace(sydaro.event_.description.RaceDescriptionComponent selectedRace)
		{
			m_SelectedRace = selectedRace;
		}

		public void EndQuickRace()
		{
			m_SelectedRace = null;
		}

		/// <summary>
		/// True from BeginQuickRace with a non-null race until EndQuickRace.
		/// </summary>
		public bool IsActive()
		{
			return m_SelectedRace != null;
		}

		public sydaro.event_.description.RaceDescriptionComponent GetSelectedRace()
		{
			return m_SelectedRace;
		}

		public void SetSelectedCar(sydaro.car.CarDescriptionComponent carDescription)
		{
			m_SelectedCar = carDescription;
		}

		public sydaro.car.CarDescriptionComponent GetSelectedCar()
		{
			return m_SelectedCar;
		}

		private void LoadRaceDescriptions(cynovik.serialization.Array racePrefabFilenames, bool cop)
		{
			cynovik.m3g.ObjectCache m3gCache;
			m3gCache = cynovik.app.Application.GetApplication().GetM3GCache();
			for (int i = 0; i < racePrefabFilenames.Size(); ++i)
			{
				{
					string filenameWithoutExtension;
					filenameWithoutExtension = racePrefabFilenames.GetObject(i).GetString("Filename");
					{
						string racePrefabPath;
						// A filename of x becomes /published/event/x.prefabs.sb, and the bare x
						// becomes the race ID and the key for the time format.
						racePrefabPath = "/published/event/" + filenameWithoutExtension + ".prefabs.sb";
						{
							cynovik.componentsold.Actor raceDescriptionActor;
							raceDescriptionActor = cynovik.componentsold.SceneDeserializer.DeserializePrefab(racePrefabPath, "root", m3gCache);
							{
								sydaro.event_.description.RaceDescriptionComponent raceDescription;
								raceDescription = raceDescriptionActor.GetComponent<sydaro.event_.description.RaceDescriptionComponent>(sydaro.event_.description.RaceDescriptionComponent.Type());
								raceDescription.SetFilename(racePrefabPath);
								raceDescription.SetRaceID(filenameWithoutExtension);
								raceDescription.SetupForQuickRace();
								raceDescription.SetIsCopEvent(cop);
								m_RaceDescriptionActors.Add(raceDescriptionActor);
								m_RaceDescriptions.Add(raceDescription);
								string filenameEnvironmentVariant;
								filenameEnvironmentVariant = raceDescription.GetEnvironmentVariantFilename();
								// Keeps the variant filename up to its first underscore and
								// appends _{0}.prefabs.sb; e.g. coast_day.prefabs.sb gives
								// coast_{0}.prefabs.sb. The variant name needs an underscore, and
								// a repeated race ID overwrites the earlier format while both
								// descriptions stay in the list.
								m_TimeChangeFormats[filenameWithoutExtension] = filenameEnvironmentVariant.Substring(0, filenameEnvironmentVariant.IndexOf("_")) + "_{0}.prefabs.sb";
							}
						}
					}
				}
			}
		}

		private static cynovik.componentsold.ComponentType Type_result;

		/// <summary>
		/// Registers the type once, with Component as its parent and Create and Deserialize as its
		/// callbacks; every instance reports this one object through Type and GetType.
		/// </summary>
		static QuickRaceEventsDescriptionComponent()
		{
			Type_result = new cynovik.componentsold.ComponentType("QuickRaceEventsDescriptionComponent", cynovik.componentsold.Component.Type(), new cynovik.componentsold.ComponentType.CreateCallback(sydaro.gamedata.QuickRaceEventsDescriptionComponent.Create), new cynovik.componentsold.ComponentType.DeserializeCallback(sydaro.gamedata.QuickRaceEventsDescriptionComponent.Deserialize));
		}
	}
}
