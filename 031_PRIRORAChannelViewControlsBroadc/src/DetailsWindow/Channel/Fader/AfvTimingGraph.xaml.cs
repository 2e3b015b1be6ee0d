/*
 * Code-behind for a XAML user control whose constructor only loads the markup through
 * InitializeComponent, adding no behaviour.
 */
namespace PRIRORA.ChannelView.Controls.Broadcast.DetailsWindow.Channel.Fader
{
  using System.Windows;
  using System.Windows.Controls;

  /// <summary>
  /// Interaction logic for AfvTimingGraph.xaml
  /// </summary>
  public partial class AfvTimingGraph : UserControl
  {
    public AfvTimingGraph()
    {
      InitializeComponent();
    }
  }
}
