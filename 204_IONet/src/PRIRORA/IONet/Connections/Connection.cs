using System;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.Redundancy;

namespace PRIRORA.IONet.Connections
{
    /// <summary>
    /// A link between two terminals that carries some signals. A virtual connection stands for a
    /// route over a network rather than a cable.
    /// </summary>
    public class Connection
    {
        public Connection(ConnectionID id, Classification classification, Signals supportedSignals,
            RedundancyRank redundancy = RedundancyRank.Main, bool isVirtual = false)
        {
            NetID = id ?? throw new ArgumentNullException(nameof(id));
            Classification = classification;
            SupportedSignals = supportedSignals;
            Redundancy = redundancy;
            IsVirtual = isVirtual;
        }

        public ConnectionID NetID { get; }
        public Classification Classification { get; }
        public Signals SupportedSignals { get; }
        public RedundancyRank Redundancy { get; }
        public bool IsVirtual { get; }

        public NetworkStatus NetStatus { get; set; }

        public Terminal FromTerminal => NetID.FromTerminal;
        public Terminal ToTerminal => NetID.ToTerminal;
        public SignalFlows SignalFlows => NetID.SignalFlows;

        /// <summary>The terminal the connection leaves, then the one it reaches (064's TDM connections auto builder).</summary>
        public Terminal[] GetTerminals() => new[] { FromTerminal, ToTerminal };

        public override string ToString() => $"{Classification} {NetID}";
    }
}
