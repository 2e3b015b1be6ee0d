/*
 * Implements a USB control-surface tile that turns incoming tile messages into input events and
 * builds outgoing command messages for LEDs, faders, displays, registers, gamma, power and fans.
 * Received messages pass through HandleTileSpecificMessage. Its handlers take m_controlLockObj
 * before touching the shared switch, encoder, fader and backstop lists, and then hand the event to
 * the matching input object by index. Outgoing commands are built the same way each time: allocate
 * a TxMessage with a code, append the fields in order, call End, then QueueForSend with a label.
 * Configuration mode reroutes switches and encoder deltas to OLED display selection and
 * adjustment, and meter colour breakpoints are rebuilt whenever the settings viewer raises
 * MeterBreakPointsChanged.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

using PRIRORA;
using PRIRORA.DeviceManagement;
using PRIRORA.DeviceManagement.IO;
using PRIRORA.DeviceManagement.IO.Faders;
using PRIRORA.DeviceManagement.IO.Leds;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.RalneRen.Platform;
using PRIRORA.RalneRen.Platform.ConsoleHardwareConfiguration;
using PRIRORA.RalneRen.Platform.PowerStatus;
using PRIRORA.RalneRen.Platform.SettingsViewer;
using PRIRORA.NorsaRo;
using PRIRORA.ValdaRio;
using PRIRORA.TempestSerialProtocol;
using PRIRORA.USBTiles;
using PRIRORA.USBTiles.AssignerControls;
using PRIRORA.USBTiles.Broadcast;
using PRIRORA.UtilsLib;

namespace USBTiles.Broadcast
{
    /// <summary>
    /// Abstract base for the broadcast tile types; concrete tiles supply UncheckActivator and
    /// populate the LED, display and meter lists through the protected helpers below.
    /// </summary>
    internal abstract class VectorScopeRegistryStream : Tile, GroupStreamRegistryStream
    {
        // BroadcastTile specific settings:
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("BroadcastTile", SourceLevels.Warning);

        /// <summary>
        /// Top of the intensity range; SetSurfaceIntensityPercentages maps 100 percent onto this
        /// value by multiplying by 1.2.
        /// </summary>
        private const int MaxIntensityValue = 120;
        private const double DefaultRedScaling = 1.0;
        private const double DefaultGreenScaling = 1.0;
        private const double DefaultBlueScaling = 1.0;

        private const string FirmwareFolder = "TileFirmware";
        private const string FaderTileFirmwareFile = "SystemTFaderTile.bin";
        private const string SingleFpgaTileFirmwareFile = "SystemTD330Tile.bin";

        private const ushort InvalidRgbTypeErrorCode = 414;

        /// <summary>
        /// Maps each HibernationState to the single byte sent in the hibernation command; a state
        /// missing from this table makes SetHibernation throw KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<HibernationState, byte> hibernationStateValues = new Dictionary<HibernationState, byte>()
        {
            { HibernationState.Off, 0xff },
            { HibernationState.On,  0x19 },
            { HibernationState.Pfl, 0x00 }
        };

        /// <summary>
        /// Default colour breakpoints in ascending threshold order, the same shape
        /// IncreaseImageAndSplitFunction builds from settings: error colour, then low-level
        /// warning, then the default colour at 0.0.
        /// </summary>
        protected static readonly List<Tuple<double, LedColourType>> currentAddressAndcurrentWindow = new List<Tuple<double, LedColourType>>()
        {
            new Tuple<double, LedColourType>(-18.0, LedColourType.ErrorColour),
            new Tuple<double, LedColourType>(-10.0, LedColourType.LowLevelWarnColour),
            new Tuple<double, LedColourType>( 0.0,  LedColourType.DefaultColour)
        };

        /// <summary>
        /// Meter layouts: each MeterInfo pairs a name with its segment thresholds; the
        /// single-element arrays below describe one-segment meters.
        /// </summary>
        protected static readonly MeterInfo valuesInitializedAndcurrentWindow = new MeterInfo()
        {
            Name = "AutoMix",
            Segments = new double[] { -15.0, -12.0, -9.0, -6.0, -3.0 }
        };

        protected static readonly MeterInfo syncObjectAndcurrentWindow = new MeterInfo()
        {
            Name = "Signal",
            Segments = new double[]
            {
                -60.0, -50.0, -40.0, -30.0, -20.0, -18.0, -15.0, -12.0, -9.0, -6.0, -3.0, -2.0, -1.0, 0.0
            }
        };

        protected static readonly MeterInfo rootManagerAndcurrentWindow = new MeterInfo() { Name = "AutoMixGate", Segments = new double[1] };
        protected static readonly MeterInfo addressHeaderAndcurrentWindow = new MeterInfo() { Name = "Comp1", Segments = new double[1] };
        protected static readonly MeterInfo activeUserDataAndcurrentWindow = new MeterInfo() { Name = "Gate1", Segments = new double[1] };
        protected static readonly MeterInfo optionsCacheAndcurrentWindow = new MeterInfo() { Name = "Comp2", Segments = new double[1] };
        protected static readonly MeterInfo logEnabledAndcurrentWindow = new MeterInfo() { Name = "Gate2", Segments = new double[1] };

        /// <summary>
        /// Groups the seven static meter layouts, in this fixed order, for the test-mode meter
        /// collection of each tile instance.
        /// </summary>
        protected TestModeMeterCollection nameIDAndcurrentWindow = new TestModeMeterCollection(new MeterInfo[] {
            logEnabledAndcurrentWindow, optionsCacheAndcurrentWindow, activeUserDataAndcurrentWindow,
            addressHeaderAndcurrentWindow, syncObjectAndcurrentWindow, rootManagerAndcurrentWindow, valuesInitializedAndcurrentWindow });

        /// <summary>
        /// OLED display objects indexed by display number; the configuration-mode handlers, the
        /// gamma reply handler and the explicit interface accessor all index into this list.
        /// </summary>
        protected List<ToolboxOptionsRegistryStream> addressDisposedAndcurrentWindow = new List<ToolboxOptionsRegistryStream>();
        protected List<SegmentedMeterRgbLed> variablePositionAndcurrentWindow = new List<SegmentedMeterRgbLed>();
        /// <summary>
        /// Index into addressDisposedAndcurrentWindow of the display currently being adjusted in
        /// configuration mode; it starts at 0 and wraps around as the next-display switch is
        /// pressed.
        /// </summary>
        private int selectedDisplayIndex;

        /// <summary>
        /// When true, Connect skips the power supply query and 0x30 power status messages are
        /// consumed without being processed.
        /// </summary>
        protected bool wrapperAndcurrentWindow;

        public abstract void UncheckActivator(ushort intensity);

        /// <summary>
        /// The subscription to MeterBreakPointsChanged means breakpoints are rebuilt only when that
        /// event fires; nothing in this constructor builds them straight away.
        /// </summary>
        protected VectorScopeRegistryStream(int tileId, TileType tileType, TileManager tileManager, double redScalingFactor = 1.0,
                                            double greenScalingFactor = 1.0, double blueScalingFactor = 1.0)
            : base(tileId, tileType, tileManager, redScalingFactor, greenScalingFactor, blueScalingFactor)
        {
            SystemSettingsViewer.TheSettingsViewer.MeterBreakPointsChanged += OnMeterBreakPointsChanged;
        }

        /// <summary>
        /// Channel tiles include their bay number, for example Tile "Name 3"; if the bay lookup
        /// returns null, string.Format renders it as an empty string, giving Tile "Name ".
        /// </summary>
        public override string FirmwareUpdateName
        {
            get
            {
                if (TileType.IsChannelTileType())
                {
                    // Work out the bay number for a channel broadcast tile:
                    int? bayNumber = ConsoleHardwareConfigStore.GetBayRegularFromTileId(TileId);
                    return string.Format("Tile \"{0} {1}\"", TileType.ToDescription(), bayNumber);
                }

                // There can only be one of the console broadcast tiles:
                return string.Format("Tile \"{0}\"", TileType.ToDescription());
            }
        }

        /// <summary>
        /// Null when the owning device manager is not a BroadcastTileManager, which is why every
        /// caller uses the null-conditional operator.
        /// </summary>
        protected BroadcastTileManager GenerateSelectionAndSplitFunction => DeviceManager as BroadcastTileManager;

        private void OnMeterBreakPointsChanged(object sender, EventArgs e)
        {
            IncreaseImageAndSplitFunction();
        }

        /// <summary>
        /// Re-sends the current state of every LED, display and fader position output and
        /// re-enables every fader motor, all under the control lock so the lists cannot change
        /// while they are walked.
        /// </summary>
        public override void Resend()
        {
            lock (m_controlLockObj)
            {
                foreach (RgbLed l in m_rgbLeds) l.Resend();
                foreach (ToolboxOptionsRegistryStream s in addressDisposedAndcurrentWindow) s.Resend();
                foreach (FaderPositionOutput o in m_faderPositionOutputs) o.Resend();
                foreach (FaderMotorEnable m in m_faderMotorEnables) m.Enable = true;
            }
        }

        /// <summary>
        /// The base class must store the connection first; the power supply query then waits
        /// synchronously, up to 3000 units of the protocol's timeout, for the 0x30 reply before
        /// returning.
        /// </summary>
        public override void Connect(PriroraDeviceProtocol tileConnection)
        {
            // save the tile connection away:
            base.Connect(tileConnection);

            // Query the tile for it's configuration (before we call the GUI thread via the tileconnected event)
            // Note 1: this only occurs once as the tile keeps a reference to the tile connection once its been connected.
            if (!wrapperAndcurrentWindow)
            {
                QueryPowerSupplyStatus(tileConnection);
            }
        }

        /// <summary>
        /// Pushes notch parameters to every fader controller; unlike the event handlers, this loop
        /// does not take the control lock.
        /// </summary>
        internal void OpenPcitureAndSplitFunction()
        {
            foreach (FaderController c in m_faderControllers)
            {
                c.SetFaderNotchParameters();
            }
        }

        /// <summary>
        /// The base class gets the first say; after that, encoder deltas (0x24) and backstop events
        /// (0x34) are always blocked while locked, and fader position (0x21) is blocked unless
        /// fader calibration is running.
        /// </summary>
        protected override bool BlockMessageWhenLocked(byte code)
        {
            if (base.BlockMessageWhenLocked(code)) return true;

            switch (code)
            {
                case 0x24: // Encoder Delta React
                case 0x34: // Fader Backstop React
                    return true;

                case 0x21: // Fader Position React
                    if (!InFaderCalibrationMode) return true;
                    break;
            }

            return false;
        }

        /// <summary>
        /// No error codes are claimed here, so returning false leaves every error code to the
        /// caller.
        /// </summary>
        protected override bool HandleErrorCodeEvent(RxMessage tileRxMessage, ushort errorCode)
        {
            switch (errorCode)
            {
                default:
                    return false;
            }
        }

        /// <summary>
        /// Returning true marks the message as consumed; codes such as 0x2F and 0x31 to 0x36 (other
        /// than 0x34) are consumed with no action, and any code not listed falls through to the
        /// base class.
        /// </summary>
        protected override bool HandleTileSpecificMessage(RxMessage tileRxMessage)
        {
            switch (tileRxMessage.Code)
            {
                case 0x04:  // Error
                    return HandleErrorMessage(tileRxMessage);

                case 0x22:  // Switch React
                    HandleSwitchEvent(tileRxMessage);
                    return true;

                case 0x23:  // Encoder React
                    HandleEncoderTouchEvent(tileRxMessage);
                    return true;

                case 0x24:  // Encoder Delta React
                    HandleEncoderDeltaEvent(tileRxMessage);
                    return true;

                case 0x20:  // Fader Touch React
                    HandleFaderTouchEvent(tileRxMessage);
                    return true;

                case 0x21:  // Fader Position React
                    HandleFaderPositionEvent(tileRxMessage);
                    return true;

                case 0x2F:
                    return true;

                case 0x30:  // Power supply status react
                    if (!wrapperAndcurrentWindow) HandlePowerSupplyStatus(tileRxMessage);
                    return true;

                case 0x31:
                    return true;

                case 0x32:
                    return true;

                case 0x33:
                    return true;

                case 0x34:  // Fader Backstop React
                    HandleBackstopEvent(tileRxMessage);
                    return true;

                case 0x35:
                    return true;

                case 0x36:
                    return true;

                case 0x46:  // Register value react
                    HandleRegisterValue(tileRxMessage);
                    return true;

                case 0x4d:  // FRAM Value React
                    HandleFramRegisterValue(tileRxMessage);
                    return true;

                case 0x51:  // Gamma OLED Value React
                    HandleOledGammaValue(tileRxMessage);
                    return true;

                case 0x52:  // Gamma RGB Value React
                    HandleGammaRgbValue(tileRxMessage);
                    return true;

                case 0x57:  // Fan Over Temperature React
                    HandleFanOverTemperature(tileRxMessage);
                    return true;

                case 0x58:  // Fan Speed React
                    HandleFanSpeed(tileRxMessage);
                    return true;

                case 0x4B:  // Software version react
                    HandleSoftwareVersion(tileRxMessage);
                    return true;

                default:
                    return base.HandleTileSpecificMessage(tileRxMessage);
            }
        }

        /// <summary>
        /// Adds LEDs numbered startIndex up to startIndex + count - 1; for example count 4 and
        /// startIndex 8 creates LEDs 8, 9, 10 and 11.
        /// </summary>
        protected void ConnectAspectAndSplitFunction(int count, int startIndex = 0)
        {
            lock (m_controlLockObj)
            {
                for (int i = startIndex; i < count + startIndex; ++i)
                    m_rgbLeds.Add(new BroadcastRgbLed(this, i));
            }
        }

        /// <summary>
        /// Displays are always numbered from 0, so display numbers match their list positions,
        /// which the index lookups elsewhere rely on.
        /// </summary>
        protected void PublishDomainAndSplitFunction(int count)
        {
            lock (m_controlLockObj)
            {
                for (int i = 0; i < count; ++i)
                    addressDisposedAndcurrentWindow.Add(new ToolboxOptionsRegistryStream(this, i));
            }
        }

        /// <summary>
        /// Sends backstop number then enable flag; the label carries the backstop number, so
        /// commands for different backstops get distinct labels.
        /// </summary>
        internal void EnableControlAndSplitFunction(byte backstopNum, bool enable)
        {
            TxMessage message = TxMessage.Allocate(0x40);
            message.AddByte(backstopNum);
            message.AddBool(enable);
            message.End();
            QueueForSend("TileFaderBackstopPflEnable " + backstopNum, message);
        }

        /// <summary>
        /// Same layout as the enable command, but with a 16-bit notch position after the backstop
        /// number.
        /// </summary>
        internal void DisposeImageAndSplitFunction(byte backstopNum, ushort notchPosition)
        {
            TxMessage message = TxMessage.Allocate(0x41);
            message.AddByte(backstopNum);
            message.AddUShort(notchPosition);
            message.End();
            QueueForSend("TileFaderBackstopPflNotchPosition " + backstopNum, message);
        }

        /// <summary>
        /// Converts a percentage to the 0 to 120 range: 50 percent gives 60 and 100 percent gives
        /// 120, rounded by Math.Round before the narrowing cast.
        /// </summary>
        public override void SetSurfaceIntensityPercentages(double surfaceIntensityPercentage)
        {
            UncheckActivator((ushort)Math.Round(surfaceIntensityPercentage * 1.2));
        }

        /// <summary>
        /// Register writes use a 32-bit register number and a 16-bit value, whereas the FRAM
        /// variants below use a 16-bit register and an 8-bit value.
        /// </summary>
        internal void AddDomainAndSplitFunction(uint register, ushort value)
        {
            TxMessage message = TxMessage.Allocate(0x45);
            message.AddUInt(register);
            message.AddUShort(value);
            message.End();
            QueueForSend("SetRegisterValue " + register, message);
        }

        /// <summary>
        /// The reply arrives as a 0x46 message and is printed to the console by
        /// HandleRegisterValue.
        /// </summary>
        internal void PublishStreamAndSplitFunction(uint register)
        {
            TxMessage message = TxMessage.Allocate(0x46);
            message.AddUInt(register);
            message.End();
            QueueForSend("GetRegisterValue " + register, message);
        }

        internal void ResolveSolutionAndSplitFunction(ushort register, byte value)
        {
            TxMessage message = TxMessage.Allocate(0x4c);
            message.AddUShort(register);
            message.AddByte(value);
            message.End();
            QueueForSend("SetFramRegisterValue " + register, message);
        }

        /// <summary>
        /// The reply arrives as a 0x4d message and is printed by HandleFramRegisterValue.
        /// </summary>
        internal void ReduceBitmapAndSplitFunction(ushort register)
        {
            TxMessage message = TxMessage.Allocate(0x4d);
            message.AddUShort(register);
            message.End();
            QueueForSend("GetFramRegisterValue " + register, message);
        }

        public void SetHibernation(HibernationState hibernationState)
        {
            TxMessage message = TxMessage.Allocate(0x47);
            message.AddByte(hibernationStateValues[hibernationState]);
            message.End();
            QueueForSend("SetHibernation", message);
        }

        /// <summary>
        /// Enable is sent as a bool byte, as the inline note describes.
        /// </summary>
        public void FindControlAndSplitFunction(bool enable)
        {
            TxMessage message = TxMessage.Allocate(0x56);
            message.AddBool(enable);    // 0 = DISABLE, 1 = ENABLE
            message.End();
            QueueForSend("SetLcdPower", message);
        }

        public void NavigateBuilderAndSplitFunction(bool enable)
        {
            TxMessage message = TxMessage.Allocate(0x59);
            message.AddBool(enable);
            message.End();
            QueueForSend("SetFanToMaxPower", message);
        }

        /// <summary>
        /// Sends one gamma table entry as index followed by red, green and blue bytes.
        /// </summary>
        public void PrintConditionAndSplitFunction(byte index, byte red, byte green, byte blue)
        {
            TxMessage message = TxMessage.Allocate(0x49);
            message.AddByte(index);
            message.AddByte(red);
            message.AddByte(green);
            message.AddByte(blue);
            message.End();
            QueueForSend("SetGammaRgb", message);
        }

        public void ListPcitureAndSplitFunction(byte faderNum, bool enabled)
        {
            string description = string.Format("SetFaderResistanceEnabled{0}", faderNum);
            TxMessage message = TxMessage.Allocate(0x3f);
            message.AddByte(faderNum);
            message.AddBool(enabled);
            message.End();
            QueueForSend(description, message);
        }

        public void SearchToolbarAndSplitFunction(ushort resistance)
        {
            string description = "SetFaderResistance";
            TxMessage message = TxMessage.Allocate(0x53);
            message.AddUShort(resistance);
            message.End();
            QueueForSend(description, message);
        }

        /// <summary>
        /// Gamma values are clamped to a byte by the cast at the call site in
        /// UpdateConfigurationDisplays, not here.
        /// </summary>
        public void AllocateToolbarAndSplitFunction(byte displayNum, byte gamma)
        {
            string description = string.Format("SetGammaOled{0}", displayNum);
            TxMessage message = TxMessage.Allocate(0x4a);
            message.AddByte(displayNum);
            message.AddByte(gamma);
            message.End();
            QueueForSend(description, message);
        }

        /// <summary>
        /// Requests the gamma of one OLED; the 0x51 reply is routed by HandleOledGammaValue to the
        /// display with that number.
        /// </summary>
        public void AttachImageAndSplitFunction(byte displayNum)
        {
            string description = $"GetOledGamaFromTile{displayNum}";
            TxMessage message = TxMessage.Allocate(0x51);
            message.AddByte(displayNum);
            message.End();
            QueueForSend(description, message);
        }

        /// <summary>
        /// Returns -1 for a display number at or beyond the end of the list; otherwise it returns
        /// the display's current value.
        /// </summary>
        public int JoinXmlFileAndSplitFunction(int displayNum)
        {
            if (displayNum >= addressDisposedAndcurrentWindow.Count) return -1;
            return addressDisposedAndcurrentWindow[displayNum].GenerateTreeNode();
        }

        /// <summary>
        /// Returns null when no reply arrives; otherwise a single-entry map keyed by module 0. The
        /// value is read before the message is handed back through RxMessage.Return.
        /// </summary>
        protected override SortedDictionary<byte, uint> GetSoftwareVersion(PriroraDeviceProtocol tileConnection)
        {
            RxMessage softwareMessage = tileConnection.SendMessageWaitForReply(0x4b, 3000);
            if (softwareMessage == null) return null;
            var retval = softwareMessage.GetUInt();
            RxMessage.Return(softwareMessage);
            return new SortedDictionary<byte, uint> { { 0, retval } };
        }

        /// <summary>
        /// Sends the same 0x4b request directly on the connection instead of queueing it and
        /// returns the send result; any reply is handled by HandleSoftwareVersion.
        /// </summary>
        public bool ToggleActivityAndSplitFunction()
        {
            TxMessage message = TxMessage.Allocate(0x4b);
            message.End();
            var retval =  Connection.Send(message);
            TxMessage.Return(message);
            return retval;
        }

        /// <summary>
        /// Returns 0 when no reply arrives; the 16-bit version is read before the message is
        /// returned.
        /// </summary>
        protected override uint GetHardwareVersion(PriroraDeviceProtocol tileConnection)
        {
            RxMessage hardwareMessage = tileConnection.SendMessageWaitForReply(0x4e, 3000);
            if (hardwareMessage == null) return 0;
            var retval = hardwareMessage.GetUShort();
            RxMessage.Return(hardwareMessage);
            return retval;
        }

        private void QueryPowerSupplyStatus(PriroraDeviceProtocol tileConnection)
        {
            RxMessage rxMessage = tileConnection.SendMessageWaitForReply(0x50, 3000);
            if (rxMessage == null) return;

            // Example: 0x05 has bit 1 clear, so the rear supply is On; bit 0 set, so the front
            // supply is Off; bit 2 set, so the failover id is 1.
            var fpgaInfoBits = rxMessage.GetByte(); // message contains one byte of info
            RxMessage.Return(rxMessage);

            var psuBehind = (fpgaInfoBits & 0x02) == 0 ? PsuStatus.On : PsuStatus.Off; // check bit #1 value (is clear for psu#1)
            var psuInfront = (fpgaInfoBits & 0x01) == 0 ? PsuStatus.On : PsuStatus.Off; // check bit #0 value (is clear for psu#0)
            var hardwareFailOverId = (fpgaInfoBits & 0x04) == 0 ? 0 : 1; // check bit #2 value

            // Reports both supplies under the same failover id, with 0 as the third argument for
            // the rear supply and 1 for the front supply.
            var dm = GenerateSelectionAndSplitFunction;
            dm?.FormatSolution(TileId, hardwareFailOverId, 0, psuBehind);
            dm?.FormatSolution(TileId, hardwareFailOverId, 1, psuInfront);
        }

        /// <summary>
        /// On entering configuration mode the displays are redrawn for editing; on leaving it each
        /// display is sent null to blank it.
        /// </summary>
        protected override void ConfigurationModeUpdated(bool configurationMode)
        {
            foreach (ToolboxOptionsRegistryStream display in addressDisposedAndcurrentWindow)
            {
                if (configurationMode)
                {
                    UpdateConfigurationDisplays();
                }
                else
                {
                    display.Send(null);     // clear screen
                }
            }
        }

        /// <summary>
        /// Marks only the display at selectedDisplayIndex as selected, then sends each display's
        /// current value to the tile as its OLED gamma.
        /// </summary>
        private void UpdateConfigurationDisplays()
        {
            foreach (ToolboxOptionsRegistryStream display in addressDisposedAndcurrentWindow)
            {
                display.FormatSolution(display.Num == selectedDisplayIndex);
                AllocateToolbarAndSplitFunction((byte)display.Num, (byte)display.GenerateTreeNode());
            }
        }

        #region Parse incoming tile messages:

        /// <summary>
        /// Only error code 414 is handled; it is logged with the tile id, and every other code
        /// returns false so the caller can deal with it.
        /// </summary>
        private bool HandleErrorMessage(RxMessage message)
        {
            var errorCode = message.GetUShort();

            if (errorCode == InvalidRgbTypeErrorCode)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "Message from tile 0x{0:x4}: Error code {1}, string '{2}'",
                    TileId, errorCode, "Invalid RGB Type");
                return true;
            }

            return false;
        }

        /// <summary>
        /// The whole handler runs under the control lock, so configuration edits and push-switch
        /// events never interleave with other input handlers.
        /// </summary>
        private void HandleSwitchEvent(RxMessage message)
        {
            lock (m_controlLockObj)
            {
                int switchNum = message.GetUShort();
                byte state = message.GetByte();

                if (traceSource.Switch.ShouldTrace(TraceEventType.Verbose))
                {
                    traceSource.TraceEvent(TraceEventType.Verbose, 0,
                        string.Format("USB ReceiverThread: HandleSwitchEvent: switch={0}, state={1}",
                        switchNum, state));
                }

                // While locked, releases still get through, so a switch pressed before locking is
                // not left stuck in its pressed state.
                if (IsLocked && state != (byte)SwitchStateChange.Released)
                {
                    traceSource.TraceEvent(TraceEventType.Verbose, 0, "HandleSwitchEvent ignored state {0} as tile locked", state);
                    return;
                }

                if (ConfigurationMode)
                {
                    // Only interested in pressed state switches while configuring:
                    if (state == (byte)SwitchStateChange.Released) return;

                    // Configuration mode switch (if assigner tile):
                    if (this is ICanConfigureOledDisplays cbtile)
                    {
                        if (switchNum == cbtile.ConfigureNextDisplaySwitch)
                        {
                            // Advances to the next valid display, wrapping to 0; for example, with
                            // three displays all valid, index 2 moves to 0.
                            do
                            {
                                selectedDisplayIndex++;
                                if (selectedDisplayIndex >= addressDisposedAndcurrentWindow.Count) selectedDisplayIndex = 0;
                            }
                            while (!cbtile.IsValidOledIndex(selectedDisplayIndex));
                            UpdateConfigurationDisplays();
                        }
                        else if (switchNum == cbtile.ResetAllDisplaysSwitch)
                        {
                            foreach (ToolboxOptionsRegistryStream display in addressDisposedAndcurrentWindow) display.DeployForm();
                            UpdateConfigurationDisplays();
                        }
                    }

                    // In configuration mode no switch reaches the push-switch objects, whatever
                    // switch was pressed.
                    return;
                }

                // Switch numbers beyond the push-switch list are dropped without any error.
                if (switchNum < m_pushSwitches.Count) m_pushSwitches[switchNum].HandleEvent(state);
            }
        }

        private void HandleEncoderTouchEvent(RxMessage message)
        {
            lock (m_controlLockObj)
            {
                int encNum = message.GetByte();
                byte state = message.GetByte();

                if (traceSource.Switch.ShouldTrace(TraceEventType.Verbose))
                {
                    traceSource.TraceEvent(TraceEventType.Verbose, 0,
                        string.Format("USB ReceiverThread: HandleEncoderTouchEvent: encoder={0}, state={1}",
                        encNum, state));
                }

                // low byte is an encoder number, high byte is the touch state (0/1/2)
                if (encNum < m_encoderTouches.Count) m_encoderTouches[encNum].HandleEvent(state);
            }
        }

        private void HandleEncoderDeltaEvent(RxMessage message)
        {
            lock (m_controlLockObj)
            {
                int encNum = message.GetByte();
                // The value is folded into a 6-bit signed range: values 32 and above have 64
                // subtracted, so 60 becomes -4 and 5 stays 5.
                int delta = message.GetSByte();

                // high bit is a sign bit:
                if (delta >= 32)
                    delta -= 64;

                if (traceSource.Switch.ShouldTrace(TraceEventType.Verbose))
                {
                    traceSource.TraceEvent(TraceEventType.Verbose, 0,
                        string.Format("USB ReceiverThread: HandleEncoderDeltaEvent: encoder={0}, delta={1})",
                        encNum, delta));
                }

                // In configuration mode encoder 0 adjusts only the selected display and encoder 1
                // adjusts every display; other encoders are ignored, and none of them reach the
                // encoder delta objects.
                if (ConfigurationMode)
                {
                    switch (encNum)
                    {
                        case 0:
                            addressDisposedAndcurrentWindow[selectedDisplayIndex].ExtractDialog(delta);
                            UpdateConfigurationDisplays();
                            break;
                        case 1:
                            foreach (ToolboxOptionsRegistryStream display in addressDisposedAndcurrentWindow) display.ExtractDialog(delta);
                            UpdateConfigurationDisplays();
                            break;
                    }
                }
                else if (encNum < m_encoderDeltas.Count)
                {
                    m_encoderDeltas[encNum].HandleEvent(delta);
                }
            }
        }

        /// <summary>
        /// One touch message feeds both the fader controller and the fader touch input, each with
        /// its own bounds check.
        /// </summary>
        private void HandleFaderTouchEvent(RxMessage message)
        {
            lock (m_controlLockObj)
            {
                byte faderNum = message.GetByte();
                byte state = message.GetByte();

                // low byte is a fader number, high byte is the touch state (0/1/2)
                if (faderNum < m_faderControllers.Count) m_faderControllers[faderNum].HandleTouchEvent(state);
                if (faderNum < m_faderTouches.Count) m_faderTouches[faderNum].HandleEvent(state);
            }
        }

        /// <summary>
        /// Position is a 16-bit value; out-of-range fader numbers are dropped.
        /// </summary>
        private void HandleFaderPositionEvent(RxMessage message)
        {
            lock (m_controlLockObj)
            {
                int faderNum = message.GetByte();
                int faderPos = message.GetUShort();

                if (faderNum < m_faderControllers.Count) m_faderControllers[faderNum].HandlePositionEvent(faderPos);
            }
        }

        /// <summary>
        /// Backstop numbers beyond the backstop list are ignored.
        /// </summary>
        private void HandleBackstopEvent(RxMessage message)
        {
            lock (m_controlLockObj)
            {
                byte backstopNum = message.GetByte();
                byte state = message.GetByte();

                if (backstopNum < m_faderBackstops.Count) m_faderBackstops[backstopNum].HandleEvent(state);
            }
        }

        /// <summary>
        /// Register replies are only written to the console, printed in both hex and decimal.
        /// </summary>
        private void HandleRegisterValue(RxMessage message)
        {
            var value = message.GetUShort();
            Console.WriteLine();
            Console.WriteLine(string.Format("Tile 0x{0:x4}, register value 0x{1:x4} ({2} dec)", TileId, value, value));
        }

        /// <summary>
        /// Stores a gamma reply on the display with that number; replies for unknown display
        /// numbers are dropped.
        /// </summary>
        private void HandleOledGammaValue(RxMessage message)
        {
            byte valueNumber = message.GetByte();
            byte value = message.GetByte();
            if (valueNumber < addressDisposedAndcurrentWindow.Count) addressDisposedAndcurrentWindow[valueNumber].HideVector(value);
        }

        /// <summary>
        /// Prints the byte in a four-digit hex field, so for example 0x2A is shown as 0x002a.
        /// </summary>
        private void HandleGammaRgbValue(RxMessage message)
        {
            byte value = message.GetByte();
            Console.WriteLine();
            Console.WriteLine(string.Format("Tile 0x{0:x4}, Gamma RGB value 0x{1:x4} ({2} dec)", TileId, value, value));
        }

        private void HandleFramRegisterValue(RxMessage message)
        {
            byte value = message.GetByte();
            Console.WriteLine();
            Console.WriteLine(string.Format("Tile 0x{0:x4}, FRAM register value 0x{1:x2} ({2} dec)", TileId, value, value));
        }

        /// <summary>
        /// Reads three bytes in order: the value passed through as the third argument, a failover
        /// flag where 0 maps to id 1, and a state byte where 0 means On.
        /// </summary>
        private void HandlePowerSupplyStatus(RxMessage message)
        {
            byte value = message.GetByte();
            var fanFailoverId = message.GetByte() == 0 ? 1 : 0;
            var psuState = message.GetByte() == 0 ? PsuStatus.On : PsuStatus.Off;
            GenerateSelectionAndSplitFunction?.FormatSolution(TileId, fanFailoverId, value, psuState);
        }

        /// <summary>
        /// Over-temperature and fan speed replies are only traced at Information level, so they are
        /// hidden at the source's default Warning level.
        /// </summary>
        private void HandleFanOverTemperature(RxMessage message)
        {
            byte state = message.GetByte();
            traceSource.TraceEvent(TraceEventType.Information, 0, "Fan Over Temperature Failure status is {0}", state);
        }

        private void HandleFanSpeed(RxMessage message)
        {
            byte fanNumber = message.GetByte();
            short fanSpeed = message.GetShort();
            traceSource.TraceEvent(TraceEventType.Information, 0, "Fan {0} is {1}rpm", fanNumber, fanSpeed);
        }

        /// <summary>
        /// The message is formatted into the string before GetUInt is called, so the text describes
        /// the message before the version is read.
        /// </summary>
        private void HandleSoftwareVersion(RxMessage message)
        {
            Console.WriteLine($"Received software version message: [{message}] Software version: {message.GetUInt()}");
        }

        #endregion

        /// <summary>
        /// Each channel is scaled and rounded separately; with value 100 and a green factor of 0.8,
        /// green is sent as 80. Math.Round uses banker's rounding, so 2.5 becomes 2.
        /// </summary>
        protected void CleanAssemblyAndSplitFunction(TileOenId oenId, ushort value)
        {
            TxMessage message = TxMessage.Allocate(0x2D);
            message.AddUShort((ushort)oenId);  // 16 bit controlId
            message.AddUShort((ushort)Math.Round(value * RedScalingFactor));   // 16 bit value (red)
            message.AddUShort((ushort)Math.Round(value * GreenScalingFactor)); // 16 bit value (green)
            message.AddUShort((ushort)Math.Round(value * BlueScalingFactor));  // 16 bit value (blue)
            message.End();
            QueueForSend("TileOen " + oenId, message);
        }

        #region FcaderTile_Custom Controls:

        // Make a new list of LedColour breakpoints & colours
        // for the segmented meters based on database settings.
        protected void IncreaseImageAndSplitFunction()
        {
            // Index 0 of the settings holds the alarm show flag and level, and index 1 holds the
            // distortion show flag and level.
            var currentSettings = SystemSettingsViewer.TheSettingsViewer.MeterBreakPoints;
            var list = new List<Tuple<double, LedColourType>>();

            var showDistortion = currentSettings[1].Item1.GetBoolValue();
            var distortion = currentSettings[1].Item2.GetRealValue();
            var showAlarm = currentSettings[0].Item1.GetBoolValue();
            var alarm = currentSettings[0].Item2.GetRealValue();

            // Distortion is added only if it lies below the alarm or the alarm is hidden, which
            // keeps the thresholds ascending. With distortion -18 and alarm -10 the list is -18
            // error, -10 warning, 0 default; with distortion -3 and alarm -10 the distortion entry
            // is left out.
            if (showDistortion)
                if (distortion < alarm || !showAlarm)
                    list.Add(new Tuple<double, LedColourType>(distortion, LedColourType.ErrorColour));

            if (showAlarm)
                list.Add(new Tuple<double, LedColourType>(alarm, LedColourType.LowLevelWarnColour));

            // The 0.0 default entry is always last, so the list has at least one breakpoint even
            // when both settings are hidden.
            list.Add(new Tuple<double, LedColourType>(0.0, LedColourType.DefaultColour));

            // Apply the breakpoints to the segmented meters.
            foreach (var rgbi in variablePositionAndcurrentWindow)
                rgbi.SetColourBreaks(list);
        }
        #endregion

        #region ICaderTile Private functions

        // Return the full path to the correct firmware file:
        protected override string GetTileFirmwareFilename(byte moduleIndex)
        {
            // Only module 0 exists for these tiles; both firmware files are resolved under the
            // firmware folder next to the executable.
            PriroraAssert.Assert(moduleIndex == 0, "Unsupported firmware module index.");

            string filename = TileType.IsSingleFpgaTileType() ? SingleFpgaTileFirmwareFile : FaderTileFirmwareFile;
            return Path.Combine(ProcessUtil.ExecutableDirectory, FirmwareFolder, filename);
        }

        // Conversion to a real number (ignoring exceptions...)
        protected override uint ToVersionNumber(string versionString)
        {
            try
            {
                // Parses with the current culture and truncates through the cast, so "12.7" gives
                // 12; any parse failure is traced and yields 0.
                return (uint)Convert.ToDouble(versionString);
            }
            catch (Exception x)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "ToVersionNumber error: " + x.Message);
                return 0;
            }
        }
        #endregion

        #region IDeviceIO implementation:

        /// <summary>
        /// Each accessor below returns the list element at index directly, so an out-of-range index
        /// throws ArgumentOutOfRangeException from the list.
        /// </summary>
        TileInput GroupStreamRegistryStream.SplitAddin(int index)
        {
            return m_pushSwitches[index];
        }

        TileInput GroupStreamRegistryStream.ToggleStub(int index)
        {
            return m_encoderTouches[index];
        }

        TileInput GroupStreamRegistryStream.RegisterImage(int index)
        {
            return m_encoderDeltas[index];
        }

        TileInput GroupStreamRegistryStream.TestDevice(int index)
        {
            return m_faderTouches[index];
        }

        TileInput GroupStreamRegistryStream.CheckIcon(int index)
        {
            return m_faderBackstops[index];
        }

        /// <summary>
        /// LED indices follow the numbering set up by ConnectAspectAndSplitFunction, so a non-zero
        /// start index still maps to list position, not LED number.
        /// </summary>
        RgbLed GroupStreamRegistryStream.JoinLine(int index)
        {
            return m_rgbLeds[index];
        }

        /// <summary>
        /// Display indices equal display numbers because PublishDomainAndSplitFunction numbers them
        /// from 0.
        /// </summary>
        ToolboxOptionsRegistryStream GroupStreamRegistryStream.OrderReference(int index)
        {
            return addressDisposedAndcurrentWindow[index];
        }
        #endregion
    }
}
