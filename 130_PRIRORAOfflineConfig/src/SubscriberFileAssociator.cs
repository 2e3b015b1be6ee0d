/*
 * Keeps the browser's client-to-extension mapping in step with the service's subscribers. Every
 * subscribe or disconnect event queues a rebuild on the thread pool. The rebuild asks the service
 * for each subscribed type's extension and name and pushes the full list to the command handler.
 * On subscribe, that client's last import path data is loaded first.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.OfflineConfig
{
	internal class SubscriberFileAssociator
	{
		private readonly OfflineConfigService m_service;
		private readonly OfflineConfigCommandHandler m_handler;

		private readonly object m_lock = new object();

		public SubscriberFileAssociator( OfflineConfigService service, OfflineConfigCommandHandler handler )
		{
			m_service = service;
			m_handler = handler;
			m_service.ClientSubscribed     += OnClientSubscribed;
			m_service.ClientDisconnected += OnClientDisconnected;
		}

		public void UpdateMetadataFromSubscribers()
		{
			ThreadManager.AddAndSetDebugName("OfflineConfig.UpdateMetadataFromSubscribers");

			var metadataList = new List<OfflineConfigMetatdataReader.AssociationData>();

			// The lock keeps concurrent rebuilds from interleaving, so pushes to the handler
			// happen one at a time.
			lock (m_lock)
			{
				foreach (ClientDataType type in m_service.GetSubscribedClientTypes())
				{
					string extn = m_service.GetClientFileExtension(type);
					string name = m_service.GetClientName(type);
					metadataList.Add(new OfflineConfigMetatdataReader.AssociationData() { ClientType = type, FileExtension = extn, Name = name });
				}

				m_handler.UpdateDisplayedMetadata(metadataList);
			}
		}

		private void OnClientDisconnected( object sender, SubscriberEventArgs subscriberEventArgs )
		{
			Task.Run( () => UpdateMetadataFromSubscribers() );
		}

		private void OnClientSubscribed( object sender, SubscriberEventArgs subscriberEventArgs )
		{
			m_handler.LastImportNames.LoadLastImportedPathData(subscriberEventArgs.ClientType);
			Task.Run( () => UpdateMetadataFromSubscribers() );
		}
	}
}
