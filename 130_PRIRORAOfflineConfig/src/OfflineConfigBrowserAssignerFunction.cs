/*
 * Exposes the offline-config file browser as an assigner function shown as a file navigator.
 * Display input is forwarded to an OfflineConfigCommandHandler created in the constructor. The
 * handler calls back through SendBrowseData and ReportError to reach the displays.
 */
using PRIRORA.AssignerLib;
using PRIRORA.ModalDialogLib;
using PRIRORA.NetworkTypes;
using PRIRORA.TalbeVik.Platform.FileSystem;
using MsgAssignerArgs = PRIRORA.NetworkTypes.MsgAssignerArgs;

namespace PRIRORA.OfflineConfig
{
	public class OfflineConfigBrowserAssignerFunction : AssignerFunction, IFileBrowserDisplayHandler
	{
		private readonly BlockingDialogLauncher m_fileDialogLauncher = new BlockingDialogLauncher();

		public OfflineConfigBrowserAssignerFunction( string name, AssignerRegularity regularity, int regular, int index, OfflineConfigService service )
			: base( name, 
					regularity, 
					regular, 
					index, 
					DisplayAs.FileNavigator,
					null, 
					InputValidity.ConfirmDeleteOnly, 
					OutputValidity.ConfirmDeleteOnly, 
					DisplayUnits.NONE, 
					LedColourType.OFF, 
					true )
		{
			// The handler receives this object as its display handler, so the two objects
			// reference each other.
			CommandHandler = new OfflineConfigCommandHandler( this, new NameCreator(), service );
		}

		public OfflineConfigCommandHandler CommandHandler { get; private set; } 

		protected override void Input( ValueEventArgs e )
		{
			CommandHandler.InputFromDisplay( e );
		}

		public void SendBrowseData( ValueEventArgs guiData )
		{
			SendToDisplays( guiData );
		}

		public void ReportError( string errorStr )
		{
			AllSendMessage( new ErrorMsgEventArgs( errorStr, MsgAssignerArgs.StatusMessageDuration.Medium ) );
		}

		public class NameCreator : DisplayNameCreator
		{
			public NameCreator() { }

			/// <summary>
			/// Directories keep their item name as the shown name, while files show the display
			/// name from their metadata.
			/// </summary>
			public override void MakeDisplayName( DirItem di )
			{
				SetNameAndExtension(di, di.ItemName.LastIndexOf( '.' ) );
				di.UIName = di.IsDirectoryType ? di.ItemName : di.ItemMetaData.DisplayName;
			}
		}
	}
}
