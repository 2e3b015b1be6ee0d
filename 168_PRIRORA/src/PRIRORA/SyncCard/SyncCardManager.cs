/*
 * Acts as the application's single sync-card endpoint: it re-raises MIDI, GPI and timecode traffic
 * from a registered card connection as its own events, and forwards outgoing MIDI, GPI output,
 * frame-rate and timecode-source requests to that connection. A connection is attached by
 * CleanPcitureAndDeleteImage, which subscribes the three relay handlers and marks the card
 * detected. The last GPI states, frame rate and timecode source sent are kept in fields whether or
 * not a card is online, so ResendValues can replay them once a connection is available. Send calls
 * report success when no card is attached or it is offline.
 */
using System;
using PRIRORA.UtilsLib;
using PRIRORA.ValdaRio;
using PRIRORA.SyncCardInterface;
using PRIRORA.Severity;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.GpioLib;
using PRIRORA.NetworkTypes.MidiLib;
using PRIRORA.NetworkTypes.TimecodeLib;

namespace PRIRORA.SyncCard
{
   public class SyncCardManager : Singleton<SyncCardManager>, ISyncCard
   {

      #region Constructors and Destructors
      /// <summary>
      /// The firmware updaters are created before the library check, so they exist even when the
      /// constructor returns early; only the SyncCardCommands object, which is given this manager
      /// and not kept in a field, depends on the check.
      /// </summary>
      public SyncCardManager()
      {
         syncCardUpdater = new global::SyncCard.SyncCardFirmwareUpdater();
         syncCardCoreUpdater = new global::SyncCard.SyncCardCoreFirmwareUpdater();

         if( !PriroraDeviceDetector.DeviceDetectorsRegisteredAndHasLibrary() )
         {
            traceSource.TraceEvent( System.Diagnostics.TraceEventType.Warning, 0, "Could not find FTDI library" );
            return;
         }
         new global::SyncCard.SyncCardCommands( this );
      }

      private static readonly SeverityTraceSource traceSource = new SeverityTraceSource( "SyncCardManager" );

      private readonly global::SyncCard.SyncCardFirmwareUpdater syncCardUpdater;
      private readonly global::SyncCard.SyncCardCoreFirmwareUpdater syncCardCoreUpdater;
      private bool isDetected;
      /// <summary>
      /// Last GPI output collection sent; SendSingleGpiOututState adds to this same instance, and
      /// ResendValues replays it.
      /// </summary>
      private GpioCollection gpiOuputStates;
      /// <summary>
      /// Last frame rate and timecode source requested; each is null until first set, and
      /// ResendValues skips a null one.
      /// </summary>
      private eFrameRate? requested;
      private TimecodeSourceNames? source;
      private global::SyncCard.SyncCardConnection testCard;
      #endregion

      #region Properties

      internal global::SyncCard.SyncCardFirmwareUpdater SyncCardFirmwareUpdater
      {
         get
         {
            return syncCardUpdater;
         }
      }

      internal global::SyncCard.SyncCardCoreFirmwareUpdater SyncCardCoreFirmwareUpdater
      {
         get
         {
            return syncCardCoreUpdater;
         }
      }

      public event EventHandler<RawMidiDataEventArgs> RawMidiDataArrived;

      public event EventHandler<GpiInputDataEventArgs> GpiInputDataArrived;

      public event EventHandler<TimecodeDataEventArgs> TimecodeDataArrived;

      public event EventHandler SyncCardDetected;

      public bool SyncCardIsDetected
      {
         get
         {
            return isDetected;
         }

         private set
         {
            isDetected = value;
         }
      }
      #endregion Properties

      #region Private methods

      /// <summary>
      /// Adopts a connection as the current card: subscribes to its MIDI, GPI-input and
      /// once-per-frame events, then marks the card detected and raises SyncCardDetected.
      /// </summary>
      internal void CleanPcitureAndDeleteImage( global::SyncCard.SyncCardConnection testCard )
      {
         this.testCard = testCard;
         this.testCard.ChangeAssistant.ReceivedRawMidiData += OnRawMidiData;
         this.testCard.DisposeTemplate.ReceivedGpiInputData += OnGpiInputData;
         this.testCard.EnableDatabase.ReceivedOncePerFrameData += OnOncePerFrameData;
         OnSyncCardDetected();
      }

      /// <summary>
      /// Converts each once-per-frame report into TimecodeDataEventArgs carrying only its frame
      /// rate and timecode.
      /// </summary>
      void OnOncePerFrameData( object sender, OncePerFrameDataEventArgs e )
      {
         if( TimecodeDataArrived != null )
         {
            TimecodeDataArrived( sender, new TimecodeDataEventArgs() { FrameRate = e.FrameRate, Timecode = e.Timecode } );
         }
      }

      void OnGpiInputData( object sender, GpiInputDataEventArgs e )
      {
         if( GpiInputDataArrived != null )
         {
            GpiInputDataArrived( sender, e );
         }
      }

      /// <summary>
      /// Re-wraps the raw bytes in RawMidiDataEventArgs; the sender passed on is the connection's
      /// sender, not this manager.
      /// </summary>
      void OnRawMidiData( object sender, RawDataEventArgs e )
      {
         if( RawMidiDataArrived != null )
         {
            RawMidiDataArrived( sender, new RawMidiDataEventArgs() { RawMidiData = e.Data } );
         }
      }

