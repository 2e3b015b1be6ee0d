using System.Windows;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// Tells that a control was pressed (<see cref="PressState"/> true) or released (false):
    /// <see cref="DragRangeControl.IsPressedChangedEvent"/>.
    /// </summary>
    public class PressEventArgs : RoutedEventArgs
    {
        public PressEventArgs(RoutedEvent routedEvent, object source, bool pressState)
            : base(routedEvent, source)
        {
            PressState = pressState;
        }

        public bool PressState { get; }
    }

    public delegate void PressEventHandler(object sender, PressEventArgs e);
}
