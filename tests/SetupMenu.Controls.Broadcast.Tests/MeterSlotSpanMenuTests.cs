using System.Linq;
using PRIRORA.NetworkTypes.MeterBridgeConfig;
using PRIRORA.SetupMenu.Controls.Broadcast.MeterBridgeConfiguration;
using PRIRORA.SetupMenu.ViewModels.Broadcast.MeterBridgeConfiguration;
using Xunit;

namespace SetupMenu.Controls.Broadcast.Tests
{
    /// <summary>
    /// The span menu of a meter bridge path slot (PathMeterSlotConfigControl) offers, of the bridge's span options, only
    /// those that fit the 16 by 4 grid from the slot's own cell.
    /// </summary>
    public class MeterSlotSpanMenuTests
    {
        static MeterSlotSpanMenuTests()
        {
            // The setup menu's view models are made once its WPF application exists (they take its dispatcher).
            if (System.Windows.Application.Current == null)
            {
                new System.Windows.Application();
            }
        }

        private static string[] Offered(int row, int column)
        {
            var slot = new MeterSlotConfigViewModel(new PathMeterSlotConfig { Row = row, Column = column }, null);
            return MeterBridgeConfigurationViewModel.RowColumnSpanDisplayOptions
                .Where(item => item.ShouldAddItemToContextMenu(slot))
                .Select(item => item.ColumnSpan + "x" + item.RowSpan)
                .ToArray();
        }

        [Fact]
        public void OffersOnlyTheSpansThatFitFromTheSlotsCell()
        {
            // From column 13, row 2: at most 3 columns and 2 rows are left.
            Assert.Equal(new[] { "1x1", "1x2", "2x1", "2x2", "3x1", "3x2" }, Offered(2, 13));

            // From the first cell every option fits, the wide 8 by 4 too; from column 10, row 1 the 6 by 3 still does, the 8 by 4
            // not; from the last cell only a single cell.
            Assert.Equal(MeterBridgeConfigurationViewModel.RowColumnSpanDisplayOptions.Count, Offered(0, 0).Length);
            Assert.Contains("6x3", Offered(1, 10));
            Assert.DoesNotContain("8x4", Offered(1, 10));
            Assert.Equal(new[] { "1x1" }, Offered(3, 15));
        }
    }
}
