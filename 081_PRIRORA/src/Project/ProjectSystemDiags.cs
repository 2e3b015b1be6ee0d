/*
 * Registers the PROJECTS terminal diagnostic commands. Each command reads its arguments, forwards
 * to the Server of the Project singleton and prints results to the console. The base class is
 * rooted at the user projects directory and supplies m_browsePath, which the XML and metadata
 * listing commands read. The constructor also subscribes to the server's command execution state
 * events. These report the state of the command last passed to CANCEL and, when feedback is
 * toggled on, the results of finished commands.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;
using PRIRORA.ProjectLib;
using PRIRORA.RalneRen;
using PRIRORA.TalbeVik.Platform.FileSystem;
using PRIRORA.TempestUtils;
using PRIRORA.UtilsLib;
using SystemFilePaths = PRIRORA.TalbeVik.SystemFilePaths;
using ProcessUtil = PRIRORA.UtilsLib.ProcessUtil;

namespace Project
{
	internal class ProjectSystemDiags : FileSystemDiags
	{
		private const string DiagLevelName = "PROJECTS";
		private const string DiagLevelDescription = "Projects system";
		/// <summary>
		/// Off by default and toggled by DIAG. It gates only the finished-command output in
		/// OnCommandExecutionStateChanged.
		/// </summary>
		private bool m_diagFeedback;
		/// <summary>
		/// Id last given to CANCEL, kept so the state-change handler can follow that command; it
		/// starts at -1.
		/// </summary>
		private int m_cancelCmdId = -1;
		private readonly ProjectMetadataReader m_metadataReader = new ProjectMetadataReader();

		public ProjectSystemDiags()
			: base(SystemFilePaths.UserProjectsDir, DiagLevelName, DiagLevelDescription)
		{
			InitCommands();
		}

		//ALL DIAGNOSTIC COMMANDS
		private void InitCommands()
		{
			// FindOrAddLevel lets these commands join a level of the same name if one already
			// exists.
			var diagLevel = Singleton<Interp>.Instance.FindOrAddLevel(DiagLevelName, DiagLevelDescription);
			diagLevel.AddCmd(new Cmd("CLear", "Clear all Clients.", ClearAll));
			diagLevel.AddCmd(new Cmd("CHeck", "Check for unsaved changes.", CheckUnsaved));
			diagLevel.AddCmd(new Cmd("Save", "Save all Clients.", SaveAll,
				new MandatoryArgument("save file", "Save file")));
			diagLevel.AddCmd(new Cmd("Load", "Load all Clients.", LoadAll,
				new MandatoryArgument("load file", "Load file")));
			diagLevel.AddCmd(new Cmd("BGnd", "Queue a background save.", BackgroundSave));
			diagLevel.AddCmd(new Cmd("Info", "Get project system current info.", ShowInfo));
			diagLevel.AddCmd(new Cmd("DIAG", "Toggle command diagnostic feedback.", ToggleDiagFeedback));
			diagLevel.AddCmd(new Cmd("ClientCopy", "Copy data from one client to another.", ClientCopy,
				new MandatoryArgument("source", "source client"),
				new MandatoryArgument("dest", "dest client")));
			diagLevel.AddCmd(new Cmd("CANCEL", "Try to cancel a command in the queue.", CancelCommand,
				new MandatoryArgument("cmd id", "Command ID to cancel")));
			diagLevel.AddCmd(new Cmd("LSM", "List show files and directories, with any found metadata.",
				ListShowMetadata));
			diagLevel.AddCmd(new Cmd("SafeShutdown", "Test the server safe shutdown commands.", TestSafeShutdown));
			diagLevel.AddCmd(new Cmd("BackgroundInt", "Set the current interval in seconds between background save attempts.",
				BackgroundInterval, new OptionalArgument("interval", "Save interval in seconds, or blank to show current value")));
			// ViewXml is registered only in development mode, so it is absent from the command
			// list otherwise.
			if (ProcessUtil.IsInDevelopmentMode)
			{
				diagLevel.AddCmd(new Cmd("ViewXml", "<showfile.show> Extract and view showfile XML data.", ViewXml));
			}
			
			// Subscribed in the constructor, so each instance's handler sees every command state
			// change from the server.
			Singleton<PRIRORA.ProjectLib.Project>.Instance.Server.Feedback.CommandExecutionStatechanged += OnCommandExecutionStateChanged;
		}

		private void TestSafeShutdown()
		{
			Console.WriteLine("Starting test of safe shutdown commands...");
			// The final background check and save runs first, then safe shutdown is started with a
			// null argument.
			Singleton<PRIRORA.ProjectLib.Project>.Instance.Server.BackgroundCtrl.DoFinalBackgroundCheckAndSave();
			Singleton<PRIRORA.ProjectLib.Project>.Instance.Server.StartSafeShutdown(null);
		}

		private void ViewXml()
		{
			// The rest of the command line is taken as the file name and resolved against the
			// current browse position.
			string showfileName = Singleton<Interp>.Instance.RestOfLine();
			string fileName = Path.Combine(m_browsePath.CurPos.FullName, showfileName);
			Console.WriteLine("Decompressing and extracting files from \"{0}\"", fileName);

			var extractor = new ShowfileXmlExtractor();
			extractor.Extract(fileName);
		}

		private void ClientCopy(UserArgumentValues args)
		{
			var src = "";
			var dst = "";

			args.GetValueForArgument("source", out src);
			args.GetValueForArgument("dest", out dst);

			Console.WriteLine("Copy {0} to {1}", src, dst);
			var cltSrc = Singleton<PRIRORA.ProjectLib.Project>.Instance.Server.Clients.GetProxyClientByTag(src);
			var cltDst = Singleton<PRIRORA.ProjectLib.Project>.Instance.Server.Clients.GetProxyClientByTag(dst);

			// GetProxyClientByTag returns null for an unknown client name. Both clients must resolve
			// before any copy is attempted.
			if (cltSrc == null || cltDst == null)
			{
				Console.WriteLine("Bad clients for copy");
				return;
			}
			Singleton<PRIRORA.ProjectLib.Project>.Instance.Server.CopyClient(cltSrc, cltDst);
		}

		private void ToggleDiagFeedback()
		{
			m_diagFeedback = !m_diagFeedback;
			Console.WriteLine("Diagnostic feedback = " + m_diagFeedback);
		}

		private void CancelCommand(UserArgumentValues args)
		{
			// The id is stored before the cancel request, so state events raised during the
			// request already match it.
			args.GetInt32ValueForArgument("cmd id", out m_cancelCmdId);
			CancelRequestState cancel = Singleton<PRIRORA.ProjectLib.Project>.Instance.Server.CancelQueuedCommand(m_cancelCmdId);
			Console.WriteLine("CancelCmd: cancel request result is {0}", cancel);
		}

		private void OnCommandExecutionStateChanged(object sender, ServerCommandDataEventArgs e)
		{
			// This report is printed whether or not diagnostic feedback is on.
			if (e.Data.Id == m_cancelCmdId)
			{
				Console.WriteLine(@"RequestHandler: current cancel request state is {0}", e.Data.State);
			}

			if (!m_diagFeedback)
				return;

			// Only the finished state prints, listing each work element in the command's result.
			if (e.Data.State == CommandState.CommandFinished)
			{
				Console.WriteLine(@"** Command Finished: {0} **", e.Data.CommandDescription);
				foreach (WorkElementData data in e.Data.Result)
				{
					Console.WriteLine(@"Finished command data: {0}", data);
				}
			}
		}

		private void ClearAll()
		{
			Singleton<PRIRORA.ProjectLib.Project>.Instance.Server.UserClearAll("Local Server Code");
		}

		private void ShowInfo()
		{
			Console.WriteLine("Current project path is {0} {1}", Singleton<PRIRORA.ProjectLib.Project>.Instance.Server.State.ProjectPath,
				Singleton<PRIRORA.ProjectLib.Project>.Instance.Server.State.ProjectPathValid ? "" : "(File does not exist)");
			// Prints the project path, with a note when the path is not valid, then dumps the
			// client list.
			Singleton<PRIRORA.ProjectLib.Project>.Instance.Server.Clients.DumpClients();
		}

		private void CheckUnsaved()
		{
			Singleton<PRIRORA.ProjectLib.Project>.Instance.Server.CheckForUnsaved();
		}

		private void SaveAll(UserArgumentValues args)
		{
			string fileName = "";
			args.GetValueForArgument("save file", out fileName);
			
			//Append default tempest directory to the save file.
			//This way we don't need to specify where to save anyway, since it's assumed.
			fileName = Path.Combine(SystemFilePaths.UserProjectsDir, fileName);

			// Path.Combine above turns a name such as show1 into a path under UserProjectsDir,
			// while an absolute name passes through unchanged.
			Console.WriteLine("About to save to {0}", fileName);
			Singleton<PRIRORA.ProjectLib.Project>.Instance.Server.UserSaveAll(fileName, "TERMINAL DIAGNOSTIC");
		}

		/// <summary>
		/// Start background save for testing.
		/// </summary>
		private void BackgroundSave()
		{
			var progFeedbacker = new ProgressFeedbackData { Handler = OnProgress };

			// Queued at the front so the save runs now, ahead of queued commands.
			Singleton<PRIRORA.ProjectLib.Project>.Instance.Server.BackgroundSaveAll(ThreadPriority.Normal, progFeedbacker, addToFrontOfQueue: true);

			Console.WriteLine(@"Waiting for command...");
			// Blocks this terminal thread until the feedbacker's completion event is signalled;
			// OnProgress prints progress values in the meantime.
			progFeedbacker.CompletionResetEvent.WaitOne();
			Console.WriteLine("Background save finished!");
		}

		private void LoadAll(UserArgumentValues args)
		{
			string loadFile = "";

			args.GetValueForArgument("load file", out loadFile);

			//Append default tempest directory to the save file.
			//This way we don't need to specify where to save anyway:
			loadFile = Path.Combine(SystemFilePaths.UserProjectsDir, loadFile);

			Console.WriteLine("About to load from {0}", loadFile);
			Singleton<PRIRORA.ProjectLib.Project>.Instance.Server.UserLoadAll(loadFile, "TERMINAL DIAGNOSTIC");
		}

		private void ListShowMetadata()
		{
			List<DirItem> dirContents = FileSystemFuncs.GetDirContents(m_browsePath);

			Console.WriteLine("In directory: {0}", m_browsePath.CurPos);

			foreach (DirItem entry in dirContents)
			{
				// Metadata is read for every entry and stored on it before printing.
				entry.ItemMetaData = m_metadataReader.GetMetadata(entry);

				// Directories print only the template flag; files also print modification time,
				// product, model, sample rate and version details.
				if (entry.IsDirectoryType)
				{
					Console.WriteLine("Dir:{0}: Template:{1}",
						entry.ItemName, entry.ItemMetaData.IsSystemTemplateItem);
				}
				else
				{
					Console.WriteLine("File:{0}: Mod time:{1} Template:{2}",
						entry.ItemName, entry.ItemMetaData.ModTime, entry.ItemMetaData.IsSystemTemplateItem);
					Console.WriteLine("Info:{0}, {1}, {2}",
						entry.ItemMetaData.Product, entry.ItemMetaData.ModelStr, entry.ItemMetaData.SampleRateStr);
					Console.WriteLine("Vers:File:{0}, System:{1}",
						entry.ItemMetaData.DataVersionInfo, entry.ItemMetaData.SystemVersionInfo);
				}

				Console.WriteLine();
			}
		}

		private void BackgroundInterval(UserArgumentValues args)
		{
			double interval = 0.0;
			// A value is applied only when it parses and lies between 10 and 360 seconds
			// inclusive: 5 is rejected with a message, while 60 is applied. With no value, the
			// current interval is just shown.
			if (args.GetDoubleValueForArgument("interval", out interval))
			{
				if (interval >= 10.0 && interval <= 360.0)
					Singleton<PRIRORA.ProjectLib.Project>.Instance.Server.BackgroundCtrl.SetBackgroundSaveInterval(interval);
				else
					Console.WriteLine("Interval must be between 10 and 360 seconds");
			}
			Console.WriteLine("Current save interval set to: {0}s",
				Singleton<PRIRORA.ProjectLib.Project>.Instance.Server.BackgroundCtrl.CurrentBgndSaveIntervalSeconds);
		}

		private void OnProgress(object sender, EventArgs e)
		{
			// Progress is printed only for IntValueEventArgs; other event argument types are
			// ignored.
			var p = e as IntValueEventArgs;
			if (p != null)
			{
				Console.WriteLine(@"Progress is {0}", p.IntValue);
			}
		}
	}
}
