/*
 * Base user control for keyboards: it registers a bubbling InputAccepted routed event that
 * subclasses raise through RaiseInputAcceptedEvent, and it exposes every KeyboardButtonBase in its
 * visual tree.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.VirtualKeyboard
{
    public class KeyboardBase : UserControl
    {
        public static readonly RoutedEvent InputAcceptedEvent = EventManager.RegisterRoutedEvent("InputAccepted", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(KeyboardBase));
        public event RoutedEventHandler InputAccepted
        {
            add { AddHandler(InputAcceptedEvent, value); }
            remove { RemoveHandler(InputAcceptedEvent, value); }
        }

        internal IEnumerable<KeyboardButtonBase> Buttons
        {
            // Each enumeration walks the visual tree again, so it reflects the buttons present at
            // that moment.
            get { return this.GetVisualChildren<KeyboardButtonBase>(); }
        }

        protected void RaiseInputAcceptedEvent()
        {
            // Source is set to this control so handlers higher in the tree see the keyboard as the
            // origin.
            RaiseEvent(new RoutedEventArgs(InputAcceptedEvent) { Source = this });
        }
    }
}
