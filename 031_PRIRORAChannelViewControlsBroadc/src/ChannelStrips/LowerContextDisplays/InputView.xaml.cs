using System.Windows.Controls;

namespace PRIRORA.ChannelView.Controls.Broadcast.ChannelStrips.LowerContextDisplays
{
  /// <summary>
  /// Interaction logic for InputView.xaml
  /// </summary>
  public partial class InputView : UserControl
  {
    public InputView()
    {
      // Loads this control's XAML layout, which declares no child elements, so the panel starts
      // empty.
      InitializeComponent();
    }
  }
}
