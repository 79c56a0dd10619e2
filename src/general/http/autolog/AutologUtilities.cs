/*
 * Keeps two process-wide tables that pair event and vehicle enum IDs with names, and builds flat
 * key/value game reports for one persona's speed-trap or race result. The tables are filled lazily
 * in a fixed order on the first SetEventIDString, SetVehicleIDString or GetEventIDFromIndex call.
 * After that, index-based setters attach names, and the ID/name lookups scan the lists linearly.
 * Both report builders write result fields under "res|<personaID>|..." keys through a shared event
 * helper, then rank fields under "driv|<personaID>|..." keys through a shared driver helper.
 */
using System;
using System.Collections.Generic;

using cynovik;

namespace general.http.autolog
{
    public class AutologUtilities
    {
        /// <summary>
        /// Event table shared by all callers. The list index is the position callers pass to
        /// SetEventIDString and GetEventIDFromIndex, so the order in PopulateEventIDs defines that
        /// mapping. It stays empty until first populated, and each name starts as an empty string.
        /// </summary>
        private static List<AutologPairEvent> s_EventIDString = new List<AutologPairEvent>(); 
        /// <summary>
        /// Vehicle table with the same rules. The order in PopulateVehicleIDs defines which index
        /// SetVehicleIDString names.
        /// </summary>
        private static List<AutologPairVehicle> s_VehicleIDString = new List<AutologPairVehicle>();

        // These should not change.  They may, which would require changing these TDFID's.
        private static int s_SpeedTrapTDFID = -1363012976;
        private static int s_RaceTDFID = 505107183;

        private static string s_SpeedtrapReportID = "speedtrap_single";
        private static string s_RaceReportID = "race_single";

        /// <summary>
        /// Populates the table on first use, then names the entry at eventIndex. An index outside
        /// 0..Count-1 (0..47 once filled) is silently ignored, so no exception reaches the caller.
        /// Example: SetEventIDString(24, name) names EVENT_RACER_TIER1_1.
        /// </summary>
        public static void SetEventIDString(int eventIndex, string eventName)
        {
            if (s_EventIDString.Count == 0)
            {
                PopulateEventIDs();
            }

            if ((eventIndex >= 0) && (eventIndex < s_EventIDString.Count))
            {
                s_EventIDString[eventIndex].second = eventName;
            }
        }

        /// <summary>
        /// Linear scan that returns the name of the first entry with this ID. Unlike the setters it
        /// does not populate the table, so before any setter or GetEventIDFromIndex call it returns
        /// an empty string for every ID. An ID never added also yields an empty string.
        /// </summary>
        public static string GetEventNameFromID(AutologEventID eventID)
        {
            foreach (AutologPairEvent event_ in s_EventIDString)
            {
                if (event_.first == eventID)
                {
                    return event_.second;
                }
            }

            return "";
        }

        /// <summary>
        /// Reverse lookup by exact, case-sensitive string equality, where the first matching entry
        /// wins. It returns EVENT_NONE when nothing matches or the table is still empty. Entries
        /// whose names were never set still hold empty strings, so looking up an empty name returns
        /// the earliest such entry.
        /// </summary>
        public static AutologEventID GetEventIDFromName(string eventName)
        {
            AutologEventID eventID = AutologEventID.EVENT_NONE;

            foreach (AutologPairEvent event_ in s_EventIDString)
            {
                if (event_.second == eventName)
                {
                    eventID = event_.first;
                    break;
                }
            }

            return eventID;
        }

        /// <summary>
        /// Same populate-then-index pattern as SetEventIDString, applied to the 30-entry vehicle
        /// table (indices 0..29). Out-of-range indices do nothing.
        /// </summary>
        public static void SetVehicleIDString(int vehicleIndex, string vehicleName)
        {
            if (s_VehicleIDString.Count == 0)
            {
                PopulateVehicleIDs();
            }

            if ((vehicleIndex >= 0) && (vehicleIndex < s_VehicleIDString.Count))
            {
                s_VehicleIDString[vehicleIndex].second = vehicleName;
            }
        }

        /// <summary>
        /// First-match scan. Ten IDs appear at two indices each (for example, the ID at index 1
        /// appears again at 16), so a name set at the later index is never returned here. Returns
        /// an empty string for an unknown ID or an unpopulated table.
        /// </summary>
        public static string GetVehicleNameFromID(AutologVehicleID vehicleID)
        {
            foreach (AutologPairVehicle vehicle_ in s_VehicleIDString)
            {
                if (vehicle_.first == vehicleID)
                {
                    return vehicle_.second;
                }
            }

            return "";
        }