      /// <summary>
      /// The flag is set before the event is raised so handlers already see SyncCardIsDetected as
      /// true; nothing in this class sets it back to false.
      /// </summary>
      void OnSyncCardDetected()
      {
         SyncCardIsDetected = true;
         if( SyncCardDetected != null )
         {
            SyncCardDetected( this, EventArgs.Empty );
         }
      }

      /// <summary>
      /// Current card connection, or null before any connection has been adopted; every send path
      /// reads it once into a local.
      /// </summary>
      internal global::SyncCard.SyncCardConnection UnregisterActionAndDeleteImage
      {
         get
         {
            return testCard;
         }
      }
      #endregion Private methods

      #region ISyncCard methods
      public bool SendMidiMessage( MidiMessage midiMessage )
      {
         global::SyncCard.SyncCardConnection syncCard = UnregisterActionAndDeleteImage;

         // Returns true without sending when no card is attached or it is offline, so only an
         // online card's own send result can yield false. MIDI messages are not stored, so
         // ResendValues cannot replay them.
         return ( syncCard == null || !syncCard.ViewNode ) || syncCard.ChangeAssistant.SendMidiMessage( midiMessage );
      }

      public bool SendGpiOutputStates( GpioCollection gpiOuputStates )
      {
         // Stored before the online check so the states survive until ResendValues.
         this.gpiOuputStates = gpiOuputStates;

         global::SyncCard.SyncCardConnection syncCard = UnregisterActionAndDeleteImage;

         return ( syncCard == null || !syncCard.ViewNode ) || syncCard.DisposeTemplate.SendGpiOutputStates( gpiOuputStates );
      }

      /// <summary>
      /// Builds on the last collection sent, or on twelve GPIOs numbered 1 to 12 all NotSet, adds
      /// the given GPIO and sends the whole set; for example with nothing sent yet, setting GPIO 3
      /// adds it to those twelve NotSet entries before sending.
      /// </summary>
      public bool SendSingleGpiOututState( Gpio gpio )
      {
         GpioCollection gpios;

         if( gpiOuputStates != null )
         {
            gpios = gpiOuputStates;
         }
         else
         {
            gpios = new GpioCollection();

            for( int i = 1; i <= 12; ++i )
            {
               gpios.AddGpio( new Gpio( i, Gpio.State.NotSet ) );
            }
         }
         // When a collection was already stored, this modifies that same stored instance before it
         // is sent and stored again.
         gpios.AddGpio( gpio );

         return SendGpiOutputStates( gpios );
      }

      public bool SendFrameRate( eFrameRate requested )
      {
         this.requested = requested;

         global::SyncCard.SyncCardConnection syncCard = UnregisterActionAndDeleteImage;

         return syncCard == null || !syncCard.ViewNode || syncCard.EnableDatabase.SendFrameRate( requested );
      }

      public bool SendTimecodeSource( TimecodeSourceNames source )
      {
         // Sources outside SyncCardConstants.SupportedSourceNames are rejected with false and are
         // not stored, so an earlier valid source is kept for ResendValues.
         if( !TimecodeSourceNamesHelper.ValidSourceToSet( source, SyncCardConstants.SupportedSourceNames ) )
         {
            traceSource.TraceEvent( System.Diagnostics.TraceEventType.Error, 0, string.Format( "SendTimecodeSource: Attempt to send bad timecode source value: {0}", source ) );
            return false;
         }

         this.source = source;

         global::SyncCard.SyncCardConnection syncCard = UnregisterActionAndDeleteImage;

         return syncCard == null || !syncCard.ViewNode || syncCard.EnableDatabase.SendTimecodeSource( source );
      }

      /// <summary>
      /// Replays stored GPI states, then frame rate, then timecode source; each step runs even if
      /// an earlier one fails, and a value never set is skipped. Because each Send method stores
      /// its argument again, the stored values stay unchanged.
      /// </summary>
      public void ResendValues()
      {
         global::SyncCard.SyncCardConnection syncCard = UnregisterActionAndDeleteImage;

         // If not connected
         if( syncCard == null )
         {
            traceSource.TraceEvent( System.Diagnostics.TraceEventType.Error, 0, "ResendValues: Asked to resend values but no Sync Card registered." );
            return;
         }
         
         // If disconnected
         if( !syncCard.ViewNode )
         {
            traceSource.TraceEvent( System.Diagnostics.TraceEventType.Error, 0, "ResendValues: Asked to resend values but Sync Card is offline." );
            return;
         }

         // Resend GPO data.
         if( gpiOuputStates != null && !SendGpiOutputStates( gpiOuputStates ) )
         {
            traceSource.TraceEvent( System.Diagnostics.TraceEventType.Error, 0, "ResendValues: Failed to resend GPI Output states. " + ( gpiOuputStates == null ? "No states." : gpiOuputStates.ToString() ) );
         }

         // Resend frame rate.
         if( requested != null && !SendFrameRate( (eFrameRate) requested ) )
         {
            traceSource.TraceEvent( System.Diagnostics.TraceEventType.Error, 0, "ResendValues: Failed to resend frame rate. " + ( requested != null ? requested.ToString() : "No value" ) );
         }

         // Resend timecode source
         if( source != null && !SendTimecodeSource( (TimecodeSourceNames) source ) )
         {
            traceSource.TraceEvent( System.Diagnostics.TraceEventType.Error, 0, "ResendValues: Failed to resend timecode source " + ( source != null ? source.ToString() : "No value" ) + "." );
         }
      }
      #endregion ISyncCard methods
   }
}
