using System.Windows.Input;

namespace PRIRORA.VirtualKeyboard
{
    /// <summary>
    /// The commands the common keyboard handles besides its buttons: previous and next field, escape (close without
    /// applying) and confirm (apply and close).
    /// </summary>
    public static class KeyboardCommands
    {
        public static readonly RoutedUICommand Previous = new RoutedUICommand("Previous", nameof(Previous), typeof(KeyboardCommands));
        public static readonly RoutedUICommand Next = new RoutedUICommand("Next", nameof(Next), typeof(KeyboardCommands));
        public static readonly RoutedUICommand Escape = new RoutedUICommand("Escape", nameof(Escape), typeof(KeyboardCommands));
        public static readonly RoutedUICommand ConfirmClose = new RoutedUICommand("Confirm", nameof(ConfirmClose), typeof(KeyboardCommands));
    }
}
