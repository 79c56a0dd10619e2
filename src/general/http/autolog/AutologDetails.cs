namespace general.http.autolog
{
    /// <summary>
    /// Values run on from 0: EVENT_COP_TIER1_1 is 1, EVENT_COP_TIER4_6 is 24, EVENT_RACER_TIER1_1
    /// is 25 and EVENT_RACER_TIER4_6 is 48. They are saved and reported as ints, so inserting or
    /// reordering members changes what stored data means.
    /// </summary>
    public enum AutologEventID
    {
        EVENT_NONE = 0,
        EVENT_COP_TIER1_1, EVENT_COP_TIER1_2, EVENT_COP_TIER1_3, EVENT_COP_TIER1_4, EVENT_COP_TIER1_5, EVENT_COP_TIER1_6,
        EVENT_COP_TIER2_1, EVENT_COP_TIER2_2, EVENT_COP_TIER2_3, EVENT_COP_TIER2_4, EVENT_COP_TIER2_5, EVENT_COP_TIER2_6,
        EVENT_COP_TIER3_1, EVENT_COP_TIER3_2, EVENT_COP_TIER3_3, EVENT_COP_TIER3_4, EVENT_COP_TIER3_5, EVENT_COP_TIER3_6,
        EVENT_COP_TIER4_1, EVENT_COP_TIER4_2, EVENT_COP_TIER4_3, EVENT_COP_TIER4_4, EVENT_COP_TIER4_5, EVENT_COP_TIER4_6,
        EVENT_RACER_TIER1_1, EVENT_RACER_TIER1_2, EVENT_RACER_TIER1_3, EVENT_RACER_TIER1_4, EVENT_RACER_TIER1_5, EVENT_RACER_TIER1_6,
        EVENT_RACER_TIER2_1, EVENT_RACER_TIER2_2, EVENT_RACER_TIER2_3, EVENT_RACER_TIER2_4, EVENT_RACER_TIER2_5, EVENT_RACER_TIER2_6,
        EVENT_RACER_TIER3_1, EVENT_RACER_TIER3_2, EVENT_RACER_TIER3_3, EVENT_RACER_TIER3_4, EVENT_RACER_TIER3_5, EVENT_RACER_TIER3_6,
        EVENT_RACER_TIER4_1, EVENT_RACER_TIER4_2, EVENT_RACER_TIER4_3, EVENT_RACER_TIER4_4, EVENT_RACER_TIER4_5, EVENT_RACER_TIER4_6
    }

    /// <summary>
    /// Values run on from 0: VEHICLE_COP_REVENTON is 15, VEHICLE_RACER_RX8 is 16 and
    /// VEHICLE_RACER_CINQUE is 20. They are saved and reported as ints, so order matters.
    /// </summary>
    public enum AutologVehicleID
    {
        VEHICLE_NONE = 0,
        VEHICLE_COP_370Z, VEHICLE_COP_EVOX, VEHICLE_COP_WRX, VEHICLE_COP_SHELBY, VEHICLE_COP_CAYMAN, VEHICLE_COP_M3,
        VEHICLE_COP_CORVETTE, VEHICLE_COP_VIPER, VEHICLE_COP_911, VEHICLE_COP_FORDGT, VEHICLE_COP_CARRERAGT,
        VEHICLE_COP_MURCIELAGO, VEHICLE_COP_CCX, VEHICLE_COP_VEYRON, VEHICLE_COP_REVENTON,
        VEHICLE_RACER_RX8, VEHICLE_RACER_CHALLENGER, VEHICLE_RACER_SPECV, VEHICLE_RACER_SL65, VEHICLE_RACER_CINQUE
    }

    // best result of one career event, as kept in the save game and reported to the Autolog server
    public class EventDetails
    {
        /// <summary>
        /// Defaults for an event with no result yet: no vehicle, result -1, no attempts, stars -1,
        /// marked uploaded.
        /// </summary>
        public EventDetails(AutologEventID eventID)
            : this(eventID, AutologVehicleID.VEHICLE_NONE, -1, 0, -1, true)
        {
        }

        public EventDetails(AutologEventID eventID, AutologVehicleID vehicleID, int raceResultValue, int attempts, int starResult, bool uploaded)
        {
            m_EventID = eventID;
            m_VehicleID = vehicleID;
            m_RaceResultValue = raceResultValue;
            m_Attempts = attempts;
            m_StarResult = starResult;
            m_Uploaded = uploaded;
        }

        public AutologEventID GetEventID() { return m_EventID; }
        public AutologVehicleID GetVehicleID() { return m_VehicleID; }
        public void SetVehicleID(AutologVehicleID vehicleID) { m_VehicleID = vehicleID; }
        public int GetRaceResultValue() { return m_RaceResultValue; }
        public void SetRaceResultValue(int value) { m_RaceResultValue = value; }
        public int GetAttempts() { return m_Attempts; }
        public void SetAttempts(int attempts) { m_Attempts = attempts; }
        public int GetStarResult() { return m_StarResult; }
        public bool IsUploaded() { return m_Uploaded; }
        public void SetUploaded(bool uploaded) { m_Uploaded = uploaded; }
        /// <summary>
        /// Speedtrap is outside both constructors and starts false.
        /// </summary>
        public bool IsSpeedtrap() { return m_Speedtrap; }
        public void SetSpeedtrap(bool speedtrap) { m_Speedtrap = speedtrap; }

        private AutologEventID m_EventID;
        private AutologVehicleID m_VehicleID;
        private int m_RaceResultValue;
        private int m_Attempts;
        private int m_StarResult;
        private bool m_Uploaded;
        private bool m_Speedtrap;
    }

    /// <summary>
    /// Both ranks start at 0.
    /// </summary>
    public class DriverDetails
    {
        public int GetCopRank() { return m_CopRank; }
        public void SetCopRank(int rank) { m_CopRank = rank; }
        public int GetRacerRank() { return m_RacerRank; }
        public void SetRacerRank(int rank) { m_RacerRank = rank; }

        private int m_CopRank;
        private int m_RacerRank;
    }
}
