namespace PRIRORA.NetworkTypes
{
    /// <summary>Helpers over ScreenViewMenuRootItem; members are added by the parts that call them.</summary>
    public static class ScreenViewMenuRootItemHelper
    {
        /// <summary>
        /// True for the two channel views, which have no main menu item of their own (157); 003 takes the same two
        /// as its channel views.
        /// </summary>
        public static bool IsAChannelView(this ScreenViewMenuRootItem item)
        {
            return item == ScreenViewMenuRootItem.ChannelView || item == ScreenViewMenuRootItem.ChannelView2;
        }

        /// <summary>
        /// The server an application shown on a screen runs as (the graphics assigner, 092, follows it): the graphics
        /// application is the tile client's own, the channel applications the two channel view instances, and the
        /// channel application with the U9 panel the combined application. Any other item has no server (NotSet).
        /// </summary>
        public static ServerLocation ToServerLocation(this ScreenViewMenuRootItem item)
        {
            switch (item)
            {
                case ScreenViewMenuRootItem.Graphics: return ServerLocation.TileClientApp;
                case ScreenViewMenuRootItem.ChannelView:
                case ScreenViewMenuRootItem.ChannelApp: return ServerLocation.ThisAppInstance1;
                case ScreenViewMenuRootItem.ChannelView2: return ServerLocation.ThisAppInstance2;
                case ScreenViewMenuRootItem.ChannelAppWithU9: return ServerLocation.CombinedApp;
                default: return ServerLocation.NotSet;
            }
        }
    }
}
