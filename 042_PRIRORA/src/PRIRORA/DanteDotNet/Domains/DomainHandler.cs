using System;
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

        /// <summary>Raised when a read of the state finds it changed.</summary>
        public event EventHandler StateChanged;

        /// <summary>Raised when the domains or the current domain change.</summary>
        public event EventHandler DomainDataChanged;

        protected override void HandleStateChanged(DomainHandlerState oldState, DomainHandlerState newState)
        {
            base.HandleStateChanged(oldState, newState);
            StateChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void HandleDomainDataChanged()
        {
            base.HandleDomainDataChanged();
            DomainDataChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
