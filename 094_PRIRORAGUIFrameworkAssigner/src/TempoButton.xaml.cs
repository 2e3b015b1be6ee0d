/*
 * Button that runs its TempoButtonViewModel's ActualPrePressCommand on a mouse press, and on touch
 * only when ProcessUtil.ShouldHandleTouchEvents is true.
 */
using System.Windows.Input;
using PRIRORA.TempestUtils;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.GUIFramework.Assigner
{
  /// <summary>
  /// Interaction logic for TempoButton.xaml.
  /// </summary>
  public partial class TempoButton
  {
    public TempoButton()
    {
      InitializeComponent();
    }

    private void TempoButton_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      DoAction();
    }

    private void TempoButton_OnPreviewTouchDown(object sender, TouchEventArgs e)
    {
      if (ProcessUtil.ShouldHandleTouchEvents)
      {
        DoAction();
      }
    }

    /// <summary>
    /// Does nothing when DataContext is not a TempoButtonViewModel; otherwise the command runs with
    /// a null parameter.
    /// </summary>
    private void DoAction()
    {
      var tempoButtonViewModel = DataContext as TempoButtonViewModel;
      tempoButtonViewModel?.ActualPrePressCommand.Execute(null);
    }
  }
}
