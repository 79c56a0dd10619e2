/*
 * Holds one player's view of a multiplayer race session. It tracks whether the local peer hosts
 * and which race description was chosen. It keeps the local player's Opponent record, one Opponent
 * per remote peer, and two optional monitor references. Initialise rebuilds the opponent list from
 * the connection manager's peers, makes the local player a cop exactly when hosting, and gives
 * every remote peer the opposite role. AddOpponents later appends only peers not yet listed, with
 * the same opposite role. Car description, colour and cop-flag accessors forward to the local
 * Opponent, and the host/client getters treat the first remote opponent as the other party.
 */
using System.Collections.Generic;
using sydaro.event_.description;
using sydaro.car;
using multiplayer;
using cynovik;

namespace sydaro.multiplayer
{
    public class NFSSessionData
    {
        /// <summary>
        /// Wraps the connection manager's local peer at construction; the role and the opponent
        /// list stay unset until Initialise runs.
        /// </summary>
        public NFSSessionData()
        {
            m_IsHost = false;
            m_RaceDescription = null;
			m_Player = new Opponent( ConnectionManager.GetConnectionManager().GetLocalPeer() );
			m_PlayerMonitor = null;
			m_HostMonitor = null;
        }
        /// <summary>
        /// The player Opponent is rebuilt through its own copy constructor and the opponent list is
        /// a new list, so adding or removing entries on the copy leaves the source's list
        /// unchanged; the race description and both monitors are shared references.
        /// </summary>
        public NFSSessionData( NFSSessionData sessionData )
        {
            m_IsHost = sessionData.m_IsHost;
            m_RaceDescription = sessionData.m_RaceDescription;
			m_Player = new Opponent( sessionData.m_Player );
			m_Opponents = new List<Opponent>(sessionData.m_Opponents);
			m_PlayerMonitor = sessionData.m_PlayerMonitor;
			m_HostMonitor = sessionData.m_HostMonitor;
        }

        /// <summary>
        /// Reads host status, sets the local role, and then clears and refills the opponents from
        /// the current peers, so any earlier opponent state is discarded.
        /// </summary>
        public void Initialise()
        {
            ConnectionManager connectionManager = ConnectionManager.GetConnectionManager();

            m_IsHost = connectionManager.IsHost();

            // The host is the cop and a client is not.
            SetCop( m_IsHost );

            m_Opponents.Clear();

            foreach ( Peer peer in connectionManager.GetPeers() )
            {
                Opponent opponent = new Opponent( peer );
                // Reads the local role set just above, so SetCop must stay before this loop or
                // opponents would take a stale role.
                opponent.SetCop( !IsCop() );

                m_Opponents.Add( opponent );
            }
        }

        public void UpdatePlayerData()
        {
            m_Player.UpdatePlayerBounty();
        }

        /// <summary>
        /// Unlike Initialise, keeps existing entries and their state and only appends peers with no
        /// matching Opponent (peers compared with ==); peers that have left are not removed.
        /// </summary>
        public void AddOpponents()
        {
            ConnectionManager connectionManager = ConnectionManager.GetConnectionManager();

            foreach ( Peer peer in connectionManager.GetPeers() )
            {
                bool exists = false;
                foreach (Opponent opponent in m_Opponents)
                {
                    if ( opponent.GetPeer() == peer )
                    {
                        exists = true;
                        break;
                    }
                }

                if(!exists)
                {
                    Opponent opponent = new Opponent( peer );
                    opponent.SetCop( !IsCop() );

                    m_Opponents.Add( opponent );
                }
            }
        }

        /// <summary>
        /// False when no race description is set, when the local player is invalid, or when any
        /// opponent is invalid; an empty opponent list passes.
        /// </summary>
        public bool IsValid()
        {
            if ( m_RaceDescription != null && m_Player.IsValid() )
            {
                foreach ( Opponent opponent in m_Opponents )
                {
                    if ( !opponent.IsValid() )
                    {
                        return false;
                    }
                }
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Only the host needs a race description for the local player to count as valid; a client
        /// passes without one as long as its Opponent is valid.
        /// </summary>
        public bool IsPlayerValid()
        {
            if ( m_IsHost && m_RaceDescription == null )
            {
                return false;
            }

            return m_Player.IsValid();
        }


        public bool IsHost()
        {
            return m_IsHost;
        }

        public RaceDescriptionComponent GetRaceDescription()
        {
            return m_RaceDescription;
        }

        public void SetRaceDescription( RaceDescriptionComponent raceDescription )
        {
            m_RaceDescription = raceDescription;
        }

        public CarDescriptionComponent GetCarDescription()
        {
            return m_Player.GetCarDescription();
        }

        public void SetCarDescription( CarDescriptionComponent carDescription )
        {
            m_Player.SetCarDescription( carDescription );
        }

        public Color GetCarColour()
        {
            return m_Player.GetCarColour();
        }

        public void SetCarColour( Color colour )
        {
            m_Player.SetCarColour( colour );
        }

        public bool IsCop()
        {
            return m_Player.IsCop();
        }

        public void SetCop( bool cop )
        {
            m_Player.SetCop( cop );
        }

        public List<Opponent> GetOpponents()
        {
            return m_Opponents;
        }

        public Opponent GetPlayerOpponentData()
        {
            return m_Player;
        }

        /// <summary>
        /// On a client the host is the first remote opponent, and on the host it is the local
        /// player; indexing an empty list throws.
        /// </summary>
        public Opponent GetHostOpponentData()
        {
            if ( !IsHost() )
            {
                return m_Opponents[0];
            }

            return m_Player;
        }

        /// <summary>
        /// Mirror of GetHostOpponentData: on the host the client is the first remote opponent,
        /// otherwise the local player.
        /// </summary>
        public Opponent GetClientOpponentData()
        {
            if ( IsHost() )
            {
                return m_Opponents[0];
            }

            return m_Player;
        }


        public RaycastDriverMonitor GetPlayerMonitor()
        {
            return m_PlayerMonitor;
        }

        public void SetPlayerMonitor( RaycastDriverMonitor playerMonitor )
        {
            m_PlayerMonitor = playerMonitor;
        }

        public void ClearPlayerMonitor()
        {
            m_PlayerMonitor = null;
        }

        public HostMonitor GetHostMonitor()
        {
            return m_HostMonitor;
        }

        public void SetHostMonitor( HostMonitor hostMonitor )
        {
            m_HostMonitor = hostMonitor;
        }

        public void ClearHostMonitor()
        {
            m_HostMonitor = null;
        }

        private bool m_IsHost;
        private RaceDescriptionComponent m_RaceDescription;

        private Opponent m_Player;
        /// <summary>
        /// Initialised here because the default constructor never sets it, so a fresh session has
        /// an empty list rather than null.
        /// </summary>
        private List<Opponent> m_Opponents = new List<Opponent>();

        RaycastDriverMonitor m_PlayerMonitor;
        HostMonitor m_HostMonitor;
    }
}
