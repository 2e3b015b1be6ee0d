/*
 * Exposes a file browser for patch files as an assigner function shown as a file data stream.
 * Display input is passed to a ProjectPaneEditor that is built with this object as its handler.
 * The browser reports back through SendBrowseData, which forwards to displays, and through
 * ReportError, which posts a long-duration error message. A separate listener on showfile command
 * details makes the browser rebuild its stream after each READ command. DirectoryEditorPaneEditor
 * decides the names shown for browser entries.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.TalbeVik.Platform.FileSystem;
using System.Diagnostics.CodeAnalysis;

namespace PatchRouting
{
	internal class NetworkDictionaryPaneEditor : AssignerFunction, IFileBrowserDisplayHandler
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="NetworkDictionaryPaneEditor">NetworkDictionaryPaneEditor</see> class.
		/// </summary>
		[SuppressMessage ("Microsoft.Performance", "CA1806", Justification = "No need to save reference - object retrieved in eventHandler")]
		public NetworkDictionaryPaneEditor (string name, AssignerRegularity regularity, int index, int subIndex, ValueEventArgs initialValue = null, InputValidity inputValidity = InputValidity.IGNORED, OutputValidity outputValidity = OutputValidity.IGNORED, DisplayUnits displayUnits = DisplayUnits.NONE, LedColourType ledColour = LedColourType.OFF, bool enabled = true)
			: base (name, regularity, index, subIndex, DisplayAs.FILE_DATA_STREAM | DisplayAs.CONSCIOUS, initialValue, inputValidity, outputValidity, displayUnits, ledColour, enabled)
		{
			//must construct here so that inputs know how to validate
			fileBrowser = new ProjectPaneEditor (this, new DirectoryEditorPaneEditor (), true);
			fileBrowser.UpdateBrowser ();
			// Subscribing after fileBrowser is assigned means that any command notification
			// handled by RebuildAssembly finds the browser already in place.
			JoinGroup ();
		}

		private readonly ProjectPaneEditor fileBrowser;

		/// <summary>
		/// Called when a new value is received
		/// </summary>
		protected override void Input (ValueEventArgs e)
		{
			fileBrowser.InputFromDisplay (e);
		}

		public void SendBrowseData (ValueEventArgs guiData)
		{
			SendToDisplays (guiData);
		}

		public void ReportError(string errorStr)
		{
			AllSendMessage(new ErrorMsgEventArgs (errorStr, MsgAssignerArgs.StatusMessageDuration.LONG));
		}

		/// <summary>
		/// Listen for showfile command details
		/// </summary>
		private void JoinGroup ()
		{
			AutoEventAssignerControl listener = new AutoEventAssignerControl ("PatchRoutingShowfileCommandStatusListener", AssignerRegularity.REGULARITY_CONTROL | AssignerRegularity.INPUT | AssignerRegularity.OUTPUT, 0, 0);
			listener.DisplayChanged += RebuildAssembly;
			Assigner.TheAssigner.AssignByName (listener,
	   "ShowfileCommandDetails",
	   AssignerRegularity.INPUT,
	   0, 0, AssignerFunctionLocation.Prirora);
		}

		private void RebuildAssembly (object sender, System.EventArgs e)
		{
			// Event args of any other type, or commands other than READ, leave the browser
			// untouched.
			CommandDetailsValueEventArgs details = e as CommandDetailsValueEventArgs;

			if (details != null && details.CmdType == CommandType.READ)
			{
				fileBrowser.RebuildStream ();
			}
		}

		public class DirectoryEditorPaneEditor : DisplayNameCreator
		{
			public DirectoryEditorPaneEditor ()
			{ }

			public override void MakeDisplayName (DirItem di)
			{
				// LastIndexOf gives -1 when the item name has no dot.
				SetNameAndExtension (di, di.ItemName.LastIndexOf ('.'));

				// Directories show their raw item name; files show the display name from their
				// metadata.
				di.UIName = di.IsDirectoryType ? di.ItemName : di.ItemMetaData.DisplayName;
			}
		}
	}
}
