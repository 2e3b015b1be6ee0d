using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// The touch menus' list box: a <see cref="ListBox"/> that the menus' styles target by type and that gives its
    /// owner the scroll viewer of its template, to scroll it by buttons or by a scroll position.
    /// </summary>
    public class PriroraListBox : ListBox
    {
        /// <summary>
        /// The scroll viewer of the template; null while the list has none (before its template is applied).
        /// </summary>
        public ScrollViewer ScrollViewer => GetScrollViewer();

        /// <summary>
        /// Finds the first scroll viewer in the list's visual tree, applying the template first; null if there is none.
        /// </summary>
        public ScrollViewer GetScrollViewer()
        {
            ApplyTemplate();
            return FindScrollViewer(this);
        }

        /// <summary>
        /// The list's items are shown in <see cref="CapturingListBoxItem"/>s, which tell their owner of a press on an
        /// item already selected.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new CapturingListBoxItem();
        }

        private static ScrollViewer FindScrollViewer(DependencyObject parent)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is ScrollViewer scrollViewer)
                {
                    return scrollViewer;
                }

                var found = FindScrollViewer(child);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }
    }
}
