namespace PRIRORA.IONet
{
    /// <summary>
    /// The layer of control a route or request belongs to, from the operator's own routes to
    /// those made by the transport or the system below them.
    /// </summary>
    public enum Layers
    {
        /// <summary>Routes whose layer is not known (e.g. read from data that has none).</summary>
        Unclassified_Controlled = 0,
        /// <summary>Routes the operator makes; these are kept in snapshots.</summary>
        Operator,
        /// <summary>Routes made for a signal by the console's own routing.</summary>
        Signal,
        /// <summary>Routes of the second layer of control.</summary>
        Two,
        /// <summary>Routes made by the third machine-level (ML3) routing.</summary>
        ML3,
        /// <summary>Routes of the local transport.</summary>
        TransportLocal,
        /// <summary>Laid over a domain's layer: the domain is available to every client application.</summary>
        Application1 = 1 << 6,
        /// <summary>Laid over a domain's layer: the domain is disconnected (e.g. its device is away).</summary>
        Disconnected = 1 << 7,
        /// <summary>
        /// Laid over a domain's layer: the domain is reached over the network (050's subscription
        /// routes are made only between such domains; 143's queries ask for them).
        /// </summary>
        Network = 1 << 8,
        /// <summary>Laid over a domain's layer: the domain is on the console's analogue layer (039's sub hosts).</summary>
        Analogue = 1 << 9,
        /// <summary>Laid over a domain's layer: the domain is on the console's AES layer (039's sub hosts).</summary>
        Aes = 1 << 10,
        /// <summary>
        /// Laid over a domain's layer: the channel is an active (virtual) tie-line rather than a
        /// dual-domain routing channel (064's tie-line labels on Dante and MADI channels).
        /// </summary>
        Layer2 = 1 << 11,
        /// <summary>
        /// The route layers of the console's performance, every one of them (Operator to
        /// TransportLocal): the routing engine's query sessions (143) follow the routes of these by
        /// default, and their routing queries list the domains on them.
        /// </summary>
        Performance = Operator | Signal | Two | ML3 | TransportLocal,
    }
}
