namespace multiplayer.data
{
    public class sStatus
    {
        /// <summary>
        /// Declaration order is the ranking, best first. ImproveRemoteStatus and WorsenRemoteStatus
        /// compare the enum values, so reordering these changes which transitions count as better
        /// or worse.
        /// </summary>
        public enum RemoteStatus
        {
            REMOTE_STATUS_GOOD,		// We have recently received packets from our peer
            REMOTE_STATUS_REPLIES,	// We have recently received replies from our peers packets, so they must be getting ours
            REMOTE_STATUS_LOST		// We haven't heard from them - connection must be lost
        };

        public enum GraphStatus
        {
            GRAPH_STATUS_GOOD,		// The Connection is doing fine with no problems
            GRAPH_STATUS_PROBLEM,	// The Connection is experiencing some problems
            GRAPH_STATUS_NONE		// No status received
        };

        public sStatus()
        {
            m_RemoteStatus = RemoteStatus.REMOTE_STATUS_GOOD;
            m_LastReceiveTime = 0;
            m_LastAcknowledgeTime = 0;
            m_Ready = false;
            m_GraphStatus = GraphStatus.GRAPH_STATUS_NONE;
        }


        /// <summary>
        /// Copies only the two status values. Receive times and the ready flag keep their own
        /// values.
        /// </summary>
        public void Set(sStatus s)
        {
            m_RemoteStatus = s.m_RemoteStatus;
            m_GraphStatus = s.m_GraphStatus;
        }

        public RemoteStatus GetRemoteStatus()
        {
            return m_RemoteStatus;
        }

        public void Initialise(uint currentTime)
        {
            m_LastAcknowledgeTime = currentTime;
            m_LastReceiveTime = currentTime;
            m_RemoteStatus = RemoteStatus.REMOTE_STATUS_GOOD;
        }

        // Returns whether the status has changed
        public bool OnDataReceived(bool isAcknowledgement, uint currentTime)
        {
            if (isAcknowledgement)
            {
                m_LastAcknowledgeTime = currentTime;
                return ImproveRemoteStatus(RemoteStatus.REMOTE_STATUS_REPLIES);
            }
            else
            {
                m_LastReceiveTime = currentTime;
                return ImproveRemoteStatus(RemoteStatus.REMOTE_STATUS_GOOD);
            }
        }

        public bool OnTicked(uint currentTime, int lostTimeout)
        {
            // Unsigned subtraction wraps, so the elapsed time stays right across a wrap of the
            // clock: last 4294967290 and now 5 give 11. The uint result is compared with the int
            // timeout as long values.
            if ((currentTime - m_LastReceiveTime) > lostTimeout)
            {
                if ((currentTime - m_LastAcknowledgeTime) > lostTimeout)
                {
                    return WorsenRemoteStatus(RemoteStatus.REMOTE_STATUS_LOST);
                }
                else
                {
                    // Our packets are getting through while theirs have timed out, so the status
                    // drops only as far as REPLIES.
                    return WorsenRemoteStatus(RemoteStatus.REMOTE_STATUS_REPLIES);
                }
            }
            return false;
        }

        public bool IsReady()
        {
            return m_Ready;
        }
        public void SetReady(bool ready)
        {
            m_Ready = ready;
        }

        public GraphStatus GetGraphStatus()
        {
            return m_GraphStatus;
        }

        private bool ImproveRemoteStatus(RemoteStatus newStatus)
        {
            // Change only if it's better
            if (newStatus < m_RemoteStatus)
            {
                m_RemoteStatus = newStatus;
                return true;
            }
            return false;
        }

        private bool WorsenRemoteStatus(RemoteStatus newStatus)
        {
            if (newStatus > m_RemoteStatus)
            {
                m_RemoteStatus = newStatus;
                return true;
            }
            return false;
        }

        protected RemoteStatus m_RemoteStatus;
        protected uint m_LastReceiveTime;
        protected uint m_LastAcknowledgeTime;

        protected bool m_Ready;		// If everything's OK and we're in Ready state

        protected GraphStatus m_GraphStatus;		// The current Subscriber Graph status
    };

}
