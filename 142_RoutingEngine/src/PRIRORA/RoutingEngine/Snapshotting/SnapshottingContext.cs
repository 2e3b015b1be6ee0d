/*
 * Shared MEF part that bundles the router injected by the container with the process-wide
 * HostsResolver singleton, so route makers and loaders reach both through one object.
 */
using System.ComponentModel.Composition;
using PRIRORA.IONet.Snapshotting;
using PRIRORA.UtilsLib;

namespace PRIRORA.RoutingEngine.Snapshotting
{
    [Export, PartCreationPolicy(CreationPolicy.Shared)]
    public sealed class SnapshottingContext
    {
        private readonly HostsResolver hostsResolver;
        private readonly Router router;

        /// <summary>
        /// Initializes a new instance of the <see cref="SnapshottingContext"/> class.
        /// </summary>
        /// <param name="router">The router.</param>
        [ImportingConstructor]
        private SnapshottingContext(Router router)
        {
            this.router = router;
            // The resolver is taken from the singleton rather than injected, so every context
            // shares that instance.
            hostsResolver = Singleton<HostsResolver>.Instance;
        }

        public HostsResolver HostsResolver
        {
            get { return hostsResolver; }
        }

        public Router Router
        {
            get { return router; }
        }
    }
}
