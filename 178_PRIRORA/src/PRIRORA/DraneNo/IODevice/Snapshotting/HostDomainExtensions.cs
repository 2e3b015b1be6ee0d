/*
 * Converts a Host into DanteDeviceSettings, but only for hosts in the default grouping that are
 * not SDP-classified, and returns null otherwise. Receive and transmit channel counts come from
 * the host's sub-domain whose name equals SubHostId.Audio, and the online flag in Capabilities
 * comes from the host's network status.
 */
using System.Linq;
using PRIRORA.IODevice;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes.IODevice;

namespace PRIRORA.DraneNo.IODevice.Snapshotting
{
    public static class HostDomainExtensions
    {
        private static readonly string s_audioSubLinkNodeName = SubHostId.Audio.ToString();

        /// <returns>DanteDeviceSettings if supported, otherwise null.</returns>
        public static DanteDeviceSettings GetSettings(this Host host)
        {
            if (host.GroupingID.Name!=DefaultDeviceGroupingIdsProvider.DefaultGroupingId.Name)
            {
                return null;
            }

            if (host.Classification==SdpDevice.Classification)
            {
                return null;
            }

            // IsOnline and WasAutodetected on the settings are always false here, even though
            // Capabilities holds the host's actual online state.
            return new DanteDeviceSettings
                   {
                       Name = host.Name,
                       Classification = host.Classification,
                       Id = host.DeviceID.ToString(),
                       Capabilities = host.GetCapabilities(),
                       IsOnline = false,
                       WasAutodetected = false
                   };
        }

        private static Capabilities GetCapabilities(this Host host)
        {
            var noOfReceiveChannels = CountAudioChannels(host, DeviceIOCollection.IoSlotId.Input);
            var noOfTransmitChannels = CountAudioChannels(host, DeviceIOCollection.IoSlotId.Output);
            // Any status other than Offline counts as online.
            var isOnline = host.NetStatus!=NetworkStatus.Offline;
            return new Capabilities(isOnline, noOfReceiveChannels, noOfTransmitChannels);
        }

        public static int CountAudioChannels(this Host host, DeviceIOCollection.IoSlotId ioSlotId)
        {
            // The audio sub-domain is found by name, using the string form of SubHostId.Audio
            // cached once in s_audioSubLinkNodeName.
            var audioNetLinkDomain = host.SubDomains.Cast<SubHost>().FirstOrDefault(node => node.Name==s_audioSubLinkNodeName);
            if (audioNetLinkDomain==null)
            {
                return 0;
            }
            // A host with no audio sub-domain, or a null count from CountIo, reports zero
            // channels.
            return DeviceIOCollection.CountIo(audioNetLinkDomain, ioSlotId) ?? 0;
        }
    }
}
