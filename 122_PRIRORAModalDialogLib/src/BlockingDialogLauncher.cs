/*
 * Shows at most one system-wide blocking "Please wait" dialog at a time through the ModalDialog
 * singleton's dialog manager, and closes it again. The base launcher keeps the id returned by
 * ShowDialog under a lock, so open and close calls from different threads can't interleave. The
 * file-command subclass opens the dialog only for the two copy-based commands and closes it when
 * the command becomes null.
 */
using System;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.ModalDialogLib
{
    public class BlockingDialogLauncher
    {
	    private Guid? m_dialogGuid;
	    private readonly object m_lock = new object();

	    public BlockingDialogLauncher()
        {
        }

        public void TryOpenBlockingDialog(string message)
        {
            {
                lock (m_lock)
                {
	                // A second open while one is showing is ignored, and the message of the later
	                // call is dropped.
	                if (!m_dialogGuid.HasValue)
	                {
		                var dlg = new RequestData(DialogType.BlockingOperation, message, "Please wait", NetworkDisplayScope.SystemWide, RequestData.SetupMenuAppComponents());
		                m_dialogGuid = Singleton<ModalDialog>.Instance.DialogManager.ShowDialog(dlg);
	                }
	            }
            }
        }

        public void CloseAnyBlockingDialog()
        {
            {
                lock (m_lock)
                {
                    if (m_dialogGuid.HasValue)
                    {
                        Singleton<ModalDialog>.Instance.DialogManager.HideDialog(m_dialogGuid.Value);
                        // Clearing the id lets the next TryOpenBlockingDialog show a new dialog.
                        m_dialogGuid = null;
                    }
                }
            }
        }
    }
    public class FileCommandBlockingDialogLauncher : BlockingDialogLauncher
    {
        public FileCommandBlockingDialogLauncher()
        {
        }
        public void SetCommandInProgress(FileCommand? cmd)
        {
            if (cmd.HasValue)
            {
                // Any other command neither opens nor closes the dialog.
                if (cmd == FileCommand.CutViaCopy || cmd == FileCommand.PasteViaCopy)
                {
                    TryOpenBlockingDialog($"File {cmd} operation in progress");
                }
            }
            else
            {
                CloseAnyBlockingDialog();
            }
        }
    }
}
