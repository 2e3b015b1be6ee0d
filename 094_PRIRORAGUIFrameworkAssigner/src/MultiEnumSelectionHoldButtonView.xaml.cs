/*
 * A hold button with two release paths. A long hold opens its context menu to the left. A short
 * press either closes the menu if it is open or, when it is closed, runs the press command of a
 * LedSwitchAssignerControlViewModel found in the button's DataContext. The enum-selection view
 * model is kept as a dependency property for binding.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.GUIFramework.Assigner
{
    [StyleTypedProperty(StyleTargetType = typeof(TouchContextMenu), Property = "ContextMenuStyle")]
    public partial class MultiEnumSelectionHoldButtonView : HoldButtonView
    {
        public static readonly DependencyProperty MultiEnumSelectionViewModelProperty = DependencyProperty.Register("MultiEnumSelectionViewModel", typeof(IHasEnumSelectionViewModels), typeof(MultiEnumSelectionHoldButtonView), new PropertyMetadata(null));
        public IHasEnumSelectionViewModels MultiEnumSelectionViewModel
        {
            get
            {
                return (IHasEnumSelectionViewModels)GetValue(MultiEnumSelectionViewModelProperty);
            }
            set
            {
                SetValue(MultiEnumSelectionViewModelProperty, value);
            }
        }

        public MultiEnumSelectionHoldButtonView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Closing an open menu consumes the press, so a tap that dismisses the menu does not also
        /// run the command. A DataContext of any other type runs nothing.
        /// </summary>
        void Button_PressReleased(object sender, RoutedEventArgs e)
        {
            HoldButton button = (HoldButton)sender;

            if (button.ContextMenu.IsOpen)
            {
                button.ContextMenu.IsOpen = false;
                return;
            }

            LedSwitchAssignerControlViewModel vm = button.DataContext as LedSwitchAssignerControlViewModel;
            if (vm != null)
            {
                vm.ActualPressCommand.Execute(null);
            }
        }

        void Button_HoldReleased(object sender, RoutedEventArgs e)
        {
            var button = (sender as HoldButton);
            button.ContextMenu.Placement = PlacementMode.Left;
            button.ContextMenu.IsOpen = true;
        }
    }
}
