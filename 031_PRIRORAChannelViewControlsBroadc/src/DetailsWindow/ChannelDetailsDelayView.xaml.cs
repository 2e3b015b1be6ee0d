/*
 * WPF user control code-behind whose constructor loads its XAML layout via InitializeComponent.
 */
using System.Windows.Controls;
namespace PRIRORA.ChannelView.Controls.Broadcast.DetailsWindow {
  public partial class ChannelDetailsDelayView : UserControl {
    public ChannelDetailsDelayView() {
      InitializeComponent();
    }
  }
}
