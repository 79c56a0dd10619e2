/*
 * Holds one multiplayer participant's state: an id, a bit set of PeerFlags, a network name, a
 * version number, session info, a status object and a doomed marker. LocalPeer builds the entry
 * for this device, and ApplyUpdate merges fields from another Peer instance into an existing one.
 */
using multiplayer.data;

namespace multiplayer
{
    public class Peer
	{
		public enum PeerFlags {
			FLAG_LOCAL               = 0x01,
			FLAG_HOST                = 0x02,
			FLAG_CONFIRMED           = 0x04,
			/// <summary>
			/// 0x01 | 0x04 = 0x05, so a local peer starts local and confirmed but never as host.
			/// </summary>
			DEFAULT_FLAGS_LOCAL_PEER = FLAG_LOCAL|FLAG_CONFIRMED
		}
		
		protected string m_Id;
		protected int m_Flags;
		protected NetworkString m_Name;
		protected int m_Version;
		protected SessionInfo m_SessionInfo;
		protected sStatus m_Status;
		protected bool m_Doomed;
		
		public Peer(string id, int flags) {
			m_Id = id;
			m_Flags = flags;
			m_Name = new NetworkString("UNNAMED");
			m_Version = 0;
			m_SessionInfo = null;
			m_Status = new sStatus();
			m_Doomed = false;
		}

		public static Peer LocalPeer() {
			// The local peer always starts with an empty id.
			Peer peer = new Peer("", (int)PeerFlags.DEFAULT_FLAGS_LOCAL_PEER);
			peer.m_Name = new NetworkString(Device.GetName());
			peer.m_Version = Device.GetMultiplayerVersion();
			return peer;
		}

		public void ResetLocal() {
			m_Flags = (int)PeerFlags.DEFAULT_FLAGS_LOCAL_PEER;
			m_SessionInfo = null;
			m_Status = new sStatus();
		}
		
		public string GetId() {
			return m_Id;
		}
		
		public int GetFlags() {
			return m_Flags;
		}
		
		/// <summary>
		/// true ORs the given bits in and false clears just those bits, leaving the rest alone;
		/// e.g. flags 0x05 with SetFlags(0x04, false) gives 0x01.
		/// </summary>
		public void SetFlags(int flags, bool value) {
			if(value) {
				m_Flags |= flags;
			} else {
				m_Flags &= ~flags;
			}
		}
		
		public NetworkString GetNetworkName()  {
			return m_Name;
		}
		
		public void SetNetworkName(NetworkString name)
		{
			m_Name = name;
		}
		
		public string GetName() {
			return m_Name.GetString();
		}
		
		public int GetVersion() {
			return m_Version;
		}
		
		public void SetVersion(int version) {
			m_Version = version;
		}
		
		public SessionInfo GetSessionInfo() {
			return m_SessionInfo;
		}
		
		public void SetSessionInfo(SessionInfo sessionInfo) {
			m_SessionInfo = sessionInfo;
		}
		
		/// <summary>
		/// Takes the name when GetStruct on the incoming name returns true, takes the version only
		/// if it is higher, and takes session info only if it is non-null. Flags, status and doomed
		/// are left unchanged. The result is true if any field was taken.
		/// </summary>
		public bool ApplyUpdate(Peer updatedPeer) {
			bool change = false;
			if(updatedPeer.GetNetworkName().GetStruct()) {
				SetNetworkName(updatedPeer.GetNetworkName());
				change = true;
			}
			if(updatedPeer.GetVersion() > GetVersion()) {
				SetVersion(updatedPeer.GetVersion());
				change = true;
			}
			if(updatedPeer.GetSessionInfo() != null) {
				SetSessionInfo(updatedPeer.GetSessionInfo());
				change = true;
			}
			
			return change;
		}
		
		public sStatus GetStatus() {
			return m_Status;
		}
		
		public void SetStatus(sStatus status) {
			// Passes the value into the existing m_Status object's Set instead of swapping the
			// reference, so a reference returned earlier by GetStatus stays the live one.
			m_Status.Set(status);
		}
		
		public bool IsDoomed() {
			return m_Doomed;
		}
		
		public void SetDoomed() {
			// One-way: nothing in this class, including ResetLocal, sets it back to false.
			m_Doomed = true;
		}
	}
}
