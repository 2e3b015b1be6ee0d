using System;
using System.Collections.Generic;
using System.Diagnostics;
using RoutingEngine.ClientServices;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes;
using MsgAssignerArgs = PRIRORA.NetworkTypes.MsgAssignerArgs;
using RoutingAssignerArgs = PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.Severity;
using PRIRORA.StatusBarLib;
using PRIRORA.UtilsLib;

namespace PRIRORA.RoutingEngine.ClientServices.Routing
{
    public class AddressRouter : DisposableObject
    {
        #region Fields

        Router router;
        readonly Address[] localAddresses;
        private readonly RoutingAssignerArgs.IoStyle _ioStyle;

        #endregion //Fields


        #region Constructors

        /// <summary>
        /// Creates a router for the specified local domain Addresses,
        /// which must all share the same I/O style.
        /// </summary>
        /// <param name="addresses">
        /// Domain Address which will be applied to the local client, as opposed to
        /// the remote address it will affect
        /// </param>
        /// <param name="router">
        /// The Router instance to use to make and unmake the routes
        /// </param>
        public AddressRouter(IEnumerable<Address> addresses, Router router)
        {
            PriroraAssert.Assert(addresses != null, "addresses != null");
            PriroraAssert.Assert(router != null, "router != null");

            this.router = router;
            localAddresses = SequenceExtensions.ToNewArray(addresses);
            if (localAddresses.Length == 0)
            {
                throw new ArgumentException("At least one Address is required", "addresses");
            }
            _ioStyle = SequenceExtensions.FirstNonDefaultOrThrow(localAddresses).IOStyle;

#if DEBUG
            CheckSingleIoStyle();
#endif //DEBUG
        }

        #endregion //Constructors

        #region Implementation

        private static readonly SeverityTraceSource trace = new SeverityTraceSource("AddressRouter", SourceLevels.Information);
        private static readonly RoutingBehaviour defaultBehaviour = new RoutingBehaviour(
            FailurePolicy.Abort,
            ReplaceMode.None,
            false); 

        [Conditional("DEBUG")]
        private void CheckSingleIoStyle()
        {
            HashSet<RoutingAssignerArgs.IoStyle> ioStyles = new HashSet<RoutingAssignerArgs.IoStyle>();
            foreach (var path in localAddresses)
            {
                if (ioStyles.Contains(path.IOStyle) == false)
                {
                    ioStyles.Add(path.IOStyle);
                }
            }

            if (ioStyles.Count != 1)
            {
                throw new ArgumentException("Provided addresses are of mixed I/O style", "addresses");
            }
        }

        private RoutingServer Server { get { return router.RoutingServer; } }

        private NetManager Net
        {
            get { return NetManager.Instance; }
        }

        private static void ShowWarning(string message)
        {
            StatusBar.SendMessage(new WarningMsgEventArgs(message,
                MsgAssignerArgs.StatusMessageDuration.Long, Guid.Empty));
        }

        private Address GetRoutingAddress(Address address, out string decoratedName)
        {
            Domain redirectedDomain = Net.Domains.Redirector.GetRedirectedDomain(address);
            decoratedName = redirectedDomain.ToDecoratedString(DecoratedStringFlags.None);
            trace.TraceEvent(TraceEventType.Verbose, 0,
                String.Format("UnmakeRoutes: mapped \"{0}\" to \"{1}\"", address, decoratedName));
            return Extensions.GetAddressForRouting(redirectedDomain.Address);
        }

        private Address GetRoutingAddress(Address address)
        {
            Address routingAddress = Extensions.GetAddressForRouting(Net.Domains.Redirector.GetRedirectedDomain(address).Address);
            trace.TraceEvent(TraceEventType.Verbose, 0,
                String.Format("UnmakeRoutes: mapped \"{0}\" to \"{1}\"", address, routingAddress));
            return routingAddress;
        }

        #endregion //Implementation

        #region Public Interface

        /// <summary>
        /// Makes the specified routes between the Domain within
        /// this instance and that of each specified Address
        /// </summary>
        /// <param name="subjectsAddresses">
        /// The Domain Addresses to route to or from the addresses of
        /// this instance, depending on their I/O style
        /// </param>
        /// <param name="routingBehaviour">
        /// The behaviour to apply; the default behaviour is used when null
        /// </param>
        public Result[] MakeRoutes(IEnumerable<Address> subjectsAddresses, RoutingBehaviour routingBehaviour)
        {
            PriroraAssert.Assert(subjectsAddresses != null);

            AddressedRoutesSpecifier specifier;
            switch(_ioStyle)
            {
            case RoutingAssignerArgs.IoStyle.Input:
                specifier = new AddressedRoutesSpecifier(localAddresses, subjectsAddresses);
                break;
            case RoutingAssignerArgs.IoStyle.Output:
                specifier = new AddressedRoutesSpecifier(subjectsAddresses, localAddresses);
                break;
            default:
                throw new ArgumentException("Provided addresses are of invalid I/O style", "subjectsAddresses");
            }
            specifier.Behaviour = routingBehaviour ?? defaultBehaviour;
            return Server.MakeRoutes(specifier);
        }

