namespace PRIRORA.SyncCard
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading;
    using CmdInterp;
    using NetworkTypes.TimecodeLib;
    using Severity;
    using UtilsLib;

    /// <summary>
    /// Object to represent the Timecode port of the SyncCard. Contains methods specific to SyncCard to comunicate with
    /// the card and events with arguments specific to the data that the card retrieves from external huardware.
    /// </summary>
    /// <remarks>
    /// Generally, data retrieved from the external hardware (timecode readers, external machines, etc..) is parsed in
    /// the Communication interface layer and these classes are subscribed to the related events on the communication
    /// interface.
    /// </remarks>
    public sealed class TimecodePort
    {
        #region Private Fields
        /// <summary>
        /// Cache of the last OncePerFrameData message received by the TimecodePort.
        /// </summary>
        private OncePerFrameDataEventArgs lastOncePerFrameData;

        /// <summary>
        /// Counter of how many timecodes have been backed up to match the reader to the generator.
        /// </summary>
        private int backOneFrameCount;

        /// <summary>
        /// The most recent timecode we have caught from the 'DAW'. Used to track big
        /// timecode jumps.
        /// </summary>
        private Timecode lastTimecode;

        /// <summary>
        /// Holds the last noted frame rate.
        /// </summary>
        private CFrameRate frameRate;

        /// <summary>
        /// The last requested timecode source (this is used for status display purposes only).
        /// </summary>
        private TimecodeSourceNames lastRequestedSource;

        /// <summary>
        /// The comms object for the port.
        /// </summary>
        private readonly IProvidesPortComms comms;

        private readonly List<eFrameRate> supportedFrameRates; 
        #endregion


        #region EEPROM Config Fields
        private const byte SyncStd = 0;
        private const byte GenMachine = 1;
        private const byte CtrlConfig = 2;
        private const byte MidiCtrlDev = 48;
        private const byte MidiTcEn = 49;
        private const byte MidiPos = 50;
        #endregion


        #region Message Codes
        private const byte WriteConfigData = 6;
        private const byte QuarterFrameControl = 9;
        private const byte getReaderPos = 35;
        private const byte getGeneratorPos = 36;
        #endregion


        #region Construction
        /// <summary>
        /// Object to represent the Timecode port of the SyncCard and contain interface methods specific to SyncCard.
        /// </summary>
        /// <param name="commsProvider">Object to provide the TimecodePort with communications with the SyncCard.</param>
        public TimecodePort(IProvidesPortComms commsProvider)
        {
            comms = commsProvider;
            lastTimecode = new Timecode(CFrameRate.DefaultFrameRate, "00:00:00:00");
            frameRate = new CFrameRate( eFrameRate.e25FPS );
            supportedFrameRates = SyncCardInterface.SyncCardConstants.SupportedInternalFrameRates.ToList();
            return;
        }
        #endregion


        // ------------------------------ Miscellaneous Commands -----------------------------
        #region Miscellaneous Commands

        private static readonly SeverityTraceSource trace = new SeverityTraceSource("SyncCard.TimecodePort");

        public bool WriteTimecodeGeneratorReferenceToEeprom(TimecodeGeneratorReference tcGenRef)
        {

            //   00   = system reference
            //   01   = timebase T0
            //   10   = crystal T0
            //   11   = LTC T1

            byte[] payload = new byte[1];
            // The enum value is written as the whole byte; only the low two bits listed above
            // carry meaning.
            payload[0] |= (byte)tcGenRef;

            return WriteConfigDataToEeprom( CtrlConfig, payload );
        }


        public bool WriteGeneratorStandardToEeprom(TimecodeGeneratorStandard tcStd)
        {

            //   00     = forced SMPTE
            //   01     = forced GPS
            //   10     = forced 24
            //   11     = PAL(43.2k) or NTSC(48k)

            byte[] payload = new byte[1];
            payload[0] |= (byte)tcStd;

            return WriteConfigDataToEeprom( SyncStd, payload );
        }



        public bool WriteMasterMachineToEeprom(MasterMachine master)
        {

            //   00     = host
            //   01     = tc reader
            //   10     = RS422
            //   11     = midi

            byte[] payload = new byte[1];
            payload[0] |= (byte)master;

            return WriteConfigDataToEeprom( GenMachine, payload );
        }


        public bool WriteMidiControllerOrDeviceToEeprom(MidiControllerOrDevice controllerOrDevice)
        {

            //   00     = MIDI device
            //   01     = MIDI controller

            byte[] payload = new byte[1];
            payload[0] |= (byte)controllerOrDevice;

            return WriteConfigDataToEeprom( MidiCtrlDev, payload );
        }


        public bool WriteMidiTimecodeEnableToEeprom(MidiTimeCodeEnableDisable midiTimecodeEnable)
        {

            byte[] payload = new byte[1];
            payload[0] |= (byte)midiTimecodeEnable;

            return WriteConfigDataToEeprom( MidiTcEn, payload );
        }

        public bool WriteMidiPositionToEeprom(MidiPosition midiPosition)
        {

            byte[] payload = new byte[1];
            payload[0] |= (byte)midiPosition;

            return WriteConfigDataToEeprom( MidiPos, payload );
        }

        /// <summary>
        /// The message is laid out as the config field index followed by the payload bytes. The
        /// message is returned to the pool before the wait, so it must not be used after Return.
        /// </summary>
        private bool WriteConfigDataToEeprom(byte field, byte[] payload)
        {
            SyncCardTxMessage tx = SyncCardTxMessage.Allocate( WriteConfigData );

            tx.AddByte(field);
            tx.AddBuffer(payload,0,(byte) payload.Length);
            tx.End();
            trace.TraceEvent( TraceEventType.Information, 0, "WriteConfigDataToEeprom: {0}", tx );
            bool ok = comms.SendMessageWithAckToHardware( tx );
            SyncCardTxMessage.Return(tx);

            // Required to allow SyncCard to process
            Thread.Sleep( 1000 );

            return ok;
        }
        #endregion


        #region Tx Requests
        public Timecode RequestTimecodeReaderPosition()
        {
            SyncCardTxMessage tx = SyncCardTxMessage.Allocate( getReaderPos );
            tx.End();
            // 131 is the response code this request waits for. A null reply is traced and null is
            // returned to the caller.
            SyncCardRxMessage rx = comms.SendMessageToHardwareAndAwaitResponse( tx, 131 );
            SyncCardTxMessage.Return( tx );
            if (rx == null) // null from SyncCardCommunications indicates the SyncCard failed to reply or an error reading the data
            {
                trace.TraceEvent( TraceEventType.Error, 0, "RequestTimecodeReaderPosition: failed to get reader position." );
                return null;
            }

            // Decoded with the last noted frame rate, which ProcessOncePerFrameData or
            // SendFrameRate may have changed.
            Timecode timecode = TimecodeConvert.SyncCardDataToTimecode(frameRate, rx.PayloadBuffer);
            SyncCardRxMessage.Return( rx );
            return timecode;
        }


        public Timecode RequestTimecodeGeneratorPosition()
        {
            SyncCardTxMessage tx = SyncCardTxMessage.Allocate( getGeneratorPos );
            tx.End();
            // Waits for response code 132, the generator counterpart of the reader request above.
            SyncCardRxMessage rx = comms.SendMessageToHardwareAndAwaitResponse(tx, 132);
            SyncCardTxMessage.Return( tx );
            if( rx == null ) // null from SyncCardCommunications indicates the SyncCard failed to reply or an error reading the data
            {
                trace.TraceEvent( TraceEventType.Error, 0, "RequestTimecodeGeneratorPosition: failed to get generator position." );
                return null;
            }
            Timecode timecode = TimecodeConvert.SyncCardDataToTimecode(frameRate, rx.PayloadBuffer);
            SyncCardRxMessage.Return( rx );
            return timecode;
        }

        /// <summary>
        /// Data length is chosen by command type. Commands with a data length above zero send
        /// nothing extra when Data is null, and RecPreset sends all of Data.
        /// </summary>
        private bool SendGenericCommand(GenericCmdObj command)
        {
            byte dataLength;

            switch (command.Command)
            {
                case GenericCommands.Stop:
                case GenericCommands.Pause:
                case GenericCommands.Play:
                case GenericCommands.RvsPlay:
                case GenericCommands.FastFwd:
                case GenericCommands.FastReverse:
                case GenericCommands.ChaseOn:
                case GenericCommands.Unlace:
                case GenericCommands.Eject:
                case GenericCommands.RecordOn:
                case GenericCommands.EditOn:
                case GenericCommands.EditOff:
                case GenericCommands.AutoRecord:
                case GenericCommands.Rehearse:
                case GenericCommands.Review:
                    dataLength = 0;
                    break;

                case GenericCommands.ProgPlay: // these are one byte
                case GenericCommands.Jog:
                case GenericCommands.Shuttle:
                case GenericCommands.Variplay:
                    dataLength = 1;
                    break;

                case GenericCommands.Locate: // these are four bytes
                case GenericCommands.SetOffset:
                    dataLength = 4;
                    break;

                case GenericCommands.RecPreset:
                    dataLength = (byte)command.Data.Length;
                    break;

                default:
                    throw new ArgumentOutOfRangeException("commandToSend");
            }

            //
            //	User Depacketized Command Message DATA Bytes
            //	<Destination (1 Byte)><Source (1 Byte)><Command (1 Byte)><Command Data # (1-4 Bytes)>
            //	# bytes of command data depends on specific Command used
            //

            SyncCardTxMessage tx = SyncCardTxMessage.Allocate( command.Destination );
            tx.AddByte( (byte)command.Command );
            // Locate and SetOffset copy exactly four bytes, so their Data must hold at least four.
            if (dataLength != 0 && command.Data != null)
            {
                tx.AddBuffer( command.Data, 0, dataLength );
            }

            tx.End();

            bool ok = comms.SendMessageWithAckToHardware( tx );
            if (!ok)
            {
                trace.TraceEvent( TraceEventType.Error, 0, "Failed to send generic command" );
            }

            SyncCardTxMessage.Return( tx );
            return ok;
        }

        /// <summary>
        /// Sent without waiting for an acknowledgement, unlike the other commands.
        /// </summary>
        public bool StartStopQuarterFrame(bool start)
        {
            SyncCardTxMessage tx = SyncCardTxMessage.Allocate( QuarterFrameControl );
            tx.AddByte( (byte)(start ? 1 : 0) );
            tx.End();
            Console.WriteLine( $"StartStopQuaterFrame sends {tx}" );
            bool ok = comms.SendMessageToHardware( tx );
            SyncCardTxMessage.Return( tx );
            return ok;
        }

        public bool Play()
        {
            GenericCmdObj command = new GenericCmdObj( GenericCommands.Play, 0 );
            return SendGenericCommand( command );
        }

        public bool Stop()
        {
            GenericCmdObj command = new GenericCmdObj( GenericCommands.Stop, 0 );
            return SendGenericCommand( command );
        }

        public bool RevPlay()
        {
            GenericCmdObj command = new GenericCmdObj( GenericCommands.RvsPlay, 0 );
            return SendGenericCommand( command );
        }

        public bool ResetTimecode()
        {
            // Locating to 00:00:00:00 at the current frame rate is what resets the position.
            return Locate( new Timecode( frameRate, (byte)0, (byte)0, (byte)0, (byte)0 ) );
        }

        public bool Locate(Timecode timecode)
        {
            GenericCmdObj command = new GenericCmdObj( GenericCommands.Locate, 0 )
            {
                Data = TimecodeConvert.TimecodeToSyncCardData( new TimeFromTimecode( frameRate, timecode ) )
            };
            return SendGenericCommand( command );
        }

        #endregion

        #region Rx Events
        /// <summary>
        /// Notification of receipt of once-per-frame-data.
        /// </summary>
        public event EventHandler<OncePerFrameDataEventArgs> ReceivedOncePerFrameData;

        /// <summary>
        /// The payload is copied into the event args before the message goes back to its pool; the
        /// message must not be read after Return.
        /// </summary>
        internal void ProcessOncePerFrameData(SyncCardRxMessage message)
        {
            OncePerFrameDataEventArgs args = new OncePerFrameDataEventArgs(message.PayloadBuffer);
            SyncCardRxMessage.Return( message );

            //-------------------------------------------------------------------------------------
            // check to see whether the latest timecode is 2 frames ahead of the current timecode
            // and if yes, adjust the timecode value back by one frame and incriment the 'dif'
            // value.
            //
            if ((args.Timecode.FrameNumber == (lastTimecode.FrameNumber + 2)) && (backOneFrameCount < 25))
            {
                args.Timecode.BackOneFrame();
                backOneFrameCount += 1;
            }
            else
            {
                backOneFrameCount = 0;
            }

            // The rate from the card replaces the stored rate before the event, so later position
            // requests and Locate use it.
            frameRate = args.FrameRate;

            ReceivedOncePerFrameData?.Invoke( this, args );

            // The clone is taken after the handlers run, so changes a handler makes to
            // args.Timecode carry into the next comparison.
            lastTimecode = (Timecode)args.Timecode.Clone();
            lastOncePerFrameData = args;
        }


        /// <summary>
        /// Event notification of receipt of Timecode reader position.
        /// </summary>
        public event EventHandler<TimecodePositionEventArgs> ReceivedTcReaderPosition;

        internal void ProcessTcReaderPosition(SyncCardRxMessage message)
        {
            // Positions need exactly four BCD bytes; any other length is dropped without the
            // message being returned to its pool.
            if (message.PayloadLength != 4) return;

            TimecodePositionEventArgs args = new TimecodePositionEventArgs(message.PayloadBuffer, frameRate);
            SyncCardRxMessage.Return( message );

            ReceivedTcReaderPosition?.Invoke( this, args );
        }


        /// <summary>
        /// Notification of receipt of Timecode generator position.
        /// </summary>
        public event EventHandler<TimecodePositionEventArgs> ReceivedTcGeneratorPosition;

        internal void ProcessTcGeneratorPosition(SyncCardRxMessage message)
        {
            if (message.PayloadLength != 4) return;

            TimecodePositionEventArgs args = new TimecodePositionEventArgs(message.PayloadBuffer, frameRate);
            SyncCardRxMessage.Return( message );

            ReceivedTcGeneratorPosition?.Invoke( this, args );
        }


        /// <summary>
        /// Notification of receipt of RS422 machine position.
        /// </summary>
        public event EventHandler<TimecodePositionEventArgs> ReceivedRs422MachinePosition;

        internal void ProcessRs422MachinePosition(SyncCardRxMessage message)
        {
            if (message.PayloadLength != 4) return;

            TimecodePositionEventArgs args = new TimecodePositionEventArgs(message.PayloadBuffer, frameRate);
            SyncCardRxMessage.Return( message );

            ReceivedRs422MachinePosition?.Invoke( this, args );
        }


        /// <summary>
        /// Notification of receipt of RS422 machine Id and Name.
        /// </summary>
        public event EventHandler<Rs422MachineIdNameEventArgs> ReceivedRs422MachineIdName;

        internal void ProcessRs422MachineIdName(SyncCardRxMessage message)
        {
            // The ID and name payload must be exactly eight bytes; other lengths are ignored.
            if (message.PayloadLength != 8) return;

            Rs422MachineIdNameEventArgs args = new Rs422MachineIdNameEventArgs(message.PayloadBuffer);
            SyncCardRxMessage.Return( message );

            ReceivedRs422MachineIdName?.Invoke( this, args );
        }


        /// <summary>
        /// Notification of receipt of Generator Track-Arm Data.
        /// </summary>
        public event EventHandler<TrackArmDataEventArgs> ReceivedGenTrackArmData;

        internal void ProcessGenTrackArmData(SyncCardRxMessage message)
        {
            // An empty track-arm payload is ignored, and any length of one byte or more is passed
            // on.
            if (message.PayloadLength < 1) return;
            TrackArmDataEventArgs args = new TrackArmDataEventArgs( message.PayloadBuffer );
            SyncCardRxMessage.Return( message );

            ReceivedGenTrackArmData?.Invoke( this, args );
        }
        /// <summary>
        /// Notification of receipt of RS422 machine Track-Arm Data.
        /// </summary>
        public event EventHandler<TrackArmDataEventArgs> ReceivedRs422TrackArmData;

        internal void ProcessRs422TrackArmData(SyncCardRxMessage message)
        {
            if (message.PayloadLength < 1) return;
            TrackArmDataEventArgs args = new TrackArmDataEventArgs(message.PayloadBuffer);
            SyncCardRxMessage.Return( message );

            ReceivedRs422TrackArmData?.Invoke( this, args );
        }


        /// <summary>
        /// Notification of receipt of Quarter-Frame Timing Data; needed to properly support MTC to Pro Tools.
        /// </summary>
        public event EventHandler<QuarterFrameTimingEventArgs> ReceivedQuarterFrameTimingData;

        internal void ProcessQuarterFrameTimingData(SyncCardRxMessage message)
        {
            // Quarter-frame timing is a single byte; other lengths are ignored.
            if (message.PayloadLength != 1) return;
            QuarterFrameTimingEventArgs args = new QuarterFrameTimingEventArgs(message.PayloadBuffer);
            SyncCardRxMessage.Return( message );

            ReceivedQuarterFrameTimingData?.Invoke( this, args );
        }
        #endregion


        #region Frame Rate Control
        public bool SendFrameRate(eFrameRate requested)
        {
            // The position in the supported-rate list is written as the generator standard, so the
            // list order must match the card's standard codes. If the rate is not in the list,
            // nothing is written and false is returned.
            int index = supportedFrameRates.FindIndex( f => f == requested );
            if (index < 0)
            {
                trace.TraceEvent( TraceEventType.Error, 0, $"SendFrameRate: Unsupported frame rate [{requested}]" );
                return false;
            }

            if (!WriteGeneratorStandardToEeprom( (TimecodeGeneratorStandard)index ))
            {
                trace.TraceEvent( TraceEventType.Error, 0,
                                "SendFrameRate: Failed to set Generator Standard field in EEPROM" );
                return false;
            }

            // The local rate changes only after the card acknowledged the write.
            frameRate = new CFrameRate( requested );
            return true;
        }
        #endregion


        #region Source Control
        /// <summary>
        /// The master machine is written first, then the generator reference. When the second write
        /// fails, the first has already been stored on the card and lastRequestedSource is left
        /// unchanged.
        /// </summary>
        public bool SendTimecodeSource(TimecodeSourceNames source)
        {
            //Initial Check
            if (!TimecodeSourceNamesHelper.ValidSourceToSet( source, SyncCardInterface.SyncCardConstants.SupportedSourceNames ))
            {
                trace.TraceEvent( TraceEventType.Error, 0, $"SendTimecodeSource: Not a valid source to set for the Sync Card: [{source}]" );
                return false;
            }

            //PRIRORA timecode source passed to this method will return the method immediately as it is not settable
            //Setting the EEPROM values
            //-----------------------------------------------------------------------------------------------------------
            MasterMachine masterMachine;
            TimecodeGeneratorReference timecodeGeneratorReference;

            switch (source)
            {
                case TimecodeSourceNames.Midi:
                    masterMachine = MasterMachine.Midi;
                    timecodeGeneratorReference = TimecodeGeneratorReference.Mtc;
                    break;
                case TimecodeSourceNames.Reader:
                    masterMachine = MasterMachine.Reader;
                    timecodeGeneratorReference = TimecodeGeneratorReference.Ltc;
                    break;
                case TimecodeSourceNames.Rs422:
                    masterMachine = MasterMachine.Rs422;
                    timecodeGeneratorReference = TimecodeGeneratorReference.Xtal;
                    break;
                case TimecodeSourceNames.InternalGenerator:
                    masterMachine = MasterMachine.Generator;
                    timecodeGeneratorReference = TimecodeGeneratorReference.Xtal;
                    break;
                default:
                    trace.TraceEvent( TraceEventType.Error, 0,
                                        $"SendTimecodeSource: Invalid source '{source}' for EEPROM config" );
                    return false;
            }

            if (!WriteMasterMachineToEeprom( masterMachine ))
            {
                trace.TraceEvent( TraceEventType.Error, 0,
                                    "SendTimecodeSource: Failed to set Master Type field in EEPROM" );
                return false;
            }
            if (!WriteTimecodeGeneratorReferenceToEeprom( timecodeGeneratorReference ))
            {
                trace.TraceEvent( TraceEventType.Error, 0,
                                    "SendTimecodeSource: Failed to set Generator Reference field in EEPROM" );
                return false;
            }

            lastRequestedSource = source;

            return true;
        }
        #endregion


        public void Show(string preamble)
        {
            Console.WriteLine( $"{preamble}Current frame rate: {frameRate}" );
            Console.WriteLine( $"{preamble}Last requested timecode source: {lastRequestedSource}" );
            Console.WriteLine( $"{preamble}Valid timecode sources: [{SyncCardInterface.SyncCardConstants.SupportedSourceNames}]" );
            Console.WriteLine( preamble + "Internal frame rates available: [" +
                                   supportedFrameRates.AsString() + "]" );
            Console.WriteLine( preamble + "Last timecode value received: " + lastTimecode?.ToString( frameRate.ToEnum() ) );
            Console.WriteLine( $"{preamble}Back last count: {backOneFrameCount}" );
            Console.WriteLine( preamble + "Last once-per-frame message: " + (lastOncePerFrameData == null ? "No once per frame message received" : "" ) );
            if (lastOncePerFrameData != null)
            {
                lastOncePerFrameData.Show(preamble + "  ");
            }
        }
    }
}
