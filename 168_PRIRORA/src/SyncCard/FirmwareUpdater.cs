/*
 * Manages sync-card connections and firmware for the display layer. ConnectionHandler guards one
 * raw stream behind a lock so status queries, listing and closing can run from different threads
 * and the finalizer. SyncCardFirmwareUpdater reads the required firmware version from a text file
 * beside the executable and publishes current versus required versions through a display function,
 * while a second, trigger-type function starts an update on a worker thread. The update runs
 * through FirmwareUpdateRunner against the connection held by SyncCardManager, relays progress
 * percentages to a popup, and on success asks the card for its new version so the version display
 * refreshes.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace SyncCard
{
   #region ConnectionHandler
   /// <summary>
   /// Holds one card connection and its description. All access to the connection goes through
   /// categorySet, because the finalizer and callers on other threads can close it.
   /// </summary>
   abstract class ConnectionHandler
   {
      protected ConnectionHandler( string name )
      {
         m_name = name;
      }

      private static readonly SeverityTraceSource traceSource = new SeverityTraceSource( "ConnectionHandler" );

      private const string ClosingConnectionFormat = "CloseConnection: Closing connection {0}";
      private const string AlreadyClosedMessage    = "CloseConnection: Asked to close already closed card.";
      private const string DescriptionFormat       = "FTDI Description: {0}";
      private const string UpdatingFirmwareFormat  = "Updating Firmware: {1}";
      private const string ConnectionNullMessage   = "Connection: Connection NULL.";
      private const string ConnectionHeader        = "Connection:";

      /// <summary>
      /// The finalizer closes any connection still open. A connection already closed is left
      /// alone, and a failure while closing is ignored, so it cannot end the process.
      /// </summary>
      ~ConnectionHandler()
      {
         // Checked first so finalizing a handler that was already closed does not log the
         // already-closed error from ClearAssembly.
         if( versionCollection == null )
            return;
         try
         {
            ClearAssembly();
         }
         catch( Exception )
         {
         }
      }

      /// <summary>
      /// True only when a stream exists and reports ConnectionOpen; it is read under the lock, so
      /// it waits while ClearAssembly is closing the stream.
      /// </summary>
      public bool ViewNode
      {
         get
         {
            lock( categorySet )
            {
               return ( versionCollection != null && versionCollection.ConnectionOpen );
            }
         }
      }

      public virtual void ListEmulator( string indent )
      {
         Console.WriteLine( indent + string.Format( CultureInfo.CurrentCulture, DescriptionFormat, firstName == null ? "No description. Not Connected?" : firstName ) );
         // The format becomes "{0}Updating Firmware: {1}", so the indent is prefixed to the
         // sessionToken value; with indent "  " and false it prints "  Updating Firmware: False".
         Console.WriteLine( string.Format( CultureInfo.CurrentCulture, "{0}" + UpdatingFirmwareFormat, indent, sessionToken ) );

         // The stream is listed under the lock so it cannot be closed mid-listing; its own listing
         // is indented two more spaces.
         lock( categorySet )
         {
            if( versionCollection == null )
            {
               Console.WriteLine( indent + ConnectionNullMessage );
               return;
            }

            Console.WriteLine( indent + ConnectionHeader );
            versionCollection.Show( indent + "  " );
         }
      }

      /// <summary>
      /// Closes and releases the stream, then clears the description so ViewNode turns false and
      /// ListEmulator reports no description; a second call only logs an error.
      /// </summary>
      internal void ClearAssembly()
      {
         lock( categorySet )
         {
            if( versionCollection == null )
            {
               traceSource.TraceEvent( System.Diagnostics.TraceEventType.Error, 0, AlreadyClosedMessage );
               return;
            }

            traceSource.TraceEvent( System.Diagnostics.TraceEventType.Information, 0, ClosingConnectionFormat, versionCollection.DeviceCommunication.Identifier );
            versionCollection.Close();
            versionCollection = null;
            firstName                 = null;
         }
      }

      internal string OrderOptions
      {
         get
         {
            return m_name;
         }
      }

      /// <summary>
      /// Printed by ListEmulator; nothing in this class sets it.
      /// </summary>
      protected bool sessionToken;
      /// <summary>
      /// Open stream, or null once closed; within this class it is read and replaced under
      /// categorySet, apart from the finalizer's null check.
      /// </summary>
      protected SyncCardStreamRaw versionCollection;
      protected readonly string m_name;
      protected string firstName;
      /// <summary>
      /// Lock object for versionCollection and firstName; readonly so every lock uses the same
      /// instance.
      /// </summary>
      protected readonly object categorySet = new object();
   }
   #endregion ConnectionHandler

   #region SyncCardFirmwareUpdater
   internal sealed class SyncCardFirmwareUpdater
   {
      /// <summary>
      /// Reads the required version once at construction; the update function created here receives
      /// the full firmware path and this updater and is not kept in a field.
      /// </summary>
      public SyncCardFirmwareUpdater()
      {
         m_requiredVersion = ReadRequiredVersion( RequiredVersionFile );
         m_versionData = new SyncCardFirmwareUpdater.FirmwareVersionFunction();

         new SyncCardFirmwareUpdater.FirmwareUpdateFunction( Path.Combine( ProcessUtil.ExecutableDirectory, FirmwareFile ), this );
      }

      private const string RequiredVersionFile = @"SyncCardFirmware\Firmware022Version.txt";
      private const string FirmwareFile        = @"SyncCardFirmware\Firmware022.bin";
      private static readonly SeverityTraceSource traceSource = new SeverityTraceSource( "SyncCardFirmwareUpdater", System.Diagnostics.SourceLevels.Information );

      private readonly SyncCardFirmwareUpdater.FirmwareVersionFunction m_versionData;
      /// <summary>
      /// Zero when the version file could not be read; ShowVersion then shows it as empty.
      /// </summary>
      private readonly UInt16 m_requiredVersion;
      private UInt16 m_firmwareVersion;

      /// <summary>
      /// Setting the current version pushes a new status to the version display: matching the
      /// required version reports up to date with no update offered, and any other value, older or
      /// newer, offers an update; for example 21 against 22 offers one.
      /// </summary>
      public UInt16 DeployAddin
      {
         get
         {
            return m_firmwareVersion;
         }

         set
         {
            m_firmwareVersion = value;

            if( m_firmwareVersion == m_requiredVersion )
            {
               m_versionData.ShowVersion( m_firmwareVersion, m_requiredVersion, "Up to date", false );
            }
            else
            {
               m_versionData.ShowVersion( m_firmwareVersion, m_requiredVersion, "Press and hold button to start update (refer to install notes)", true );
            }
         }
      }

      /// <summary>
      /// Skips the first line and parses the second as an unsigned 16-bit number with invariant
      /// culture. A missing file, a non-number or a value above 65535 is logged and gives 0,
      /// because result is never assigned; a file with fewer than two lines gives 0 without a log
      /// entry.
      /// </summary>
      private static UInt16 ReadRequiredVersion( string fileName )
      {
         ushort result = 0;

         string path = Path.Combine( ProcessUtil.ExecutableDirectory, fileName );

         try
         {
            using( StreamReader reader = new StreamReader( path ) )
            {
               reader.ReadLine();

               // The following line has the firmware version.
               string line = reader.ReadLine();

               if( line != null )
               {
                  result = UInt16.Parse( line, CultureInfo.InvariantCulture );
               }
            }
         }
         catch( Exception e )
         {
            traceSource.TraceEvent( System.Diagnostics.TraceEventType.Error, 0, "ReadRequiredVersion: file '{0}' failed with '{1}'", path, e.Message );
         }

         return result;
      }

      /// <summary>
      /// Display-only function: Input ignores incoming values, and ShowVersion sends a single
      /// VersionData row to the displays.
      /// </summary>
      private sealed class FirmwareVersionFunction : AssignerFunction
      {
         public FirmwareVersionFunction() : base( FunctionName, AssignerRegularity.Singular, 0, 0, DisplayAs.SYNCCARD_FIRMWARE_VERSION, null, InputValidity.Integer, OutputValidity.None, DisplayUnits.None, LedColourType.RED_GREEN, true )
         {
         }

         const string FunctionName = "SyncCardFirmwareVersionData";

         public void ShowVersion( UInt16 currentVersion, UInt16 requiredVersion, string status, bool updateAvailable )
         {
            // A zero version, such as an unread required version, is shown as an empty string
            // rather than 0.
            string current      = currentVersion == 0 ? string.Empty : currentVersion.ToString( CultureInfo.InvariantCulture );
            string required           = requiredVersion == 0 ? string.Empty : requiredVersion.ToString( CultureInfo.InvariantCulture );
            // The row label depends on the product family.
            string name = Options.Options.IsBroadcastFamily ? "TCM1 Main" : "Sync Card Main";
            VersionListValueEventArgs versionList  = new VersionListValueEventArgs( new VersionData[] { new VersionData( name, current, required, status, updateAvailable, "Update", 0, 0, 0, null ) } );
            SendToDisplays( versionList );
         }
                 
         protected override void Input( ValueEventArgs e ) { }
      }

      /// <summary>
      /// Trigger function: a press logs current and required versions and starts the update on the
      /// thread pool so the input path is not blocked.
      /// </summary>
      private sealed class FirmwareUpdateFunction : AssignerFunction
      {
         private readonly string m_firmwareFile;
         private readonly SyncCardFirmwareUpdater m_firmwareUpdater;

         public FirmwareUpdateFunction( string firmwareFile, SyncCardFirmwareUpdater firmwareUpdater ) : base( FunctionName, AssignerRegularity.Singular, 0, 0, DisplayAs.SYNCCARD_FIRMWARE_UPDATE, null, InputValidity.Trigger, OutputValidity.None, DisplayUnits.None, LedColourType.RED_GREEN, true )
         {
            m_firmwareFile = firmwareFile;
            m_firmwareUpdater = firmwareUpdater;
         }

         const string FunctionName = "SyncCardFirmwareUpdate";

         /// <summary>
         /// Static, so updates started from any instance run one at a time; a second request waits
         /// for the first to finish and then runs in full.
         /// </summary>
         private static readonly object s_updateLock = new object();

         private void ShowProgress( bool show, string message, int percent )
         {
            SendToDisplays( new ProgressPopupValueEventArgs( show, message, percent, null ) );
         }

         /// <summary>
         /// Static handler that recovers the function from e.Caller; the cast requires the caller
         /// given to UpdateFirmware to be a FirmwareUpdateFunction, which RunUpdateTask passes.
         /// </summary>
         private static void OnProgress( object sender, FirmwareUpdateProgressEventArgs e )
         {
            ( (FirmwareUpdateFunction) e.Caller ).ShowProgress( true, "Updating...", e.ProgressPercent );
         }

         protected override void Input( ValueEventArgs e ) 
         {
            traceSource.TraceEvent( System.Diagnostics.TraceEventType.Information, 0, "User requested update of Sync Card firmware. Current version {0} Required version {1}", m_firmwareUpdater.m_firmwareVersion, m_firmwareUpdater.m_requiredVersion );
            Task.Run( new Action( RunUpdate ) );
         }

         /// <summary>
         /// Shows the popup at 0%, runs the update, and on success closes it at 100% and re-reads
         /// the version from the card; on failure it closes it at 0%.
         /// </summary>
         private static void RunUpdateTask( FirmwareUpdateFunction function )
         {
            try
            {
               ThreadManager.AddAndSetDebugName( "RunUpdateTask" );

               lock( s_updateLock )
               {
                  traceSource.TraceEvent( System.Diagnostics.TraceEventType.Information, 0, "Beginning update of Sync Card firmware." );
                  function.ShowProgress( true,   "Update Sync Card firmware...", 0 );

                  FirmwareUpdateRunner runner = new FirmwareUpdateRunner();

                  if( runner.UpdateFirmware( function, OnProgress, function.m_firmwareFile ) )
                  {
                     traceSource.TraceEvent( System.Diagnostics.TraceEventType.Information, 0, "Update of Sync Card firmware successful." );
                     function.ShowProgress( false,  "Update of Sync Card firmware successful", 100 );

                     try
                     {
                        // Assigning DeployAddin refreshes the version display; an exception while
                        // querying the card is logged and does not turn the completed update into
                        // a failure.
                        function.m_firmwareUpdater.DeployAddin = Singleton<global::PRIRORA.SyncCard.SyncCardManager>.Instance.UnregisterActionAndDeleteImage.NavigateIcon();
                     }
                     catch( Exception exception )
                     {
                        traceSource.TraceEvent( System.Diagnostics.TraceEventType.Error, 0, string.Format( CultureInfo.CurrentCulture, "RunUpdateTask: Failed to request firmware version after update: {0}", exception ) );
                     }
                  }
                  else
                  {
                     traceSource.TraceEvent( System.Diagnostics.TraceEventType.Error, 0, "Update of Sync Card firmware failed." );
                     function.ShowProgress( false,  "Update of Sync Card firmware failed", 0 );
                  }
               }
            }
            catch( Exception e )
            {
               traceSource.TraceEvent( System.Diagnostics.TraceEventType.Error, 0, "RunUpdateTask: Got exception {0}", e );
               // Exceptions are logged and rethrown only when the process is set to end on
               // unhandled exceptions; otherwise the task ends quietly.
               if( ProcessUtil.UnhandledExceptionsTerminateProcess )
               {
                  throw;
               }
            }
            finally
            {
               // Runs on every path so the debug name set at the start of the task is cleared.
               ThreadManager.ClearDebugName();
            }
         }

         private void RunUpdate()
         {
            RunUpdateTask( this );
         }
      }

      /// <summary>
      /// Carries the object passed to UpdateFirmware alongside the percentage.
      /// </summary>
      private class FirmwareUpdateProgressEventArgs : EventArgs
      {
         public FirmwareUpdateProgressEventArgs()
         {
         }

         public object Caller { get; set; }

         public int ProgressPercent { get; set; }
      }

      /// <summary>
      /// A new runner is created for each update, so its caller and subscription belong to that
      /// update only.
      /// </summary>
      private sealed class FirmwareUpdateRunner
      {
         public FirmwareUpdateRunner()
         {
         }

         /// <summary>
         /// Keeps the caller and subscribes the handler only for the duration of the call, so
         /// progress raised after it returns finds no handler and is dropped. Returns false when
         /// the manager has no connection.
         /// </summary>
         public bool UpdateFirmware( object caller, EventHandler<FirmwareUpdateProgressEventArgs> progressHandler, string firmwareFile )
         {
            traceSource.TraceEvent( System.Diagnostics.TraceEventType.Information, 0, "SyncCardManager: Sync card firmware update requested using file \"{0}\"", firmwareFile );

            bool flag = false;

            m_caller           =  caller;
            FirmwareUpdated    += progressHandler;

            SyncCardConnection syncCard = Singleton<global::PRIRORA.SyncCard.SyncCardManager>.Instance.UnregisterActionAndDeleteImage;

            if( syncCard != null )
            {
               // The card reports progress to OnFirmwareUpdateProgress, which adds the caller
               // before forwarding.
               flag = syncCard.RemoveVector( firmwareFile, OnFirmwareUpdateProgress );
            }
            else
            {
               traceSource.TraceEvent( System.Diagnostics.TraceEventType.Error, 0, "UpdateFirmware: No sync card to update" );
            }

            FirmwareUpdated    -= progressHandler;
            m_caller           =  null;

            return flag;
         }

         private event EventHandler<FirmwareUpdateProgressEventArgs> FirmwareUpdated;

         /// <summary>
         /// Repackages the card's percentage with m_caller so a static handler such as OnProgress
         /// can reach the object that started the update.
         /// </summary>
         private void OnFirmwareUpdateProgress( object sender, SyncCardConnection.FirmwareProgressEventArgs e )
         {
            if( FirmwareUpdated != null )
            {
               FirmwareUpdated( this, new FirmwareUpdateProgressEventArgs() { Caller = m_caller, ProgressPercent = e.ProgressPercent } );
            }
         }

         object m_caller;
      }
   }
   #endregion SyncCardFirmwareUpdater
}
