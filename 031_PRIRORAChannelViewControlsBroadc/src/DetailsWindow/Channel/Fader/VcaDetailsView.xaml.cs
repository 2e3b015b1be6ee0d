namespace PRIRORA.ChannelView.Controls.Broadcast.DetailsWindow.Channel.Fader
{
  using System.Windows;
  using System.Windows.Controls;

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
  }
}
