/*
 * Shows one dialog at a time on a WPF dispatcher thread, driven by Display and Hide calls that can
 * come from any thread. Both calls are posted to the dispatcher: Display copies the data first,
 * and Hide runs at ApplicationIdle priority. On the dispatcher, a display with a new id closes the
 * current dialog and opens a new one built by the subclass, while a display with the same id only
 * updates the open dialog. Responses from the open dialog are forwarded through ResponseCallback.
 * All three events trace and swallow listener exceptions.
 */
namespace PRIRORA.ModalDialogLib
{
	using System;
	using System.Diagnostics;
	using System.Windows.Threading;

	using PRIRORA.Severity;

    public abstract class DispatcherModalDialogDisplay : IModalDialogDisplay
    {
        private readonly Dispatcher m_dispatcher;
	    /// <summary>
	    /// The dialog currently open, or null; it is touched only by the private methods that run
	    /// on the dispatcher.
	    /// </summary>
	    private DataWrapper m_dialog;

	    public event DialogStatusChangeEventHandler DialogStatusChange;
	    public event EventHandler<DialogResponseDataEventArgs> ResponseCallback;
		public event EventHandler DialogOpening;

		protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource("DispatcherModalDialogDisplay", SourceLevels.Warning);

        protected class DataWrapper
	    {
		    public DataWrapper(IDialog dialog, DisplayData data)
		    {
				Dialog = dialog;
			    Data = data;
		    }

		    public IDialog Dialog { get; }
		    public DisplayData Data { get; set; }
	    }

	    protected DispatcherModalDialogDisplay(Dispatcher dispatcher)
        {
            m_dispatcher = dispatcher;
        }

        protected abstract DataWrapper CreateDialogDisplayWrapper(DisplayData displayData);
        protected abstract bool AppDisplayShowing();

	    void IModalDialogDisplay.Display(DisplayData data)
	    {
		    // Copying here means later changes to the caller's object don't reach the queued call.
		    m_dispatcher.BeginInvoke(new Action<DisplayData>(MyDisplay), new DisplayData(data));
	    }
        void IModalDialogDisplay.Hide(Guid id)
        {
            // ApplicationIdle is lower than the default priority Display uses, so a Display posted
            // after this Hide may still run before it.
            m_dispatcher.BeginInvoke(new Action<Guid>(MyHide), DispatcherPriority.ApplicationIdle, id);
        }
	    private void MyDisplay(DisplayData data)
	    {
		    if (m_dialog != null)
		    {
			    if (m_dialog.Data.DataId != data.DataId)
			    {
				    // The old dialog is hidden under its own id so that MyHide's id check passes.
				    MyHide(m_dialog.Data.DataId);
				    OpenDialog(data);
			    }
			    else
			    {
				    UpdateDialog(data);
			    }
		    }
		    else
		    {
				OpenDialog(data);
		    }
		}

		private void OpenDialog(DisplayData data)
	    {
		    try
		    {
			    m_dialog = CreateDialogDisplayWrapper(data);

				// Listeners hear about the opening after the wrapper exists but before the dialog
				// is opened.
				RaiseDialogOpening();

				m_dialog.Dialog.ResponseCallback += OnDialogResponseCallback;
			    RaiseDialogStatusChange(data);
			    m_dialog.Dialog.OpenDialog();
			    OnDialogShowEnded();
		    }
		    catch (Exception e)
		    {
				s_trace.TraceEvent(TraceEventType.Error, 0, "OpenDialog threw: {0}", e);
		    }
		    finally
		    {
				// This runs on success and failure alike, so status listeners get null once
				// OpenDialog returns or throws.
				RaiseDialogStatusChange(null);
		    }
		}

	    private void UpdateDialog(DisplayData data)
	    {
		    if (m_dialog != null)
		    {
			    m_dialog.Data = data;
			    // The new data is stored even if the dialog isn't showing; only a showing dialog
			    // is refreshed.
			    if (m_dialog.Dialog.DialogShowing)
			    {
				    m_dialog.Dialog.UpdateDialog(m_dialog.Data);
			    }
		    }
	    }

	    private void MyHide(Guid guid)
        {
            if (m_dialog != null)
            {
                if (m_dialog.Data.DataId == guid)
                {
	                // Unsubscribing before closing stops any further responses from this dialog
	                // from reaching ResponseCallback.
	                m_dialog.Dialog.ResponseCallback -= OnDialogResponseCallback;
					m_dialog.Dialog.CloseDialog();
                    m_dialog = null;
                }
                else
                {
					// A hide for an id that isn't open is only traced, so a stale hide can't close
					// a newer dialog.
					s_trace.TraceEvent(TraceEventType.Information, 0, "CloseDialog cannot close the dialog with this Id {0}", guid);
                }
            }
        }

        protected void OnDialogResponseCallback(object sender, DialogResponseDataEventArgs e)
        {
            try
            {
	            ResponseCallback?.Invoke(sender, e);
            }
            catch (Exception err)
            {
				s_trace.TraceEvent(TraceEventType.Error, 0, string.Format("OnDialogResponseCallback threw {0}", err));
            }
        }

	    private void RaiseDialogStatusChange(DisplayData data)
	    {
		    try
		    {
			    // Listeners get a copy, so setting HideButtons on it can't change the stored data.
			    DisplayData copiedData = (data == null) ? null : new DisplayData(data);
				DialogStatusChange?.Invoke(copiedData);
		    }
		    catch (Exception err)
		    {
				s_trace.TraceEvent(TraceEventType.Error, 0, string.Format("OnDialogResponseCallback threw {0}", err));
		    }
	    }

	    private void RaiseDialogOpening()
	    {
		    try
		    {
			    DialogOpening?.Invoke(this, EventArgs.Empty);
		    }
		    catch (Exception err)
		    {
			    s_trace.TraceEvent(TraceEventType.Error, 0, string.Format("OnDialogOpening threw {0}", err));
		    }
	    }

	    protected virtual void OnDialogShowEnded()
	    {
	    }
    }
}
