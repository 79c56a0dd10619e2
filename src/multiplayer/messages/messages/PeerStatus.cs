using multiplayer.data;

namespace multiplayer.messages.messages
{
    /// <summary>
    /// The remote status a peer has when it is connected.
    /// </summary>
    public static class PeerStatus
    {
        /// <summary>
        /// A single name for the remote status that counts as connected.
        /// </summary>
        public const sStatus.RemoteStatus Connected = sStatus.RemoteStatus.REMOTE_STATUS_GOOD;
    }
}
