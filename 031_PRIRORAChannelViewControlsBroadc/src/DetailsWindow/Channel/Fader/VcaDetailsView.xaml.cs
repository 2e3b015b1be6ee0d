namespace PRIRORA.ChannelView.Controls.Broadcast.DetailsWindow.Channel.Fader
{
  using System.Windows;
  using System.Windows.Controls;
  using PRIRORA.ViewModel.Channel;

  /// <summary>
  /// Interaction logic for VcaDetailsView.xaml
  /// </summary>
  public partial class VcaDetailsView : UserControl
  {
    public VcaDetailsView()
    {
      // Loads the markup that connects the LED switch button to MainButton_Click.
      InitializeComponent();
    }    

    private void MainButton_Click(object sender, RoutedEventArgs e)
    {
      // As the routing detail views' main buttons press their route-in, this one presses the VCA's in/out
      // switch; with another DataContext the click does nothing.
      (DataContext as VcaDetailsViewModel)?.InOut.SendPress();
    }
  }
}
