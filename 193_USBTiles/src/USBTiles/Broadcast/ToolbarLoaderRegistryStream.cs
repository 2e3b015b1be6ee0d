/*
 * Builds the control map for one bay of a sixteen-strip channel tile and scales its LED brightness
 * by group. The constructor first asks the base class for the hardware (RGB LEDs, bitmap displays,
 * push switches, encoders and faders). It then wraps those objects in assigner controls for each
 * strip and for the bay, registers matching test-mode functions, and finishes with CompleteSetup.
 * The hardware must exist before any of that runs, because every control is given objects picked
 * out of the base-class arrays. GetSwitchIndex and GetLedIndex turn a logical element and a strip
 * or bank number into a position in those arrays, so all the wiring depends on their tables.
 * FillTileValueEventArgs later reports the bay's strip range using the same offset formula as
 * CreateStripElements.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.Severity;
using PRIRORA.AssignerLib;
using PRIRORA.DeviceManagement;
using PRIRORA.DeviceManagement.IO;
using PRIRORA.DeviceManagement.IO.Leds;
using PRIRORA.DeviceManagement.AssignerControls;
using PRIRORA.NetworkTypes;
using PRIRORA.RalneRen;
using PRIRORA.RalneRen.Hibernation;
using PRIRORA.USBTiles;
using PRIRORA.USBTiles.AssignerControls;
using PRIRORA.USBTiles.Broadcast;
using PRIRORA.UtilsLib;
using Options;

namespace USBTiles.Broadcast
{
    /// <summary>
    /// One instance drives one bay, chosen by bayRegular. Strip controls are addressed by global
    /// strip regulars and bay controls by the bay regular, with a bank regular in the last argument
    /// where a bay control repeats per bank.
    /// </summary>
    class ToolbarLoaderRegistryStream : VectorScopeRegistryStream, ICanConfigureOledDisplays, IHibernates
    {
        /// <summary>
        /// Used in GetLedIndex as the LED stride between strips: each strip's meter block starts 32
        /// positions after the previous one.
        /// </summary>
        public const int CHANNEL_COUNT = 32;

        /// <summary>
        /// Brightness multiplier for the LightBarMain group in SetGlobalIntensity; an intensity of
        /// 100 is sent as 150.
        /// </summary>
        private const float BANK_VOLUME_SCALE = 1.5f;
        /// <summary>
        /// Multiplier for the two LightBar groups; an intensity of 100 becomes 80.
        /// </summary>
        private const float ENCODER_VOLUME_SCALE = 0.8f;
        /// <summary>
        /// Multiplier for the two Pfl groups; an intensity of 100 becomes 25, and 10 becomes 2.5,
        /// which Math.Round's default to-even rounding turns into 2.
        /// </summary>
        private const float FADER_VOLUME_SCALE = 0.25f;

        /// <summary>
        /// Strips per bay. This value is the loop bound for every per-strip loop, the encoder and
        /// fader count, the stride in the global strip numbering, and the index of the Menu1 bitmap
        /// display that follows the per-strip displays.
        /// </summary>
        private const int NUM_STRIP_COMPONENTS = 16;
        /// <summary>
        /// RGB LED count. The highest index GetLedIndex can produce is 695, which is strip 15's
        /// Gate2 LED (215 + 15 * 32), so the array ends exactly there.
        /// </summary>
        private const int NUM_STRIP_TILELEDS = 696;
        /// <summary>
        /// Despite the name, this is passed to AddSwitches as the push-switch count. The highest
        /// switch index computed below is 167, which is strip 15's Pfl switch (152 + 15).
        /// </summary>
        private const int NUM_BAY_TILELEDS = 168;

        /// <summary>
        /// Bitmap display count. Indices 0–15 are the per-strip encoder displays, 16 is Menu1, 17
        /// is Menu2, and 17 + bankRegular is each bank display, so any bank regular used must keep
        /// that sum below 22.
        /// </summary>
        private const int NUM_STRIPTILEBITMAPDISPLAYS = 22;

        /// <summary>
        /// OEN groups that SetGlobalIntensity passes through at the requested intensity with no
        /// scaling.
        /// </summary>
        protected static readonly TileOenId[] SWITCH_BARGRAPH_IDS =
        {
            TileOenId.Switch,
            TileOenId.Flag,
            TileOenId.Bargraph1To8,
            TileOenId.Bargraph9To16,
        };

        /// <summary>
        /// OEN group scaled by BANK_VOLUME_SCALE in SetGlobalIntensity.
        /// </summary>
        protected static readonly TileOenId[] BROADCAST_GAIN_ONLY_IDS =
        {
            TileOenId.LightBarMain,
        };

        /// <summary>
        /// OEN groups scaled by ENCODER_VOLUME_SCALE in SetGlobalIntensity.
        /// </summary>
        protected static readonly TileOenId[] EXPANDABLE_BARGRAPH_IDS =
        {
            TileOenId.LightBar1To8,
            TileOenId.LightBar9To16,
        };

        /// <summary>
        /// OEN groups scaled by FADER_VOLUME_SCALE in SetGlobalIntensity.
        /// </summary>
        protected static readonly TileOenId[] PROGRAM_LEVEL_IDS =
        {
            TileOenId.Pfl1To8,
            TileOenId.Pfl9To16,
        };

        /// <summary>
        /// Used only by FillTileValueEventArgs, to report a tile ID that has no bay regular.
        /// </summary>
        static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("BroadcastChannelTile");

        /// <summary>
        /// Logical per-strip elements that GetSwitchIndex and GetLedIndex translate into array
        /// positions. Every member has an LED mapping. Only TopLeftFP through Mute, plus Pfl, have
        /// a switch mapping; the rest reach the asserting default if passed to GetSwitchIndex.
        /// </summary>
        enum StripElement
        {
            TopLeftFP,
            Encoder,
            BottomLeftFP,
            BottomRightFP,
            Afl,
            Q,
            Select,
            Mute,
            Pfl,
            FaderFlag,
            FaderRgb,
            AutoMixMeter,
            AutoMixGate,
            SignalMeter,
            DeEsser1,
            Gate1,
            DeEsser2,
            Gate2,
            Remote,
        }

        /// <summary>
        /// Logical bay-level elements. MenuBar and BankFlag are LED-only and would hit the assert
        /// in GetSwitchIndex. BankCall and BankFlag are further indexed by a bank regular.
        /// </summary>
        enum BayElement
        {
            Menu1ArrowLeft,
            Menu1ArrowRight,
            Menu1Enter,
            Menu1Flip,
            Menu2ArrowLeft,
            Menu2ArrowRight,
            Menu2Menu,
            Menu2User,
            MenuBar,
            Swap,
            Screen,
            BankCall,
            BankFlag,
        }

        /// <summary>
        /// The base constructor is given this tile's type. The steps below are order-dependent: the
        /// Add* calls fill the arrays that the Create* and Test methods index into, and
        /// CompleteSetup runs only after every control has been added.
        /// </summary>
        public ToolbarLoaderRegistryStream(int tileId, TileManager tileManager, int bayRegular)
            : base(tileId, TileType.BroadcastChannelTile, tileManager, 1.0, 1.0, 1.0)
        {
            // Allocates the 696 RGB LEDs that GetLed reads from m_rgbLeds.
            AddRgbLeds(NUM_STRIP_TILELEDS, 0);
            // Allocates the 22 bitmap displays that the strip, menu and bank display controls
            // index into.
            AddTileBitmapDisplays(NUM_STRIPTILEBITMAPDISPLAYS);
            // Allocates the 168 push switches that GetSwitch reads from m_pushSwitches.
            AddSwitches(NUM_BAY_TILELEDS);
            // One encoder per strip; CreateStripElements reads m_encoderDeltas and
            // m_encoderTouches by stripNum.
            AddEncoders(NUM_STRIP_COMPONENTS);
            // One fader per strip; CreateStripElements reads m_faderControllers, m_faderTouches
            // and m_faderBackstops by stripNum.
            AddFaders(NUM_STRIP_COMPONENTS);
            // Per-strip controls. This also creates the Menu1 bitmap display wrapper that the
            // strip labels and encoders share.
            CreateStripElements(bayRegular);
            // Bay menu, screen and per-bank controls.
            CreateBayElements(bayRegular);
            // Registers test-mode functions by name and regular; it does not use the controls
            // created above.
            TestElements(bayRegular);
            CompleteSetup();
        }

        /// <summary>
        /// Applies one master intensity to every LED group, with each group scaled by its own
        /// factor. For example, 200 gives 200 for the switch and bargraph groups, 300 for
        /// LightBarMain, 160 for the LightBars and 50 for the Pfl groups, and then the bitmap
        /// displays get the unscaled 200.
        /// </summary>
        public override void SetGlobalIntensity(ushort intensity)
        {
            foreach (TileOenId oenId in SWITCH_BARGRAPH_IDS)
            {
                SetOenIntensity(oenId, intensity);
            }

            foreach (TileOenId oenId in BROADCAST_GAIN_ONLY_IDS)
            {
                // Math.Round uses to-even rounding here, so a product ending in .5 goes to the
                // nearest even whole number before the narrowing cast to ushort.
                SetOenIntensity(oenId, (ushort)Math.Round(intensity * BANK_VOLUME_SCALE));
            }

            foreach (TileOenId oenId in EXPANDABLE_BARGRAPH_IDS)
            {
                SetOenIntensity(oenId, (ushort)Math.Round(intensity * ENCODER_VOLUME_SCALE));
            }

            foreach (TileOenId oenId in PROGRAM_LEVEL_IDS)
            {
                SetOenIntensity(oenId, (ushort)Math.Round(intensity * FADER_VOLUME_SCALE));
            }

            // The bitmap displays receive the raw intensity and are not scaled by any group
            // factor.
            SetBitmapDisplayGlobalIntensity(intensity);
        }

        /// <summary>
        /// Builds every control for the sixteen strips of one bay. Each strip's controls are tied
        /// to its switches, LEDs, encoder, fader and bitmap display through the index helpers, and
        /// are addressed by a global strip regular.
        /// </summary>
        private void CreateStripElements(int bayRegular)
        {
            // Converts the bay regular into the first global strip regular. For example, if the
            // bay minimum is m, bay m gives strips 1–16 and bay m + 1 gives 17–32. The same
            // formula appears in TestElements and FillTileValueEventArgs, so all three must change
            // together.
            int firstStripIndex = (bayRegular - AssignerRegularityHelper.Min(AssignerRegularity.Bay)) * NUM_STRIP_COMPONENTS + 1;

            // The Menu1 display sits at index 16, just after the sixteen per-strip displays. It is
            // created once and shared by all strips through the wrapper below.
            MenuTileBitmapDisplayControl bitmapDisplay1 = new MenuTileBitmapDisplayControl(
                this,
                "BroadcastChannelTile.Bay.Menu1.BitmapDisplay",
                AssignerRegularity.Bay,
                bayRegular,
                0,
                m_tileBitmapDisplays[NUM_STRIP_COMPONENTS],
                true);

            // Splits the single Menu1 display into sixteen per-strip views. Labels and encoder
            // values for strip n are written through GetStripWrapperControl(n).
            MultiStripMenuTileBitmapDisplayControlWrapper multiBitmapDisplayControl = new MultiStripMenuTileBitmapDisplayControlWrapper(
                NUM_STRIP_COMPONENTS,
                bitmapDisplay1);

            // stripNum is the local strip position 0–15 used for hardware indexing; startOfStrip
            // is the global regular used to address the controls.
            for (int stripNum = 0; stripNum < NUM_STRIP_COMPONENTS; ++stripNum)
            {
                int startOfStrip = firstStripIndex + stripNum;

                // This per-strip view of the shared Menu1 display is passed to the three FP button
                // labels, the group label and the encoder position control.
                var stripWrapperControl = multiBitmapDisplayControl.GetStripWrapperControl(stripNum);

                // Strip n's own bitmap display at index n. It shows the encoder bargraph and is
                // also the fader's display target.
                var encoderBitmapDisplayControl = new EncoderBitmapDisplayControl(
                    this,
                    "BroadcastChannelTile.Strip.BitmapDisplay",
                    AssignerRegularity.Strip,
                    startOfStrip,
                    0,
                    m_tileBitmapDisplays[stripNum]);

                // The bargraph displayer is handed to the encoder position control, so encoder
                // values show on this strip's own display as well as on the Menu1 view.
                IDisplaysLegendOrValue bargraphDisplayer = encoderBitmapDisplayControl.AddBargraphDisplayer();

                // The top-left FP switch and its LED (LED offset 7 within the strip's block of
                // eight).
                AddPressModesAssignerControlCreator(
                    new PressModesAssignerControlCreator(
                        this,
                        "BroadcastChannelTile.Strip.TopLeftFPSwitch",
                        AssignerRegularity.Strip,
                        startOfStrip,
                        0,
                        GetSwitch(
                            StripElement.TopLeftFP,
                            stripNum),
                        GetLed(
                            StripElement.TopLeftFP,
                            stripNum)));

                // Label for the top-left switch, drawn on this strip's view of Menu1.
                AddControl(
                    new FPButtonLabelAssignerControl(
                        "BroadcastChannelTile.Strip.TopLeftFPSwitch.Label",
                        AssignerRegularity.Strip,
                        startOfStrip,
                        0,
                        stripWrapperControl,
                        FPButtonLabelAssignerControl.Location.Top));

                // Encoder
                var encoderSwitch =
                    new PressModesAssignerControlCreator(
                        this,
                        "BroadcastChannelTile.Strip.Encoder.Switch",
                        AssignerRegularity.Strip,
                        startOfStrip,
                        0,
                        GetSwitch(
                            StripElement.Encoder,
                            stripNum),
                        null);

                // The encoder push switch is created with no LED. The encoder's LED is driven by
                // the position control below instead.
                AddPressModesAssignerControlCreator(encoderSwitch);

                // Takes rotation from m_encoderDeltas[stripNum] and drives the encoder LED (176 +
                // (15 - stripNum)). It sends values to both the Menu1 strip view and this strip's
                // bargraph. It is built before the handler and the touch control below, which both
                // take it as an argument.
                EncoderPositionAssignerControl encoderControl = new EncoderPositionAssignerControl(
                    "BroadcastChannelTile.Strip.Encoder.Position",
                    AssignerRegularity.Strip,
                    startOfStrip,
                    0,
                    m_encoderDeltas[stripNum],
                    this.GetLed(
                    StripElement.Encoder,
                    stripNum),
                    new IDisplaysLegendOrValue[] { stripWrapperControl, bargraphDisplayer },
                    null,
                    false,
                    isHardStop: false,
                    isPanPot: false,
                    isGateThreshold: false,
                    scaleFactor: 1.0);

                // Must be registered before the switch handler and the touch control below refer
                // to it.
                AddControl(encoderControl);

                // Attaches a handler that wraps encoderControl as an extra parallel input on the
                // encoder push switch, so this switch acts on the encoder control as well as on
                // its press-mode controls.
                encoderSwitch.SetExtraParallelInputHandler(
                    new FineAdjustSwitchHandler(encoderControl));

                // Touch sensing for this strip's encoder, linked to the same encoderControl.
                AddControl(
                    new EncoderTouchAssignerControl(
                        "BroadcastChannelTile.Strip.Encoder.Touch",
                        AssignerRegularity.Strip,
                        startOfStrip,
                        0,
                        m_encoderTouches[stripNum],
                        encoderControl));

                // The bottom-left FP switch and its LED (LED offset 5).
                AddPressModesAssignerControlCreator(
                   new PressModesAssignerControlCreator(
                       this,
                       "BroadcastChannelTile.Strip.BottomLeftFPSwitch",
                       AssignerRegularity.Strip,
                       startOfStrip,
                       0,
                       GetSwitch(
                           StripElement.BottomLeftFP,
                           stripNum),
                       GetLed(
                           StripElement.BottomLeftFP,
                           stripNum)));

                // Label for the bottom-left switch, drawn on this strip's Menu1 view.
                AddControl(
                    new FPButtonLabelAssignerControl(
                        "BroadcastChannelTile.Strip.BottomLeftFPSwitch.Label",
                        AssignerRegularity.Strip,
                        startOfStrip,
                        0,
                        stripWrapperControl,
                        FPButtonLabelAssignerControl.Location.BottomLeft));

                // The bottom-right FP switch and its LED (LED offset 4, one below bottom-left).
                AddPressModesAssignerControlCreator(
                  new PressModesAssignerControlCreator(
                      this,
                      "BroadcastChannelTile.Strip.BottomRightFPSwitch",
                      AssignerRegularity.Strip,
                      startOfStrip,
                      0,
                      GetSwitch(
                          StripElement.BottomRightFP,
                          stripNum),
                      GetLed(
                          StripElement.BottomRightFP,
                          stripNum)));

                // Label for the bottom-right switch, drawn on this strip's Menu1 view.
                AddControl(
                    new FPButtonLabelAssignerControl(
                        "BroadcastChannelTile.Strip.BottomRightFPSwitch.Label",
                        AssignerRegularity.Strip,
                        startOfStrip,
                        0,
                        stripWrapperControl,
                        FPButtonLabelAssignerControl.Location.BottomRight));

                // Group label for the three FP switches, on the same Menu1 strip view.
                AddControl(
                    new FPGroupLabelAssignerControl(
                        "BroadcastChannelTile.Strip.FPLabel",
                        AssignerRegularity.Strip,
                        startOfStrip,
                        0,
                        stripWrapperControl));

                // The Afl switch and its LED (switch offset 20, LED offset 3).
                AddPressModesAssignerControlCreator(
                   new PressModesAssignerControlCreator(
                       this,
                       "BroadcastChannelTile.Strip.AflSwitch",
                       AssignerRegularity.Strip,
                       startOfStrip,
                       0,
                       GetSwitch(
                           StripElement.Afl,
                           stripNum),
                       GetLed(
                           StripElement.Afl,
                           stripNum)));
                // The Q switch is the only strip switch built with Modes.Latching; the other strip
                // switches use the creator's default mode.
                AddPressModesAssignerControlCreator(
                  new PressModesAssignerControlCreator(
                      this,
                      "BroadcastChannelTile.Strip.QSwitch",
                      AssignerRegularity.Strip,
                      startOfStrip,
                      0,
                      GetSwitch(
                          StripElement.Q,
                          stripNum),
                      GetLed(
                          StripElement.Q,
                          stripNum),
                      PressModesAssignerControlCreator.Modes.Latching));

                // The Select switch and its LED (switch offset 22, LED offset 1).
                AddPressModesAssignerControlCreator(
                  new PressModesAssignerControlCreator(
                      this,
                      "BroadcastChannelTile.Strip.SelectSwitch",
                      AssignerRegularity.Strip,
                      startOfStrip,
                      0,
                      GetSwitch(
                          StripElement.Select,
                          stripNum),
                      GetLed(
                          StripElement.Select,
                          stripNum)));

                // The Mute switch and its LED (switch offset 23, LED offset 0).
                AddPressModesAssignerControlCreator(
                  new PressModesAssignerControlCreator(
                      this,
                      "BroadcastChannelTile.Strip.MuteSwitch",
                      AssignerRegularity.Strip,
                      startOfStrip,
                      0,
                      GetSwitch(
                          StripElement.Mute,
                          stripNum),
                      GetLed(
                          StripElement.Mute,
                          stripNum)));

                // Fader touch for this strip, from m_faderTouches[stripNum].
                AddControl(
                    new FaderTouchAssignerControl(
                        "BroadcastChannelTile.Strip.Fader.Touch",
                        AssignerRegularity.Strip,
                        startOfStrip,
                        0,
                        m_faderTouches[stripNum]));

                // Drives the motor fader from m_faderControllers[stripNum]. It lights two LEDs,
                // the RGB one first and then the flag, and shows its value on this strip's own
                // bitmap display.
                AddControl(
                    new FaderPositionAssignerControl(
                        "BroadcastChannelTile.Strip.Fader.Position",
                        AssignerRegularity.Strip,
                        startOfStrip,
                        0,
                        m_faderControllers[stripNum],
                        new List<TileLed>
                        {
                            GetLed(
                                StripElement.FaderRgb,
                                stripNum),
                            GetLed(
                                StripElement.FaderFlag,
                                stripNum)
                        },
                        new List<IDisplaysLegendOrValue>(new IDisplaysLegendOrValue[] { encoderBitmapDisplayControl }),
                        (IReadOnlyList<IDisplayer>)null));

                 // The backstop control is added only when the static HasBackstopPfl option is
                 // set. TestElements registers its backstop test function whether or not the
                 // option is set.
                 if (Options.Options.HasBackstopPfl)
                 {
                        // Uses m_faderBackstops[stripNum], which is read only when the option is
                        // on.
                        AddControl(
                            new FaderBackstopAssignerControl(
                                "BroadcastChannelTile.Strip.Fader.Backstop",
                                AssignerRegularity.Strip,
                                startOfStrip,
                                0,
                                m_faderBackstops[stripNum]));
                 }

                // The meter's LEDs are listed in reverse segment order. With five segments the
                // list is sub-LEDs 4, 3, 2, 1, 0, so the driver's first LED is the highest index,
                // 192 + stripNum * 32 + 4. The segment count must keep the last sub-LED below
                // offset 5, where the gate LED sits.
                AddControl(
                    new AutoMixMeterAssignerControl(
                        "BroadcastChannelTile.Strip.Meter.AutoMix",
                        AssignerRegularity.Strip,
                        startOfStrip,
                        0,
                        VectorScopeRegistryStream.BANK_AUTO_MIXER_METER_RANGE_INFO,
                        new SegmentedMeterRgbLed(
                            VectorScopeRegistryStream.BANK_AUTO_MIXER_METER_RANGE_INFO.Segments,
                            Enumerable.Range(0, VectorScopeRegistryStream.BANK_AUTO_MIXER_METER_RANGE_INFO.Segments.Length).Reverse().Select(segment => GetLed(StripElement.AutoMixMeter, stripNum, segment)).ToList(),
                            false)));

                // A single LED at offset 5 of the strip's 32-LED block shows the automix gate
                // state.
                AddControl(
                    new AutoMixGateMeterAssignerControl(
                        "BroadcastChannelTile.Strip.Meter.AutoMixGate",
                        AssignerRegularity.Strip,
                        startOfStrip,
                        0,
                        VectorScopeRegistryStream.AUTO_MIXER_GATE_METER_RANGE_INFO,
                        new AutoMixGateLedMeterDriver(
                            GetLed(
                                StripElement.AutoMixGate,
                                stripNum))));

                // Signal meter LEDs start at offset 6 and are also listed in reverse segment
                // order. The segments must end before offset 20, where the first de-esser LED
                // sits.
                SegmentedMeterRgbLed bankBroadcastMeterAssignerControlDriver = new SegmentedMeterRgbLed(
                        VectorScopeRegistryStream.MASTER_BANK_METER_RANGE_INFO.Segments,
                        Enumerable.Range(0, VectorScopeRegistryStream.MASTER_BANK_METER_RANGE_INFO.Segments.Length).Reverse().Select(segment => GetLed(StripElement.SignalMeter, stripNum, segment)).ToList(),
                        false);
                // Only this signal meter driver goes into m_meterDrivers; the automix and gate
                // drivers are held only by their own controls.
                m_meterDrivers.Add(bankBroadcastMeterAssignerControlDriver);
                ((SegmentedMeterTileLed<RgbLed>)bankBroadcastMeterAssignerControlDriver).SetColourBreaks(VectorScopeRegistryStream.STANDARD_COLOUR_BREAKS);

                // The signal meter control is given the same range info and driver that were set
                // up above.
                AddControl(
                    new SignalMeterAssignerControl(
                        "BroadcastChannelTile.Strip.Meter.Signal",
                        AssignerRegularity.Strip,
                        startOfStrip,
                        0,
                        VectorScopeRegistryStream.MASTER_BANK_METER_RANGE_INFO,
                        bankBroadcastMeterAssignerControlDriver));

                // One driver on the DeEsser1 LED (offset 20) is shared by the mode control and the
                // comp meter control below, so both write the same LED.
                CompLedMeterDriver deEsserDriver = new CompLedMeterDriver(
                    GetLed(
                        StripElement.DeEsser1,
                        stripNum));
                // De-esser mode control writing to the shared DeEsser1 driver.
                AddControl(
                    new DeEsserModeAssignerControl(
                        "BroadcastChannelTile.Strip.Meter.DeEsser1Mode",
                        AssignerRegularity.Strip,
                        startOfStrip,
                        0,
                        deEsserDriver));

                // Comp meter with inverse gain-reduction range info, writing to the same DeEsser1
                // driver.
                AddControl(
                    new CompMeterAssignerControl(
                        "BroadcastChannelTile.Strip.Meter.Comp1",
                        AssignerRegularity.Strip,
                        startOfStrip,
                        0,
                        VectorScopeRegistryStream.GR_INVERSE_METER_RANGE_INFO,
                        deEsserDriver));

                // Gate 1 status on its own LED at offset 21.
                AddControl(
                    new GateStatusMeterAssignerControl(
                        "BroadcastChannelTile.Strip.Meter.Gate1",
                        AssignerRegularity.Strip,
                        startOfStrip,
                        0,
                        VectorScopeRegistryStream.BROADCAST_GATEEXPANDER_METER_RANGE_INFO,
                        new GateLedMeterDriver(
                            GetLed(
                                StripElement.Gate1,
                                stripNum),
                            GateLedMeterDriver.Style.CSeries)));

                // A second shared driver, this one on the DeEsser2 LED (offset 22). It is used by
                // the next mode control and comp meter.
                CompLedMeterDriver articulationDriver = new CompLedMeterDriver(
                    GetLed(
                        StripElement.DeEsser2,
                        stripNum));
                // De-esser mode control writing to the DeEsser2 driver.
                AddControl(
                    new DeEsserModeAssignerControl(
                        "BroadcastChannelTile.Strip.Meter.DeEsser2Mode",
                        AssignerRegularity.Strip,
                        startOfStrip,
                        0,
                        articulationDriver));

                // Comp meter with articulation range info, writing to the DeEsser2 driver.
                AddControl(
                    new CompMeterAssignerControl(
                        "BroadcastChannelTile.Strip.Meter.Comp2",
                        AssignerRegularity.Strip,
                        startOfStrip,
                        0,
                        VectorScopeRegistryStream.ARTICULATION_METER_RANGE_INFO,
                        articulationDriver));

                // Gate 2 status on its LED at offset 23, the last fixed offset in the strip's
                // block.
                AddControl(
                    new GateStatusMeterAssignerControl(
                        "BroadcastChannelTile.Strip.Meter.Gate2",
                        AssignerRegularity.Strip,
                        startOfStrip,
                        0,
                        VectorScopeRegistryStream.INICOM_GATEEXPANDER_METER_RANGE_INFO,
                        new GateLedMeterDriver(
                            GetLed(
                                StripElement.Gate2,
                                stripNum),
                            GateLedMeterDriver.Style.CSeries)));

                // The remote LED is in a bank of eight outside the strip's own block; see
                // GetLedIndex.
                AddControl(
                    new LedAssignerControl(
                        "BroadcastChannelTile.Strip.Remote",
                        AssignerRegularity.Strip,
                        startOfStrip,
                        0,
                        GetLed(
                            StripElement.Remote,
                            stripNum),
                        LedAssignerOutputHandler.Flags.None));

                // The Pfl switch is placed after the strip switch blocks in the switch array; see
                // GetSwitchIndex.
                AddPressModesAssignerControlCreator(
                   new PressModesAssignerControlCreator(
                       this,
                       "BroadcastChannelTile.Strip.PflSwitch",
                       AssignerRegularity.Strip,
                       startOfStrip,
                       0,
                       GetSwitch(
                           StripElement.Pfl,
                           stripNum),
                       GetLed(
                           StripElement.Pfl,
                           stripNum)));
            }
        }

        /// <summary>
        /// Adds the bay-level menu switches, the Menu2 screen and menu bar, and per-bank controls.
        /// Everything is addressed by bayRegular, and the per-bank items also use a bank regular.
        /// </summary>
        private void CreateBayElements(int bayRegular)
        {
            // Bay switches
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this,
                                                                  "BroadcastChannelTile.Bay.Menu1.ArrowLeft",
                                                                  AssignerRegularity.Bay,
                                                                  bayRegular,
                                                                  0,
                                                                  GetSwitch(BayElement.Menu1ArrowLeft),
                                                                  GetLed(BayElement.Menu1ArrowLeft),
                                                                  PressModesAssignerControlCreator.Modes.Latching, LedAssignerOutputHandler.Flags.AutoLedsOnly, PressModesAssignerControlCreator.DelayTime.HalfSecond));

            // Like Menu1 ArrowLeft, this switch is latching with AutoLedsOnly and a half-second
            // delay. No other bay switch passes these last two settings.
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this,
                                                                  "BroadcastChannelTile.Bay.Menu1.ArrowRight",
                                                                  AssignerRegularity.Bay,
                                                                  bayRegular,
                                                                  0,
                                                                  GetSwitch(BayElement.Menu1ArrowRight),
                                                                  GetLed(BayElement.Menu1ArrowRight),
                                                                  PressModesAssignerControlCreator.Modes.Latching, LedAssignerOutputHandler.Flags.AutoLedsOnly, PressModesAssignerControlCreator.DelayTime.HalfSecond));

            // Menu1 Enter is the only bay switch left at the creator's default mode.
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this,
                                                                  "BroadcastChannelTile.Bay.Menu1.Enter",
                                                                  AssignerRegularity.Bay,
                                                                  bayRegular,
                                                                  0,
                                                                  GetSwitch(BayElement.Menu1Enter),
                                                                  GetLed(BayElement.Menu1Enter)));

            // Menu1 Flip is latching.
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this,
                                                                  "BroadcastChannelTile.Bay.Menu1.Flip",
                                                                  AssignerRegularity.Bay,
                                                                  bayRegular,
                                                                  0,
                                                                  GetSwitch(BayElement.Menu1Flip),
                                                                  GetLed(BayElement.Menu1Flip),
                                                                  PressModesAssignerControlCreator.Modes.Latching));

            // Screen
            AddControl(new LayerTileBitmapDisplayControl("BroadcastChannelTile.Bay.Menu2.BitmapDisplay",
                                            AssignerRegularity.Bay,
                                            bayRegular,
                                            0,
                                            m_tileBitmapDisplays[NUM_STRIP_COMPONENTS + 1]));

            // Menu bar
            AddControl(new LedAssignerControl("BroadcastChannelTile.Bay.Menu2.Bar",
                                              AssignerRegularity.Bay,
                                              bayRegular,
                                              0,
                                              GetLed(BayElement.MenuBar),
                                              LedAssignerOutputHandler.Flags.None));

            // Common Bay switches
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this,
                                                                  "BroadcastChannelTile.Bay.Menu2.ArrowLeft",
                                                                  AssignerRegularity.Bay,
                                                                  bayRegular,
                                                                  0,
                                                                  GetSwitch(BayElement.Menu2ArrowLeft),
                                                                  GetLed(BayElement.Menu2ArrowLeft),
                                                                  PressModesAssignerControlCreator.Modes.Latching));

            // Menu2 arrows, Menu and User are latching. Their LEDs run down from 155 to 152.
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this,
                                                                  "BroadcastChannelTile.Bay.Menu2.ArrowRight",
                                                                  AssignerRegularity.Bay,
                                                                  bayRegular,
                                                                  0,
                                                                  GetSwitch(BayElement.Menu2ArrowRight),
                                                                  GetLed(BayElement.Menu2ArrowRight),
                                                                  PressModesAssignerControlCreator.Modes.Latching));

            // Menu2 Menu switch, index 14, LED 153.
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this,
                                                                  "BroadcastChannelTile.Bay.Menu2.Menu",
                                                                  AssignerRegularity.Bay,
                                                                  bayRegular,
                                                                  0,
                                                                  GetSwitch(BayElement.Menu2Menu),
                                                                  GetLed(BayElement.Menu2Menu),
                                                                  PressModesAssignerControlCreator.Modes.Latching));

            // Menu2 User switch, index 15, LED 152.
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this,
                                                                  "BroadcastChannelTile.Bay.Menu2.User",
                                                                  AssignerRegularity.Bay,
                                                                  bayRegular,
                                                                  0,
                                                                  GetSwitch(BayElement.Menu2User),
                                                                  GetLed(BayElement.Menu2User),
                                                                  PressModesAssignerControlCreator.Modes.Latching));

            // Swap uses switch index 0 and LED 151.
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this,
                                                                  "BroadcastChannelTile.Bay.Swap",
                                                                  AssignerRegularity.Bay,
                                                                  bayRegular,
                                                                  0,
                                                                  GetSwitch(BayElement.Swap),
                                                                  GetLed(BayElement.Swap),
                                                                  PressModesAssignerControlCreator.Modes.Latching));

            // Screen uses switch index 1 and LED 150.
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this,
                                                                  "BroadcastChannelTile.Bay.Screen",
                                                                  AssignerRegularity.Bay,
                                                                  bayRegular,
                                                                  0,
                                                                  GetSwitch(BayElement.Screen),
                                                                  GetLed(BayElement.Screen),
                                                                  PressModesAssignerControlCreator.Modes.Latching));

            // Each bank regular gets a bitmap display at 17 + bankRegular, a flag LED and a call
            // switch. The bank regular is passed as the last addressing argument and as the bayNum
            // argument to the index helpers.
            foreach (int bankRegular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.Count))
            {
                // The bank display index is 16 + 1 + bankRegular. Bank regular 2, for example,
                // uses display 19.
                AddControl(new BankTileBitmapDisplayControl(this,
                                      "BroadcastChannelTile.Bay.Bank.BitmapDisplay",
                                      AssignerRegularity.Bay,
                                      bayRegular,
                                      bankRegular,
                                      m_tileBitmapDisplays[NUM_STRIP_COMPONENTS
                                                           + 1
                                                           + bankRegular]));

                // Flag LED at 143 + Min(Count) - bankRegular, so the lowest bank uses 143 and
                // later banks count downward.
                AddControl(new LedAssignerControl("BroadcastChannelTile.Bay.Bank.Flag",
                                                    AssignerRegularity.Bay,
                                                    bayRegular,
                                                    bankRegular,
                                                    GetLed(BayElement.BankFlag, bankRegular),
                                                    LedAssignerOutputHandler.Flags.None));

                // Call switch at 1 + bankRegular. Its LED is 149 + Min(Count) - bankRegular, so
                // the lowest bank's LED is 149 and the LEDs count downward.
                AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this,
                                                                  "BroadcastChannelTile.Bay.Bank.Call",
                                                                  AssignerRegularity.Bay,
                                                                  bayRegular,
                                                                  bankRegular,
                                                                  GetSwitch(BayElement.BankCall, bankRegular),
                                                                  GetLed(BayElement.BankCall, bankRegular),
                                                                  PressModesAssignerControlCreator.Modes.Latching));
            }
        }

        /// <summary>
        /// Registers one test function per strip element and per bay switch with the TestMode
        /// singleton. Each is identified by name, regularity and regular, and the strip functions
        /// use the same global strip numbering as CreateStripElements.
        /// </summary>
        private void TestElements(int bayRegular)
        {
            // Same first-strip formula as CreateStripElements, so test functions line up with the
            // controls' strip regulars.
            int firstIndex = (bayRegular - AssignerRegularityHelper.Min(AssignerRegularity.Bay)) * NUM_STRIP_COMPONENTS + 1;

            // A single shared TestMode instance collects test functions from every tile.
            TestMode TestMode = Singleton<TestMode>.Instance;
            
            for (int stripIndex = 0; stripIndex < NUM_STRIP_COMPONENTS; ++stripIndex)
            {
                // Global strip regular for this pass; bay m gives 1–16, as in CreateStripElements.
                int currentIndex = firstIndex + stripIndex;

                TestMode.AddFunction(new TestPushSwitchFunction(
                    "BroadcastChannelTile.Strip.TestPushSwitchFunction.TopLeftFPSwitch",
                    AssignerRegularity.Strip,
                    currentIndex, 0));

                TestMode.AddFunction(new TestEncoderAndFlagFunction(
                    "BroadcastChannelTile.Strip.TestEncoderFunction",
                    AssignerRegularity.Strip,
                    currentIndex, 0));

                TestMode.AddFunction(new TestPushSwitchFunction(
                    "BroadcastChannelTile.Strip.TestPushSwitchFunction.BottomLeftFPSwitch",
                    AssignerRegularity.Strip,
                    currentIndex, 0));

                TestMode.AddFunction(new TestPushSwitchFunction(
                    "BroadcastChannelTile.Strip.TestPushSwitchFunction.BottomRightFPSwitch",
                    AssignerRegularity.Strip,
                    currentIndex, 0));

                TestMode.AddFunction(new TestPushSwitchFunction(
                    "BroadcastChannelTile.Strip.TestPushSwitchFunction.AflSwitch",
                    AssignerRegularity.Strip,
                    currentIndex, 0));

                TestMode.AddFunction(new TestPushSwitchFunction(
                    "BroadcastChannelTile.Strip.TestPushSwitchFunction.QSwitch",
                    AssignerRegularity.Strip,
                    currentIndex, 0));

                TestMode.AddFunction(new TestPushSwitchFunctionWithExtraLeds(
                    "BroadcastChannelTile.Strip.TestSelectSwitchFunction.SelectSwitch",
                    AssignerRegularity.Strip,
                    currentIndex, 0,
                    1));

                TestMode.AddFunction(new TestPushSwitchFunction(
                    "BroadcastChannelTile.Strip.TestPushSwitchFunction.MuteSwitch",
                    AssignerRegularity.Strip,
                    currentIndex, 0));

                // The fader test uses stripIndex + firstIndex, the same value as currentIndex. It
                // also gets this tile's m_nameID and a true flag.
                TestMode.AddFunction(new TestFaderAndMetersFunction(
                    "BroadcastChannelTile.Strip.TestFaderFunction",
                    AssignerRegularity.Strip,
                    stripIndex + firstIndex,
                    0,
                    m_nameID, true));

                // Added for every strip even when HasBackstopPfl is off and no backstop control
                // exists.
                TestMode.AddFunction(new TestPushSwitchFunction(
                    "BroadcastChannelTile.Strip.TestPushSwitchFunction.BackstopPflSwitch",
                    AssignerRegularity.Strip,
                    currentIndex, 0));

                TestMode.AddFunction(new TestPushSwitchFunction(
                    "BroadcastChannelTile.Strip.TestPushSwitchFunction.PflSwitch",
                    AssignerRegularity.Strip,
                    currentIndex, 0));
            }

            // switch test functions for the bay switches.
            TestMode.AddFunction(new TestPushSwitchFunctionWithExtraLeds(
            "BroadcastChannelTile.Bay.TestPushSwitchFunction.Menu1.ArrowLeft",
            AssignerRegularity.Bay,
            bayRegular, 0,
            1));

            // Of the bay switches, only Menu1 ArrowLeft and the two Menu2 arrows use the extra-LED
            // variant with an argument of 1.
            TestMode.AddFunction(new TestPushSwitchFunction(
                "BroadcastChannelTile.Bay.TestPushSwitchFunction.Menu1.ArrowRight",
                AssignerRegularity.Bay,
                bayRegular, 0));

            TestMode.AddFunction(new TestPushSwitchFunction(
                "BroadcastChannelTile.Bay.TestPushSwitchFunction.Menu1.Enter",
                AssignerRegularity.Bay,
                bayRegular, 0));

            TestMode.AddFunction(new TestPushSwitchFunction(
                "BroadcastChannelTile.Bay.TestPushSwitchFunction.Menu1.Flip",
                AssignerRegularity.Bay,
                bayRegular, 0));

            TestMode.AddFunction(new TestPushSwitchFunctionWithExtraLeds(
                "BroadcastChannelTile.Bay.TestPushSwitchFunction.Menu2.ArrowLeft",
                AssignerRegularity.Bay,
                bayRegular, 0,
                1));

            TestMode.AddFunction(new TestPushSwitchFunctionWithExtraLeds(
                "BroadcastChannelTile.Bay.TestPushSwitchFunction.Menu2.ArrowRight",
                AssignerRegularity.Bay,
                bayRegular, 0,
                1));

            TestMode.AddFunction(new TestPushSwitchFunction(
                "BroadcastChannelTile.Bay.TestPushSwitchFunction.Menu2.Menu",
                AssignerRegularity.Bay,
                bayRegular, 0));

            TestMode.AddFunction(new TestPushSwitchFunction(
                "BroadcastChannelTile.Bay.TestPushSwitchFunction.Menu2.User",
                AssignerRegularity.Bay,
                bayRegular, 0));

            TestMode.AddFunction(new TestPushSwitchFunction(
                "BroadcastChannelTile.Bay.TestPushSwitchFunction.Bay.Swap",
                AssignerRegularity.Bay,
                bayRegular, 0));

            TestMode.AddFunction(new TestPushSwitchFunction(
                "BroadcastChannelTile.Bay.TestPushSwitchFunction.Bay.Screen",
                AssignerRegularity.Bay,
                bayRegular, 0));

            // Same bank regulars as CreateBayElements. Each bank's call test uses the extra-LED
            // variant with an argument of 2.
            foreach (int bankRegular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.Count))
            {
                TestMode.AddFunction(new TestPushSwitchFunctionWithExtraLeds(
                    "BroadcastChannelTile.Bay.TestPushSwitchFunction.Bank.Call",
                    AssignerRegularity.Bay,
                    bayRegular, bankRegular,
                    2));
            }
        }

        /// <summary>
        /// Supplies the subtype that FillTileValueEventArgs expects. If a different type reaches
        /// that method, its as-cast yields null and the strip fields are skipped.
        /// </summary>
        protected override TileValueEventArgs CreateTileValueEventArgs()
        {
            return new ChanTileValueEventArgs();
        }

        /// <summary>
        /// The base class fills the common fields first. Then the bay regular and strip range are
        /// added when the args are the channel subtype and the tile's bay can be found.
        /// </summary>
        protected override void FillTileValueEventArgs(TileValueEventArgs tvea)
        {
            base.FillTileValueEventArgs(tvea);

            ChanTileValueEventArgs ctvea = tvea as ChanTileValueEventArgs;

            if (ctvea != null)
            {
                // Looks up the bay from the tile ID in the hardware configuration store. A null
                // result means the tile is not mapped to a bay.
                int? bayRegular = PRIRORA.RalneRen.Platform.ConsoleHardwareConfiguration.ConsoleHardwareConfigStore.GetBayRegularFromTileId(base.TileId);

                if (bayRegular != null)
                {
                    // Zero-based bay position, used for the strip offset below.
                    int zeroBasedBayRegular = bayRegular.Value - AssignerRegularityHelper.Min(AssignerRegularity.Bay);

                    ctvea.BayRegular = bayRegular.Value;
                    ctvea.NumStrips = NUM_STRIP_COMPONENTS;
                    // Matches firstStripIndex in CreateStripElements. A bay one above the minimum
                    // gives an offset of 17 with 16 strips.
                    ctvea.StripOffset = zeroBasedBayRegular * NUM_STRIP_COMPONENTS + 1;
                }
                else
                {
                    // The tile ID is logged as four hex digits, for example 0x002a for 42. The
                    // BayRegular, NumStrips and StripOffset fields are left as they were.
                    TraceSource.TraceEvent(TraceEventType.Error, 0, "FillTileValueEventArgs: Failed to fill in info as cannot find bay regular for tile ID 0x{0:x4}", base.TileId);
                }
            }
        }

        /// <summary>
        /// Resolves a strip element to its push switch. Passing an LED-only element hits the assert
        /// in GetSwitchIndex and falls back to switch 0.
        /// </summary>
        private TileInput GetSwitch(StripElement switchName, int stripNum)
        {
            int inputIndex = GetSwitchIndex(switchName, stripNum);
            return m_pushSwitches[inputIndex];
        }

        /// <summary>
        /// Resolves a strip element to its RGB LED. subledNum picks a segment and must be given for
        /// AutoMixMeter and SignalMeter.
        /// </summary>
        private RgbLed GetLed(StripElement ledName, int stripNum, int? subledNum = null)
        {
            int ledIndex = GetLedIndex(ledName, stripNum, subledNum);
            return m_rgbLeds[ledIndex];
        }

        /// <summary>
        /// Strip switches come in blocks of eight, in reverse strip order, starting at 16. Strip 15
        /// uses 16–23 and strip 0 uses 136–143. For example, strip 3's Select switch is (15 - 3) *
        /// 8 + 22 = 118.
        /// </summary>
        private static int GetSwitchIndex(StripElement switchName, int stripNum)
        {
            // Reversing the strip number puts strip 15's block lowest in the array.
            int baseIndex = (15 - stripNum) * 8;
            switch (switchName)
            {
                case StripElement.TopLeftFP: return baseIndex + 16;
                case StripElement.Encoder: return baseIndex + 17;
                case StripElement.BottomLeftFP: return baseIndex + 18;
                case StripElement.BottomRightFP: return baseIndex + 19;
                case StripElement.Afl: return baseIndex + 20;
                case StripElement.Q: return baseIndex + 21;
                case StripElement.Select: return baseIndex + 22;
                case StripElement.Mute: return baseIndex + 23;
                // Pfl switches sit after the strip blocks in two runs: strips 0–7 use 144–151 and
                // strips 8–15 use 160–167, because 152 + stripNum starts at 160.
                case StripElement.Pfl: return stripNum < 8 ? 144 + stripNum : 152 + stripNum;
                // In a build where the assert does not stop execution, an unmapped element returns
                // index 0, the Swap switch.
                default: PriroraAssert.Assert(false, "GetSwitchIndex - unhandled strip element."); return 0;
            }
        }

        /// <summary>
        /// Strip button LEDs share the same reversed blocks of eight as the switches, starting at 0
        /// rather than 16. Offsets 0–5 and 7 are mapped here, and offset 6 is not used by any
        /// element. The other elements map into fixed ranges or into a per-strip 32-LED block
        /// starting at 192.
        /// </summary>
        private static int GetLedIndex(StripElement ledName, int stripNum, int? subledNum = null)
        {
            // Strip 15's block is 0–7 and strip 0's is 120–127. For example, strip 0's Mute LED is
            // 120.
            int baseIndex = (15 - stripNum) * 8;
            switch (ledName)
            {
                case StripElement.Mute: return baseIndex + 0;
                case StripElement.Select: return baseIndex + 1;
                case StripElement.Q: return baseIndex + 2;
                case StripElement.Afl: return baseIndex + 3;
                case StripElement.TopLeftFP: return baseIndex + 7;
                case StripElement.Encoder:
                    // Encoder LEDs run 176–191 in reverse: strip 0 uses 191 and strip 15 uses 176.
                    int reverseStripNum = 15 - stripNum;
                    return 176 + reverseStripNum;
                case StripElement.BottomLeftFP: return baseIndex + 5;
                case StripElement.BottomRightFP: return baseIndex + 4;
                // Pfl LEDs use offsets 24–31 of other strips' 32-LED blocks. Strips 0–7 map to
                // 280–287 (strip 2's block) and strips 8–15 to 536–543 (strip 10's block).
                case StripElement.Pfl: return stripNum < 8 ? 280 + stripNum : 528 + stripNum;
                case StripElement.FaderFlag:
                    // groupStart rounds down to a multiple of four. For example, strip 5 gives 4.
                    int groupStart = stripNum / 4 * 4;
                    // The order is kept within each group of four, but the groups are reversed.
                    // Strips 0–3 map to 172–175, 4–7 to 168–171, 8–11 to 164–167 and 12–15 to
                    // 160–163. For strip 5: 15 - (4 + 2) = 9, so the LED is 169.
                    int reversedIndex = 15 - (groupStart + (3 - stripNum % 4));
                    return 160 + reversedIndex;
                // Fader RGB LEDs also use offsets 24–31: strips 0–7 map to 248–255 (strip 1's
                // block) and strips 8–15 to 504–511 (strip 9's block).
                case StripElement.FaderRgb: return stripNum < 8 ? 248 + stripNum : 496 + stripNum;
                // The automix meter uses offsets 0–4 of the strip's block. For example, strip 1,
                // segment 2 is 192 + 32 + 2 = 226. A null subledNum throws
                // InvalidOperationException on .Value.
                case StripElement.AutoMixMeter: return 192 + stripNum * CHANNEL_COUNT + subledNum.Value;
                // The automix gate LED is at offset 5.
                case StripElement.AutoMixGate: return 197 + stripNum * CHANNEL_COUNT;
                // The signal meter starts at offset 6 and needs a non-null subledNum.
                case StripElement.SignalMeter: return 198 + stripNum * CHANNEL_COUNT + subledNum.Value;
                // Offsets 20–23 hold the de-esser and gate LEDs. For strip 15, Gate2 at 215 + 480
                // = 695 is the last LED allocated.
                case StripElement.DeEsser1: return 212 + stripNum * CHANNEL_COUNT;
                case StripElement.Gate1: return 213 + stripNum * CHANNEL_COUNT;
                case StripElement.DeEsser2: return 214 + stripNum * CHANNEL_COUNT;
                case StripElement.Gate2: return 215 + stripNum * CHANNEL_COUNT;
                // Remote LEDs use offsets 24–31 too: strips 0–7 map to 216–223 (strip 0's block)
                // and strips 8–15 to 472–479 (strip 8's block).
                case StripElement.Remote: return stripNum < 8 ? 216 + stripNum : 464 + stripNum;
                // In a build where the assert does not stop execution, an unmapped element returns
                // LED 0, strip 15's Mute LED.
                default: PriroraAssert.Assert(false, "GetLedIndex - unhandled strip element."); return 0;
            }
        }

        /// <summary>
        /// bayNum defaults to 1 and matters only for BankCall, where callers pass the bank regular.
        /// </summary>
        private TileInput GetSwitch(BayElement switchName, int bayNum = 1)
        {
            int inputIndex = GetSwitchIndex(switchName, bayNum);
            return m_pushSwitches[inputIndex];
        }

        /// <summary>
        /// bayNum defaults to 1 and matters only for BankCall and BankFlag, where callers pass the
        /// bank regular.
        /// </summary>
        private RgbLed GetLed(BayElement ledName, int bayNum = 1)
        {
            int ledIndex = GetLedIndex(ledName, bayNum);
            return m_rgbLeds[ledIndex];
        }

        /// <summary>
        /// Bay switches occupy the low indices below the strip blocks. Swap and Screen are 0 and 1,
        /// bank calls are 1 + bank, and the menu keys are 8–15.
        /// </summary>
        private static int GetSwitchIndex(BayElement switchName, int bayNum = 1)
        {
            switch (switchName)
            {
                case BayElement.Menu1ArrowLeft: return 8;
                case BayElement.Menu1ArrowRight: return 9;
                case BayElement.Menu1Enter: return 10;
                case BayElement.Menu1Flip: return 11;
                case BayElement.Menu2ArrowLeft: return 12;
                case BayElement.Menu2ArrowRight: return 13;
                case BayElement.Menu2Menu: return 14;
                case BayElement.Menu2User: return 15;
                case BayElement.Swap: return 0;
                case BayElement.Screen: return 1;
                // Bank regular 1 maps to switch 2. Bank calls must stay below 8 to avoid the Menu1
                // switches.
                case BayElement.BankCall: return 1 + bayNum;
                default: PriroraAssert.Assert(false, "GetSwitchIndex - unhandled bay element."); return 0;
            }
        }

        /// <summary>
        /// Bay LEDs fill 128–159 between the strip button LEDs and the fader flags. The menu keys
        /// count down from 159, Swap and Screen are 151 and 150, and bank call and flag LEDs count
        /// down from 149 and 143.
        /// </summary>
        private static int GetLedIndex(BayElement ledName, int bayNum = 1)
        {
            switch (ledName)
            {
                case BayElement.Menu1ArrowLeft: return 159;
                case BayElement.Menu1ArrowRight: return 158;
                case BayElement.Menu1Enter: return 157;
                case BayElement.Menu1Flip: return 156;
                case BayElement.Menu2ArrowLeft: return 155;
                case BayElement.Menu2ArrowRight: return 154;
                case BayElement.Menu2Menu: return 153;
                case BayElement.Menu2User: return 152;
                case BayElement.MenuBar: return 135;
                case BayElement.Swap: return 151;
                case BayElement.Screen: return 150;
                // Offset from the minimum Count regular, so the lowest bank uses 149. Five banks
                // would use 149 down to 145, which must stay above the first flag LED at 143.
                case BayElement.BankCall: return 149 + AssignerRegularityHelper.Min(AssignerRegularity.Count) - bayNum;
                // The lowest bank's flag is 143, with later banks counting down. They must stay
                // above the menu bar LED at 135.
                case BayElement.BankFlag: return 143 + AssignerRegularityHelper.Min(AssignerRegularity.Count) - bayNum;
                default: PriroraAssert.Assert(false, "GetLedIndex - unhandled bay element."); return 0;
            }
        }

        /// <summary>
        /// 137 is the number GetSwitchIndex returns for strip 0's encoder switch: (15 - 0) * 8 +
        /// 17.
        /// </summary>
        int ICanConfigureOledDisplays.ConfigureNextDisplaySwitch { get { return 137; } }
        /// <summary>
        /// 129 is the number GetSwitchIndex returns for strip 1's encoder switch: (15 - 1) * 8 +
        /// 17.
        /// </summary>
        int ICanConfigureOledDisplays.ResetAllDisplaysSwitch { get { return 129; } }
        /// <summary>
        /// Accepts every index, so no OLED index is rejected for this tile.
        /// </summary>
        bool ICanConfigureOledDisplays.IsValidOledIndex(int oledIndex) { return true; }
    }
}
