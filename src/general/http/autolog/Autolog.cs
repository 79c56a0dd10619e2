/*
 * Keeps per-event race statistics in memory, keyed by event ID, and copies them to and from a
 * serialized database where each event is one object in the root's event-stats array.
 * LoadEventStats fills the dictionary from the database, creating a default record for any event
 * not yet stored, and SaveEventStats writes each in-memory record back into its matching object.
 * The public lookup reads only the dictionary, so LoadEventStats must run first. A lazily created
 * shared instance and static platform, locale, server and version settings are exposed alongside.
 */
using System;
using System.Collections.Generic;
using cynovik; 
using cynovik.serialization;
using Object = cynovik.serialization.Object;
using Array = cynovik.serialization.Array;

namespace general.http.autolog
{
	public class Autolog
	{
		public Autolog()
		{
			this.m_DriverDetails = new DriverDetails();	
		}
		
		/// <summary>
		/// Created on the first call and reused afterwards; the public constructor can still make
		/// separate instances.
		/// </summary>
		public static Autolog GetInstance()
		{
			if (s_Instance == null)
			{
				s_Instance = new Autolog();
			}

			return s_Instance;
		}

		public static string GetLocale()
		{
			return s_Locale;
		}

		public static string GetPlatform()
		{
			return s_Platform;
		}

		public static string GetServerURL()
		{
			return s_ServerURL;
		}
		
		public static string GetGameServerURL()
		{
			return s_GameServerURL;
		}

		public static string GetVersion()
		{
			return s_Version;
		}

		public static void SetLocale(string locale)
		{
			s_Locale = locale;
		}
		
		public void LoadEventStats(Database db)
		{
			// Loads indexes 0 through 47, mapping each to an event ID and replacing any record
			// already held for it.
			for (int i = 0; i < 48; ++i)
			{
				AutologEventID autologEventID = AutologUtilities.GetEventIDFromIndex(i);
				this.m_EventStats[autologEventID] = this.GetEventDetailsFromDatabase(autologEventID, db);
			}
		}

		public void SaveEventStats(Database db)
		{
			// Writes only records currently in memory; events never loaded are left as stored.
			foreach (EventDetails eventStats in this.m_EventStats.Values)
			{
				this.SaveEventDetails(eventStats, db);
			}
		}

		/// <summary>
		/// Reads only the in-memory dictionary, so an ID never loaded throws KeyNotFoundException.
		/// </summary>
		public EventDetails GetEventDetailsFromDatabase(AutologEventID autologEventID)
		{
			return this.m_EventStats[autologEventID];
		}
		
		public void EraseEventStats()
		{
			// Keys are copied first so the dictionary is not assigned to while its own key
			// collection is enumerated; every key keeps an entry, now a fresh record, so later
			// lookups still succeed.
			foreach (AutologEventID autologEventID in new List<AutologEventID>(this.m_EventStats.Keys))
			{
				this.m_EventStats[autologEventID] = new EventDetails(autologEventID);
			}
			
			this.m_DriverDetails = new DriverDetails();	
		}

		public DriverDetails GetDriverDetails()
		{
			return this.m_DriverDetails;
		}

		private EventDetails GetEventDetailsFromDatabase(AutologEventID autologEventID, Database db)
		{
			Object eventDetails = this.GetEventDetailsObject(autologEventID, db);
			EventDetails eventStats = new EventDetails((AutologEventID)eventDetails.Get<int>(DATABASE_EVENT_ID),
													   (AutologVehicleID)eventDetails.Get<int>(DATABASE_VEHICLE_ID), 
													   eventDetails.Get<int>(DATABASE_RACE_VALUE_ID), 
													   eventDetails.Get<int>(DATABASE_ATTEMPTS_ID), 
													   eventDetails.Get<int>(DATABASE_STARS_ID), 
													   eventDetails.GetB(DATABASE_UPLOADED_ID));
			// The speed-trap flag is not a constructor argument, so it is applied after
			// construction.
			eventStats.SetSpeedtrap(eventDetails.GetB(DATABASE_ISSPEEDTRAP_ID));
			return eventStats;
		}
		
