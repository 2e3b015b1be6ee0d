/*
 * WPF user control with no code-behind logic; its content is declared in the matching XAML.
 */
using System.Windows.Controls;
using PRIRORA.ViewModel;

namespace PRIRORA.ChannelView.Controls.Broadcast.ChannelStrips.LowerContextDisplays
{
  /// <summary>
  /// Interaction logic for InsertFxinfoView.xaml
  /// </summary>
  public partial class InsertFxinfoView : UserControl
  {
    public InsertFxinfoView()
    {
      // Loads the markup into this instance; named elements are null until this runs.
      InitializeComponent();
    }
  }
}
