namespace PRIRORA.DanteHC.Bridge
{
    using PRIRORA.IONet;
    using PRIRORA.IONet.Connections;

    /// <summary>
    /// Extension methods for the <see cref="HostID"/> class.
    /// </summary>
    public static class HostExtensions
    {
        /// <summary>
        /// The default port number on Blacklights for end-to-end TDM connections with remote hosts
        /// </summary>
        public const int BlacklightTerminalPortNumber = 1;

        /// <summary>
        /// Builds a <see cref="Terminal"/> object representing the primary Blacklight port on the supplied host.
        /// </summary>
        /// <param name="hostId">The host ID.</param>
        /// <returns>A instance of the <see cref="Terminal"/> class for the supplied address.</returns>
        public static Terminal BuildBlacklightTerminal(this HostID hostId) => new Terminal(hostId, BlacklightTerminalPortNumber);
    }
}
