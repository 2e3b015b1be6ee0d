/*
 * Automatically takes local ownership of a device address when its first local controller
 * attaches, and releases it when its last one detaches. The constructor subscribes to the
 * attachment reporter at once if it is already registered; otherwise it waits for the provider's
 * registration event and subscribes then. Attach requests MakeVisible and detach requests Respond,
 * and both go through TrySetLocalOwnershipState. That method silently does nothing when an
 * inhibitor vetoes, when the address has no ownership context or state parameter, or when the
 * current state is not one the caller permits.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using PRIRORA.IONet;
using PRIRORA.IONet.Parameters;
using PRIRORA.DraneNo.IODevice.Ownership;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;
using PRIRORA.UtilsLib.Platform.Composition;
using OwnershipState = PRIRORA.DraneNo.PriroraVendor.Ownership.OwnershipState;

namespace DraneNo.IODevice
{
    [Export(typeof(IServerBootstrapComponent))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class AutomaticLocalOwnership : ServerBootstrapComponent
    {
        private readonly ILooksUpOwnershipContext ownershipContextLookup;
        /// <summary>
        /// Any single inhibitor that objects vetoes a change. The HashSet drops duplicate inhibitor
        /// instances supplied by the imports.
        /// </summary>
        private readonly HashSet<IInhibitsAutomaticLocalOwnership> inhibitors;


        [ImportingConstructor]
        private AutomaticLocalOwnership(
            [ImportMany] IEnumerable<IInhibitsAutomaticLocalOwnership> automaticOwnershipInhibitors,
            ILooksUpOwnershipContext contextLookup)
        {
            inhibitors = new HashSet<IInhibitsAutomaticLocalOwnership>(automaticOwnershipInhibitors);
            ownershipContextLookup = contextLookup;

            // If the provider is not registered yet, subscription is deferred to
            // OnProviderRegistered so that attachment events are not missed.
            if (ReportsLocalControllerAttachmentProvider.ReportsLocalControllerAttachment == null)
            {
                ReportsLocalControllerAttachmentProvider.ProviderRegistered +=
                    OnProviderRegistered;
            }
            else
            {
                SubscribeToLocalControllerAttachment(
                    ReportsLocalControllerAttachmentProvider.ReportsLocalControllerAttachment);
            }
        }

        private static readonly TraceSource Tracer =
            new SeverityTraceSource("DraneNo.IODevice.Ownership.AutomaticLocalOwnership", SourceLevels.Information);

        private void OnProviderRegistered(object sender, EventArgs e)
        {
            PriroraAssert.Assert(ReportsLocalControllerAttachmentProvider.ReportsLocalControllerAttachment != null);

            // Detaches this handler so it runs once; a second registration would subscribe twice
            // and duplicate every ownership request.
            ReportsLocalControllerAttachmentProvider.ProviderRegistered -=
                OnProviderRegistered;

            SubscribeToLocalControllerAttachment(ReportsLocalControllerAttachmentProvider.ReportsLocalControllerAttachment);
        }

        private void SubscribeToLocalControllerAttachment(IReportsLocalControllerAttachment attachmentReporter)
        {
            attachmentReporter.AttachingFirstLocalController +=
                OnAttachingFirstLocalController;
            attachmentReporter.DetachingLastLocalController +=
                OnDetachingLastLocalController;
        }

        /// <summary>
        /// The request is made only when the parameter's current formatted value is among
        /// permittedCurrentStates; an empty array therefore never sets anything.
        /// </summary>
        private void TrySetLocalOwnershipState(Address address, OwnershipState state,
            params OwnershipState[] permittedCurrentStates)
        {
            // Stops at the first inhibitor that objects. HashSet enumeration order is unspecified,
            // so which inhibitor is traced is not fixed.
            var inhibitor = inhibitors.FirstOrDefault(candidate => candidate.InhibitsAutomaticOwnership(address, state));

            if (inhibitor != null)
            {
                // The level check avoids formatting the address when verbose tracing is off.
                if (Tracer.Switch.ShouldTrace(TraceEventType.Verbose))
                {
                    Tracer.TraceEvent(TraceEventType.Verbose,
                        0,
                        "Inhibited from setting ownership state of {0} to {1} by {2}.",
                        FormatAddress(address),
                        state,
                        inhibitor);
                }
                return;
            }

            var ownershipContext = ownershipContextLookup.GetOwnershipContext(address);
            if (ownershipContext == null)
            {
                return;
            }

            var ownershipStateParameter = ownershipContext.LocalOwnershipStateParameter;
            if (ownershipStateParameter == null)
            {
                return;
            }

            // For example, a current value of Pending with permitted {Respond, Pending} proceeds,
            // while MakeVisible returns here.
            if (!permittedCurrentStates.Contains(ownershipStateParameter.FormattedValue))
            {
                return;
            }

            Tracer.TraceEvent(TraceEventType.Verbose,
                0,
                "Automatically setting local ownership state of {0} to {1}.",
                FormatAddress(address),
                state);

            // This issues a set request on the parameter rather than changing local state
            // directly.
            ownershipStateParameter.RequestSet(state);
        }

        private string FormatAddress(Address address)
        {
            return address.ToDecoratedString(DecoratedStringFlags.OmitNetworkId);
        }

        private void TakeLocalOwnership(Address address)
        {
            // By default ownership is taken only from Respond or Pending, so an address that is
            // already visible or inhibited is left alone.
            var permittedStates = new List<OwnershipState>() {OwnershipState.Respond, OwnershipState.Pending};

            // A missing project or server yields null, which GetValueOrDefault turns into false,
            // so Inhibited is added only when the load argument is present.
            var withOwnershipOverride = Singleton<PRIRORA.ProjectLib.Project>.Instance?.Server?.HasLoadArgument("WithOwnershipOverride");
            if (withOwnershipOverride.GetValueOrDefault())
            {
                permittedStates.Add(OwnershipState.Inhibited);
            }

            TrySetLocalOwnershipState(address, OwnershipState.MakeVisible, permittedStates.ToArray());
        }

        private void ReleaseLocalOwnership(Address address)
        {
            // Releases only an address currently in MakeVisible, returning it to Respond; any
            // other state is left untouched.
            TrySetLocalOwnershipState(address, OwnershipState.Respond,
                OwnershipState.MakeVisible);
        }

        private void OnAttachingFirstLocalController(object sender, IdEventArgs<Address> e)
        {
            TakeLocalOwnership(e.Id);
        }

        private void OnDetachingLastLocalController(object sender, IdEventArgs<Address> e)
        {
            ReleaseLocalOwnership(e.Id);
        }
    }
}
