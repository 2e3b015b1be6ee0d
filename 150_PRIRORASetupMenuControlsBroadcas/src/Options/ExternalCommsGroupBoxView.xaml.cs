/*
 * Code-behind that turns SNMP controls into view model commands: export the MIB file, switch SNMP
 * on or off, and send the username as it is typed. Privacy and authentication entries are copied
 * into matching PasswordBoxes.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRORA.SetupMenu.ViewModels.Broadcast.Options;

// ReSharper disable CheckNamespace
namespace PRIRORA.SetupMenu.Controls.Broadcast.Options
{
    public partial class ExternalCommsGroupBoxView
    {
        public ExternalCommsGroupBoxView()
        {
            InitializeComponent();
        }

        private void ExternalCommsSnmpExportMibButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Each handler takes the ExternalCommsViewModel from DataContext and does nothing when
            // it is missing.
            var externalCommsViewModel = DataContext as ExternalCommsViewModel;
            if (externalCommsViewModel == null) return;
            externalCommsViewModel.ExportMibFile.SendPress();
        }

        private void ExternalCommsSnmpEnableButton_OnClick(object sender, RoutedEventArgs e)
        {
            var externalCommsViewModel = DataContext as ExternalCommsViewModel;
            if (externalCommsViewModel == null) return;

            // Works as a toggle: a true LED state sends Off, while a false or unknown state sends
            // On.
            if (externalCommsViewModel.SnmpEnabled.BoolLedState == true)
                externalCommsViewModel.SnmpEnabled.SendOff();
            else
                externalCommsViewModel.SnmpEnabled.SendOn();
        }

        private void ExternalCommsSnmpDisableButton_OnClick(object sender, RoutedEventArgs e)
        {
            var externalCommsViewModel = DataContext as ExternalCommsViewModel;
            if (externalCommsViewModel == null) return;
            // Sends a press only while SNMP is reported as enabled; nothing is sent when it is off
            // or unknown.
            if (externalCommsViewModel.SnmpEnabled.BoolLedState == true)
                externalCommsViewModel.SnmpEnabled.SendPress();
        }

        private void Username_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            var externalCommsViewModel = DataContext as ExternalCommsViewModel;

            // Every keystroke sends the whole current username to the view model.
            externalCommsViewModel?.SnmpUsername.Send(SnmpUsernameBox.Text);
        }

        private void Privacy_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Privacy and authentication text only go into their PasswordBoxes; neither is sent to
            // the view model here.
            SnmpPrivacyPasswordBox.Password = SnmpPrivacyBox.Text;
        }

        private void Authentication_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            SnmpAuthenticationPasswordBox.Password = SnmpAuthenticationBox.Text;
        }
    }
}
