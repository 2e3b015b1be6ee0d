using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ProjectLib
{
	/// <summary>
	/// This class is a helper to identify client actions within the scope of <see cref="ProxyClient.Details"/>
	/// </summary>
	public class ClientActions
	{
		private readonly Server _server;

		public ClientActions(Server server)
		{
			_server = server;
			_server.Clients.DeployFunction += HandleClientUnsubscriptions;
			_server.Clients.SaveConfig += HandleClientSubscriptions;
		}

		/// <summary>
		/// An event fired whenever the local front panel client 
		/// has just unsubscribed.
		/// </summary>
		public event EventHandler LocalFPClientUnsubscribed;

		/// <summary>
		/// Handle client unsubscription
		/// </summary>
		/// <param name="sender">The <see cref="ProxyClient"/> sender whose subscriptions have changed.</param>
		/// <param name="e"><see cref="EventArgs.Empty"/></param>
		private void HandleClientUnsubscriptions(object sender, EventArgs e)
		{
			var subscribedClient = sender as ProxyClient;
			if (subscribedClient != null)
			{
				// Only the local front panel at network index 1 triggers this. Its departure
				// clears everything on the server.
				if (subscribedClient.Details.IsLocal && subscribedClient.Details.Type == ComponentType.FrontPanel &&
					subscribedClient.Details.NetworkIndex == 1)
				{
					EventHandler handler = LocalFPClientUnsubscribed;
					if (handler != null)
					{
						// Listeners are notified before the server-wide clear runs.
						handler(this, EventArgs.Empty);
					}

					_server.UserClearAll("Local Server Code");

				}
			}
		}

		/// <summary>
		/// Upon subscription, a client assigned to data is configured.
		/// </summary>
		/// <param name="sender">The <see cref="ProxyClient"/> sender whose subscriptions have changed.</param>
		/// <param name="e"><see cref="EventArgs.Empty"/></param>
		private void HandleClientSubscriptions(object sender, EventArgs e)
		{
			var subscribedClient = sender as ProxyClient;
			if (subscribedClient == null) return;

			// Only clients already assigned to data are configured on subscribe. Others wait for
			// assignment.
			if (subscribedClient.Details.AssignedToData())
			{
				// This goes through the Project singleton rather than the server passed to the
				// constructor.
				UtilsLib.Singleton<Project>.Instance.Server.RestoreClient(subscribedClient);
			}
		}
	}
}
