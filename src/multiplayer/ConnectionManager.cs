using System;
using System.Collections.Generic;
using cynovik;
using multiplayer.data;
using multiplayer.event_;

namespace multiplayer
{
    /// <summary>
    /// Keeps the multiplayer session of this device: the local peer, the remote peers, the listeners
    /// that get its events, and the race clock synchronisation. This build has no network backend
    /// (no Bluetooth or WiFi peer service): no connection type tests as available, so no remote peer
    /// ever joins and the session stays idle.
    /// </summary>
    public class ConnectionManager
    {
        public enum ConnectionType
        {
            CONNECT_NONE,
            CONNECT_WIFI,
            CONNECT_BLUETOOTH
        }

        public enum ManagerState
        {
            IDLE
        }

        /// <summary>
        /// These ids go into the CloneableBaseEvent events this manager queues, each paired with
        /// its event name.
        /// </summary>
        private const int SYNC_FAILED_EVENT = 1062;
        private const int PROCEED_EVENT = 1063;
        private const int PROCEED_CANCELLED_EVENT = 1064;

        private static ConnectionManager s_Instance;

        private Settings m_Settings = new Settings();
        private ConnectionType m_ConnectionType = ConnectionType.CONNECT_NONE;
        private ManagerState m_State = ManagerState.IDLE;
        private Peer m_LocalPeer = Peer.LocalPeer();
        private List<Peer> m_Peers = new List<Peer>();
        private List<KeyValuePair<IEventListener, string>> m_Listeners = new List<KeyValuePair<IEventListener, string>>();
        private List<Event> m_IncomingEvents = new List<Event>();
        private bool m_Synchronised;
        /// <summary>
        /// Stage 0 is reported until a proceed is signalled.
        /// </summary>
        private Proceed m_ProceedData = new Proceed(0);
        private Proceed m_PendingProceed;
        private int m_PendingProceedDelay;

        /// <summary>
        /// The manager is built on the first call. After Destroy the next call builds a fresh one
        /// with default settings and no listeners.
        /// </summary>
        public static ConnectionManager GetConnectionManager()
        {
            if (s_Instance == null)
            {
                s_Instance = new ConnectionManager();
            }
            return s_Instance;
        }

        public void Destroy()
        {
            Shutdown();
            m_Listeners.Clear();
            s_Instance = null;
        }

        public Settings GetSettings()
        {
            return m_Settings;
        }

        public void ApplySettings()
        {
            m_Settings.ClearBackendDirty();
        }

        public void AddListener(IEventListener listener, string name)
        {
            m_Listeners.Add(new KeyValuePair<IEventListener, string>(listener, name));
        }

        public void RemoveListener(IEventListener listener)
        {
            // Every registration of this listener is removed, whatever name it was added under.
            m_Listeners.RemoveAll(entry => entry.Key == listener);
        }

        public Peer GetLocalPeer()
        {
            return m_LocalPeer;
        }

        public List<Peer> GetPeers()
        {
            // This is the live list, not a copy.
            return m_Peers;
        }

        public ConnectionType GetConnectionType()
        {
            return m_ConnectionType;
        }

        public void SetConnectionType(ConnectionType type)
        {
            m_ConnectionType = type;
        }

        /// <summary>
        /// Whether the chosen connection type can be used on this device.
        /// </summary>
        public bool TestConnectionType()
        {
            // Always false.
            return false;
        }

        public ManagerState GetManagerState()
        {
            return m_State;
        }

        public bool IsIdle()
        {
            return m_State == ManagerState.IDLE;
        }

        public bool IsHost()
        {
            return (m_LocalPeer.GetFlags() & (int)Peer.PeerFlags.FLAG_HOST) != 0;
        }

        /// <summary>
        /// True when the packet comes from the peer that hosts the session.
        /// </summary>
        public bool ConfirmHost(Peer peer)
        {
            return peer != null && (peer.GetFlags() & (int)Peer.PeerFlags.FLAG_HOST) != 0;
        }

        public bool IsSynchronised()
        {
            return m_Synchronised;
        }

