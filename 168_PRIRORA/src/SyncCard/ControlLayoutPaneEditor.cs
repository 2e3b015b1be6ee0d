/*
 * Drives one sync card over an ActivatorServicePaneEditor link. It owns GPIO, MIDI and timecode
 * port helpers, sends numbered requests built with SyncCardTxMessage, reads the replies returned
 * by ChangeDomain, and raises events for messages the card sends unasked. ClearReference must run
 * first: it stores the link in firstMessage, maps incoming message codes to handlers here and in
 * the port helpers, and sends the first setup commands. Most methods that talk to the card lock
 * rootFont, give up when ToggleWindow is false, and refuse while nodeCollection is set during a
 * firmware download. The static EnableContext brings a newly found card into main program mode,
 * and UncheckDeployment streams a firmware file to the card in 16-byte chunks.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using PRIRORA.Severity;
using PRIRORA.SyncCard;
using PRIRORA.SyncCard.Gpi;
using PRIRORA.SyncCard.Midi;
using PRIRORA.UtilsLib;

namespace SyncCard
{
	/// <summary>
	/// Serves both as the editor for this card and as the IProvidesPortComms sender that the port
	/// helpers receive as their owner.
	/// </summary>
	internal class ControlLayoutPaneEditor : EmulatorEditorPaneEditor, IProvidesPortComms
	{ 
	    #region Constructor

		/// <summary>
		/// Constructor
		/// </summary>
    public ControlLayoutPaneEditor(String parentIndicator) : base(parentIndicator)
		{
			// Each helper is given this instance so it can send through the methods below; the
			// getters assert non-null, so these must be assigned before any getter runs.
			InsertDatabase = new GpioPort(this);
			ListConnection = new MidiPort(this);
			InsertPage = new TimecodePort( this );
		}

	    #endregion

	    #region Private Members

		/// <summary>
		/// Backing fields for the three port helpers, set in the constructor and replaceable
		/// through the setters.
		/// </summary>
		private GpioPort mGpioPort;
		private MidiPort mMidiPort;
		private TimecodePort mTimecodePort;

		/// <summary>
		/// TraceSource carries errors and verbose protocol traces; TraceSourceMessage is created at
		/// Information level and is used for connect and firmware progress messages.
		/// </summary>
		protected static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("SyncCard");
		protected static readonly SeverityTraceSource TraceSourceMessage = new SeverityTraceSource("SyncCard(info)", SourceLevels.Information);

		#endregion

		#region Public Interface

		internal GpioPort InsertDatabase
		{
			get
			{
				// Reading the property before a helper is assigned trips the assertion rather than
				// returning null silently.
				PriroraAssert.Assert(mGpioPort != null);

				return mGpioPort;
			}

			set { mGpioPort = value; }
		}

		public MidiPort ListConnection
		{
			get
			{
				PriroraAssert.Assert(mMidiPort != null);
				return mMidiPort;
			}
			set { mMidiPort = value; }
		}

		public TimecodePort InsertPage
		{
			get
			{
				PriroraAssert.Assert(mTimecodePort != null);
				return mTimecodePort;
			}
			set { mTimecodePort = value; }
		}


		/// <summary>
		/// Prints the base details, then each port under a heading; each port's lines get two extra
		/// spaces, so a prefix of "  " puts port details at "    ".
		/// </summary>
		public override void AddSymbol( String prependingSpace )
		{
			base.AddSymbol( prependingSpace );

			Console.WriteLine(prependingSpace + "Timecode port:");
			InsertPage.Show(prependingSpace + "  ");

			Console.WriteLine(prependingSpace + "Midi port:");
			ListConnection.Show(prependingSpace + "  ");

			Console.WriteLine(prependingSpace + "GPIO port:");
			InsertDatabase.Show(prependingSpace + "  ");
		}

		public void OpenAction()
		{
			// Delegates to the link stored by ClearReference, so it needs that call to have run.
			firstMessage.EditXmlFile();
		}

		/// <summary>
		/// Returns false without sending while nodeCollection is set by a firmware download.
		/// Because of the &amp;&amp; short-circuit, Send is not called at all when ToggleWindow is
		/// false.
		/// </summary>
		public bool SendMessageToHardware(SyncCardTxMessage messageToSend)
		{
			if (messageToSend == null)
			{
				throw new ArgumentNullException("messageToSend", "Message to send cannot be null");
			}

			lock (rootFont)
			{
				if (nodeCollection)
				{
					return false;
				}

				return ToggleWindow && firstMessage.Send(messageToSend);
			}
		}

		/// <summary>
		/// Explicit interface member, reachable only through IProvidesPortComms; same null,
		/// download and ToggleWindow rules as SendMessageToHardware, but sends with FindCommand.
		/// </summary>
		bool IProvidesPortComms.SendMessageWithAckToHardware(SyncCardTxMessage messageToSend)
		{
			if (messageToSend == null)
			{
				throw new ArgumentNullException("messageToSend", "Message to send cannot be null");
			}

			lock (rootFont)
			{
				if (nodeCollection)
				{
					return false;
				}

				return ToggleWindow && firstMessage.FindCommand(messageToSend);
			}
		}

		/// <summary>
		/// Returns null when refused for a download in progress or when ToggleWindow is false;
		/// otherwise returns whatever ChangeDomain gives for the given channel.
		/// </summary>
		SyncCardRxMessage IProvidesPortComms.SendMessageToHardwareAndAwaitResponse(SyncCardTxMessage messageToSend, byte channel)
		{
			if (messageToSend == null)
			{
				throw new ArgumentNullException("messageToSend", "Message to send cannot be null");
			}

			lock (rootFont)
			{
				if (nodeCollection)
				{
					return null;
				}

				if (ToggleWindow)
				{
					return firstMessage.ChangeDomain(messageToSend, channel);
				}

				return null;
			}
		}

		#endregion

		#region Internal methods

		/// <summary>
		/// Binds this editor to a link and serial string and prepares the card, all under rootFont
		/// so no send can run halfway through. The link is stored before any request, because
		/// FindView and RequestCoreStatusVersion send through firstMessage.
		/// </summary>
		internal void ClearReference(ActivatorServicePaneEditor port, string serial)
		{
			lock (rootFont)
			{
				firstMessage = port;
				addressMap = serial;

				TraceSourceMessage.TraceEvent(TraceEventType.Information, 0, "Connecting to sync card " + RemoveVector);

				// GPIO data is requested once during connection, with the flag passed as false.
				InsertDatabase.RequestGpiData(false);

				// Both versions are 0 when the card does not answer, so the firmware updaters then
				// see 0 rather than a real revision.
				Singleton<SyncCardManager>.Instance.SyncCardFirmwareUpdater.ExitOptions = FindView();
				Singleton<SyncCardManager>.Instance.SyncCardCoreFirmwareUpdater.ConnectDevice = RequestCoreStatusVersion();

                // Turn off MIDI timecode output
                InsertPage.WriteMidiTimecodeEnableToEeprom(MidiTimeCodeEnableDisable.Disable);

                // Maps each incoming message code to the handler that consumes it; codes such as
                // 0x8c, 0x8e, 0x8f and 0x92 are left off this list.
                port.RemoveVector(0x80, ProcessCurrentMainStatus);
				port.RemoveVector(0x81, ProcessConfigData);
				port.RemoveVector(0x82, InsertDatabase.ProcessGpioData);
				port.RemoveVector(0x83, InsertPage.CheckLine);
                port.RemoveVector(0x84, InsertPage.InsertDatabase);
                port.RemoveVector(0x85, InsertPage.ListConnection);
                port.RemoveVector(0x86, InsertPage.InsertPage);
				port.RemoveVector(0x87, ProcessLastErrorMessage);
				port.RemoveVector(0x88, InsertPage.OpenAction);
				port.RemoveVector(0x89, InsertPage.ClearReference);
				port.RemoveVector(0x8a, ListConnection.RegisterAddin);
				port.RemoveVector(0x8b, ProcessGeneralStatusData);
                port.RemoveVector(0x8d, ListConnection.ResolveDevice);
                port.RemoveVector(0x90, InsertPage.GenerateDevice);
				port.RemoveVector(0x91, ProcessRawData);
				port.RemoveVector(0x93, InsertPage.EnableContext);
				port.RemoveVector(0xF0, ProcessCurrentCoreStatus);
				port.RemoveVector(0xff, ProcessSystemCommand);

				// Turned on only after the handler table is filled.
				port.WarnOnUnhandledMessage = true;
                                
				// The default timecode source is sent last, while the lock is still held.
				InsertPage.SendTimecodeSource(PRIRORA.SyncCardInterface.SyncCardConstants.DefaultTimecodeSource);
			}
		}

		/// <summary>
		/// Works from core status, where 2 is the main program mode named in the logs and 255 means
		/// no reply. Trace: the first read gives 2, so the card is reset and the method waits 1 s;
		/// the second read gives 0, EnableMainProgram succeeds, and the third read gives 2, so the
		/// reset block is skipped. The main status then reads 2 and the method returns true. Any
		/// other result from the final checks returns false.
		/// </summary>
		internal static bool EnableContext(ActivatorServicePaneEditor serialPort)
		{
			TraceSource.TraceEvent(TraceEventType.Verbose, 0, "StartSyncCard: Getting core status");

			var coreStatus = RequestCoreStatusStatus(serialPort);

			// A card already in main program mode at startup is reset, so the code below always
			// starts from a fresh boot.
			if (coreStatus == 2)
			{
				TraceSource.TraceEvent(TraceEventType.Warning, 0, "StartSyncCard: Resetting card as in main program mode at startup.");

				if (!ResetCard(serialPort))
				{
					TraceSource.TraceEvent(TraceEventType.Error, 0, "StartSyncCard: Failed to reset sync card");
					return false;
				}

				Thread.Sleep(1000); // Give time for the card to reset.
			}

			// Read again because the reset above may have changed the mode; when no reset happened
			// this simply repeats the first read.
			coreStatus = RequestCoreStatusStatus(serialPort);

			if (coreStatus != 2)
			{
				TraceSource.TraceEvent(TraceEventType.Verbose, 0, $"StartSyncCard: Card in mode {coreStatus} not main program. Trying to enter main program mode.");

				// Any mode other than 0, including 255 for no reply, is logged as an error, but
				// the attempt to enter main program mode still goes ahead.
				if (coreStatus != 0)
				{
					TraceSource.TraceEvent(TraceEventType.Error, 0, $"StartSyncCard: Sync card in mode {coreStatus} when discovered.");
				}

				// A failure here is not final: coreStatus stays not 2, so the reset block below
				// gets a second try.
				if (!EnableMainProgram(serialPort))
				{
					TraceSource.TraceEvent(TraceEventType.Error, 0, "StartSyncCard: Failed to enable main program mode. Will try resetting card.");
				}
				else
				{
					coreStatus = RequestCoreStatusStatus(serialPort);
					TraceSource.TraceEvent(TraceEventType.Verbose, 0, $"StartSyncCard: Status is {coreStatus} after enabling main program mode.");
				}
			}

			// Last attempt: reset, wait 1 s, enable the main program, and read back; a mode other
			// than 2 at the end ends the start with false.
			if (coreStatus != 2)
			{
				TraceSource.TraceEvent(TraceEventType.Error, 0, $"StartSyncCard: Resetting card as not in main program mode (in mode {coreStatus}).");

				if (!ResetCard(serialPort))
				{
					TraceSource.TraceEvent(TraceEventType.Error, 0, "StartSyncCard: Failed to reset sync card");
					return false;
				}

				Thread.Sleep(1000); // Give time for the card to reset.

				TraceSource.TraceEvent(TraceEventType.Verbose, 0, "StartSyncCard: Enabling main program mode");

				if (!EnableMainProgram(serialPort))
				{
					TraceSource.TraceEvent(TraceEventType.Error, 0, "StartSyncCard: Failed trying to enable main program mode after reset.");
					return false;
				}

				coreStatus = RequestCoreStatusStatus(serialPort);

				if (coreStatus != 2)
				{
					TraceSource.TraceEvent(TraceEventType.Error, 0, $"StartSyncCard: Sync card not in Main Program mode after reset. Mode is {coreStatus}");
					return false;
				}
			}

			TraceSource.TraceEvent(TraceEventType.Verbose, 0, "StartSyncCard: Getting main status.");

			// The main status reply must also report 2; RequestMainStatusStatus gives 255 on no
			// reply, which fails this check.
			if (RequestMainStatusStatus(serialPort) != 2)
			{
				TraceSource.TraceEvent(TraceEventType.Error, 0, "StartSyncCard: Sync card not in Main Program mode when requesting main status.");
				return false;
			}

			TraceSource.TraceEvent(TraceEventType.Information, 0, "StartSyncCard: Started OK...");

			return true;
		}

		#endregion


		#region Public Commands

		/// <summary>
		/// Resets the card and sets nodeCollection. From then on the send methods and the other
		/// commands refuse to send until FinishProgramDownload clears it, or until a refused or
		/// unanswered download mode request clears it and re-enables the main program. The reset
		/// must come before DisconnectTemplate and the 2 second wait, so the card is back up before
		/// request 114 is sent. The card accepts only when the first payload byte is 1.
		/// </summary>
		private bool EnterFirmwareUpdateMode()
		{
			lock (rootFont)
			{
				if (!ToggleWindow)
				{
					TraceSource.TraceEvent(TraceEventType.Error, 0, "EnterFirmwareUpdateMode: Card not online.");
					return false;
				}

				ViewDrive();
				nodeCollection = true;

				firstMessage.DisconnectTemplate();
				Thread.Sleep(2000);

				var request = SyncCardTxMessage.Allocate(114);
				request.End();
				
				// Sent on channel 255.
				var reply = firstMessage.ChangeDomain(request, 255);

				// The request is handed back with Return as soon as the exchange ends, as in every
				// sender here.
				SyncCardTxMessage.Return(request);

				if (reply != null)
				{
					if ((reply.PayloadBuffer != null) && (reply.PayloadBuffer.Length != 0) && (reply.PayloadBuffer[0] == 1))
					{
						return true;
					}

					TraceSource.TraceEvent(TraceEventType.Error, 0, "EnterFirmwareUpdateMode: Bad response to download mode request.");
				}
				else
				{
					TraceSource.TraceEvent(TraceEventType.Error, 0, "EnterFirmwareUpdateMode: Failed to get response to download mode request.");
				}

				firstMessage.ProcessSolution();
				nodeCollection = false;

				DisconnectControl();

				return false;
			}
		}

		/// <summary>
		/// Must call this after sending a firmware update downloaded in bootloader mode.
		/// </summary>
		private bool FinishProgramDownload()
		{
			// Leaves bootloader mode after a download. A 5-byte reply is read as revision, build
			// date and status. Any reply counts as success whatever status it holds; only a
			// missing reply gives false.
			lock (rootFont)
			{
				if (!ToggleWindow)
				{
					TraceSource.TraceEvent(TraceEventType.Error, 0, "FinishProgramDownload: Card not online.");
					return false;
				}

				bool result = false;

				var request = SyncCardTxMessage.Allocate(116);
				request.End();
				var reply = firstMessage.ChangeDomain(request, 240);
				SyncCardTxMessage.Return(request);

				if (reply != null)
				{
					// Fields are read in wire order: two big-endian ushorts, then one status byte.
					int revision = reply.GetUShortBigEndian();
					int buildDate = reply.GetUShortBigEndian();
					byte status = reply.GetByte();

					SyncCardRxMessage.Return(reply);

					TraceSource.TraceEvent(TraceEventType.Information, 0, "FinishProgramDownload: Core status after download for " +
					                              $"{firstMessage.DeviceCommunication.Identifier}: Revision:{revision:x} " +
					                              $"Build date:{buildDate:x}" +
					                              $" Status:{status:x}");

					result = true;
				}

				// This cleanup runs whether or not a reply came, so once the card is online the
				// download flag is always cleared and the main program is re-enabled.
				firstMessage.ProcessSolution();
				nodeCollection = false;

				DisconnectControl();

				return result;
			}
		}

		/// <summary>
		/// Sends request 32 unless serialPort.RemoveFile is true. On refusal or no reply the
		/// outputs are revision 0, build date 0 and status 255, so a failed read can never look
		/// like mode 2.
		/// </summary>
		private static bool RequestMainStatus( ActivatorServicePaneEditor serialPort, out ushort revision, out ushort buildDate, out byte status )
		{
			if ( !serialPort.RemoveFile )
			{
				var request = SyncCardTxMessage.Allocate( 32 );
				request.End();

				var reply = serialPort.ChangeDomain( request, 128 );

				SyncCardTxMessage.Return( request );

				if ( reply != null )
				{
					revision = reply.GetUShortBigEndian();
					buildDate = reply.GetUShortBigEndian();
					status = reply.GetByte();

					SyncCardRxMessage.Return( reply );

					return true;
				}
			}

			revision = 0;
			buildDate = 0;
			status = 255;

			return false;
		}

		/// <summary>
		/// Returns only the status byte, or 255 when RequestMainStatus fails.
		/// </summary>
		private static byte RequestMainStatusStatus( ActivatorServicePaneEditor serialPort )
		{
			ushort revision;
			ushort buildDate;
			byte status;

			if ( RequestMainStatus( serialPort, out revision, out buildDate, out status ) )
			{
				return status;
			}

			return 255;
		}

		/// <summary>
		/// Returns the main program revision, or 0 when offline or unanswered; ClearReference
		/// stores it in the firmware updater.
		/// </summary>
		public ushort FindView()
		{
			lock ( rootFont )
			{
				if ( !ToggleWindow )
				{
					TraceSource.TraceEvent(TraceEventType.Error, 0, "RequestMainStatusVersion: Card not online.");
					return 0;
				}

				ushort revision;
				ushort buildDate;
				byte status;

				if ( RequestMainStatus( firstMessage, out revision, out buildDate, out status ) )
				{
					return revision;
				}
				return 0;
			}
		}

		/// <summary>
		/// Prints the main status with fixed-width hex, for example revision 0x12 shows as "Rev
		/// 0x0012".
		/// </summary>
		public void DeployGroup()
		{
			lock ( rootFont )
			{
				if ( !ToggleWindow )
				{
					TraceSource.TraceEvent(TraceEventType.Error, 0, "ShowMainStatus: Card not online.");
					return ;
				}

				ushort revision;
				ushort buildDate;
				byte status;

				if ( RequestMainStatus( firstMessage, out revision, out buildDate, out status ) )
				{
					Console.WriteLine($"GetMainStatus for {firstMessage.DeviceCommunication.Identifier}: " +
					                  $"Rev 0x{revision:x4} Build 0x{buildDate:x4} Status 0x{status:x2}");
				}
			}
		}

		/// <summary>
		/// Sends request 112 on channel 240 whatever RemoveFile holds, unlike RequestMainStatus.
		/// The outputs default to 0 on failure, but the wrapper below reports failure as 255, so no
		/// reply never reads as mode 0.
		/// </summary>
		private static bool RequestCoreStatus( ActivatorServicePaneEditor serialPort, out ushort revision, out ushort buildDate,
		                                    out byte status )
		{
			revision = 0;
			buildDate = 0;
			status = 0;

			var request = SyncCardTxMessage.Allocate( 112 );
			request.End();

			var reply = serialPort.ChangeDomain( request, 240 );

			SyncCardTxMessage.Return( request );

			if ( reply != null )
			{
				revision = reply.GetUShortBigEndian();
				buildDate = reply.GetUShortBigEndian();
				status = reply.GetByte();

				SyncCardRxMessage.Return( reply );

				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns the core status byte, or 255 when there is no reply.
		/// </summary>
		private static byte RequestCoreStatusStatus( ActivatorServicePaneEditor serialPort )
		{
			ushort revision;
			ushort buildDate;
			byte status;

			if ( RequestCoreStatus( serialPort, out revision, out buildDate, out status ) )
			{
				TraceSource.TraceEvent(TraceEventType.Verbose, 0, $"RequestCoreStatusStatus: Got status {status}");
				return status;
			}
			return 255;
		}

		/// <summary>
		/// Returns the core revision, or 0 when offline or unanswered; ClearReference gives it to
		/// the core firmware updater.
		/// </summary>
		private ushort RequestCoreStatusVersion()
		{
			lock ( rootFont )
			{
				if ( !ToggleWindow )
				{
					TraceSource.TraceEvent(TraceEventType.Error, 0, "RequestCoreStatusVersion: Card not online.");
					return 0;
				}

				ushort revision;
				ushort buildDate;
				byte status;

				if ( RequestCoreStatus( firstMessage, out revision, out buildDate, out status ) )
				{
					TraceSource.TraceEvent(TraceEventType.Verbose, 0, $"RequestCoreStatusVersion: Got version {revision}");
					return revision;
				}

				return 0;
			}
		}

		/// <summary>
		/// Like DeployGroup but for core status, printed as unpadded hex.
		/// </summary>
		public void SortAddin()
		{
			lock ( rootFont )
			{
				if ( !ToggleWindow )
				{
					TraceSource.TraceEvent(TraceEventType.Error, 0, "ShowCoreStatus: Card not online.");
					return ;
				}

				ushort revision;
				ushort buildDate;
				byte status;

				if ( RequestCoreStatus( firstMessage, out revision, out buildDate, out status ) )
				{
					Console.WriteLine($"GetCoreStatus for {firstMessage.DeviceCommunication.Identifier}: " +
					                  $"Revision:{revision:x} Build date:{buildDate:x} Status:{status:x}");
				}
			}
		}

		/// <summary>
		/// Sends request 117 with Send and returns that result without waiting for any reply;
		/// callers sleep 1 s afterwards so the card can restart. It refuses when serialPort is null
		/// or RemoveFile is true.
		/// </summary>
		private static bool ResetCard( ActivatorServicePaneEditor serialPort )
		{
			if ( serialPort == null )
			{
				TraceSource.TraceEvent(TraceEventType.Error, 0, "ResetCard: Connection null.");
				return false;
			}

			if ( serialPort.RemoveFile )
			{
				TraceSource.TraceEvent(TraceEventType.Error, 0, "ResetCard: Cannot reset because updating firmware.");
				return false;
			}

			var request = SyncCardTxMessage.Allocate( 117 );
			request.End();

			var status = serialPort.Send( request );

			SyncCardTxMessage.Return( request );

			return status;
		}

		/// <summary>
		/// Unlike most commands this checks neither ToggleWindow nor nodeCollection;
		/// EnterFirmwareUpdateMode calls it before setting nodeCollection.
		/// </summary>
		public bool ViewDrive()
		{
			lock ( rootFont )
			{
				return ResetCard( firstMessage );
			}
		}

		/// <summary>
		/// Sends request 8 with no reply expected; it is refused offline, logged as ResetEeprom,
		/// and during a download.
		/// </summary>
		public bool AllocatePciture()
		{
			lock ( rootFont )
			{
				if ( !ToggleWindow )
				{
					TraceSource.TraceEvent(TraceEventType.Error, 0, "ResetEeprom: Card not online.");
					return false;
				}

				if ( !nodeCollection )
				{
					var request = SyncCardTxMessage.Allocate( 8 );
					request.End();

					var status = firstMessage.Send( request );

					SyncCardTxMessage.Return( request );

					return status;
				}

				return false;
			}
		}

		/// <summary>
		/// Sends request 113 and then always waits 1 s, even if Send failed, before returning the
		/// send result. It returns false when RemoveFile is true.
		/// </summary>
		private static bool EnableMainProgram( ActivatorServicePaneEditor serialPort )
		{
			if ( serialPort == null )
			{
				TraceSource.TraceEvent(TraceEventType.Error, 0, "EnableMainProgram: Connection null.");
				return false;
			}

			if ( !serialPort.RemoveFile )
			{
				var request = SyncCardTxMessage.Allocate( 113 );
				request.End();

				var status = serialPort.Send( request );

				SyncCardTxMessage.Return( request );

				Thread.Sleep( 1000 ); // Give card time enough to bootup (or fail to boot up)

				return status;
			}

			return false;
		}

		/// <summary>
		/// Re-enables the main program on the stored link; download finish and refused download
		/// entry both rely on it.
		/// </summary>
		public bool DisconnectControl()
		{
			lock ( rootFont )
			{
				return EnableMainProgram( firstMessage );
			}
		}

		/// <summary>
		/// Sends request 33 with one offset byte and waits on channel 129. The payload is copied
		/// into a new array of exactly PayloadLength bytes before the reply is returned; data stays
		/// null on every failure path.
		/// </summary>
		private bool GetConfigData( byte dataOffset, out byte[] data )
		{
			lock ( rootFont )
			{
				data = null;

				if ( !ToggleWindow )
				{
					TraceSource.TraceEvent(TraceEventType.Error, 0, "GetConfigData: Card not online.");
					return false;
				}

				if ( !nodeCollection )
				{
					var request = SyncCardTxMessage.Allocate( 33 );
					request.AddByte( dataOffset );
					request.End();
					
					var response = firstMessage.ChangeDomain( request, 129 );

					SyncCardTxMessage.Return( request );

					if ( response != null )
					{
						Console.WriteLine( "Got config data {0}", response );

						data = new byte[response.PayloadLength];
						Array.Copy( response.PayloadBuffer, data, response.PayloadLength );

						SyncCardRxMessage.Return( response );

						return true;
					}
				}

				return false;
			}
		}

		/// <summary>
		/// Reads the whole file, rejects anything over 128*1024 = 131072 bytes, enters download
		/// mode, then sends request 115 for each chunk of at most 16 bytes. The result comes only
		/// from FinishProgramDownload; a bad chunk ack is logged and the loop goes on. rootFont is
		/// taken again inside the helpers, which C# lock allows on the same thread.
		/// </summary>
		internal bool UncheckDeployment( string filename, EventHandler<QueueConverterPaneEditor> progressHandler )
		{
			lock ( rootFont )
			{
				if ( !ToggleWindow )
				{
					TraceSource.TraceEvent(TraceEventType.Error, 0, "FirmwareUpdate: Card not online.");
					return false;
				}

				TraceSourceMessage.TraceEvent(TraceEventType.Information, 0, "SyncCard: FirmwareUpdate: Starting update firmware from file \"" + filename + "\"");

				byte[] firmwareData;

				try
				{
					firmwareData = File.ReadAllBytes( filename );
				}
				catch ( Exception exception )
				{
					TraceSource.TraceEvent(TraceEventType.Error, 0, $"FirmwareUpdate: Reading firmware file failed with {exception}");

					return false;
				}

				bool downloadSucceeded = false;

				TraceSource.TraceEvent(TraceEventType.Information, 0, $"FirmwareUpdate: Read in {firmwareData.Length} bytes");

				// An empty file also passes this check: the loop sends no chunks and goes straight
				// to FinishProgramDownload.
				if ( firmwareData.Length <= 128*1024 )
				{
					TraceSource.TraceEvent(TraceEventType.Information, 0, "FirmwareUpdate: The firmware looks OK");

					if ( EnterFirmwareUpdateMode() )
					{
						TraceSource.TraceEvent(TraceEventType.Information, 0, "FirmwareUpdate: Entered download mode OK... Sending data...");

						var dataOffset = 0;

						while ( dataOffset < firmwareData.Length )
						{

							// Example for 40 bytes: chunks of 16, 16 and 8, with progress 40, 80
							// and 100 percent.
							var chunckLength = firmwareData.Length - dataOffset;
							if ( chunckLength > 16 )
							{
								chunckLength = 16;
							}

							var request = SyncCardTxMessage.Allocate( 115 );
							// The byte cast is lossless because chunckLength is capped at 16
							// above.
							request.AddBuffer( firmwareData, dataOffset, (byte) chunckLength );
							request.End();

							TraceSource.TraceEvent(TraceEventType.Verbose, 0, $"FirmwareUpdate: Send data position:{dataOffset} length:{chunckLength}" +
							                              $" data:{request}" );

							// Start time kept only to log how long the ack took.
							var ticks = Environment.TickCount;

							var reply = firstMessage.ChangeDomain( request, 255 );

							SyncCardTxMessage.Return( request );

							if ( reply == null )
							{
								TraceSource.TraceEvent(TraceEventType.Error, 0, $"FirmwareUpdate: Failed to get data ack at position:{dataOffset}" +
								                              $" length:{chunckLength}" );
							}
							else if ( reply.PayloadBuffer.Length == 0 )
							{
								TraceSource.TraceEvent(TraceEventType.Error, 0, $"FirmwareUpdate: Got empty data ack at position:{dataOffset} " +
								                              $"length:{chunckLength}" );
							}
							else if ( reply.PayloadBuffer[ 0 ] != 1 )
							{
								TraceSource.TraceEvent(TraceEventType.Error, 0, "FirmwareUpdate: Unexpected data ack value:" +
								                              $"{reply.PayloadBuffer[ 0 ]:x} at position:{dataOffset} " +
								                              $"length:{chunckLength}"  );
							}
							else if ( reply.PayloadBuffer[ 0 ] == 1 )
							{
								TraceSource.TraceEvent(TraceEventType.Verbose, 0, $"FirmwareUpdate: Got ack for position:{dataOffset}" +
								                              $" length:{chunckLength} after {Environment.TickCount - ticks}" );
							}

							if ( reply != null )
							{
								SyncCardRxMessage.Return( reply );
							}

							dataOffset += chunckLength;

							// Percent is computed in float and truncated, so it reaches 100 only
							// after the final chunk.
							progressHandler?.Invoke( this,
								new QueueConverterPaneEditor
								{
									ProgressPercent = (int) ( (float) dataOffset / firmwareData.Length * 100f )
								} );

							// A 10 ms pause between chunks.
							Thread.Sleep( 10 );
						}

						TraceSource.TraceEvent(TraceEventType.Information, 0, "FirmwareUpdate: All data sent.");

						downloadSucceeded = FinishProgramDownload();

						if ( downloadSucceeded )
						{
							TraceSourceMessage.TraceEvent(TraceEventType.Information, 0, "FirmwareUpdate: Programming finished OK.");
						}
						else
						{
							TraceSource.TraceEvent(TraceEventType.Error, 0, "FirmwareUpdate: Programming failed to finish...");
						}
					}
					else
					{
						TraceSource.TraceEvent(TraceEventType.Error, 0, "FirmwareUpdate: Failed to put card into download mode.");
					}

				}
				else
				{
					TraceSource.TraceEvent(TraceEventType.Error, 0, "FirmwareUpdate: Firmware longer than 128k so not programming...");
				}

				return downloadSucceeded;
			}
		}

		/// <summary>
		/// Sends request 7 with no reply expected; it is refused offline and during a download.
		/// </summary>
		public bool UnregisterBookmark()
		{
			lock ( rootFont )
			{
				if ( !ToggleWindow )
				{
					TraceSource.TraceEvent(TraceEventType.Error, 0, "ResetErrorFlag: Card not online.");
					return false;
				}

				if ( !nodeCollection )
				{
					var request = SyncCardTxMessage.Allocate( 7 );
					request.End();

					var status = firstMessage.Send( request );

					SyncCardTxMessage.Return( request );

					return status;
				}

				return false;
			}
		}

		/// <summary>
		/// Sends request 39 and waits on channel 135. The first payload byte is the error code and
		/// the rest is decoded with Encoding.Default, so a payload of 3, 'A', 'B' prints Error 3
		/// "AB".
		/// </summary>
		public void ResolveActivity()
		{
			lock ( rootFont )
			{
				if ( !ToggleWindow )
				{
					TraceSource.TraceEvent(TraceEventType.Error, 0, "RequestErrorMessage: Card not online.");
					return ;
				}

				if ( !nodeCollection )
				{
					var request = SyncCardTxMessage.Allocate( 39 );
					request.End();

					Console.WriteLine( "Send request last error message {0}", request );

					var reply = firstMessage.ChangeDomain( request, 135 );

					SyncCardTxMessage.Return( request );

					if ( reply != null )
					{
						Console.WriteLine( "Got last error message {0}", reply );

						if ( reply.PayloadLength > 0 )
						{
							var message = new byte[reply.PayloadLength - 1];
							Array.Copy( reply.PayloadBuffer, 1, message, 0, reply.PayloadLength - 1 );

							Console.WriteLine( "  Error {0} \"{1}\"", reply.PayloadBuffer[ 0 ], Encoding.Default.GetString( message ) );
							return;
						}
					}
					else
					{
						TraceSource.TraceEvent(TraceEventType.Error, 0, "RequestErrorMessage: failed to get last error message.");
					}
				}
			}
		}

		/// <summary>
		/// Sends request 43 and decodes the first payload byte: bit 0 is reported as video syncs
		/// and bit 2 as MIDI input. For a byte of 5 (00000101) both lines print True.
		/// </summary>
		public void FindVector()
		{
			lock ( rootFont )
			{
				if ( !ToggleWindow )
				{
					TraceSource.TraceEvent(TraceEventType.Error, 0, "RequestGeneralStatusData: Card not online.");
					return ;
				}

				if ( !nodeCollection )
				{
					var request = SyncCardTxMessage.Allocate( 43 );
					request.End();

					var reply = firstMessage.ChangeDomain( request, 139 );

					if ( reply != null )
					{
						Console.WriteLine( "Got general status byte {0}", Convert.ToString( reply.PayloadBuffer[ 0 ], 2 ).PadLeft( 8, '0' ) );

						Console.WriteLine( "Video Syncs: {0}", ( ( reply.PayloadBuffer[ 0 ] & 1 ) >= 1 ) );
						Console.WriteLine( "Receiving MIDI Information: {0}", ( ( reply.PayloadBuffer[ 0 ] & 4 ) >= 1 ) );
					}
					else
					{
						TraceSource.TraceEvent(TraceEventType.Error, 0, "RequestGeneralStatusData: failed to get status data.");
					}
				}
			}
		}

		/// <summary>
		/// Makes two config reads, offset 0 for general settings and offset 48 for MIDI; the value
		/// legends are printed inline. It stops at the first failed read.
		/// </summary>
		public void SelectLine()
		{
			if ( !GetConfigData( 0, out var data ) )
			{
				Console.WriteLine( "Unable to get config data for {0}", firstManager );
				return ;
			}

			Console.WriteLine( "Config Data:" );
			Console.WriteLine( $"Data offset 0x{data[ 0 ]:x02} ({data[ 0 ]})" );
			Console.WriteLine("Generator Standard: {0} (0 = 25, 1 = 30, 2 = 24, 3 = 30df)", data[1]);
			Console.WriteLine("Current Master Machine: {0} (0 = RS422, 1 = MIDI, 2 = Reader, 3 = Generator)", data[2]);
			Console.WriteLine("Timecode Generator Ref: {0} (0 = Xtal, 1 = Video, 2 = LTC, 3 = MTC)", data[3]);
			Console.WriteLine();

			if ( !GetConfigData( 48, out data ) )
			{
				Console.WriteLine( "Unable to get MIDI config data" );
				return ;
			}

			Console.WriteLine( "MIDI config data:" );
			Console.WriteLine( $"Data offset 0x{data[ 0 ]:x02} ({data[ 0 ]})" );
			Console.WriteLine("Controller/Device: {0} (0 = Device, 1 = Controller)", data[1]);
			Console.WriteLine("MTC Enable: {0} (0 = Off, 1 = MTC On)", data[2]);
			Console.WriteLine("Full Position: {0} (0 = MTC Full, 1 = MTC Locate)", data[3]);
		}

		#endregion

		#region Message handlers

		/// <summary>
		/// Raised for code 0x80 messages with a 5-byte payload, matching the reply layout read by
		/// RequestMainStatus.
		/// </summary>
		public event EventHandler<CurrentMainStatusEventArgs> wrapperToken;

		/// <summary>
		/// As in every handler below, a payload of the wrong length is dropped without raising the
		/// event. The event args are built from the payload before the message is returned.
		/// </summary>
		private void ProcessCurrentMainStatus( SyncCardRxMessage message )
		{
			if ( message.PayloadLength != 5 )
			{
				return;
			}

			var eventArgs = new CurrentMainStatusEventArgs( message.PayloadBuffer );
			SyncCardRxMessage.Return( message );
			wrapperToken?.Invoke( this, eventArgs );
		}

		public event EventHandler<ConfigDataEventArgs> rootWindow;

		/// <summary>
		/// Accepts only 9-byte config payloads.
		/// </summary>
		private void ProcessConfigData( SyncCardRxMessage message )
		{
			if ( message.PayloadLength != 9 )
			{
				return;
			}

			var eventArgs = new ConfigDataEventArgs( message.PayloadBuffer );
			SyncCardRxMessage.Return( message );
			rootWindow?.Invoke( this, eventArgs );
		}

		public event EventHandler<LastErrorMessageEventArgs> outputToken;

		/// <summary>
		/// Any payload of at least one byte is accepted; the error is also written to the trace
		/// before the event fires.
		/// </summary>
		private void ProcessLastErrorMessage( SyncCardRxMessage message )
		{
			if ( message.PayloadLength < 1 )
			{
				return;
			}

			var eventArgs = new LastErrorMessageEventArgs( message.PayloadBuffer );
			SyncCardRxMessage.Return( message );
			TraceSource.TraceEvent(TraceEventType.Error, 0, $"ProcessLastErrorMessage got {eventArgs}");
			outputToken?.Invoke( this, eventArgs );
		}

		public event EventHandler<GeneralStatusDataEventArgs> queryEnabled;

		/// <summary>
		/// Accepts a single status byte, the same byte FindVector decodes.
		/// </summary>
		private void ProcessGeneralStatusData( SyncCardRxMessage message )
		{
			if ( message.PayloadLength != 1 )
			{
				return;
			}

			var eventArgs = new GeneralStatusDataEventArgs( message.PayloadBuffer );
			SyncCardRxMessage.Return( message );
			queryEnabled?.Invoke( this, eventArgs );
		}

		public event EventHandler<RawDataEventArgs> dataInstance;

		/// <summary>
		/// The explicit PayloadLength is passed along with the buffer so the args know how many
		/// bytes are valid.
		/// </summary>
		private void ProcessRawData( SyncCardRxMessage message )
		{
			if ( message.PayloadLength < 1 )
			{
				return;
			}

			var eventArgs = new RawDataEventArgs( message.PayloadBuffer, message.PayloadLength );
			SyncCardRxMessage.Return( message );
			dataInstance?.Invoke( this, eventArgs );
		}

		public event EventHandler<CurrentCoreStatusEventArgs> cancelHeader;

		/// <summary>
		/// Code 0xF0 messages with a 5-byte payload, matching the RequestCoreStatus reply layout.
		/// </summary>
		private void ProcessCurrentCoreStatus( SyncCardRxMessage message )
		{
			if ( message.PayloadLength != 5 )
			{
				return;
			}

			var eventArgs = new CurrentCoreStatusEventArgs( message.PayloadBuffer );
			SyncCardRxMessage.Return( message );
			cancelHeader?.Invoke( this, eventArgs );
		}

		public event EventHandler<SystemCommandEventArgs> nameCount;

		/// <summary>
		/// Code 0xff messages carrying exactly one byte.
		/// </summary>
		private void ProcessSystemCommand( SyncCardRxMessage message )
		{
			if ( message.PayloadLength != 1 )
			{
				return;
			}

			var eventArgs = new SystemCommandEventArgs( message.PayloadBuffer );
			SyncCardRxMessage.Return( message );
			nameCount?.Invoke( this, eventArgs );
		}

		#endregion

		/// <summary>
		/// Progress sent by UncheckDeployment after each chunk, with ProgressPercent running from
		/// above 0 up to 100.
		/// </summary>
		public class QueueConverterPaneEditor : EventArgs
		{
			public int ProgressPercent { get; set; }
		}
	}
}
