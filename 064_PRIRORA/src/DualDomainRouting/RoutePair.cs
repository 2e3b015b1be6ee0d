/*
 * Holds two terminal specifiers on the local host and builds audio ThroughStreams between them,
 * one in each direction. Disposing clears both specifiers, so after disposal the factories pass
 * null specifiers.
 */
using PRIRORA.IONet;
using PRIRORA.RoutingEngine.Streaming;
using PRIRORA.UtilsLib;

namespace DualDomainRouting
{
    internal sealed class RoutePair : DisposableObject
    {
        private readonly HostID localHostId;
        private TerminalSpecifier firstTerminalSpecifier;
        private TerminalSpecifier secondTerminalSpecifier;

        public RoutePair(HostID localHostId, TerminalSpecifier firstTerminalSpecifier, TerminalSpecifier secondTerminalSpecifier)
        {
            this.localHostId = localHostId;
            this.firstTerminalSpecifier = firstTerminalSpecifier;
            this.secondTerminalSpecifier = secondTerminalSpecifier;
        }

        /// <summary>
        /// Runs from first to second; SecondThroughStream swaps the order to give the reverse path.
        /// </summary>
        public ThroughStream FirstThroughStream()
        {
            return new ThroughStream(localHostId, Signals.Audio, firstTerminalSpecifier, secondTerminalSpecifier);
        }

        public ThroughStream SecondThroughStream()
        {
            return new ThroughStream(localHostId, Signals.Audio, secondTerminalSpecifier, firstTerminalSpecifier);
        }

        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                // Only the managed-disposal path clears the references, and the base Dispose runs
                // in finally even if clearing threw.
                if (canDisposeManagedResources)
                {
                    firstTerminalSpecifier = null;
                    secondTerminalSpecifier = null;
                }
            }
            finally
            {
                base.Dispose(canDisposeManagedResources);
            }
        }
    }
}
