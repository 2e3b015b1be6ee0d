using System.Windows.Controls;

namespace PRIRORA.ChannelView.Controls.Broadcast.ChannelStrips
{
  /// <summary>
  /// Interaction logic for FaderView.xaml
  /// </summary>
  public partial class FaderView : UserControl
  {
    /// <summary>
    /// The fader view is built purely from its XAML markup.
    /// </summary>
    public FaderView()
    {
      InitializeComponent();
    }
  }
}
