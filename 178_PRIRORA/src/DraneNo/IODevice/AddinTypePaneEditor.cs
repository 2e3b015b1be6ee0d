/*
 * Sends displays a list of entries built from a dictionary of SDP devices, each entry pairing the
 * device's key with the details of its SDP session. EnableResource runs every device through
 * CreateDeviceEntry and sends the whole list in a single call. CreateDeviceEntry finds the SDP
 * descriptor whose Guid matches the device. It copies that descriptor's session fields and formats
 * up to two "address : port" strings. Input does nothing, so values coming in are ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.UtilsLib;
using PRIRORA.DanteDotNet.Browsing;
using DanteFacade.Browsing;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.DraneNo.IODevice;

namespace DraneNo.IODevice
{
    internal class AddinTypePaneEditor : AssignerFunction
    {
        public AddinTypePaneEditor()
            : base("SdpDeviceList", AssignerRegularity.OnRequest, AssignerRegularity.OnRequest.Min(), 0, DisplayAs.Null, 
                  SdpDeviceListValueEventArgs.Empty, InputValidity.AnyBool, OutputValidity.Nullify)
        {
        }

        public void EnableResource(Dictionary<int, SdpDevice> devices)
        {
            SendToDisplays(new SdpDeviceListValueEventArgs(
                devices.Select(CreateDeviceEntry).ToList()));
        }

        protected override void Input(ValueEventArgs e)
        {
        }

        private Tuple<int, SdpDeviceInformation> CreateDeviceEntry(KeyValuePair<int, SdpDevice> device)
        {
            // The first valid descriptor with a matching Guid is used. If none matches, sdp and
            // session are null and the entry falls back to the device name alone.
            var sdp = DanteFacade.Browsing.Sdp.GetAllValidSdpDescriptors().FirstOrDefault(descriptor => descriptor.Guid == device.Value.Guid);
            var session = sdp?.Session;

            if (session != null)
            {
                var sessionInfo = session.Information;
                var mediaAddress = session.OriginatorIpAddress.ToString();

                var sessionId = session.Id.ToString();
                var numChannels = session.StreamNumChannels;
                var sampleRateHz = session.StreamSampleRate;
                var networkClock = session.NetworkClockSubdomain;

                // The second address stays empty unless there are at least two media entries.
                var ipPort2 = string.Empty;

                string ipPort1;
                // With no media entries, the session-level connection address and stream port are
                // used. With one, the first media entry is used. With two or more, only the first
                // two are used and any further entries are ignored.
                if (sdp.Medias.Count == 0)
                {
                    ipPort1 = session.ConnectionAddress.ToString() + " : " + session.StreamPort;
                }
                else if (sdp.Medias.Count == 1)
                {
                    ipPort1 = sdp.Medias[0].ConnectionAddress.ToString() + " : " + sdp.Medias[0].Port;
                }
                else
                {
                    ipPort1 = sdp.Medias[0].ConnectionAddress.ToString() + " : " + sdp.Medias[0].Port;
                    ipPort2 = sdp.Medias[1].ConnectionAddress.ToString() + " : " + sdp.Medias[1].Port;
                }
                Tuple<int, SdpDeviceInformation> result = new Tuple<int, SdpDeviceInformation>(device.Key,
					new SdpDeviceInformation(
						  device.Value.Name,
						  sessionInfo,
						  mediaAddress,
						  sessionId,
						  numChannels,
						  sampleRateHz,
						  networkClock,
						  ipPort1,
						  ipPort2));
                return result;
            }
            else
            {
                // Without a session, only the device name is filled in.
                Tuple<int, SdpDeviceInformation> result = new Tuple<int, SdpDeviceInformation>(device.Key,
                    new SdpDeviceInformation(
                        device.Value.Name));
                return result;
            }
        }
    }
}
