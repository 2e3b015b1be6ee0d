using System.ComponentModel;
using System.Windows;
using System.Windows.Data;

namespace PRIRORA.FrontPanel.Shared.Controls
{
    /// <summary>
    /// The front panel's About window: it shows its view model (<see cref="ViewModel.AboutWindowViewModel"/>) as its
    /// content. The setup menu's data group box (150) makes one window and shows it on every About press, so closing
    /// the window hides it and it can be shown again.
    /// </summary>
    public class AboutWindow : Window
    {
        public AboutWindow()
        {
            Title = "About";
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            SetBinding(ContentProperty, new Binding());
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            e.Cancel = true;
            Hide();
        }
    }
}
