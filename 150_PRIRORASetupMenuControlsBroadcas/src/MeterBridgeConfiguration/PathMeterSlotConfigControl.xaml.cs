/*
 * Code-behind for a path meter slot editor. Clicking the span button builds a menu of the row and
 * column span options that fit from the slot's position, and choosing one passes it to the slot
 * view model. A DataContext change makes the new slot view model recompute its spans and copies
 * its path view model's Regularity into the validation rule, as later regularity updates also do.
 */
using System.Windows;
using PRIRORA.WpfCustomControls;
using PRIRORA.NetworkTypes.MeterBridgeConfig;
using PRIRORA.SetupMenu.ViewModels.Broadcast.MeterBridgeConfiguration;
using PRIRORA.TempestUtils;

namespace PRIRORA.SetupMenu.Controls.Broadcast.MeterBridgeConfiguration
{
    public partial class PathMeterSlotConfigControl
    {
        /// <summary>
        /// Holds the latest slot view model assigned as DataContext.
        /// </summary>
        private MeterSlotConfigViewModel m_prevViewModel;

        public PathMeterSlotConfigControl()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        protected void RowColumnSpanButton_OnClick(object sender, RoutedEventArgs e)
        {
            PriroraButton button = sender as PriroraButton;
            if (button != null)
            {
                MeterSlotConfigViewModel vm = DataContext as MeterSlotConfigViewModel;
                if (vm != null)
                {
                    // A new menu is built on every click, so its options follow the slot's current
                    // row and column; it opens to the right of the button.
                    TouchContextMenu touchContextMenu = new TouchContextMenu() {PlacementTarget = button, Placement = System.Windows.Controls.Primitives.PlacementMode.Right};

                    foreach (SpanDisplayItem item in MeterBridgeConfigurationViewModel.RowColumnSpanDisplayOptions)
                    {
                        // Skips any option whose span would pass column 16 or row 4 from this
                        // slot.
                        if (item.ShouldAddItemToContextMenu(vm))
                        {
                            // Tag carries the option so the item handler can read it back.
                            var menuItem = new System.Windows.Controls.MenuItem() {Header = item, Tag = item};
                            menuItem.Click += RowColumnMenuItem_OnClick;
                            // When touch handling is on, TouchUp also goes to the same handler, so
                            // a tap selects the item.
                            if (ProcessUtil.ShouldHandleTouchEvents)
                            {
                                menuItem.TouchUp += RowColumnMenuItem_OnClick;
                            }
                            touchContextMenu.Items.Add(menuItem);
                        }
                    }

                    button.ContextMenu = touchContextMenu;
                    button.ContextMenu.IsOpen = !button.ContextMenu.IsOpen;
                }
            }
        }

        /// <summary>
        /// Runs on Click or TouchUp of a span item, and closes the menu even when no span was
        /// applied.
        /// </summary>
        protected void RowColumnMenuItem_OnClick(object sender, RoutedEventArgs e)
        {
            MeterSlotConfigViewModel vm = DataContext as MeterSlotConfigViewModel;
            if (vm != null)
            {
                var menuItem = sender as System.Windows.Controls.MenuItem;
                if (menuItem != null)
                {
                    if (menuItem.Tag is SpanDisplayItem item)
                    {
                        vm.SetRowAndColumnSpans(item);
                    }
                }
            }
            if (RowColumnSpanButton.ContextMenu != null)
            {
                RowColumnSpanButton.ContextMenu.IsOpen = false;
            }
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            MeterSlotConfigViewModel vm = DataContext as MeterSlotConfigViewModel;
            if (vm != null)
            {
                m_prevViewModel = vm;
                m_prevViewModel.UpdateRowAndColumnSpans();
                OnRegularityChanged();
            }
        }

        protected override void OnRegularityChanged()
        {
            MeterSlotConfigViewModel vm = DataContext as MeterSlotConfigViewModel;
            if (vm != null)
            {
                RegularExpressionValidationRule.Regularity = vm.PathVm.Regularity;
            }
        }
    }
}
