/*
 * Code-behind for a user control; the constructor only loads the markup through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using JetBrains.Annotations;
using PRIRORA.ChannelView.ViewModels.Common;

namespace PRIRORA.ChannelView.Controls.Common
{
    public partial class HatchingWithIcon : UserControl
    {
        public HatchingWithIcon()
        {
            this.InitializeComponent();
        }
    }
}
