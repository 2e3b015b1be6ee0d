/*
 * Sends and receives messages for one broadcast tile, turning inbound codes into switch, encoder,
 * fader, display and power events, and queuing outbound register, LED, gamma, fan and hibernation
 * commands. Connect, GetSoftwareVersion, GetHardwareVersion and RequestFaderConfiguration block
 * for replies. Event handlers and the Add... builders take m_controlLockObj before touching the
 * shared control lists. In configuration mode the switches and encoders stop reaching their inputs
 * and instead move m_moduleId across m_controls and adjust display gamma. Meter colour breaks are
 * rebuilt from the settings viewer whenever its break points change.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

using PRIRORA.DeviceManagement;
using PRIRORA.DeviceManagement.IO;
using PRIRORA.DeviceManagement.IO.Leds;
using PRIRORA.DeviceManagement.IO.Faders;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.NorsaRo;
using PRIRORA.UtilsLib;
using PRIRORA.ValdaRio;
using PRIRORA.TempestSerialProtocol;
using PRIRORA.USBTiles;
using PRIRORA.USBTiles.AssignerControls;
using PRIRORA.USBTiles.Broadcast;

using PRIRORA.RalneRen.Platform;
using PRIRORA.RalneRen.Platform.ConsoleHardwareConfiguration;
using PRIRORA.RalneRen.Platform.PowerStatus;
using PRIRORA.RalneRen.Platform.SettingsViewer;
using Tile = PRIRORA.USBTiles.Tile;


namespace USBTiles.Broadcast
{
    abstract partial class BroadcastTile : Tile, ITileElementLookup
    {
        private static readonly SeverityTraceSource Severity =  new SeverityTraceSource("BroadcastTile", SourceLevels.Warning);
        const int TYPE_OENG = 120;
        /// <summary>
        /// Default per-channel scaling factors, passed to the base constructor when a subclass
        /// supplies none.
        /// </summary>
        const double DEFAULT_RED_SCALING_FACTOR = 1.0d;

        const double DEFAULT_GREEN_SCALING_FACTOR = 1.0d;

        const double DEFAULT_BLUE_SCALING_FACTOR = 1.0d;

        /// <summary>
        /// Gives the single byte that SetHibernation sends for each HibernationState; a state
        /// missing from this table makes the lookup throw KeyNotFoundException.
        /// </summary>
        static readonly Dictionary<HibernationState, byte> hibernationStateDictionary = new Dictionary<HibernationState, byte>
        {
            { HibernationState.None, 0xFF },
            { HibernationState.Partial, 0x19 },
            { HibernationState.Full, 0x00 }
        };

        // The colour breaks.
        protected static readonly List<Tuple<double, LedColourType>> REVAMP_BREAKS = new List<Tuple<double, LedColourType>>
                                                                                              {
                                                                                                  new Tuple<double, LedColourType>(-18.0, LedColourType.PURPLE),
                                                                                                  new Tuple<double, LedColourType>(-10.0, LedColourType.GREEN),
                                                                                                  new Tuple<double, LedColourType>(0.0, LedColourType.RED)
                                                                                              };


        /// <summary>
        /// Segment values are listed in ascending order, from -15 up to -3.
        /// </summary>
        protected static readonly MeterInfo LowActive = new MeterInfo { Name = "AutoMix", Segments = new double[] { -15, -12, -9, -6, -3 } };


        /// <summary>
        /// Fourteen segment values, ascending from -60 to 0.
        /// </summary>
        protected static readonly MeterInfo Active = new MeterInfo
                                             {
                                                 Name = "Signal",
                                                 Segments = new double[] { -60, -50, -40, -30, -20, -18, -15, -12, -9, -6, -3, -2, -1, 0 }
                                             };


        /// <summary>
        /// new double[1] gives a single segment whose value is 0.0; the four meters that follow are
        /// built the same way.
        /// </summary>
        protected static readonly MeterInfo OemActive = new MeterInfo { Name = "AutoMixGate", Segments = new double[1] };


        protected static readonly MeterInfo OtherActive = new MeterInfo { Name = "Comp1", Segments = new double[1] };


        protected static readonly MeterInfo UnknownActive = new MeterInfo { Name = "Gate1", Segments = new double[1] };
        
        
        protected static readonly MeterInfo OtherActive2 = new MeterInfo { Name = "Comp2", Segments = new double[1] };


        protected static readonly MeterInfo UnknownActive2 = new MeterInfo { Name = "Gate2", Segments = new double[1] };


        //
        // Per-instance data.
        //
        protected TestModeMeterCollection m_testModeMeterCollection = new TestModeMeterCollection(new[] { UnknownActive2, OtherActive2, UnknownActive, OtherActive, Active, OemActive, LowActive });
		
        /// <summary>
        /// Index into m_controls of the display chosen in configuration mode; it starts at 0, wraps
        /// back to 0 after the last display, and only that display gets TestMemory(true) in
        /// UpdateDisplayGamma.
        /// </summary>
        int m_moduleId;

        /// <summary>
        /// When true, Connect skips the fader configuration request and PSU events (0x30) are still
        /// consumed but not forwarded to the manager.
        /// </summary>
        protected bool m_isLightweight;

        /// <summary>
        /// Displays created by AddFaderModules; list position is what RequestSoftwareVersion,
        /// HandleOledGammaEvent and EditActivity index by.
        /// </summary>
        protected List<ProgressTileDisplay> m_controls = new List<ProgressTileDisplay>();

        /// <summary>
        /// Meters whose colour breaks UpdateMeterColourBreaks replaces each time the break-point
        /// settings change.
        /// </summary>
        protected List<SegmentedMeterRgbLed> m_meters = new List<SegmentedMeterRgbLed>();

        //
        // Construction, destruction.
        //
        protected BroadcastTile(int numChannels, TileType tileType, TileManager assigner,
                                double redScalingFactor = DEFAULT_RED_SCALING_FACTOR,
                                double greenScalingFactor = DEFAULT_GREEN_SCALING_FACTOR,
                                double blueScalingFactor = DEFAULT_BLUE_SCALING_FACTOR)
            : base(numChannels, tileType, assigner, redScalingFactor, greenScalingFactor, blueScalingFactor)
        {
            // Subscribe to notifications of the meter break points being changed.
            SystemSettingsViewer.TheSettingsViewer.MeterBreakPointsChanged += MeterBreakPointsChanged;
        }


        /// <summary>
        /// Channel tile types add the bay looked up from TileId after the type description; because
        /// the bay is nullable, a tile with no bay gets an empty string in that position.
        /// </summary>
        public override string FirmwareUpdateName
        {
            get
            {
                if (TileType.IsChannelTileType())
                {
                    int? bay = ConsoleHardwareConfigStore.GetBayRegularFromTileId(TileId);
                    return string.Format(string.Format("Tile \"{0} {1}\"", TileType.ToDescription(), bay));
                }

                return string.Format($"Tile \"{TileType.ToDescription()}\"");
            }
        }

        /// <summary>
        /// Null when DeviceManager is not a BroadcastTileManager, which is why callers reach it
        /// through ?. and then skip the call.
        /// </summary>
        protected BroadcastTileManager BroadcastManager
        {
            get
            {
                return DeviceManager as BroadcastTileManager;
            }
        }


        /// <summary>
        /// Subscribed in the constructor, so every change to the system meter break points rebuilds
        /// the colour breaks of this tile's meters.
        /// </summary>
        void MeterBreakPointsChanged(object sender, EventArgs e)
        {
            UpdateMeterColourBreaks();
        }


        /// <summary>
        /// Holding m_controlLockObj keeps the Add... builders and the event handlers from changing
        /// the lists while they are being walked.
        /// </summary>
        public override void Resend()
        {
            lock(m_controlLockObj)
            {
                foreach (RgbLed led in m_rgbLeds)
                    led.Resend();
                foreach (ProgressTileDisplay module in m_controls)
                    module.Resend();
                foreach (FaderPositionOutput faderPositionOutput in m_faderPositionOutputs)
                    faderPositionOutput.Resend();
                foreach (FaderMotorEnable faderMotorEnable in m_faderMotorEnables)
                    faderMotorEnable.Enable = true;  // Enabling isn't handled via an output, so we need to resend manually.
                foreach (var dacOutput in m_dacOutputs)
                    dacOutput.Resend();
            }
        }


        /// <summary>
        /// Base connection setup runs first so that the connection is ready before the blocking
        /// fader configuration query is made.
        /// </summary>
        public override void Connect(PriroraDeviceProtocol tileConnection)
        {
            base.Connect(tileConnection);
            if (!m_isLightweight) RequestFaderConfiguration(tileConnection);
        }


        /// <summary>
        /// Sends 0x50 and decodes one status byte: bit 0x04 picks the slot, and bits 0x02 and 0x01
        /// give the two supplies, where a clear bit means FITTED. For example, 0x05 gives slot 1,
        /// supply 0 FITTED and supply 1 NO_POWER. On a timeout or a null reply nothing is reported.
        /// </summary>
        private void RequestFaderConfiguration(PriroraDeviceProtocol tileConnection)
        {
            RxMessage rxMessage = tileConnection.SendMessageWaitForReply(0x50, 3000);

            if (rxMessage == null)
            {
                return;
            }

            byte psuData = rxMessage.GetByte();
            // The byte has already been read, so the message can go back to the pool here.
            RxMessage.Return(rxMessage);

            int slotId = (psuData & 0x04) == 0 ? 0 : 1;

            PsuStatus psu1State = ((psuData & 0x02) == 0) ? PsuStatus.FITTED : PsuStatus.NO_POWER;
            PsuStatus psu2State = ((psuData & 0x01) == 0) ? PsuStatus.FITTED : PsuStatus.NO_POWER;
            BroadcastTileManager tileManager = BroadcastManager;
            // One report per supply, with indices 0 and 1, in the same slot-then-index argument
            // order that HandlePsuStatusEvent uses.
            tileManager?.RemoveMethod(TileId, slotId, 0, psu1State);
            tileManager?.RemoveMethod(TileId, slotId, 1, psu2State);
        }

        /// <summary>
        /// Each fader controller recomputes its own notch settings; unlike the event handlers, this
        /// loop takes no lock.
        /// </summary>
        internal void UpdateFaderNotchParameters()
        {
            foreach (FaderController faderController in m_faderControllers)
            {
                faderController.SetFaderNotchParameters();
            }
        }

        /// <summary>
        /// Returns true for codes to drop. The base rules are checked first, and then encoder
        /// deltas and backstop events are always dropped. Fader positions pass only in calibration
        /// mode, so calibration can still read the fader positions.
        /// </summary>
        protected override bool BlockMessageWhenLocked(byte code)
        {
            if(base.BlockMessageWhenLocked(code))
            {
                return true;
            }

            switch(code)
            {
                case 0x24:  // Encoder Delta
                case 0x34:  // Fader Backstop
                    return true;

                case 0x21:  // Fader Position
                    if (InFaderCalibrationMode)
                    {
                        return false;
                    }

                    return true;
            }

            return false;
        }

        /// <summary>
        /// Returns false for every code.
        /// </summary>
        protected override bool HandleErrorCodeEvent(RxMessage tileRxMessage, ushort errorCode)
        {
            return false;
        }

        /// <summary>
        /// A return of true means the message was consumed. Codes 0x2F, 0x31 to 0x33, 0x35 and 0x36
        /// are consumed without reading their payload, and unlisted codes go to the base class.
        /// </summary>
        protected override bool HandleTileSpecificMessage(RxMessage tileRxMessage)
        {
            switch (tileRxMessage.Code)
            {
                case 0x04:
                    // The result is passed on, so an error code that HandleErrorEvent does not
                    // recognise is reported as not handled.
                    return HandleErrorEvent(tileRxMessage);

                case 0x22:  // Switch event
                    HandleSwitchEvent(tileRxMessage);
                    return true;

                case 0x23:  // Encoder Touch event
                    HandleEncoderTouchEvent(tileRxMessage);
                    return true;

                case 0x24:  // Encoder Delta event
                    HandleEncoderDeltaEvent(tileRxMessage);
                    return true;

                case 0x20:  // Fader Touch event
                    HandleFaderTouchEvent(tileRxMessage);
                    return true;

                case 0x21:  // Fader Position event
                    HandleFaderPositionEvent(tileRxMessage);
                    return true;

                case 0x2F:
                    return true;

                case 0x30:  // PSU event
                    // The PSU event is consumed even when lightweight mode skips it.
                    if (!m_isLightweight) HandlePsuStatusEvent(tileRxMessage);
                    return true;

                case 0x31:
                    return true;

                case 0x32:
                    return true;

                case 0x33:
                    return true;

                case 0x34:  // Fader Backstop event
                    HandleFaderBackstopEvent(tileRxMessage);
                    return true;

                case 0x35:
                    return true;

                case 0x36:
                    return true;

                case 0x46:  // Register value
                    HandleFirmwareTestEvent(tileRxMessage);
                    return true;

                case 0x4D:  // FRAM register value
                    DisplaySummedPeaks(tileRxMessage);
                    return true;

                case 0x51:  // OLED gamma
                    HandleOledGammaEvent(tileRxMessage);
                    return true;

                case 0x52:  // Gamma RGB value
                    DisplayPeakList(tileRxMessage);
                    return true;

                case 0x57:  // Fan over temperature
                    HandleFanOverTemperatureEvent(tileRxMessage);
                    return true;

                case 0x58:  // Fan speed
                    HandleFanSpeedEvent(tileRxMessage);
                    return true;

                case 0x4B:  // Software version
                    HandleSoftwareVersionEvent(tileRxMessage);
                    return true;

                default:
                    return base.HandleTileSpecificMessage(tileRxMessage);
            }
        }


        /// <summary>
        /// Creates LEDs numbered firstIndex up to firstIndex + numLeds - 1; for example, numLeds 4
        /// and firstIndex 8 give 8 to 11. DisposeWindow indexes by list position, which is not the
        /// LED number.
        /// </summary>
        protected void AddBroadcastRgbLed(int numLeds, int firstIndex = 0)
        {
            lock (m_controlLockObj)
            {
                for (int num = firstIndex; num < numLeds + firstIndex; num++)
                {
                    m_rgbLeds.Add(new BroadcastRgbLed(this, num));
                }
            }
        }


        /// <summary>
        /// Numbering starts at 0 on every call, so after one call each display's Num equals its
        /// list position, and that is what UpdateDisplayGamma compares with m_moduleId.
        /// </summary>
        protected void AddFaderModules(int numModules)
        {
            lock(m_controlLockObj)
            {
                for(int num = 0; num < numModules; num++)
                {
                    m_controls.Add(new ProgressTileDisplay(this, num));
                }
            }
        }

        /// <summary>
        /// Queues code 0x40 carrying the meter number and a bool; the label includes the meter
        /// number, so each meter's message gets its own label.
        /// </summary>
        internal void SetGpi1Status(byte meterNumber, bool state)
        {
            TxMessage txMessage = TxMessage.Allocate(0x40);
            txMessage.AddByte(meterNumber);
            txMessage.AddBool(state);
            txMessage.End();
            QueueForSend("TileFaderBackstopPflEnable " + meterNumber, txMessage);
        }


        /// <summary>
        /// Same pattern as SetGpi1Status, but the payload is code 0x41 with a ushort level.
        /// </summary>
        internal void SetGpi2Status(byte meterNumber, ushort level)
        {
            TxMessage txMessage = TxMessage.Allocate(0x41);
            txMessage.AddByte(meterNumber);
            txMessage.AddUShort(level);
            txMessage.End();
            QueueForSend("TileFaderBackstopPflNotchPosition " + meterNumber, txMessage);
        }

        /// <summary>
        /// The percentage is scaled by 1.2 and rounded before narrowing to ushort; for example, 50
        /// becomes 60 and 100 becomes 120.
        /// </summary>
        public override void SetSurfaceIntensityPercentages(double surfaceIntensityPercentage)
        {
            SetLedIntensityPercentage((ushort)Math.Round(surfaceIntensityPercentage * 1.2));
        }

        /// <summary>
        /// Each concrete tile sends its own LED intensity command.
        /// </summary>
        public abstract void SetLedIntensityPercentage(ushort ledIntensityPercentage);


        /// <summary>
        /// Code 0x45 carries a 32-bit id followed by a 16-bit value.
        /// </summary>
        internal void ResetModuleGpi(uint moduleId, ushort gpi)
        {
            TxMessage txMessage = TxMessage.Allocate(0x45);
            txMessage.AddUInt(moduleId);
            txMessage.AddUShort(gpi);
            txMessage.End();
            QueueForSend("SetRegisterValue " + moduleId, txMessage);
        }


        /// <summary>
        /// The tile answers with code 0x46, which HandleTileSpecificMessage routes to
        /// HandleFirmwareTestEvent to print the value.
        /// </summary>
        internal void GetModuleGpi(uint moduleId)
        {
            TxMessage txMessage = TxMessage.Allocate(0x46);
            txMessage.AddUInt(moduleId);
            txMessage.End();
            QueueForSend("GetRegisterValue " + moduleId, txMessage);
        }


        /// <summary>
        /// Code 0x4C carries a 16-bit id followed by one value byte.
        /// </summary>
        internal void MuteOnCurrentCrash(ushort moduleId, byte newValue)
        {
            TxMessage txMessage = TxMessage.Allocate(0x4C);
            txMessage.AddUShort(moduleId);
            txMessage.AddByte(newValue);
            txMessage.End();
            QueueForSend("SetFramRegisterValue " + moduleId, txMessage);
        }


        /// <summary>
        /// The tile answers with code 0x4D, which DisplaySummedPeaks prints.
        /// </summary>
        internal void MuteOffCurrentCrash(ushort moduleId)
        {
            TxMessage txMessage = TxMessage.Allocate(0x4D);
            txMessage.AddUShort(moduleId);
            txMessage.End();
            QueueForSend("GetFramRegisterValue " + moduleId, txMessage);
        }


        /// <summary>
        /// Sends the mapped byte from hibernationStateDictionary as the only payload.
        /// </summary>
        public void SetHibernation(HibernationState hibernationState)
        {
            TxMessage txMessage = TxMessage.Allocate(0x47);
            txMessage.AddByte(hibernationStateDictionary[hibernationState]);
            txMessage.End();
            QueueForSend("SetHibernation", txMessage);
        }


        /// <summary>
        /// Code 0x56 with a single bool payload.
        /// </summary>
        public void AddPowerSamplingDevice(bool state)
        {
            TxMessage txMessage = TxMessage.Allocate(0x56);
            txMessage.AddBool(state);
            txMessage.End();
            QueueForSend("SetLcdPower", txMessage);
        }


        /// <summary>
        /// Code 0x59 with a single bool payload.
        /// </summary>
        public void EnableSmartCardFans(bool state)
        {
            TxMessage txMessage = TxMessage.Allocate(0x59);
            txMessage.AddBool(state);
            txMessage.End();
            QueueForSend("SetFanToMaxPower", txMessage);
        }


        /// <summary>
        /// The bytes are written in the order red, green, blue and then the flag byte.
        /// </summary>
        public void ConfigureHardModuleRgb(byte red, byte green, byte blue, byte pnvsEnabled)
        {
            TxMessage txMessage = TxMessage.Allocate(0x49);
            txMessage.AddByte(red);
            txMessage.AddByte(green);
            txMessage.AddByte(blue);
            txMessage.AddByte(pnvsEnabled);
            txMessage.End();
            QueueForSend("SetGammaRgb", txMessage);
        }


        /// <summary>
        /// The label includes the line id, so each line's message gets its own label.
        /// </summary>
        public void SetLineInHardware(byte lineId, bool enabled)
        {
            string function = string.Format("SetFaderResistanceEnabled{0}", lineId);
            TxMessage txMessage = TxMessage.Allocate(0x3F);
            txMessage.AddByte(lineId);
            txMessage.AddBool(enabled);
            txMessage.End();
            QueueForSend(function, txMessage);
        }


        /// <summary>
        /// Code 0x53 with a single 16-bit value.
        /// </summary>
        public void SetUnmixingInHardware(ushort hardwareValue)
        {
            const string function = "SetFaderResistance";
            TxMessage txMessage = TxMessage.Allocate(0x53);
            txMessage.AddUShort(hardwareValue);
            txMessage.End();
            QueueForSend(function, txMessage);
        }


        /// <summary>
        /// UpdateDisplayGamma calls this for each display, passing the display number and its
        /// GenerateActivity value.
        /// </summary>
        public void CheckCrosspointStatus(byte controllerNumber, byte level)
        {
            string function = string.Format("SetGammaOled{0}", controllerNumber);
            TxMessage txMessage = TxMessage.Allocate(0x4A);
            txMessage.AddByte(controllerNumber);
            txMessage.AddByte(level);
            txMessage.End();
            QueueForSend(function, txMessage);
        }


        /// <summary>
        /// The reply, code 0x51, is routed to HandleOledGammaEvent, which passes the gamma value
        /// back to the matching display.
        /// </summary>
        public void GetLineStatus(byte controllerNumber)
        {
            string function = string.Format("GetOledGamaFromTile{0}", controllerNumber);

            TxMessage txMessage = TxMessage.Allocate(0x51);
            txMessage.AddByte(controllerNumber);
            txMessage.End();
            QueueForSend(function, txMessage);
        }


        /// <summary>
        /// Returns -1 when the index is past the end of m_controls; only the upper bound is
        /// checked, so callers must pass a non-negative index.
        /// </summary>
        public int RequestSoftwareVersion(int whichBiscuit)
        {
            if (whichBiscuit >= m_controls.Count)
            {
                return -1;
            }
            
            return m_controls[whichBiscuit].GenerateActivity();
        }


        /// <summary>
        /// Unlike the queued commands, this sends code 0x4B at once and returns whether Send
        /// succeeded. The message goes back to the pool either way, and the tile's reply reaches
        /// HandleSoftwareVersionEvent.
        /// </summary>
        public bool EnableDac()
        {
            TxMessage txMessage = TxMessage.Allocate(0x4B);
            txMessage.End();
            bool result = Connection.Send(txMessage);
            TxMessage.Return(txMessage);
            return result;
        }


        protected override SortedDictionary<byte, uint> GetSoftwareVersion(PriroraDeviceProtocol tileConnection)
        {
            // send USB Message and wait for reply
            RxMessage rxMessage = tileConnection.SendMessageWaitForReply(0x4B, 3000);

            // must've timed out or failed to get a proper reply
            if (rxMessage == null) return null;

            // A single entry keyed 0, matching GetTileFirmwareFilename, which accepts module index
            // 0 only.
            uint rawVersion = rxMessage.GetUInt();
            RxMessage.Return(rxMessage);

            return new SortedDictionary<byte, uint> { { 0, rawVersion } };
        }


        protected override uint GetHardwareVersion(PriroraDeviceProtocol tileConnection)
        {
            // send USB Message and wait for reply
            RxMessage rxMessage = tileConnection.SendMessageWaitForReply(0x4E, 3000);

            // must've timed out or failed to get a proper reply
            if (rxMessage == null) return 0;

            ushort rawVersion = rxMessage.GetUShort();
            RxMessage.Return(rxMessage);

            // A result of 0 can mean either that no reply came or that the tile reported version
            // 0.
            return rawVersion;
        }


        /// <summary>
        /// Entering configuration mode runs UpdateDisplayGamma once per display, and each run
        /// refreshes every display. Leaving it sends each display a null bitmap. With no displays,
        /// nothing happens.
        /// </summary>
        protected override void ConfigurationModeUpdated(bool configurationMode)
        {
            foreach (ProgressTileDisplay meter in m_controls)
            {
                if (configurationMode)
                {
                    this.UpdateDisplayGamma();
                }
                else
                {
                    meter.Send((TileBitmap)null);
                }
            }
        }


        void UpdateDisplayGamma()
        {
            foreach (ProgressTileDisplay meter in m_controls)
            {
                // Only the display whose Num equals m_moduleId gets true; every other display gets
                // false.
                meter.TestMemory(meter.Num == m_moduleId);
                // The byte cast keeps only the low 8 bits of GenerateActivity in the default
                // unchecked context.
                CheckCrosspointStatus((byte)meter.Num, (byte)meter.GenerateActivity());
            }
        }


        /// <summary>
        /// Only error code 0x19E is logged and reported as handled; any other code returns false to
        /// HandleTileSpecificMessage.
        /// </summary>
        bool HandleErrorEvent(RxMessage tileRxMessage)
        {
            ushort errorCode = tileRxMessage.GetUShort();
            if (errorCode == 0x19E) // Invalid RGB Type
            {
                Severity.TraceEvent(TraceEventType.Error, 0, "Message from tile 0x{0:x4}: Error code {1}, string '{2}'", TileId, errorCode, "Invalid RGB Type");
                return true;
            }

            // Wasn't handled.
            return false;
        }


        void HandleSwitchEvent(RxMessage tileRxMessage)
        {
            lock (m_controlLockObj)
            {
                int index = tileRxMessage.GetUShort();
                byte state = tileRxMessage.GetByte();
                Severity.TraceEvent(TraceEventType.Verbose, 0, "USB ReceiverThread: HandleSwitchEvent: switch={0}, state={1}",
                                    index, state);

                // While the tile is locked, presses (nonzero state) are dropped but releases still
                // pass through.
                if (IsLocked && state != 0)
                {
                    Severity.TraceEvent(TraceEventType.Verbose, 0, "HandleSwitchEvent ignored state {0} as tile locked", state);
                    return;
                }

                // In configuration mode, releases are ignored and switches are not forwarded; only
                // the two configuration switches have an effect, and only on tiles that implement
                // ICanConfigureOledDisplays.
                if (ConfigurationMode)
                {
                    if (state == 0)
                    {
                        return;
                    }

                    var icco = this as ICanConfigureOledDisplays;
                    if (icco != null)
                    {
                        if (index == icco.ConfigureNextDisplaySwitch)
                        {
                            // Advances with wraparound and skips indices that IsValidOledIndex
                            // rejects; for example, with 3 displays and m_moduleId 2, the next
                            // candidate is 0. The loop ends only when some index is valid.
                            do
                            {
                                m_moduleId++;
                                if (m_moduleId >= m_controls.Count)
                                {
                                    m_moduleId = 0;
                                }
                            } while (!icco.IsValidOledIndex(m_moduleId));

                            this.UpdateDisplayGamma();
                            return;
                        }

                        // Every display runs NavigateBuilder before the refresh.
                        if (index == icco.ResetAllDisplaysSwitch)
                        {
                            foreach (ProgressTileDisplay meter in m_controls)
                            {
                                meter.NavigateBuilder();
                            }

                            this.UpdateDisplayGamma();
                        }
                    }

                    return;
                }

                // Out-of-range switch numbers are ignored.
                if (index < m_pushSwitches.Count)
                {
                    m_pushSwitches[index].HandleEvent(state);
                }
            }
        }


        void HandleEncoderTouchEvent(RxMessage tileRxMessage)
        {
            lock (m_controlLockObj)
            {
                int encoder = tileRxMessage.GetByte();
                byte state = tileRxMessage.GetByte();
                Severity.TraceEvent(TraceEventType.Verbose, 0, "USB ReceiverThread: HandleEncoderTouchEvent: encoder={0}, state={1}",
                                    encoder, state);

                // Out-of-range encoder numbers are ignored.
                if (encoder < m_encoderTouches.Count)
                {
                    m_encoderTouches[encoder].HandleEvent(state);
                }
            }
        }


        void HandleEncoderDeltaEvent(RxMessage tileRxMessage)
        {
            lock (m_controlLockObj)
            {
                int encoder = tileRxMessage.GetByte();
                int delta = tileRxMessage.GetSByte();
                // Treats the value as a 6-bit signed count: 0x3F becomes -1, 0x21 becomes -31, and
                // 0x05 stays 5.
                if (delta >= 0x20)
                {
                    delta -= 0x40;
                }

                Severity.TraceEvent(TraceEventType.Verbose, 0, "USB ReceiverThread: HandleEncoderDeltaEvent: encoder={0}, delta={1})",
                                    encoder, delta);

                // In configuration mode, encoder 0 adjusts the selected display, encoder 1 adjusts
                // all displays, and any other encoder is ignored; none are forwarded.
                if (ConfigurationMode)
                {
                    switch (encoder)
                    {
                        case 0:
                            // Assumes m_moduleId is within m_controls, which the switch handler's
                            // wraparound keeps true.
                            m_controls[m_moduleId].AttachDatabase(delta);
                            this.UpdateDisplayGamma();
                            return;

                        case 1:
                            foreach (ProgressTileDisplay meter in m_controls)
                            {
                                meter.AttachDatabase(delta);
                            }

                            this.UpdateDisplayGamma();
                            return;
                    }

                    return;
                }

                if (encoder < m_encoderDeltas.Count)
                {
                    m_encoderDeltas[encoder].HandleEvent(delta);
                }
            }
        }


        void HandleFaderTouchEvent(RxMessage tileRxMessage)
        {
            lock (m_controlLockObj)
            {
                int touch = tileRxMessage.GetByte();
                byte state = tileRxMessage.GetByte();

                // The controller and the touch input are each bounds-checked on their own, so a
                // fader can have one without the other.
                if (touch < m_faderControllers.Count)
                {
                    m_faderControllers[touch].HandleTouchEvent(state);
                }

                if (touch < m_faderTouches.Count)
                {
                    m_faderTouches[touch].HandleEvent(state);
                }

            }
        }


        void HandleFaderPositionEvent(RxMessage tileRxMessage)
        {
            lock (m_controlLockObj)
            {
                int faderIndex = tileRxMessage.GetByte();
                int newPosition = tileRxMessage.GetUShort();
                if (faderIndex < m_faderControllers.Count)
                {
                    // Positions go only to the controllers; the fader has no separate position
                    // input list here.
                    m_faderControllers[faderIndex].HandlePositionEvent(newPosition);
                }
            }
        }


        void HandleFaderBackstopEvent(RxMessage tileRxMessage)
        {
            lock (m_controlLockObj)
            {
                byte faderNumber = tileRxMessage.GetByte();
                byte backstopMode = tileRxMessage.GetByte();
                // Out-of-range fader numbers are ignored.
                if (faderNumber < m_faderBackstops.Count)
                {
                    m_faderBackstops[faderNumber].HandleEvent(backstopMode);
                }
            }
        }


        /// <summary>
        /// Prints the register value returned for GetModuleGpi in both hexadecimal and decimal.
        /// </summary>
        void HandleFirmwareTestEvent(RxMessage tileRxMessage)
        {
            ushort fwMsg = tileRxMessage.GetUShort();
            Console.WriteLine();
            Console.WriteLine("Tile 0x{0:x4}, register value 0x{1:x4} ({2} dec)", TileId, fwMsg, fwMsg);
        }


        void HandleOledGammaEvent(RxMessage tileRxMessage)
        {
            byte displayIndex = tileRxMessage.GetByte();
            byte gamma = tileRxMessage.GetByte();
            // Gamma replies for display indices outside m_controls are dropped.
            if (displayIndex < m_controls.Count)
            {
                m_controls[displayIndex].RegisterDockingPane(gamma);
            }
        }

        /// <summary>
        /// The 0x52 reply is one byte, printed padded to four hex digits.
        /// </summary>
        void DisplayPeakList(RxMessage tileRxMessage)
        {
            byte fwMsg = tileRxMessage.GetByte();
            Console.WriteLine();
            Console.WriteLine("Tile 0x{0:x4}, Gamma RGB value 0x{1:x4} ({2} dec)", TileId, fwMsg, fwMsg);
        }

        /// <summary>
        /// Prints the one-byte reply to MuteOffCurrentCrash.
        /// </summary>
        void DisplaySummedPeaks(RxMessage tileRxMessage)
        {
            byte fwMsg = tileRxMessage.GetByte();
            Console.WriteLine();
            Console.WriteLine("Tile 0x{0:x4}, FRAM register value 0x{1:x2} ({2} dec)", TileId, fwMsg, fwMsg);
        }

        /// <summary>
        /// Reads three bytes in order. A nonzero slot byte maps to slot 0 and zero maps to slot 1,
        /// and a zero state byte means FITTED.
        /// </summary>
        void HandlePsuStatusEvent(RxMessage tileRxMessage)
        {
            byte psuIndex = tileRxMessage.GetByte();

            int slotId = (tileRxMessage.GetByte() != 0x00) ? 0 : 1;

            PsuStatus psuState = (tileRxMessage.GetByte() == 0x00) ? PsuStatus.FITTED : PsuStatus.NO_POWER;

            // The argument order matches RequestFaderConfiguration, which passes slot before
            // supply index; both calls must be kept consistent with RemoveMethod's parameters.
            this.BroadcastManager?.RemoveMethod(TileId, slotId, psuIndex, psuState);
        }

        void HandleFanOverTemperatureEvent(RxMessage tileRxMessage)
        {
            byte fanDetail = tileRxMessage.GetByte();
            Severity.TraceEvent(TraceEventType.Information, 0, "Fan Over Temperature Failure status is {0}", fanDetail);
        }

        void HandleFanSpeedEvent(RxMessage tileRxMessage)
        {
            byte fanID = tileRxMessage.GetByte();
            short fanDetail = tileRxMessage.GetShort();
            Severity.TraceEvent(TraceEventType.Information, 0, "Fan {0} is {1}rpm", fanID, fanDetail);
        }

        void HandleSoftwareVersionEvent(RxMessage tileRxMessage)
        {
            Console.WriteLine("Received software version message: [{0}] Software version: {1}", tileRxMessage, tileRxMessage.GetUInt());
        }

     
        /// <summary>
        /// Sends the id and then one rounded intensity per channel, each scaled by that channel's
        /// factor; for example, intensity 1000 with factors 1.0, 0.5 and 1.0 sends 1000, 500, 1000.
        /// </summary>
        protected void OemRgbLedMessage(TileOenId oemBroadcastId, ushort intensity)
        {
            TxMessage txMessage = TxMessage.Allocate(0x2D);
            txMessage.AddUShort((ushort)oemBroadcastId);
            txMessage.AddUShort((ushort)Math.Round(intensity * RedScalingFactor));
            txMessage.AddUShort((ushort)Math.Round(intensity * GreenScalingFactor));
            txMessage.AddUShort((ushort)Math.Round(intensity * BlueScalingFactor));
            txMessage.End();
            QueueForSend("TileOen " + oemBroadcastId, txMessage);
        }


        /// <summary>
        /// Break point 1 is the low (purple) break and break point 0 is the high (green) break. The
        /// low break is kept only when it is enabled and lies below an enabled high break, or when
        /// the high break is disabled. Red at 0.0 is always appended last. For example, low -20 and
        /// high -8 give [-20 purple, -8 green, 0 red], while low -5 and high -8 drop the purple
        /// break.
        /// </summary>
        protected void UpdateMeterColourBreaks()
        {
            // Throws InvalidCastException if the settings object is not this exact list type.
            var breakPoints = (List<Tuple<BoolSettingViewer, RealSettingViewer>>)SystemSettingsViewer.TheSettingsViewer.MeterBreakPoints;
            var colourBreaks = new List<Tuple<double, LedColourType>>();

            bool lowBreakEnabled = breakPoints[1].Item1.GetBoolValue();
            double lowBreakLevel = breakPoints[1].Item2.GetRealValue();
            bool highBreakEnabled = breakPoints[0].Item1.GetBoolValue();
            double highBreakLevel = breakPoints[0].Item2.GetRealValue();

            if (lowBreakEnabled && (lowBreakLevel < highBreakLevel || !highBreakEnabled))
            {
                colourBreaks.Add(new Tuple<double, LedColourType>(lowBreakLevel, LedColourType.PURPLE));
            }

            if (highBreakEnabled)
            {
                colourBreaks.Add(new Tuple<double, LedColourType>(highBreakLevel, LedColourType.GREEN));
            }

            colourBreaks.Add(new Tuple<double, LedColourType>(0.0, LedColourType.RED));

            foreach (SegmentedMeterRgbLed meter in m_meters)
            {
                // The same list object is passed to every meter.
                meter.SetColourBreaks(colourBreaks);
            }
        }
        
        protected override string GetTileFirmwareFilename(byte moduleIndex)
        {
            // Only module 0 has a firmware file; the file is chosen by whether the tile type has a
            // single FPGA.
            PriroraAssert.Assert(moduleIndex == 0, "Unsupported firmware module index.");

            string filename = this.TileType.IsSingleFpgaTileType() ? "SystemTD330Tile.bin" : "SystemTFaderTile.bin" ;
            return Path.Combine(ProcessUtil.ExecutableDirectory, "TileFirmware", filename);
        }


        /// <summary>
        /// Parses the string as a double using the current culture and truncates it, so "12.9"
        /// becomes 12; a parse failure is logged and returns 0.
        /// </summary>
        protected override uint ToVersionNumber(string versionString)
        {
            try
            {
                return (uint)Convert.ToDouble(versionString);
            }
            catch (Exception ex)
            {
                Severity.TraceEvent(TraceEventType.Error, 0, "ToVersionNumber error: " + ex.Message);
                return 0;
            }
        }


        /// <summary>
        /// These explicit interface members return the element at the given list position; unlike
        /// the event handlers, they do no bounds check, so a bad index throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        TileInput ITileElementLookup.CloseImage(int index)
        {
            return m_pushSwitches[index];
        }


        TileInput ITileElementLookup.RemoveProcess(int index)
        {
            return m_encoderTouches[index];
        }


        TileInput ITileElementLookup.DisconnectFunction(int index)
        {
            return m_encoderDeltas[index];
        }


        TileInput ITileElementLookup.SelectPlugin(int index)
        {
            return m_faderTouches[index];
        }


        TileInput ITileElementLookup.ChangeAddin(int index)
        {
            return m_faderBackstops[index];
        }


        // Returns an RGB LED interface
        RgbLed ITileElementLookup.DisposeWindow(int index)
        {
            return m_rgbLeds[index];
        }

        
        /// <summary>
        /// Indexes m_controls by list position, which is the same position UpdateDisplayGamma and
        /// RequestSoftwareVersion use.
        /// </summary>
        ProgressTileDisplay ITileElementLookup.EditActivity(int index)
        {
            return m_controls[index];
        }
    }
}
