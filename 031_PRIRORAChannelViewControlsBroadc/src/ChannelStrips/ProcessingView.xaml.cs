using System.Windows.Controls;

namespace PRIRORA.ChannelView.Controls.Broadcast.ChannelStrips
{
  /// <summary>
  /// Interaction logic for ProcessingView.xaml
  /// </summary>
  public partial class ProcessingView : UserControl
  {
    /// <summary>
    /// The processing view has no code-behind logic beyond loading XAML.
    /// </summary>
    public ProcessingView()
    {
      InitializeComponent();
    }
  }
}
