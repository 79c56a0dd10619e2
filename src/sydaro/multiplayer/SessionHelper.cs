/*
 * Routes multiplayer session events from the shared connection manager into five optional
 * callbacks: disconnection, sync failure, peer loss, error and peer status change. Each helper
 * registers itself as a listener when it is built and stays registered until Dispose or
 * SetDisconnected removes it. When an event arrives and no callback is set for it, the helper
 * records the event in a flag. Setting that callback later fires it once and clears the flag. Peer
 * status changes have no flag, so they are lost if no callback is set when they arrive.
 */
using cynovik;
using multiplayer;
using multiplayer.event_;

namespace sydaro.multiplayer
{
    public class SessionHelper : IEventListener
    {
        public SessionHelper()
        {
            m_OnDisconnected = null;
            m_OnSyncFailed = null;
            m_OnPeerLost = null;
            m_OnError = null;
            m_OnPeerStatusChanged = null;

            m_Disconnected = false;
            m_SyncFailed = false;
            m_PeerLost = false;
            m_ErrorOccurred = false;

            // Registration happens before any callback can be set, so events that arrive first are
            // only remembered in the flags and are replayed by the Set...Callback methods.
            ConnectionManager.GetConnectionManager().AddListener(this, "SessionHelper");
        }

        /// <summary>
        /// Dispose must be called to unregister; otherwise this helper stays on the connection
        /// manager's listener list and keeps receiving events.
        /// </summary>
        public void Dispose()
        {
            ConnectionManager.GetConnectionManager().RemoveListener(this);
        }

        /// <summary>
        /// A remembered disconnect is fired here and then cleared, so the replay happens at most
        /// once. Passing null only drops the callback and leaves any remembered flag in place.
        /// </summary>
        public void SetDisconnectedCallback(SessionCallback onDisconnected)
        {
            m_OnDisconnected = onDisconnected;
            if (m_OnDisconnected != null && m_Disconnected)
            {
                m_OnDisconnected();
                m_Disconnected = false;
            }
        }

        public void SetSyncFailedCallback(SessionCallback onSyncFailed)
        {
            m_OnSyncFailed = onSyncFailed;

            if (m_OnSyncFailed != null && m_SyncFailed)
            {
                m_OnSyncFailed();
                m_SyncFailed = false;
            }
        }

        public void SetPeerLostCallback(SessionCallback onPeerLost)
        {
            m_OnPeerLost = onPeerLost;

            if (m_OnPeerLost != null && m_PeerLost)
            {
                m_OnPeerLost();
                m_PeerLost = false;
            }
        }

        public void SetErrorCallback(SessionCallback onError)
        {
            m_OnError = onError;

            if (m_OnError != null && m_ErrorOccurred)
            {
                m_OnError();
                m_ErrorOccurred = false;
            }
        }

        /// <summary>
        /// Status changes are not remembered, so a change that arrives before this is set is not
        /// replayed.
        /// </summary>
        public void SetPeerStatusChangedCallback(SessionCallback onPeerStatusChanged)
        {
            m_OnPeerStatusChanged = onPeerStatusChanged;
        }

        /// <summary>
        /// The remembered flags are kept, and events that arrive after this point are remembered
        /// again because no callbacks are set.
        /// </summary>
        public void ClearCallbacks()
        {
            m_OnDisconnected = null;
            m_OnSyncFailed = null;
            m_OnPeerLost = null;
            m_OnError = null;
            m_OnPeerStatusChanged = null;
        }

        /// <summary>
        /// Discards pending events without firing them; the callbacks stay as they are.
        /// </summary>
        public void ClearRemembered()
        {
            m_Disconnected = false;
            m_SyncFailed = false;
            m_PeerLost = false;
            m_ErrorOccurred = false;
        }

        public virtual bool OnEvent(Event event_)
        {
            // peer removed
            if (event_.GetType() == 1045)
            {
                PeerRemoveEvent ev = event_ as PeerRemoveEvent;

                ConnectionManager manager = ConnectionManager.GetConnectionManager();
                int peersCount = manager.GetPeers().Count;

                // The session counts as disconnected when no peers remain, or when the single
                // listed peer is the one being removed. For example, peers [A] with A removed
                // counts as a disconnect, but peers [A, B] does not, and the event falls through
                // to return false.
                if ((peersCount == 0) || (peersCount == 1 && manager.GetPeers()[0] == ev.GetPeer()))
                {
                    if (m_OnDisconnected != null)
                        m_OnDisconnected();
                    else
                        m_Disconnected = true;

                    return true;
                }
            }
            // peer status changed
            else if (event_.GetType() == 1051)
            {
                PeerStatusChangedEvent ev = event_ as PeerStatusChangedEvent;

                // Any remote status other than Connected is treated as a lost peer.
                if (ev.GetPeer().GetStatus().GetRemoteStatus() != global::multiplayer.messages.messages.PeerStatus.Connected)
                {
                    if (m_OnPeerLost != null)
                        m_OnPeerLost();
                    else
                        m_PeerLost = true;

                    return true;
                }
                else
                {
                    // A Connected status cancels a remembered peer loss. The branch then returns
                    // false, so the event is not reported as handled.
                    m_PeerLost = false;
                    if (m_OnPeerStatusChanged != null)
                    {
                        m_OnPeerStatusChanged();
                    }
                }
            }
            // sync failed
            else if (event_.GetType() == (int)sydaro.GameEvent.GameEvent.MULTIPLAYER_SYNC_FAILED)
            {
                if (m_OnSyncFailed != null)
                    m_OnSyncFailed();
                else
                    m_SyncFailed = true;

                return true;
            }
            // error
            else if (event_.GetType() == 1023)
            {
                ErrorEvent ev = event_ as ErrorEvent;
                // Error events that carry NO_ERROR are ignored and not reported as handled.
                if (ev.GetErrorType() != ErrorEvent.ErrorType.NO_ERROR)
                {
                    if (m_OnError != null)
                        m_OnError();
                    else
                        m_ErrorOccurred = true;

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The helper unregisters before the disconnect is fired or remembered, so no further
        /// events reach it after this call.
        /// </summary>
        public void SetDisconnected()
        {
            ConnectionManager.GetConnectionManager().RemoveListener(this);
            if (m_OnDisconnected != null)
                m_OnDisconnected();
            else
                m_Disconnected = true;
        }

        private SessionCallback m_OnDisconnected;
        private SessionCallback m_OnSyncFailed;
        private SessionCallback m_OnPeerLost;
        private SessionCallback m_OnError;
        private SessionCallback m_OnPeerStatusChanged;

        private bool m_Disconnected;
        private bool m_SyncFailed;
        private bool m_PeerLost;
        private bool m_ErrorOccurred;
    }
}
