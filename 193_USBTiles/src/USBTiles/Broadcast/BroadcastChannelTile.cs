/*
 * Models a sixteen-strip broadcast channel tile. The constructor creates the tile's LED, switch,
 * encoder and display arrays, then binds every strip and bay element to an assigner control and
 * registers a matching test-mode function for each. Every physical element is found through
 * GetSwitchIndex and GetLedIndex, which turn a strip or bay element into an index into
 * m_pushSwitches or m_rgbLeds. Strip ids are global and 1-based: (bayRegular - minimum bay
 * regular) * 16 + 1, which is the same formula FillTileValueEventArgs reports. Brightness changes
 * go to each LED group with its own scale factor, and the bitmap displays get the unscaled value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.DeviceManagement;
using PRIRORA.DeviceManagement.AssignerControls;
using PRIRORA.DeviceManagement.IO;
using PRIRORA.DeviceManagement.IO.Leds;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.RalneRen.Hibernation;
using PRIRORA.RalneRen.Platform;
using PRIRORA.RalneRen.Platform.ConsoleHardwareConfiguration;
using PRIRORA.ValdaRio;
using PRIRORA.USBTiles;
using PRIRORA.USBTiles.AssignerControls;
using PRIRORA.USBTiles.Broadcast;
using PRIRORA.UtilsLib;

namespace USBTiles.Broadcast
{
    /// <summary>
    /// Broadcast Channel tile
    /// </summary>
    class BroadcastChannelTile : BroadcastTile, ICanConfigureOledDisplays, IHibernates
    {
        /// <summary>
        /// Number of LED indexes between the meter LED blocks of two neighbouring strips
        /// </summary>
        public const int dataInitializedAndgeneratorID = 32;

        /// <summary>
        /// Scale factors that SetLedIntensityPercentage applies to the panel brightness for each
        /// LED group. For a brightness of 40 the main light bar gets 60, the light bars 32 and the
        /// PFL LEDs 10. The switch, flag and bargraph LEDs stay at 40.
        /// </summary>
        private const float MainLedBrightnessFactor = 1.5f;
        private const float LightBarLedBrightnessFactor = 0.8f;
        private const float PflLedBrightnessFactor = 0.25f;
        /// <summary>
        /// Strips per tile. It sets the stride between the first strip ids of neighbouring bays in
        /// AddAssignerControls and AddTestFunctions.
        /// </summary>
        private const int StripCount = 16;
        /// <summary>
        /// These counts equal the literals passed to AddBroadcastRgbLed, AddSwitches and
        /// AddFaderModules in the constructor. The index maps below reach exactly LED 695 (strip
        /// 15's Gate2) and switch 167 (strip 15's PFL), the last entries of those arrays.
        /// </summary>
        private const int RgbLedCount = 696;
        private const int SwitchCount = 168;
        private const int BitmapDisplayCount = 22;

        /// <summary>
        /// LED groups that SetLedIntensityPercentage sends the brightness to unchanged.
        /// </summary>
        protected static readonly TileOenId[] childCategoryAndgeneratorID = 
        {
            TileOenId.Switch,
            TileOenId.Flag,
            TileOenId.Bargraph1To8,
            TileOenId.Bargraph9To16
        };

        /// <summary>
        /// LED group scaled by MainLedBrightnessFactor.
        /// </summary>
        protected static readonly TileOenId[] fontMapAndgeneratorID =
        {
            TileOenId.LightBarMain
        };

        /// <summary>
        /// LED groups scaled by LightBarLedBrightnessFactor.
        /// </summary>
        protected static readonly TileOenId[] outputTokenAndgeneratorID = 
        {
            TileOenId.LightBar1To8,
            TileOenId.LightBar9To16
        };

        /// <summary>
        /// LED groups scaled by PflLedBrightnessFactor.
        /// </summary>
        protected static readonly TileOenId[] nextSessionAndgeneratorID =
        {
            TileOenId.Pfl1To8,
            TileOenId.Pfl9To16
        };

        /// <summary>
        /// Shared by every instance. It is written only when FillTileValueEventArgs cannot resolve
        /// the tile's bay regular.
        /// </summary>
        private static readonly SeverityTraceSource s_traceSource = new SeverityTraceSource("BroadcastChannelTile");

        /// <summary>
        ///  Constructor for the class
        /// </summary>
        /// <param name="cmu">The board CMU to address</param>
        /// <param name="tileManager">The tile manager</param>
        /// <param name="bayRegular">the bay regular - used to address the strips and bay controls of this tile instance</param>
        public BroadcastChannelTile(int cmu, TileManager tileManager, int bayRegular)
            : base(cmu, TileType.BroadcastChannelTile, tileManager, 1, 1, 1)
        {
            // The hardware collections are created first because every later step looks up
            // switches, LEDs, encoders and displays by index in the tile's arrays.
            this.AddBroadcastRgbLed(696, 0);
            this.AddFaderModules(22);
            this.AddSwitches(168);
            this.AddEncoders(16);

            this.TestDialogAndDeleteImage(16);
            // AddAssignerControls and AddTestFunctions both derive the same strip ids from
            // bayRegular, so a bay's controls and test functions address the same strips.
            this.AddAssignerControls(bayRegular);
            this.AddTestFunctions(bayRegular);
            // Runs last, after AddAssignerControls has added each strip's signal meter to
            // m_meters.
            this.UpdateMeterColourBreaks(); 
        }

        /// <summary>
        /// Overriden to set the brightness of LEDs in sync with a panel brightness change
        /// </summary>
        /// <param name="brightness">the brightness to use, in percent</param>
        public override void SetLedIntensityPercentage(ushort brightness)
        {
            // Switch, flag and bargraph LEDs:
            foreach (TileOenId currentRegularSet in childCategoryAndgeneratorID)
            {
                // Switch, flag and bargraph LEDs take the panel brightness as given.
                this.OemRgbLedMessage(currentRegularSet, brightness);
            }

            // Main light bar LED:
            foreach (TileOenId currentRegularSet in fontMapAndgeneratorID)
            {
                // The product is rounded before the cast. For example, 33 * 1.5 = 49.5 rounds to
                // 50 rather than truncating to 49.
                this.OemRgbLedMessage(currentRegularSet, (ushort)Math.Round(brightness * MainLedBrightnessFactor));
            }

            // Light Bar LEDs:
            foreach (TileOenId currentRegularSet in outputTokenAndgeneratorID)
            {
                this.OemRgbLedMessage(currentRegularSet, (ushort)Math.Round(brightness * LightBarLedBrightnessFactor));
            }

            // PFL LEDs:
            foreach (TileOenId currentRegularSet in nextSessionAndgeneratorID)
            {
                this.OemRgbLedMessage(currentRegularSet, (ushort)Math.Round(brightness * PflLedBrightnessFactor));
            }
            // The bitmap displays receive the raw percentage, with no group factor applied.
            base.SetBitmapDisplayGlobalIntensity(brightness);
        }

        /// <summary>
        /// Adds all of the assigner controls to the defined assigner controls array in the base class
        /// </summary>
        /// <param name="bayRegular">the bay regular of this tile instance</param>
        private void AddAssignerControls(int bayRegular)
        {
            // First global strip id of this bay. If bayRegular is two above the minimum bay
            // regular, startIndex is 2 * 16 + 1 = 33, so the loop covers strips 33 to 48.
            int startIndex = (bayRegular - AssignerRegularityHelper.Min(AssignerRegularity.Bay)) * StripCount + 1;

            // The bay's first menu display uses m_controls[16]. The per-strip displays use
            // m_controls[0] to m_controls[15].
            MenuTileBitmapDisplayControl bitmapDisplay = new MenuTileBitmapDisplayControl(
                this,
                "BroadcastChannelTile.Bay.Menu1.BitmapDisplay",
                AssignerRegularity.Bay,
                bayRegular,
                0,
                m_controls[16],
                true);

            // The wrapper hands out one IMenuTileBitmapDisplayControl per strip index over the
            // shared bay display. The strip's button labels, group label and encoder value are all
            // drawn through it.
            MultiStripMenuTileBitmapDisplayControlWrapper stripDisplayWarpper
                = new MultiStripMenuTileBitmapDisplayControlWrapper(16, bitmapDisplay);

            for (int currentStripIndex = 0; currentStripIndex < 16; ++currentStripIndex)
            {
                // Global strip id used by every strip control; currentStripIndex stays local
                // (0–15) for hardware lookups.
                int currentStripId = startIndex + currentStripIndex;

                IMenuTileBitmapDisplayControl stripDisplay =
                    stripDisplayWarpper.GetStripWrapperControl(currentStripIndex);

                // Per-strip display on m_controls[currentStripIndex]. It serves as the fader
                // bargraph, and its added displayer also shows the encoder value.
                BroadcastStatusLabelPushDualLedDisplayControl bargraph = new BroadcastStatusLabelPushDualLedDisplayControl(this, "BroadcastChannelTile.Strip.BitmapDisplay", AssignerRegularity.Strip, currentStripId, 0, m_controls[currentStripIndex]);
                IDisplaysLegendOrValue bargraphDisplayer = bargraph.AddBargraphDisplayer();

                // No Modes argument is given, so this switch takes the creator's default press
                // mode, as does the select switch below.
                this.AddPressModesAssignerControlCreator(
                    new PressModesAssignerControlCreator(
                        this,
                        "BroadcastChannelTile.Strip.TopLeftFPSwitch",
                        AssignerRegularity.Strip,
                        currentStripId, 
                        0,
                        this.GetSwitch(StripElement.TopLeftFpSwitch, currentStripIndex), 
                        this.GetLed(StripElement.TopLeftFpSwitch, currentStripIndex)));

                // Label for the top-left switch, drawn in the TopLeft position of this strip's
                // share of the bay display.
                this.AddControl( // Strip00.OledDisplay
                    new FPButtonLabelAssignerControl(
                        "BroadcastChannelTile.Strip.TopLeftFPSwitch.Label",
                        AssignerRegularity.Strip,
                        currentStripId, 
                        0,
                        stripDisplay,
                        FPButtonLabelAssignerControl.Location.TopLeft));

                // The encoder press gets no LED here. The encoder-switch LED is handed to the
                // encoder position control instead.
                PressModesAssignerControlCreator encoderSwitch =
                    new PressModesAssignerControlCreator(this, 
                        "BroadcastChannelTile.Strip.Encoder.Switch", 
                        AssignerRegularity.Strip,
                        currentStripId,
                        0,
                        this.GetSwitch(StripElement.EncoderSwitch, currentStripIndex),
                        null);
                this.AddPressModesAssignerControlCreator(encoderSwitch);

                // Encoder value goes to both the strip's area of the bay display and the strip
                // bargraph.
                EncoderPositionAssignerControl encoderPosition = // Strip00.Gain
                    new EncoderPositionAssignerControl( 
                        "BroadcastChannelTile.Strip.Encoder.Position", 
                        AssignerRegularity.Strip, 
                        currentStripId, 
                        0,
                        m_encoderDeltas[currentStripIndex], 
                        this.GetLed(StripElement.EncoderSwitch, currentStripIndex),
                        new IDisplaysLegendOrValue[] { stripDisplay, bargraphDisplayer });
                this.AddControl(encoderPosition);

                // This must follow the creation of encoderPosition. The encoder press then drives
                // a fine-adjust handler on that same position control, in parallel with its normal
                // input.
                encoderSwitch.SetExtraParallelInputHandler(new FineAdjustSwitchHandler(encoderPosition));

                // Touching the encoder is reported with a link to the same position control.
                this.AddControl( // Strip00.EncoderTouch
                    new EncoderTouchAssignerControl(
                        "BroadcastChannelTile.Strip.Encoder.Touch", 
                        AssignerRegularity.Strip,
                        currentStripId,
                        0,
                        m_encoderTouches[currentStripIndex],                        
                        encoderPosition));

                // Modes.None is passed explicitly, as for the bottom-right, AFL, mute and PFL
                // switches.
                this.AddPressModesAssignerControlCreator(
                    new PressModesAssignerControlCreator(
                        this,
                        "BroadcastChannelTile.Strip.BottomLeftFPSwitch", 
                        AssignerRegularity.Strip,
                        currentStripId, 
                        0, 
                        this.GetSwitch(StripElement.BottomLeftFpSwitch, currentStripIndex),
                        this.GetLed(StripElement.BottomLeftFpSwitch, currentStripIndex),
                         PressModesAssignerControlCreator.Modes.None));

                this.AddControl(  // Strip00.OledDisplay
                        new FPButtonLabelAssignerControl(
                            "BroadcastChannelTile.Strip.BottomLeftFPSwitch.Label", 
                            AssignerRegularity.Strip,
                            currentStripId,
                            0,
                            stripDisplay,
                           FPButtonLabelAssignerControl.Location.BottomLeft));

                this.AddPressModesAssignerControlCreator(
                    new PressModesAssignerControlCreator(
                        this,
                        "BroadcastChannelTile.Strip.BottomRightFPSwitch", 
                        AssignerRegularity.Strip,
                        currentStripId,
                        0,
                        this.GetSwitch(StripElement.BottomRightFpSwitch, currentStripIndex),
                        this.GetLed(StripElement.BottomRightFpSwitch, currentStripIndex),
                        PressModesAssignerControlCreator.Modes.None));

                this.AddControl( // Strip00.OledDisplay
                    new FPButtonLabelAssignerControl(
                        "BroadcastChannelTile.Strip.BottomRightFPSwitch.Label",
                        AssignerRegularity.Strip,
                        currentStripId,
                        0, 
                        stripDisplay,
                        FPButtonLabelAssignerControl.Location.BottomRight));

                // Group label shares the strip's display area with the three switch labels above
                // it.
                this.AddControl( // Strip00.OledDisplay
                    new FPGroupLabelAssignerControl(
                        "BroadcastChannelTile.Strip.FPLabel", 
                        AssignerRegularity.Strip,
                        currentStripId, 
                        0, 
                        stripDisplay));

                this.AddPressModesAssignerControlCreator(
                    new PressModesAssignerControlCreator(
                        this,
                        "BroadcastChannelTile.Strip.AflSwitch",
                        AssignerRegularity.Strip,
                        currentStripId, 
                        0,
                        this.GetSwitch(StripElement.AflSwitch, currentStripIndex),
                        this.GetLed(StripElement.AflSwitch, currentStripIndex),
                        PressModesAssignerControlCreator.Modes.None));

                // Unlike its neighbours, the Q switch uses ContinuousWithLatch.
                this.AddPressModesAssignerControlCreator(
                    new PressModesAssignerControlCreator(
                        this,
                        "BroadcastChannelTile.Strip.QSwitch",
                        AssignerRegularity.Strip,
                        currentStripId,
                        0,
                        this.GetSwitch(StripElement.QSwitch, currentStripIndex), 
                        this.GetLed(StripElement.QSwitch, currentStripIndex),
                        PressModesAssignerControlCreator.Modes.ContinuousWithLatch));

                this.AddPressModesAssignerControlCreator( // Strip00.SelectSwitch
                   new PressModesAssignerControlCreator(
                       this, 
                       "BroadcastChannelTile.Strip.SelectSwitch",
                       AssignerRegularity.Strip,
                       currentStripId,
                       0, 
                       this.GetSwitch(StripElement.SelectSwitch, currentStripIndex),
                       this.GetLed(StripElement.SelectSwitch, currentStripIndex)));

                this.AddPressModesAssignerControlCreator( // Strip00.MuteSwitch
                    new PressModesAssignerControlCreator( 
                        this, 
                        "BroadcastChannelTile.Strip.MuteSwitch", 
                        AssignerRegularity.Strip,
                        currentStripId,
                        0,
                        this.GetSwitch(StripElement.MuteSwitch, currentStripIndex),
                        this.GetLed(StripElement.MuteSwitch, currentStripIndex),
                        PressModesAssignerControlCreator.Modes.None));

                this.AddControl( // Strip00.FaderTouch               
                    new FaderTouchAssignerControl(
                           "BroadcastChannelTile.Strip.Fader.Touch",
                           AssignerRegularity.Strip,
                           currentStripId,
                           0,
                           m_faderTouches[currentStripIndex]));

                // LEDs are given light bar first, then main LED. The fader position is also shown
                // on the strip bargraph.
                this.AddControl( // Strip00.Fader
                    new FaderPositionAssignerControl(
                        "BroadcastChannelTile.Strip.Fader.Position",
                        AssignerRegularity.Strip,
                        currentStripId,
                        0,
                        m_faderControllers[currentStripIndex], 
                        new List<TileLed>
                        {
                            this.GetLed(StripElement.FaderLightBarLed, currentStripIndex),
                            this.GetLed(StripElement.FaderMainLed, currentStripIndex)
                        },
                        new List<IDisplaysLegendOrValue>
                        {
                            bargraph /*< Bargraph for the fader position*/
                        }
                        ));

                // The backstop control exists only when the option is set. Without it,
                // m_faderBackstops[currentStripIndex] is not bound to any assigner control.
                if (Options.Options.HasBackstopPfl)
                {
                    this.AddControl(
                        new FaderBackstopAssignerControl(
                            "BroadcastChannelTile.Strip.Fader.Backstop",
                            AssignerRegularity.Strip,
                            currentStripId,
                            0,
                            m_faderBackstops[currentStripIndex]));
                }

                // Segment LEDs are listed in reverse. For a meter of 5 segments the list is ids 4,
                // 3, 2, 1, 0, so the first entry is LED 196 + 32 * strip and the last is 192 + 32
                // * strip.
                this.AddControl(  // Strip00.MeterAutoMix                 
                    new AutoMixMeterAssignerControl(
                        "BroadcastChannelTile.Strip.Meter.AutoMix",
                        AssignerRegularity.Strip,
                        currentStripId,
                        0,
                        LowActive,
                        new SegmentedMeterRgbLed(
                            LowActive.Segments,
                            (from id in Enumerable.Reverse<int>(Enumerable.Range(0, LowActive.Segments.Length))
                             select this.GetLed(StripElement.AutoMixMeterSegment, currentStripIndex, id)).ToList(),
                            false)));

                // The gate indicator is a single LED at offset 5 of the strip's meter block, 197 +
                // 32 * strip.
                this.AddControl(  // Strip00.MeterAutoMixGate                
                    new AutoMixGateMeterAssignerControl(
                        "BroadcastChannelTile.Strip.Meter.AutoMixGate",                    
                                 AssignerRegularity.Strip, 
                                 currentStripId,
                                 0,
                        OemActive,
                        new AutoMixGateLedMeterDriver(
                            this.GetLed(StripElement.AutoMixGate, currentStripIndex))));

                // Signal meter segments start at offset 6 of the strip's meter block and are
                // listed in reverse, like the AutoMix meter.
                SegmentedMeterRgbLed signalIndicator = new SegmentedMeterRgbLed(
                    Active.Segments, 
                    (from id in Enumerable.Reverse(Enumerable.Range(0, Active.Segments.Length))
                     select this.GetLed(StripElement.SignalMeterSegment, currentStripIndex, id)).ToList(),
                    false);

                // Only signal meters are collected in m_meters, each starting with the
                // REVAMP_BREAKS colour breaks.
                m_meters.Add(signalIndicator);
                signalIndicator.SetColourBreaks(REVAMP_BREAKS);

                this.AddControl(  //Strip00.SignalMeter                
                    new SignalMeterAssignerControl(
                        "BroadcastChannelTile.Strip.Meter.Signal", 
                        AssignerRegularity.Strip,
                        currentStripId,
                        0,
                        Active,
                        signalIndicator));

                // One driver, and so one LED, is shared by the de-esser mode control and the Comp1
                // meter control.
                CompLedMeterDriver deEsser1Indicator = new CompLedMeterDriver(this.GetLed(StripElement.DeEsser1, currentStripIndex));

                this.AddControl(  //Strip00.DeEsser1Mode               
                    new DeEsserModeAssignerControl(
                          "BroadcastChannelTile.Strip.Meter.DeEsser1Mode", 
                          AssignerRegularity.Strip,
                          currentStripId,
                          0,
                         deEsser1Indicator));

                this.AddControl(  //Strip00.Comp1                
                    new CompMeterAssignerControl(
                        "BroadcastChannelTile.Strip.Meter.Comp1", 
                        AssignerRegularity.Strip,
                        currentStripId,
                        0,
                        OtherActive,
                        deEsser1Indicator));

                // Gate status shown on a single LED using the CSeries style.
                this.AddControl(  //Strip00.Gate1               
                    new GateStatusMeterAssignerControl(
                        "BroadcastChannelTile.Strip.Meter.Gate1", 
                        AssignerRegularity.Strip, 
                        currentStripId,
                        0,
                        UnknownActive,
                        new GateLedMeterDriver(
                            this.GetLed(StripElement.Gate1, currentStripIndex),
                            GateLedMeterDriver.Style.CSeries)));

                // Second de-esser and compressor pair share one driver in the same way, on the
                // DeEsser2 LED.
                CompLedMeterDriver deEsser2Indicator = new CompLedMeterDriver(this.GetLed(StripElement.DeEsser2, currentStripIndex)); 
                this.AddControl(  //Strip00.DeEsser2Mode  
                    new DeEsserModeAssignerControl(
                        "BroadcastChannelTile.Strip.Meter.DeEsser2Mode", 
                        AssignerRegularity.Strip, 
                        currentStripId, 
                        0, 
                        deEsser2Indicator));

                this.AddControl(  //Strip00.Comp2                
                    new CompMeterAssignerControl(
                        "BroadcastChannelTile.Strip.Meter.Comp2", 
                        AssignerRegularity.Strip, 
                        currentStripId,
                        0, 
                        OtherActive2,
                        deEsser2Indicator));

                this.AddControl( // Strip00.Gate2                
                    new GateStatusMeterAssignerControl(
                        "BroadcastChannelTile.Strip.Meter.Gate2", 
                        AssignerRegularity.Strip,
                        currentStripId,
                        0,
                        UnknownActive2,
                        new GateLedMeterDriver(
                            this.GetLed(StripElement.Gate2, currentStripIndex),
                            GateLedMeterDriver.Style.CSeries)));

                // Remote indicator is LED-only, with no switch.
                this.AddControl(    // Strip00.Remote
                    new LedAssignerControl(
                        "BroadcastChannelTile.Strip.Remote",
                        AssignerRegularity.Strip,
                        currentStripId,
                        0,
                        this.GetLed(StripElement.Remote, currentStripIndex)));

                this.AddPressModesAssignerControlCreator(
                    new PressModesAssignerControlCreator(
                        this,
                        "BroadcastChannelTile.Strip.PflSwitch",
                        AssignerRegularity.Strip,
                        currentStripId,
                        0,
                        this.GetSwitch(StripElement.PflSwitch, currentStripIndex), 
                        this.GetLed(StripElement.PflSwitch, currentStripIndex),
                        PressModesAssignerControlCreator.Modes.None));
            }
            // Both Menu1 arrows latch, keep updating their LED while held, and use the short delay
            // time.
            this.AddPressModesAssignerControlCreator( // Bay.Menu1.ArrowLeft
                new PressModesAssignerControlCreator( 
                    this,
                    "BroadcastChannelTile.Bay.Menu1.ArrowLeft", 
                    AssignerRegularity.Bay,
                    bayRegular,
                    0,
                    this.GetSwitch(BayElement.Menu1ArrowLeft),
                    this.GetLed(BayElement.Menu1ArrowLeft),
                    PressModesAssignerControlCreator.Modes.ContinuousWithLatch,
                    LedAssignerOutputHandler.Flags.UpdateDuringHold,
                    PressModesAssignerControlCreator.DelayTime.Short));

            this.AddPressModesAssignerControlCreator( // Bay.Menu1.ArrowRight
                new PressModesAssignerControlCreator( 
                    this,
                    "BroadcastChannelTile.Bay.Menu1.ArrowRight", 
                    AssignerRegularity.Bay,
                    bayRegular, 
                    0,
                    this.GetSwitch(BayElement.Menu1ArrowRight),
                    this.GetLed(BayElement.Menu1ArrowRight),
                    PressModesAssignerControlCreator.Modes.ContinuousWithLatch,
                    LedAssignerOutputHandler.Flags.UpdateDuringHold,
                    PressModesAssignerControlCreator.DelayTime.Short));

            // Enter takes the creator's default press mode.
            this.AddPressModesAssignerControlCreator( // Bay.Menu1.Enter
                new PressModesAssignerControlCreator(
                    this,
                    "BroadcastChannelTile.Bay.Menu1.Enter", 
                    AssignerRegularity.Bay,
                    bayRegular,
                    0, 
                    this.GetSwitch(BayElement.Menu1Enter),
                    this.GetLed(BayElement.Menu1Enter)));

            this.AddPressModesAssignerControlCreator( // Bay.Menu1.Flip
                new PressModesAssignerControlCreator(
                    this, 
                    "BroadcastChannelTile.Bay.Menu1.Flip", 
                    AssignerRegularity.Bay,
                    bayRegular,
                    0,
                    this.GetSwitch(BayElement.Menu1Flip),
                    this.GetLed(BayElement.Menu1Flip), 
                    PressModesAssignerControlCreator.Modes.ContinuousWithLatch));

            // The second menu display uses m_controls[17].
            this.AddControl( // Bay.Menu2.BitmapDisplay
                new LayerTileBitmapDisplayControl(
                    "BroadcastChannelTile.Bay.Menu2.BitmapDisplay",
                     AssignerRegularity.Bay,
                     bayRegular, 
                     0, 
                     m_controls[17]));

            // Menu2Bar is LED-only; GetSwitchIndex has no case for it.
            this.AddControl( // Bay.Menu2.Bar
                new LedAssignerControl(
                    "BroadcastChannelTile.Bay.Menu2.Bar", 
                    AssignerRegularity.Bay,
                    bayRegular, 
                    0,
                    this.GetLed(BayElement.Menu2Bar)));

            this.AddPressModesAssignerControlCreator( // Bay.Menu2.ArrowLeft
                new PressModesAssignerControlCreator(
                    this,
                    "BroadcastChannelTile.Bay.Menu2.ArrowLeft", 
                    AssignerRegularity.Bay,
                    bayRegular, 
                    0, 
                    this.GetSwitch(BayElement.Menu2ArrowLeft),
                    this.GetLed(BayElement.Menu2ArrowLeft),
                    PressModesAssignerControlCreator.Modes.ContinuousWithLatch));

            this.AddPressModesAssignerControlCreator( // Bay.Menu2.ArrowRight
                new PressModesAssignerControlCreator(
                    this,
                    "BroadcastChannelTile.Bay.Menu2.ArrowRight", 
                    AssignerRegularity.Bay,
                    bayRegular, 
                    0, 
                    this.GetSwitch(BayElement.Menu2ArrowRight),
                    this.GetLed(BayElement.Menu2ArrowRight),
                    PressModesAssignerControlCreator.Modes.ContinuousWithLatch));

            this.AddPressModesAssignerControlCreator( // Bay.Menu2.Menu
                new PressModesAssignerControlCreator(
                    this, 
                    "BroadcastChannelTile.Bay.Menu2.Menu", 
                    AssignerRegularity.Bay,
                    bayRegular, 
                    0,
                    this.GetSwitch(BayElement.Menu2Menu),
                    this.GetLed(BayElement.Menu2Menu),
                    PressModesAssignerControlCreator.Modes.ContinuousWithLatch));

            this.AddPressModesAssignerControlCreator( // Bay.Menu2.User
                new PressModesAssignerControlCreator(
                    this,
                    "BroadcastChannelTile.Bay.Menu2.User", 
                    AssignerRegularity.Bay,
                    bayRegular,
                    0,
                    this.GetSwitch(BayElement.Menu2User),
                    this.GetLed(BayElement.Menu2User), 
                    PressModesAssignerControlCreator.Modes.ContinuousWithLatch));

            this.AddPressModesAssignerControlCreator( //Bay.Swap
                new PressModesAssignerControlCreator(
                    this,
                    "BroadcastChannelTile.Bay.Swap", 
                    AssignerRegularity.Bay,
                    bayRegular,
                    0,
                    this.GetSwitch(BayElement.Swap),
                    this.GetLed(BayElement.Swap),
                    PressModesAssignerControlCreator.Modes.ContinuousWithLatch));

            this.AddPressModesAssignerControlCreator( // Bay.Screen
                new PressModesAssignerControlCreator(
                    this,
                    "BroadcastChannelTile.Bay.Screen",
                    AssignerRegularity.Bay,
                    bayRegular, 
                    0, 
                    this.GetSwitch(BayElement.Screen),
                    this.GetLed(BayElement.Screen), 
                    PressModesAssignerControlCreator.Modes.ContinuousWithLatch));

            // One display, flag LED and call switch per Broadcast regular. The regular is passed
            // both as the control's extra index and to the bay maps.
            foreach (int currentRegular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.Broadcast))
            {
                // Bank displays sit at m_controls[17 + currentRegular]; for regular 1 that is
                // m_controls[18].
                this.AddControl( // Bay.Bank.BitmapDisplay
                    new BankTileBitmapDisplayControl(
                        this,
                        "BroadcastChannelTile.Bay.Bank.BitmapDisplay",
                        AssignerRegularity.Bay,
                        bayRegular,
                        currentRegular,
                        m_controls[17 + currentRegular]));

                this.AddControl( // Bay.Bank.Flag
                    new LedAssignerControl(
                        "BroadcastChannelTile.Bay.Bank.Flag", 
                        AssignerRegularity.Bay,
                        bayRegular,
                        currentRegular, 
                        this.GetLed(BayElement.BankFlag, currentRegular)));

                this.AddPressModesAssignerControlCreator( // Bay.Bank.Call
                    new PressModesAssignerControlCreator( 
                        this,
                        "BroadcastChannelTile.Bay.Bank.Call", 
                        AssignerRegularity.Bay,
                        bayRegular, 
                        currentRegular,
                        this.GetSwitch(BayElement.BankCall, currentRegular),
                        this.GetLed(BayElement.BankCall, currentRegular),
                        PressModesAssignerControlCreator.Modes.ContinuousWithLatch));
            }
        }

        /// <summary>
        /// Registers a test mode function for every switch, encoder and fader of this tile so that the firmware test utility can verify each of them.
        /// </summary>
        /// <param name="bayRegular">the bay regular of this tile instance</param>
        private void AddTestFunctions(int bayRegular)
        {
            // Same formula as AddAssignerControls, so test functions address the same global strip
            // ids as the controls.
            int startIndex = (bayRegular - AssignerRegularityHelper.Min(AssignerRegularity.Bay)) * StripCount + 1;

            // Functions go into one shared TestMode instance. Each tile adds functions only for
            // its own strips and bay.
            TestMode testModeInstance = Singleton<TestMode>.Instance;

            for (int currentStripIndex = 0; currentStripIndex < 16; ++currentStripIndex)
            {
                int currentStripId = startIndex + currentStripIndex;
                // Strip00.Fp0  
                testModeInstance.AddFunction(
                    new TestPushSwitchFunction(
                        "BroadcastChannelTile.Strip.TestPushSwitchFunction.TopLeftFPSwitch",
                        AssignerRegularity.Strip,
                        currentStripId,
                        0));

                // Strip00.Gain 
                testModeInstance.AddFunction(
                    new TestEncoderAndFlagFunction(
                        "BroadcastChannelTile.Strip.TestEncoderFunction",
                        AssignerRegularity.Strip,
                        currentStripId,
                        0));

                // Strip00.Fp8
                testModeInstance.AddFunction(
                    new TestPushSwitchFunction(
                        "BroadcastChannelTile.Strip.TestPushSwitchFunction.BottomLeftFPSwitch",
                        AssignerRegularity.Strip,
                        currentStripId,
                        0));

                // Strip00.Bp1
                testModeInstance.AddFunction(
                    new TestPushSwitchFunction(
                        "BroadcastChannelTile.Strip.TestPushSwitchFunction.BottomRightFPSwitch",
                        AssignerRegularity.Strip,
                        currentStripId,
                        0));

                // Strip00.Aflswitch
                testModeInstance.AddFunction(
                    new TestPushSwitchFunction(
                        "BroadcastChannelTile.Strip.TestPushSwitchFunction.AflSwitch", 
                        AssignerRegularity.Strip,
                        currentStripId,
                        0));

                // Strip00.Qswitch
                testModeInstance.AddFunction(
                    new TestPushSwitchFunction(
                        "BroadcastChannelTile.Strip.TestPushSwitchFunction.QSwitch",
                        AssignerRegularity.Strip,
                        currentStripId, 
                        0));

                // The select switch uses the extra-LEDs variant; the other strip switches use the
                // plain push-switch test.
                testModeInstance.AddFunction(
                    new TestPushSwitchFunctionWithExtraLeds(
                        "BroadcastChannelTile.Strip.TestSelectSwitchFunction.SelectSwitch",
                        AssignerRegularity.Strip, 
                        currentStripId, 
                        0));

                // Strip00.Mute
                testModeInstance.AddFunction(
                    new TestPushSwitchFunction(
                        "BroadcastChannelTile.Strip.TestPushSwitchFunction.MuteSwitch",
                        AssignerRegularity.Strip, 
                        currentStripId,
                        0));

                // The strip id is computed inline but equals currentStripId. The fader test also
                // receives m_testModeMeterCollection.
                testModeInstance.AddFunction(
                    new TestFaderAndMetersFunction(
                        "BroadcastChannelTile.Strip.TestFaderFunction",
                        AssignerRegularity.Strip,
                        currentStripIndex + startIndex, 
                        0,
                        m_testModeMeterCollection,
                        true));

                // Strip00.BackstopPfl
                testModeInstance.AddFunction(
                    new TestPushSwitchFunction(
                        "BroadcastChannelTile.Strip.TestPushSwitchFunction.BackstopPflSwitch",
                        AssignerRegularity.Strip,
                        currentStripId,
                        0));

                // Strip00.Pfl1Switch
                testModeInstance.AddFunction(
                    new TestPushSwitchFunction(
                        "BroadcastChannelTile.Strip.TestPushSwitchFunction.PflSwitch",
                        AssignerRegularity.Strip,
                        currentStripId,
                        0));

            }
            // Bay.Menu1.ArrowLeft
            testModeInstance.AddFunction(
                new TestPushSwitchFunctionWithExtraLeds(
                    "BroadcastChannelTile.Bay.TestPushSwitchFunction.Menu1.ArrowLeft",
                    AssignerRegularity.Bay,
                    bayRegular, 
                    0));

            // Bay.Menu1.ArrowRight
            testModeInstance.AddFunction(
                new TestPushSwitchFunction(
                    "BroadcastChannelTile.Bay.TestPushSwitchFunction.Menu1.ArrowRight",
                    AssignerRegularity.Bay,
                    bayRegular,
                    0));

            // Bay.Menu1.Enter
            testModeInstance.AddFunction(
                new TestPushSwitchFunction(
                    "BroadcastChannelTile.Bay.TestPushSwitchFunction.Menu1.Enter", 
                    AssignerRegularity.Bay, 
                    bayRegular,
                    0));

            // Bay.Menu1.Flip
            testModeInstance.AddFunction(
                new TestPushSwitchFunction(
                    "BroadcastChannelTile.Bay.TestPushSwitchFunction.Menu1.Flip", 
                    AssignerRegularity.Bay, 
                    bayRegular,
                    0));

            // Bay.Menu2.ArrowLeft
            testModeInstance.AddFunction(
                new TestPushSwitchFunctionWithExtraLeds(
                    "BroadcastChannelTile.Bay.TestPushSwitchFunction.Menu2.ArrowLeft",
                    AssignerRegularity.Bay, 
                    bayRegular,
                    0));

            //Bay.Menu2.ArrowRight
            testModeInstance.AddFunction(
                new TestPushSwitchFunctionWithExtraLeds(
                    "BroadcastChannelTile.Bay.TestPushSwitchFunction.Menu2.ArrowRight", 
                    AssignerRegularity.Bay,
                    bayRegular,
                    0));

            //Bay.Menu2.Menu
            testModeInstance.AddFunction(
                new TestPushSwitchFunction(
                    "BroadcastChannelTile.Bay.TestPushSwitchFunction.Menu2.Menu", 
                    AssignerRegularity.Bay, 
                    bayRegular,
                    0));

            //Bay.Menu2.User
            testModeInstance.AddFunction(
                new TestPushSwitchFunction(
                    "BroadcastChannelTile.Bay.TestPushSwitchFunction.Menu2.User", 
                    AssignerRegularity.Bay, 
                    bayRegular,
                    0));

            //Bay.Swap
            testModeInstance.AddFunction(
                new TestPushSwitchFunction(
                    "BroadcastChannelTile.Bay.TestPushSwitchFunction.Bay.Swap",
                    AssignerRegularity.Bay, 
                    bayRegular,
                    0));

            //Add Bay.Screen
            testModeInstance.AddFunction(
                new TestPushSwitchFunction(
                    "BroadcastChannelTile.Bay.TestPushSwitchFunction.Bay.Screen", 
                    AssignerRegularity.Bay, 
                    bayRegular,
                    0));

            // One bank-call test per Broadcast regular, with the regular as the extra index.
            foreach (int currentRegular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.Broadcast))
            {
                //Add Bay.BankN.Call
                testModeInstance.AddFunction(
                    new TestPushSwitchFunctionWithExtraLeds(
                        "BroadcastChannelTile.Bay.TestPushSwitchFunction.Bank.Call", 
                        AssignerRegularity.Bay,
                        bayRegular, 
                        currentRegular, 
                        2));
            }
        }

        /// <summary>
        /// Returns the channel-specific type so that the type check in FillTileValueEventArgs
        /// succeeds.
        /// </summary>
        protected override TileValueEventArgs CreateTileValueEventArgs()
        {
            return new ChanTileValueEventArgs();
        }

        protected override void FillTileValueEventArgs(TileValueEventArgs tvea)
        {
            // Base fields are filled first; the channel fields are added on top.
            base.FillTileValueEventArgs(tvea);

            if (tvea is ChanTileValueEventArgs args)
            {
                // Nullable bay regular, looked up by this tile's TileId.
                var channelTile =
                    ConsoleHardwareConfigStore.GetBayRegularFromTileId(this.TileId);
                if (channelTile != null)
                {
                    // Same arithmetic as startIndex. A bay regular one above the minimum gives
                    // StripOffset 1 * 16 + 1 = 17, covering strips 17 to 32.
                    var regular = channelTile.Value - AssignerRegularityHelper.Min(AssignerRegularity.Bay);
                    args.BayRegular = channelTile.Value;
                    args.NumStrips = 16;
                    args.StripOffset = regular * 16 + 1;
                }
                else
                {
                    // On failure the channel fields keep whatever ChanTileValueEventArgs was
                    // constructed with. The tile id is logged as four hex digits.
                    s_traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "FillTileValueEventArgs: Failed to fill in info as cannot find bay regular for tile ID 0x{0:x4}", this.TileId);
                }
            }

        }
        /// <summary>
        /// Enum values only select switch cases. The hardware indexes come from the arithmetic in
        /// GetSwitchIndex and GetLedIndex, not from these numbers.
        /// </summary>
        private enum StripElement
        {
            TopLeftFpSwitch = 0,
            EncoderSwitch = 1,
            BottomLeftFpSwitch = 2,
            BottomRightFpSwitch = 3,
            AflSwitch = 4,
            QSwitch = 5,
            SelectSwitch = 6,
            MuteSwitch = 7,
            PflSwitch = 8,
            FaderMainLed = 9,
            FaderLightBarLed = 10,
            AutoMixMeterSegment = 11,
            AutoMixGate = 12,
            SignalMeterSegment = 13,
            DeEsser1 = 14,
            Gate1 = 15,
            DeEsser2 = 16,
            Gate2 = 17,
            Remote = 18,
        }

        /// <summary>
        /// The index is used directly, so an out-of-range result would throw from the array access.
        /// </summary>
        private TileInput GetSwitch(StripElement element, int stripIndex)
        {
            int switchIndex = GetSwitchIndex(element, stripIndex);
            return m_pushSwitches[switchIndex];
        }

        /// <summary>
        /// segmentIndex is needed only for the two segmented meter elements. Those cases read
        /// segmentIndex.Value, which throws InvalidOperationException if it is null.
        /// </summary>
        private RgbLed GetLed(StripElement element, int stripIndex, int? segmentIndex = null)
        {
            int ledIndex = GetLedIndex(element, stripIndex, segmentIndex);
            return this.m_rgbLeds[ledIndex];
        }

        /// <summary>
        /// Maps all input push switches to their correct index position in the tile switch array by strip element and strip index.
        /// </summary>
        /// <param name="element">the switch that we want the index it exists in the array of tile switches.</param>
        /// <param name="stripIndex">the strip index that we will need to correctly map to strip switches in certain places in the tile switches array</param>
        /// <returns>the index of the switch that will successfully pull in the correct input state for each channel in the array.</returns>
        private static int GetSwitchIndex(StripElement element, int stripIndex)
        {
            // Strips run in reverse order: strip 0 gets offset 120 and strip 15 gets offset 0.
            int cmuOffset = (15 - stripIndex) * 8;

            int myIndex;
            switch (element)
            {
                // Eight consecutive switches per strip start at cmuOffset + 16. Strip 0 uses
                // 136–143 and strip 15 uses 16–23, leaving 0–15 for the bay.
                case StripElement.TopLeftFpSwitch:
                    myIndex = cmuOffset + 16;
                    break;
                case StripElement.EncoderSwitch:
                    myIndex = cmuOffset + 17;
                    break;
                case StripElement.BottomLeftFpSwitch:
                    myIndex = cmuOffset + 18;
                    break;
                case StripElement.BottomRightFpSwitch:
                    myIndex = cmuOffset + 19;
                    break;
                case StripElement.AflSwitch:
                    myIndex = cmuOffset + 20;
                    break;
                case StripElement.QSwitch:
                    myIndex = cmuOffset + 21;
                    break;
                case StripElement.SelectSwitch:
                    myIndex = cmuOffset + 22;
                    break;
                case StripElement.MuteSwitch:
                    myIndex = cmuOffset + 23;
                    break;
                case StripElement.PflSwitch:
                    // PFL switches sit in two runs: strips 0–7 map to 144–151, and strips 8–15 map
                    // to 160–167 (152 + 8 = 160). Indexes 152–159 are left out.
                    if (stripIndex < 8)
                    {
                        myIndex = 144 + stripIndex;
                    }
                    else
                    {
                        myIndex = 152 + stripIndex;
                    }
                    break;

                default:
                    // Asserts, then falls back to index 0, which is the bay Swap switch.
                    PriroraAssert.Assert(false, "GetSwitchIndex - unhandled strip element.");
                    return 0;
            }
            return myIndex;
        }

        /// <summary>
        /// Maps all tile LEDs to their correct mapping position. This ensures that any acccess to TileLed values is
        /// done by LED that actually correlates to the identical switch. (FP1to8, FP9to16, FPFaderLEDs are example situations)
        /// </summary>
        /// <param name="element">the current LED we want the index position for</param>
        /// <param name="stripIndex">the strip index that will also be mapped</param>
        /// <param name="segmentIndex">the meter segment, for segmented meters</param>
        /// <returns>the index of the correct LED for each strip element on the Broadcast Channel Tile</returns>
        private static int GetLedIndex(StripElement element, int stripIndex, int? segmentIndex = null)
        {
            // Same reversed eight-per-strip layout as the switches. Strip 0's switch LEDs are
            // 120–127 and strip 15's are 0–7.
            int cmuOffset = (15 - stripIndex) * 8;

            int myIndex;
            switch (element)
            {
                // The switch LED offsets do not follow the switch order: mute 0, select 1, Q 2,
                // AFL 3, bottom-right 4, bottom-left 5, top-left 7.
                case StripElement.MuteSwitch:
                    myIndex = cmuOffset + 0;
                    break;
                case StripElement.SelectSwitch:
                    myIndex = cmuOffset + 1;
                    break;
                case StripElement.QSwitch:
                    myIndex = cmuOffset + 2;
                    break;
                case StripElement.AflSwitch:
                    myIndex = cmuOffset + 3;
                    break;
                case StripElement.TopLeftFpSwitch:
                    myIndex = cmuOffset + 7;
                    break;
                case StripElement.EncoderSwitch:
                    // Encoder LEDs run 191 down to 176. Strip 0 gets 176 + 15 = 191 and strip 15
                    // gets 176.
                    int cmuReverse = 15 - stripIndex;
                    myIndex = 176 + cmuReverse;
                    break;
                case StripElement.BottomLeftFpSwitch:
                    myIndex = cmuOffset + 5;
                    break;
                case StripElement.BottomRightFpSwitch:
                    myIndex = cmuOffset + 4;
                    break;
                case StripElement.PflSwitch:
                    if (stripIndex < 8)
                    {
                        // Strips 0–7 give 280–287 and strips 8–15 give 536–543. These are offsets
                        // 24–31 of the meter blocks of strips 2 and 10 (256 and 512), which the
                        // meter LEDs leave unused.
                        myIndex = 280 + stripIndex; //256 + 24
                    }
                    else
                    {
                        myIndex = 528 + stripIndex; //512 + 16
                    }
                    break;
                case StripElement.FaderMainLed:
                    // Groups of four run backwards while strips inside a group run forwards. Strip
                    // 0 gives 15 - (0 + 3) = 12, so LED 172. Strip 3 gives 175, strip 4 gives 168
                    // and strip 15 gives 163. So the four groups occupy 172–175, 168–171, 164–167
                    // and 160–163.
                    int quadrantIndex = (stripIndex / 4) * 4;
                    int quadrantOffset = 15 - (quadrantIndex + (3 - stripIndex % 4));
                    myIndex = 160 + quadrantOffset;
                    break;
                case StripElement.FaderLightBarLed:
                    if (stripIndex < 8)
                    {
                        // Strips 0–7 give 248–255 and strips 8–15 give 504–511. These are offsets
                        // 24–31 of the meter blocks of strips 1 and 9.
                        myIndex = 248 + stripIndex; //246 + 2
                    }
                    else
                    {
                        myIndex = 496 + stripIndex;
                    }
                    break;
                case StripElement.AutoMixMeterSegment:
                    // Each strip's meter block starts at 192 + 32 * strip. It holds AutoMix
                    // segments from offset 0, the gate LED at 5, signal segments from 6, then
                    // DeEsser1, Gate1, DeEsser2 and Gate2 at 20–23.
                    myIndex = 192 + (stripIndex * dataInitializedAndgeneratorID) + segmentIndex.Value;
                    break;
                case StripElement.AutoMixGate:
                    myIndex = 197 + (stripIndex * dataInitializedAndgeneratorID);
                    break;
                case StripElement.SignalMeterSegment:
                    myIndex = 198 + (stripIndex * dataInitializedAndgeneratorID) + segmentIndex.Value;
                    break;
                case StripElement.DeEsser1:
                    myIndex = 212 + (stripIndex * dataInitializedAndgeneratorID);
                    break;
                case StripElement.Gate1:
                    myIndex = 213 + (stripIndex * dataInitializedAndgeneratorID);
                    break;
                case StripElement.DeEsser2:
                    myIndex = 214 + (stripIndex * dataInitializedAndgeneratorID);
                    break;
                case StripElement.Gate2:
                    // Strip 15 gives 215 + 480 = 695, the highest LED index this tile uses.
                    myIndex = 215 + (stripIndex * dataInitializedAndgeneratorID);
                    break;
                case StripElement.Remote:
                    if (stripIndex < 8)
                    {
                        // Remote LEDs are 216–223 for strips 0–7 and 472–479 for strips 8–15.
                        // These are offsets 24–31 of the meter blocks of strips 0 and 8.
                        myIndex = 216 + stripIndex;
                    }
                    else
                    {
                        myIndex = 464 + stripIndex; //448 + 16
                    }
                    break;

                default:
                    PriroraAssert.Assert(false, "GetLedIndex - unhandled strip element.");
                    return 0;
            }
            return myIndex;
        }

        /// <summary>
        /// As with StripElement, these values only select cases in the bay maps.
        /// </summary>
        private enum BayElement
        {
            Menu1ArrowLeft = 0,
            Menu1ArrowRight = 1,
            Menu1Enter = 2,
            Menu1Flip = 3,
            Menu2ArrowLeft = 4,
            Menu2ArrowRight = 5,
            Menu2Menu = 6,
            Menu2User = 7,
            Menu2Bar = 8,
            Swap = 9,
            Screen = 10,
            BankCall = 11,
            BankFlag = 12,
        }

        /// <summary>
        /// regular matters only for the bank elements; the other bay elements ignore it.
        /// </summary>
        private TileInput GetSwitch(BayElement element, int regular = 1)
        {
            int switchIndex = GetSwitchIndex(element, regular);
            return m_pushSwitches[switchIndex];
        }

        private RgbLed GetLed(BayElement element, int regular = 1)
        {
            int ledIndex = GetLedIndex(element, regular);
            return this.m_rgbLeds[ledIndex];
        }

        private static int GetSwitchIndex(BayElement element, int regular = 1)
        {
            int myIndex;
            switch (element)
            {
                // The two menu clusters use switches 8–15.
                case BayElement.Menu1ArrowLeft:
                    myIndex = 8;
                    break;
                case BayElement.Menu1ArrowRight:
                    myIndex = 9;
                    break;
                case BayElement.Menu1Enter:
                    myIndex = 10;
                    break;
                case BayElement.Menu1Flip:
                    myIndex = 11;
                    break;
                case BayElement.Menu2ArrowLeft:
                    myIndex = 12;
                    break;
                case BayElement.Menu2ArrowRight:
                    myIndex = 13;
                    break;
                case BayElement.Menu2Menu:
                    myIndex = 14;
                    break;
                case BayElement.Menu2User:
                    myIndex = 15;
                    break;
                // Swap and Screen take switches 0 and 1. Bank calls follow from 2 upward.
                case BayElement.Swap:
                    myIndex = 0;
                    break;
                case BayElement.Screen:
                    myIndex = 1;
                    break;
                case BayElement.BankCall:
                    // Regular 1 gives switch 2, and regular 2 gives switch 3.
                    myIndex = 1 + regular;
                    break;
                // Menu2Bar and BankFlag have only LEDs, so asking for their switch hits this
                // assert and returns 0.
                default:
                    PriroraAssert.Assert(false, "GetSwitchIndex - unhandled bay element.");
                    return 0;
            }
            return myIndex;
        }

        private static int GetLedIndex(BayElement element, int regular = 1)
        {
            int myIndex;
            switch (element)
            {
                // Bay LEDs count downwards from 159 as the switch indexes count upwards.
                case BayElement.Menu1ArrowLeft:
                    myIndex = 159;
                    break;
                case BayElement.Menu1ArrowRight:
                    myIndex = 158;
                    break;
                case BayElement.Menu1Enter:
                    myIndex = 157;
                    break;
                case BayElement.Menu1Flip:
                    myIndex = 156;
                    break;
                case BayElement.Menu2ArrowLeft:
                    myIndex = 155;
                    break;
                case BayElement.Menu2ArrowRight:
                    myIndex = 154;
                    break;
                case BayElement.Menu2Menu:
                    myIndex = 153;
                    break;
                case BayElement.Menu2User:
                    myIndex = 152;
                    break;
                case BayElement.Menu2Bar:
                    // Menu2Bar is the only bay LED outside the 143–159 range.
                    myIndex = 135;
                    break;
                case BayElement.Swap:
                    myIndex = 151;
                    break;
                case BayElement.Screen:
                    myIndex = 150;
                    break;
                case BayElement.BankCall:
                    // Counts down from 149. The lowest Broadcast regular gets 149, the next gets
                    // 148, and so on.
                    myIndex = 149 + AssignerRegularityHelper.Min(AssignerRegularity.Broadcast) - regular;
                    break;
                case BayElement.BankFlag:
                    // Same descending pattern from 143. The lowest Broadcast regular's flag is LED
                    // 143.
                    myIndex = 143 + AssignerRegularityHelper.Min(AssignerRegularity.Broadcast) - regular;
                    break;
                default:
                    PriroraAssert.Assert(false, "GetLedIndex - unhandled bay element.");
                    return 0;
            }
            return myIndex;
        }

        #region ICanConfigureOledDisplays

        int ICanConfigureOledDisplays.ConfigureNextDisplaySwitch
        {
            // 137 is the index GetSwitchIndex gives for strip 0's encoder switch: (15 - 0) * 8 +
            // 17.
            get { return 137; }
        }

        int ICanConfigureOledDisplays.ResetAllDisplaysSwitch
        {
            // 129 is the index GetSwitchIndex gives for strip 1's encoder switch: (15 - 1) * 8 +
            // 17.
            get { return 129; }
        }

        bool ICanConfigureOledDisplays.IsValidOledIndex(int index)
        {
            // Every index is accepted; no range is checked here.
            return true;
        }

        #endregion
    }
}
