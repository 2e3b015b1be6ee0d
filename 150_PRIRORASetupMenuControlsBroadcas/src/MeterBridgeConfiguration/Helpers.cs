/*
 * Keeps span options that fit in the grid from a slot's position.
 */
using PRIRORA.NetworkTypes.MeterBridgeConfig;
using PRIRORA.SetupMenu.ViewModels.Broadcast.MeterBridgeConfiguration;

namespace PRIRORA.SetupMenu.Controls.Broadcast.MeterBridgeConfiguration
{
	public static class Helpers
	{
		public static bool ShouldAddItemToContextMenu(this SpanDisplayItem item, MeterSlotConfigViewModel dataContext)
		{
			// Example: column 14 with column span 3 gives 17, over 16, so it is rejected.
			return item.ColumnSpan + dataContext.Column <= 16 && item.RowSpan + dataContext.Row <= 4;
		}
	}
}