        /// <summary>
        /// Starts the shared race clock at raceTime once every peer has answered within allowTime.
        /// </summary>
        public void Synchronise(uint raceTime, uint allowTime)
        {
            // With no peers, synchronisation succeeds at once. The event is queued and reaches
            // listeners on the next OnUpdate.
            if (m_Peers.Count == 0)
            {
                m_Synchronised = true;
                m_IncomingEvents.Add(new SyncNowEvent(raceTime));
            }
        }

        public void EndSynchronised()
        {
            m_Synchronised = false;
        }

        public void FailSynchronisation()
        {
            m_Synchronised = false;
            // Queued, and delivered on the next OnUpdate.
            m_IncomingEvents.Add(new CloneableBaseEvent(SYNC_FAILED_EVENT, "multiplayer::SyncFailedEvent"));
        }

        public void Ready()
        {
            m_LocalPeer.GetStatus().SetReady(true);
        }

        /// <summary>
        /// The local player is no longer ready: a proceed that waited for everyone is cancelled.
        /// </summary>
        public void Unready()
        {
            m_LocalPeer.GetStatus().SetReady(false);
            // The cancel event goes out only if a proceed was waiting.
            if (m_PendingProceed != null)
            {
                m_PendingProceed = null;
                m_IncomingEvents.Add(new CloneableBaseEvent(PROCEED_CANCELLED_EVENT, "multiplayer::ProceedCancelledEvent"));
            }
        }

        public void SetProceedWhenReady(Proceed data)
        {
            SetProceedWhenReady(data, 0);
        }

        /// <summary>
        /// Signals proceed with the data once every peer is ready and delayMillis more have passed.
        /// </summary>
        public void SetProceedWhenReady(Proceed data, int delayMillis)
        {
            // Replaces any waiting proceed and restarts its delay.
            m_PendingProceed = data;
            m_PendingProceedDelay = delayMillis;
        }

        public void Proceed(Proceed data)
        {
            // A direct proceed also drops one that was waiting.
            m_PendingProceed = null;
            m_ProceedData = data;
            m_IncomingEvents.Add(new CloneableBaseEvent(PROCEED_EVENT, "multiplayer::ProceedEvent"));
        }

        public Proceed GetProceedData()
        {
            return m_ProceedData;
        }

        private bool AllReady()
        {
            // The local peer counts too, so with no remote peers only local readiness decides.
            if (!m_LocalPeer.GetStatus().IsReady())
            {
                return false;
            }
            foreach (Peer peer in m_Peers)
            {
                if (!peer.GetStatus().IsReady())
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Signals a waiting proceed when its time has come, then hands the events that arrived to the listeners.
        /// </summary>
        public void OnUpdate(Timestep timestep)
        {
            // The delay counts down only while everyone is ready. Example: 500 ms in 16 ms steps
            // proceeds on the 32nd update (500 - 512 = -12).
            if (m_PendingProceed != null && AllReady())
            {
                m_PendingProceedDelay -= timestep.GetMilliseconds();
                if (m_PendingProceedDelay <= 0)
                {
                    // This queues its event before the swap below, so it is delivered in this same
                    // update.
                    Proceed(m_PendingProceed);
                }
            }
            // The queue is swapped out, so events queued by listeners during dispatch wait for the
            // next update instead of changing the list being walked.
            List<Event> events = m_IncomingEvents;
            m_IncomingEvents = new List<Event>();
            foreach (Event event_ in events)
            {
                // A copy is walked so listeners may add or remove listeners while handling events.
                // Listeners run in the order they were added, and one that returns true hides the
                // event from the rest.
                foreach (KeyValuePair<IEventListener, string> entry in m_Listeners.ToArray())
                {
                    if (entry.Key.OnEvent(event_))
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Sends what was queued for the remote peers.
        /// </summary>
        public void FlushOutgoingEvents()
        {
        }

        public void OnSuspended()
        {
            Shutdown();
        }

        public void Shutdown()
        {
            // A removal event is queued for each peer, to reach listeners on the next OnUpdate.
            foreach (Peer peer in m_Peers.ToArray())
            {
                m_IncomingEvents.Add(new PeerRemoveEvent(peer));
            }
            m_Peers.Clear();
            // Listeners are kept here; only Destroy drops them.
            m_LocalPeer.ResetLocal();
            m_State = ManagerState.IDLE;
            m_ConnectionType = ConnectionType.CONNECT_NONE;
            m_Synchronised = false;
            m_PendingProceed = null;
        }
    }
}
