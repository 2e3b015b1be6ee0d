/*
 * Publishes the current list of SDP devices to displays as the value of an assigner function, and
 * ignores any incoming value. SdpDeviceManager passes its whole index-to-device dictionary to
 * SendDeviceList after each change. Each entry becomes an (index, SdpDeviceInformation) pair,
 * filled in from the valid SDP descriptor whose Guid matches the device. All pairs go out together
 * in one SdpDeviceListValueEventArgs.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.DraneNo.IODevice;

namespace DraneNo.IODevice
{

    internal class SdpDeviceListAssignerFunction : AssignerFunction
    {

        public SdpDeviceListAssignerFunction()
            : base("SdpDeviceList", 
                AssignerRegularity.Slow, 
                AssignerRegularityHelper.Min(AssignerRegularity.Slow), 
                0, 
                DisplayAs.None,
                (ValueEventArgs) SdpDeviceListValueEventArgs.Empty, 
                InputValidity.None, 
                OutputValidity.OutputValid, 
                DisplayUnits.Any, 
                LedColourType.None, 
                true)
        {
        }


        public void SendDeviceList(Dictionary<int, SdpDevice> sdpDevicesByIndex)
        {
            // Pairs follow the dictionary's enumeration order. Each entry repeats the descriptor
            // lookup, so every send reflects the descriptors that are valid at that moment.
            this.SendToDisplays((ValueEventArgs) new SdpDeviceListValueEventArgs(sdpDevicesByIndex.Select(entry => CreateDeviceInformation(entry)).ToList()));
        }


        /// <summary>
        /// Nothing is accepted from displays, so values only ever flow outward through
        /// SendDeviceList.
        /// </summary>
        protected override void Input(ValueEventArgs e)
        {

        }


        private static System.Tuple<int, SdpDeviceInformation> CreateDeviceInformation(
            KeyValuePair<int, SdpDevice> entry)
        {
            // If no valid descriptor has the device's Guid, sdp is null, session becomes null
            // through the null-conditional, and the name-only fallback below is used.
            DanteFacade.Browsing.Sdp sdp = DanteFacade.Browsing.Sdp.GetAllValidSdpDescriptors().FirstOrDefault(descriptor => descriptor.Guid == entry.Value.Guid);
            DanteFacade.Browsing.Sdp.SessionData session = sdp?.Session;
            if (session != null)
            {
                string information = session.Information;
                string originatorIpAddress = session.OriginatorIpAddress.ToString();
                string sessionId = session.Id.ToString();
                ushort numChannels = session.StreamNumChannels;
                uint sampleRate = session.StreamSampleRate;
                string clockSubdomain = session.NetworkClockSubdomain;
                string primaryAddress;
                string secondaryAddress = string.Empty;
                if (sdp.Medias.Count == 0)
                {
                    primaryAddress = session.ConnectionAddress.ToString() + " : " + session.StreamPort.ToString();
                }
                else if (sdp.Medias.Count == 1)
                {
                    primaryAddress = sdp.Medias[0].ConnectionAddress.ToString() + " : " + sdp.Medias[0].Port.ToString();
                }
                else
                {
                    primaryAddress = sdp.Medias[0].ConnectionAddress.ToString() + " : " + sdp.Medias[0].Port.ToString();
                    secondaryAddress = sdp.Medias[1].ConnectionAddress.ToString() + " : " + sdp.Medias[1].Port.ToString();
                }
                return new System.Tuple<int, SdpDeviceInformation>(entry.Key, new SdpDeviceInformation(entry.Value.Name, information, originatorIpAddress, sessionId, numChannels, sampleRate, clockSubdomain, primaryAddress, secondaryAddress));
            }
            // Without session data only the device name is reported, and the index is still kept.
            return new System.Tuple<int, SdpDeviceInformation>(entry.Key, new SdpDeviceInformation(entry.Value.Name));
        }
    }
}
