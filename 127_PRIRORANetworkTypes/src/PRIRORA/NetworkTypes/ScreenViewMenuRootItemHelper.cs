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
    }
}