        /// <summary>
        /// Name-to-ID lookup with first-match semantics. Returns VEHICLE_NONE when no name matches
        /// or nothing has been populated.
        /// </summary>
        public static AutologVehicleID GetVehicleIDFromName(string vehicleName)
        {
            AutologVehicleID vehicleID = AutologVehicleID.VEHICLE_NONE;

            foreach (AutologPairVehicle vehicle_ in s_VehicleIDString)
            {
                if (vehicle_.second == vehicleName)
                {
                    vehicleID = vehicle_.first;
                    break;
                }
            }

            return vehicleID;
        }

        /// <summary>
        /// Fixed identifier values, returned as stored. Nothing in this class uses them itself.
        /// </summary>
        public static int GetSpeedtrapTDFID()
        {
            return s_SpeedTrapTDFID;
        }
        public static int GetRaceTDFID()
        {
            return s_RaceTDFID;
        }

        /// <summary>
        /// Report identifier strings, one per report kind. The builders below do not embed them in
        /// the dictionaries they return.
        /// </summary>
        public static string GetSpeedtrapReportID()
        {
            return s_SpeedtrapReportID;
        }
        public static string GetRaceReportID()
        {
            return s_RaceReportID;
        }

        /// <summary>
        /// Builds a speed-trap result report for one persona, with ten entries. Enums are cast to
        /// int so the numeric value, not the enum name, is written. For personaID 42 the keys are
        /// res|42|evnt, res|42|vehi, res|42|pbst, res|42|atmp, res|42|frst, res|42|win and
        /// res|42|bnty, then driv|42|crnk, driv|42|rrnk and driv|42|vers.
        /// </summary>
        public static Dictionary<string, string> GetGameReportFromSpeedtrapEvent(EventDetails eventDetails, DriverDetails driverDetails, long personaID)
        {
            Dictionary<string, string> gameReport = new Dictionary<string,string>();

            // Concatenation turns the long into its decimal text, which becomes the middle segment
            // of every key.
            string personaIDString = "" + personaID;

            string eventIDString = Format_.Format("{0}", (int)(eventDetails.GetEventID()));
            
            gameReport["res|" + personaIDString + "|evnt"] = eventIDString;

            GenerateCommonEventGameReportValues(eventDetails, gameReport, personaIDString);

            // The raw race result value goes into bnty unrounded, unlike the race report's time
            // field.
            string bountyString = Format_.Format("{0}", eventDetails.GetRaceResultValue());

            gameReport["res|" + personaIDString + "|bnty"] = bountyString;

            GenerateCommonDriverGameReportValues(driverDetails, gameReport, personaIDString);
            
            return gameReport;
        }

        /// <summary>
        /// Race counterpart of the speed-trap builder. The event ID is stored under
        /// res|&lt;personaID&gt;|race instead of evnt, and the result is rounded and stored as time
        /// instead of bnty. The other eight keys are the same, giving ten entries.
        /// </summary>
        public static Dictionary<string, string> GetGameReportFromRaceEvent(EventDetails eventDetails, DriverDetails driverDetails, long personaID)
        {
            Dictionary<string, string> gameReport = new Dictionary<string,string>();

            string personaIDString = "" + personaID;

            string eventIDString = Format_.Format("{0}", (int)(eventDetails.GetEventID()));
            gameReport["res|" + personaIDString + "|race"] = eventIDString;

            GenerateCommonEventGameReportValues(eventDetails, gameReport, personaIDString);
            
            // Adding 5 before integer division rounds half up to the nearest multiple of 10 for
            // non-negative results. 12345 gives 12350/10 = 1235, written as 12350; 12344 gives
            // 1234, written as 12340. C# integer division truncates toward zero, so a small
            // negative such as -7 becomes 0.
            int rounded = (eventDetails.GetRaceResultValue() + 5) / 10;

            //round result to nearest 10s 
            string roundedTime = Format_.Format("{0}", rounded * 10);
            gameReport["res|" + personaIDString + "|time"] = roundedTime;

            GenerateCommonDriverGameReportValues(driverDetails, gameReport, personaIDString);

            return gameReport;
        }

