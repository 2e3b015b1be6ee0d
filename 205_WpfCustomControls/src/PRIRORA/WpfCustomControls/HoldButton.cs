using System.Windows;
using System.Windows.Input;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// A button that tells a long press from a short one: released after being held for at least
    /// <see cref="HoldTimeMilliseconds"/> it raises <see cref="HoldReleased"/>, released sooner it raises
    /// <see cref="PressReleased"/>. The pointer leaving the button cancels the press. It follows the mouse events
    /// only (its owners raise them again for touches).
    /// </summary>
    public class HoldButton : PriroraButton
    {
        /// <summary>
        /// How long the button must be held down for a hold.
        /// </summary>
        private const int HoldTimeMilliseconds = 1000;

        public static readonly RoutedEvent HoldReleasedEvent =
            EventManager.RegisterRoutedEvent(nameof(HoldReleased), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(HoldButton));

        public static readonly RoutedEvent PressReleasedEvent =
            EventManager.RegisterRoutedEvent(nameof(PressReleased), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(HoldButton));

        /// <summary>
        /// The time stamp of the press that is in progress; null when none is.
        /// </summary>
        private int? pressTimestamp;

        public event RoutedEventHandler HoldReleased
        {
            add { AddHandler(HoldReleasedEvent, value); }
            remove { RemoveHandler(HoldReleasedEvent, value); }
        }

        public event RoutedEventHandler PressReleased
        {
            add { AddHandler(PressReleasedEvent, value); }
            remove { RemoveHandler(PressReleasedEvent, value); }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            pressTimestamp = e.Timestamp;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);

            if (pressTimestamp is int pressedAt)
            {
                pressTimestamp = null;
                var heldFor = unchecked(e.Timestamp - pressedAt);
                RaiseEvent(new RoutedEventArgs(heldFor >= HoldTimeMilliseconds ? HoldReleasedEvent : PressReleasedEvent, this));
            }
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            pressTimestamp = null;
        }
    }
}
