/*
 * WPF user control with no code-behind logic; its content is declared in the matching XAML.
 */
using System.Windows.Controls;
using PRIRORA.ViewModel;

namespace PRIRORA.ChannelView.Controls.Broadcast.ChannelStrips.LowerContextDisplays
{
  /// <summary>
  /// Interaction logic for EQGraphView.xaml
  /// </summary>
  public partial class EQGraphView : UserControl
  {
    public EQGraphView()
    {
      // Loads the markup into this instance; it must run before any named element is used.
      InitializeComponent();
    }
  }
}
