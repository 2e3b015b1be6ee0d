using System.Windows.Controls;

namespace PRIRORA.ChannelView.Controls.Broadcast.ChannelStrips
{
  /// <summary>
  /// Interaction logic for ProtectRouteView.xaml
  /// </summary>
  public partial class ProtectRouteView : UserControl
  {
    /// <summary>
    /// The protect route view only loads its XAML layout here.
    /// </summary>
    public ProtectRouteView()
    {
      InitializeComponent();
    }
  }
}
