/*
 * Code-behind for a GroupBox that mirrors typed password text into a PasswordBox and runs a domain
 * picker. Clicking DomainButton flips its Checked flag, and that flag opens or closes the button's
 * context menu. Picking a menu item by click, or by touch when touch handling is enabled, sends
 * the item's string DataContext to the DanteDomainsViewModel and closes the menu.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using PRIRORA.SetupMenu.ViewModels.Broadcast.Options;
using PRIRORA.TempestUtils;
using PRIRORA.ViewModel;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.Options
{
    /// <summary>
    /// Interaction logic for DanteDomainsGroupBoxView.xaml
    /// </summary>
    public partial class DanteDomainsGroupBoxView : GroupBox
    {
        public DanteDomainsGroupBoxView()
        {
            InitializeComponent();
        }

        private void UserPassword_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            var txtInput = e.OriginalSource as TextBox;
            // Copies the plain text of the box that raised the event into PasswordBox on every
            // edit, keeping the two in step.
            this.PasswordBox.Password = txtInput.Text;
        }

        private void DomainButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Only flips Checked; the menu itself is shown or hidden by the Checked-changed
            // handler.
            DomainButton.Checked = !DomainButton.Checked;
        }

        private void DomainButton_OnCheckedChanged(object sender, RoutedEventArgs e)
        {
            if (DomainButton.Checked)
            {
                // The menu is anchored to the button and opens on its right each time Checked
                // becomes true.
                DomainButton.ContextMenu.PlacementTarget = DomainButton;
                DomainButton.ContextMenu.Placement = PlacementMode.Right;
                DomainButton.ContextMenu.IsOpen = true;
            }
            else
            {
                DomainButton.ContextMenu.IsOpen = false;
            }
        }

        private void DomainButtonContextMenu_OnClosed(object sender, RoutedEventArgs e)
        {
            // Clearing Checked after the menu closes means the next click sets it true again and
            // reopens the menu.
            DomainButton.Checked = false;
        }

        private void DomainButtonContextMenu_OnClick(object sender, RoutedEventArgs e)
        {
            CopyActivity(sender as MenuItem);
        }

        private void DomainButtonContextMenu_OnTouchUp(object sender, TouchEventArgs e)
        {
            if(!ProcessUtil.ShouldHandleTouchEvents) return;
            
            CopyActivity(sender as MenuItem);
        }

        private void CopyActivity(MenuItem menuItem)
        {
            // A missing menu item, view model or DataContext ends the call quietly and leaves the
            // menu open.
            if (menuItem == null) return;
            
            var broadcastDanteDomainsViewModel = DataContext as DanteDomainsViewModel;
            if (broadcastDanteDomainsViewModel == null) return;
            
            var dataContext = (string)menuItem.DataContext;
            if (dataContext == null) return;
            
            broadcastDanteDomainsViewModel.RequestSetSelectedDomain(dataContext);
            DomainButton.ContextMenu.IsOpen = false;
        }
    }
}
