using System.Collections.Generic;

namespace PRIRORA.NetworkTypes
{
    /// <summary>Helpers over AssignerControlLocation; members are added by the parts that call them.</summary>
    public static class AssignerControlLocationHelper
    {
        private static readonly AssignerControlLocation[] channelViewControlLocations =
        {
            AssignerControlLocation.ChannelView1,
            AssignerControlLocation.ChannelView2,
        };

        /// <summary>The control location of each channel view, in channel view order.</summary>
        public static IEnumerable<AssignerControlLocation> GetChannelViewControlLocations()
        {
            return channelViewControlLocations;
        }

        /// <summary>True for the control location of a channel view (the graphics assigner, 092).</summary>
        public static bool IsAChannelViewLocation(this AssignerControlLocation location)
        {
            return System.Array.IndexOf(channelViewControlLocations, location) >= 0;
        }
    }
}
