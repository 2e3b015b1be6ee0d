using DraneNo.IODevice.ViewModels.Tests;
using PRIRORA.NetworkTypes;
using PRIRORA.ViewModel.Presets;
using Xunit;
using FilterState = PRIRORA.ViewModel.Presets.PathPresetsFilterViewModel.FilterState;

namespace ViewModel.Tests.Presets
{
    public class PresetFilterCellTests
    {
        // Ticking a filter cell selects it as the user's choice, and unticking one the file imposed clears it.
        [Fact]
        public void AFilterCellTakesTheValueItsCheckboxIsSetTo()
        {
            TestMenu.Start();
            TestMenu.OnUi(() =>
            {
                var cell = new PresetFilterBoolCell(FilterState.ImposeTrue, 1, true, true, PresetUISection.WholePathSection, PathPresetsFilterViewModel.FilterType.Store);
                cell.IsChecked = false;
                Assert.Equal(FilterState.False, cell.CellValue);
                cell.IsChecked = true;
                Assert.Equal(FilterState.True, cell.CellValue);
            });
        }
    }
}
