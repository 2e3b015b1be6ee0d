/*
 * Context menu code-behind that turns a chosen menu item into a value request on the bound bank
 * selector model.
 */
using System.Windows;
using System.Windows.Controls;
using JetBrains.Annotations;
using PRIRORA.ChannelView.ViewModels.Common;
using PRIRORA.UtilsLib;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.ChannelView.Controls.Common
{
    public partial class TileListContextMenu
    {
        public TileListContextMenu()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Reads the item's Tag as an int and asks BankSelectorCurrentTile to take that value; if
        /// the data context is not a BankSelectorViewModel, nothing happens.
        /// </summary>
        protected override void SelectValueFromMenuItem(MenuItem menuItem)
        {
            (DataContext as BankSelectorViewModel)?.BankSelectorCurrentTile.RequestSetValue((int)menuItem.Tag);
        }
    }
}
