using System.Windows.Controls;

namespace PRIRORA.ChannelView.Controls.Broadcast.ChannelStrips.LowerContextDisplays
{
  /// <summary>
  /// Interaction logic for InputRoutesView.xaml
  /// </summary>
  public partial class InputRoutesView : UserControl
  {
    public InputRoutesView()
    {
      // Loads the XAML layout and assigns the Root field; Root stays null before this call.
      InitializeComponent();
    }
  }
}
