/*
 * Handles commands from the offline-config browser: export and import requests are intercepted and
 * run on the thread pool, and all other input goes to the base file browser. Export asks the
 * service for each selected client's memento and writes the mementos to new files. Import reads
 * mementos from existing files and hands each one to its client. Both paths disable the browser UI
 * and validate before touching files or clients; a failure is stored as a user message, which a
 * finally block reports before re-enabling the UI. The reader's client-to-extension mapping is
 * replaced through UpdateDisplayedMetadata and drives the extension filter and export file names.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using PRIRORA.ModalDialogLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.OfflineConfig;
using PRIRORA.OfflineConfig.Browser;
using PRIRORA.OfflineConfig.Network.Data;
using PRIRORA.OfflineConfig.Utils;
using PRIRORA.TalbeVik.Platform.FileSystem;
using PRIRORA.StatusBarLib;
using PRIRORA.TempestUtils;
using PRIRORA.UtilsLib;
using SystemFilePaths = PRIRORA.TalbeVik.SystemFilePaths;
using MsgAssignerArgs = PRIRORA.NetworkTypes.MsgAssignerArgs;

namespace PRIRORA.OfflineConfig
{
	public class OfflineConfigCommandHandler : FileBrowserCommandHandler
	{
		private readonly OfflineConfigService m_service;
		private readonly MementoUtils m_utils;
		private readonly FileCommandBlockingDialogLauncher m_dialogLauncher;

		/// <summary>
		/// Set by a failed export or import, and cleared by CheckForCommandError once reported.
		/// </summary>
		private string m_lastCommandUserErrorStr;

		public OfflineConfigCommandHandler( IFileBrowserDisplayHandler handler, DisplayNameCreator dnc, OfflineConfigService service )
			: base(handler, dnc, true)
		{
			m_utils = new MementoUtils(s_trace);
			m_dialogLauncher = new FileCommandBlockingDialogLauncher();

			m_service = service;

			// Both panes start at the user offline-config directory on the user data drive.
			SystemTopLevelDir = UserTopLevelDir = SystemFilePaths.UserOfflineConfigDir;
			MdReader = new OfflineConfigMetatdataReader();
			// Replaces the base GUI data with the offline-config subtype, so UpdateBrowser can
			// cast it and fill in the extra fields.
			m_guiData = new OfflineConfigBrowserEventArgs { BrowserIsEnabled = m_browserUiEnabled };
			CommandInProgressChanged += OnCommandInProgress;

			ChangeDisk(BrowserPaneType.SystemBrowser, FileSystemFuncs.DiskMgr.UserDataDriveName);
			ChangeDisk(BrowserPaneType.UserBrowser, FileSystemFuncs.DiskMgr.UserDataDriveName);
			LastImportNames = new OfflineConfigImportNames();
		}

		public event EventHandler<ConfigImportEventArgs> ImportStarted;
		public event EventHandler<ConfigImportEventArgs> ImportEnded;

		public OfflineConfigImportNames LastImportNames { get; private set; }

		private OfflineConfigMetatdataReader Reader
		{
			get
			{
				return MdReader as OfflineConfigMetatdataReader;
			}
		}

		public override void InputFromDisplay( ValueEventArgs e )
		{
			// Cleared on every input; a successful export or import sets it to its first file
			// path.
			m_highlightedPath = null;
			if (e is ExportValueEventArgs)
			{
				// Runs off the calling thread, so this method returns before the export finishes,
				// and errors surface only through ReportError.
				Task.Run(() => DoExportMementosToFiles((ExportValueEventArgs)e));
				return;
			}
			
			if (e is ImportValueEventArgs)
			{
				Task.Run(() => DoImportMementosFromFile((ImportValueEventArgs)e));
				return;
			}

			base.InputFromDisplay(e);
		}

		public override void UpdateBrowser()
		{
			try
			{
				// The cast relies on the constructor having assigned an
				// OfflineConfigBrowserEventArgs; any exception here is logged and reported rather
				// than propagated.
				var specificGuiData = m_guiData as OfflineConfigBrowserEventArgs;
				specificGuiData.LastImportData = LastImportNames.GetLastImportPathData(m_service.GetSubscribedClientTypes());
				specificGuiData.ClientTypeFileExtensions = Reader.GetAvailableClientTypesAndExtns();
				base.UpdateBrowser();
			}
			catch (Exception exception)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "UpdateBrowser: Exception {0}", exception);
				ReportError("Error during browser update!");
			}
		}

		protected override List<string> GetExtensionFilterList()
		{
			lock (m_lock)
			{
				return Reader.GetClientFileExtensions();
			}
		}

		internal void UpdateDisplayedMetadata( List<OfflineConfigMetatdataReader.AssociationData> data )
		{
			lock (m_lock)
			{
				s_trace.TraceEvent(TraceEventType.Verbose, 0, "UpdateDisplayedMetadata: setting mapping data count {0}", data.Count);
				Reader.SetMappingData(data);
				UpdateBrowser();
			}
		}

		private void DoExportMementosToFiles( ExportValueEventArgs e )
		{
			ThreadManager.AddAndSetDebugName("DoExportMementosToFiles");
			try
			{
				s_trace.TraceEvent( TraceEventType.Information, 0
							      , "Offline Config Export called with client data \"{0}\"", e.ExportCmdDatas.AsString( verbose:false ) );
				SetBrowserUiEnabled( false );
				// Extensions are added before any client is queried, so a data type with no
				// registered extension throws here and no memento is requested. Example: FilePath
				// /data/show with extension abc becomes /data/show.abc.
				var filePaths = e.ExportCmdDatas.Select( d => AddFileExtensionForClient( d.DataType, d.FilePath ) ).ToList();
				var mementos = GetTheExportMementosFromClients( e.ExportCmdDatas.Select( d => d.DataType ) );

				if (!m_utils.MementosAreValid(mementos))
				{
					throw new InvalidOperationException("Bad memento data for writing.");
				}
				// The path check covers every path before WriteMementosToFiles is called for any
				// of them.
				if (!m_utils.FilePathsValidForWriting(filePaths))
				{
					throw new InvalidOperationException("One or more file paths already exist when trying to write.");
				}

				m_utils.WriteMementosToFiles(mementos, filePaths);
				m_highlightedPath = filePaths.FirstOrDefault();
				SendStatusBarOkMessge(e.ExportCmdDatas, "Exported configuration");
			}
			catch (Exception exception)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "DoExportMementoToFile: Exception {0}", exception);
				m_lastCommandUserErrorStr = "Error during Offline Export operation.";
			}
			finally
			{
				// Runs on success and failure alike, so a stored error is shown before the UI is
				// re-enabled.
				CheckForCommandError();
				SetBrowserUiEnabled(true);
			}
		}
		
		private void DoImportMementosFromFile( ImportValueEventArgs e )
		{
			ThreadManager.AddAndSetDebugName("DoImportMementosFromFile");
			try
			{
				s_trace.TraceEvent( TraceEventType.Information, 0
								 , "Offline Config Import called with client data \"{0}\"", e.ImportCmdDatas.AsString( verbose: false ) );
				SetBrowserUiEnabled(false);
				var filePaths = e.ImportCmdDatas.Select(d => d.FilePath).ToList();
				var clientDataTypes = e.ImportCmdDatas.Select(d => d.DataType).ToArray();
				// Files and their contents are checked before ImportStarted, so a missing file or
				// bad data raises no import events and changes no client.
				if (!m_utils.FilePathsValidForReading(filePaths))
				{
					throw new InvalidOperationException("Files in supplied file list do not exist.");
				}

				var dataList = m_utils.ReadMementosFromFiles(filePaths).ToArray();
				if (!m_utils.MementosAreValid(dataList))
				{
					throw new InvalidOperationException("Bad memento data found in files.");
				}

				CallImportStarted(clientDataTypes);
				try
				{
					SetTheMementoDataToClients( dataList, clientDataTypes );
					// Recorded only if every memento was set, because an exception skips this
					// line.
					LastImportNames.SetLastImportPathData(clientDataTypes, filePaths.ToArray());
				}
				finally
				{
					// ImportEnded is raised even if setting a memento throws, so listeners always
					// see a start with a matching end.
					CallImportEnded(clientDataTypes);
				}
				m_highlightedPath = filePaths.FirstOrDefault();
				SendStatusBarOkMessge(e.ImportCmdDatas, "Imported configuration");
			}
			catch (Exception exception)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "DoImportMementoFromFile: Exception {0}", exception);
				m_lastCommandUserErrorStr = "Error during Offline Import operation.";
			}
			finally
			{
				CheckForCommandError();
				SetBrowserUiEnabled(true);
			}
		}

		private List<Memento> GetTheExportMementosFromClients( IEnumerable<ClientDataType> clientDataTypes )
		{
			List<Memento> mementos = new List<Memento>();
			foreach ( var type in clientDataTypes )
			{
				var mem = m_service.GetClientMemento(type);
				if (mem == null)
				{
					throw new NullReferenceException("Null memento from client " + type.ToString());
				}
				mementos.Add(mem);
			}
			return mementos;
		}

		private void SetTheMementoDataToClients( Memento[] mementos, ClientDataType[] clientTypes )
		{
			// Pairs by index: the i-th memento goes to the i-th client type, and both arrays were
			// built in the order of ImportCmdDatas.
			for (int i = 0; i < clientTypes.Length; i++)
			{
				m_service.SetClientMemento(clientTypes[i], mementos[i]);
			}
		}

		private string AddFileExtensionForClient( ClientDataType type, string path )
		{
			string extn = Reader.GetFileExtensionForClientType(type);
			return path + '.' + extn;
		}

		private void CheckForCommandError()
		{
			// Whitespace-only text counts as no error. Resetting the text to empty keeps the next
			// command from showing the message again.
			if ( !String.IsNullOrWhiteSpace( m_lastCommandUserErrorStr ) )
			{
				ReportError( m_lastCommandUserErrorStr );
				m_lastCommandUserErrorStr = "";
			}
		}

		private void SendStatusBarOkMessge( IEnumerable<OfflineConfigCmdData> cmdDatas, string msg )
		{
			// Sends one status message per command entry, naming the client type and only the
			// file-name part of its path.
			foreach (var cmdData in cmdDatas)
			{
				StatusBar.SendMessage(new StatusMsgEventArgs(string.Format(msg + " for {0} to {1}", cmdData.DataType.ToDescription(), Path.GetFileName(cmdData.FilePath)), MsgAssignerArgs.StatusMessageDuration.Medium));
			}
		}

		private void CallImportStarted(IEnumerable<ClientDataType> types)
		{
			if (ImportStarted != null)
			{
				ImportStarted(this, new ConfigImportEventArgs(types));
			}
		}

		private void CallImportEnded(IEnumerable<ClientDataType> types)
		{
			if (ImportEnded != null)
			{
				ImportEnded(this, new ConfigImportEventArgs(types));
			}
		}

		private void OnCommandInProgress( object sender, CommandProgressEventArgs e )
		{
			// Keeps the dialog launcher informed of the command currently in progress.
			m_dialogLauncher.SetCommandInProgress( e.Command );
		}
	}
}
