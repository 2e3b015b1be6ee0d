/*
 * WPF user control with no code-behind logic; its content comes from the matching XAML.
 */
using System.Windows.Controls;
using PRIRORA.ViewModel;

namespace PRIRORA.ChannelView.Controls.Broadcast.ChannelStrips.LowerContextDisplays
{
  /// <summary>
  /// Interaction logic for FxIconView.xaml
  /// </summary>
  public partial class FxIconView : UserControl
  {
    public FxIconView()
    {
      // Loads the markup into this instance; named elements are null until this runs.
      InitializeComponent();
    }
  }
}
