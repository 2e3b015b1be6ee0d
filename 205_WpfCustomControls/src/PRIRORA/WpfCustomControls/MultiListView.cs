using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using PRIRORA.DisplayUtils;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// A view of several lists, one level each (as the routing menus' domain lists). Each list marked with
    /// <see cref="ListIndexProperty"/> reports its selection changes, with that index, to the view's DataContext when it
    /// is an <see cref="IMultiListSelector"/>; lists left unmarked are not reported.
    /// </summary>
    public class MultiListView : UserControl
    {
        public static readonly DependencyProperty ListIndexProperty =
            DependencyProperty.RegisterAttached("ListIndex", typeof(int), typeof(MultiListView), new PropertyMetadata(-1));

        public static int GetListIndex(DependencyObject list)
        {
            return (int)list.GetValue(ListIndexProperty);
        }

        public static void SetListIndex(DependencyObject list, int value)
        {
            list.SetValue(ListIndexProperty, value);
        }

        public MultiListView()
        {
            AddHandler(Selector.SelectionChangedEvent, new SelectionChangedEventHandler(OnListSelectionChanged));
        }

        private void OnListSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var list = e.OriginalSource as DependencyObject;
            var index = list == null ? -1 : GetListIndex(list);
            if (index < 0)
            {
                return;
            }

            (DataContext as IMultiListSelector)?.RefreshSelections(index, e.AddedItems, e.RemovedItems);
        }
    }
}
