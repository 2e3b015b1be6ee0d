/*
 * Gains and releases local ownership of an address as local controllers come and go. When the
 * first local controller attaches at an address, it requests OwnershipState.Mine, and when the
 * last one detaches, it requests NotOwned. If an attachment reporter is already registered, the
 * constructor hooks it at once; otherwise it waits for the provider's ProviderRegistered event and
 * hooks the reporter then. Each request goes through SetOwnershipStateAutomatically, where any
 * imported inhibitor can veto it, the address must map to an ownership context with a state
 * parameter, and the current state must be one the transition may start from.
 */
using PRIRORA.Severity;
using PRIRORA.IONet;
using PRIRORA.IONet.Parameters;
using PRIRORA.DraneNo.IODevice.Ownership;
using PRIRORA.DraneNo.IODevice.Ownership.Control;
using PRIRORA.DraneNo.PriroraVendor.Ownership;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform.Composition;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;

namespace DraneNo.IODevice
{
    /// <summary>
    /// Automatically gains and loses local ownership based on attachment and detachment of local controllers.
    /// </summary>
    [Export(typeof(IServerBootstrapComponent)), PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class AutomaticLocalOwnership : ServerBootstrapComponent
    {
        #region Static variables

        private static readonly TraceSource Logger = new SeverityTraceSource("DraneNo.IODevice.Ownership.AutomaticLocalOwnership", SourceLevels.Information);
        #endregion

        #region Instance variables

        private readonly ILooksUpOwnershipContext ownershipContextLookup;
        /// <summary>
        /// Held as a set, so an inhibitor imported more than once is asked only once.
        /// </summary>
        private readonly HashSet<IInhibitsAutomaticLocalOwnership> ownershipInhibitors;
        #endregion

        #region Constructors

        [ImportingConstructor]
        private AutomaticLocalOwnership([ImportMany] IEnumerable<IInhibitsAutomaticLocalOwnership> inhibitors, ILooksUpOwnershipContext ownershipContextLookup)
        {
            this.ownershipInhibitors = new HashSet<IInhibitsAutomaticLocalOwnership>(inhibitors);
            this.ownershipContextLookup = ownershipContextLookup;

            // The attachment reporter may not exist yet when this shared part is composed, so
            // registration is deferred to the ProviderRegistered handler.
            if (ReportsLocalControllerAttachmentProvider.ReportsLocalControllerAttachment is null)
            {
                ReportsLocalControllerAttachmentProvider.ProviderRegistered += ProviderRegistered;
            }
            else
            {
                RegisterForReportsLocalControllerAttachment(ReportsLocalControllerAttachmentProvider.ReportsLocalControllerAttachment);
            }
        }
        #endregion
        #region Methods

        void ProviderRegistered(object? sender, EventArgs e)
        {
            PriroraAssert.Assert(ReportsLocalControllerAttachmentProvider.ReportsLocalControllerAttachment is not null);
            // Unsubscribes before registering so that a later ProviderRegistered raise does not
            // attach the attach and detach handlers a second time.
            ReportsLocalControllerAttachmentProvider.ProviderRegistered -= ProviderRegistered;
            RegisterForReportsLocalControllerAttachment(ReportsLocalControllerAttachmentProvider.ReportsLocalControllerAttachment);
        }

        private void RegisterForReportsLocalControllerAttachment(IReportsLocalControllerAttachment reports)
        {
            reports.AttachingFirstLocalController += LocalControllerAttaching;
            reports.DetachingLastLocalController += LocalControllerDetaching;
        }

        private void SetOwnershipStateAutomatically(Address address, OwnershipState autoState, params OwnershipState[] appropriateStartStates)
        {
            // A single inhibitor returning true for this address and target state cancels the
            // request, and the first one found is the one named in the log.
            var inhibitor = ownershipInhibitors.FirstOrDefault(i => i.InhibitsAutomaticOwnership(address, autoState));
            if (inhibitor is not null)
            {
                // Checked first so that DecorateAddress is only formatted when verbose tracing is
                // enabled.
                if (Logger.Switch.ShouldTrace(TraceEventType.Verbose))
                {
                    Logger.TraceEvent(TraceEventType.Verbose, 0, "Inhibited from setting ownership state of {0} to {1} by {2}.", DecorateAddress(address), autoState, inhibitor);
                }

                return;
            }

            // An address with no known ownership context, or a context without a state parameter,
            // is skipped without logging.
            var context = ownershipContextLookup.GetOwnershipContext(address);
            if (context is null)
            {
                return;
            }

            var stateParameter = context.LocalOwnershipStateParameter;
            if (stateParameter is null)
            {
                return;
            }

            // Only moves from an allowed start state; for example, a release passes just Mine, so
            // a parameter showing NotOwned or OwnedByOther is left untouched.
            if (!appropriateStartStates.Contains(stateParameter.FormattedValue))
            {
                return;
            }

            Logger.TraceEvent(TraceEventType.Verbose, 0, "Automatically setting local ownership state of {0} to {1}.", DecorateAddress(address), autoState);
            // The change is requested through the parameter rather than assigned directly.
            stateParameter.RequestSet(autoState);
        }

        private string DecorateAddress(Address address) =>
            address.ToDecoratedString(DecoratedStringFlags.NetAddresses);

        private void GainLocalOwnership(Address address)
        {
            // The override is on only when the project's server was loaded with the
            // WithOwnershipOverride argument; a missing project or server counts as off.
            var withOwnershipOverride = Singleton<PRIRORA.ProjectLib.Project>.Instance?.Server?.HasLoadArgument("WithOwnershipOverride") ?? false;
            var auth = new List<OwnershipState>
            {
                OwnershipState.NotOwned,
                OwnershipState.Error
            };

            // With the override, gaining may also take ownership from another owner; without it,
            // the only start states are NotOwned and Error.
            if (withOwnershipOverride)
            {
                auth.Add(OwnershipState.OwnedByOther);
            }

            SetOwnershipStateAutomatically(address, OwnershipState.Mine, auth.ToArray());
        }

        private void ReleaseLocalOwnership(Address address)
        {
            // Releasing only applies while this host currently shows Mine, so it never clears
            // another owner's claim.
            SetOwnershipStateAutomatically(address, OwnershipState.NotOwned, OwnershipState.Mine);
        }

        #endregion

        #region Event handlers

        private void LocalControllerAttaching(object? sender, IdEventArgs<Address> e)
        {
            GainLocalOwnership(e.Id);
        }

        private void LocalControllerDetaching(object? sender, IdEventArgs<Address> e)
        {
            ReleaseLocalOwnership(e.Id);
        }
        #endregion
    }
}