        /// <summary>
        /// Writes the five res fields shared by both report kinds: the vehicle ID as an int and the
        /// attempt count, plus pbst, frst and win. Those last three are the constant "1" whatever
        /// eventDetails holds. Keys are assigned through the indexer, so an existing key would be
        /// overwritten rather than raise an error.
        /// </summary>
        private static void GenerateCommonEventGameReportValues(EventDetails eventDetails, Dictionary<string, string> gameReport, string personaID)
        {
            string vehicleIDString = Format_.Format("{0}", (int)(eventDetails.GetVehicleID()));
            string attemptsString = Format_.Format("{0}", eventDetails.GetAttempts());

            gameReport["res|" + personaID + "|vehi"] = vehicleIDString;
            gameReport["res|" + personaID + "|pbst"] = "1";
            gameReport["res|" + personaID + "|atmp"] = attemptsString;
            gameReport["res|" + personaID + "|frst"] = "1";
            gameReport["res|" + personaID + "|win"] = "1";
        }

        /// <summary>
        /// Adds the three driv fields: cop rank, racer rank, and a vers field fixed at "1". The
        /// personaID parameter here is already the string form built by the caller.
        /// </summary>
        private static void GenerateCommonDriverGameReportValues(DriverDetails driverDetails, Dictionary<string, string> gameReport, string personaID)
        {
            string copRankString = Format_.Format("{0}", driverDetails.GetCopRank());
            string racerRankString = Format_.Format("{0}", driverDetails.GetRacerRank());

            gameReport["driv|" + personaID + "|crnk"] = copRankString;
            gameReport["driv|" + personaID + "|rrnk"] = racerRankString;
            gameReport["driv|" + personaID + "|vers"] = "1";
        }

        /// <summary>
        /// Maps a list position to its event ID, populating the table first if it is empty. With 48
        /// entries, indices 0..23 are the cop tiers and 24..47 the racer tiers, six per tier: index
        /// 9 is EVENT_COP_TIER2_4 and index 47 is EVENT_RACER_TIER4_6. Out-of-range indices return
        /// EVENT_NONE.
        /// </summary>
        public static AutologEventID GetEventIDFromIndex(int eventIndex)
        {
            AutologEventID eventID = AutologEventID.EVENT_NONE;

            if (s_EventIDString.Count == 0)
            {
                PopulateEventIDs();
            }

            if ((eventIndex >= 0) && (eventIndex < s_EventIDString.Count))
            {
                eventID = s_EventIDString[eventIndex].first;
            }

            return eventID;
        }

