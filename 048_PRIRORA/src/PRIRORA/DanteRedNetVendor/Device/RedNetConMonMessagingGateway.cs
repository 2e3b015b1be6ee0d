/*
 * Provides the RedNet version of the ConMon messaging gateway. It builds DeviceController and
 * RedNetConMonDevice instances for its base class. It also subscribes to the MessageHandler
 * singleton, and for each received message it finds the registered devices for that message's
 * device id. Of those, only RedNetConMonDevice instances get the message, and only unit-change
 * bodies are delivered. Messages of any other type are traced but otherwise ignored.
 */
using System;
using System.Diagnostics;
using System.Linq;
using DanteFacade;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.DanteRedNetVendor.Implementation;
using PRIRORA.DanteRedNetVendor.Implementation.Messaging;
using PRIRORA.UtilsLib;
using MessageEventArgs = PRIRORA.DanteRedNetVendor.Implementation.MessageEventArgs;

namespace PRIRORA.DanteRedNetVendor.Device
{
    public sealed class RedNetConMonMessagingGateway : ConMonMessagingGateway<DeviceController>
    {
        public RedNetConMonMessagingGateway()
        {
            MessageHandler.Instance.ReceivedMessage += MessageHandler_ReceivedMessage;
        }

        private void MessageHandler_ReceivedMessage(Object sender, MessageEventArgs e)
        {
            var deviceId = e.DeviceId;
            RedNetConMonDevice[] devices = null;

            // The registry is read under m_lock into an array snapshot. Devices are then handled
            // outside the lock, so device handlers never run while it is held.
            lock (m_lock)
            {
                var conMonDevices = DeviceRegistry.Instance.GetDevices(deviceId);
                devices = conMonDevices?.OfType<RedNetConMonDevice>().ToArray();

                // When no RedNet device is registered under the id, whether the lookup returned
                // null or the list is empty, the gateway logs a warning and drops the message.
                if (devices == null || !devices.Any())
                {
                    TraceEvent(TraceEventType.Warning, $"RedNetConMonMessagingGateway.MessageHandler_ReceivedMessage({deviceId}): no known device to forward instruction to.");
                    return;
                }
            }

            foreach (var device in devices)
            {
                TraceEvent(TraceEventType.Verbose, $"RedNetConMonMessagingGateway.MessageHandler_ReceivedMessage({deviceId}): forwarding instruction to {device}.");

                // A UnitChange header whose event args are not UnitChangeMessageEventArgs is
                // skipped without a trace.
                if (e.Header.Type == Implementation.Constants.Type.UnitChange)
                {
                    var unitChangeEventArgs = e as UnitChangeMessageEventArgs;

                    if (unitChangeEventArgs != null)
                    {
                        device.HandleUnitChangeMessage(unitChangeEventArgs.Body);
                    }
                }
            }
        }

        protected override DeviceController BuildDeviceController(Client conMonClient)
        {
            // DeviceController asserts the same condition; checking here reports the failure at
            // the factory call instead.
            PriroraAssert.Assert(conMonClient != null);

            return new DeviceController(conMonClient);
        }

        protected override ConMonDevice BuildConMonDevice(DeviceConstructionArguments constructionArguments, DeviceController deviceController)
        {
            // Every command method on the device dereferences the controller, so it must be
            // present.
            PriroraAssert.Assert(deviceController != null);

            return new RedNetConMonDevice(constructionArguments, deviceController);
        }
    }
}
