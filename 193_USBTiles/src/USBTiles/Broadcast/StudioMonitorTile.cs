/*
 * Maps the buttons, encoders, fader, LEDs and OLED displays of the tile with type id 104 onto
 * assigner controls and test-mode functions. The constructor first calls the base-class setup
 * methods with the element counts. It then builds every assigner control, registers the test
 * functions, and hands the shared-display object this tile before sending a default screen
 * intensity of 100. Four private enums (StudioElement, UserKeyElement, MonitorElement,
 * StripElement) name the panel sections. Overloaded GetSwitch, GetLed, GetEncoderDelta,
 * GetEncoderTouch and GetDisplay methods turn each enum value into a fixed index into the
 * inherited arrays m_pushSwitches, m_rgbLeds, m_encoderDeltas, m_encoderTouches and
 * addressDisposedAndcurrentWindow. Brightness arrives through UncheckActivator for LEDs and bitmap
 * displays, and through SetScreenIntensity, which queues a serial message.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace USBTiles.Broadcast
{
    /// <summary>
    /// Besides the base stream class, the tile implements OLED display configuration (the two
    /// switch numbers and IsValidOledIndex near the end), hibernation, and screen intensity (the
    /// Min, Max and Default properties and SetScreenIntensity).
    /// </summary>
    internal class StudioMonitorTile: VectorScopeRegistryStream, PRIRORA.USBTiles.AssignerControls.ICanConfigureOledDisplays, PRIRORA.RalneRen.Hibernation.IHibernates, PRIRORA.DeviceManagement.IO.Screen.ITileSetsScreenIntensity
    {
        /// <summary>
        /// Created in the constructor with the literals 32, 0, -1 and 8, the same values as
        /// SharedDisplayCount, SharedDisplayFirst, SharedDisplayNone and SharedDisplayOledOffset.
        /// It is given this tile through ResolveDevice and then RegisterAddin, and IsValidOledIndex
        /// queries it with the OLED index minus 8.
        /// </summary>
        private readonly ContextTableRegistryStream m_sharedDisplays;

        public const int TileTypeId = 104;
        public const int UsbProductId = 34920;

        /// <summary>
        /// These ids are driven at the full intensity passed to UncheckActivator, unlike
        /// FlagOenIds.
        /// </summary>
        protected static readonly PRIRORA.USBTiles.Broadcast.TileOenId[] FullIntensityOenIds = new PRIRORA.USBTiles.Broadcast.TileOenId[] { PRIRORA.USBTiles.Broadcast.TileOenId.Switch, PRIRORA.USBTiles.Broadcast.TileOenId.LightBarMain };
        /// <summary>
        /// These ids get a quarter of the requested intensity in UncheckActivator, rounded to a
        /// whole ushort.
        /// </summary>
        protected static readonly PRIRORA.USBTiles.Broadcast.TileOenId[] FlagOenIds = new PRIRORA.USBTiles.Broadcast.TileOenId[] { PRIRORA.USBTiles.Broadcast.TileOenId.Flag };
        /// <summary>
        /// Matches the literal 1 passed to FreeOutlineAndSplitFunction in the constructor.
        /// </summary>
        private const int NumFlags = 1;

        /// <summary>
        /// Matches the four call switches looped over in CreateAssignerControls and
        /// CreateTestFunctions, addressed as indices 0 to 3.
        /// </summary>
        private const int NumCallSwitches = 4;


        /// <summary>
        /// User keys are numbered 1 to 8, not from 0, in both the control loops and the index
        /// lookups.
        /// </summary>
        private const int NumUserKeys = 8;
        /// <summary>
        /// Matches the literal 96 passed to ConnectAspectAndSplitFunction. The highest LED index
        /// used by the lookups is 95 (FaderSecondLed), so every mapped LED falls inside this count.
        /// </summary>
        private const int NumLeds = 96;
        /// <summary>
        /// Matches AddSwitches(47). The lookups in this class use push switch indices 0 to 30 only.
        /// </summary>
        private const int NumSwitches = 47;
        /// <summary>
        /// Matches the literal 12 passed to PublishDomainAndSplitFunction.
        /// </summary>
        private const int NumMisc = 12;
        /// <summary>
        /// Matches AddEncoders(3). Encoders 0 and 1 are the monitor Misc and Main encoders, and
        /// encoder 2 is the studio encoder.
        /// </summary>
        private const int NumEncoders = 3;
        /// <summary>
        /// These four values are repeated as literals in the OptionsTreeRegistryStream constructor
        /// call. The offset 8 is also the value IsValidOledIndex subtracts before asking the shared
        /// displays.
        /// </summary>
        private const int SharedDisplayCount = 32;
        private const int SharedDisplayFirst = 0;
        private const int SharedDisplayNone = -1;
        private const int SharedDisplayOledOffset = 8;
        /// <summary>
        /// Same factor as the literal 0.25f used for the flag in UncheckActivator.
        /// </summary>
        private const float FlagIntensityScale = 0.25f;

        /// <summary>
        /// The base receives a tile type that BroadcastTileManager derives from tileId, plus three
        /// scale values of 1.0. The count setup calls come before CreateAssignerControls, which
        /// indexes the inherited switch, LED, encoder, fader and display arrays. Shared-display
        /// wiring and the intensity message come last, after every control exists.
        /// </summary>
        public StudioMonitorTile(int tileId, PRIRORA.USBTiles.TileManager tileManager):
            base(tileId, PRIRORA.USBTiles.Broadcast.BroadcastTileManager.TileIdToTileType(tileId), tileManager, 1.0, 1.0, 1.0)
        {
            // The shared displays are created first but are only wired to this tile in the last
            // steps of the constructor.
            m_sharedDisplays = new OptionsTreeRegistryStream(32, 0, -1, 8);

            // 96 is the LED count (NumLeds). The second argument is 0.
            this.ConnectAspectAndSplitFunction(96, 0);
            this.PublishDomainAndSplitFunction(12);
            // 47 push switches (NumSwitches), addressed by index through the GetSwitch overloads.
            this.AddSwitches(47);

            // Three encoders (NumEncoders), whose deltas and touches are read by index 0, 1 and 2.
            this.AddEncoders(3);

            this.FreeOutlineAndSplitFunction(1);

            // Builds every assigner control before the test functions are registered.
            CreateAssignerControls();

            // Registers the test functions with the TestMode singleton, not with this tile.
            CreateTestFunctions();

            IncreaseImageAndSplitFunction();

            // ResolveDevice receives this tile and runs before RegisterAddin. Both run only once
            // all controls have been created.
            m_sharedDisplays.ResolveDevice(this);
            m_sharedDisplays.RegisterAddin();

            // Sends the default of 100 through the same serial message path used for later
            // changes.
            this.SetScreenIntensity(DefaultScreenIntensity);
        }


        /// <summary>
        /// Spreads one intensity over several outputs. Each full-intensity id gets the value
        /// unchanged, each flag id gets a quarter of it, and the bitmap displays get the unscaled
        /// value. Example: intensity 200 sets Switch and LightBarMain to 200, Flag to 50, and the
        /// bitmap displays to 200.
        /// </summary>
        public override void UncheckActivator(ushort intensity)
        {
            foreach (PRIRORA.USBTiles.Broadcast.TileOenId id in FullIntensityOenIds)
                CleanAssemblyAndSplitFunction(id, intensity);
            foreach (PRIRORA.USBTiles.Broadcast.TileOenId id in FlagOenIds)
                this.CleanAssemblyAndSplitFunction(id, (ushort) System.Math.Round(intensity * 0.25f));

            // The bitmap displays take the unscaled intensity, not the quarter value used for the
            // flag.
            this.SetBitmapDisplayGlobalIntensity(intensity);
        }

        /// <summary>
        /// Advertised screen intensity range of 0 to 255 (0xff) for the screen-intensity interface.
        /// </summary>
        public ushort MinScreenIntensity => 0;
        public ushort MaxScreenIntensity => 0xff;

        
        /// <summary>
        /// Builds a serial message with code 79 whose only payload is the intensity as a ushort. It
        /// closes the message with End and queues it under the name "TinyScreenIntensity" with a
        /// false flag. The value is sent as given.
        /// </summary>
        public void SetScreenIntensity(ushort intensity)
        {
            const byte messageCode = 79;

            var msg = PRIRORA.TempestSerialProtocol.TxMessage.Allocate(messageCode);
            msg.AddUShort(intensity);
            msg.End();

            // End must run before queuing so that the message is complete when it is handed to
            // QueueForSend.
            QueueForSend("TinyScreenIntensity", msg, false);
        }



        /// <summary>
        /// Used once by the constructor, so a newly built tile sends intensity 100.
        /// </summary>
        public ushort DefaultScreenIntensity => 100;


        /// <summary>
        /// Builds controls section by section: Studio, Monitor, UserCKeys (user keys) and Focus.
        /// Every name starts with TileType. Repeated names such as ".Studio.Call.Switch" and
        /// ".UserCKeys.Switch" differ only by the index argument after the 0. Each switch or LED
        /// comes from the section's lookup methods, so changing a hardware position means editing
        /// the matching Get...Index method, not this method.
        /// </summary>
        private void CreateAssignerControls()
        {
            // The studio encoder's label display, built on OLED 2. It is not added as a control
            // here but is passed below as the legend of the studio encoder position control.
            var encoder = new PRIRORA.USBTiles.Broadcast.EncoderLabelTileBitmapDisplayControl(this, TileType + ".Studio.Display", PRIRORA.NetworkTypes.AssignerRegularity.All,
                                                                                          0, 0, GetDisplay(StudioElement.Display), false, true);

            // Cut uses push switch 9 and LED 46.
            this.AddPressModesAssignerControlCreator(new PRIRORA.DeviceManagement.AssignerControls.PressModesAssignerControlCreator(this, TileType + ".Studio.Cut.Switch", PRIRORA.NetworkTypes.AssignerRegularity.All,
                                                                                                                                        0, 0, GetSwitch(StudioElement.Cut), GetLed(StudioElement.Cut)));
            // Talk uses push switch 10 and LED 45.
            this.AddPressModesAssignerControlCreator(new PRIRORA.DeviceManagement.AssignerControls.PressModesAssignerControlCreator(this, TileType + ".Studio.Talk.Switch", PRIRORA.NetworkTypes.AssignerRegularity.All,
                                                                                                                                         0, 0, GetSwitch(StudioElement.Talk), GetLed(StudioElement.Talk)));

            // Studio encoder position reads encoder delta 2, lights LED 47, and shows on the label
            // display built above.
            var encoderPosition = new PRIRORA.DeviceManagement.AssignerControls.EncoderPositionAssignerControl(TileType + ".Studio.Encoder.Position", PRIRORA.NetworkTypes.AssignerRegularity.All,
                                                                                                            0, 0, GetEncoderDelta(StudioElement.Encoder), GetLed(StudioElement.Encoder), encoder, false);
            AddControl(encoderPosition);
            
            // The encoder push switch (push switch 8) has no LED. Its extra parallel handler is a
            // FineAdjustSwitchHandler built on encoderPosition, so encoderPosition has to exist
            // before this step.
            var switchControl = new PRIRORA.DeviceManagement.AssignerControls.PressModesAssignerControlCreator(this, TileType + ".Studio.Encoder.Switch", PRIRORA.NetworkTypes.AssignerRegularity.All,
                                                                                                           0, 0, GetSwitch(StudioElement.Encoder));
            AddPressModesAssignerControlCreator(switchControl);
            switchControl.SetExtraParallelInputHandler(new PRIRORA.DeviceManagement.AssignerControls.FineAdjustSwitchHandler(encoderPosition));


            // Touch input comes from encoder touch 2 and is linked to the same position control.
            AddControl(new PRIRORA.DeviceManagement.AssignerControls.EncoderTouchAssignerControl(TileType + ".Studio.Encoder.Touch", PRIRORA.NetworkTypes.AssignerRegularity.All,
                                                                                             0, 0, GetEncoderTouch(StudioElement.Encoder), encoderPosition));

            // Call index 0 to 3 maps to push switches 11 to 14 and to LEDs 44 down to 41, so
            // switch numbers rise while LED numbers fall.
            for (int index = 0; index < 4; index++)
                AddPressModesAssignerControlCreator(new PRIRORA.DeviceManagement.AssignerControls.PressModesAssignerControlCreator(this, TileType + ".Studio.Call.Switch", PRIRORA.NetworkTypes.AssignerRegularity.All,
                                                                                                                                0, index, GetSwitch(StudioElement.Call, index), GetLed(StudioElement.Call, index)));


            // The monitor switches and LEDs pair as follows: Pfl 19/52, Ex1 20/51, St 18/53, M
            // 21/50, Alt 22/49, Ex2 23/48, Dim 16/55 and Cut 17/54.
            AddPressModesAssignerControlCreator(new PRIRORA.DeviceManagement.AssignerControls.PressModesAssignerControlCreator(this, TileType + ".Monitor.Pfl.Switch", PRIRORA.NetworkTypes.AssignerRegularity.All,
                                                                                                                            0, 0, GetSwitch(MonitorElement.Pfl), GetLed(MonitorElement.Pfl)));
            AddPressModesAssignerControlCreator(new PRIRORA.DeviceManagement.AssignerControls.PressModesAssignerControlCreator(this, TileType + ".Monitor.Ex1.Switch", PRIRORA.NetworkTypes.AssignerRegularity.All,
                                                                                                                            0, 0, GetSwitch(MonitorElement.Ex1), GetLed(MonitorElement.Ex1)));
            AddPressModesAssignerControlCreator(new PRIRORA.DeviceManagement.AssignerControls.PressModesAssignerControlCreator(this, TileType + ".Monitor.St.Switch", PRIRORA.NetworkTypes.AssignerRegularity.All,
                                                                                                                            0, 0, GetSwitch(MonitorElement.St), GetLed(MonitorElement.St)));
            AddPressModesAssignerControlCreator(new PRIRORA.DeviceManagement.AssignerControls.PressModesAssignerControlCreator(this, TileType + ".Monitor.M.Switch", PRIRORA.NetworkTypes.AssignerRegularity.All,
                                                                                                                            0, 0, GetSwitch(MonitorElement.M), GetLed(MonitorElement.M)));
            AddPressModesAssignerControlCreator(new PRIRORA.DeviceManagement.AssignerControls.PressModesAssignerControlCreator(this, TileType + ".Monitor.Alt.Switch", PRIRORA.NetworkTypes.AssignerRegularity.All,
                                                                                                                            0, 0, GetSwitch(MonitorElement.Alt), GetLed(MonitorElement.Alt)));
            AddPressModesAssignerControlCreator(new PRIRORA.DeviceManagement.AssignerControls.PressModesAssignerControlCreator(this, TileType + ".Monitor.Ex2.Switch", PRIRORA.NetworkTypes.AssignerRegularity.All,
                                                                                                                            0, 0, GetSwitch(MonitorElement.Ex2), GetLed(MonitorElement.Ex2)));
            AddPressModesAssignerControlCreator(new PRIRORA.DeviceManagement.AssignerControls.PressModesAssignerControlCreator(this, TileType + ".Monitor.Dim.Switch", PRIRORA.NetworkTypes.AssignerRegularity.All,
                                                                                                                            0, 0, GetSwitch(MonitorElement.Dim), GetLed(MonitorElement.Dim)));
            AddPressModesAssignerControlCreator(new PRIRORA.DeviceManagement.AssignerControls.PressModesAssignerControlCreator(this, TileType + ".Monitor.Cut.Switch", PRIRORA.NetworkTypes.AssignerRegularity.All,
                                                                                                                            0, 0, GetSwitch(MonitorElement.Cut), GetLed(MonitorElement.Cut)));

            // The monitor display sits on OLED 1. It is not added as a control, but its MiscLegend
            // and MainLegend become the legends of the two monitor encoders.
            var bitmapDisplay = new PRIRORA.USBTiles.Broadcast.BroadcastSharedMonitorOledBitmapDisplayControl(TileType + ".Monitor.Display", PRIRORA.NetworkTypes.AssignerRegularity.All,
                                                                                                    0, 0, GetDisplay(MonitorElement.Display));

            // AddEncoder builds the position, switch and touch trio. The Misc encoder reads
            // encoder 0 with push switch 29 and LED 58. Push switch 29 is also the number
            // ConfigureNextDisplaySwitch returns.
            AddEncoder(TileType + ".Monitor.Misc.Encoder", MonitorElement.MiscEncoder, PRIRORA.NetworkTypes.AssignerRegularity.All, 0, bitmapDisplay.MiscLegend);
            // The Main encoder reads encoder 1 with push switch 30 and LED 57. Push switch 30 is
            // also the number ResetAllDisplaysSwitch returns.
            AddEncoder(TileType + ".Monitor.Main.Encoder", MonitorElement.MainEncoder, PRIRORA.NetworkTypes.AssignerRegularity.All, 0, bitmapDisplay.MainLegend);


            // The upper and lower user-key displays sit on OLEDs 3 and 4.
            AddControl(new PRIRORA.USBTiles.QuadUserSoftkeyDisplayControl(this, TileType + ".UserCKeys.UpperDisplay", PRIRORA.NetworkTypes.AssignerRegularity.All, 0, 0, GetDisplay(UserKeyElement.UpperDisplay)));
            AddControl(new PRIRORA.USBTiles.QuadUserSoftkeyDisplayControl(this, TileType + ".UserCKeys.LowerDisplay", PRIRORA.NetworkTypes.AssignerRegularity.All, 0, 0, GetDisplay(UserKeyElement.LowerDisplay)));
            // The loop runs from 1 to match the 1-based user-key lookups. Key n uses push switch
            // n-1 and LED 40-n, so key 1 gets switch 0 and LED 39, and key 8 gets switch 7 and LED
            // 32.
            for (int index = 1; index <= 8; index++)
                AddPressModesAssignerControlCreator(new PRIRORA.DeviceManagement.AssignerControls.PressModesAssignerControlCreator(this, TileType + ".UserCKeys.Switch", PRIRORA.NetworkTypes.AssignerRegularity.All,
                                                                                                                                0, index, GetSwitch(UserKeyElement.Switch, index), GetLed(UserKeyElement.Switch, index)));

            // The focus strip display sits on OLED 0. It is not added directly; it is only passed
            // to the fader position control as its legend or value display.
            var focusDisplay = new ActivityTableRegistryStream(this, TileType + ".Focus.Display", PRIRORA.NetworkTypes.AssignerRegularity.All,
                                                               0, 0, GetDisplay(StripElement.Display));

            // Afl uses push switch 26 and LED 61. This and the other focus switches without a mode
            // argument use the creator's default modes.
            AddPressModesAssignerControlCreator(new PRIRORA.DeviceManagement.AssignerControls.PressModesAssignerControlCreator(this, TileType + ".Focus.Afl.Switch", PRIRORA.NetworkTypes.AssignerRegularity.All,
                                                                                                                           0, 0, GetSwitch(StripElement.Afl), GetLed(StripElement.Afl)));
            // Q (push switch 27, LED 60) is created in Momentary mode.
            AddPressModesAssignerControlCreator(new PRIRORA.DeviceManagement.AssignerControls.PressModesAssignerControlCreator(this, TileType + ".Focus.Q.Switch", PRIRORA.NetworkTypes.AssignerRegularity.All,
                                                                                                                           0, 0, GetSwitch(StripElement.Q), GetLed(StripElement.Q),
                                                                                                                           PRIRORA.DeviceManagement.AssignerControls.PressModesAssignerControlCreator.Modes.Momentary));
            // Lock uses push switch 24 and LED 63.
            AddPressModesAssignerControlCreator(new PRIRORA.DeviceManagement.AssignerControls.PressModesAssignerControlCreator(this, TileType + ".Focus.Lock.Switch", PRIRORA.NetworkTypes.AssignerRegularity.All,
                                                                                                                           0, 0, GetSwitch(StripElement.Lock), GetLed(StripElement.Lock)));
            // Call (push switch 25, LED 62) is also Momentary.
            AddPressModesAssignerControlCreator(new PRIRORA.DeviceManagement.AssignerControls.PressModesAssignerControlCreator(this, TileType + ".Focus.Call.Switch", PRIRORA.NetworkTypes.AssignerRegularity.All,
                                                                                                                            0, 0, GetSwitch(StripElement.Call), GetLed(StripElement.Call),
                                                                                                                            PRIRORA.DeviceManagement.AssignerControls.PressModesAssignerControlCreator.Modes.Momentary));
            // Mute uses push switch 28 and LED 59.
            AddPressModesAssignerControlCreator(new PRIRORA.DeviceManagement.AssignerControls.PressModesAssignerControlCreator(this, TileType + ".Focus.Mute.Switch", PRIRORA.NetworkTypes.AssignerRegularity.All,
                                                                                                                            0, 0, GetSwitch(StripElement.Mute), GetLed(StripElement.Mute)));

            // The tile has a single fader strip, so index 0 selects its entry in m_faderTouches,
            // m_faderControllers and m_faderBackstops.
            var faderIndex = 0;
            AddControl(new PRIRORA.DeviceManagement.AssignerControls.FaderTouchAssignerControl(TileType + ".Focus.Fader.Touch", PRIRORA.NetworkTypes.AssignerRegularity.All, 0, 0, m_faderTouches[faderIndex]));
            // The fader position control gets LED 94 (FaderFirstLed) followed by LED 95
            // (FaderSecondLed), in that order, plus the focus display.
            AddControl(new PRIRORA.DeviceManagement.AssignerControls.FaderPositionAssignerControl(TileType + ".Focus.Fader.Position", PRIRORA.NetworkTypes.AssignerRegularity.All, 0, 0, m_faderControllers[faderIndex], new List<PRIRORA.DeviceManagement.IO.Leds.TileLed> { GetLed(StripElement.FaderFirstLed), GetLed(StripElement.FaderSecondLed) }, new List<PRIRORA.DeviceManagement.IDisplaysLegendOrValue>(new[] { focusDisplay })));

            // The backstop control exists only when the HasBackstopPfl option is set. Its test
            // function in CreateTestFunctions is registered either way.
            if (Options.Options.HasBackstopPfl)
            {
                AddControl(new PRIRORA.DeviceManagement.AssignerControls.FaderBackstopAssignerControl(TileType + ".Focus.Fader.Backstop", PRIRORA.NetworkTypes.AssignerRegularity.All, 0, 0, m_faderBackstops[faderIndex]));
            }

            // The LED list is built from segment numbers in reverse, so its first entry is the
            // highest segment. With five segments, for example, the list is LEDs 68, 67, 66, 65,
            // 64, since AutoMixMeter segment s maps to LED 64+s.
            AddControl(new PRIRORA.DeviceManagement.AssignerControls.AutoMixMeterAssignerControl(TileType + ".Focus.Meter.AutoMix", PRIRORA.NetworkTypes.AssignerRegularity.All,
                                                                                                     0, 0, valuesInitializedAndcurrentWindow, new PRIRORA.DeviceManagement.SegmentedMeterRgbLed(valuesInitializedAndcurrentWindow.Segments, Enumerable.Range(0, valuesInitializedAndcurrentWindow.Segments.Length).Reverse().Select(segment => GetAutoMixMeterLed(segment)).ToList(), false)));
            // The gate meter uses the single LED 69.
            AddControl(new PRIRORA.DeviceManagement.AssignerControls.AutoMixGateMeterAssignerControl(TileType + ".Focus.Meter.AutoMixGate", PRIRORA.NetworkTypes.AssignerRegularity.All,
                                                                                                        0, 0, rootManagerAndcurrentWindow, new PRIRORA.USBTiles.Broadcast.AutoMixGateLedMeterDriver(GetLed(StripElement.AutoMixGate))));

            // Same reversed ordering as above, with SignalMeter segment s mapping to LED 70+s;
            // segment 0 is LED 70. The meter is added to variablePositionAndcurrentWindow and
            // given its colour breaks before it is wrapped in a control.
            var signalMeter = new PRIRORA.DeviceManagement.SegmentedMeterRgbLed(syncObjectAndcurrentWindow.Segments, Enumerable.Range(0, syncObjectAndcurrentWindow.Segments.Length).Reverse().Select(segment => GetSignalMeterLed(segment)).ToList(), false);
            variablePositionAndcurrentWindow.Add(signalMeter);
            signalMeter.SetColourBreaks(currentAddressAndcurrentWindow);
            AddControl(new PRIRORA.DeviceManagement.AssignerControls.SignalMeterAssignerControl(TileType + ".Focus.Meter.Signal", PRIRORA.NetworkTypes.AssignerRegularity.All,
                                                                                            0, 0, syncObjectAndcurrentWindow, signalMeter));

            // A single driver on LED 84 is shared by the DeEsser1Mode control and the Comp1 meter
            // control, so both write to the same LED.
            var comp1Meter = new PRIRORA.USBTiles.Broadcast.CompLedMeterDriver(GetLed(StripElement.Comp1));
            AddControl(new PRIRORA.USBTiles.Broadcast.DeEsserModeAssignerControl(TileType + ".Focus.Meter.DeEsser1Mode", PRIRORA.NetworkTypes.AssignerRegularity.All, 0, 0, comp1Meter));
            AddControl(new PRIRORA.DeviceManagement.AssignerControls.CompMeterAssignerControl(TileType + ".Focus.Meter.Comp1", PRIRORA.NetworkTypes.AssignerRegularity.All,
                                                                                                  0, 0, addressHeaderAndcurrentWindow, comp1Meter));
            // Gate 1 uses LED 85 with the CSeries style.
            AddControl(new PRIRORA.DeviceManagement.AssignerControls.GateStatusMeterAssignerControl(TileType + ".Focus.Meter.Gate1", PRIRORA.NetworkTypes.AssignerRegularity.All,
                                                                                                       0, 0, activeUserDataAndcurrentWindow, new PRIRORA.USBTiles.Broadcast.GateLedMeterDriver(GetLed(StripElement.Gate1), PRIRORA.USBTiles.Broadcast.GateLedMeterDriver.Style.CSeries)));


            // Same sharing for the second channel: LED 86 is driven by both the DeEsser2Mode and
            // Comp2 controls.
            var comp2Meter = new PRIRORA.USBTiles.Broadcast.CompLedMeterDriver(GetLed(StripElement.Comp2));
            AddControl(new PRIRORA.USBTiles.Broadcast.DeEsserModeAssignerControl(TileType + ".Focus.Meter.DeEsser2Mode", PRIRORA.NetworkTypes.AssignerRegularity.All, 0, 0, comp2Meter));
            AddControl(new PRIRORA.DeviceManagement.AssignerControls.CompMeterAssignerControl(TileType + ".Focus.Meter.Comp2", PRIRORA.NetworkTypes.AssignerRegularity.All,
                                                                                                  0, 0, optionsCacheAndcurrentWindow, comp2Meter));
            // Gate 2 uses LED 87 with the CSeries style.
            AddControl(new PRIRORA.DeviceManagement.AssignerControls.GateStatusMeterAssignerControl(TileType + ".Focus.Meter.Gate2", PRIRORA.NetworkTypes.AssignerRegularity.All,
                                                                                                       0, 0, logEnabledAndcurrentWindow, new PRIRORA.USBTiles.Broadcast.GateLedMeterDriver(GetLed(StripElement.Gate2), PRIRORA.USBTiles.Broadcast.GateLedMeterDriver.Style.CSeries)));

            // Remote is an LED-only control on LED 40 with no flags.
            AddControl(new PRIRORA.DeviceManagement.AssignerControls.LedAssignerControl(TileType + ".Focus.Meter.Remote", PRIRORA.NetworkTypes.AssignerRegularity.All,
                                                                                         0, 0, GetLed(StripElement.Remote), PRIRORA.DeviceManagement.LedAssignerOutputHandler.Flags.None));
            // The strip Pfl uses push switch 15 and LED 93.
            AddPressModesAssignerControlCreator(new PRIRORA.DeviceManagement.AssignerControls.PressModesAssignerControlCreator(this, TileType + ".Focus.Pfl.Switch", PRIRORA.NetworkTypes.AssignerRegularity.All,
                                                                                                                            0, 0, GetSwitch(StripElement.Pfl), GetLed(StripElement.Pfl)));
        }



        /// <summary>
        /// Registers one test function per tested element with the global TestMode singleton. The
        /// names mirror the control names but form their own set. Monitor Rev and Phase get test
        /// functions but no assigner control here, and BackstopPfl is registered whatever the
        /// backstop option says.
        /// </summary>
        private void CreateTestFunctions()
        {
            var testMode = PRIRORA.UtilsLib.Singleton<PRIRORA.DeviceManagement.TestMode>.Instance;
            testMode.AddFunction(new PRIRORA.DeviceManagement.TestPushSwitchFunction(TileType + ".Studio.TestPushSwitchFunction.Cut", PRIRORA.NetworkTypes.AssignerRegularity.All, 0, 0));
            testMode.AddFunction(new PRIRORA.DeviceManagement.TestPushSwitchFunction(TileType + ".Studio.TestPushSwitchFunction.Talk", PRIRORA.NetworkTypes.AssignerRegularity.All, 0, 0));
            // The encoder test variants take a trailing 1, like the other WithExtraLeds functions
            // below.
            testMode.AddFunction(new PRIRORA.DeviceManagement.TestEncoderAndFlagFunctionWithExtraLeds(TileType + ".Studio.TestEncoderFunction.Encoder", PRIRORA.NetworkTypes.AssignerRegularity.All, 0, 0, 1));
            // Indices 0 to 3 match the call switch controls.
            for (var index = 0; index < 4; index++)
                testMode.AddFunction(new PRIRORA.DeviceManagement.TestPushSwitchFunction(TileType + ".Studio.TestPushSwitchFunction.Call", PRIRORA.NetworkTypes.AssignerRegularity.All, 0, index));
            testMode.AddFunction(new PRIRORA.DeviceManagement.TestPushSwitchFunction(TileType + ".Monitor.TestPushSwitchFunction.Rev", PRIRORA.NetworkTypes.AssignerRegularity.All, 0, 0));
            testMode.AddFunction(new PRIRORA.DeviceManagement.TestPushSwitchFunction(TileType + ".Monitor.TestPushSwitchFunction.Phase", PRIRORA.NetworkTypes.AssignerRegularity.All, 0, 0));
            testMode.AddFunction(new PRIRORA.DeviceManagement.TestPushSwitchFunction(TileType + ".Monitor.TestPushSwitchFunction.Pfl", PRIRORA.NetworkTypes.AssignerRegularity.All, 0, 0));
            testMode.AddFunction(new PRIRORA.DeviceManagement.TestPushSwitchFunction(TileType + ".Monitor.TestPushSwitchFunction.Ex1", PRIRORA.NetworkTypes.AssignerRegularity.All, 0, 0));
            testMode.AddFunction(new PRIRORA.DeviceManagement.TestPushSwitchFunction(TileType + ".Monitor.TestPushSwitchFunction.St", PRIRORA.NetworkTypes.AssignerRegularity.All, 0, 0));
            testMode.AddFunction(new PRIRORA.DeviceManagement.TestPushSwitchFunction(TileType + ".Monitor.TestPushSwitchFunction.M", PRIRORA.NetworkTypes.AssignerRegularity.All, 0, 0));
            testMode.AddFunction(new PRIRORA.DeviceManagement.TestPushSwitchFunction(TileType + ".Monitor.TestPushSwitchFunction.Alt", PRIRORA.NetworkTypes.AssignerRegularity.All, 0, 0));
            testMode.AddFunction(new PRIRORA.DeviceManagement.TestPushSwitchFunction(TileType + ".Monitor.TestPushSwitchFunction.Ex2", PRIRORA.NetworkTypes.AssignerRegularity.All, 0, 0));
            testMode.AddFunction(new PRIRORA.DeviceManagement.TestPushSwitchFunction(TileType + ".Monitor.TestPushSwitchFunction.Dim", PRIRORA.NetworkTypes.AssignerRegularity.All, 0, 0));
            testMode.AddFunction(new PRIRORA.DeviceManagement.TestPushSwitchFunction(TileType + ".Monitor.TestPushSwitchFunction.Cut", PRIRORA.NetworkTypes.AssignerRegularity.All, 0, 0));
            testMode.AddFunction(new PRIRORA.DeviceManagement.TestEncoderAndFlagFunction(TileType + ".Monitor.TestEncoderFunction.Misc.Encoder", PRIRORA.NetworkTypes.AssignerRegularity.All, 0, 0));
            testMode.AddFunction(new PRIRORA.DeviceManagement.TestEncoderAndFlagFunctionWithExtraLeds(TileType + ".Monitor.TestEncoderFunction.Main.Encoder", PRIRORA.NetworkTypes.AssignerRegularity.All, 0, 0, 1));
            testMode.AddFunction(new PRIRORA.DeviceManagement.TestPushSwitchFunction(TileType + ".Focus.TestPushSwitchFunction.Afl", PRIRORA.NetworkTypes.AssignerRegularity.All, 0, 0));
            testMode.AddFunction(new PRIRORA.DeviceManagement.TestPushSwitchFunction(TileType + ".Focus.TestPushSwitchFunction.Q", PRIRORA.NetworkTypes.AssignerRegularity.All, 0, 0));
            testMode.AddFunction(new PRIRORA.DeviceManagement.TestPushSwitchFunctionWithExtraLeds(TileType + ".Focus.TestPushSwitchFunction.Lock", PRIRORA.NetworkTypes.AssignerRegularity.All, 0, 0, 1));
            testMode.AddFunction(new PRIRORA.DeviceManagement.TestPushSwitchFunction(TileType + ".Focus.TestPushSwitchFunction.Call", PRIRORA.NetworkTypes.AssignerRegularity.All, 0, 0));
            testMode.AddFunction(new PRIRORA.DeviceManagement.TestPushSwitchFunction(TileType + ".Focus.TestPushSwitchFunction.Mute", PRIRORA.NetworkTypes.AssignerRegularity.All, 0, 0));
            // Fader and meters test, built on nameIDAndcurrentWindow with a true flag.
            testMode.AddFunction(new PRIRORA.DeviceManagement.TestFaderAndMetersFunction(TileType + ".Focus.TestFaderFunction", PRIRORA.NetworkTypes.AssignerRegularity.All, 0, 0, nameIDAndcurrentWindow, true));
            testMode.AddFunction(new PRIRORA.DeviceManagement.TestPushSwitchFunction(TileType + ".Focus.TestPushSwitchFunction.BackstopPfl", PRIRORA.NetworkTypes.AssignerRegularity.All, 0, 0));
            testMode.AddFunction(new PRIRORA.DeviceManagement.TestPushSwitchFunction(TileType + ".Focus.TestPushSwitchFunction.Pfl", PRIRORA.NetworkTypes.AssignerRegularity.All, 0, 0));
            // User keys 1 to 8. Keys 1 and 5 get the variant with one extra LED and the others the
            // plain push-switch test. All of them share a name with no section part, told apart
            // only by the index.
            for (int index = 1; index <= 8; index++)
            {
                PRIRORA.DeviceManagement.TileTestFunction function;
                if (index == 1 || index == 5)
                {
                    function = new PRIRORA.DeviceManagement.TestPushSwitchFunctionWithExtraLeds(TileType + ".TestPushSwitchFunction.UserCKeys", PRIRORA.NetworkTypes.AssignerRegularity.All, 0, index, 1);
                }
                else
                {
                    function = new PRIRORA.DeviceManagement.TestPushSwitchFunction(TileType + ".TestPushSwitchFunction.UserCKeys", PRIRORA.NetworkTypes.AssignerRegularity.All, 0, index);
                }
                testMode.AddFunction(function);
            }
        }


        /// <summary>
        /// Builds the three controls for one monitor encoder. The position control reads the
        /// encoder delta and LED. The push-switch creator gets a FineAdjustSwitchHandler around
        /// that position control as its extra parallel handler, and the touch control is linked to
        /// the same position control. The row argument is always 0. element must be MiscEncoder or
        /// MainEncoder, because GetEncoderDelta runs first and throws ArgumentOutOfRangeException
        /// for any other value.
        /// </summary>
        private void AddEncoder(string name, MonitorElement element, PRIRORA.NetworkTypes.AssignerRegularity regularity = PRIRORA.NetworkTypes.AssignerRegularity.All, int column = 0,
                                          PRIRORA.DeviceManagement.IDisplaysLegendOrValue legend = null)
        {
            var encoder = new PRIRORA.DeviceManagement.AssignerControls.EncoderPositionAssignerControl(name + ".Position", regularity, column, 0,
                                                                                                   GetEncoderDelta(element), GetLed(element), legend, false);
            this.AddControl(encoder);
            // The switch creator has no LED; the element's LED goes to the position control only.
            var switchControl = new PRIRORA.DeviceManagement.AssignerControls.PressModesAssignerControlCreator(this, name + ".Switch", regularity, column, 0, GetSwitch(element));
            this.AddPressModesAssignerControlCreator(switchControl);
            switchControl.SetExtraParallelInputHandler(new PRIRORA.DeviceManagement.AssignerControls.FineAdjustSwitchHandler(encoder));
            this.AddControl(new PRIRORA.DeviceManagement.AssignerControls.EncoderTouchAssignerControl(name + ".Touch", regularity, column, 0, GetEncoderTouch(element), encoder));
        }

        /// <summary>
        /// The order of the values does not set any hardware index; every mapping goes through the
        /// switch statements below.
        /// </summary>
        private enum StudioElement
        {
            Cut,
            Talk,
            Call,
            Encoder,
            Display
        }

        /// <summary>
        /// index matters only for Call, where it selects one of the four call switches.
        /// </summary>
        private PRIRORA.DeviceManagement.IO.TileInput GetSwitch(StudioElement studioElement, int index = 0)
        {
            var switchIndex = GetSwitchIndex(studioElement, index);
            return m_pushSwitches[switchIndex];
        }

        /// <summary>
        /// Call index 0 to 3 maps to push switches 11 to 14. Any other index, or Display (which has
        /// no switch), triggers the assertion and then returns 0.
        /// </summary>
        private static int GetSwitchIndex(StudioElement studioElement, int index)
        {
            switch (studioElement)
            {
                case StudioElement.Cut:
                    return 9;
                case StudioElement.Talk:
                    return 10;
                case StudioElement.Encoder:
                    return 8;
                case StudioElement.Call:
                    switch (index)
                    {
                        case 0:
                            return 11;
                        case 1:
                            return 12;
                        case 2:
                            return 13;
                        case 3:
                            return 14;
                        default:
                            PRIRORA.UtilsLib.PriroraAssert.Assert(false, "GetSwitchIndex - invalid studio index.");
                            return 0;
                    }

                default:
                    PRIRORA.UtilsLib.PriroraAssert.Assert(false, "GetSwitchIndex - unhandled studio element.");
                    return 0;
            }
        }

        /// <summary>
        /// index matters only for Call.
        /// </summary>
        private PRIRORA.DeviceManagement.IO.Leds.RgbLed GetLed(StudioElement studioElement, int index = 0)
        {
            var ledIndex = GetLedIndex(studioElement, index);
            return m_rgbLeds[ledIndex];
        }

        /// <summary>
        /// Call LEDs run in the opposite direction to the switches: index 0 gives LED 44 and index
        /// 3 gives LED 41. A Call index outside 0 to 3 falls out of the inner switch and returns 0.
        /// </summary>
        private static int GetLedIndex(StudioElement studioElement, int index)
        {
            switch (studioElement)
            {
                case StudioElement.Cut:
                    return 46;
                case StudioElement.Talk:
                    return 45;
                case StudioElement.Encoder:
                    return 47;
                case StudioElement.Call:
                    switch (index)
                    {
                        case 0:
                            return 44;
                        case 1:
                            return 43;
                        case 2:
                            return 42;
                        case 3:
                            return 41;
                    }
                    return 0;

                default:
                    PRIRORA.UtilsLib.PriroraAssert.Assert(false, "GetLedIndex - unhandled studio element.");
                    return 0;
            }
        }

        /// <summary>
        /// Only the studio encoder is accepted, and it is encoder 2; any other element throws.
        /// </summary>
        private PRIRORA.DeviceManagement.IO.TileInput GetEncoderTouch(StudioElement studioElement)
        {
            if (studioElement != StudioElement.Encoder)
                throw new ArgumentOutOfRangeException(nameof(studioElement));
            return m_encoderTouches[2];
        }

        /// <summary>
        /// Same rule as GetEncoderTouch, reading encoder delta 2.
        /// </summary>
        private PRIRORA.DeviceManagement.IO.TileInput GetEncoderDelta(StudioElement studioElement)
        {
            if (studioElement != StudioElement.Encoder)
                throw new ArgumentOutOfRangeException(nameof(studioElement));
            return m_encoderDeltas[2];
        }

        /// <summary>
        /// Only StudioElement.Display has a screen here, and it resolves to OLED 2.
        /// </summary>
        private ToolboxOptionsRegistryStream GetDisplay(StudioElement studioElement)
        {
            var index = GetOLedIndex(studioElement);
            return addressDisposedAndcurrentWindow[index];
        }

        /// <summary>
        /// Any element other than Display asserts and falls back to OLED 0.
        /// </summary>
        private static int GetOLedIndex(StudioElement studioElement)
        {
            if (studioElement != StudioElement.Display)
            {
                PRIRORA.UtilsLib.PriroraAssert.Assert(false, "GetOLedIndex - unhandled studio key element.");
                return 0;
            }

            return 2;
        }

        /// <summary>
        /// Switch is the key itself; the two display values select OLED 3 and OLED 4.
        /// </summary>
        private enum UserKeyElement
        {
            Switch,
            UpperDisplay,
            LowerDisplay
        }

        /// <summary>
        /// The default of 1 follows the 1-based key numbering.
        /// </summary>
        private PRIRORA.DeviceManagement.IO.TileInput GetSwitch(UserKeyElement userKeyElement, int index = 1)
        {
            var switchIndex = GetSwitchIndex(userKeyElement, index);
            return m_pushSwitches[switchIndex];
        }

        /// <summary>
        /// Key n maps to push switch n-1, so key 5 gives switch 4. An out-of-range key or a
        /// non-Switch element asserts and returns 0.
        /// </summary>
        private static int GetSwitchIndex(UserKeyElement userKeyElement, int index)
        {
            if (userKeyElement == UserKeyElement.Switch)
            {
                switch (index)
                {
                    case 1:
                        return 0;
                    case 2:
                        return 1;
                    case 3:
                        return 2;
                    case 4:
                        return 3;
                    case 5:
                        return 4;
                    case 6:
                        return 5;
                    case 7:
                        return 6;
                    case 8:
                        return 7;
                    default:
                        PRIRORA.UtilsLib.PriroraAssert.Assert(false, "GetSwitchIndex - unhandled user key element.");
                        break;
                }
                return 0;
            }
            PRIRORA.UtilsLib.PriroraAssert.Assert(false, "GetSwitchIndex - unhandled user key element.");
            return 0;
        }

        /// <summary>
        /// The default of 1 follows the 1-based key numbering.
        /// </summary>
        private PRIRORA.DeviceManagement.IO.Leds.RgbLed GetLed(UserKeyElement userKeyElement, int index = 1)
        {
            var ledIndex = GetLedIndex(userKeyElement, index);
            return m_rgbLeds[ledIndex];
        }

        /// <summary>
        /// Key n maps to LED 40-n, so key 1 gives 39 and key 8 gives 32. Anything else asserts and
        /// returns 0.
        /// </summary>
        private static int GetLedIndex(UserKeyElement userKeyElement, int index)
        {
            if (userKeyElement == UserKeyElement.Switch)
            {
                switch (index)
                {
                    case 1:
                        return 39;
                    case 2:
                        return 38;
                    case 3:
                        return 37;
                    case 4:
                        return 36;
                    case 5:
                        return 35;
                    case 6:
                        return 34;
                    case 7:
                        return 33;
                    case 8:
                        return 32;
                    default:
                        PRIRORA.UtilsLib.PriroraAssert.Assert(false, "GetLedIndex - unhandled user key element.");
                        break;
                }
                return 0;
            }
            PRIRORA.UtilsLib.PriroraAssert.Assert(false, "GetLedIndex - unhandled user key element.");
            return 0;
        }

        private ToolboxOptionsRegistryStream GetDisplay(UserKeyElement userKeyElement)
        {
            var index = GetOLedIndex(userKeyElement);
            return addressDisposedAndcurrentWindow[index];
        }

        /// <summary>
        /// Upper maps to OLED 3 and Lower to OLED 4. Switch has no OLED and asserts.
        /// </summary>
        private static int GetOLedIndex(UserKeyElement userKeyElement)
        {
            switch (userKeyElement)
            {
                case UserKeyElement.UpperDisplay:
                    return 3;
                case UserKeyElement.LowerDisplay:
                    return 4;
            }
            PRIRORA.UtilsLib.PriroraAssert.Assert(false, "GetOLedIndex - unhandled user key element.");
            return 0;
        }

        /// <summary>
        /// Display has no switch or LED mapping, and only the two encoder values have encoder
        /// inputs.
        /// </summary>
        private enum MonitorElement
        {
            Dim,
            Cut,
            St,
            Pfl,
            Ex1,
            M,
            Alt,
            Ex2,
            MiscEncoder,
            MainEncoder,
            Display,
        }

        private PRIRORA.DeviceManagement.IO.TileInput GetSwitch(MonitorElement element)
        {
            var index = GetSwitchIndex(element);
            return m_pushSwitches[index];
        }

        /// <summary>
        /// The monitor keys occupy push switches 16 to 23; the two encoder push switches are 29
        /// (Misc) and 30 (Main).
        /// </summary>
        private static int GetSwitchIndex(MonitorElement element)
        {
            switch (element)
            {
                case MonitorElement.Dim:
                    return 16;
                case MonitorElement.Cut:
                    return 17;
                case MonitorElement.Pfl:
                    return 19;
                case MonitorElement.St:
                    return 18;
                case MonitorElement.Ex1:
                    return 20;
                case MonitorElement.M:
                    return 21;
                case MonitorElement.Alt:
                    return 22;
                case MonitorElement.Ex2:
                    return 23;
                case MonitorElement.MiscEncoder:
                    return 29;
                case MonitorElement.MainEncoder:
                    return 30;

                default:
                    PRIRORA.UtilsLib.PriroraAssert.Assert(false, "GetSwitchIndex - unhandled monitor element.");
                    return 0;
            }
        }

        private PRIRORA.DeviceManagement.IO.Leds.RgbLed GetLed(MonitorElement element)
        {
            var index = GetLedIndex(element);
            return m_rgbLeds[index];
        }

        /// <summary>
        /// The monitor key LEDs occupy 48 to 55, and the encoder LEDs are 58 (Misc) and 57 (Main).
        /// Display has no LED and asserts.
        /// </summary>
        private static int GetLedIndex(MonitorElement element)
        {
            switch (element)
            {
                case MonitorElement.Pfl:
                    return 52;

                case MonitorElement.Ex1:
                    return 51;

                case MonitorElement.St:
                    return 53;

                case MonitorElement.M:
                    return 50;

                case MonitorElement.Alt:
                    return 49;

                case MonitorElement.Ex2:
                    return 48;

                case MonitorElement.Dim:
                    return 55;

                case MonitorElement.Cut:
                    return 54;

                case MonitorElement.MiscEncoder:
                    return 58;

                case MonitorElement.MainEncoder:
                    return 57;

                default:
                    PRIRORA.UtilsLib.PriroraAssert.Assert(false, "GetLedIndex - unhandled monitor element.");
                    return 0;
            }
        }

        private PRIRORA.DeviceManagement.IO.TileInput GetEncoderTouch(MonitorElement element)
        {
            var index = GetEncoderIndex(element);
            return m_encoderTouches[index];
        }

        private PRIRORA.DeviceManagement.IO.TileInput GetEncoderDelta(MonitorElement element)
        {
            var index = GetEncoderIndex(element);
            return m_encoderDeltas[index];
        }

        /// <summary>
        /// Misc is encoder 0 and Main is encoder 1. Other values throw here instead of asserting
        /// and returning 0 as the switch and LED lookups do.
        /// </summary>
        private static int GetEncoderIndex(MonitorElement element)
        {
            switch (element)
            {
                case MonitorElement.MiscEncoder:
                    return 0;
                case MonitorElement.MainEncoder:
                    return 1;

                default:
                    throw new ArgumentOutOfRangeException(nameof(element));
            }
        }

        private ToolboxOptionsRegistryStream GetDisplay(MonitorElement element)
        {
            var index = GetOLedIndex(element);
            return addressDisposedAndcurrentWindow[index];
        }

        /// <summary>
        /// Only Display is accepted, and it maps to OLED 1.
        /// </summary>
        private static int GetOLedIndex(MonitorElement element)
        {
            if (element != MonitorElement.Display)
            {
                PRIRORA.UtilsLib.PriroraAssert.Assert(false, "GetOLedIndex - unhandled monitor element.");
                return 0;
            }

            return 1;
        }

        /// <summary>
        /// Only AutoMixMeter and SignalMeter need a segment index. Display is the only value with
        /// an OLED, and only the six key values have switches.
        /// </summary>
        private enum StripElement
        {
            Afl,
            Q,
            Lock,
            Call,
            Mute,
            Pfl,
            FaderSecondLed,
            FaderFirstLed,
            AutoMixMeter,
            AutoMixGate,
            SignalMeter,
            Comp1,
            Gate1,
            Comp2,
            Gate2,
            Remote,
            Display,
        }

        private PRIRORA.DeviceManagement.IO.TileInput GetSwitch(StripElement stripElement)
        {
            var index = GetSwitchIndex(stripElement);
            return m_pushSwitches[index];
        }

        /// <summary>
        /// The strip keys use push switches 24 to 28, except Pfl, which uses push switch 15.
        /// </summary>
        private static int GetSwitchIndex(StripElement stripElement)
        {
            switch (stripElement)
            {
                case StripElement.Afl:
                    return 26;
                case StripElement.Q:
                    return 27;
                case StripElement.Lock:
                    return 24;
                case StripElement.Call:
                    return 25;
                case StripElement.Mute:
                    return 28;
                case StripElement.Pfl:
                    return 15;

                default:
                    PRIRORA.UtilsLib.PriroraAssert.Assert(false, "GetSwitchIndex - unhandled strip element.");
                    return 0;
            }
        }

        /// <summary>
        /// index is required only for the two segmented meters. For those, a null index makes
        /// index.Value throw InvalidOperationException.
        /// </summary>
        private PRIRORA.DeviceManagement.IO.Leds.RgbLed GetLed(StripElement stripElement, int? index = null)
        {
            var ledIndex = GetLedIndex(stripElement, index);
            return m_rgbLeds[ledIndex];
        }

        /// <summary>
        /// Meter segments are offsets from a base LED: AutoMixMeter segment 3 gives 64+3 = 67, and
        /// SignalMeter segment 3 gives 70+3 = 73. Every other element ignores index.
        /// </summary>
        private static int GetLedIndex(StripElement stripElement, int? index = null)
        {
            switch (stripElement)
            {
                case StripElement.Afl:
                    return 61;
                case StripElement.Q:
                    return 60;
                case StripElement.Lock:
                    return 63;
                case StripElement.Call:
                    return 62;
                case StripElement.Mute:
                    return 59;
                case StripElement.Pfl:
                    return 93;
                case StripElement.FaderFirstLed:
                    return 94;
                case StripElement.FaderSecondLed:
                    return 95;
                case StripElement.AutoMixMeter:
                    return 64 + index.Value;
                case StripElement.AutoMixGate:
                    return 69;
                case StripElement.SignalMeter:
                    return 70 + index.Value;
                case StripElement.Comp1:
                    return 84;
                case StripElement.Gate1:
                    return 85;
                case StripElement.Comp2:
                    return 86;
                case StripElement.Gate2:
                    return 87;
                case StripElement.Remote:
                    return 40;

                default:
                    PRIRORA.UtilsLib.PriroraAssert.Assert(false, "GetLedIndex - unhandled strip element.");
                    return 0;
            }
        }

        private ToolboxOptionsRegistryStream GetDisplay(StripElement stripElement)
        {
            var index = GetOLedIndex(stripElement);
            return addressDisposedAndcurrentWindow[index];
        }

        /// <summary>
        /// The strip display is OLED 0. Together with the other sections, OLEDs 0 to 4 are the
        /// tile's own screens, which is why IsValidOledIndex accepts indices below 5.
        /// </summary>
        private static int GetOLedIndex(StripElement stripElement)
        {
            if (stripElement == StripElement.Display)
                return 0;

            PRIRORA.UtilsLib.PriroraAssert.Assert(false, "GetOLedIndex - unhandled strip element.");
            return 0;
        }

        
        /// <summary>
        /// This is the same push switch (29) used by the Monitor Misc encoder.
        /// </summary>
        int PRIRORA.USBTiles.AssignerControls.ICanConfigureOledDisplays.ConfigureNextDisplaySwitch => 29;
        
        /// <summary>
        /// This is the same push switch (30) used by the Monitor Main encoder.
        /// </summary>
        int PRIRORA.USBTiles.AssignerControls.ICanConfigureOledDisplays.ResetAllDisplaysSwitch => 30;
        
        /// <summary>
        /// Writes the index to the console on every call. It then asks the shared displays about
        /// oledIndex minus 8 and accepts the index if they answer true; otherwise any index below
        /// 5, the tile's own OLEDs, is accepted. Example: 10 is checked as shared entry 2, while 3
        /// first checks entry -5 and then passes the below-5 test.
        /// </summary>
        bool PRIRORA.USBTiles.AssignerControls.ICanConfigureOledDisplays.IsValidOledIndex(int oledIndex)
        {
            Console.WriteLine("T S300 MasterTile looking at oled {0}", oledIndex);
            if (m_sharedDisplays.ViewMemory(oledIndex - 8))
                return true;

            if (oledIndex < 5)
                return true;

            return false; // all other oled displays are not supported
        }




        /// <summary>
        /// Helper for the AutoMix meter LED list in CreateAssignerControls; segment s resolves to
        /// LED 64+s.
        /// </summary>
        private PRIRORA.DeviceManagement.IO.Leds.RgbLed GetAutoMixMeterLed(int segment)
        {
            return GetLed(StripElement.AutoMixMeter, segment);
        }

        /// <summary>
        /// Helper for the signal meter LED list; segment s resolves to LED 70+s.
        /// </summary>
        private PRIRORA.DeviceManagement.IO.Leds.RgbLed GetSignalMeterLed(int segment)
        {
            return GetLed(StripElement.SignalMeter, segment);
        }
    }
}
