/*
 * Lists the receive-channel subscriptions of one named device and sends them to the displays, in
 * answer to a polled string-list input. The first element of the input picks an open routing
 * device by its provisional name. The reply starts with that name and then has one entry per
 * receive channel.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.AssignerLib;
using PRIRORA.DanteDotNet.Routing;

namespace DraneNo
{
    internal class DialogPaneEditor : AssignerFunction
    {
        public DialogPaneEditor()
            : base(
                "DanteSubscriptionsFunction",
                AssignerRegularity.Polling,
                0,
                0,
                DisplayAs.List,
                null,
                InputValidity.StringList,
                OutputValidity.StringList,
                DisplayUnits.Index,
                LedColourType.Green,
                true)
        {
        }

        protected override void Input(ValueEventArgs e)
        {
            // Other input types, an empty list and an empty first name all end here, and nothing
            // is sent.
            if (!(e is StringListValueEventArgs valueEventArgs)) return;

            var deviceName = valueEventArgs.StringListValue.FirstOrDefault();
            if (string.IsNullOrEmpty(deviceName)) return;

            // The device must already be open and match by provisional name exactly; if no device
            // matches, nothing is sent.
            var device =
                RoutingDevice.GetAllOpenRoutingDevices().FirstOrDefault(candidate => candidate.Names.ProvisionalName == deviceName);
            if (device is null) return;

            // A channel with no subscription becomes an empty string, so each entry keeps its
            // place in channel order.
            var subscriptions = device.DeviceRxChannels.AllChannels
                .Select(channel => channel.SubscriptionName ?? string.Empty).ToList();
            if (subscriptions is null) return;
            
            // With device "A" and channels subscribed to "X" and to nothing, the reply is
            // ["A","X",""].
            subscriptions.Insert(0, deviceName);

            SendToDisplays(new StringListValueEventArgs(subscriptions));
        }
    }
}
