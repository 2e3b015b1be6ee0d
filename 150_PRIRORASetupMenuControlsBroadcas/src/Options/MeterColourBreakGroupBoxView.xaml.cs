/*
 * Code-behind for a meter colour break panel. Its click handlers toggle the upper and lower break
 * flags, or write fixed preset break pairs, on a MeterColourBreakViewModel DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using JetBrains.Annotations;
using PRIRORA.SetupMenu.ViewModels.Broadcast.Options;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.Options
{
    /// <summary>
    ///     Interaction logic for MeterColourBreakGroupBoxView.xaml
    /// </summary>
    [UsedImplicitly]
    public partial class MeterColourBreakGroupBoxView : GroupBox
    {
        public MeterColourBreakGroupBoxView()
        {
            InitializeComponent();
        }

        [UsedImplicitly]
        private void UpperBreakEnabled_OnClick(object sender, RoutedEventArgs e)
        {
            // Flips the flag from its current value, and does nothing when the DataContext is not
            // a MeterColourBreakViewModel.
            if (DataContext is MeterColourBreakViewModel viewModel)
                viewModel.UpperBreakEnabled = !viewModel.UpperBreakEnabled;
        }

        [UsedImplicitly]
        private void LowerBreakEnabled_OnClick(object sender, RoutedEventArgs e)
        {
            if (DataContext is MeterColourBreakViewModel viewModel)
                viewModel.LowerBreakEnabled = !viewModel.LowerBreakEnabled;
        }

        [UsedImplicitly]
        private void Preset_BBC_OnClick(object sender, RoutedEventArgs e)
        {
            if (DataContext is MeterColourBreakViewModel viewModel)
            {
                // Each preset writes the lower break before the upper one and leaves both enabled
                // flags unchanged.
                viewModel.LowerBreak = -18.0;
                viewModel.UpperBreak = -10.0;
            }
        }

        [UsedImplicitly]
        private void Preset_EBU_OnClick(object sender, RoutedEventArgs e)
        {
            if (DataContext is MeterColourBreakViewModel viewModel)
            {
                viewModel.LowerBreak = -18.0;
                // Uses the same lower break as the BBC preset; only the upper value differs.
                viewModel.UpperBreak = -9.0;
            }
        }

        [UsedImplicitly]
        private void Preset_US_OnClick(object sender, RoutedEventArgs e)
        {
            if (DataContext is MeterColourBreakViewModel viewModel)
            {
                // Unlike the other two presets, this one also changes the lower break.
                viewModel.LowerBreak = -20.0;
                viewModel.UpperBreak = -6.0;
            }
        }
    }
}
