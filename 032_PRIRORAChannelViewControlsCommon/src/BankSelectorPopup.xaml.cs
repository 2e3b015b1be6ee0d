/*
 * Code-behind for a user control whose content is defined in its XAML; the constructor only builds
 * that markup through InitializeComponent.
 */
using System.Windows.Controls;
using ChannelView.Controls.Common;
using JetBrains.Annotations;
using PRIRORA.ChannelView.ViewModels.Common;
using PRIRORA.UtilsLib;
using PRIRORA.ViewModel;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.ChannelView.Controls.Common
{
    public partial class BankSelectorPopup : UserControl
    {
        public BankSelectorPopup()
        {
            this.InitializeComponent();
        }
    }
}
