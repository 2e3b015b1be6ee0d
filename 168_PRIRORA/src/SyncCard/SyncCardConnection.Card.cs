using System;
using PRIRORA.Severity;
using PRIRORA.SerialFramework;
using PRIRORA.SyncCard;
using PRIRORA.SyncCardInterface;
using PRIRORA.UtilsLib;
using Gpi = PRIRORA.SyncCard.Gpi;
using Midi = PRIRORA.SyncCard.Midi;


namespace SyncCard
{
    /// <summary>
    /// Sync card connection - owns the GPIO, MIDI and timecode port devices of a sync card and handles the firmware,
    ///   status and configuration exchanges with the card.
    /// </summary>
    internal class SyncCardConnection : ConnectionHandler, IProvidesPortComms
    {
        /// <summary>
        /// Establish parameters for trace severity selection - Category all options in trace source.
        /// </summary>
        protected readonly static SeverityTraceSource _traceSource = new SeverityTraceSource("SyncCard");

        /// <summary>
        /// Setup alternate trace severity selection that logs at the Information level.
        /// </summary>
        protected readonly static SeverityTraceSource _traceInfoSource
            = new SeverityTraceSource("SyncCard(info)", System.Diagnostics.SourceLevels.Information);

        /// <summary>
        /// The GPIO port device.  Available only after the SyncCard port has been opened.
        /// </summary>
        private Gpi.GpioPort _gpioPort;

        /// <summary>
        /// The MIDI port device.  Available only after the SyncCard port has been opened.
        /// </summary>
        private Midi.MidiPort _midiPort;

        /// <summary>
        /// The Timecode port device.  Available only after the SyncCard port has been opened.
        /// </summary>
        private TimecodePort _timecodePort;
        /// <summary>
        /// Initializes a new instance of the <see cref="SyncCardConnection"/> class.
        /// </summary>
        /// <param name="captionSet">The category set.</param>
        public SyncCardConnection(string captionSet)
            : base(captionSet)
        {
            // add additional set-up parameters
            DisposeTemplate = new Gpi.GpioPort(this);
            ChangeAssistant = new Midi.MidiPort(this);
            EnableDatabase = new TimecodePort(this);
        }
        /// <summary>
        /// Gets or sets the GPIO port device.
        /// </summary>
        /// <value>The GPIO port device.</value>
        /// <exception cref="Exception">GPI Port has not been initialized yet</exception>
        internal Gpi.GpioPort DisposeTemplate
        {
            get
            {
                // This asserts, rather than returning null, when the GPIO port has not been
                // assigned.
                PriroraAssert.Assert(_gpioPort != null);
                return _gpioPort;
            }
            set
            {
                _gpioPort = value;
            }
        }

        /// <summary>
        /// Gets or sets the MIDI port device.
        /// </summary>
        /// <value>The MIDI port device.</value>
        /// <exception cref="Exception">MIDI Port has not been initialized yet</exception>
        public Midi.MidiPort ChangeAssistant
        {
            get
            {
                PriroraAssert.Assert(_midiPort != null);
                return _midiPort;
            }
            set
            {
                _midiPort = value;
            }
        }

        /// <summary>
        /// Gets or sets the Timecode port device.
        /// </summary>
        /// <value>The Timecode port device.</value>
        /// <exception cref="Exception">Timecode Port has not been initialized yet</exception>
        public TimecodePort EnableDatabase
        {
            get
            {
                PriroraAssert.Assert(_timecodePort != null);
                return _timecodePort;
            }
            set
            {
                _timecodePort = value;
            }
        }
        /// <summary>
        /// Lists the emulator.
        /// </summary>
        /// <param name="indent">The indent prefix for each line.</param>
        public override void ListEmulator(string indent)
        {
            base.ListEmulator(indent);
            Console.WriteLine(indent + "Timecode port:");
            // Ports are listed as timecode, MIDI and then GPIO, each indented two more spaces than
            // the heading.
            EnableDatabase.Show(indent + "  ");
            Console.WriteLine(indent + "Midi port:");
            ChangeAssistant.Show(indent + "  ");
            Console.WriteLine(indent + "GPIO port:");
            DisposeTemplate.Show(indent + "  ");
        }

        /// <summary>
        /// Nothing happens unless we get a message from the sync card, so trigger a manual poll
        /// to get things started...
        /// </summary>
        public void ConnectSolution()
        {
            // The card sends nothing on its own, so a single poll is needed to start the exchange
            // of messages.
            versionCollection.SearchDeployment();
        }

        /// <summary>
        /// Sends the specified message to the Sync Card.
        /// </summary>
        /// <param name="messageToSend">The message to send.</param>
        /// <returns>True if the message was sent and there was no error; false if the message could not be sent or an error occurred.</returns>
        /// <exception cref="System.ArgumentNullException">messageToSend - Message to send cannot be null</exception>
        public bool SendMessageToHardware(SyncCardTxMessage messageToSend)
        {
            if (messageToSend == null)
                throw new ArgumentNullException("messageToSend", "Message to send cannot be null");

            // Every exchange with the card takes the same categorySet lock. This keeps a send from
            // interleaving with a firmware update, which holds the lock for its whole run.
            lock (categorySet)
            {
                // sessionToken is true from entry into firmware update mode until the download is
                // finished.
                if (sessionToken)
                    return false;     // don't send messages unless in main operational mode

                // Short-circuit evaluation means that nothing is sent while ViewNode is false.
                return ViewNode && versionCollection.Send(messageToSend);
            }
        }

        bool IProvidesPortComms.SendMessageWithAckToHardware(SyncCardTxMessage messageToSend)
        {
            if (messageToSend == null)
                throw new ArgumentNullException("messageToSend", "Message to send cannot be null");

            lock (categorySet)
            {
                if (sessionToken)
                    return false;     // don't send messages unless in main operational mode

                return ViewNode && versionCollection.RegisterDockingPane(messageToSend);
            }
        }

