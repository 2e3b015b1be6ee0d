/*
 * Creates client connections to remote services and returns an accessor for each. The simplex
 * overload builds a client, starts connecting it and wraps it. The duplex overload also passes the
 * callback object to the client and wires a ManagedServiceCallbackConnector. It does this before
 * StartConnecting, so subscription follows every connection change from the start.
 */
using PRIRORA.NetworkConnectedClientManagerLib;
using PRIRORA.NetworkConnectionManagerLib;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.UtilsLib;

namespace PRIRORA.RemotingFramework
{
	public static class ServiceConnector
	{
		public static IAccessesService<TServiceContract> ConfigureConnectionToRemoteService<TServiceContract>()
			where TServiceContract: class, IKeepAlive
		{
			// Every client targets the server type fixed once in myServerType and uses both the
			// TCP and named-pipe bindings.
			var connectedManagedClient = new ConnectedSimplexManagedClient<TServiceContract>(myServerType, MakeServiceNameFor<TServiceContract>(), false, ServiceBindingsBuilder.BuildBindings());
			connectedManagedClient.StartConnecting();

			return new ManagedClientServiceAccessor<TServiceContract>(connectedManagedClient);
		}

		/// <summary>
		/// The same serviceCallback object is both the duplex callback endpoint, as
		/// TCallbackContract, and the subscription state holder, as ServiceCallback.
		/// </summary>
		public static IAccessesService<TServiceContract> ConfigureConnectionToRemoteService<TServiceContract, TCallbackContract, TCallbackImplementation>(TCallbackImplementation serviceCallback)
			where TServiceContract: class, ISubscribesServiceCallbacks, IKeepAlive
			where TCallbackContract: class
			where TCallbackImplementation: ServiceCallback<TServiceContract>, TCallbackContract
		{
			PriroraAssert.Assert(serviceCallback != null, "serviceCallback != null");

			var connectedManagedClient = new ConnectedDuplexManagedClient<TServiceContract, TCallbackContract>(serviceCallback, myServerType, MakeServiceNameFor<TServiceContract>(), false, ServiceBindingsBuilder.BuildBindings());
			var connector = new ManagedServiceCallbackConnector<TServiceContract, TCallbackContract>(connectedManagedClient, serviceCallback);

			connectedManagedClient.StartConnecting();
			return connector.ServiceAccessor;
		}

		/// <summary>
		/// The service name is the contract type's full name, for example "PRIRORA.Audio.IMixer"
		/// for a type IMixer in namespace PRIRORA.Audio.
		/// </summary>
		private static string MakeServiceNameFor<TServiceContract>()
		{
			return typeof(TServiceContract).ToString();
		}

		private const bool asynchronousMode = false;

		/// <summary>
		/// Evaluated once, when the class is first used.
		/// </summary>
		private static readonly NetworkComponentType myServerType = ConnectionUtilities.MyAudioServerType();
	}
}
