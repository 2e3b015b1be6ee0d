using PRIRORA.IONet.Connections;
using PRIRORA.NetworkTypes.Redundancy;

namespace PRIRORA.IONet
{
    /// <summary>
    /// Describes one way of carrying signals between devices (Dante, MADI, ...): its title, the
    /// signals it may carry, and how it builds the connections that use it.
    /// </summary>
    public abstract class CommunicationsProtocol
    {
        protected CommunicationsProtocol(string title)
        {
            Title = title;
        }

        public string Title { get; }

        /// <summary>
        /// The signals that connections of this protocol may carry; none unless a protocol says.
        /// </summary>
        public virtual Signals SupportedSignals => Signals.None;

        public abstract Connection BuildConnection(ConnectionID id, RedundancyRank redundancy = RedundancyRank.Main);

        public override string ToString() => Title;
    }
}
