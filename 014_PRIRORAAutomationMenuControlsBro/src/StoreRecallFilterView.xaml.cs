/*
 * Shows a DataTable of store/recall filter cells in a DataGrid and turns clicks and taps into
 * toggles on the StoreRecallFilterViewModel in the DataContext. Columns become template columns
 * while they auto-generate, and their widths are summed into m_OriginalMaxWidth, which becomes the
 * grid's MaxWidth once generation ends. A cell toggles only when the press and the release land on
 * the same cell. For touch, the grid also tracks the finger, scrolls m_ScrollViewer by hand and
 * counts a release as a tap only under 50 units of travel. DataGrid_Loaded must run before any
 * scrolling, because it finds the scroll viewer.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using PRIRORA.AutomationMenu.ViewModels;
using PRIRORA.TempestUtils;
using PRIRORA.ViewModel.CueAutomation;

namespace PRIRORA.AutomationMenu.Controls.Broadcast
{
    public partial class StoreRecallFilterView : UserControl
    {
        /// <summary>
        /// Cell under the last mouse or touch press. The up handlers compare against it, so a drag
        /// from one cell to another toggles nothing.
        /// </summary>
        private StoreRecallFilterCellView editedCell = null;

        /// <summary>
        /// Sum of the visible column widths, built while columns auto-generate and applied as the
        /// grid's MaxWidth afterwards.
        /// </summary>
        private Double m_OriginalMaxWidth = 0.0;
        /// <summary>
        /// Scroll viewer taken from the grid template in DataGrid_Loaded. This is one field, so
        /// with several grids it holds the last one loaded.
        /// </summary>
        private ScrollViewer m_ScrollViewer = null;

        /// <summary>
        /// Touch tracking: set on touch down and cleared on leave and on up. amountMoved sums the
        /// absolute vertical travel, and previousTouchpoint is the last Y read relative to the
        /// grid.
        /// </summary>
        private FrameworkElement currentlyTouchedDataGrid = null;
        private Double? amountMoved = null;
        private Double? previousTouchpoint = null;

        public StoreRecallFilterView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Setting a new table resets the width sum through OnItemsSourceChangedCallback, so the
        /// regenerated columns are summed from zero.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof (DataTable), typeof (StoreRecallFilterView),
                                        new PropertyMetadata(null, OnItemsSourceChangedCallback));

        /// <summary>
        /// When false, selections in the grid are undone at once instead of being reported to the
        /// view model.
        /// </summary>
        public static readonly DependencyProperty SelectionEnabledProperty =
            DependencyProperty.Register("SelectionEnabled", typeof(Boolean), typeof(StoreRecallFilterView),
                                        new PropertyMetadata(false));

        public DataTable ItemsSource
        {
            get { return (DataTable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public Boolean SelectionEnabled
        {
            get { return (Boolean)GetValue(SelectionEnabledProperty); }
            set { SetValue(SelectionEnabledProperty, value); }
        }

        private void DataGrid_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (SelectionEnabled)
            {
                StoreRecallFilterViewModel vm = DataContext as StoreRecallFilterViewModel;

                if (vm != null)
                {
                    // Each newly selected row sends its first column's value, as text, to
                    // SetDetailedRow. Items that are not DataRowView are skipped.
                    foreach (Object item in e.AddedItems)
                    {
                        DataRowView dataItem = item as DataRowView;

                        if (dataItem != null)
                        {
                            String testNodeName = dataItem.Row.ItemArray[0].ToString();

                            vm.SetDetailedRow(testNodeName);
                        }
                    }
                }
            }
            else
            {
                DataGrid dataGrid = sender as DataGrid;

                if (dataGrid != null)
                {
                    dataGrid.UnselectAllCells();
                }
            }

            // Resets the width sum on every selection change; a MaxWidth already set on the grid
            // is left as it is.
            m_OriginalMaxWidth = 0.0;
        }

        private void DataGrid_OnAutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            // Cell-data columns get the filter cell template. Every other column gets the header
            // template, and RegularType, View and Alternation are collapsed.
            if (e.PropertyType == typeof(AutomationStoreRecallFilterViewModelBase.StoreRecallFilterCellData))
            {
                e.Column = new CellDataGridTemplateColumn
                {
                    CellTemplate = (System.Windows.DataTemplate)FindResource("FilterCellTemplate"),
                    Header = e.PropertyName
                };
            }
            else
            {
                e.Column = new CellDataGridTemplateColumn
                {
                    CellTemplate = (System.Windows.DataTemplate)FindResource("AutoFilterDataGridHeaderTemplate"),
                    Header = e.PropertyName
                };

                if (e.PropertyName.Equals("RegularType") || 
                    e.PropertyName.Equals("View") ||
                    e.PropertyName.Equals("Alternation"))
                {
                    e.Column.Visibility = Visibility.Collapsed;
                }
            }

            // Type is 112 wide and every other column is 56. Only visible columns count toward the
            // sum: for example, Type plus three visible cell columns, with the three named ones
            // collapsed, gives 112 + 3 × 56 = 280.
            e.Column.Width = e.PropertyName.Equals("Type") ? 112.0 : 56.0;

            if(e.Column.Visibility == Visibility.Visible)
            {
                m_OriginalMaxWidth += e.PropertyName.Equals("Type") ? 112.0 : 56.0;
            }
        }

        private void TestNode(AutomationStoreRecallFilterViewModelBase.StoreRecallFilterCellData data, FrameworkElement cell)
        {
            // A toggle needs an enabled cell, edit mode on, and either a global filter or a
            // selected cue that can be edited; otherwise nothing changes.
            if (data != null && data.Enabled)
            {
                StoreRecallFilterViewModel vm = DataContext as StoreRecallFilterViewModel;

                if (vm != null && vm.AutomationModifierReporter.EditModeEnabled)
                {
                    if (vm.IsGlobal || vm.AutomationModifierReporter.SelectedCueCanBeEdited)
                    {
                        data.Toggle(vm.FilterType);
                    }
                }
            }
        }

        private void FilterCellView_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs inputEventArgs)
        {
            StoreRecallFilterCellView cell = sender as StoreRecallFilterCellView;

            if (cell != null)
            {
                editedCell = cell;
            }
        }

        private void FilterCellView_OnTouchDown(object sender, TouchEventArgs inputEventArgs)
        {
            // Ignored unless ProcessUtil.ShouldHandleTouchEvents is true, as in the other touch
            // handlers.
            if (!ProcessUtil.ShouldHandleTouchEvents) return;

            StoreRecallFilterCellView cell = sender as StoreRecallFilterCellView;

            if (cell != null)
            {
                editedCell = cell;
            }
        }

        private void FilterCellView_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            StoreRecallFilterCellView cell = sender as StoreRecallFilterCellView;

            if (cell != null)
            {
                // A release on a different cell returns before the reset, so editedCell stays set
                // until a later release on that same cell.
                if (editedCell == null || editedCell != cell) return;

                TestNode(cell.DataContext as AutomationStoreRecallFilterViewModelBase.StoreRecallFilterCellData, cell);
            }

            editedCell = null;
        }

        private void FilterCellView_OnTouchUp(object sender, TouchEventArgs e)
        {
            if (!ProcessUtil.ShouldHandleTouchEvents) return;

            FrameworkElement cell = sender as FrameworkElement;

            if (cell != null)
            {
                // Beyond the same-cell check, a tap needs the touch to be tracked on this cell's
                // grid with under 50 units of travel. This depends on the tracking still being
                // set, so this handler has to run before DataGrid_OnInputUp clears it.
                if (editedCell == null || (Object)editedCell != cell) return;

                DataGrid topDataGrid = UpdateReference<DataGrid>(cell);

                if (topDataGrid != null && topDataGrid == currentlyTouchedDataGrid && amountMoved.HasValue &&
                    amountMoved.Value < 50.0)
                {
                    TestNode(cell.DataContext as AutomationStoreRecallFilterViewModelBase.StoreRecallFilterCellData, cell);
                }
            }

            editedCell = null;
        }

        private void DataGridRow_OnInputUp(object sender, InputEventArgs inputEventArgs)
        {
            DataGridRow row = sender as DataGridRow;

            if (row != null)
            {
                // Selects the row only for a tap, using the same grid check and 50-unit test as
                // the cell touch-up handler.
                DataGrid topDataGrid = UpdateReference<DataGrid>(row);

                if (topDataGrid != null && topDataGrid == currentlyTouchedDataGrid && amountMoved.HasValue &&
                    amountMoved.Value < 50.0)
                {
                    row.IsSelected = true;
                }
            }
        }

        private void DataGridCell_OnInputUp(object sender, InputEventArgs inputEventArgs)
        {
            StoreRecallFilterViewModel vm = DataContext as StoreRecallFilterViewModel;

            DataGridCell cell = sender as DataGridCell;
            if (cell != null && vm != null && vm.AutomationModifierReporter.EditModeEnabled)
            {
                ContentPresenter cp = cell.Content as ContentPresenter;

                // A cell whose content's DataContext is the string "Edit" toggles edit on all
                // columns of ItemsSource. Marking the event handled keeps it from reaching
                // ancestor handlers that don't ask for handled events.
                if (cp != null &&
                    cp.DataContext != null && cp.DataContext.Equals("Edit"))
                {
                    vm.ToggleEditAllColumns(ItemsSource);
                    inputEventArgs.Handled = true;
                }
            }
        }


        private void DataGrid_OnInputDown(object sender, TouchEventArgs e)
        {
            DataGrid dataGrid = sender as DataGrid;

            if (dataGrid != null)
            {
                currentlyTouchedDataGrid = dataGrid;
                // Starts a new gesture: travel is set to zero and the starting Y is recorded.
                amountMoved = 0.0;
                // Y is read relative to the grid and compared on later moves against the same
                // grid.
                previousTouchpoint = e.GetTouchPoint(dataGrid).Position.Y;
            }
        }

        private void DataGrid_OnInputLeave(object sender, InputEventArgs inputEventArgs)
        {
            if (sender is DataGrid)
            {
                // Leaving the grid cancels the gesture, so a later up cannot count as a tap.
                currentlyTouchedDataGrid = null;
                amountMoved = null;
                previousTouchpoint = null;
            }
        }

        private void DataGrid_OnInputUp(object sender, InputEventArgs inputEventArgs)
        {
            if (sender is DataGrid)
            {
                currentlyTouchedDataGrid = null;
                amountMoved = null;
                previousTouchpoint = null;
            }
        }

        private void DataGrid_OnInputMove(object sender, TouchEventArgs e)
        {
            DataGrid dataGrid = sender as DataGrid;

            // Does nothing until DataGrid_Loaded has found the scroll viewer, and nothing for a
            // grid other than the one being touched.
            if (dataGrid != null && dataGrid == currentlyTouchedDataGrid && m_ScrollViewer != null)
            {
                Double scrollAmount = 0.0;

                    Double currentScreenY;
                    currentScreenY = e.GetTouchPoint(dataGrid).Position.Y;


                if (previousTouchpoint.HasValue)
                {
                    // The scroll amount is previous Y minus current Y. A finger moving from 100 to
                    // 80 raises VerticalOffset by 20.
                    scrollAmount += (previousTouchpoint.Value - currentScreenY);
                }

                previousTouchpoint = currentScreenY;

                // Adds the absolute step, so moving +30 then -25 totals 55 and no longer counts as
                // a tap, even though the net move is 5.
                amountMoved = amountMoved + Math.Abs(scrollAmount);

                m_ScrollViewer.ScrollToVerticalOffset(m_ScrollViewer.VerticalOffset + scrollAmount);
            }
        }

        private void DataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            DataGrid dataGrid = sender as DataGrid;

            if (dataGrid != null)
            {
                m_ScrollViewer = dataGrid.Template.FindName("DG_ScrollViewer", dataGrid) as ScrollViewer;

                if (m_ScrollViewer != null)
                {
                    // Manipulation is off so touch is not also turned into built-in panning;
                    // DataGrid_OnInputMove does the scrolling instead.
                    m_ScrollViewer.IsManipulationEnabled = false;
                }

                // Pixel scroll units make VerticalOffset a pixel distance rather than an item
                // count, which the finger-delta arithmetic in DataGrid_OnInputMove relies on.
                VirtualizingPanel.SetScrollUnit(dataGrid, ScrollUnit.Pixel);
            }
        }

        /// <summary>
        /// Walks up the visual tree starting from the element itself and returns the first element
        /// of type T, or null once the root is passed.
        /// </summary>
        private static T UpdateReference<T>(UIElement element) where T : UIElement
        {
            for (UIElement current = element; current != null; current = VisualTreeHelper.GetParent(current) as UIElement)
            {
                T match = current as T;

                if (match != null)
                {
                    return match;
                }
            }

            return null;
        }

        private void DataGrid_KillMouse(object sender, InputEventArgs inputEventArgs)
        {
        }

        private void CopyOptions()
        {
            StoreRecallFilterViewModel vm = DataContext as StoreRecallFilterViewModel;

            // Toggles edit on all rows of ItemsSource, but only while edit mode is on.
            if (vm != null && vm.AutomationModifierReporter.EditModeEnabled)
            {
                vm.ToggleEditAllRows(ItemsSource);
            }
        }

        private void DataGridColumnHeader_OnPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            DataGridColumnHeader header = sender as DataGridColumnHeader;

            // Both header handlers react only to the column whose Header equals "Edit"; the touch
            // version is also gated by ProcessUtil.ShouldHandleTouchEvents.
            if (header != null &&
                header.Column.Header.Equals("Edit"))
            {
                CopyOptions();
            }
        }

        private void DataGridColumnHeader_OnPreviewTouchUp(object sender, TouchEventArgs e)
        {
            if (!ProcessUtil.ShouldHandleTouchEvents) return;

            DataGridColumnHeader header = sender as DataGridColumnHeader;

            if (header != null &&
                header.Column.Header.Equals("Edit"))
            {
                CopyOptions();
            }
        }

        /// <summary>
        /// Runs after all columns are generated, so the width sum is complete when it becomes
        /// MaxWidth.
        /// </summary>
        private void DataGrid_OnAutoGeneratedColumns(object sender, EventArgs e)
        {
            DataGrid dataGrid = sender as DataGrid;

            if (dataGrid != null)
            {
                dataGrid.MaxWidth = m_OriginalMaxWidth;
            }
        }

        /// <summary>
        /// Static callback required by the dependency property registration; it forwards the change
        /// to the instance.
        /// </summary>
        private static void OnItemsSourceChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            StoreRecallFilterView view = sender as StoreRecallFilterView;

            if (view != null)
            {
                view.OnItemsSourceChanged();
            }
        }

        protected void OnItemsSourceChanged()
        {
            m_OriginalMaxWidth = 0.0;
        }
    }
}
