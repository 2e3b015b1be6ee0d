/*
 * Code-behind for a dynamics details panel. Some button clicks open that button's context menu to
 * its left. Others take the DynamicsSectionViewModel from DataContext and call SelectCompMode or
 * SelectGateMode on it. DataContext is the only shared state, and it is read again on every click.
 */
namespace PRIRORA.ChannelView.Controls.Broadcast.DetailsWindow
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using PRIRORA.ChannelView.ViewModels.Broadcast.DetailsWindow;
    using PRIRORA.WpfCustomControls;
#pragma warning disable RCS1029 // Missing XML comment for publicly visible type or member.
    public partial class ChannelDetailsDynamicsView : UserControl
    {
        public ChannelDetailsDynamicsView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Wired through LinkBusButtonStyle's EventSetter, so any PriroraButton using that style
        /// lands here; the pattern check skips other senders. A styled button with no ContextMenu
        /// would throw.
        /// </summary>
        private void LinkBusButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (sender is PriroraButton button)
            {
                button.ContextMenu.Placement = PlacementMode.Left;
                button.ContextMenu.IsOpen = true;
            }
        }

        /// <summary>
        /// Does the same as LinkBusButton_OnClick. A sender that is not a PriroraButton is ignored.
        /// </summary>
        private void FilterTypeButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (sender is PriroraButton button)
            {
                button.ContextMenu.Placement = PlacementMode.Left;
                button.ContextMenu.IsOpen = true;
            }
        }

        private void CompDisplayButton_OnClick(object sender, RoutedEventArgs e)
        {
            // UpdateReference can return null, so the null-conditional call turns the click into a
            // no-op when there is no usable view model.
            DynamicsSectionViewModel vm = this.UpdateReference();
            vm?.SelectCompMode();
        }

        private void GateDisplayButton_OnClick(object sender, RoutedEventArgs e)
        {
            DynamicsSectionViewModel vm = this.UpdateReference();
            vm?.SelectGateMode();
        }

        /// <summary>
        /// Returns null if DataContext is null or is not a DynamicsSectionViewModel. It reads
        /// DataContext on each call instead of caching it, so a DataContext replaced at runtime is
        /// picked up.
        /// </summary>
        private DynamicsSectionViewModel UpdateReference()
        {
            DynamicsSectionViewModel vm = null;
            if (this.DataContext != null)
            {
                vm = this.DataContext as DynamicsSectionViewModel;
            }

            return vm;
        }
    }
}
