/*
 * A hold button for an LED-switch display view model whose context menu opens only on a long hold,
 * placed to the left. A short press closes the menu if it is open and otherwise does nothing; the
 * enum-selection hold button runs a command in that case instead. Both handlers assume the sender
 * is a HoldButton with a ContextMenu.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.GUIFramework.Assigner
{
    [StyleTypedProperty(StyleTargetType = typeof(TouchContextMenu), Property = "ContextMenuStyle")]
    public partial class MultiLedSwitchLedDisplayHoldButtonView : HoldButtonView
    {
        public static readonly DependencyProperty MultiSwitchLedDisplayViewModelProperty = DependencyProperty.Register("MultiSwitchLedDisplayViewModel", typeof(IHasLedSwitchViewModels), typeof(MultiLedSwitchLedDisplayHoldButtonView), new PropertyMetadata(null));
        public IHasLedSwitchViewModels MultiSwitchLedDisplayViewModel
        {
            get
            {
                return (IHasLedSwitchViewModels)GetValue(MultiSwitchLedDisplayViewModelProperty);
            }
            set
            {
                SetValue(MultiSwitchLedDisplayViewModelProperty, value);
            }
        }

        public MultiLedSwitchLedDisplayHoldButtonView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The direct cast throws InvalidCastException if the sender is not a HoldButton.
        /// </summary>
        void Button_PressReleased(object sender, RoutedEventArgs e)
        {
            HoldButton button = (HoldButton)sender;

            if (button.ContextMenu.IsOpen)
            {
                button.ContextMenu.IsOpen = false;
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
