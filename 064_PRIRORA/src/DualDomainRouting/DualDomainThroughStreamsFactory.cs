/*
 * Builds Dante through streams on one host between two terminals, one stream for each direction.
 */
using PRIRORA.IONet;
using PRIRORA.RoutingEngine.Streaming;
using PRIRORA.UtilsLib;

namespace DualDomainRouting
{
    internal sealed class DualDomainThroughStreamsFactory : DisposableObject
    {
        private readonly HostID hostId;
        private TerminalSpecifier firstTerminal;
        private TerminalSpecifier secondTerminal;

        public DualDomainThroughStreamsFactory(HostID hostId, TerminalSpecifier firstTerminal, TerminalSpecifier secondTerminal)
        {
            this.hostId = hostId;
            this.firstTerminal = firstTerminal;
            this.secondTerminal = secondTerminal;
        }

        public ThroughStream CreateForwardStream()
        {
            // Forward runs from the first terminal to the second.
            return new ThroughStream(hostId, Signals.Dante, firstTerminal, secondTerminal);
        }

        public ThroughStream CreateReverseStream()
        {
            // Reverse swaps the terminals, running from the second to the first.
            return new ThroughStream(hostId, Signals.Dante, secondTerminal, firstTerminal);
        }

        protected override void Dispose(bool canDisposeManagedResources)
        {
            // The terminal references are dropped only on managed disposal; the finally block
            // makes sure the base disposal still runs.
            try
            {
                if (canDisposeManagedResources)
                {
                    firstTerminal = null;
                    secondTerminal = null;
                }
            }
            finally
            {
                base.Dispose(canDisposeManagedResources);
            }
        }
    }
}
