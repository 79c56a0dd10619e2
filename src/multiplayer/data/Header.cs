namespace multiplayer.data
{
    /// <summary>
    /// The header of a packet: its message type and flags (bit 0: reliable).
    /// </summary>
    public struct Header
    {
        /// <summary>
        /// A struct, so assigning a Header copies both fields.
        /// </summary>
        public uint type;
        public uint flags;
    }
}
