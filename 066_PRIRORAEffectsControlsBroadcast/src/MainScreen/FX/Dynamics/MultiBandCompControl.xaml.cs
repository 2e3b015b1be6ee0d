/*
 * Builds a multiband compressor panel from XAML and adds one click handler that pops up the input
 * solo button's context menu.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace PRIRORA.Effects.Controls.Broadcast.MainScreen.FX.Dynamics
{
    public partial class MultiBandCompControl : UserControl
    {
        public MultiBandCompControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Placement is set before IsOpen so the menu appears to the right of InputSoloButton.
        /// </summary>
        private void SoloSourceButton_OnClick(object sender, RoutedEventArgs e)
        {
            InputSoloButton.ContextMenu.Placement = PlacementMode.Right;
            InputSoloButton.ContextMenu.IsOpen = true;
        }

    }
}
