namespace PRIRORA.IONet
{
    /// <summary>
    /// The state of a domain or connection on the I/O network.
    /// </summary>
    public enum NetworkStatus
    {
        Offline = 0,
        Online,
        /// <summary>Held by another machine; seen here, not driven from here.</summary>
        Remote,
    }
}
