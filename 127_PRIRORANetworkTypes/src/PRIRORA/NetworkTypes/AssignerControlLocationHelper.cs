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

        /// <summary>
        /// The application index of a channel view location: its place among the channel view locations
        /// (ChannelView1 is 0), or -1 for any other location (088's details view interlock keys its functions by it).
        /// </summary>
        public static int GetApplicationIndex(AssignerControlLocation location)
        {
            return System.Array.IndexOf(channelViewControlLocations, location);
        }
    }
}
