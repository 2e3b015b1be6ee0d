using System.Windows.Controls;

namespace PRIRORA.ChannelView.Controls.Broadcast.ChannelStrips
{
  /// <summary>
  /// Interaction logic for StemsView.xaml
  /// </summary>
  public partial class StemsView : UserControl
  {
    /// <summary>
    /// The view holds no logic beyond loading its XAML layout.
    /// </summary>
    public StemsView()
    {
      InitializeComponent();
    }
  }
}
