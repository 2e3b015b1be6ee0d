/*
 * A login dialog owned by the application's main window. The display data supplies its title and
 * message. OpenDialog blocks on ShowDialog, then raises ResponseCallback with Ok or Cancel and the
 * entered password. The dialog closes itself if the owner becomes hidden.
 */
using System;
using System.Diagnostics;
using System.Windows;
using PRIRORA.ModalDialogLib;
using PRIRORA.Severity;
using PRIRORA.UtilsLib.Platform;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.GUIFramework.ModalDialog
{
  public partial class LoginDialogWindow : DialogWindow, IDialog
  {
    private DisplayData m_displayData;
    private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(LoginDialogWindow), SourceLevels.Information, !ProcessUtil.IsInDesignMode);

    /// <summary>
    /// Builds the controls only; no owner or display data is set.
    /// </summary>
    public LoginDialogWindow()
    {
      InitializeComponent();
    }

    public LoginDialogWindow(DisplayData displayData)
    {
      InitializeComponent();

      Owner = Application.Current.MainWindow;
      if (Owner != null)
      {
        // The owner is held in a local so the Closed handler unsubscribes from the same window it
        // subscribed to.
        Window owner = Owner;
        owner.IsVisibleChanged += OwnerOnIsVisibleChanged;
        Closed += (sender, args) => owner.IsVisibleChanged -= OwnerOnIsVisibleChanged;
      }

      UpdateDialog(displayData);
    }

    #region Implementation of IDialog
    public event EventHandler<DialogResponseDataEventArgs> ResponseCallback;

    public void UpdateDialog(DisplayData data)
    {
      m_displayData = data;

      // The window title is upper-cased, while the title label keeps the original casing.
      Title = m_displayData.TitleText.ToUpper();
      m_messageLabel.Text = m_displayData.BodyText;
      m_titleLabel.Text = m_displayData.TitleText;
    }


    public bool? OpenDialog()
    {
      bool? result = null;

      try
      {
        // Input to the owner is turned off while the dialog is up; CloseDialog turns it back on.
        Owner.IsHitTestVisible = false;

        result = ShowDialog();

        // Any result other than true, including null from a plain Close, is reported as Cancel,
        // and the password is sent in both cases.
        ResponseCallback?.Invoke(this, 
          new DialogResponseDataEventArgs(
            new DialogResponseData(m_displayData.DataId, 
              result == true ? ResponseType.Ok : ResponseType.Cancel, 
              m_passwordTextBox.Password)));
      }
      catch (Exception ex)
      {
        // Exceptions are logged, and the method returns whatever result was set, which is null if
        // ShowDialog threw.
        s_trace.TraceEvent(TraceEventType.Error, 0,
          "{0} threw: {1}", "ModalDialogLoginWindow.ShowWindow", ex);
      }

      return result;
    }


    public void CloseDialog()
    {
      Owner.IsHitTestVisible = true;
      Close();
    }

    public bool DialogShowing => IsVisible;
    #endregion

    private void OwnerOnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      if (!Owner.IsVisible)
      {
        (this as IDialog).CloseDialog();
      }
    }

    private void m_cancelButton_Click(object sender, RoutedEventArgs e)
    {
      Close();
    }

    private void m_okButton_Click(object sender, RoutedEventArgs e)
    {
      // Setting DialogResult closes the modal window and makes ShowDialog return true.
      DialogResult = true;
    }

    private void m_passwordTextBox_TextChanged(object sender, RoutedEventArgs e)
    {
      // Copies the text of m_passwordEntryBox into m_passwordTextBox, whose Password is what the
      // response carries.
      m_passwordTextBox.Password = m_passwordEntryBox.Text;
    }
  }
}
