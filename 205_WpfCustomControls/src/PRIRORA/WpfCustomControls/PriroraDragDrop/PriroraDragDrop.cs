using System.Collections.Generic;
using System.Windows;

namespace PRIRORA.WpfCustomControls.PriroraDragDrop
{
    /// <summary>
    /// The touch menus' drag and drop between elements, through attached properties.
    /// </summary>
    public static class PriroraDragDrop
    {
        /// <summary>
        /// True on an element while a drag from it is in progress; a view that scrolls by touch reads it to let
        /// the drag have the touch moves. False when no drag runs.
        /// </summary>
        public static readonly DependencyProperty IsDragOccurringProperty =
            DependencyProperty.RegisterAttached("IsDragOccurring", typeof(bool), typeof(PriroraDragDrop), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// The drag drop group an element drags from or drops into (150's layer manager compares a tile's group with
        /// the one it is dropped on); null when it is in none.
        /// </summary>
        public static readonly DependencyProperty DragDropGroupProperty =
            DependencyProperty.RegisterAttached("DragDropGroup", typeof(DragDropGroup), typeof(PriroraDragDrop), new FrameworkPropertyMetadata(null, OnDragDropGroupChanged));

        public static DragDropGroup GetDragDropGroup(DependencyObject element)
        {
            return (DragDropGroup)element.GetValue(DragDropGroupProperty);
        }

        public static void SetDragDropGroup(DependencyObject element, DragDropGroup value)
        {
            element.SetValue(DragDropGroupProperty, value);
        }

        /// <summary>An element given a group joins it (and leaves the group it had).</summary>
        private static void OnDragDropGroupChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = d as FrameworkElement;
            if (element == null)
            {
                return;
            }

            (e.OldValue as DragDropGroup)?.RemoveElement(element);
            (e.NewValue as DragDropGroup)?.AddElement(element);
        }

        /// <summary>
        /// Raised (bubbling) on the element dragged when its drag ends without a drop (031's processing order view puts
        /// a processing element dragged off its location back in the processing order).
        /// </summary>
        public static readonly RoutedEvent DropAbortedEvent =
            EventManager.RegisterRoutedEvent("DropAborted", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PriroraDragDrop));

        public static void AddDropAbortedHandler(DependencyObject element, RoutedEventHandler handler)
        {
            (element as UIElement)?.AddHandler(DropAbortedEvent, handler);
        }

        public static void RemoveDropAbortedHandler(DependencyObject element, RoutedEventHandler handler)
        {
            (element as UIElement)?.RemoveHandler(DropAbortedEvent, handler);
        }

        /// <summary>
        /// The elements a drag from an element carries (several paths dragged at once in 150's layer manager).
        /// </summary>
        public static readonly DependencyProperty ElementsToDragListProperty =
            DependencyProperty.RegisterAttached("ElementsToDragList", typeof(List<FrameworkElement>), typeof(PriroraDragDrop), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// The elements set to be dragged from the element; when none are set, the element alone.
        /// </summary>
        public static List<FrameworkElement> GetElementsToDragList(DependencyObject element)
        {
            var elements = (List<FrameworkElement>)element.GetValue(ElementsToDragListProperty);
            if (elements != null)
            {
                return elements;
            }

            var frameworkElement = element as FrameworkElement;
            return frameworkElement != null ? new List<FrameworkElement> { frameworkElement } : new List<FrameworkElement>();
        }

        public static void SetElementsToDragList(DependencyObject element, List<FrameworkElement> value)
        {
            element.SetValue(ElementsToDragListProperty, value);
        }
    }
}
