/*
 * WPF user control code-behind; constructing it builds the XAML-declared content through
 * InitializeComponent.
 */
using System.Windows.Controls;
namespace PRIRORA.ChannelView.Controls.Broadcast.SideBar {
  public partial class UpperContextButtonsPanel : UserControl {
    public UpperContextButtonsPanel() {
      InitializeComponent();
    }
  }
}
