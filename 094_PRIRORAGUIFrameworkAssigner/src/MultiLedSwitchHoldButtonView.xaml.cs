/*
 * Code-behind for a hold button whose context menu lists several LED switches. A short press
 * either closes an open menu or, when the button's switch view model has valid input, runs its
 * press command. A hold release opens the menu to the button's left. Both handlers require the
 * button to already have a ContextMenu and throw if it does not.
 */
using System;
using System.Windows;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.GUIFramework.Assigner
{
    [StyleTypedProperty(StyleTargetType = typeof(TouchContextMenu), Property = "ContextMenuStyle")]
    public partial class MultiLedSwitchHoldButtonView : HoldButtonView
    {
        #region DependencyProperties

        #region AlwaysEnabledForInput

        public static readonly DependencyProperty AlwaysEnabledForInputProperty = DependencyProperty.Register("AlwaysEnabledForInput", typeof(bool), typeof(HoldButtonView), new PropertyMetadata(false));

        public bool AlwaysEnabledForInput
        {
            get { return (bool) GetValue(AlwaysEnabledForInputProperty); }
            set { SetValue(AlwaysEnabledForInputProperty, value); }
        }

        #endregion //AlwaysEnabledForInput

        #region MultiSwitchViewModel

        /// <summary>
        /// Holds the same kind of IHasLedSwitchViewModels provider that
        /// MultiSwitchContextMenuService uses to fill its menu.
        /// </summary>
        public static readonly DependencyProperty MultiSwitchViewModelProperty = DependencyProperty.Register("MultiSwitchViewModel", typeof(IHasLedSwitchViewModels), typeof(MultiLedSwitchHoldButtonView), new PropertyMetadata(null));

        public IHasLedSwitchViewModels MultiSwitchViewModel
        {
            get { return (IHasLedSwitchViewModels) GetValue(MultiSwitchViewModelProperty); }
            set { SetValue(MultiSwitchViewModelProperty, value); }
        }

        #endregion //MultiSwitchViewModel

        #endregion //DependencyProperties
        
        public MultiLedSwitchHoldButtonView()
        {
            this.InitializeComponent();
        }

        private void Button_PressReleased(object sender, RoutedEventArgs e)
        {
            var button = (HoldButton)sender;
            if (button.ContextMenu == null)
            {
                throw new NullReferenceException("HoldButton ContextMenu was null");
            }

            // A short press while the menu is open only dismisses it, so tapping again closes the
            // list without also firing the switch.
            if (button.ContextMenu.IsOpen)
            {
                button.ContextMenu.IsOpen = false;
                return;
            }

            // Runs only when the data context is a LedSwitchAssignerControlViewModel whose input
            // is Valid; with any other data context or validity, the release does nothing.
            if (button.DataContext is LedSwitchAssignerControlViewModel viewModel && viewModel.InputValid == NetworkTypes.InputValidity.Valid)
            {
                // make it Meta consistent that a PressReleased also invokes the Action Command
                viewModel.ActualPressCommand.Execute(null);
            }
        }

        private void Button_HoldReleased(object sender, RoutedEventArgs e)
        {
            var button = (HoldButton) sender;
            if (button.ContextMenu == null)
            {
                throw new NullReferenceException("HoldButton ContextMenu was null");
            }

            // Placement is set as a local value on every hold, so the menu opens to the left even
            // if a style sets another placement.
            button.ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Left;
            button.ContextMenu.IsOpen = true;
        }
    }
}
