using System;

namespace PRIRORA.IONet.Connections
{
    /// <summary>
    /// One end of a connection: a port of a host.
    /// </summary>
    public sealed class Terminal : IEquatable<Terminal>
    {
        public Terminal(HostID hostId, short port)
        {
            HostID = hostId;
            Port = port;
        }

        public HostID HostID { get; }
        public short Port { get; }

        public bool Equals(Terminal other) => !ReferenceEquals(null, other) && HostID.Equals(other.HostID) && Port == other.Port;
        public override bool Equals(object obj) => Equals(obj as Terminal);
        public override int GetHashCode() => (HostID.GetHashCode() * 397) ^ Port;
        public override string ToString() => $"{HostID}:{Port}";

        /// <summary>The terminal with its host's name where one is published and asked for.</summary>
        public string ToDecoratedString(DecoratedStringFlags flags) => $"{HostID.ToDecoratedString(flags)}:{Port}";
    }
}
