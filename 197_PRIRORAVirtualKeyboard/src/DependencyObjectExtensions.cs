/*
 * Walks the visual tree below a WPF element depth first and lazily yields each descendant of type
 * T, each one before its own descendants; the element passed in is never yielded.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace PRIRORA.VirtualKeyboard
{
    public static class DependencyObjectExtensions
    {
        public static IEnumerable<T> GetVisualChildren<T>(this DependencyObject depObj)
            where T : DependencyObject
        {
            int childrenCount = VisualTreeHelper.GetChildrenCount(depObj);
            for (int i = 0; i < childrenCount; i++)
            {
                var obj = VisualTreeHelper.GetChild(depObj, i);

                if (obj is T dependencyObject)
                {
                    yield return dependencyObject;
                }

                // Recurses into every child, matched or not, so T elements nested inside other
                // containers are still found.
                foreach (var childOfChild in obj.GetVisualChildren<T>())
                {
                    yield return childOfChild;
                }
            }
        }
    }
}