        SyncCardRxMessage IProvidesPortComms.SendMessageToHardwareAndAwaitResponse(SyncCardTxMessage messageToSend, byte responseId)
        {
            if (messageToSend == null)
                throw new ArgumentNullException("messageToSend", "Message to send cannot be null");

            lock (categorySet)
            {
                if (sessionToken)
                    return null;     // don't send messages unless in main operational mode

                // The call blocks until a message with responseId arrives, or until TestMemory
                // gives up and returns null.
                return ViewNode ? versionCollection.TestMemory(messageToSend, responseId) : null;
            }
        }

        /// <summary>
        /// The connection and port name are stored first, because NavigateIcon and
        /// RequestCoreStatusVersion read versionCollection. Both of them also return 0 while
        /// ViewNode is false.
        /// </summary>
        internal void ResolveStream(SyncCardStreamRaw connection, string portName)
        {
            lock (categorySet)
            {
                versionCollection = connection;
                firstName = portName;
                _traceInfoSource.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "Connecting to sync card " + OrderOptions);
                // GPI data is not polled. Changes arrive as 0x82 messages, which are handled by
                // ProcessGpioData below.
                DisposeTemplate.RequestGpiData(false);       // tell the GPI module not to start polling as we're in poll-on-change mode
                // The main and core firmware versions are fetched synchronously while the lock is
                // held. A card that is not online leaves 0 in both updaters.
                Singleton<SyncCardManager>.Instance.SyncCardFirmwareUpdater.DeployAddin = NavigateIcon();
                Singleton<SyncCardManager>.Instance.SyncCardCoreFirmwareUpdater.ResolveTreeNode = RequestCoreStatusVersion();
                EnableDatabase.WriteMidiTimecodeEnableToEeprom(MidiTimeCodeEnableDisable.Disable);

                // Each received message id from 0x80 upward is routed to one handler. Ids 0x8c,
                // 0x8e, 0x8f and 0x92 have no handler here. The ids 0x80, 0x81, 0x87, 0x8b and
                // 0xF0 are the same ones awaited by the request methods in this class.
                connection.OrderBitmap(0x80, new SyncCardStreamRaw.RxMessageHandler(ProcessMainStatus));
                connection.OrderBitmap(0x81, new SyncCardStreamRaw.RxMessageHandler(ProcessConfigData));
                connection.OrderBitmap(0x82, new SyncCardStreamRaw.RxMessageHandler(DisposeTemplate.ProcessGpioData));
                connection.OrderBitmap(0x83, new SyncCardStreamRaw.RxMessageHandler(EnableDatabase.ProcessTcReaderPosition));
                connection.OrderBitmap(0x84, new SyncCardStreamRaw.RxMessageHandler(EnableDatabase.ProcessTcGeneratorPosition));
                connection.OrderBitmap(0x85, new SyncCardStreamRaw.RxMessageHandler(EnableDatabase.ProcessRs422MachinePosition));
                connection.OrderBitmap(0x86, new SyncCardStreamRaw.RxMessageHandler(EnableDatabase.ProcessRs422MachineIdName));
                connection.OrderBitmap(0x87, new SyncCardStreamRaw.RxMessageHandler(ProcessLastErrorMessage));
                connection.OrderBitmap(0x88, new SyncCardStreamRaw.RxMessageHandler(EnableDatabase.ProcessGenTrackArmData));
                connection.OrderBitmap(0x89, new SyncCardStreamRaw.RxMessageHandler(EnableDatabase.ProcessRs422TrackArmData));
                connection.OrderBitmap(0x8a, new SyncCardStreamRaw.RxMessageHandler(ChangeAssistant.ProcessTrackArmRxData));
                connection.OrderBitmap(0x8b, new SyncCardStreamRaw.RxMessageHandler(ProcessGeneralStatusData));
                connection.OrderBitmap(0x8d, new SyncCardStreamRaw.RxMessageHandler(ChangeAssistant.ProcessRawMidiRxData));
                connection.OrderBitmap(0x90, new SyncCardStreamRaw.RxMessageHandler(EnableDatabase.ProcessOncePerFrameData));
                connection.OrderBitmap(0x91, new SyncCardStreamRaw.RxMessageHandler(ProcessRawData));
                connection.OrderBitmap(0x93, new SyncCardStreamRaw.RxMessageHandler(EnableDatabase.ProcessQuarterFrameTimingData));
                connection.OrderBitmap(0xf0, new SyncCardStreamRaw.RxMessageHandler(ProcessFirmwareChange));
                connection.OrderBitmap(0xff, new SyncCardStreamRaw.RxMessageHandler(ProcessSystemCommand));
                // Unhandled-message warnings are switched on only after every handler is
                // registered. This keeps early messages from producing spurious warnings.
                connection.WarnOnUnhandledMessage = true;
                // The default timecode source is sent last, once all of the replies it may cause
                // have a handler.
                EnableDatabase.SendTimecodeSource(SyncCardConstants.DefaultTimecodeSource);
            }
        }
        /// <summary>
        /// This is the startup sequence. Status 2 is treated as main program mode and 255 as no
        /// reply. If the card is already in mode 2, it is reset once and polled again. If it is not
        /// in mode 2, main program mode is requested. If that still fails, the card is reset and
        /// main program mode is requested once more. The method returns true only when both the
        /// core status and the main status report 2.
        /// </summary>
        internal static bool HideFunction(SyncCardStreamRaw connection)
        {
            _traceSource.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "StartSyncCard: Getting core status");
            byte statusInt = RequestCoreStatusStatus(connection);

            // Was the card already in main program mode?
            if (statusInt == 2)
            {
                // A card found already running is reset deliberately, so that it restarts its main
                // program rather than continuing from its previous state.
                _traceSource.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "StartSyncCard: Resetting card as in main program mode at startup.");

