using System.Runtime.Serialization;

namespace PRIRORA.IONet.Domains
{
    /// <summary>
    /// Hands out the sub host ids of one group of sub hosts (e.g. "IoDevice"); the network query
    /// service sends it to clients.
    /// </summary>
    [DataContract]
    public sealed class SubHostIdProvider
    {
    }
}
