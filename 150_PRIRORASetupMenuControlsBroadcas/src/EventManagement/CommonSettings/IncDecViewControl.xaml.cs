using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PRIRORA.SetupMenu.Controls.Broadcast.EventManagement.CommonSettings
{
    /// <summary>
    /// Steps one value of the MIDI settings (an IncDecPropertyViewModel in DataContext) down or up by its decrement
    /// and increment commands, and tells its owner after each step through <see cref="ValueChanged"/>, so the owner
    /// sends the changed settings (MidiEventSettingsView's IncDecViewControl_OnValueChanged).
    /// </summary>
    public partial class IncDecViewControl : UserControl
    {
        public IncDecViewControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Raised after a step button has run its command.
        /// </summary>
        public event EventHandler ValueChanged;

        private void StepButton_OnClick(object sender, RoutedEventArgs e)
        {
            var command = (sender as FrameworkElement)?.Tag as ICommand;
            if (command == null || !command.CanExecute(null))
            {
                return;
            }

            command.Execute(null);
            ValueChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
