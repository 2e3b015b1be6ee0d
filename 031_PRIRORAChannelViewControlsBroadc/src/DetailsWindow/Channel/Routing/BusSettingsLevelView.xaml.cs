/*
 * Code-behind for a bus level view whose reset button writes zero into the bound bus settings'
 * level input.
 */
namespace PRIRORA.ChannelView.Controls.Broadcast.DetailsWindow.Channel.Routing
{
  using System.Windows;
  using System.Windows.Controls;
  using PRIRORA.ChannelView.ViewModels.Broadcast.DetailsWindow;

  /// <summary>
  /// Interaction logic for BusSettingsLevelView.xaml
  /// </summary>
  public partial class BusSettingsLevelView : UserControl
  {
    public BusSettingsLevelView()
    {
      this.InitializeComponent();
    }

    private void LevelZero_OnClick(object sender, RoutedEventArgs e)
    {
      // Ignored unless the DataContext is a BusSettingsViewModel, so clicks with another or no
      // context change nothing.
      if (this.DataContext is BusSettingsViewModel)
        (this.DataContext as BusSettingsViewModel).Level.RealValueViewModel.Value.InputValue = 0;
    }

  }
}
