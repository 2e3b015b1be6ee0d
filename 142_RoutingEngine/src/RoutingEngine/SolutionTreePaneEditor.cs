/*
 * Abstract base that builds validated nodes for a host's client. It keeps the router, the domains
 * manager taken from NetManager, and a client address made from the host ID.
 */
using System;

using static System.FormattableString;

using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.Permissions;
using PRIRORA.NetworkTypes;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.Validation;
using PRIRORA.UtilsLib;

namespace RoutingEngine
{
    internal abstract partial class SolutionTreePaneEditor : DisposableObject
    {
        private readonly Address filterInitialized;
        private DomainsManager lastLock;
        private Router filterEnabled;

        protected SolutionTreePaneEditor(Router router, HostID explicitHostId)
        {
            Router = router;
            lastLock = NetManager.Instance.Domains;
            filterInitialized = new Address(explicitHostId);
        }

        protected Router Router { get => filterEnabled; private set => filterEnabled = value; }
        /// <summary>
        /// These are the Result codes a subclass gives for an unresolvable domain and for a client
        /// without permission. PublishBuilder decides the permitted case.
        /// </summary>
        protected abstract Result ClearDatabase { get; }
        protected abstract Result CloseDatabase { get; }

        protected abstract Result PublishBuilder(Domain destDomain, ClientValidator destValidator);
    }
}
