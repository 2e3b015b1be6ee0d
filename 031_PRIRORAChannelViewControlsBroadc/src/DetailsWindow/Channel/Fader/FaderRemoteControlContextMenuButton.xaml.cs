/*
 * Specializes the shared context menu button so that choosing a menu item asks the bound selector
 * to select that item's controller. The override maps a chosen item's data context onto a
 * RequestSelection call.
 */
namespace PRIRORA.ChannelView.Controls.Broadcast.DetailsWindow.Channel.Fader
{
  using System.Windows;
  using System.Windows.Controls;
  using PRIRORA.ChannelView.ViewModels.Broadcast.DetailsWindow;
  using PRIRORA.WpfCustomControls;

  /// <summary>
  /// Interaction logic for FaderRemoteControlContextMenuButton.xaml
  /// </summary>
  public partial class FaderRemoteControlContextMenuButton : PriroraContextMenuButton
  {
    #region Constructors

    public FaderRemoteControlContextMenuButton()
    {
      this.InitializeComponent();
    }

    #endregion

    #region Methods
    /// <summary>
    /// Select corresponding value from menu item
    /// </summary>
    /// <param name="menuItem"></param>
    protected override void SelectValueFromMenuItem(MenuItem menuItem)
    {
      // The button's own DataContext must be the selector; with no DataContext, another type or a
      // null item, the choice is ignored.
      var ctrlSelector = this.DataContext as FaderRemoteControlViewModel.Selector;
      if (ctrlSelector != null && menuItem != null)
      {
        // Only items whose DataContext is a SelectableController send a request.
        var selControl = menuItem.DataContext as FaderRemoteControlViewModel.Selector.SelectableController;
        if (selControl != null)
          ctrlSelector.RequestSelection(selControl.Controller);
      }
    }
    #endregion
  }
}
