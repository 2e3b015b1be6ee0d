/*
 * Wraps a managed duplex client for the relay contract and starts connecting inside the
 * constructor, before any caller can attach to ManagedClient's events.
 */
using PRIRORA.ModalDialogLib.Network;

using PRIRORA.NetworkConnectedClientManagerLib;
using PRIRORA.NetworkConnectionManagerLib;
using PRIRORA.NetworkDatabaseLib;

namespace PRIRORA.ModalDialogLib.Network
{
    /// <summary>
    /// Connects to Modal Dialog network service.
    /// Starts an automatic reconnect thread.
    /// </summary>
    public class NetworkClient
    {
        public NetworkClient(IModalDialogServiceCallback callback, NetworkComponentType serverType)
        {
            // Service callbacks go to the supplied callback object, and the bindings are the same
            // net pipe and TCP pair that DialogService.CreateService opens on the server side.
            ManagedClient =
                new ConnectedDuplexManagedClient<IModalDialogRelayService, IModalDialogServiceCallback>(callback,
                    serverType, typeof (IModalDialogRelayService).ToString(), true, DialogService.GetServiceBindings());
            ManagedClient.StartConnecting();
        }

        public ConnectedDuplexManagedClient<IModalDialogRelayService, IModalDialogServiceCallback> ManagedClient { get; private set; }
    }
}
