/*
 * Mirrors snapshot loading into RequestedState. At construction it subscribes to
 * IsLoadingSnapshotChanged on each loader the registry returns. Each change then copies the
 * sender's IsLoadingSnapshot, so with several loaders the most recent change wins.
 * RequestedStateChanged is raised only when the value actually changes.
 */
using System;
using System.ComponentModel.Composition;
using PRIRORA.WelveZo.Device.TxBuffering;
using PRIRORA.RoutingEngine.Snapshotting;

namespace DraneNo.IODevice.Routing
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(IRequestsGlobalPriroraConMonTxBuffering))]
    internal sealed class SnapshotLoadingTxBufferingRequester : IRequestsGlobalPriroraConMonTxBuffering
    {
        bool requestedState;

        [ImportingConstructor]
        SnapshotLoadingTxBufferingRequester(SnapshotLoaderRegistry snapshotLoaderRegistry)
        {
            // Only loaders returned at construction are subscribed, and none is ever unsubscribed.
            foreach (var snapshotLoader in snapshotLoaderRegistry.GetAllSnapshotLoaders())
                snapshotLoader.IsLoadingSnapshotChanged += HandleIsLoadingSnapshotChanged;
        }

        public bool RequestedState
        {
            get => requestedState;
            private set
            {
                if (requestedState == value)
                    return;
                requestedState = value;
                OnRequestedStateChanged();
            }
        }

        public event EventHandler RequestedStateChanged;

        void OnRequestedStateChanged()
        {
            // Copying the delegate to a local means an unsubscribe between the null check and the
            // call cannot cause a null invocation.
            EventHandler handler = RequestedStateChanged;
            handler?.Invoke(this, EventArgs.Empty);
        }

        void HandleIsLoadingSnapshotChanged(object sender, EventArgs e)
        {
            // The sender is cast to SnapshotLoader, which throws InvalidCastException for any
            // other sender type.
            RequestedState = ((SnapshotLoader)sender).IsLoadingSnapshot;
        }
    }
}
