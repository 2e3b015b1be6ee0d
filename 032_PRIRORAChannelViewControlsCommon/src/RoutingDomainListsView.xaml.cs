/*
 * Code-behind whose base type and content come from XAML; the constructor only loads that markup.
 */
using System.Windows;
using System.Windows.Controls;
using JetBrains.Annotations;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.ChannelView.Controls.Common
{
    public partial class RoutingDomainListsView
    {
        public RoutingDomainListsView()
        {
            this.InitializeComponent();
        }
    }
}
