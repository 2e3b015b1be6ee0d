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
        /// <summary>Online and reachable over every connection it has.</summary>
        FullyReachable,
        /// <summary>Taken off the network; it will not come back.</summary>
        Removed,
        /// <summary>Destroyed; whatever used it must let go.</summary>
        Destroyed,
        /// <summary>Online, but one of its redundant resources is lost.</summary>
        OkDegraded,
        /// <summary>Not yet known: being brought up, or its state not yet found (178's Dante devices host).</summary>
        Initializing,
    }
}
