using System;
using System.Windows;
using System.Windows.Input;

namespace PRIRORA.SetupMenu.Controls.Broadcast.Utils
{
    /// <summary>
    /// A command written in markup that hands on to the command bound to its <see cref="Command"/> (the physical
    /// devices page's menu items bind their view model's reboot and diagnostics commands through one): it can execute
    /// when that command can, executes it with the parameter it is given, and tells of that command's changes.
    /// </summary>
    public class RelayCommand : Freezable, ICommand
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register(nameof(Command), typeof(ICommand), typeof(RelayCommand),
                new PropertyMetadata(null, OnCommandChanged));

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return Command?.CanExecute(parameter) ?? false;
        }

        public void Execute(object parameter)
        {
            ICommand command = Command;
            if (command != null && command.CanExecute(parameter))
            {
                command.Execute(parameter);
            }
        }

        protected override Freezable CreateInstanceCore()
        {
            return new RelayCommand();
        }

        private static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var relay = (RelayCommand)d;
            if (e.OldValue is ICommand oldCommand)
            {
                oldCommand.CanExecuteChanged -= relay.OnInnerCanExecuteChanged;
            }

            if (e.NewValue is ICommand newCommand)
            {
                newCommand.CanExecuteChanged += relay.OnInnerCanExecuteChanged;
            }

            relay.OnInnerCanExecuteChanged(relay, EventArgs.Empty);
        }

        private void OnInnerCanExecuteChanged(object sender, EventArgs e)
        {
            CanExecuteChanged?.Invoke(this, e);
        }
    }
}
