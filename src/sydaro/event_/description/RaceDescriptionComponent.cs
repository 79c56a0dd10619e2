/*
 * Holds one race's description: track and environment-variant filenames, race name and type, medal
 * rewards, unlock requirements, race time, traffic tuning and which power-ups are allowed.
 * LoadData fills most fields from serialized data through the Deserialize callback registered in
 * s_Type. Filename, race ID, cop flag and parent tier come instead from setters. Reward getters
 * turn the stored first-time amounts into repeat amounts, and the environment and time-of-day
 * getters derive UI string IDs from substring checks on the variant filename.
 */
using System;
using cynovik.componentsold;
using cynovik.serialization;
using sydaro.gamedata;
using sydaro.event_.Rating;
using sydaro.powerups;

namespace sydaro.event_.description
{
	public class RaceDescriptionComponent : Component
	{
		public enum Environment
		{
			ENVIRONMENT_NONE = 0,
			ENVIRONMENT_COAST,
			ENVIRONMENT_DESERT,
			ENVIRONMENT_MOUNTAIN,
			ENVIRONMENT_COUNT
		}
		
		private string m_TrackFilename;
		
		private string m_EnvironmentVariantFilename;
		
		private string m_Name;
		
		private string m_Filename;
		
		private string m_RaceTypeFilename;
		
		private string m_RaceID;
		
		/// <summary>
		/// Defaults to true in the constructor; LoadData never reads it, so only SetIsCopEvent
		/// changes it.
		/// </summary>
		private bool m_IsCopEvent;
		
		private int m_GoldReward;
		
		private int m_SilverReward;
		
		private int m_BronzeReward;
		
		private float m_RaceTime;
		
		private TierDescriptionComponent m_ParentTier;
		
		private int m_EventsRequiredToUnlock;
		
		private string m_RankRequiredToUnlockID;

		private int m_TrafficPopulation;
		
		private float m_TrafficMinRespawnDelay;
		
		private float m_TrafficMaxRespawnDelay;
		
		private bool m_QuickRaceEvent;
		
		/// <summary>
		/// One flag per power-up slot, indexed by casting a PowerUpID to int in IsPowerUpEnabled.
		/// There are seven slots, all true until LoadData reads the per-power-up keys.
		/// </summary>
		private bool[] m_PowerUpsEnabled = new bool[7];

		public RaceDescriptionComponent()
			: base()
		{
			this.m_TrackFilename = null;
			this.m_EnvironmentVariantFilename = null;
			this.m_Name = null;
			this.m_RaceTypeFilename = null;
			this.m_RaceID = null;
			this.m_IsCopEvent = true;
			this.m_EventsRequiredToUnlock = 0;
			this.m_RaceTime = 0f;
			// These traffic defaults survive LoadData when the data lacks the matching keys,
			// because LoadData passes the current values back as the fallbacks.
			this.m_TrafficPopulation = 2;
			this.m_TrafficMinRespawnDelay = 4f;
			this.m_TrafficMaxRespawnDelay = 10f;
			this.m_QuickRaceEvent = false;
			this.m_PowerUpsEnabled[0] = true;
			this.m_PowerUpsEnabled[1] = true;
			this.m_PowerUpsEnabled[2] = true;
			this.m_PowerUpsEnabled[3] = true;
			this.m_PowerUpsEnabled[4] = true;
			this.m_PowerUpsEnabled[5] = true;
			this.m_PowerUpsEnabled[6] = true;
		}

		public static ComponentType Type()
		{
			return RaceDescriptionComponent.s_Type;
		}

		public override ComponentType GetType()
		{
			return RaceDescriptionComponent.Type();
		}

		public static Component Create()
		{
			return new RaceDescriptionComponent();
		}

		public static void Deserialize( Component component, cynovik.serialization.Object object_, SceneDeserializer sceneDeserializer)
		{
			RaceDescriptionComponent raceDescriptionComponent = component as RaceDescriptionComponent;
			// Registered as the deserialize callback; it casts the created component and passes
			// the scene deserializer to LoadData as the lookup.
			raceDescriptionComponent.LoadData(sceneDeserializer, object_);
		}

		public string GetTrackFilename()
		{
			return this.m_TrackFilename;
		}

		public string GetEnvironmentVariantFilename()
		{
			return this.m_EnvironmentVariantFilename;
		}

		public string GetRaceName()
		{
			return this.m_Name;
		}

		public string GetRaceTypeFilename()
		{
			return this.m_RaceTypeFilename;
		}

