/*
 * Keeps a duplex client's callback subscription in step with its connection. The constructor wraps
 * the client in a service accessor and hooks two client events. On connect, the callback
 * subscribes through the accessor. Before a planned disconnect, it unsubscribes on the remote
 * service. On an observed loss of connection, it only marks the callback unsubscribed locally,
 * with no remote call.
 */
using System;
using PRIRORA.NetworkConnectedClientManagerLib;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.UtilsLib;

namespace PRIRORA.RemotingFramework
{
	public class ManagedServiceCallbackConnector<TServiceContract, TServiceCallbackContract> where TServiceContract: class, ISubscribesServiceCallbacks, IKeepAlive where TServiceCallbackContract: class
	{
		public ManagedServiceCallbackConnector(
			ConnectedDuplexManagedClient<TServiceContract, TServiceCallbackContract> connectedManagedClient,
			ServiceCallback<TServiceContract> serviceCallback
		)
		{
			PriroraAssert.Assert(connectedManagedClient != null, "connectedManagedClient is null");
			PriroraAssert.Assert(serviceCallback != null, "serviceCallback is null");

			this.ServiceAccessor = new ManagedClientServiceAccessor<TServiceContract, TServiceCallbackContract>(connectedManagedClient);
			this.serviceCallback = serviceCallback;

			// Handlers are attached before the Connected check, so a connection that comes up in
			// between is not missed. If both the check and the event fire, the second
			// SubscribeToService returns early because IsSubscribed is already true.
			connectedManagedClient.PrepareForDisconnect += OnPrepareForDisconnect;
			connectedManagedClient.ConnectionStateHasChanged += OnConnectionStateHasChanged;
			if (connectedManagedClient.Connected())
				SubscribeCallback();
		}

		/// <summary>
		/// Accessor over the same client; ServiceConnector hands it out to callers.
		/// </summary>
		public IAccessesService<TServiceContract> ServiceAccessor { get; }

		private void SubscribeCallback()
		{
			ServiceAccessor.AccessService(delegate(TServiceContract service) { this.serviceCallback.SubscribeToService(service); });
		}

		private void UnsubscribeCallback()
		{
			ServiceAccessor.AccessService(delegate(TServiceContract service) { serviceCallback.UnsubscribeFromService(service); });
		}

		/// <summary>
		/// Runs while the connection is still up, so the remote UnsubscribeCallback can still reach
		/// the service.
		/// </summary>
		private void OnPrepareForDisconnect(object sender, EventArgs e)
		{
			UnsubscribeCallback();
		}

		private void OnConnectionStateHasChanged(object sender, ConnectionStateChangedEventArgs e)
		{
			if (e.Connected)
				SubscribeCallback();
			else
				this.serviceCallback.HandleDisconnectedFromService();
		}

		private readonly ServiceCallback<TServiceContract> serviceCallback;
	}
}
