using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// Walks an element's visual tree: 014's FadeTimersView finds the OK button in its cell editor pop-up, 132's
    /// OverviewBankView finds its strips in its list box.
    /// </summary>
    public static class VisualTreeExtensions
    {
        /// <summary>
        /// Every visual descendant of <paramref name="element"/> that is a <typeparamref name="T"/>, depth first in
        /// child order; only realized elements are in the visual tree, so items not yet generated are not returned.
        /// </summary>
        public static IEnumerable<T> GetChildrenOfType<T>(this DependencyObject element) where T : DependencyObject
        {
            int count = VisualTreeHelper.GetChildrenCount(element);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(element, i);
                if (child is T match)
                {
                    yield return match;
                }

                foreach (T descendant in child.GetChildrenOfType<T>())
                {
                    yield return descendant;
                }
            }
        }
    }
}
