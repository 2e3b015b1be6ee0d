/*
 * Positions the context menu through a custom placement callback that opens it at the right edge
 * of the button.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.GUIFramework.Assigner
{
    public partial class ConnectionContextMenuButton
    {
        public ConnectionContextMenuButton()
        {
            InitializeComponent();
            ContextMenu.CustomPopupPlacementCallback = PlaceContextMenu;
        }

        CustomPopupPlacement[] PlaceContextMenu(Size maximumSize, Size maximumSubmenuSize, Point mousePoint)
        { 
            // Shifts the point right by the button's Width, e.g. a 40-wide button moves X=0 to
            // X=40; the single placement prefers the horizontal axis.
            mousePoint.X = mousePoint.X + Width;
            var placements = new[] { new CustomPopupPlacement(mousePoint, PopupPrimaryAxis.Horizontal) };
            return placements;
        }

    }
}
