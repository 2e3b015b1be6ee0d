/*
 * Turns a mouse-up or touch-down on a bus background canvas into running that bus's
 * select-and-toggle-routed command. Both handlers pass the sender to ToggleBusRouting, which finds
 * the TrackBusDisplayViewModel through the sender's DataContext. Touch input is ignored unless
 * ProcessUtil.ShouldHandleTouchEvents is true.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PRIRORA.ChannelView.ViewModels.Broadcast.ChannelStrips;
using PRIRORA.TempestUtils;

namespace PRIRORA.ChannelView.Controls.Broadcast.ChannelStrips
{
  /// <summary>
  /// Interaction logic for TrackBussesView.xaml
  /// </summary>
  public partial class TrackBussesView : UserControl
  {
    #region Construction

    public TrackBussesView()
    {
      InitializeComponent();
    }

    #endregion

    #region Implementation

    private void BackgroundCanvasMouseUpHandler(object sender, MouseButtonEventArgs e)
    {
      ToggleBusRouting(sender);
    }

    private void BackgroundCanvasTouchDownHandler(object sender, TouchEventArgs e)
    {
      if (ProcessUtil.ShouldHandleTouchEvents)
      {
        ToggleBusRouting(sender);
      }
    }

    private void ToggleBusRouting(object sender)
    {
      // A sender that is not a FrameworkElement, or whose DataContext is not a bus view model, is
      // ignored without any error.
      if (sender is FrameworkElement element)
      {
        if (element.DataContext is TrackBusDisplayViewModel bus)
        {
          bus.SelectAndToggleIsRoutedCommand.Execute(null);
        }
      }
    }



    #endregion
  }
}
