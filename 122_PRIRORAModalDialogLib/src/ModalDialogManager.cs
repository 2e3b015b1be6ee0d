/*
 * Keeps the list of locally raised dialogs, each paired with its response callback, and sends the
 * chosen one to the attached displays. ShowDialog, UpdateDialog and HideDialog change the list
 * under one lock and then call the abstract Update, which subclasses supply. UpdateDisplay sends
 * the subclass's chosen dialog to every display, or hides the last one shown.
 * GetHighestPriorityDialog ranks dialogs by type and then by newest creation time. Responses
 * arrive through each display's ResponseCallback, and HandleLocalDialogResponse runs the matching
 * callback and removes the entry.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.Severity;

namespace PRIRORA.ModalDialogLib
{
    public abstract class ModalDialogManager
    {
	    private readonly IModalDialogDisplay[] m_displays;
        /// <summary>
        /// Each entry pairs a dialog with the callback to run when its answer arrives; access the
        /// list under Lock.
        /// </summary>
        private readonly List<Tuple<DialogData, DialogResponse>> m_localDialogs = new List<Tuple<DialogData, DialogResponse>>();
        /// <summary>
        /// The dialog last sent to the displays, kept so HideAnyDisplayedDialog knows which id to
        /// hide.
        /// </summary>
        private DialogData m_currentDialog;
        private object m_lock;
		private ClientIdentification m_identData;

        protected ModalDialogManager(IModalDialogDisplay[] displays)
        {
            m_lock = new object();
            m_displays = displays;
	        // A null display array is allowed; the manager then keeps its list but never shows
	        // anything.
	        if (m_displays != null)
	        {
		        foreach (IModalDialogDisplay dispalyer in m_displays)
		        {
			        dispalyer.ResponseCallback += DisplayOnResponseCallback;
		        }
	        }
        }

        protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource("ModalDialogManager", SourceLevels.Warning);

        protected object Lock
        {
	        get => m_lock;
	        private set => m_lock = value;
        }

        protected ClientIdentification IdentData
        {
	        get => m_identData;
	        set => m_identData = value;
        }

        protected List<Tuple<DialogData, DialogResponse>> LocalDialogs
        {
	        get { return m_localDialogs; }
        }

        public Guid ShowDialog(RequestData requestData)
        {
            try
            {
                // The new id is written into the caller's RequestData, so the caller's object
                // carries the same id that is returned.
                requestData.DialogId= Guid.NewGuid();
                // The creation time stored here is the second sort key in OrderDlgs.
                var dialogData = new DialogData(requestData, IdentData, DateTime.Now);

                lock (Lock)
                {
                    s_trace.TraceEvent(TraceEventType.Information, 0, "ShowDialog of type {0} with dialog title {1}, ID={2}", requestData.DialogType, requestData.TitleText, requestData.DialogId);
                    m_localDialogs.Add(new Tuple<DialogData, DialogResponse>(dialogData, requestData.OnResponseReceived));
                    // Update is called while Lock is held, so no other thread can change the list
                    // until it returns.
                    Update();
                }

                return requestData.DialogId;
            }
            catch (Exception err)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "ShowDialog: Exception {0}", err);
                // On any exception the caller gets Guid.Empty instead of an id.
                return Guid.Empty;
            }
        }
        public void UpdateDialog(Guid dialogId, float progress, string bodyText)
        {
            try
            {
                lock (Lock)
                {
                    s_trace.TraceEvent(TraceEventType.Information, 0, "UpdateDialog ID={0} progress={1}", dialogId, progress);
                    var entry = FindLocalDialog(dialogId);
                    if (entry == null)
                    {
                        s_trace.TraceEvent(TraceEventType.Warning, 0, "UpdateDialog couldn't find dialog with ID {0}", dialogId);
                        return;
                    }
                    // Progress is clamped to the range 0 to 1 with a warning trace; for example,
                    // 1.3 becomes 1.0 and -0.2 becomes 0.0.
                    if (progress > 1.0f)
                    {
                        s_trace.TraceEvent(TraceEventType.Warning, 0, "UpdateDialog Id {0} progress {1} was over 1.0", dialogId, progress);
                        progress = 1.0f;
                    }
                    else if (progress < 0.0f)
                    {
                        s_trace.TraceEvent(TraceEventType.Warning, 0, "UpdateDialog Id {0} progress {1} was under 0.0", dialogId, progress);
                        progress = 0.0f;
                    }
                    // The stored DialogData is changed in place, and Update then pushes the change
                    // out.
                    entry.Item1.Progress = progress;
                    entry.Item1.BodyText = bodyText;
                    Update();
                }
            }
            catch (Exception err)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "UpdateDialog: Exception {0}", err);
            }
        }
        public void HideDialog(Guid dialogGuid)
        {
            try
            {
                lock (Lock)
                {
                    s_trace.TraceEvent(TraceEventType.Information, 0, "HideDialog ID={0}", dialogGuid);
                    var dialog = FindLocalDialog(dialogGuid);
                    if (dialog == null)
                    {
                        // An unknown id, such as a second hide of the same dialog, is only traced.
                        s_trace.TraceEvent(TraceEventType.Information, 0, "HideDialog: Cannot find dialog for GUID {0}", dialogGuid);
                        return;
                    }

                    m_localDialogs.Remove(dialog);
                    Update();
                }
            }
            catch (Exception err)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "HideDialog: Exception {0}", err);
            }
        }


        protected void UpdateDisplay()
        {
            // The choice of dialog is left to the subclass; null means no dialog should show.
            DialogData highestPriorityDialog = GetCurrentDialogToDisplay();
			s_trace.TraceEvent(TraceEventType.Information, 0, "UpdateDisplay called: current dialog is {0}", (highestPriorityDialog != null) ? highestPriorityDialog.ToString() : "NULL");
			if (highestPriorityDialog != null)
            {
                DisplayDialog(highestPriorityDialog);
            }
            else
            {
                HideAnyDisplayedDialog();
            }
        }
        protected List<DialogData> GetAllLocalDialogData()
        {
            lock (Lock)
            {
                // Copies are returned so callers can use them after the lock is released without
                // touching the stored entries.
                return m_localDialogs.Select(a => new DialogData(a.Item1)).ToList();
            }
        }

        /// <summary>
        /// Callers hold Lock; List.Find returns null when no entry matches.
        /// </summary>
        private Tuple<DialogData, DialogResponse> FindLocalDialog(Guid dialogId)
        {
	        return m_localDialogs.Find(entry => entry.Item1.DialogId.Equals(dialogId));
        }

        protected bool HandleLocalDialogResponse(DialogResponseData responseData)
        {
            try
            {
                lock (Lock)
                {
                    s_trace.TraceEvent(TraceEventType.Information, 0, "HandleDialogResponse with response data: {0}", responseData);
                    Tuple<DialogData, DialogResponse> entry = FindLocalDialog(responseData.DialogId);
                    if (entry == null)
                    {
                        // False means the id isn't in the local list and nothing was done.
                        return false;
	                }
					// The callback runs while Lock is held; if it throws, the catch returns false
					// and the entry stays in the list.
					entry.Item2?.Invoke(responseData);
                    // HideDialog takes Lock again, but Monitor locks are reentrant, so the same
                    // thread doesn't block.
                    HideDialog(responseData.DialogId);
                    return true;
                }
            }
            catch (Exception err)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "HandleDialogResponse: Exception {0}", err);
                return false;
            }
        }
        protected void DisplayDialog(DialogData dialogData)
        {
            if (m_displays != null)
            {
                // m_currentDialog is set only when displays exist, so otherwise
                // HideAnyDisplayedDialog has nothing to hide.
                m_currentDialog = dialogData;
                foreach (var disp in m_displays)
                {
	                // Each display gets its own DisplayData from the subclass.
	                disp.Display(CreateDisplayData(m_currentDialog));
                }
            }
        }

        protected DialogData GetHighestPriorityDialog(IEnumerable<DialogData> dialogs)
        {
            IEnumerable<DialogData> sorted = OrderDlgs(dialogs);
            // An empty sequence yields null.
            DialogData ret = sorted.FirstOrDefault();
            return ret;
        }

	    private IEnumerable<DialogData> OrderDlgs(IEnumerable<DialogData> dialogs)
	    {
		    // DialogType is compared by its enum value, so a larger value wins; of two dialogs
		    // with the same type, the one created later comes first.
		    return dialogs.OrderByDescending(d => d.DialogType)               // highest priority first
		        .ThenByDescending(d => d.CreationTime);           // then newer first
	    }

	    protected abstract void Update();

	    protected abstract DisplayData CreateDisplayData(DialogData dialogData);

		protected abstract DialogData GetCurrentDialogToDisplay();

	    protected abstract void DisplayOnResponseCallback(object sender, DialogResponseDataEventArgs data);

        protected void HideAnyDisplayedDialog()
        {
            if (m_displays != null)
            {
                // With no dialog shown, no Hide call goes out.
                if (m_currentDialog != null)
                {
                    foreach (var disp in m_displays)
                    {
	                    disp.Hide(m_currentDialog.DialogId);
                    }
                    // Clearing it makes a second call do nothing.
                    m_currentDialog = null;
                }
            }
        }
        public abstract void ShowConfig();
    }
}
