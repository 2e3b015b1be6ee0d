namespace PRIRORA.DawControl
{
    /// <summary>
    /// Keeps the link to the DAW on one port alive: HUI by active sensing, Mackie Control by the
    /// SysEx connection handshake. The protocol handler passes it the link messages it receives.
    /// </summary>
    public abstract class DawControlProtocolConnectionManager
    {
        /// <summary>The DAW control interface whose link this manages.</summary>
        public IDawControlInterface Controller { get; protected set; }

        public abstract void StartConnectionHandshaking();

        public abstract bool ShouldProcessHandshakeMessages { get; set; }

        /// <summary>An active sense message came from the DAW; only HUI uses them.</summary>
        public virtual void ReceivedActiveSense()
        {
        }

        /// <summary>A SysEx connection message came from the DAW; only Mackie Control uses them.</summary>
        public virtual void ReceivedSysExConnectionMessage(byte[] data)
        {
        }
    }
}
