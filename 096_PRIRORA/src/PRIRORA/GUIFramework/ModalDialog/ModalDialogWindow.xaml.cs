/*
 * A general modal dialog for Input, Message and Progress requests. The constructor attaches it to
 * the main window and sets up the progress bar and buttons once from the request type. It then
 * fills in the text and progress, which later UpdateDialog calls refresh. Buttons report responses
 * through ResponseCallback without closing the window, and hiding the owner closes it.
 */
using System;
using System.Windows;
using System.Diagnostics;
using PRIRORA.ModalDialogLib;
using PRIRORA.Severity;
using PRIRORA.UtilsLib.Platform;

namespace PRIRORA.GUIFramework.ModalDialog
{
	public partial class ModalDialogWindow : DialogWindow, IDialog
	{
		private DisplayData m_displayData;
		private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(ModalDialogWindow), SourceLevels.Information, !ProcessUtil.IsInDesignMode);

		public ModalDialogWindow(DisplayData displayData)
			: base()
		{
			InitializeComponent();

			Owner = Application.Current.MainWindow;
			if (Owner != null)
			{
				Owner.IsVisibleChanged += OwnerOnIsVisibleChanged;
				Window owner = Owner;
				Closed += (sender, args) => owner.IsVisibleChanged -= OwnerOnIsVisibleChanged;
			}

			Init(displayData);
			UpdateDialog(displayData);

			// With ShowActivated false, the window is not activated when it first shows.
			ShowActivated = false;
		}

		#region Implementation of IDialog
		public event EventHandler<DialogResponseDataEventArgs> ResponseCallback;

		void Init(DisplayData data)
		{
			try
			{
				// Message and Progress show the bar and Input hides it. Only Progress makes it
				// indeterminate, so a Message bar shows the value set in UpdateDialog.
				m_progressBar.Visibility = data.Type == DialogType.Message || data.Type == DialogType.Progress
					? Visibility.Visible
					: Visibility.Hidden;

				m_progressBar.IsIndeterminate = data.Type == DialogType.Progress;

				if (data.Type == DialogType.Input)
				{
					// Only the buttons named by ButtonType are made visible; any other value
					// leaves button visibility unchanged.
					switch (data.ButtonType)
					{
						case UserPromptButtonType.Ok:
							m_okButton.Visibility = Visibility.Visible;
							break;
						case UserPromptButtonType.Cancel:
							m_cancelButton.Visibility = Visibility.Visible;
							break;
						case UserPromptButtonType.OkCancel:
							m_okButton.Visibility = Visibility.Visible;
							m_cancelButton.Visibility = Visibility.Visible;
							break;
						case UserPromptButtonType.YesNo:
							m_yesButton.Visibility = Visibility.Visible;
							m_noButton.Visibility = Visibility.Visible;
							break;
					}
				}
			}
			catch (Exception ex)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "{0}.Init threw: {1}", nameof(ModalDialogWindow), ex);
			}
		}

		public void UpdateDialog(DisplayData data)
		{
			try
			{
				// The label holds the upper-cased title, so only an all-upper-case TitleText
				// compares equal and skips the write. Any other title gets the same upper-cased
				// text written again on each update.
				if (data.TitleText != m_titleLabel.Text.ToUpper())
				{
					m_titleLabel.Text = data.TitleText.ToUpper();
				}

				if (data.BodyText != m_messageLabel.Text)
				{
					m_messageLabel.Text = data.BodyText;
				}

				// Progress is multiplied by 100, so 0.25 becomes 25. It is compared as a float
				// with the bar's value and written only when the two differ.
				if ((data.Progress * 100f).Equals((float)m_progressBar.Value) == false)
				{
					m_progressBar.Value = (double)(data.Progress * 100f);
				}

				// The stored data supplies the DataId that button responses carry.
				m_displayData = data;
			}
			catch (Exception ex)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "{0}.Update threw: {1}", nameof(ModalDialogWindow), ex);
			}
		}

		public bool? OpenDialog()
		{
			try
			{
				// Owner input stays off until CloseDialog turns it back on; ShowDialog blocks
				// until the window closes.
				Owner.IsHitTestVisible = false;
				return ShowDialog();
			}
			catch (Exception ex)
			{
				// On an exception, the error is logged and the method falls through to return
				// null.
				s_trace.TraceEvent(TraceEventType.Error, 0, "{0}.ShowWindow threw: {1}", nameof(ModalDialogWindow), ex);
			}

			return null;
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
			// When the owner is hidden, the dialog closes through CloseDialog, which also restores
			// hit testing on the owner.
			if (!Owner.IsVisible)
			{
				(this as IDialog).CloseDialog();
			}
		}

		/// <summary>
		/// Exceptions from response subscribers are logged here instead of escaping the click
		/// handler.
		/// </summary>
		private void DoOnButtonResponse(DialogResponseData response)
		{
			try
			{
				ResponseCallback?.Invoke(this, new DialogResponseDataEventArgs(response));
			}
			catch (Exception ex)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0,
					"{0}.{1} threw: {2}", nameof(ModalDialogWindow), "OnButtonResponse", ex);
			}
		}

		/// <summary>
		/// Each button click only raises a response carrying the stored DataId; the window stays
		/// open unless CloseDialog is called.
		/// </summary>
		private void m_okButton_Click(object sender, RoutedEventArgs e)
		{
			DoOnButtonResponse(new DialogResponseData(m_displayData.DataId, ResponseType.Ok));
		}

		private void m_noButton_Click(object sender, RoutedEventArgs e)
		{
			DoOnButtonResponse(new DialogResponseData(m_displayData.DataId, ResponseType.No));
		}

		private void m_yesButton_Click(object sender, RoutedEventArgs e)
		{
			DoOnButtonResponse(new DialogResponseData(m_displayData.DataId, ResponseType.Yes));
		}

		private void m_cancelButton_Click(object sender, RoutedEventArgs e)
		{
			DoOnButtonResponse(new DialogResponseData(m_displayData.DataId, ResponseType.Cancel));
		}
	}
}
