/*
 * A view with no logic beyond loading its XAML.
 */
using System.Windows.Controls;

namespace PRIRORA.ChannelView.Controls.Broadcast.ChannelStrips
{
  /// <summary>
  /// Interaction logic for UpperContextButtonsView.xaml
  /// </summary>
  public partial class UpperContextButtonsView : UserControl
  {
    public UpperContextButtonsView()
    {
      InitializeComponent();
    }
  }
}
