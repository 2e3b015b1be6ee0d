/*
 * Adds a PROJECTS level of console diagnostic commands on top of the file-system browser inherited
 * from FileSystemDiags. The commands drive the project server singleton: saving, loading,
 * clearing, background saves, client copy, cancelling queued commands and listing show-file
 * metadata. RegisterCommands also subscribes to the server's command execution feedback. That
 * handler prints status changes for the last command ID passed to CANCEL and, when DIAG is on,
 * prints details of finished commands.
 */
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;
using PRIRORA.TalbeVik.Platform.FileSystem;
using PRIRORA.TempestUtils;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using ProjectLib = PRIRORA.ProjectLib;

namespace Project
{
    internal class ProjectsDiags : FileSystemDiags
    {
        const string LevelName = "PROJECTS";
        const string LevelDescription = "Projects system";
        /// <summary>
        /// Flipped by the DIAG command. When false, OnCommandExecutionStateChanged prints only
        /// status for the cancelled command.
        /// </summary>
        bool diagFeedback;
        /// <summary>
        /// Holds the ID from the most recent CANCEL. It starts at -1 so that, before any cancel, no
        /// status event is reported as belonging to a cancelled command.
        /// </summary>
        int cancelCommandId = -1;
        readonly ProjectLib.ProjectMetadataReader metadataReader = new ProjectLib.ProjectMetadataReader();
        /// <summary>
        /// The base class is rooted at the user projects directory, which sets the starting browse
        /// position later used by ViewXml and LSM.
        /// </summary>
        public ProjectsDiags()
            : base(SystemFilePaths.UserProjectsDir, LevelName, LevelDescription)
        {
            // Registration runs in the constructor, so creating this object both adds the commands
            // and subscribes to server feedback.
            RegisterCommands();
        }
        void RegisterCommands()
        {
            // CLI stuff.
            CmdLevel level = Singleton<Interp>.Instance.FindOrAddLevel(LevelName, LevelDescription);

            level.AddCmd(new Cmd("CLear", "Clear all Clients.", ClearAll));
            level.AddCmd(new Cmd("CHeck", "Check for unsaved changes.", CheckUnsaved));
            level.AddCmd(new Cmd("Save", "Save all Clients.", Save, new MandatoryArgument("save file", "Save file")));
            level.AddCmd(new Cmd("Load", "Load all Clients.", Load, new MandatoryArgument("load file", "Load file")));
            level.AddCmd(new Cmd("BGnd", "Queue a background save.", BackgroundSave));
            level.AddCmd(new Cmd("Info", "Get project system current info.", Info));
            level.AddCmd(new Cmd("DIAG", "Toggle command diagnostic feedback.", ToggleDiag));
            level.AddCmd(new Cmd("ClientCopy", "Copy data from one client to another.", ClientCopy, new MandatoryArgument("source", "source client"), new MandatoryArgument("dest", "dest client")));
            level.AddCmd(new Cmd("CANCEL", "Try to cancel a command in the queue.", CancelCommand, new MandatoryArgument("cmd id", "Command ID to cancel")));
            level.AddCmd(new Cmd("LSM", "List show files and directories, with any found metadata.", ListShowMetadata));
            level.AddCmd(new Cmd("SafeShutdown", "Test the server safe shutdown commands.", TestSafeShutdown));
            level.AddCmd(new Cmd("BackgroundInt", "Set the current interval in seconds between background save attempts.", BackgroundInterval, new OptionalArgument("interval", "Save interval in seconds, or blank to show current value")));
            // ViewXml is registered only in development mode, so it does not exist at the console
            // otherwise.
            if (ProcessUtil.IsInDevelopmentMode)
                level.AddCmd(new Cmd("ViewXml", "<showfile.show> Extract and view showfile XML data.", ViewXml));

            // Feedback
            Singleton<ProjectLib.Project>.Instance.Server.Feedback.CommandExecutionStatechanged +=
              OnCommandExecutionStateChanged;
        }
        // show how to test the safe shutdown commands
        void TestSafeShutdown()
        {
            // A final background check-and-save runs before safe shutdown starts, so a pending
            // save is attempted before shutdown begins.
            Console.WriteLine("Starting test of safe shutdown commands...");
            Singleton<ProjectLib.Project>.Instance.Server.BackgroundCtrl.DoFinalBackgroundCheckAndSave();
            Singleton<ProjectLib.Project>.Instance.Server.StartSafeShutdown(null);
        }
        void ViewXml()
        {
            // The path is the raw remainder of the typed line rather than a declared argument,
            // which is why the command registers no arguments.
            var showFilePath = Singleton<Interp>.Instance.RestOfLine();

            // The path is relative to the current browse position, so it depends on where earlier
            // browse commands have moved.
            var fullShowFilePath = Path.Combine(m_browsePath.CurPos.FullName, showFilePath);

            Console.WriteLine("Decompressing and extracting files from \"{0}\"", fullShowFilePath);

            // go make the objects
            ProjectLib.ShowfileXmlExtractor showfileXmlExtractor = new ProjectLib.ShowfileXmlExtractor();

            // extract the raw XML
            showfileXmlExtractor.Extract(fullShowFilePath);
        }
        void ClientCopy(UserArgumentValues args)
        {
            string sourceClient = "", destClient = "";
            args.GetValueForArgument("source", out sourceClient);
            args.GetValueForArgument("dest", out destClient);
            Console.WriteLine("Copy {0} to {1}", sourceClient, destClient);

            // Both clients are resolved by name. If either lookup gives null, the copy is
            // abandoned before EnableContext is called.
            ProjectLib.ProxyClient source = Singleton<ProjectLib.Project>.Instance.Server.Clients.UpdateProcess(sourceClient);
            ProjectLib.ProxyClient dest = Singleton<ProjectLib.Project>.Instance.Server.Clients.UpdateProcess(destClient);
            if (source == null || dest == null)
            {
                Console.WriteLine("Bad clients for copy");
                return;
            }
            Singleton<ProjectLib.Project>.Instance.Server.EnableContext(source, dest);

        }
        void ToggleDiag()
        {
            diagFeedback = !diagFeedback;
            Console.WriteLine("Diagnostic feedback = " + diagFeedback.ToString());
        }
        void CancelCommand(UserArgumentValues args)
        {
            // The ID is kept in a field so that later feedback events for the same job can be
            // matched in OnCommandExecutionStateChanged.
            args.GetInt32ValueForArgument("cmd id", out cancelCommandId);
            var state = Singleton<ProjectLib.Project>.Instance.Server.CancelQueuedCommand(cancelCommandId);
            Console.WriteLine("CancelCmd: cancel request result is {0}", state);
        }
        void OnCommandExecutionStateChanged(object sender, ProjectLib.ServerCommandDataEventArgs e)
        {
            // in all cases report if we see a status change for the cancelled command
            if (e.Data.Id == cancelCommandId)
            {
                // This report ignores the DIAG setting, so progress of a cancel request is always
                // shown.
                Console.WriteLine("RequestHandler: current cancel request state is {0}", e.Data.State);
            }

            // Everything below is verbose output that only appears after DIAG has turned feedback
            // on.
            if (!diagFeedback)
                return;

            // Only the CommandFinished state is printed here; every other state change is ignored.
            if (e.Data.State == ProjectLib.CommandState.CommandFinished)
            {
                Console.WriteLine("** Command Finished: {0} **", e.Data.CommandDescription);
                foreach (var wed in e.Data.Result)
                {
                    Console.WriteLine("Finished command data: {0}", wed);
                }
            }
        }
        void ClearAll()
        {
            Singleton<ProjectLib.Project>.Instance.Server.UserClearAll("Local Server Code");
        }
        void Info()
        {
            Console.WriteLine("Current project path is {0} {1}", Singleton<ProjectLib.Project>.Instance.Server.State.ProjectPath, Singleton<ProjectLib.Project>.Instance.Server.State.ProjectPathValid ? "" : "(File does not exist)");
            // Calls ClearReference on the client collection after printing the project path.
            Singleton<ProjectLib.Project>.Instance.Server.Clients.ClearReference();
        }
        void CheckUnsaved()
        {
            Singleton<ProjectLib.Project>.Instance.Server.CheckForUnsaved();
        }
        void Save(UserArgumentValues args)
        {
            string saveFile = "";
            args.GetValueForArgument("save file", out saveFile);
            // The name is taken relative to the user projects directory. Path.Combine returns the
            // second argument unchanged when it is rooted, so an absolute path bypasses that
            // directory.
            saveFile = Path.Combine(SystemFilePaths.UserProjectsDir, saveFile);
            Console.WriteLine("About to save to {0}", saveFile);
            Singleton<ProjectLib.Project>.Instance.Server.UserSaveAll(saveFile, "TERMINAL DIAGNOSTIC");
        }
        void BackgroundSave()
        {
            // set up the feedback data object
            ProjectLib.ProgressFeedbackData pfd = new ProjectLib.ProgressFeedbackData
            {
                // add your event handler here
                Handler = OnProgress
            };

            // OnProgress, set as Handler above, receives progress callbacks from the save.
            Singleton<ProjectLib.Project>.Instance.Server.BackgroundSaveAll(ThreadPriority.Normal, pfd, true);

            // this is for asynch use, synch just blocks while it is working
            Console.WriteLine("Waiting for command...");

            // Blocks the console thread until the save signals its completion event, so the finish
            // message never prints early.
            pfd.CompletionResetEvent.WaitOne();

            Console.WriteLine("Background save finished!");
        }
        void Load(UserArgumentValues args)
        {
            string loadFile = "";
            args.GetValueForArgument("load file", out loadFile);
            loadFile = Path.Combine(SystemFilePaths.UserProjectsDir, loadFile);
            Console.WriteLine("About to load from {0}", loadFile);
            Singleton<ProjectLib.Project>.Instance.Server.UserLoadAll(loadFile, "TERMINAL DIAGNOSTIC");
        }
        void ListShowMetadata()
        {

            // Lists the entries at the current browse position. Each entry then has its metadata
            // read and stored back onto it.
            List<DirItem> returnDirList = FileSystemFuncs.GetDirContents(m_browsePath, null);

            Console.WriteLine("In directory: {0}", m_browsePath.CurPos);

            foreach (DirItem lastName in returnDirList)
            {
                // get the metadata
                lastName.ItemMetaData = metadataReader.GetMetadata(lastName);

                // Files print modification time, product, model, sample rate and version details.
                // Directories print only their template flag.
                if (lastName.IsDirectoryType == false)
                {
                    Console.WriteLine("File:{0}: Mod time:{1} Template:{2}", lastName.ItemName, lastName.ItemMetaData.ModTime,
                        lastName.ItemMetaData.IsSystemTemplateItem);
                    Console.WriteLine("Info:{0}, {1}, {2}", lastName.ItemMetaData.Product, lastName.ItemMetaData.ModelStr,
                        lastName.ItemMetaData.SampleRateStr);
                    Console.WriteLine("Vers:File:{0}, System:{1}", lastName.ItemMetaData.DataVersionInfo, lastName.ItemMetaData.SystemVersionInfo);
                }
                else
                {
                    Console.WriteLine("Dir:{0}: Template:{1}", lastName.ItemName, lastName.ItemMetaData.IsSystemTemplateItem);
                }
                Console.WriteLine();
            }
        }
        void BackgroundInterval(UserArgumentValues args)
        {
            double interval = 0;
            if (args.GetDoubleValueForArgument("interval", out interval))
            {
                // The range is inclusive: 10 and 360 are accepted, 5 or 400 print the error, and
                // the stored interval stays unchanged.
                if (interval >= 10.0 && interval <= 360.0)
                    Singleton<ProjectLib.Project>.Instance.Server.BackgroundCtrl.SetBackgroundSaveInterval(interval);
                else
                    Console.WriteLine("Interval must be between 10 and 360 seconds");
            }
            // This line runs even when no value was given or the value was rejected, so a bare
            // BackgroundInt simply shows the current setting.
            Console.WriteLine("Current save interval set to: {0}s", Singleton<ProjectLib.Project>.Instance.Server.BackgroundCtrl.CurrentBgndSaveIntervalSeconds);
        }

        void OnProgress(object sender, EventArgs e)
        {

            // Only progress events carrying an integer value are printed; any other event type
            // passes silently.
            IntValueEventArgs ivEa = e as IntValueEventArgs;
            if (ivEa != null) Console.WriteLine("Progress is {0}", ivEa.IntValue);

        }
    }
}
