/*
 * Shows a floating help window whose ActiveBrush follows its FilterType: blue for Store, magenta
 * for any other type. The window hides when its close button is clicked or touched. A mouse drag
 * uses the built-in DragMove. A touch drag is tracked by hand: BeginDrag, ContinueDrag and EndDrag
 * share isDragging and lastDragPoint, and dragTouchId ties them to one touch device. The window
 * also hides when the parent app's view selection changes, but only if it is visible and running
 * on a console.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using PRIRORA.ViewModel.CueAutomation;
using PRIRORA.TempestUtils;

namespace PRIRORA.AutomationMenu.Controls.Broadcast.Automation
{
    /// <summary>
    ///     Interaction logic for AutomationFilterHelpWindow.xaml
    /// </summary>
    public partial class AutomationFilterHelpWindow
    {
        /// <summary>
        /// Every change to FilterType recomputes ActiveBrush through this callback.
        /// </summary>
        public static readonly DependencyProperty FilterTypeProperty = DependencyProperty.Register("FilterType",
            typeof(AutomationStoreRecallFilterViewModelBase.FilterType), typeof(AutomationFilterHelpWindow),
            new PropertyMetadata(AutomationStoreRecallFilterViewModelBase.FilterType.Store,
                (s, e) => ((AutomationFilterHelpWindow)s).UpdateActiveBrush()));

        public static readonly DependencyProperty ActiveBrushProperty = DependencyProperty.Register("ActiveBrush",
            typeof(Brush), typeof(AutomationFilterHelpWindow), new PropertyMetadata(null));

        private bool isDragging;

        /// <summary>
        /// A value of -1 means no touch currently owns the drag.
        /// </summary>
        private int dragTouchId = -1;
        private Point lastDragPoint;

        public AutomationFilterHelpWindow()
        {
            InitializeComponent();
            // The change callback does not run for the default Store value, so without this call
            // ActiveBrush would stay null until FilterType changes.
            UpdateActiveBrush();
        }

        private void UpdateActiveBrush()
        {
            // Store shows blue; every other filter type shows magenta.
            ActiveBrush = FilterType == AutomationStoreRecallFilterViewModelBase.FilterType.Store
                ? Brushes.Blue
                : Brushes.Magenta;
        }

        public AutomationStoreRecallFilterViewModelBase.FilterType FilterType
        {
            get => (AutomationStoreRecallFilterViewModelBase.FilterType)GetValue(FilterTypeProperty);
            set => SetValue(FilterTypeProperty, value);
        }

        public Brush ActiveBrush
        {
            get => (Brush)GetValue(ActiveBrushProperty);
            private set => SetValue(ActiveBrushProperty, value);
        }

        private void m_closeButton_Click(object sender, RoutedEventArgs e)
        {
            Hide();
        }

        private void m_closeButton_TouchUp(object sender, TouchEventArgs e)
        {
            Hide();
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void BeginDrag(Point screenPoint)
        {
            isDragging = true;
            lastDragPoint = screenPoint;
        }

        private void ContinueDrag(Point screenPoint)
        {
            if (isDragging)
            {
                // The offset is measured in screen coordinates, so moving the window does not
                // shift the reference point. For example, if the last point was (100,200) and the
                // new one is (110,195), Left grows by 10 and Top shrinks by 5.
                var c = screenPoint - lastDragPoint;
                Left += c.X;
                Top += c.Y;
                lastDragPoint = screenPoint;
            }
        }

        private void EndDrag()
        {
            isDragging = false;
        }

        private void Grid_TouchDown(object sender, TouchEventArgs e)
        {
            BeginDrag(PointToScreen(e.GetTouchPoint(this).Position));
            dragTouchId = e.TouchDevice.Id;
            // Capturing the touch keeps TouchMove and TouchUp arriving when the finger leaves the
            // grid.
            e.TouchDevice.Capture((IInputElement)sender);
        }

        private void Grid_TouchUp(object sender, TouchEventArgs e)
        {
            // Only the touch that started the drag can end it, so lifting another finger does
            // nothing.
            if (dragTouchId == e.TouchDevice.Id)
            {
                EndDrag();
                dragTouchId = -1;
                e.TouchDevice.Capture(null);
            }
        }

        private void Grid_TouchMove(object sender, TouchEventArgs e)
        {
            if (e.TouchDevice.Id == dragTouchId)
            {
                ContinueDrag(PointToScreen(e.GetTouchPoint(this).Position));
            }
        }

        protected override void OnParentAppSelectedForView(bool selectionState)
        {
            // The window hides only when it is visible and running on a console. The
            // selectionState argument is not used.
            if (IsVisible && ProcessUtil.IsOnAConsole)
            {
                Hide();
            }
        }

    }
}
