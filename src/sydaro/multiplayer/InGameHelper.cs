/*
 * Throttles multiplayer state sends during a race. Update counts elapsed milliseconds down against
 * a timer and, when it expires, asks the player monitor, and on the host also the host monitor, to
 * prepare an update stamped with the current race time. Finish forces one final round.
 */
namespace sydaro.multiplayer
{
	using cynovik;
	using cynovik.app;
	using sydaro;

	public class InGameHelper
	{
		public InGameHelper( NFSSessionData data )
		{
			m_Data = new NFSSessionData( data );
			// Both timers start at zero, so the first Update sends at once.
			m_SendCarTimer = 0;
			m_SendHostTimer = 0;
		}

		public void Update( Timestep timestep )
		{
			m_SendCarTimer -= timestep.GetMilliseconds();
			if( m_SendCarTimer <= 0 )
			{
				SendCarUpdate();
				m_SendCarTimer = Settings.GetRaycastCarSendFrequency();
			}

			if( m_Data.IsHost() )
			{
				m_SendHostTimer -= timestep.GetMilliseconds();
				if( m_SendHostTimer <= 0 )
				{
					SendHostUpdate();
					m_SendHostTimer = Settings.GetHostSendFrequency();
				}
			}
		}

		public void Finish()
		{
			SendCarUpdate();
			if( m_Data.IsHost() )
			{
				SendHostUpdate();
			}
		}

		public void SendCarUpdate()
		{
			int raceTime = Application.GetApplication().GetRaceLayer().GetRaceTime();
			m_Data.GetPlayerMonitor().PrepareUpdate( raceTime );
		}

		public void SendHostUpdate()
		{
			int raceTime = Application.GetApplication().GetRaceLayer().GetRaceTime();
			m_Data.GetHostMonitor().PrepareUpdate( raceTime );
		}

		private readonly NFSSessionData m_Data;
		private int m_SendCarTimer;
		private int m_SendHostTimer;
	}
}
