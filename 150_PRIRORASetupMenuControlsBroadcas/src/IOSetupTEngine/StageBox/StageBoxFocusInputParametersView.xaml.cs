/*
 * Code-behind for the stage box input parameter view that reacts to three kinds of UI events. A
 * PriroraButton toggles its own Checked state on click, a button opens its context menu to its
 * left, and mic/line menu items ask the data context to change its MicLineSelect value. The click
 * and touch-up handlers of those menu items both call one shared helper, so either input path
 * leads to the same request.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.WpfCustomControls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using PRIRORA.DraneNo.IODevice.ViewModels;

namespace PRIRORA.SetupMenu.Controls.Broadcast.IOSetupTEngine.StageBox
{
    /// <summary>
    /// Interaction logic for StageBoxFocusInputParametersView.xaml
    /// </summary>
    public partial class StageBoxFocusInputParametersView : UserControl
    {
        public StageBoxFocusInputParametersView()
        {
            InitializeComponent();
        }
		
        /// <summary>
        /// Flips Checked on every click rather than leaving it to a binding; a sender that is not a
        /// PriroraButton is ignored.
        /// </summary>
        private void ShowGainButton_OnClick(object sender, RoutedEventArgs e)
        {
            var senderButton = sender as PriroraButton;
			
            if (senderButton is null)
                return;
			
            senderButton.Checked = !senderButton.Checked;
        }
		
        private void ButtonWithContextMenu_OpenContext(object sender, RoutedEventArgs e)
        {
            //Check for Context Menu
            var contextMenuButton = sender as Button;
			
            if (contextMenuButton is not null)
            {
                // Change the Context Menu Placement and PlacementTarget to make it show up in a convenient position.
                contextMenuButton.ContextMenu.Placement = PlacementMode.Left;
                // Placement and PlacementTarget are set before IsOpen so the menu opens already
                // anchored to the left of this button.
                contextMenuButton.ContextMenu.PlacementTarget = contextMenuButton;
                contextMenuButton.ContextMenu.IsOpen = true;
            }
        }

        private void RequestMicLineSelect(object sender)
        {
            // All three checks must pass: a MenuItem sender, a data context implementing
            // IHasMicLineSwitch, and a CommandParameter that is an AnalogueInputMode; otherwise
            // nothing happens.
            if (sender is MenuItem menuItem && DataContext is IHasMicLineSwitch vm && menuItem.CommandParameter is AnalogueInputMode paramEnum)
            {
                var valueName = paramEnum.ToString();
                // The enum member name is used as the value name; a request is sent only when that
                // name is valid and differs from the current ValueName, so picking the active mode
                // again sends nothing.
                if (vm.MicLineSelect.ValidValueNames.Contains(valueName) && !valueName.Equals(vm.MicLineSelect.ValueName))
                {
                    vm.MicLineSelect.RequestSetValue(valueName);
                }
            }
        }

        private void MicLineSelectMenuItem_OnClick(object sender, RoutedEventArgs e)
        {
            RequestMicLineSelect(sender);
        }

        /// <summary>
        /// Touch-up goes through the same helper as click, so the rules above hold for both.
        /// </summary>
        private void MicLineSelectMenuItem_OnTouchUp(object sender, TouchEventArgs e)
        {
            RequestMicLineSelect(sender);
        }
    }
}
