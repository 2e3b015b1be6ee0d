/*
 * WPF user control with no code-behind logic; its content is declared in the matching XAML.
 */
using System.Windows.Controls;
using PRIRORA.ViewModel;

namespace PRIRORA.ChannelView.Controls.Broadcast.ChannelStrips.LowerContextDisplays
{
  /// <summary>
  /// Interaction logic for InputParametersView.xaml
  /// </summary>
  public partial class InputParametersView : UserControl
  {
    public InputParametersView()
    {
      // Builds the XAML-declared element tree; without this call the control shows nothing.
      InitializeComponent();
    }
  }
}
