/*
 * Event data that pairs a Dante device driver with a StreamingNode, both stored as given and
 * exposed read-only.
 */
using PRIRORA.RoutingEngine.Streaming;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.UtilsLib;

namespace PRIRORA.DraneNo.IODevice.Routing
{
    public class DeviceStreamingNodeEventArgs : DanteDeviceEventArgs
    {
        readonly StreamingNode streamingNode;

        public DeviceStreamingNodeEventArgs(DanteDeviceDriver danteDevice, StreamingNode streamingNode)
            : base(danteDevice)
        {
            // The node is stored without any null check.
            this.streamingNode = streamingNode;
        }

        public StreamingNode StreamingNode => streamingNode;
    }
}