        /// <summary>
        /// Clears first, so every call rebuilds exactly 48 entries and any names attached through
        /// SetEventIDString are lost. Reordering or inserting lines shifts every index that callers
        /// rely on.
        /// </summary>
        private static void PopulateEventIDs()
        {
            s_EventIDString.Clear();

            s_EventIDString.Add(new AutologPairEvent(AutologEventID.EVENT_COP_TIER1_1, ""));
            s_EventIDString.Add(new AutologPairEvent(AutologEventID.EVENT_COP_TIER1_2, ""));
            s_EventIDString.Add(new AutologPairEvent(AutologEventID.EVENT_COP_TIER1_3, ""));
            s_EventIDString.Add(new AutologPairEvent(AutologEventID.EVENT_COP_TIER1_4, ""));
            s_EventIDString.Add(new AutologPairEvent(AutologEventID.EVENT_COP_TIER1_5, ""));
            s_EventIDString.Add(new AutologPairEvent(AutologEventID.EVENT_COP_TIER1_6, ""));

            s_EventIDString.Add(new AutologPairEvent(AutologEventID.EVENT_COP_TIER2_1, ""));
            s_EventIDString.Add(new AutologPairEvent(AutologEventID.EVENT_COP_TIER2_2, ""));
            s_EventIDString.Add(new AutologPairEvent(AutologEventID.EVENT_COP_TIER2_3, ""));
            s_EventIDString.Add(new AutologPairEvent(AutologEventID.EVENT_COP_TIER2_4, ""));
            s_EventIDString.Add(new AutologPairEvent(AutologEventID.EVENT_COP_TIER2_5, ""));
            s_EventIDString.Add(new AutologPairEvent(AutologEventID.EVENT_COP_TIER2_6, ""));

            s_EventIDString.Add(new AutologPairEvent(AutologEventID.EVENT_COP_TIER3_1, ""));
            s_EventIDString.Add(new AutologPairEvent(AutologEventID.EVENT_COP_TIER3_2, ""));
            s_EventIDString.Add(new AutologPairEvent(AutologEventID.EVENT_COP_TIER3_3, ""));
            s_EventIDString.Add(new AutologPairEvent(AutologEventID.EVENT_COP_TIER3_4, ""));
            s_EventIDString.Add(new AutologPairEvent(AutologEventID.EVENT_COP_TIER3_5, ""));
            s_EventIDString.Add(new AutologPairEvent(AutologEventID.EVENT_COP_TIER3_6, ""));

            s_EventIDString.Add(new AutologPairEvent(AutologEventID.EVENT_COP_TIER4_1, ""));
            s_EventIDString.Add(new AutologPairEvent(AutologEventID.EVENT_COP_TIER4_2, ""));
            s_EventIDString.Add(new AutologPairEvent(AutologEventID.EVENT_COP_TIER4_3, ""));
            s_EventIDString.Add(new AutologPairEvent(AutologEventID.EVENT_COP_TIER4_4, ""));
            s_EventIDString.Add(new AutologPairEvent(AutologEventID.EVENT_COP_TIER4_5, ""));
            s_EventIDString.Add(new AutologPairEvent(AutologEventID.EVENT_COP_TIER4_6, ""));

            s_EventIDString.Add(new AutologPairEvent(AutologEventID.EVENT_RACER_TIER1_1, ""));
            s_EventIDString.Add(new AutologPairEvent(AutologEventID.EVENT_RACER_TIER1_2, ""));
            s_EventIDString.Add(new AutologPairEvent(AutologEventID.EVENT_RACER_TIER1_3, ""));
            s_EventIDString.Add(new AutologPairEvent(AutologEventID.EVENT_RACER_TIER1_4, ""));
            s_EventIDString.Add(new AutologPairEvent(AutologEventID.EVENT_RACER_TIER1_5, ""));
            s_EventIDString.Add(new AutologPairEvent(AutologEventID.EVENT_RACER_TIER1_6, ""));

            s_EventIDString.Add(new AutologPairEvent(AutologEventID.EVENT_RACER_TIER2_1, ""));
            s_EventIDString.Add(new AutologPairEvent(AutologEventID.EVENT_RACER_TIER2_2, ""));
            s_EventIDString.Add(new AutologPairEvent(AutologEventID.EVENT_RACER_TIER2_3, ""));
            s_EventIDString.Add(new AutologPairEvent(AutologEventID.EVENT_RACER_TIER2_4, ""));
            s_EventIDString.Add(new AutologPairEvent(AutologEventID.EVENT_RACER_TIER2_5, ""));
            s_EventIDString.Add(new AutologPairEvent(AutologEventID.EVENT_RACER_TIER2_6, ""));

            s_EventIDString.Add(new AutologPairEvent(AutologEventID.EVENT_RACER_TIER3_1, ""));
            s_EventIDString.Add(new AutologPairEvent(AutologEventID.EVENT_RACER_TIER3_2, ""));
            s_EventIDString.Add(new AutologPairEvent(AutologEventID.EVENT_RACER_TIER3_3, ""));
            s_EventIDString.Add(new AutologPairEvent(AutologEventID.EVENT_RACER_TIER3_4, ""));
            s_EventIDString.Add(new AutologPairEvent(AutologEventID.EVENT_RACER_TIER3_5, ""));
            s_EventIDString.Add(new AutologPairEvent(AutologEventID.EVENT_RACER_TIER3_6, ""));

            s_EventIDString.Add(new AutologPairEvent(AutologEventID.EVENT_RACER_TIER4_1, ""));
            s_EventIDString.Add(new AutologPairEvent(AutologEventID.EVENT_RACER_TIER4_2, ""));
            s_EventIDString.Add(new AutologPairEvent(AutologEventID.EVENT_RACER_TIER4_3, ""));
            s_EventIDString.Add(new AutologPairEvent(AutologEventID.EVENT_RACER_TIER4_4, ""));
            s_EventIDString.Add(new AutologPairEvent(AutologEventID.EVENT_RACER_TIER4_5, ""));
            s_EventIDString.Add(new AutologPairEvent(AutologEventID.EVENT_RACER_TIER4_6, ""));
        }

