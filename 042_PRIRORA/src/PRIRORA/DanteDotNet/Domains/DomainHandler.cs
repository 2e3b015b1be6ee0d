using System.Diagnostics;
using DanteFacade.Domains;
using PRIRORA.Severity;

namespace PRIRORA.DanteDotNet.Domains
{
    /// <summary>
    /// The Dante domain handler of the runtime: tells whether devices are reached through a
    /// managed domain (connected to a domain manager) or the unmanaged ad hoc network.
    /// </summary>
    public sealed class DomainHandler : DanteFacade.Domains.DomainHandler
    {
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("DomainHandler", SourceLevels.Information);

        static DomainHandler()
        {
            SetTrace(traceSource);
        }

        internal DomainHandler(DapiEnvironment dapiEnvironment, DanteRuntime danteRuntime)
            : base(dapiEnvironment)
        {
        }

        public bool IsInManagedDomain()
        {
            return State == DomainHandlerState.Connected;
        }

        public bool IsInUnmanagedDomain()
        {
            return !IsInManagedDomain();
        }
    }
}
