using System;
using cynovik;
using multiplayer.data;

namespace multiplayer.event_
{
    /// <summary>
    /// Base for events about a single peer. Subclasses pass their own id and name: 1045 remove,
    /// 1051 status changed, 1052 data.
    /// </summary>
    public class PeerEvent : CloneableBaseEvent
    {
        protected Peer m_Peer;

        public PeerEvent(int type, string name, Peer peer) : base(type, name)
        {
            m_Peer = peer;
        }

        public Peer GetPeer()
        {
            return m_Peer;
        }
    }

    public class PeerRemoveEvent : PeerEvent
    {
        public PeerRemoveEvent(Peer peer) : base(1045, "multiplayer::PeerRemoveEvent", peer)
        {
        }
    }

    /// <summary>
    /// Carries the received packet together with the peer it came from.
    /// </summary>
    public class PeerDataEvent : PeerEvent
    {
        private Packet m_Packet;

        public PeerDataEvent(Peer peer, Packet packet) : base(1052, "multiplayer::PeerDataEvent", peer)
        {
            m_Packet = packet;
        }

        public Packet GetPacket()
        {
            return m_Packet;
        }
    }

    public class PeerStatusChangedEvent : PeerEvent
    {
        public PeerStatusChangedEvent(Peer peer) : base(1051, "multiplayer::PeerStatusChangedEvent", peer)
        {
        }
    }
}
