/*
 * Ties a modal dialog display to a WPF Application. The base class is built on that application's
 * dispatcher. The visibility and minimised checks, and the focus return after a dialog ends, all
 * read the application's MainWindow, which may be null.
 */
using System.Windows;
using PRIRORA.ModalDialogLib;

namespace GUIFramework.ModalDialog
{
  public abstract class GuiAppModalDialogDisplay :
    DispatcherModalDialogDisplay
  {
    #region Fields

    protected readonly Application m_app;

    #endregion

    protected GuiAppModalDialogDisplay(Application app)
      : base(app.Dispatcher)
    {
      m_app = app;
    }

    #region implementation
    protected override bool AppDisplayShowing()
    {
      return m_app.MainWindow != null && m_app.MainWindow.IsVisible;
    }

    protected bool IsNotMinimised()
    {
      return m_app.MainWindow != null && m_app.MainWindow.WindowState != WindowState.Minimized;
    }


    protected override void OnDialogShowEnded()
    {
      // The explicit "== false" skips the block when MainWindow is null, since the
      // null-conditional then yields null rather than false.
      if (m_app.MainWindow?.IsKeyboardFocusWithin == false)
      {
        m_app.MainWindow.Focus();
      }
    }

    #endregion
  }
}
