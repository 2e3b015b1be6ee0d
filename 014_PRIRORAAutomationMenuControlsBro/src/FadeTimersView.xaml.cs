/*
 * Code-behind for a WPF DataGrid that shows a DataTable of fade timer cells, where each timer can
 * be edited in a popup with start, duration and switch-at text boxes. Columns are built as the
 * grid auto-generates them, and their widths are summed into the grid's MaxWidth. Touch input is
 * handled by hand: a drag scrolls the grid's ScrollViewer, and a touch counts as a tap only if it
 * moved less than 50 pixels in total. Editing starts only on an enabled timer cell, and only
 * within one double-click time of the current cell changing or of a refused attempt. The popup's
 * OK button commits the texts, while closing the popup without OK restores the cell's values.
 */
namespace PRIRORA.AutomationMenu.Controls.Broadcast
{
    using System;
    using System.Data;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using AutomationMenu.ViewModels;
    using VirtualKeyboard;
    using static ViewModel.CueAutomation.AutomationCrossfadeFilterViewModel;
    using WpfCustomControls;
    using Utils.NativeInterop.Win32;

    /// <summary>
    /// Interaction logic for FadeTimersView.xaml.
    /// </summary>
    public partial class FadeTimersView
    {
        #region DepedencyProperty

        /// <summary>
        /// Cell data of the OK button in the popup that is open, captured on open so a close
        /// without OK can call ResetValues on it.
        /// </summary>
        private CrossfadeFilterCellData _selectedCellData;
        /// <summary>
        /// Set by a successful OK and cleared on each popup open, so Popup_OnClosed can tell a
        /// commit from a dismissal.
        /// </summary>
        private bool _beginEditValid;
        private double _expandedRowsHeight;
        /// <summary>
        /// Template part "DG_ScrollViewer", found on Loaded; touch scrolling does nothing while it
        /// is null.
        /// </summary>
        private ScrollViewer _gridScrollViewer;
        /// <summary>
        /// Grid that took the current touch-down; the move and tap handlers act only when their
        /// grid is this one.
        /// </summary>
        private FrameworkElement _lastTouch;
        /// <summary>
        /// Last touch Y in grid coordinates, or null when no touch is being tracked.
        /// </summary>
        private double? _previousTouchScroll = null;
        /// <summary>
        /// Total absolute vertical travel since touch-down; a value under 50 means the gesture is a
        /// tap.
        /// </summary>
        private double? _touchScrollDistance;
        /// <summary>
        /// Deadline in Environment.TickCount milliseconds; a timer cell may begin editing only up
        /// to this tick.
        /// </summary>
        private long _tooltipNotBefore;
        /// <summary>
        /// Step that the increase and decrease buttons add to or subtract from a popup value.
        /// </summary>
        private const double Interval = 0.5;
        /// <summary>
        /// True from an accepted BeginningEdit until a cell or row edit ends; while it is set,
        /// touch moves don't scroll.
        /// </summary>
        private bool _isEditing;

        /// <summary>
        /// Table bound to the grid; each change resets the column width sum through
        /// OnItemsSourceChangedCallback.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register(
                "ItemsSource",
                typeof(DataTable),
                typeof(FadeTimersView),
                new PropertyMetadata(null, OnItemsSourceChangedCallback));

        /// <summary>
        /// When false, selecting rows does not ask the view model to expand them.
        /// </summary>
        public static readonly DependencyProperty SelectionEnabledProperty =
            DependencyProperty.Register(
                "SelectionEnabled",
                typeof(bool),
                typeof(FadeTimersView),
                new PropertyMetadata(false));

        public DataTable ItemsSource
        {
            get
            {
                return (DataTable)GetValue(ItemsSourceProperty);
            }

            set
            {
                SetValue(ItemsSourceProperty, value);
            }
        }

        public bool SelectionEnabled
        {
            get
            {
                return (bool)GetValue(SelectionEnabledProperty);
            }

            set
            {
                SetValue(SelectionEnabledProperty, value);
            }
        }

        #endregion

