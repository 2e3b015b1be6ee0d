using System.Windows.Controls;

namespace PRIRORA.ChannelView.Controls.Broadcast.ChannelStrips
{
  /// <summary>
  /// Interaction logic for RoutingOverviewView.xaml
  /// </summary>
  public partial class RoutingOverviewView : UserControl
  {
    /// <summary>
    /// The view has no code-behind logic; all behaviour comes from its XAML and bindings.
    /// </summary>
    public RoutingOverviewView()
    {
      InitializeComponent();
    }
  }
}