		private void SaveEventDetails(EventDetails eventStats, Database db)
		{
			// Finds, or creates with defaults, this event's database object, then overwrites every
			// field from memory.
			Object eventDetails = this.GetEventDetailsObject(eventStats.GetEventID(), db);
			eventDetails.Set<int>(DATABASE_EVENT_ID, (int)eventStats.GetEventID());
			eventDetails.Set<int>(DATABASE_VEHICLE_ID, (int)eventStats.GetVehicleID());
			eventDetails.Set<int>(DATABASE_RACE_VALUE_ID, eventStats.GetRaceResultValue());
			eventDetails.Set<int>(DATABASE_ATTEMPTS_ID, eventStats.GetAttempts());
			eventDetails.Set<int>(DATABASE_STARS_ID, eventStats.GetStarResult());
			eventDetails.Set<bool>(DATABASE_UPLOADED_ID, eventStats.IsUploaded());
			eventDetails.Set<bool>(DATABASE_ISSPEEDTRAP_ID, eventStats.IsSpeedtrap());
		}

		private Object GetEventDetailsObject(AutologEventID autologEventID, Database db)
		{
			// If there is no array of eventStats create one and put the eventID in it
			Object root = db.GetRoot();
			Array eventStatsArray = root.GetArray(DATABASE_EVENTSTATS_ARRAY_ID);
			// The first event ever requested creates the reference array, stores it on the root
			// and puts that event's new object in it as the only element.
			if (!eventStatsArray.IsValid())
			{
				// Not valid create one and the object associated with it
				eventStatsArray = db.CreateArray(new FieldType(cynovik.serialization.serialization.PrimitiveType.PrimitiveTypeReference), 0);
				Object newEventDetails = this.CreateNewEventDetailsObject(autologEventID, db);
				eventStatsArray.Resize(1);
				eventStatsArray.Set<Object>(0, newEventDetails);
				root.Set<Array>(DATABASE_EVENTSTATS_ARRAY_ID, eventStatsArray);
				return newEventDetails;
			}

			// Check to see if the object exists
			for (int i = 0; i < eventStatsArray.Size(); ++i)
			{
				// Linear scan: the first valid object with a matching stored ID wins, and any
				// later duplicates are never read.
				Object eventDetails = eventStatsArray.GetObject(i);
				int storedEventID = eventDetails.GetInt(DATABASE_EVENT_ID);
				if (eventDetails.IsValid() && storedEventID == (int)autologEventID)
				{
					return eventDetails;
				}
			}

			// Didn't find it. Create the new eventDetails 
			Object eventDetailsNew = this.CreateNewEventDetailsObject(autologEventID, db);
			// Not found, so the array grows by one and the default object takes the last slot,
			// e.g. size 3 becomes 4 with the object at index 3.
			eventStatsArray.Resize(eventStatsArray.Size() + 1);
			eventStatsArray.Set<Object>(eventStatsArray.Size()-1, eventDetailsNew);

			return eventDetailsNew;
		}

		private Object CreateNewEventDetailsObject(AutologEventID eventID, Database db)
		{
			Object eventDetails = db.CreateObject();
			eventDetails.Set<int>(DATABASE_EVENT_ID, (int)eventID);
			eventDetails.Set<int>(DATABASE_VEHICLE_ID, 0);
			// Race value and stars start at -1, distinct from any zero result that may be saved
			// later.
			eventDetails.Set<int>(DATABASE_RACE_VALUE_ID, -1);
			eventDetails.Set<int>(DATABASE_ATTEMPTS_ID, 0);
			eventDetails.Set<int>(DATABASE_STARS_ID, -1);
			eventDetails.Set<bool>(DATABASE_UPLOADED_ID, true);
			eventDetails.Set<bool>(DATABASE_ISSPEEDTRAP_ID, false);
			return eventDetails;
		}	

		private static string s_Platform = "ios";
		private static string s_ServerURL = "http://service.example/_services/json_portal.ws.php";
		private static string s_GameServerURL = "http://service.example/game/";
		private static string s_Version = "051";
		private static string s_Locale = "en";

		/// <summary>
		/// Field names under which each record is stored; renaming one means existing saved data is
		/// no longer found under the new name.
		/// </summary>
		private const string DATABASE_EVENTSTATS_ARRAY_ID = "EventStats"; 
		private const string DATABASE_EVENT_ID = "EventID";
		private const string DATABASE_VEHICLE_ID = "VehicleID";
		private const string DATABASE_RACE_VALUE_ID = "RaceValue";
		private const string DATABASE_ATTEMPTS_ID = "Attempts";
		private const string DATABASE_STARS_ID = "Stars";
		private const string DATABASE_UPLOADED_ID = "Uploaded";
		private const string DATABASE_ISSPEEDTRAP_ID = "IsSpeedtrap";

		
		private static Autolog s_Instance = null;
		
		private Dictionary<AutologEventID, EventDetails> m_EventStats = new Dictionary<AutologEventID, EventDetails>();
		private DriverDetails m_DriverDetails;
	}
}