		public string GetFilename()
		{
			return this.m_Filename;
		}

		public void SetFilename( string filename)
		{
			this.m_Filename = filename;
		}

		public string GetRaceID()
		{
			return this.m_RaceID;
		}

		public void SetRaceID( string raceID)
		{
			this.m_RaceID = raceID;
		}

		public override void LoadData( ISceneLookup lookup, cynovik.serialization.Object object_)
		{
			this.m_TrackFilename = object_.GetString("TrackFilename");
			this.m_EnvironmentVariantFilename = object_.GetString("EnvironmentVariantFilename");
			this.m_Name = object_.GetString("RaceName");
			this.m_RaceTypeFilename = object_.GetString("RaceTypeFilename");
			// Missing reward keys fall back to 100000, 50000 and 20000. These are the first-time
			// amounts that the repeat getters scale down.
			this.m_GoldReward = object_.Get<int>("GoldReward", 100000);
			this.m_SilverReward = object_.Get<int>("SilverReward", 50000);
			this.m_BronzeReward = object_.Get<int>("BronzeReward", 20000);
			this.m_EventsRequiredToUnlock = object_.GetInt("EventsRequiredToUnlock");
			// A missing rank key yields an empty ID.
			this.m_RankRequiredToUnlockID = object_.GetString("RankRequiredToUnlock", "");
			this.m_RaceTime = object_.GetFloat("RaceTime");
			this.m_TrafficPopulation = object_.Get<int>("TrafficPopulation", this.m_TrafficPopulation);
			this.m_TrafficMinRespawnDelay = object_.Get<float>("MinRespawnDelay", this.m_TrafficMinRespawnDelay);
			this.m_TrafficMaxRespawnDelay = object_.Get<float>("MaxRespawnDelay", this.m_TrafficMaxRespawnDelay);
			this.m_PowerUpsEnabled[0] = object_.Get<bool>("OverdriveEnabled", true);
			this.m_PowerUpsEnabled[1] = object_.Get<bool>("OilSlickEnabled", true);
			this.m_PowerUpsEnabled[2] = object_.Get<bool>("JammerEnabled", true);
			this.m_PowerUpsEnabled[4] = object_.Get<bool>("RoadBlockEnabled", true);
			this.m_PowerUpsEnabled[5] = object_.Get<bool>("SpikeStripEnabled", true);
			this.m_PowerUpsEnabled[6] = object_.Get<bool>("EMPEnabled", true);
		}

		public bool IsCopEvent()
		{
			return this.m_IsCopEvent;
		}

		public void SetIsCopEvent( bool isCopEvent)
		{
			this.m_IsCopEvent = isCopEvent;
		}

		public int GetFirstTimeGoldReward()
		{
			return this.m_GoldReward;
		}

		public int GetRepeatGoldReward()
		{
			// Three quarters of gold, multiplying before the integer division: 100000 gives 75000,
			// and 10 gives 30 / 4 = 7.
			return 3 * this.m_GoldReward / 4;
		}

		public int GetFirstTimeSilverReward()
		{
			return this.m_SilverReward;
		}

		public int GetRepeatSilverReward()
		{
			// Half, rounded down by integer division: 50000 gives 25000, and 5 gives 2.
			return this.m_SilverReward / 2;
		}

		public int GetFirstTimeBronzeReward()
		{
			return this.m_BronzeReward;
		}

		public int GetRepeatBronzeReward()
		{
			return this.m_BronzeReward / 2;
		}

		public int GetReward( Rating.Rating newRating, Rating.Rating previousRating)
		{
			// Ratings compare by their enum values. A new rating below the previous one counts as
			// a new record and earns the first-time amount; otherwise the repeat amount is paid.
			// Any rating other than gold, silver or bronze earns 0. With the default rewards, gold
			// after an equal previous gold earns 75000.
			bool isNewRecord = newRating < previousRating;
			Rating.Rating rating = newRating;
			int result;
			if (rating == Rating.Rating.GOLD)
			{
				result = (isNewRecord ? this.GetFirstTimeGoldReward() : this.GetRepeatGoldReward());
			}
			else if (rating == Rating.Rating.SILVER)
			{
				result = (isNewRecord ? this.GetFirstTimeSilverReward() : this.GetRepeatSilverReward());
			}
			else if (rating == Rating.Rating.BRONZE)
			{
				result = (isNewRecord ? this.GetFirstTimeBronzeReward() : this.GetRepeatBronzeReward());
			}
			else
			{
				result = 0;
			}
			return result;
		}