        /// <summary>
        /// Unmakes all routes of the local client within the domain
        /// of each address with which this instance was constructed
        /// </summary>
        public IEnumerable<Result[]> UnmakeAllRoutes()
        {
            foreach (var path in localAddresses)
            {
                trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0,
                    String.Format("UnmakeAllRoutes: processing routed domain \"{0}\"", path));
                var routingAddress = GetRoutingAddress(path);
                yield return Server.UnmakeAllRoutesOfClientWithinDomain(Net.LocalId, routingAddress,
                                                       ShowWarning, "UnmakeAllRoutes");
            }
        }

        /// <summary>
        /// Unmakes the routes between the addresses of this instance
        /// and each of the specified subject addresses
        /// </summary>
        public IEnumerable<Result[]> UnmakeRoutes(IEnumerable<Address> subjectAddresses, string reason)
        {
            PriroraAssert.Assert(subjectAddresses != null);

            var subjectRoutingAddresses = new List<Address>();
            foreach (Address subjectAddress in subjectAddresses)
            {
                subjectRoutingAddresses.Add(GetRoutingAddress(subjectAddress));
            }

            foreach (var path in localAddresses)
            {
                trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0,
                    String.Format("UnmakeRoutes: processing routed domain \"{0}\"", path));

                string decoratedName;
                Address routingAddress = GetRoutingAddress(path, out decoratedName);

                Route[] routes = SequenceExtensions.ToNewArray(
                    RouteDatabase.Instance.GetRoutesWithinDomain(routingAddress, RoutingAssignerArgs.IoStyle.None));

                trace.TraceEvent(TraceEventType.Verbose, 0,
                    "UnmakeRoutes: got routes: {0}",
                                SequenceExtensions.HasAny(routes)
                                ? routes.AsString()
                                : "NONE");
                Func<IEnumerable<Address>> getRoutedAddresses;
                Func<Address, Result[]> unmakeRoutes;
                if(routingAddress.IsSource)
                {
                    getRoutedAddresses = () =>
                              {
                                  Address[] addresses = new Address[routes.Length];

                                  for (int i = 0; i < routes.Length; i++)
                                  {
                                      addresses[i] = routes[i].Destination.Address;
                                  }
                                  return addresses;
                              };

                    unmakeRoutes = address => this.Server.UnmakeRoutes(routingAddress, address, reason);
                }
                else if(routingAddress.IsDestination)
                {
                    getRoutedAddresses = () =>
                              {
                                  Address[] addresses = new Address[routes.Length];

                                  for (int i = 0; i < routes.Length; i++)
                                  {
                                      addresses[i] = routes[i].Source.Address;
                                  }
                                  return addresses;
                              };

                    unmakeRoutes = address => this.Server.UnmakeRoutes(address, routingAddress, reason);
                }
                else
                    continue;

                var routedAddresses = new List<Address>();
                foreach (Address routedAddress in getRoutedAddresses())
                {
                    routedAddresses.Add(routedAddress);
                }

                var targetAddresses = new List<Address>();
                foreach (Address subjectAddress in subjectRoutingAddresses)
                {
                    if (Extensions.GetAddressForRouting(subjectAddress) != Address.FullyMasked)
                    {
                        foreach (Address routedAddress in routedAddresses)
                        {
                            if (subjectAddress.EqualsOrNests(routedAddress))
                            {
                                targetAddresses.Add(subjectAddress);
                                break;
                            }
                        }
                    }
                }

                foreach (Address targetAddress in targetAddresses)
                {
                    Result[] result = unmakeRoutes(targetAddress);

                    yield return result;

                    routedAddresses.Remove(targetAddress);
                }
            }
        }

        #endregion //Public Interface


        #region IDispose

        /// <summary>
        /// Releases resources before the
        /// class is reclaimed by garbage collection.
        /// </summary>
        /// <param name="canDisposeManagedResources">Pass
        /// <b>true</b> to dispose managed resources; <b>false</b> otherwise.
        /// </param>
        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                if (canDisposeManagedResources)
                {
                    router = null;
                }
            }
            finally
            {
                base.Dispose(canDisposeManagedResources);
            }
        }

        #endregion //IDispose
    }
}
