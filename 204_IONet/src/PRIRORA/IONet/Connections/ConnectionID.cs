using System;

namespace PRIRORA.IONet.Connections
{
    /// <summary>
    /// Names a connection by the terminal it leaves, the terminal it reaches and the way its
    /// signals flow; two IDs with the same three are the same connection.
    /// </summary>
    public sealed class ConnectionID : IEquatable<ConnectionID>
    {
        public ConnectionID(Terminal fromTerminal, Terminal toTerminal, SignalFlows signalFlows)
        {
            FromTerminal = fromTerminal ?? throw new ArgumentNullException(nameof(fromTerminal));
            ToTerminal = toTerminal ?? throw new ArgumentNullException(nameof(toTerminal));
            SignalFlows = signalFlows;
        }

        public Terminal FromTerminal { get; }
        public Terminal ToTerminal { get; }
        public SignalFlows SignalFlows { get; }

        public bool Equals(ConnectionID other) => !ReferenceEquals(null, other)
            && FromTerminal.Equals(other.FromTerminal) && ToTerminal.Equals(other.ToTerminal) && SignalFlows == other.SignalFlows;
        public override bool Equals(object obj) => Equals(obj as ConnectionID);
        public override int GetHashCode() => (FromTerminal.GetHashCode() * 397) ^ (ToTerminal.GetHashCode() * 31) ^ (int)SignalFlows;
        public override string ToString() => $"{FromTerminal} -> {ToTerminal} ({SignalFlows})";

        public string ToDecoratedString(DecoratedStringFlags flags) =>
            flags.HasBitFlag(DecoratedStringFlags.Signal)
                ? $"{FromTerminal.ToDecoratedString(flags)} -> {ToTerminal.ToDecoratedString(flags)} ({SignalFlows})"
                : $"{FromTerminal.ToDecoratedString(flags)} -> {ToTerminal.ToDecoratedString(flags)}";
    }
}