        public FadeTimersView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Timer cell columns get a display and an editing template, "Parameter" gets its own
        /// display template, and all other columns get the header-style template; RegularType, View
        /// and Alternation are collapsed.
        /// </summary>
        private void DataGrid_OnAutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            if (e.PropertyType == typeof(CrossfadeFilterCellData))
            {
                e.Column = new CellDataGridTemplateColumn()
                {
                    Header = e.PropertyName,
                    CellTemplate = (DataTemplate)FindResource("TimerCellTemplate"),
                    CellEditingTemplate = (DataTemplate)FindResource("TimerCellEditTemplate")
                };
            }
            else if (e.PropertyName.Equals("Parameter"))
            {
                e.Column = new CellDataGridTemplateColumn()
                {
                    CellTemplate = (DataTemplate)FindResource("TimerParameterCellTemplate"),
                    Header = e.PropertyName
                };
            }
            else
            {
                e.Column = new CellDataGridTemplateColumn()
                {
                    CellTemplate = (DataTemplate)FindResource("AutoFilterDataGridHeaderTemplate"),
                    Header = e.PropertyName
                };

                if (e.PropertyName.Equals("RegularType")
                    || e.PropertyName.Equals("View")
                    || e.PropertyName.Equals("Alternation"))
                {
                    e.Column.Visibility = Visibility.Collapsed;
                }
            }

