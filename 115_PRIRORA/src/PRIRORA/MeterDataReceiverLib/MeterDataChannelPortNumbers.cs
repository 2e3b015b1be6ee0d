/*
 * Maps each meter display channel to the local UDP port its receiver binds to, as an extension
 * method on the channel enum.
 */
namespace PRIRORA.MeterDataReceiverLib
{
    /// <summary>
    /// Members are matched by name in UdpPortNumber, not by their numeric value.
    /// </summary>
    public enum MeterDataChannel
    {
        FrontPanel,
        Overview,
        MetersDisplay,
        ControlSurface,
        SmallScreen,
        MeterBridge,
        LiveTabletBridge,
        MeterBridgeScreen2,
        MeterBridgeScreen3,
        MeterBridgeScreen4,
        MeterBridgeScreen5,
        TinyScreen,
        ChannelView1,
        ChannelView2,
        MeterDataManager,
        // The main screen's menus (the effects menu, 024, receives on it).
        Main
    }

    public static class MeterDataChannelPortNumbers
    {
        public static int UdpPortNumber(this MeterDataChannel meterDataChannel)
        {
            // Ports do not follow declaration order: LiveTabletBridge, declared seventh, gets
            // 15858, while MeterBridgeScreen2, declared eighth, gets 15859. Reordering or
            // inserting members therefore leaves ports unchanged, and a new member needs its own
            // arm here. Any value outside the listed members, such as a cast integer, yields -1.
            return meterDataChannel switch
            {
                MeterDataChannel.FrontPanel => 15852,
                MeterDataChannel.Overview => 15853,
                MeterDataChannel.MetersDisplay => 15854,
                MeterDataChannel.ControlSurface => 15855,
                MeterDataChannel.SmallScreen => 15856,
                MeterDataChannel.MeterBridge => 15857,
                MeterDataChannel.MeterBridgeScreen2 => 15859,
                MeterDataChannel.MeterBridgeScreen3 => 15860,
                MeterDataChannel.MeterBridgeScreen4 => 15861,
                MeterDataChannel.MeterBridgeScreen5 => 15862,
                MeterDataChannel.LiveTabletBridge => 15858,
                MeterDataChannel.TinyScreen => 15864,
                MeterDataChannel.ChannelView1 => 15865,
                MeterDataChannel.ChannelView2 => 15866,
                MeterDataChannel.MeterDataManager => 15867,
                MeterDataChannel.Main => 15868,
                _ => -1,
            };
        }
    }
}
