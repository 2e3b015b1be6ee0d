/*
 * Code-behind for a tile picker in which a toggle button opens a context menu of tiles to its
 * right. Choosing a tile by click or by touch passes the tile's integer to the
 * LayersStructureViewModel and closes the menu. Closing the menu by any route resets the button,
 * so its checked state and the menu's open state stay in step.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PRIRORA.GUIFramework.Assigner;
using PRIRORA.ViewModel.LayerManager;
using PRIRORA.TempestUtils;
using PRIRORA.ViewModel;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.LayerManager
{
    public partial class LayersStructureControl
    {
        public LayersStructureControl()
        {
            InitializeComponent();
        }

        private void AvailableTilesButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Flips the toggle only; the menu itself is opened or closed by the checked-change
            // handler.
            availableTilesButton.Checked = !availableTilesButton.Checked;
        }

        private void AvailableTilesButton_OnCheckedChanged(object sender, RoutedEventArgs e)
        {
            if(availableTilesButton.Checked)
            {
                availableTilesButton.ContextMenu.PlacementTarget = availableTilesButton;
                availableTilesButton.ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Right;
                availableTilesButton.ContextMenu.IsOpen = true;
            }
            else
            {
                availableTilesButton.ContextMenu.IsOpen = false;
            }
        }

        /// <summary>
        /// Resets the toggle when the menu closes by any route, such as a tile choice or a click
        /// outside.
        /// </summary>
        private void ContextMenu_OnClosed(object sender, RoutedEventArgs e)
        {
            availableTilesButton.Checked = false;
        }

        private void Tile_OnClick(object sender, RoutedEventArgs e)
        {
            SelectTile(sender as MenuItem);
        }

        private void Tile_OnTouchUp(object sender, TouchEventArgs e)
        {
            // Touch-up is ignored unless ProcessUtil allows touch handling, and the click handler
            // then makes the selection.
            if(!ProcessUtil.ShouldHandleTouchEvents)
            {
                return;
            }

            SelectTile(sender as MenuItem);
        }

        private void SelectTile(MenuItem menuItem)
        {
            LayersStructureViewModel layersStructureViewModel = this.DataContext as LayersStructureViewModel;
            
            if(layersStructureViewModel == null)
            {
                return;
            }

            // The menu item's DataContext is a pair whose first item is the tile number sent to
            // the view model. The direct cast means this null check covers only an unset
            // DataContext.
            Tuple<int, string> tuple = (Tuple<int, string>)menuItem.DataContext;

            if(tuple == null)
            {
                return;
            }

            layersStructureViewModel.RequestSetCurrentTile(tuple.Item1);

            // Closing the menu raises its Closed event, which unchecks the toggle button.
            availableTilesButton.ContextMenu.IsOpen = false;
        }
    }
}