            // Example: a visible Type column plus three visible timer columns and the three hidden
            // ones gives 112 + 3 × 56 = 280 in the sum.
            e.Column.Width = e.PropertyName.Equals("Type") ? 112 : 56;
            if (e.Column.Visibility == Visibility.Visible)
            {
                _expandedRowsHeight += e.PropertyName.Equals("Type") ? 112 : 56;
            }
        }

        /// <summary>
        /// Each added row's first ItemArray value is passed, as a string, to SetExpandedRow as the
        /// cue time type id.
        /// </summary>
        private void DataGrid_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (SelectionEnabled)
            {
                if (this.DataContext is FadeTimersViewModel filterViewModel)
                {
                    foreach (object o in e.AddedItems)
                    {
                        if (o is DataRowView dataRowView)
                        {
                            string cueTimeTypeId = dataRowView.Row.ItemArray[0].ToString();
                            filterViewModel.SetExpandedRow(cueTimeTypeId);
                        }
                    }
                }
            }
            // The width sum is cleared on every selection change, even when SelectionEnabled is
            // false.
            _expandedRowsHeight = 0;
        }

        /// <summary>
        /// Marking the touch handled stops it from reaching handlers further along the route,
        /// unless those handlers also accept handled events.
        /// </summary>
        private void Ok_OnInputUp(object sender, TouchEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Walks the OK button's logical parents up to the Popup, finds the three text boxes by
        /// name in it and passes their texts to UpdateBlock. _beginEditValid then makes the coming
        /// close keep the values.
        /// </summary>
        private void Ok_OnClick(object sender, RoutedEventArgs e)
        {
            PriroraButton okButton = sender as PriroraButton;
            if (this.DataContext is FadeTimersViewModel automationCrossfadeFilterViewModel && okButton != null)
            {
                FrameworkElement popup = okButton;
                while (popup != null && !(popup is Popup))
                {
                    popup = popup.Parent as FrameworkElement;
                }

                if (popup != null)
                {
                    PriroraTextBox startTextBox = popup.FindName("StartTimeTextBox") as PriroraTextBox;
                    PriroraTextBox durationTextBox = popup.FindName("DurationTextBox") as PriroraTextBox;
                    PriroraTextBox switchAtTextBox = popup.FindName("SwitchAtTextBox") as PriroraTextBox;
                    if (startTextBox != null && durationTextBox != null && switchAtTextBox != null)
                    {
                        CrossfadeFilterCellData crossfadeFilterCellData = okButton.DataContext as CrossfadeFilterCellData;
                        if (crossfadeFilterCellData != null)
                        {
                            crossfadeFilterCellData.UpdateBlock(
                                startTextBox.Text,
                                durationTextBox.Text,
                                switchAtTextBox.Text);
                            _beginEditValid = true;
                        }
                    }
                }
            }

            // Edit mode is left whether or not anything was committed.
            this.DataGrid.CancelEdit();
        }

        private void TextBoxWithKeyboard_KeyboardVisibleChanged(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Starts tracking a possible tap or drag: the distance goes to zero and the start Y is
        /// stored.
        /// </summary>
        private void DataGrid_OnInputDown(object sender, TouchEventArgs e)
        {
            DataGrid dataGrid = sender as DataGrid;
            if (dataGrid != null)
            {
                _lastTouch = dataGrid;
                _touchScrollDistance = 0;
                _previousTouchScroll = e.GetTouchPoint(dataGrid).Position.Y;
            }
        }

        /// <summary>
        /// Leaving the grid drops the gesture, so a later touch-up is not treated as a tap.
        /// </summary>
        private void DataGrid_OnInputLeave(object sender, InputEventArgs inputEventArgs)
        {
            DataGrid dataGrid = sender as DataGrid;
            if (dataGrid != null)
            {
                _lastTouch = null;
                _touchScrollDistance = null;
                _previousTouchScroll = null;
            }
        }

        private void DataGrid_OnInputUp(object sender, InputEventArgs inputEventArgs)
        {
            DataGrid dataGrid = sender as DataGrid;
            if (dataGrid != null)
            {
                _lastTouch = null;
                _touchScrollDistance = null;
                _previousTouchScroll = null;
            }
        }

        /// <summary>
        /// The offset is the previous Y minus the new Y. Example: a finger moving from 200 to 190
        /// gives +10, which scrolls down 10 pixels so the content follows the finger.
        /// </summary>
        private void DataGrid_OnInputMove(object sender, TouchEventArgs e)
        {
            DataGrid dataGrid = sender as DataGrid;
            if (dataGrid != null && dataGrid == _lastTouch && !_isEditing && _gridScrollViewer != null)
            {
                double totalScrollOffset = 0;

                double newY = e.GetTouchPoint(dataGrid).Position.Y;

                if (_previousTouchScroll.HasValue)
                {
                    totalScrollOffset += _previousTouchScroll.Value - newY;
                }

                _previousTouchScroll = newY;

                _touchScrollDistance += Math.Abs(totalScrollOffset);
                // Pixel offsets match because Loaded sets the scroll unit to Pixel.
                _gridScrollViewer.ScrollToVerticalOffset(_gridScrollViewer.VerticalOffset + totalScrollOffset);
            }
        }

        /// <summary>
        /// A tap on a row that is not selected selects it and cancels any edit; a drag of 50 pixels
        /// or more does nothing.
        /// </summary>
        private void DataGridRow_OnInputUp(object sender, InputEventArgs inputEventArgs)
        {
            DataGridRow dataGridRow = sender as DataGridRow;
            if (dataGridRow != null && !dataGridRow.IsSelected)
            {
                DataGrid dataGrid = FindAncestor<DataGrid>(dataGridRow);
                if (dataGrid != null && dataGrid == _lastTouch && _touchScrollDistance.HasValue && _touchScrollDistance.Value < 50.0)
                {
                    dataGridRow.IsSelected = true;
                    dataGrid.CancelEdit();
                }
            }
        }

        /// <summary>
        /// On an editable cell, the first tap gives it focus and a second tap on the focused cell
        /// begins editing; only the second tap is marked handled.
        /// </summary>
        private void DataGridCell_OnInputUp(object sender, InputEventArgs inputEventArgs)
        {
            DataGridCell dataGridCell = sender as DataGridCell;
            if (dataGridCell != null && !dataGridCell.IsReadOnly && dataGridCell.IsEnabled && !dataGridCell.IsEditing)
            {
                DataGrid dataGrid = FindAncestor<DataGrid>(dataGridCell);
                if (dataGrid != null && dataGrid == _lastTouch && _touchScrollDistance.HasValue && _touchScrollDistance.Value < 50.0)
                {
                    if (dataGridCell.IsFocused)
                    {
                        dataGrid.BeginEdit();
                        inputEventArgs.Handled = true;
                    }
                    else
                    {
                        dataGridCell.Focus();
                    }
                }
            }
        }

        /// <summary>
        /// Walks up the visual tree starting with c itself, and returns null when no T is found or
        /// a parent is not a UIElement.
        /// </summary>
        private static T FindAncestor<T>(UIElement c) where T : UIElement
        {
            UIElement uiElement = c;
            while (uiElement != null)
            {
                if (uiElement is T ancestor)
                {
                    return ancestor;
                }

                uiElement = System.Windows.Media.VisualTreeHelper.GetParent(uiElement) as UIElement;
            }

            return default(T);
        }

        /// <summary>
        /// Hooks the edit-ending events that clear _isEditing. Turning off manipulation on the
        /// ScrollViewer keeps its own touch panning from competing with the manual scrolling in
        /// DataGrid_OnInputMove.
        /// </summary>
        private void DataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            DataGrid dataGrid = sender as DataGrid;
            if (dataGrid != null)
            {
                dataGrid.CellEditEnding += DataGrid_CellEditEnding;
                dataGrid.RowEditEnding += DataGrid_RowEditEnding;
                _gridScrollViewer = dataGrid.Template.FindName("DG_ScrollViewer", dataGrid) as ScrollViewer;
                if (_gridScrollViewer != null)
                {
                    _gridScrollViewer.IsManipulationEnabled = false;
                }

                VirtualizingPanel.SetScrollUnit(dataGrid, ScrollUnit.Pixel);
            }
        }

        private void DataGrid_KillMouse(object sender, InputEventArgs inputEventArgs)
        {

        }

        private void DataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            _isEditing = false;
        }

        private void DataGrid_RowEditEnding(object sender, DataGridRowEditEndingEventArgs e)
        {
            _isEditing = false;
        }

        /// <summary>
        /// Gets the cell data by indexing the row's ItemArray with the current column's
        /// DisplayIndex, so display order must match the table's column order.
        /// </summary>
        private void DataGrid_OnBeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            bool isTimer = false;
            DataGrid dataGrid = sender as DataGrid;
            DataRowView rowView = dataGrid?.CurrentCell.Item as DataRowView;
            CrossfadeFilterCellData cellData = (dataGrid != null && rowView != null && dataGrid.CurrentColumn != null
                ? rowView.Row.ItemArray[dataGrid.CurrentColumn.DisplayIndex]
                : null) as CrossfadeFilterCellData;
            if (cellData != null)
            {
                isTimer = cellData.Enabled;
            }

            // Editing is refused on non-timer cells and once the deadline has passed. Example:
            // with a 500 ms double-click time and the cell changing at tick 1000, an edit at 1200
            // is allowed; one at 1700 is refused and moves the deadline to 2200, so a retry at
            // 1900 succeeds.
            if (!isTimer || Environment.TickCount > _tooltipNotBefore)
            {
                e.Cancel = true;
                _tooltipNotBefore = Environment.TickCount + User32.GetDoubleClickTime();
            }
            else
            {
                _isEditing = true;
            }
        }

        /// <summary>
        /// Moving to another cell opens a new double-click window for BeginningEdit.
        /// </summary>
        private void DataGrid_OnCurrentCellChanged(object sender, EventArgs e)
        {
            _tooltipNotBefore = Environment.TickCount + User32.GetDoubleClickTime();
        }

        private void DataGrid_OnAutoGeneratedColumns(object sender, EventArgs e)
        {
            DataGrid dataGrid = sender as DataGrid;
            if (dataGrid != null)
            {
                // Caps the grid at the column width sum built up by
                // DataGrid_OnAutoGeneratingColumn.
                dataGrid.MaxWidth = _expandedRowsHeight;
            }
        }

        private static void OnItemsSourceChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            FadeTimersView uiLTP = sender as FadeTimersView;
            if (uiLTP != null)
            {
                uiLTP.OnItemsSourceChanged();
            }
        }

        /// <summary>
        /// Clears the width sum so that columns generated for the new table start from zero.
        /// </summary>
        protected void OnItemsSourceChanged()
        {
            _expandedRowsHeight = 0;
        }

        /// <summary>
        /// Marks mouse-down inside the popup handled so the press doesn't route on to the elements
        /// around it.
        /// </summary>
        private void PopupWindow_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        private void IncreaseFilterValue_OnClick(object sender, RoutedEventArgs e)
        {
            // The click and touch handlers route the sender to a shared step routine by direction.
            HandleIncDecAction(sender as Button);
        }

        private void DecreaseFilterValue_OnClick(object sender, RoutedEventArgs e)
        {
            HandleDecDecAction(sender as Button);
        }

        private void IncreaseFilterValue_OnTouch(object sender, TouchEventArgs e)
        {
            HandleIncDecAction(sender as Button);
        }

        private void DecreaseFilterValue_OnTouch(object sender, TouchEventArgs e)
        {
            HandleDecDecAction(sender as Button);
        }

        /// <summary>
        /// Maps an increase button's name to its text box with a +0.5 step; any other name does
        /// nothing.
        /// </summary>
        private static void HandleIncDecAction(FrameworkElement element)
        {
            switch (element?.Name)
            {
                case "IncStartTime":
                    DecIncButtonClick(element, "StartTimeTextBox", Interval);
                    break;
                case "IncDuration":
                    DecIncButtonClick(element, "DurationTextBox", Interval);
                    break;
                case "IncSwitchAt":
                    DecIncButtonClick(element, "SwitchAtTextBox", Interval);
                    break;
            }
        }

        /// <summary>
        /// Same mapping for the decrease buttons, with a −0.5 step.
        /// </summary>
        private static void HandleDecDecAction(FrameworkElement element)
        {
            switch (element?.Name)
            {
                case "DecStartTime":
                    DecIncButtonClick(element, "StartTimeTextBox", -Interval);
                    break;
                case "DecDuration":
                    DecIncButtonClick(element, "DurationTextBox", -Interval);
                    break;
                case "DecSwitchAt":
                    DecIncButtonClick(element, "SwitchAtTextBox", -Interval);
                    break;
            }
        }

        private static void DecIncButtonClick(FrameworkElement frameworkElement, string textType, double addValue)
        {
            CrossfadeFilterCellData o = frameworkElement?.DataContext as CrossfadeFilterCellData;
            if (o != null)
            {
                if (textType.Equals("StartTimeTextBox"))
                {
                    double startTimeValue = Convert.ToDouble(o.StartTimeText, CultureInfo.InvariantCulture) + addValue;
                    if (startTimeValue <= o.MaximumValue && startTimeValue >= o.MinimumValue)
                    {
                        o.StartTimeText = startTimeValue.ToString(CultureInfo.InvariantCulture);
                    }
                }
                else if (textType.Equals("DurationTextBox"))
                {
                    double durationValue = Convert.ToDouble(o.DurationText, CultureInfo.InvariantCulture) + addValue;
                    if (durationValue <= o.MaximumValue && durationValue >= o.MinimumValue)
                    {
                        o.DurationText = durationValue.ToString(CultureInfo.InvariantCulture);
                    }
                }
                else if (textType.Equals("SwitchAtTextBox"))
                {
                    double switchAtValue = Convert.ToDouble(o.SwitchAtText, CultureInfo.InvariantCulture) + addValue;
                    if (switchAtValue <= o.MaximumValue && switchAtValue >= o.MinimumValue)
                    {
                        o.SwitchAtText = switchAtValue.ToString(CultureInfo.InvariantCulture);
                    }
                }
            }
        }

        /// <summary>
        /// After a commit by OK, the new values stay. Otherwise the captured cell is reset and the
        /// edit cancelled, which needs the FadeTimersViewModel DataContext.
        /// </summary>
        private void Popup_OnClosed(object sender, EventArgs e)
        {
            if (_beginEditValid)
            {
                return;
            }

            Popup popup = sender as Popup;
            if (this.DataContext is FadeTimersViewModel timersViewModel && popup != null && _selectedCellData != null)
            {
                _selectedCellData.ResetValues();
                this.DataGrid.CancelEdit();
            }
        }

        /// <summary>
        /// The first PriroraButton that GetChildrenOfType yields for the popup is taken as OK, and
        /// its cell data is kept for a reset on close.
        /// </summary>
        private void Popup_OnOpened(object sender, EventArgs e)
        {
            Popup popup = sender as Popup;
            if (this.DataContext is FadeTimersViewModel timersViewModel && popup != null)
            {
                PriroraButton okButton = popup.Child.GetChildrenOfType<PriroraButton>().FirstOrDefault();
                if (okButton != null)
                {
                    _selectedCellData = okButton.DataContext as CrossfadeFilterCellData;
                }
            }

            // Each opening starts a new session that has not committed yet.
            _beginEditValid = false;
        }
    }
}
