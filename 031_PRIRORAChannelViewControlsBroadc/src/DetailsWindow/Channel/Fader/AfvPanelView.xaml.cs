/*
 * Code-behind for a XAML user control; its constructor only loads the markup through
 * InitializeComponent and adds no logic of its own.
 */
namespace PRIRORA.ChannelView.Controls.Broadcast.DetailsWindow.Channel.Fader
{
  using System.Diagnostics.CodeAnalysis;
  using System.Diagnostics.Contracts;
  using System.Windows;
  using System.Windows.Controls;

  /// <summary>
  /// Interaction logic for AfvPanelView.xaml
  /// </summary>
  public partial class AfvPanelView : UserControl
  {
    public AfvPanelView()
    {
      InitializeComponent();
    }
  }
}
