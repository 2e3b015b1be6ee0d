/*
 * Code-behind for a user control whose layout is defined in XAML and loaded by the constructor.
 */
using System.Windows;
using System.Windows.Controls;
using ChannelView.Controls.Common;
using JetBrains.Annotations;
using PRIRORA.ChannelView.ViewModels.Common;

namespace PRIRORA.ChannelView.Controls.Common
{
    public partial class LayerBankButton : UserControl
    {
        public LayerBankButton()
        {
            this.InitializeComponent();
        }
    }
}
