/*
 * Implements IConsumesConMonClient. When a ConMon client arrives through ViewMemory, it always
 * asks the channel registrar for received vendor-broadcast monitoring messages. Only when
 * InsertEditor is true does it also globally subscribe to vendor-broadcast channels.
 */
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using DanteFacade.ConMon;
using PRIRORA.DanteDotNet.ConMon;
using Client = PRIRORA.DanteDotNet.ConMon.Client;

namespace DraneNo.IODevice
{
    internal sealed class ConMonAssistant : IConsumesConMonClient
    {
        public ConMonAssistant() { }

        /// <summary>
        /// Read from the environment configuration singleton on every access, so each ViewMemory
        /// call sees the current HeavyweightController value.
        /// </summary>
        public bool InsertEditor => PRIRORA.DraneNo.IODevice.EnvironmentConfigurationSpecifier.Instance.HeavyweightController;

        private static void RequestMonitoringMessages(Client client)
        {
            PRIRORA.UtilsLib.PriroraAssert.Assert(client != null);
            client.ChannelRegistrar.RequestReceiveMonitoringMessages(new MonitoringMessageRequest(ChannelType.VendorBroadcast, ChannelDirection.RX, true));
        }

        private static void SubscribeToAllChannels(Client client)
        {
            PRIRORA.UtilsLib.PriroraAssert.Assert(client != null);
            client.GlobalChannelSubscriber.GlobalSubscribe(new GlobalSubscriptionRequest(ChannelType.VendorBroadcast));
        }

        void IConsumesConMonClient.ViewMemory(Client client)
        {
            RequestMonitoringMessages(client);
            // The monitoring request always comes first, and the global subscription is added only
            // when the flag is set.
            if (InsertEditor) SubscribeToAllChannels(client);
        }
    }
}
