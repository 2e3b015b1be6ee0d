namespace PRIRORA.ChannelView.Controls.Broadcast.DetailsWindow.Channel.Fader
{
  using System.Windows;
  using System.Windows.Controls;
  using PRIRORA.ViewModel.Channel;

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

    private void MainButton_Click(object sender, RoutedEventArgs e)
    {
      // As the routing detail views' main buttons press their route-in, this one presses the mute group's in/out
      // switch; with another DataContext the click does nothing.
      (DataContext as MuteGroupDetailsViewModel)?.InOut.SendPress();
    }
  }
}
