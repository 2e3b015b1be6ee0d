using System.Windows;

namespace PRIRORA.AssignerLib
{
    /// <summary>
    /// An element of a page that holds the routing source its routable controls are assigned from (the setup menu's
    /// physical devices page, 150, binds its view model's routing source to <see cref="SlotWiringDocument"/>). It draws
    /// nothing.
    /// </summary>
    public class RoutableControlAssignable : FrameworkElement
    {
        public static readonly DependencyProperty SlotWiringDocumentProperty =
            DependencyProperty.Register(nameof(SlotWiringDocument), typeof(object), typeof(RoutableControlAssignable),
                new FrameworkPropertyMetadata(null));

        public object SlotWiringDocument
        {
            get { return GetValue(SlotWiringDocumentProperty); }
            set { SetValue(SlotWiringDocumentProperty, value); }
        }
    }
}
