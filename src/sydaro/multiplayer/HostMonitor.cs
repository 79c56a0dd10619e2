/*
 * Keeps a client's race in step with the host. On a client it listens to the connection manager
 * for peer data and applies the host's race snapshots and final results to the race component. On
 * the host it only builds snapshots for sending. StartListening registers the listener once, and
 * Dispose removes it only if it was registered.
 */
using cynovik;
using cynovik.componentsold;

using cynovik.app;
using sydaro.GameEvent;
using sydaro.multiplayer;
using sydaro.event_;
using multiplayer;
using multiplayer.event_;

namespace sydaro.multiplayer
{
	/*
	 * This monitor listens for network data and updates race logic to match the host.
	 * It can also prepare race updates to send to a client when hosting.
	 */
	public class HostMonitor : IEventListener
	{
		public HostMonitor(RaceComponent raceComponent, bool isHost)
		{
			OnDataReceivedEventDelegate += OnDataReceivedEvent;

			m_Host = isHost;
			m_RaceComponent = raceComponent;
			
			m_Listening = false;
		}
		
		public void Dispose()
		{
			if (m_Listening)
			{
				ConnectionManager.GetConnectionManager().RemoveListener(this);
			}
		}
		
		public virtual bool OnEvent(cynovik.Event event_)
		{
			// The host never dispatches incoming peer data. On a client, the return value reports
			// whether OnDataReceivedEvent handled the event.
			if (!m_Host)
			{
				EventDispatch eventDispatch = new EventDispatch(event_);
				eventDispatch.Dispatch<HostMonitor>(this, OnDataReceivedEventDelegate, sydaro.GameEvent.GameEvent.MULTIPLAYER_PEER_DATA_RECEIVED);
				return eventDispatch.GetResult();
			}
			

			return false;
		}

		public bool IsHost()
		{
			return m_Host;
		}

		public void StartListening()
		{
			// Only clients register, and m_Listening prevents a second registration.
			if (!m_Host && !m_Listening)
			{
				ConnectionManager.GetConnectionManager().AddListener(this, "HostMonitor");
				m_Listening = true;
			}
		}
		
		public HostUpdate PrepareUpdate(int timestamp)
		{
			HostUpdate update = new HostUpdate();
			update.timestamp = timestamp;
			
			m_RaceComponent.PrepareMultiplayerUpdate(update.raceState);
			return update;
		}
		
		public void ApplyUpdate(HostUpdate hostState)
		{
			int time = Application.GetApplication().GetRaceLayer().GetRaceTime();
			// The timestep passed on is the time elapsed since the host took the snapshot. With a
			// race time of 5000 and a timestamp of 4800, the race component receives a step of
			// 200.
			m_RaceComponent.ApplyMultiplayerUpdate(hostState.raceState, new cynovik.Timestep(time - hostState.timestamp));
		}
		
		private bool OnDataReceivedEvent(cynovik.Event e)
		{
			PeerDataEvent dataEvent = e as PeerDataEvent;
			// Did we receive data from the host peer?
			if (ConnectionManager.GetConnectionManager().ConfirmHost(dataEvent.GetPeer()))
			{
				// Packets from any peer other than the confirmed host are ignored and left
				// unhandled. The packet header type selects between a race snapshot, read as
				// HostUpdate, and final results, read as HostResult.
				if (dataEvent.GetPacket().GetHeader().type == 1002u)
				{
					ApplyUpdate(dataEvent.GetPacket().GetData<HostUpdate>());
					return true;
				}
				else if (dataEvent.GetPacket().GetHeader().type == 1003u)
				{
					HostResult hostResult = dataEvent.GetPacket().GetData<HostResult>();
					
					m_RaceComponent.ApplyResults(hostResult);
					NFSMultiplayer nfs_multiplayer = Application.GetApplication().GetNFSMultiplayer();
					nfs_multiplayer.OnResultsReceived();
					NFSSessionData sessionData = nfs_multiplayer.GetData();
					// After the race component and the multiplayer session have been told, both
					// players' results are cast to EventResultType and appended to the session's
					// per-opponent records.
					sessionData.GetHostOpponentData().AddResult((sydaro.event_.EventResultType.EventResultType)hostResult.hostResult);
					sessionData.GetClientOpponentData().AddResult((sydaro.event_.EventResultType.EventResultType)hostResult.clientResult);
					
					return true;
				}
			}
			return false;
		}
		
		private bool m_Host;
		private sydaro.event_.RaceComponent m_RaceComponent;		
		private bool m_Listening;

		//callbacks
		private EventDispatch.DispathEventToTypeCallback OnDataReceivedEventDelegate;
	}
}
