/*
 * Code-behind for the bus settings view, with two reset handlers that write zero into the bound
 * view model's level and pan inputs.
 */
namespace PRIRORA.ChannelView.Controls.Broadcast.DetailsWindow.Channel.Routing
{
  using System.Windows;
  using System.Windows.Controls;
  using PRIRORA.ChannelView.ViewModels.Broadcast.DetailsWindow;

  /// <summary>
  /// Interaction logic for BusSettingsView.xaml
  /// </summary>
  public partial class BusSettingsView : UserControl
  {
    public BusSettingsView()
    {
      this.InitializeComponent();
    }

    private void LevelZero_OnClick(object sender, RoutedEventArgs e)
    {
      // Ignored unless the DataContext is a BusSettingsViewModel; this is the same level reset as
      // in the level-only view.
      if (this.DataContext is BusSettingsViewModel)
        (this.DataContext as BusSettingsViewModel).Level.RealValueViewModel.Value.InputValue = 0;
    }

    private void PanCenter_OnClick(object sender, RoutedEventArgs e)
    {
      // The handler treats a pan input of 0 as the centred position.
      if (this.DataContext is BusSettingsViewModel)
        (this.DataContext as BusSettingsViewModel).Pan.RealValueViewModel.Value.InputValue = 0;
    }

  }
}
