using System.Windows.Controls;

namespace PRIRORA.ChannelView.Controls.Broadcast.ChannelStrips
{
  /// <summary>
  /// Interaction logic for InputView.xaml
  /// </summary>
  public partial class InputView : UserControl
  {
    /// <summary>
    /// The input view is built purely from its XAML markup.
    /// </summary>
    public InputView()
    {
      InitializeComponent();
    }
  }
}
