using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace BroadcastAudioServer
{
    using PRIRORA.AssignerLib;
    using PRIRORA.ModalDialogLib;
    using PRIRORA.NetworkTypes;
    using PRIRORA.Severity;
    using PRIRORA.TalbeVik;
    using PRIRORA.StatusBarLib;
    using PRIRORA.UtilsLib;
    // ProcessUtil is also TalbeVik's; MsgAssignerArgs is a namespace of NetworkTypes.
    using ProcessUtil = PRIRORA.UtilsLib.ProcessUtil;
    using MsgAssignerArgs = PRIRORA.NetworkTypes.MsgAssignerArgs;

    /// <summary>
    /// The control settings.
    /// </summary>
    public class ControlSettings : Singleton<ControlSettings>
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initialises a new instance of the <see cref="ControlSettings"/> class.
        /// </summary>
        public ControlSettings()
        {
            // Construct the documentation export function.
            new ExportDocumentationAssignerFunction();
        }

        #endregion
    }

    /// <summary>
    /// The assigner function that exports the documentation.
    /// </summary>
    internal class ExportDocumentationAssignerFunction : AssignerFunction
    {
        #region Constants

        /// <summary>
        /// The name of the function.
        /// </summary>
        private const string FunctionName = "ExportDocs";

        /// <summary>
        /// The name of the documentation directory.
        /// </summary>
        private const string Category = "Documentation";

        #endregion

        #region Static Fields

        /// <summary>
        /// A trace source.
        /// </summary>
        private static readonly SeverityTraceSource trace = new SeverityTraceSource(
            "ExportDocumentationAssignerFunction",
            SourceLevels.Information);

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initialises a new instance of the <see cref="ExportDocumentationAssignerFunction"/> class.
        /// </summary>
        public ExportDocumentationAssignerFunction()
            : base(FunctionName, AssignerRegularity.None, 0, 0, DisplayAs.Message)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// The input method.
        /// </summary>
        /// <param name="e">
        /// The event arguments.
        /// </param>
        protected override void Input(ValueEventArgs e)
        {
            // Only a switch event whose value is Yes starts an export. Any other kind of event, or
            // a switch with another value, is ignored.
            var switchEvent = e as SwitchValueEventArgs;
            if (switchEvent != null && switchEvent.SwitchValue == SwitchEventType.Press)
            {
                ExportDocumentation();
            }
        }

        /// <summary>
        /// Copies the documentation files to the first removable drive.
        /// </summary>
        private static void ExportDocumentation()
        {
            ModalDialogManager manager = Singleton<ModalDialog>.Instance.DialogManager;
            Guid progressDialogId = Guid.Empty;
            try
            {
                trace.TraceEvent(TraceEventType.Information, 0, "User requested export documentation.");

                // The dialog id is kept so that the catch block can close the progress dialog. The
                // id stays empty if ShowDialog itself throws, and then there is nothing to hide.
                progressDialogId = manager.ShowDialog(BuildRequestData(DialogType.Information, "Beginning export"));

                // Find the first removable drive.
                DriveInfo target =
                    DriveInfo.GetDrives().FirstOrDefault(drive => drive.DriveType == DriveType.Removable);
                // When no removable drive is present, the progress dialog is swapped for an alert
                // and the method returns without touching the file system.
                if (target == null)
                {
                    trace.TraceEvent(TraceEventType.Error, 0, "No removable drives found.");

                    manager.HideDialog(progressDialogId);

                    manager.ShowDialog(BuildRequestData(DialogType.Error, "No removable drives found"));
                    return;
                }

                // Create the output directory if it doesn't exist.
                string outputDirectoryPath = Path.Combine(target.Name, SystemFilePaths.ProductExportRootDirName, Category);
                // Only the directory is created here. Existing files in it are kept unless a file
                // with the same name is copied over them.
                if (!Directory.Exists(outputDirectoryPath))
                {
                    Directory.CreateDirectory(outputDirectoryPath);
                }

                // Get the list of files to copy.
                string inputDirectoryPath = Path.Combine(ProcessUtil.ExecutableDirectory, Category);
                // The list is taken in full before copying starts, so totalFiles is fixed for the
                // progress fraction. An empty source directory copies nothing and only closes the
                // dialog. A missing source directory throws and ends in the failure alert.
                List<string> filesToCopy = Directory.EnumerateFiles(inputDirectoryPath).ToList();
                int totalFiles = filesToCopy.Count;
                int filesDone = 0;

                // Copy each file overwriting if the target exists.
                foreach (string fileName in filesToCopy.Select(Path.GetFileName))
                {
                    // The progress value is taken before each copy, so it runs from 0 up to
                    // (n-1)/n. For example, with 4 files the values shown are 0, 0.25, 0.5 and
                    // 0.75.
                    manager.UpdateDialog(progressDialogId, filesDone++ / (float)totalFiles, "Copying " + fileName);
                    string inputFilePath = Path.Combine(inputDirectoryPath, fileName);
                    string outputFilePath = Path.Combine(outputDirectoryPath, fileName);
                    if (File.Exists(outputFilePath))
                    {
                        // An existing target file is deleted first because File.Copy without the
                        // overwrite flag throws when the destination already exists.
                        File.Delete(outputFilePath);
                    }

                    File.Copy(inputFilePath, outputFilePath);
                }

                manager.HideDialog(progressDialogId);
                StatusBar.SendMessage(new StatusMsgEventArgs("Documentation export finished.", MsgAssignerArgs.StatusMessageDuration.Message));
            }
            catch (Exception ex)
            {
                // Any failure during the export, including one part way through copying, ends
                // here. Files copied before the failure remain on the drive.
                trace.TraceEvent(TraceEventType.Error, 0, "Failed to export documentation with {0}", ex);
                if (progressDialogId != Guid.Empty)
                {
                    manager.HideDialog(progressDialogId);
                }
                manager.ShowDialog(BuildRequestData(DialogType.Error, "Failed to export documentation"));
            }
        }

        /// <summary>
        /// Builds a request data for the export dialogs.
        /// </summary>
        /// <param name="type">
        /// The dialog type.
        /// </param>
        /// <param name="message">
        /// The message.
        /// </param>
        /// <returns>
        /// The request data.
        /// </returns>
        private static RequestData BuildRequestData(DialogType type, string message)
        {
            // The dialogs are shown only on the local machine, because the drive being written to
            // belongs to this machine.
            return new RequestData(
                       type, 
                       "Export Documentation", 
                       message, 
                       NetworkDisplayScope.LocalMachine, 
                       RequestData.SetupMenuAppComponents());
        }

        #endregion
    }
}
