using System.Linq;
using JetBrains.Annotations;
using PRIRORA.IONet;
using PRIRORA.RoutingEngine.Snapshotting;
using PRIRORA.StatusBarLib;
using PRIRORA.UtilsLib;

namespace PRIRORA.RoutingEngine
{
    /// <summary>
    /// This is a container for routes that is used while routes are being loaded from a snapshot. 
    /// It keeps track of those routes until they wither successfully initialise or fail to do so.
    /// It does not actually represent a route.
    /// </summary>
    internal class RouteData : DisposableObject
    {
        /// <summary>
        /// Gets the addressed route specifier.
        /// </summary>
        /// <value>The addressed route specifier.</value>
        [NotNull]
        public AddressedRoutesSpecifier AddressedRoutesSpecifier { get; private set; }

        /// <summary>
        /// Gets the router.
        /// </summary>
        /// <value>The router.</value>
        [NotNull]
        public Router Router { get; private set; }

        /// <summary>
        /// Holds the specifier and router only for the life of one MakeRoute call.
        /// </summary>
        public RouteData(SnapshottingContext context, AddressedRoutesSpecifier specifier)
        {
            AddressedRoutesSpecifier = specifier;
            Router = context.Router;
        }

        public override string ToString()
        {
            return AddressedRoutesSpecifier.ToDecoratedString();
        }

        /// <summary>Releases unmanaged and - optionally - managed resources.</summary>
        /// <param name="canDisposeManagedResources">
        /// <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged
        /// resources.
        /// </param>
        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                // The references are dropped on managed disposal, so the properties marked NotNull
                // are null after Dispose.
                if (canDisposeManagedResources)
                {
                    AddressedRoutesSpecifier = null;
                    Router = null;
                }
            }
            finally
            {
                base.Dispose(canDisposeManagedResources);
            }
        }
    }
}
