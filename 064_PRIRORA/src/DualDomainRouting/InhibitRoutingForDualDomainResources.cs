/*
 * Blocks routes that touch resources reserved for dual-domain use and reports each blocked route
 * on the status bar. IsRouteInhibited answers true when either endpoint's address is claimed by a
 * registered DualDomainAllocationChecker. HandleInhibitedRoute turns a refused route into a
 * warning naming both endpoints. The prepare and cleanup hooks do nothing.
 */
using System.ComponentModel.Composition;
using PRIRORA.DualDomainRouting;
using PRIRORA.IONet;
using PRIRORA.NetworkTypes;
using PRIRORA.RoutingEngine;

namespace DualDomainRouting
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(IInhibitsRouting))]
    internal sealed class InhibitRoutingForDualDomainResources : IInhibitsRouting
    {
        private InhibitRoutingForDualDomainResources()
        {
        }

        public void HandlePrepare()
        {
        }

        public bool IsRouteInhibited(Route route)
        {
            Address sourceAddress = route.Source.Address;
            Address destinationAddress = route.Destination.Address;
            // Either end is enough: a route from an ordinary source into an allocated destination
            // is inhibited, just as one from an allocated source is.
            if (PRIRORA.DualDomainRouting.RouteInhibition.DualDomainAllocationChecker.TestNode(sourceAddress) || PRIRORA.DualDomainRouting.RouteInhibition.DualDomainAllocationChecker.TestNode(destinationAddress))
            {
                return true;
            }

            return false;
        }

        public void HandleInhibitedRoute(Route route)
        {
            // Endpoints are shown by name where possible, and both use the same FormatFlags so the
            // two halves of the message read alike.
            string statusSource = StatusBarFormatter.Format(route.Source.Address.ToDecoratedString(DecoratedStringFlags.NameIfPossible),
                                              FormatFlags);
            string statusDestination = StatusBarFormatter.Format(route.Destination.Address.ToDecoratedString(DecoratedStringFlags.NameIfPossible),
                                              FormatFlags);

            PRIRORA.StatusBarLib.StatusBar.SendMessage(new WarningMsgEventArgs("VTL route not made because the resource is not allocated for VTL: " + statusSource + " to " + statusDestination + "."));
        }

        public void HandleCleanup()
        {
        }


        private static StatusBarFormatFlags FormatFlags
        {
            get
            {
                return StatusBarFormatFlags.SpaceSeparated | StatusBarFormatFlags.AbbreviateCompensated | StatusBarFormatFlags.RemoveMonoLabel;
            }
        }
    }
}
