/*
 * Code-behind for a side-bar panel whose Store As click opens the on-screen keyboard for entering
 * a name when storing a mix.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRORA.ChannelView.ViewModels.Broadcast.ChannelStrips.DynamicAutomation;
using PRIRORA.VirtualKeyboard;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.ChannelView.Controls.Broadcast.SideBar
{
    public partial class DynamicAutomationPanel : UserControl
    {
        public DynamicAutomationPanel()
        {
            InitializeComponent();
        }

        private void StoreAs_OnClick(object sender, RoutedEventArgs e)
        {
            string keyboardTitle = "";
            string inName = "";

            // The title is set only when the panel is bound to the dynamic automation view model;
            // any other DataContext opens the keyboard with an empty title and empty starting
            // text.
            if (DataContext is DynamicAutomationPanelViewModel)
            {
                keyboardTitle = "Store Mix as";
                inName = "";
            }

            KeyboardWindow.ShowKeyboard(KeyboardTextbox, inName, KeyboardWindow.VirtualKeyboardPositioningMode.AnchoredMiddleRight, keyboardTitle, false);
        }
    }
}
