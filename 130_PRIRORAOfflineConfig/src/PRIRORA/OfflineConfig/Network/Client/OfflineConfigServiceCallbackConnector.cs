using System;
using System.Diagnostics;
using PRIRORA.NetworkConnectedClientManagerLib;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.OfflineConfig.Network.Data;
using PRIRORA.Severity;

namespace PRIRORA.OfflineConfig.Network.Client
{
    /// <summary>
    /// Joins a client's offline config element to the audio server's offline config service: it keeps a duplex
    /// connection to the service, with the element as its callback, and subscribes the element for its data type
    /// (with this machine's network group, rank and index) each time the connection is made. The connection
    /// service's pass holds the connection, and with it the element, once created.
    /// </summary>
    public sealed class OfflineConfigServiceCallbackConnector
    {
        private static readonly SeverityTraceSource s_trace =
            new SeverityTraceSource("OfflineConfigServiceCallbackConnector", SourceLevels.Information);

        private readonly ConnectedDuplexManagedClient<IOfflineConfigService, IOfflineConfigServiceCallback> m_client;
        private readonly Guid m_clientId = Guid.NewGuid();
        private readonly ClientDataType m_clientDataType;

        public OfflineConfigServiceCallbackConnector(IOfflineConfigServiceCallback callback, ClientDataType clientDataType)
        {
            m_clientDataType = clientDataType;
            m_client = new ConnectedDuplexManagedClient<IOfflineConfigService, IOfflineConfigServiceCallback>(callback,
                NetworkComponentType.AudioServer, typeof(IOfflineConfigService).ToString(), true,
                DefaultBindings.GetLargeMessageServiceBindings());
            m_client.ConnectionStateHasChanged += OnConnectionStateHasChanged;
            m_client.StartConnecting();
        }

        private void OnConnectionStateHasChanged(object sender, ConnectionStateChangedEventArgs e)
        {
            if (!e.Connected)
            {
                s_trace.TraceEvent(TraceEventType.Information, 0, "{0}: {1} from the offline config service", m_clientDataType, e);
                return;
            }

            var netInfo = new NetworkInfo(
                NetworkGroupManager.Instance.GetNetworkGroup(),
                NetworkGroupManager.Instance.GetMachineRank(),
                NetworkGroupManager.Instance.GetNetworkIndex(),
                NetworkGroupManager.Instance.GetPartOfMainControlSurface());
            try
            {
                lock (m_client.ClientLock)
                {
                    m_client.Client.Subscribe(m_clientId, m_clientDataType, netInfo);
                }
                s_trace.TraceEvent(TraceEventType.Information, 0, "{0}: subscribed to the offline config service with {1}", m_clientDataType, netInfo);
            }
            catch (Exception exception)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "{0}: subscribing to the offline config service failed: {1}", m_clientDataType, exception);
            }
        }
    }
}