                // If so reset the sync card so it restarts the main program code
                if (!OpenSolution(connection))
                {
                    _traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "StartSyncCard: Failed to reset sync card");
                    return false;
                }

                // Allow time for the sync card to reset firmware
                System.Threading.Thread.Sleep(1000);
            }

            // Get the status again
            statusInt = RequestCoreStatusStatus(connection);

            // If the status is not main program mode? try going back into main program mode...
            if (statusInt != 2)
            {
                _traceSource.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0,
                    string.Format("StartSyncCard: Card in mode {0} not main program. Trying to enter main program mode.", statusInt));

                // Mode 0 is the only non-2 mode that is not logged as an error at discovery. Any
                // other value, including 255 for no reply, is reported.
                if (statusInt != 0)
                {
                    _traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, string.Format("StartSyncCard: Sync card in mode {0} when discovered.", statusInt));
                }

                // If this request fails, statusInt still holds the earlier value, which is not 2.
                // That drops execution into the reset-and-retry block below.
                if (!JoinFunction(connection))
                {
                    _traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "StartSyncCard: Failed to enable main program mode. Will try resetting card.");
                }
                else
                {
                    // The status is read again only after a request that was sent successfully.
                    // JoinFunction has already waited 1000 ms before this read.
                    statusInt = RequestCoreStatusStatus(connection);
                    _traceSource.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0,
                        string.Format("StartSyncCard: Status is {0} after enabling main program mode.", statusInt));
                }
            }

            // check for and act on failure to enter main program mode after 2nd attempt...
            if (statusInt != 2)
            {
                _traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
                    string.Format("StartSyncCard: Resetting card as not in main program mode (in mode {0}).", statusInt));

                // If still not in the main program mode, reset the sync card
                if (!OpenSolution(connection))
                {
                    _traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "StartSyncCard: Failed to reset sync card");
                    return false;
                }

                // Allow time for the card to reset
                System.Threading.Thread.Sleep(1000);

                _traceSource.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "StartSyncCard: Enabling main program mode");
                if (!JoinFunction(connection))
                {
                    _traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "StartSyncCard: Failed trying to enable main program mode after reset.");
                    return false;
                }

                // Get the status again
                statusInt = RequestCoreStatusStatus(connection);

                // If the card is still not in the main program mode, we failed to get the card out of firmware update mode...
                if (statusInt != 2)
                {
                    _traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
                        string.Format("StartSyncCard: Sync card not in Main Program mode after reset. Mode is {0}", statusInt));
                    return false;
                }
            }

            _traceSource.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "StartSyncCard: Getting main status.");

            // Finally, if we got this far, request the main firmware version just to make sure that we "woke up" OK
            if (RequestMainStatusStatus(connection) != 2)
            {
                _traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "StartSyncCard: Sync card not in Main Program mode when requesting main status.");
                return false;
            }

            _traceSource.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "StartSyncCard: Started OK...");
            return true;
        }

        /// <summary>
        /// Puts the card in firmware update mode.
        /// </summary>
        /// <returns>True if the card is in firmware update mode at the end of the method; false if there is a fault or the card is not in firmware update mode.</returns>
        private bool EnterFirmwareUpdateMode()
        {
            lock (categorySet)
            {
                if (!ViewNode)
                {
                    _traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "EnterFirmwareUpdateMode: Card not online.");
                    return false;
                }

                // Reset the card
                OpenSolution();
                // The reset is sent before the flag is set. From here until the flag is cleared
                // again, the public send methods return false or null, and the config,
                // error and status requests do nothing.
                sessionToken = true;
                versionCollection.GenerateActivity();

                // Wait a couple of seconds to make sure the messages get through
                System.Threading.Thread.Sleep(2000);

                // Message 0x72 asks for download mode, and the reply is awaited on id 0xff. Only a
                // payload whose first byte is 1 counts as success.
                SyncCardTxMessage messageToSend = SyncCardTxMessage.Allocate(0x72);
                messageToSend.End();

                SyncCardRxMessage response = versionCollection.TestMemory(messageToSend, 0xff);
                SyncCardTxMessage.Return(messageToSend);

                // Every path out of this block that does not return true clears sessionToken again
                // and re-enables the main program, so the card only stays marked as updating after a
                // successful entry.
                if (response != null)
                {
                    if (response.PayloadBuffer != null && response.PayloadBuffer.Length > 0 && response.PayloadBuffer[0] == 1)
                    {
                        return true;
                    }

                    _traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "EnterFirmwareUpdateMode: Bad response to download mode request.");
                }
                else
                {
                    _traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "EnterFirmwareUpdateMode: Failed to get response to download mode request.");
                }

                // Clear the firmware update mode flag
                versionCollection.AttachDatabase();
                sessionToken = false;

                // The card was reset above, so its main program is enabled again.
                JoinFunction();

                return false;
            }
        }

        /// <summary>
        /// Sets the card so that it completes the firmware update cycle and processes the new firmware.
        /// </summary>
        /// <returns>True if the card reports a proper response to the firmware finishup exchange; false if there is a fault or the card not respond as expected.</returns>
        private bool FinishProgramDownload()
        {
            lock (categorySet)
            {
                if (!ViewNode)
                {
                    _traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "FinishProgramDownload: Card not online.");
                    return false;
                }

                bool programCompleteOK = false;

                // Message 0x74 ends the download. The reply comes back on 0xF0, the same id used
                // by the core status request.
                SyncCardTxMessage messageToSend = SyncCardTxMessage.Allocate(0x74);
                messageToSend.End();

                SyncCardRxMessage response = versionCollection.TestMemory(messageToSend, 0xF0);
                SyncCardTxMessage.Return(messageToSend);

                if (response != null)
                {
                    // decode the response message
                    int firmwareRevisionNumber = response.GetUShortBigEndian();
                    int firmwareBuildDate = response.GetUShortBigEndian();
                    byte coreStatus = response.GetByte();

                    // return the response message buffer to the free pool...
                    SyncCardRxMessage.Return(response);

                    // Log that we completed the firmware download...
                    _traceSource.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "FinishProgramDownload: Core status after download for " +
                        string.Format("{0}: Revision:{1:x} Build date:{2:x}", versionCollection.DeviceCommunication.Identifier, firmwareRevisionNumber, firmwareBuildDate) +
                        string.Format(" Status:{0:x}", coreStatus));
                    programCompleteOK = true;
                }

                // Clear the firmware update mode flag
                versionCollection.AttachDatabase();
                sessionToken = false;

                // This runs while the lock is already held. Monitor locks in .NET are re-entrant,
                // so the nested lock in JoinFunction() does not block.
                JoinFunction();

                return programCompleteOK;
            }
        }

        /// <summary>
        /// Begins a firmware update operation.  Opens the file, enters firmware update mode, sends the file, then exits
        ///   firmware update mode.
        /// </summary>
        /// <param name="filename">Filepath for the firmware update file to use for the operation.</param>
        /// <param name="notifier">Event notifier for progress updates during the firmware update operation.  May be null.</param>
        /// <returns>True if the firmware update operation succeeds; false if the firmware update operation fails or cannot be completed.</returns>
        internal bool RemoveVector(string filename, EventHandler<FirmwareProgressEventArgs> notifier)
        {
            lock (categorySet)
            {
                if (!ViewNode)
                {
                    _traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "FirmwareUpdate: Card not online.");
                    return false;
                }

                // The information-level source is used, so the start of an update is logged even
                // when verbose tracing is off.
                _traceInfoSource.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "SyncCard: FirmwareUpdate: Starting update firmware from file \"" + filename + "\"");

                // read the file
                byte[] firmwareData;
                try
                {
                    // Any read failure is logged and reported as false. The card is never touched
                    // in that case.
                    firmwareData = System.IO.File.ReadAllBytes(filename);
                }
                catch (Exception exception)
                {
                    _traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, string.Format("FirmwareUpdate: Reading firmware file failed with {0}", exception));
                    return false;
                }

                bool completedOk = false;

                _traceSource.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, string.Format("FirmwareUpdate: Read in {0} bytes", firmwareData.Length));

                // check the file size...
                if (firmwareData.Length <= 128 * 1024)
                {
                    _traceSource.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "FirmwareUpdate: The firmware looks OK");

                    // Enter firmware update mode...
                    if (EnterFirmwareUpdateMode())
                    {
                        _traceSource.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "FirmwareUpdate: Entered download mode OK... Sending data...");

                        // send the file...
                        int filePosition = 0;
                        // The file goes out in chunks of at most 16 bytes, one 0x73 message each.
                        // Each message waits for a 0xff reply before the next chunk is sent. A
                        // 40-byte file, for example, goes out as chunks of 16, 16 and 8 bytes at
                        // positions 0, 16 and 32. A missing or bad ack is only logged, and the
                        // position still advances past that chunk.
                        while (filePosition < firmwareData.Length)
                        {
                            int length = firmwareData.Length - filePosition;

                            if (length > 16)
                            {
                                length = 16;
                            }

                            SyncCardTxMessage messageToSend = SyncCardTxMessage.Allocate(0x73);
                            // The cast to byte cannot truncate here, because length has already
                            // been capped at 16.
                            messageToSend.AddBuffer(firmwareData, filePosition, (byte)length);
                            messageToSend.End();

                            _traceSource.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, string.Format("FirmwareUpdate: Send data position:{0} length:{1}", filePosition, length)
                                + string.Format(" data:{0}", messageToSend));

                            // This time is kept only for the trace. The subtraction below is
                            // unchecked, so a wrap of Environment.TickCount still gives the
                            // elapsed milliseconds.
                            int ticks = Environment.TickCount;

                            SyncCardRxMessage response = versionCollection.TestMemory(messageToSend, 0xff);
                            SyncCardTxMessage.Return(messageToSend);
                            if (response == null)
                            {
                                _traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, string.Format("FirmwareUpdate: Failed to get data ack at position:{0}", filePosition)
                                    + string.Format(" length:{0}", length));
                            }
                            else if (response.PayloadBuffer.Length == 0)
                            {
                                _traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, string.Format("FirmwareUpdate: Got empty data ack at position:{0} ", filePosition)
                                    + string.Format("length:{0}", length));
                            }
                            else if (response.PayloadBuffer[0] != 1)
                            {
                                _traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "FirmwareUpdate: Unexpected data ack value:"
                                        + string.Format("{0:x} at position:{1} ", response.PayloadBuffer[0], filePosition)
                                        + string.Format("length:{0}", length));
                            }
                            else if (response.PayloadBuffer[0] == 1)
                            {
                                // ACK!
                                _traceSource.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, string.Format("FirmwareUpdate: Got ack for position:{0}", filePosition)
                                    + string.Format(" length:{0} after {1}", length, unchecked(Environment.TickCount - ticks)));
                            }

                            if (response != null)
                            {
                                SyncCardRxMessage.Return(response);
                            }

                            filePosition += length;

                            if (notifier != null)
                            {
                                // Progress is the share of bytes sent so far, computed in float
                                // and truncated to int. For example, after the second 16-byte
                                // chunk of a 40-byte file it is 32 / 40 * 100 = 80. The last chunk
                                // always reports 100.
                                notifier(this, new FirmwareProgressEventArgs { ProgressPercent =
                                    (int)((float)filePosition / (float)firmwareData.Length * 100.0f) });
                            }
                            // There is a 10 ms pause after every chunk. A full 131072-byte file is
                            // 8192 chunks, so this adds about 82 seconds of sleeping to the
                            // update. All of that time is spent holding the lock.
                            System.Threading.Thread.Sleep(10);
                        }

                        _traceSource.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "FirmwareUpdate: All data sent.");

                        // This runs once all chunks have been sent, whatever acks they got. Its
                        // result alone decides the return value.
                        completedOk = FinishProgramDownload();

                        // Check that the message sent OK...
                        if (completedOk)
                        {
                            _traceInfoSource.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "FirmwareUpdate: Programming finished OK.");
                        }
                        else
                        {
                            _traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "FirmwareUpdate: Programming failed to finish...");
                        }
                    }
                    else
                    {
                        _traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "FirmwareUpdate: Failed to put card into download mode.");
                    }
                }
                else
                {
                    _traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "FirmwareUpdate: Firmware longer than 128k so not programming...");
                }

                return completedOk;
            }
        }

        /// <summary>
        /// Requests the firmware and build date versions. Used internally when a device goes fully online, can also be called
        /// by plugins when certain actions occur, such as when the plugin enables its interface (and needs the data).
        /// </summary>
        /// <returns>True if a response to the request was received; false if the card is updating firmware or no response arrived.</returns>
        private static bool RequestMainStatus(SyncCardStreamRaw connection, out ushort revision, out ushort buildDate, out byte status)
        {
            // While NavigateBuilder is true, no request is sent. The outputs get the defaults
            // below, including 255 for status, and the method returns false.
            if (!connection.NavigateBuilder)
            {
                SyncCardTxMessage messageToSend = SyncCardTxMessage.Allocate(0x20);

                messageToSend.End();

                SyncCardRxMessage response = connection.TestMemory(messageToSend, 0x80);
                SyncCardTxMessage.Return(messageToSend);

                if (response != null)
                {
                    // decode the response message
                    revision = response.GetUShortBigEndian();
                    buildDate = response.GetUShortBigEndian();
                    status = response.GetByte();

                    SyncCardRxMessage.Return(response);

                    return true;
                }
            }

            // The default of 255 for status lets callers tell "no reply" apart from any real
            // status value.
            revision = 0;
            buildDate = 0;
            status = 255;
            return false;
        }

        /// <summary>
        /// Requests the main firmware revision number, firmware build date, and firmware status. Used internally when a device goes fully online, can also be called
        /// by plugins when certain actions occur, such as when the plugin enables its interface (and needs the data).
        /// </summary>
        /// <returns>The firmware status byte value.</returns>
        private static byte RequestMainStatusStatus(SyncCardStreamRaw connection)
        {
            ushort fileVersion, manager;
            byte root;

            if (RequestMainStatus(connection, out fileVersion, out manager, out root))
            {
                return root;
            }

            return 255;
        }


        /// <summary>
        /// Main - used by plugins to request the main firmware version (in response to an internal event or a user request event).
        ///  May send events back to higher level software as a result of the request.
        /// </summary>
        /// <returns>The main firmware version, or 0 if an error occurred or the sync card was unavailable.</returns>
        public ushort NavigateIcon()
        {
            // Only the revision is returned. A value of 0 covers offline, updating and no reply
            // alike.
            lock (categorySet)
            {
                if (!ViewNode)
                {
                    _traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "RequestMainStatusVersion: Card not online.");
                    return 0;
                }

                ushort vendorId;
                ushort deviceId;
                byte statusByte;

                if (RequestMainStatus(versionCollection, out vendorId, out deviceId, out statusByte))
                {
                    return vendorId;
                }

                return 0;
            }
        }

        /// <summary>
        /// Main - used by plugins to request the main firmware version and show it at the command line. Primarily used for debugging.
        /// </summary>
        public void CloseMenu()
        {
            lock (categorySet)
            {
                if (!ViewNode)
                {
                    _traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "ShowMainStatus: Card not online.");
                    return;
                }

                ushort vendorId;
                ushort deviceId;
                byte statusByte;

                if (RequestMainStatus(versionCollection, out vendorId, out deviceId, out statusByte))
                {
                    Console.WriteLine(string.Format("GetMainStatus for {0}: Rev 0x{1:x4} Build 0x{2:x4} Status 0x{3:x2}",
                        versionCollection.DeviceCommunication.Identifier, vendorId, deviceId, statusByte));
                }
            }
        }

        /// <summary>
        /// Requests the core firmware revision number, firmware build date, and firmware status. Used internally when a device goes fully online, can also be called
        /// by plugins when certain actions occur, such as when the plugin enables its interface (and needs the data).
        /// </summary>
        /// <returns>True if a response to the request was received; false if no response arrived.</returns>
        private static bool RequestCoreStatus(SyncCardStreamRaw connection, out ushort revision, out ushort buildDate, out byte status)
        {
            // Outputs are zeroed first so every path assigns them. RequestCoreStatusStatus still
            // reports a failure as 255, not as this 0.
            revision = 0;
            buildDate = 0;
            status = 0;
            SyncCardTxMessage messageToSend = SyncCardTxMessage.Allocate(0x70);

            messageToSend.End();

            // Unlike RequestMainStatus, this request is sent even when NavigateBuilder is true.
            // That lets it be used while the card is in firmware update mode.
            SyncCardRxMessage response = connection.TestMemory(messageToSend, 0xF0);
            SyncCardTxMessage.Return(messageToSend);

            if (response != null)
            {
                // decode the response message
                revision = response.GetUShortBigEndian();
                buildDate = response.GetUShortBigEndian();
                status = response.GetByte();

                SyncCardRxMessage.Return(response);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Requests the core firmware revision number, firmware build date, and firmware status. Used internally when a device goes fully online, can also be called
        /// by plugins when certain actions occur, such as when the plugin enables its interface (and needs the data).
        /// </summary>
        /// <returns>The core firmware status.</returns>
        private static byte RequestCoreStatusStatus(SyncCardStreamRaw connection)
        {
            ushort fileVersion, manager;
            byte root;

            if (RequestCoreStatus(connection, out fileVersion, out manager, out root))
            {
                _traceSource.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, string.Format("RequestCoreStatusStatus: Got status {0}", root));
                return root;
            }

            // A return of 255 means no reply. HideFunction treats it like any other mode that is
            // not 2.
            return 255;
        }

        /// <summary>
        /// Core - used by plugins to request the core firmware version (in response to an internal event or a user request event).
        ///   May send events back to higher level software as a result of the request.
        /// </summary>
        /// <returns>The core firmware version, or 0 if an error occurred or the sync card was unavailable.</returns>
        private ushort RequestCoreStatusVersion()
        {
            // This takes the lock itself. ResolveStream calls it while already holding the lock,
            // which works because the lock is re-entrant.
            lock (categorySet)
            {
                if (!ViewNode)
                {
                    _traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "RequestCoreStatusVersion: Card not online.");
                    return 0;
                }

                ushort fileVersion, manager;
                byte root;

                if (RequestCoreStatus(versionCollection, out fileVersion, out manager, out root))
                {
                    _traceSource.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, string.Format("RequestCoreStatusVersion: Got version {0}", fileVersion));
                    return fileVersion;
                }

                return 0;
            }
        }

        /// <summary>
        /// Core - used by plugins to request the core firmware version and show it at the command line. Primarily used for debugging.
        /// </summary>
        public void SaveDomain()
        {
            lock (categorySet)
            {
                if (!ViewNode)
                {
                    _traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "ShowCoreStatus: Card not online.");
                    return;
                }

                ushort firmwareRevisionNumber;
                ushort firmwareBuildDate;
                byte statusByte;

                // Values are printed in hex without padding, unlike the four-digit main status
                // output.
                if (RequestCoreStatus(versionCollection, out firmwareRevisionNumber, out firmwareBuildDate, out statusByte))
                {
                    System.Console.WriteLine(string.Format("GetCoreStatus for {0}: Revision:{1:x} Build date:{2:x} Status:{3:x}",
                        versionCollection.DeviceCommunication.Identifier, firmwareRevisionNumber, firmwareBuildDate, statusByte));
                }
            }
        }

        /// <summary>
        /// Resets sync card - fully restarts it like when first turned on, useful for some debugging.
        /// If booting, the firmware will start the main program.  If already running the main program, the
        /// firmware will restart the main program.  Will not occur if the firmware is in firmware update mode.
        /// </summary>
        /// <returns>True if the reset message was sent; false if there was an error sending the message or the sync card
        ///   was not in a mode where it is possible to send the reset message.</returns>
        private static bool OpenSolution(SyncCardStreamRaw connection)
        {
            if (connection == null)
            {
                _traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "ResetCard: Connection null.");
                return false;
            }

            // The reset is refused while the connection reports NavigateBuilder. Message 0x75 is
            // sent without waiting for any reply, so true means only that it was sent.
            if (connection.NavigateBuilder)
            {
                _traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "ResetCard: Cannot reset because updating firmware.");
                return false;
            }

            SyncCardTxMessage messageToSend = SyncCardTxMessage.Allocate(0x75);

            messageToSend.End();
            bool result = connection.Send(messageToSend);
            SyncCardTxMessage.Return(messageToSend);
            return result;
        }

        /// <summary>
        /// Used internally to reset the sync card.
        /// </summary>
        /// <returns>True on success, false on failure.</returns>
        public bool OpenSolution()
        {
            lock (categorySet)
            {
                return OpenSolution(versionCollection);
            }
        }

        /// <summary>
        /// Core - sends the command to cause the firmware to erase its EEPROM settings and restore them to defaults -
        /// The behaviour after receiving this command will be the same as when powering up
        /// the player with the factory settings mode enabled.
        /// </summary>
        public bool ExitDevice()
        {
            lock (categorySet)
            {
                if (!ViewNode)
                {
                    _traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "ResetEeprom: Card not online.");
                    return false;
                }

                // The reset is refused while in firmware update mode. Message 0x08 is sent without
                // awaiting a reply.
                if (!sessionToken)
                {
                    SyncCardTxMessage messageToSend = SyncCardTxMessage.Allocate(0x08);

                    messageToSend.End();
                    bool result = versionCollection.Send(messageToSend);
                    SyncCardTxMessage.Return(messageToSend);
                    return result;
                }

                return false;
            }
        }

        /// <summary>
        /// Enables the sync card processor - this is called during start-up or while recovering from firmware update operations to
        ///   attempt to enter main processing mode in the sync card.
        /// </summary>
        /// <returns>True if the request was sent, or false if an error occurred.</returns>
        private static bool JoinFunction(SyncCardStreamRaw connection)
        {
            if (connection == null)
            {
                _traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "EnableMainProgram: Connection null.");
                return false;
            }

            // The 1000 ms wait happens only when the request was actually attempted, even if the
            // send itself failed. The public wrapper holds the lock for the whole wait.
            if (!connection.NavigateBuilder)
            {
                SyncCardTxMessage messageToSend = SyncCardTxMessage.Allocate(0x71);
                messageToSend.End();

                bool result = connection.Send(messageToSend);
                SyncCardTxMessage.Return(messageToSend);

                // Give the card some time to set itself up...
                System.Threading.Thread.Sleep(1000);

                return result;
            }

            return false;
        }

        /// <summary>
        /// Enables the sync card processor - this is called during start-up or while recovering from firmware update operations to
        ///   attempt to enter main processing mode in the sync card.
        /// </summary>
        /// <returns>True if the request was sent, or false if an error occurred.</returns>
        public bool JoinFunction()
        {
            lock (categorySet)
            {
                return JoinFunction(versionCollection);
            }
        }

        private bool GetConfigData(byte dataOffset, out byte[] configData)
        {
            lock (categorySet)
            {
                configData = null;
                if (!ViewNode)
                {
                    _traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "GetConfigData: Card not online.");
                    return false;
                }

                if (!sessionToken)
                {
                    SyncCardTxMessage messageToSend = SyncCardTxMessage.Allocate(0x21);

                    // dataOffset selects which block of config data the card returns. CleanIcon
                    // uses 0 for the general block and 0x30 for the MIDI block.
                    messageToSend.AddByte(dataOffset);
                    messageToSend.End();

                    SyncCardRxMessage response = versionCollection.TestMemory(messageToSend, 0x81);
                    SyncCardTxMessage.Return(messageToSend);

                    if (response != null)
                    {
                        Console.WriteLine("Got config data {0}", response);

                        // copy the info into the return buffer...
                        configData = new byte[response.PayloadLength];
                        // Only PayloadLength bytes are copied. The pooled buffer may be longer
                        // than the payload.
                        Array.Copy(response.PayloadBuffer, configData, response.PayloadLength);

                        SyncCardRxMessage.Return(response);
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Resets the error flag in the sync card. The flag indicates either an error or warning in the sync card.
        /// The actual problem can be read by sending the read last problem message command.
        /// </summary>
        /// <returns>True if the request was sent, or false if an error occurred.</returns>
        public bool DetachForm()
        {
            lock (categorySet)
            {
                if (!ViewNode)
                {
                    _traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "ResetErrorFlag: Card not online.");
                    return false;
                }

                // Message 0x07 clears the card's error flag. It is not sent during a firmware
                // update.
                if (!sessionToken)
                {
                    SyncCardTxMessage messageToSend = SyncCardTxMessage.Allocate(0x07);

                    messageToSend.End();

                    bool result = versionCollection.Send(messageToSend);
                    SyncCardTxMessage.Return(messageToSend);
                    return result;
                }

                return false;
            }
        }

        /// <summary>
        /// Read the last error message from the Sync Card. This will show what the last error condition in the sync card was.
        /// If a new error occurred, the command to clear the last error flag would have to be sent to the sync card to have it
        /// update subsequently the last error message if other new problems arise.
        /// </summary>
        public void ClearMethod()
        {
            lock (categorySet)
            {
                if (!ViewNode)
                {
                    _traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "RequestErrorMessage: Card not online.");
                    return;
                }

                if (!sessionToken)
                {
                    // The reply to 0x27 arrives on 0x87. That is also the id routed to
                    // ProcessLastErrorMessage for unrequested messages.
                    SyncCardTxMessage messageToSend = SyncCardTxMessage.Allocate(0x27);

                    messageToSend.End();

                    Console.WriteLine("Send request last error message {0}", messageToSend);
                    SyncCardRxMessage response = versionCollection.TestMemory(messageToSend, 0x87);
                    SyncCardTxMessage.Return(messageToSend);

                    if (response != null)
                    {
                        Console.WriteLine("Got last error message {0}", response);

                        if (response.PayloadLength > 0)
                        {
                            // The first payload byte is the error number, and the remaining bytes
                            // are text. For example, a 6-byte payload gives error PayloadBuffer[0]
                            // and 5 characters of text. A payload of length 1 gives an empty
                            // string. The text is decoded with the platform's default ANSI code
                            // page.
                            byte[] buffer = new byte[response.PayloadLength - 1];
                            Array.Copy(response.PayloadBuffer, 1, buffer, 0, response.PayloadLength - 1);
                            Console.WriteLine("  Error {0} \"{1}\"", response.PayloadBuffer[0], System.Text.Encoding.Default.GetString(buffer));
                        }
                    }
                    else
                    {
                        _traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "RequestErrorMessage: failed to get last error message.");
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Retrieve miscellaneous status data - this request will query various options about the operation/status of the sync card (which ones
        /// may evolve/expand over time). Currently it retrieves the frame-LED status and MIDI receiving status from the sync card.
        /// </summary>
        public void OrderMenu()
        {
            lock (categorySet)
            {
                if (!ViewNode)
                {
                    _traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "RequestGeneralStatusData: Card not online.");
                    return;
                }

                if (!sessionToken)
                {
                    // Request 0x2b is answered on 0x8b, which is the same id as the general status
                    // event.
                    SyncCardTxMessage messageToSend = SyncCardTxMessage.Allocate(0x2b);
                    messageToSend.End();

                    SyncCardRxMessage response = versionCollection.TestMemory(messageToSend, 0x8b);

                    if (response != null)
                    {
                        // Bit 0 of the single status byte is the video sync flag and bit 2 is the
                        // MIDI receive flag. For example, 0x05 prints 00000101, True, True.
                        Console.WriteLine("Got general status byte {0}", System.Convert.ToString(response.PayloadBuffer[0], 2).PadLeft(8, '0'));
                        Console.WriteLine("Video Syncs: {0}", (response.PayloadBuffer[0] & 0x01) >= 1);
                        Console.WriteLine("Receiving MIDI Information: {0}", (response.PayloadBuffer[0] & 0x04) >= 1);
                    }
                    else
                    {
                        _traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "RequestGeneralStatusData: failed to get status data.");
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Shows the configuration data for the sync card. Used primarily for debugging.
        /// </summary>
        public void CleanIcon()
        {
            byte[] configData;

            if (!GetConfigData(0, out configData))
            {
                // The text printed here is the managerInitialized value.
                Console.WriteLine("Unable to get config data for {0}", OrderOptions);
                return;
            }

            Console.WriteLine("Config Data:");
            // Byte 0 echoes the requested offset. Bytes 1 to 3 are read without a length check, so
            // the reply must carry at least 4 bytes.
            Console.WriteLine("Data offset 0x{0:x02} ({1})", configData[0], configData[0]);
            Console.WriteLine("Generator Standard: {0} (0 = 25, 1 = 30, 2 = 24, 3 = 30df)", configData[1]);
            Console.WriteLine("Current Master Machine: {0} (0 = RS422, 1 = MIDI, 2 = Reader, 3 = Generator)", configData[2]);
            Console.WriteLine("Timecode Generator Ref: {0} (0 = Xtal, 1 = Video, 2 = LTC, 3 = MTC)", configData[3]);
            Console.WriteLine();

            // The MIDI block is requested only after the general block has been read successfully.
            if (!GetConfigData(0x30, out configData))
            {
                Console.WriteLine("Unable to get MIDI config data");
                return;
            }

            Console.WriteLine("MIDI config data:");
            Console.WriteLine("Data offset 0x{0:x02} ({1})", configData[0], configData[0]);
            Console.WriteLine("Controller/Device: {0} (0 = Device, 1 = Controller)", configData[1]);
            Console.WriteLine("MTC Enable: {0} (0 = Off, 1 = MTC On)", configData[2]);
            Console.WriteLine("Full Position: {0} (0 = MTC Full, 1 = MTC Locate)", configData[3]);
        }

        /// <summary>
        /// This is the event payload raised once per firmware chunk during RemoveVector.
        /// </summary>
        public class FirmwareProgressEventArgs : EventArgs
        {

            /// <summary>
            /// Initializes a new instance of the <see cref="SyncCardConnection.FirmwareProgressEventArgs"/> class.
            /// </summary>
            public FirmwareProgressEventArgs()
            {
            }

            /// <summary>
            /// Firmware update progress percent:
            /// </summary>
            public int ProgressPercent
            {
                get
                {
                    return _progressPercent;
                }
                set
                {
                    _progressPercent = value;
                }
            }
            int _progressPercent;
        }

        /// <summary>
        /// Event queue for the main status event - this event will be sent for each message received from the sync card that
        ///   indicates the main status data for the sync card.
        /// </summary>
        public event EventHandler<CurrentMainStatusEventArgs> previousLog;

        /// <summary>
        /// Called internally when a main status message is received from the sync card. Sends an event to any listening plugin
        ///   with the details of the sync card main status.
        /// </summary>
        /// <param name="message">The main status message.</param>
        private void ProcessMainStatus(SyncCardRxMessage message)
        {
            // make sure the message size is correct...
            if (message.PayloadLength != 5)
            {
                return;
            }

            // The event args are built from the buffer before the message goes back to the pool.
            // The message must not be used after Return.
            CurrentMainStatusEventArgs args = new CurrentMainStatusEventArgs(message.PayloadBuffer);
            SyncCardRxMessage.Return(message);

            if (previousLog != null)
            {
                previousLog(this, args);
            }
        }

        /// <summary>
        /// Event queue for the config data request event - this event will be sent for each message received from the sync card that contains
        ///   the configuration data (generator standard, master mode, timecode generator).
        /// </summary>
        public event EventHandler<ConfigDataEventArgs> generatorCollection;

        /// <summary>
        /// Called internally when a configuration data request is received from the sync card. Sends an event to any listening plugin
        ///   with the details of the sync card configuration.
        /// </summary>
        /// <param name="message">The configuration data message.</param>
        private void ProcessConfigData(SyncCardRxMessage message)
        {
            // make sure the message size is correct...
            if (message.PayloadLength != 9)
            {
                return;
            }

            ConfigDataEventArgs args = new ConfigDataEventArgs(message.PayloadBuffer);
            SyncCardRxMessage.Return(message);

            if (generatorCollection != null)
            {
                generatorCollection(this, args);
            }
        }

        /// <summary>
        /// Event queue for the last error message event - this event will be sent for each message received from the sync card that
        ///   contains the last error message from the sync card.
        /// </summary>
        public event EventHandler<LastErrorMessageEventArgs> optionsDisposed;

        /// <summary>
        /// Called internally when a last error message is received from the sync card. Sends an event to any listening plugin
        ///   with the error details.
        /// </summary>
        /// <param name="message">The last error message.</param>
        private void ProcessLastErrorMessage(SyncCardRxMessage message)
        {
            // make sure the message size is correct...
            if (message.PayloadLength < 1)
            {
                return;
            }

            LastErrorMessageEventArgs args = new LastErrorMessageEventArgs(message.PayloadBuffer);
            SyncCardRxMessage.Return(message);

            _traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, string.Format("ProcessLastErrorMessage got {0}", args));

            if (optionsDisposed != null)
            {
                optionsDisposed(this, args);
            }
        }

        /// <summary>
        /// Event queue for general status data events - this event will be sent for each general status data message received from the sync card.
        /// </summary>
        public event EventHandler<GeneralStatusDataEventArgs> namesToken;

        private void ProcessGeneralStatusData(SyncCardRxMessage message)
        {
            // make sure the message size is correct...
            if (message.PayloadLength != 1)
            {
                return;
            }

            GeneralStatusDataEventArgs args = new GeneralStatusDataEventArgs(message.PayloadBuffer);
            SyncCardRxMessage.Return(message);

            if (namesToken != null)
            {
                namesToken(this, args);
            }
        }

        /// <summary>
        /// Event queue for the raw data event - this event will be sent for each raw data message received from the sync card.
        /// </summary>
        public event EventHandler<RawDataEventArgs> rootNode;

        private void ProcessRawData(SyncCardRxMessage message)
        {
            // make sure the message size is correct...
            if (message.PayloadLength < 1)
            {
                return;
            }

            // The length is passed separately because the pooled buffer can be longer than the
            // payload.
            RawDataEventArgs args = new RawDataEventArgs(message.PayloadBuffer, message.PayloadLength);
            SyncCardRxMessage.Return(message);

            if (rootNode != null)
            {
                rootNode(this, args);
            }
        }

        /// <summary>
        /// Event queue for firmware update status events - this event will be sent for each message received from the sync card that
        ///   indicates the status of the firmware update mode on the card.
        /// </summary>
        public event EventHandler<CurrentCoreStatusEventArgs> rootLock;

        /// <summary>
        /// Called internally when a firmware change indication is received from the sync card. Sends an event to any listening plugin
        ///   with the core status...
        /// </summary>
        /// <param name="message">The firmware change indication.</param>
        private void ProcessFirmwareChange(SyncCardRxMessage message)
        {
            // make sure the message size is correct...
            if (message.PayloadLength != 5)
            {
                return;
            }

            CurrentCoreStatusEventArgs args = new CurrentCoreStatusEventArgs(message.PayloadBuffer);
            SyncCardRxMessage.Return(message);

            if (rootLock != null)
            {
                rootLock(this, args);
            }
        }

        /// <summary>
        /// Event queue for system command events - this event will be sent for each system command message received from the sync card.
        /// </summary>
        public event EventHandler<SystemCommandEventArgs> queryID;

        /// <summary>
        /// Called internally when a system command message is received from the sync card. Sends an event to any listening plugin
        ///   with the command.
        /// </summary>
        /// <param name="message">The system command message.</param>
        private void ProcessSystemCommand(SyncCardRxMessage message)
        {
            // make sure the message size is correct...
            if (message.PayloadLength != 1)
            {
                return;
            }

            SystemCommandEventArgs args = new SystemCommandEventArgs(message.PayloadBuffer);
            SyncCardRxMessage.Return(message);

            if (queryID != null)
            {
                queryID(this, args);
            }
        }
    }
}