        /// <summary>
        /// Rebuilds the 30-entry vehicle table. Indices 0..14 come from the first block and 15..29
        /// from the second, where ten positions reuse IDs from the first block. Clearing first
        /// drops any vehicle names set earlier.
        /// </summary>
        private static void PopulateVehicleIDs()
        {
            s_VehicleIDString.Clear();

            s_VehicleIDString.Add(new AutologPairVehicle(AutologVehicleID.VEHICLE_COP_370Z, ""));
            s_VehicleIDString.Add(new AutologPairVehicle(AutologVehicleID.VEHICLE_COP_EVOX, ""));
            s_VehicleIDString.Add(new AutologPairVehicle(AutologVehicleID.VEHICLE_COP_WRX, ""));
            s_VehicleIDString.Add(new AutologPairVehicle(AutologVehicleID.VEHICLE_COP_SHELBY, ""));
            s_VehicleIDString.Add(new AutologPairVehicle(AutologVehicleID.VEHICLE_COP_CAYMAN, ""));
            s_VehicleIDString.Add(new AutologPairVehicle(AutologVehicleID.VEHICLE_COP_M3, ""));
            s_VehicleIDString.Add(new AutologPairVehicle(AutologVehicleID.VEHICLE_COP_CORVETTE, ""));
            s_VehicleIDString.Add(new AutologPairVehicle(AutologVehicleID.VEHICLE_COP_VIPER, ""));
            s_VehicleIDString.Add(new AutologPairVehicle(AutologVehicleID.VEHICLE_COP_911, ""));
            s_VehicleIDString.Add(new AutologPairVehicle(AutologVehicleID.VEHICLE_COP_FORDGT, ""));
            s_VehicleIDString.Add(new AutologPairVehicle(AutologVehicleID.VEHICLE_COP_CARRERAGT, ""));
            s_VehicleIDString.Add(new AutologPairVehicle(AutologVehicleID.VEHICLE_COP_MURCIELAGO, ""));
            s_VehicleIDString.Add(new AutologPairVehicle(AutologVehicleID.VEHICLE_COP_CCX, ""));
            s_VehicleIDString.Add(new AutologPairVehicle(AutologVehicleID.VEHICLE_COP_VEYRON, ""));
            s_VehicleIDString.Add(new AutologPairVehicle(AutologVehicleID.VEHICLE_COP_REVENTON, ""));

            s_VehicleIDString.Add(new AutologPairVehicle(AutologVehicleID.VEHICLE_RACER_RX8, ""));
            s_VehicleIDString.Add(new AutologPairVehicle(AutologVehicleID.VEHICLE_COP_EVOX, ""));
            s_VehicleIDString.Add(new AutologPairVehicle(AutologVehicleID.VEHICLE_COP_WRX, ""));
            s_VehicleIDString.Add(new AutologPairVehicle(AutologVehicleID.VEHICLE_RACER_CHALLENGER, ""));
            s_VehicleIDString.Add(new AutologPairVehicle(AutologVehicleID.VEHICLE_COP_CAYMAN, ""));
            s_VehicleIDString.Add(new AutologPairVehicle(AutologVehicleID.VEHICLE_COP_M3, ""));
            s_VehicleIDString.Add(new AutologPairVehicle(AutologVehicleID.VEHICLE_RACER_SPECV, ""));
            s_VehicleIDString.Add(new AutologPairVehicle(AutologVehicleID.VEHICLE_COP_VIPER, ""));
            s_VehicleIDString.Add(new AutologPairVehicle(AutologVehicleID.VEHICLE_COP_911, ""));
            s_VehicleIDString.Add(new AutologPairVehicle(AutologVehicleID.VEHICLE_COP_FORDGT, ""));
            s_VehicleIDString.Add(new AutologPairVehicle(AutologVehicleID.VEHICLE_RACER_SL65, ""));
            s_VehicleIDString.Add(new AutologPairVehicle(AutologVehicleID.VEHICLE_COP_MURCIELAGO, ""));
            s_VehicleIDString.Add(new AutologPairVehicle(AutologVehicleID.VEHICLE_COP_CCX, ""));
            s_VehicleIDString.Add(new AutologPairVehicle(AutologVehicleID.VEHICLE_COP_VEYRON, ""));
            s_VehicleIDString.Add(new AutologPairVehicle(AutologVehicleID.VEHICLE_RACER_CINQUE, ""));
        }
    }
}
