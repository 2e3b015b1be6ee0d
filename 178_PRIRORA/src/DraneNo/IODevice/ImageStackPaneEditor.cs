/*
 * Initialises a ConMon client for Dante devices. ViewMemory always requests unicast
 * receive-channel monitoring messages, and it also subscribes globally to receive channels when
 * the environment configuration marks this process as a heavyweight controller.
 */
using PRIRORA.DraneNo.IODevice;
using PRIRORA.UtilsLib;

using DanteChannelType = DanteFacade.ConMon.ChannelType;
using DanteChannelDirection = DanteFacade.ConMon.ChannelDirection;
using GlobalSubscriptionRequest = DanteFacade.ConMon.GlobalSubscriptionRequest;
using MonitoringMessageRequest = DanteFacade.ConMon.MonitoringMessageRequest;

namespace DraneNo.IODevice
{
    /// <summary>
    /// Supports conMon client initialization for Dante devices.
    /// </summary>
    internal sealed class ImageStackPaneEditor : IConsumesConMonClient
    {
        public ImageStackPaneEditor()
        {
        }
        private static void RequestMonitoringMessages(global::PRIRORA.DanteDotNet.ConMon.Client client)
        {
            PriroraAssert.Assert(client != null);

            client.ChannelRegistrar.RequestReceiveMonitoringMessages(
                new MonitoringMessageRequest(DanteChannelType.Receive, DanteChannelDirection.Unicast, true));
        }

        private static void SubscribeGlobally(global::PRIRORA.DanteDotNet.ConMon.Client client)
        {
            PriroraAssert.Assert(client != null);

            client.GlobalChannelSubscriber.GlobalSubscribe(
                new GlobalSubscriptionRequest(DanteChannelType.Receive));
        }

        /// <summary>
        /// Reads the configuration singleton on every access instead of caching it.
        /// </summary>
        public bool ListEmulator
        {
            get { return EnvironmentConfigurationSpecifier.Instance.HeavyweightController; }
        }

        /// <summary>
        /// An explicit interface implementation, reachable only through IConsumesConMonClient;
        /// monitoring is requested before any global subscription.
        /// </summary>
        void IConsumesConMonClient.ViewMemory(global::PRIRORA.DanteDotNet.ConMon.Client client)
        {
            RequestMonitoringMessages(client);

            if (ListEmulator)
            {
                SubscribeGlobally(client);
            }
        }
    }
}
