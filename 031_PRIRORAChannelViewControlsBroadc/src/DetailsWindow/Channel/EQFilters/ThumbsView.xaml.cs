/*
 * A DragPanel subclass whose code-behind only loads its XAML-defined content in the constructor.
 */
using System.Windows.Controls;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.ChannelView.Controls.Broadcast.DetailsWindow.Channel.EQFilters
{
    public partial class ThumbsView : DragPanel
    {
        #region Constructor:
        public ThumbsView()
        {
            InitializeComponent();
        }
        #endregion
    }
}
