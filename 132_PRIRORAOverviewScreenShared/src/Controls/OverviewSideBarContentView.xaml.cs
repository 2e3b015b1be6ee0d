/*
 * Code-behind for the side bar, with three click handlers that turn a paging button press into a
 * request on the Root data context. Each handler reads the clicked button's own DataContext as a
 * Tuple<int, string> and passes Item1 to RequestSetValue on InputPaging, OutputPaging or
 * TilePaging. If the control's DataContext is not a Root, or the button's is not such a tuple,
 * nothing is requested and an error is traced.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using PRIRORA.OverviewScreen.Shared.Data;
using PRIRORA.Severity;

namespace PRIRORA.OverviewScreen.Shared.Controls
{
    /// <summary>
    /// Interaction logic for OverviewSideBarContentView.xaml
    /// </summary>
    public partial class OverviewSideBarContentView : UserControl
    {
        public OverviewSideBarContentView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Static, so all instances share one source; it reports only the null cases below.
        /// </summary>
        static readonly SeverityTraceSource s_trace = new SeverityTraceSource("OverviewSideBarContentView", SourceLevels.Information);

        private void InputPagingButton_OnClick(object sender, RoutedEventArgs e)
        {
            var root = DataContext as Root;
            var senderAsFrameworkElement = sender as FrameworkElement;
            // The button's DataContext is the item it was generated for; for example, a button
            // bound to (3, label) yields tag.Item1 = 3.
            var tag = senderAsFrameworkElement?.DataContext as Tuple<int, string>;

            if (root != null && tag != null)
            {
                // Only Item1 is used; Item2 plays no part in the request.
                root.InputPaging.RequestSetValue(tag.Item1);
            }
            else
            {
                // The failure is logged rather than thrown, so the click simply has no effect.
                s_trace.TraceEvent(TraceEventType.Error, 0, "InputPagingButton_OnClick: Data context or element context was null.");
            }
        }

        private void OutputPagingButton_OnClick(object sender, RoutedEventArgs e)
        {
            var root = DataContext as Root;
            var senderAsFrameworkElement = sender as FrameworkElement;
            var tag = senderAsFrameworkElement?.DataContext as Tuple<int, string>;
            
            if (root != null && tag != null)
            {
                // Same flow as the input handler, but it targets OutputPaging.
                root.OutputPaging.RequestSetValue(tag.Item1);
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "OutputPagingButton_OnClick: Data context or element context was null.");
            }
        }

        private void TilePagingButton_OnClick(object sender, RoutedEventArgs e)
        {
            var root = DataContext as Root;
            var senderAsFrameworkElement = sender as FrameworkElement;
            var tag = senderAsFrameworkElement?.DataContext as Tuple<int, string>;

            if (root != null && tag != null)
            {
                // Same flow again, but it targets TilePaging.
                root.TilePaging.RequestSetValue(tag.Item1);
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "TilePagingButton_OnClick: Data context or element context was null.");
            }
        }
    }
}
