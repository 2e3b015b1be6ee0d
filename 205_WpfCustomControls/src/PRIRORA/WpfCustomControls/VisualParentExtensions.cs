using System.Windows;
using System.Windows.Media;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// Walks up an element's visual tree: the setup menu's views (150) find the list a device view lies in, the
    /// content presenter a data template made, the context menu a menu item is in.
    /// </summary>
    public static class VisualParentExtensions
    {
        /// <summary>
        /// The nearest visual ancestor of <paramref name="element"/> that is a <typeparamref name="T"/>, looking at most
        /// <paramref name="maxLevels"/> levels up; null if there is none within them. An element outside a visual
        /// tree (a menu item in a closed context menu) is walked up its logical parents.
        /// </summary>
        public static T FindVisualParent<T>(this DependencyObject element, int maxLevels = int.MaxValue) where T : DependencyObject
        {
            DependencyObject current = element;
            for (int level = 0; level < maxLevels && current != null; level++)
            {
                current = current is Visual ? VisualTreeHelper.GetParent(current) ?? LogicalTreeHelper.GetParent(current)
                                            : LogicalTreeHelper.GetParent(current);
                if (current is T match)
                {
                    return match;
                }
            }

            return null;
        }
    }
}
