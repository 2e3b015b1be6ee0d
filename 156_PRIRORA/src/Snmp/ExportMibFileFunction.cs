/*
 * Copies the SNMP MIB file that matches the console family onto the first removable drive when the
 * user fires the export trigger. It reports progress with modal dialogs and the status bar.
 * ExportMibFile shows a progress dialog, finds the drive, and creates the export folder if needed.
 * It then replaces any existing copy of the file and, on success, hides the dialog and posts a
 * short status message. Any exception is traced, the progress dialog is hidden if it was shown,
 * and an error dialog appears instead.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.ModalDialogLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;
using PRIRORA.StatusBarLib;
using PRIRORA.UtilsLib;
using MsgAssignerArgs = PRIRORA.NetworkTypes.MsgAssignerArgs;


namespace Snmp
{
    /// <summary>
    /// Provides the implementation of Export MIB File.
    /// </summary>
    internal class ExportMibFileFunction : EventTriggerSwitchAssignerFunction
    {
        #region Constants
        /// <summary>
        /// The file name of the SNMP MIB file for live consoles
        /// </summary>
        private const string liveMibFileName = "PRIRORA-Live.mib";

        /// <summary>
        /// The file name of the SNMP MIB file for broadcast consoles
        /// </summary>
        private const string broadcastMibFileName = "PRIRORA-SystemT.mib";
#endregion
        

        /// <summary>
        /// Passes the static ExportMibFile method to the base class as the action run when the
        /// trigger fires.
        /// </summary>
        public ExportMibFileFunction()
            : base("Snmp.ExportMibFile", AssignerRegularity.Trigger, 0, 0, new[] { "expt", "Export MIB file" }, ExportMibFile)
        {
        }

        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("SnmpExportMibFile", SourceLevels.Information);

        /// <summary>
        /// Attempts to export the MIB file to an USB stick.  Shows information and error messages using <see cref="ModalDialog"/>.
        /// </summary>
        private static void ExportMibFile()
        {
            ModalDialogManager dialogManager = Singleton<ModalDialog>.Instance.DialogManager;

            // This stays Guid.Empty until the progress dialog has been shown, which lets the catch
            // block tell whether there is a dialog to hide.
            Guid dialogId = Guid.Empty;
            try
            {
                traceSource.TraceEvent(TraceEventType.Information, 0, "User requested export MIB file.");
                dialogId = dialogManager.ShowDialog(CreateRequestData(DialogType.Information, "Beginning export"));

                // Only the first removable drive reported by DriveInfo.GetDrives is used, even
                // when several are attached.
                DriveInfo drive = DriveInfo.GetDrives().FirstOrDefault(driveInfo => driveInfo.DriveType == DriveType.Removable);
                if (drive == null)
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0, "No removable drives found.");
                    dialogManager.HideDialog(dialogId);
                    dialogManager.ShowDialog(CreateRequestData(DialogType.Error, "No removable drives found"));
                    return;
                }

                // The target folder is {drive root}/{product export root}/SNMP.
                string exportDirectory = Path.Combine(drive.Name, SystemFilePaths.ProductExportRootDirName, "SNMP");
                if (!Directory.Exists(exportDirectory))
                {
                    Directory.CreateDirectory(exportDirectory);
                }

                // Broadcast-family consoles export the SystemT MIB file, and all other consoles
                // export the Live one.
                string mibFileName = Options.Options.IsBroadcastFamily ? broadcastMibFileName : liveMibFileName;
                string sourcePath = Path.Combine(PRIRORA.UtilsLib.ProcessUtil.ExecutableDirectory, "SNMP", mibFileName);
                string destinationPath = Path.Combine(exportDirectory, mibFileName);
                
                // File.Copy without an overwrite flag throws when the target exists, so any older
                // copy is deleted first.
                if (File.Exists(destinationPath))
                {
                    File.Delete(destinationPath);
                }

                // A missing source file or a write failure on the drive throws here and is handled
                // by the catch block.
                File.Copy(sourcePath, destinationPath);

                // On success the progress dialog closes and completion is reported on the status
                // bar, not in another dialog.
                dialogManager.HideDialog(dialogId);
                StatusBar.SendMessage(new StatusMsgEventArgs("MIB export finished.", MsgAssignerArgs.StatusMessageDuration.Short));
            }
            catch (Exception ex)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "Failed to export MIB file with {0}", ex);

                // If ShowDialog itself threw, dialogId is still empty and no hide is attempted.
                if (dialogId != Guid.Empty)
                {
                    dialogManager.HideDialog(dialogId);
                }

                dialogManager.ShowDialog(CreateRequestData(DialogType.Error, "Failed to export MIB file"));

            }
        }

        /// <summary>
        /// Creates a new <see cref="RequestData"/>
        /// </summary>
        /// <param name="dialogType">The dialog type.</param>
        /// <param name="message">The dialog message.</param>
        /// <returns>The new <see cref="RequestData"/>.</returns>
        private static RequestData CreateRequestData(DialogType dialogType, string message)
        {
            // Every dialog from this export shares the title "Export MIB" and is not shown in any
            // menu.
            return new RequestData(dialogType, "Export MIB", message, NetworkDisplayScope.ShowInNoMenus, RequestData.SetupMenuAppComponents());
        }
    }
}
