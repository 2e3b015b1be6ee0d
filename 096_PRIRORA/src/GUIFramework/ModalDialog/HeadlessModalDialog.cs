/*
 * Stands in for a dialog that has no window of its own. Opening it only turns off mouse hit
 * testing on the given application window and records that it is open, and closing it undoes both.
 * With a null window, both calls do nothing and DialogShowing stays false.
 */
using System;
using System.Windows;
using PRIRORA.ModalDialogLib;

namespace GUIFramework.ModalDialog
{
  // ReSharper disable once InconsistentNaming
  public class HeadlessModalDialog : IDialog
  {
    private readonly Window m_appWindow;
    private bool m_opened;

    public HeadlessModalDialog(Window appWindow)
    {
      m_appWindow = appWindow;
    }
    #region Implementation of IDialog

    public event EventHandler<DialogResponseDataEventArgs> ResponseCallback;

    public void UpdateDialog(DisplayData data)
    {
    }

    public bool? OpenDialog()
    {

      if (m_appWindow != null)
      {
        m_opened = true;
        m_appWindow.IsHitTestVisible = false;
      }

      // Returns null at once instead of blocking, so the caller gets no dialog result.
      return null;
    }

    public void CloseDialog()
    {
      if (m_appWindow != null)
      {
        m_opened = false;
        m_appWindow.IsHitTestVisible = true;
      }
    }

    public bool DialogShowing => m_opened;

    #endregion

    private void ResolveForm()
    {
      ResponseCallback?.Invoke(this, null);
    }
  }
}
