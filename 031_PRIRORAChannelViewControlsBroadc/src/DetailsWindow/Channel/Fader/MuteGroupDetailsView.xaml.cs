namespace PRIRORA.ChannelView.Controls.Broadcast.DetailsWindow.Channel.Fader
{
  using System.Windows;
  using System.Windows.Controls;

  /// <summary>
  /// Interaction logic for MuteGroupDetailsView.xaml
  /// </summary>
  public partial class MuteGroupDetailsView : UserControl
  {
    public MuteGroupDetailsView()
    {
      // The LED switch button's Click handler is hooked up from markup during InitializeComponent.
      InitializeComponent();
    }
  }
}