		public float GetRaceTime()
		{
			return this.m_RaceTime;
		}

		public TierDescriptionComponent GetParentTier()
		{
			return this.m_ParentTier;
		}

		public void SetParentTier( TierDescriptionComponent parent)
		{
			this.m_ParentTier = parent;
		}

		public int GetEventsRequiredToUnlock()
		{
			return this.m_EventsRequiredToUnlock;
		}

		public string GetRankRequiredToUnlockID()
		{
			return this.m_RankRequiredToUnlockID;
		}

		public string GetEnvironmentStringID()
		{
			// Maps the environment parsed from the variant filename to a UI string ID;
			// ENVIRONMENT_NONE gives an empty string.
			RaceDescriptionComponent.Environment environmentType = this.GetEnvironmentType();
			if (environmentType == RaceDescriptionComponent.Environment.ENVIRONMENT_MOUNTAIN)
			{
				return "UI_MOUNTAINS";
			}
			if (environmentType == RaceDescriptionComponent.Environment.ENVIRONMENT_DESERT)
			{
				return "UI_DESERT";
			}
			if (environmentType == RaceDescriptionComponent.Environment.ENVIRONMENT_COAST)
			{
				return "UI_COASTAL";
			}
			return "";
		}

		public string GetTimeOfDayStringID()
		{
			string result;
			// Substring checks run in this order and the first match wins, so a name containing
			// both "day" and "storm" gives UI_DAY. The variant filename must already be set.
			if (this.m_EnvironmentVariantFilename.IndexOf("dusk") != -1)
			{
				result = "UI_DUSK";
			}
			else if (this.m_EnvironmentVariantFilename.IndexOf("day") != -1)
			{
				result = "UI_DAY";
			}
			else if (this.m_EnvironmentVariantFilename.IndexOf("night") != -1)
			{
				result = "UI_NIGHT";
			}
			else if (this.m_EnvironmentVariantFilename.IndexOf("storm") != -1)
			{
				result = "UI_STORM";
			}
			else
			{
				result = "";
			}
			return result;
		}

		public RaceDescriptionComponent.Environment GetEnvironmentType()
		{
			RaceDescriptionComponent.Environment result;
			// Checked in the order mountain, desert, coast; a filename matching none of them gives
			// ENVIRONMENT_NONE.
			if (this.m_EnvironmentVariantFilename.IndexOf("mountain") != -1)
			{
				result = RaceDescriptionComponent.Environment.ENVIRONMENT_MOUNTAIN;
			}
			else if (this.m_EnvironmentVariantFilename.IndexOf("desert") != -1)
			{
				result = RaceDescriptionComponent.Environment.ENVIRONMENT_DESERT;
			}
			else if (this.m_EnvironmentVariantFilename.IndexOf("coast") != -1)
			{
				result = RaceDescriptionComponent.Environment.ENVIRONMENT_COAST;
			}
			else
			{
				result = RaceDescriptionComponent.Environment.ENVIRONMENT_NONE;
			}
			return result;
		}

		public int GetTrafficPopulation()
		{
			return this.m_TrafficPopulation;
		}

		public float GetTrafficMinRespawnDelay()
		{
			return this.m_TrafficMinRespawnDelay;
		}

		public float GetTrafficMaxRespawnDelay()
		{
			return this.m_TrafficMaxRespawnDelay;
		}

		public bool IsQuickRace()
		{
			return this.m_QuickRaceEvent;
		}

		public void SetupForQuickRace()
		{
			this.m_QuickRaceEvent = true;
		}

		public void SetEnvironmentVariantFilename( string environmentVariantFilename)
		{
			// Ignored unless SetupForQuickRace has run first, so ordinary races keep the variant
			// loaded from data.
			if (this.m_QuickRaceEvent)
			{
				this.m_EnvironmentVariantFilename = environmentVariantFilename;
			}
		}

		public bool IsPowerUpEnabled( PowerUpID powerup)
		{
			// A PowerUpID whose int value falls outside 0 to 6 throws IndexOutOfRangeException.
			return this.m_PowerUpsEnabled[(int)powerup];
		}

		/// <summary>
		/// Registers this type under its name with create and deserialize callbacks; Type and
		/// GetType both return it.
		/// </summary>
		private static readonly ComponentType s_Type = new ComponentType("RaceDescriptionComponent", Component.Type(), new ComponentType.CreateCallback(RaceDescriptionComponent.Create), new ComponentType.DeserializeCallback(RaceDescriptionComponent.Deserialize));
	}
}
