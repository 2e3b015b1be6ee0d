/*
 * Code-behind for a GPIO view. Buttons open their context menus to their left, and the menu items
 * send GPO ownership commands. Mouse clicks and touch both reach the shared
 * ApplyGpoOwnershipCommand. The touch path also closes the menu. Touching or left-clicking a GPO
 * item puts its data context into WantedContentDisplay.WantedContent, and a data-context change on
 * the GPO section clears it again.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SetupMenu.Controls.Broadcast;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.DraneNo.IODevice.ViewModels.Interfaces;
using PRIRORA.TempestUtils;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.IOSetupTEngine.StageBox
{
    /// <summary>
    /// Interaction logic for StageBoxFocusGpioView.xaml
    /// </summary>
    public partial class StageBoxFocusGpioView
    {
        public StageBoxFocusGpioView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Opens the clicked button's context menu anchored to that button and placed on its left.
        /// Buttons without a context menu are ignored.
        /// </summary>
        private void ButtonWithContextMenu_OpenContext(object sender, RoutedEventArgs e)
        {
            Button target = e.OriginalSource as Button;

            if (target != null && target.ContextMenu != null)
            {
                target.ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Left;
                target.ContextMenu.PlacementTarget = target;
                target.ContextMenu.IsOpen = true;
            }

        }

        /// <summary>
        /// The command target is the data context itself when it is an IHasOwnershipGpos. Otherwise
        /// it is the Ownership of an IOwnable data context. Nothing is sent when neither applies or
        /// the sender is not a MenuItem.
        /// </summary>
        private void ApplyGpoOwnershipCommand(object sender)
        {
            MenuItem menuItem = sender as MenuItem;
            IHasOwnershipGpos target = DataContext as IHasOwnershipGpos;
            if (target == null)
            {
                IOwnable owner = DataContext as IOwnable;
                target = owner?.Ownership as IHasOwnershipGpos;
            }

            if (null != menuItem && null != target)
            {
                // CommandParameter is unboxed straight to StageBoxGpioOwnershipAction, so it must
                // hold that enum type. A value outside the three cases sends nothing.
                switch ((StageBoxGpioOwnershipAction)menuItem.CommandParameter)
                {
                    case StageBoxGpioOwnershipAction.OwnAll:
                        target.OwnAllUnownedGpos.SendPress();
                        break;
                    case StageBoxGpioOwnershipAction.TakeAll:
                        target.OwnOrTakeAllGpos.SendPress();
                        break;
                    case StageBoxGpioOwnershipAction.ReleaseAll:
                        target.ReleaseAllOwnedGpos.SendPress();
                        break;

                }
            }
        }

        private void GPO_OwnershipMenuItem_OnClick(object sender, RoutedEventArgs e)
        {
            ApplyGpoOwnershipCommand(sender);
        }

        /// <summary>
        /// Touch twin of the click handler. It is skipped when ProcessUtil.ShouldHandleTouchEvents
        /// is false, and after sending it closes the menu item's parent ContextMenu itself.
        /// </summary>
        private void GPO_OwnershipMenuItem_OnTouchUp(object sender, System.Windows.Input.TouchEventArgs e)
        {
            if (!ProcessUtil.ShouldHandleTouchEvents)
            {
                return;
            }

            ApplyGpoOwnershipCommand(sender);

            ContextMenu parentCtxMenu = (sender as MenuItem)?.Parent as ContextMenu;

            if (parentCtxMenu != null)
            {
                parentCtxMenu.IsOpen = false;
            }
        }

        /// <summary>
        /// Clears WantedContent whenever the GPO section gets a new data context, so an item picked
        /// from the old context is no longer shown.
        /// </summary>
        private void GPO_Section_OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            WantedContentDisplay.WantedContent = null;
        }

        /// <summary>
        /// Touch-down on a GPO item puts that element's DataContext into WantedContent;
        /// GPO_Item_OnMouseLeftButtonDown does the same for the mouse.
        /// </summary>
        private void Gpo_Item_OnTouchDown(object sender, TouchEventArgs e)
        {
            FrameworkElement target = sender as FrameworkElement;

            if (target != null)
            {
                WantedContentDisplay.WantedContent = target.DataContext;
            }
        }

        private void GPO_Item_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement target = sender as FrameworkElement;

            if (target != null)
            {
                WantedContentDisplay.WantedContent = target.DataContext;
            }
        }

    }
}
