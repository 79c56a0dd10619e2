namespace general.http.autolog
{
	/// <summary>
	/// The best result of the player in one career event, as Autolog stores and reports it.
	/// </summary>
	public class EventDetails
	{
		private AutologEventID m_EventID;
		private AutologVehicleID m_VehicleID;
		private int m_RaceResultValue;
		private int m_Attempts;
		private int m_StarResult;
		private bool m_Uploaded;
		private bool m_Speedtrap;

		public EventDetails(AutologEventID eventID) : this(eventID, AutologVehicleID.VEHICLE_NONE, -1, 0, -1, true)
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
			m_Speedtrap = false;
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
		public bool IsSpeedtrap() { return m_Speedtrap; }
		public void SetSpeedtrap(bool speedtrap) { m_Speedtrap = speedtrap; }
	}

	/// <summary>
	/// The player's cop and racer ranks, as Autolog reports them.
	/// </summary>
	public class DriverDetails
	{
		private int m_CopRank;
		private int m_RacerRank;

		public int GetCopRank() { return m_CopRank; }
		public void SetCopRank(int rank) { m_CopRank = rank; }
		public int GetRacerRank() { return m_RacerRank; }
		public void SetRacerRank(int rank) { m_RacerRank = rank; }
	}
}
