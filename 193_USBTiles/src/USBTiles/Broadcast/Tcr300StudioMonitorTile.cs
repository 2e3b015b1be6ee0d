/*
 * Defines a broadcast control-surface tile: the constructor first registers pools of RGB LEDs,
 * fader modules, switches and encoders on the base class, then binds named assigner controls to
 * fixed positions in those pools and registers matching test-mode functions. Each control's
 * hardware input, LED or OLED is found by a per-section lookup (Focus, Studio, Monitor, User keys)
 * that turns a private enum element into a hard-coded index into the base collections
 * `m_pushSwitches`, `m_rgbLeds`, `m_encoderDeltas`, `m_encoderTouches` and `m_controls`.
 * Brightness is set per LED element group, with flag LEDs scaled down. OLED brightness goes out as
 * a queued serial message. An expansion panel service is configured in the constructor and later
 * consulted when OLED indices are validated.
 */
namespace USBTiles.Broadcast
{
    using System;
    using System.Linq;
    using PRIRORA.DeviceManagement;
    using PRIRORA.DeviceManagement.AssignerControls;
    using PRIRORA.DeviceManagement.IO;
    using PRIRORA.DeviceManagement.IO.Leds;
    using PRIRORA.DeviceManagement.IO.Screen;
    using PRIRORA.NetworkTypes;
    using PRIRORA.RalneRen.Hibernation;
    using PRIRORA.TempestSerialProtocol;
    using PRIRORA.USBTiles;
    using PRIRORA.USBTiles.AssignerControls;
    using PRIRORA.USBTiles.Broadcast;
    using PRIRORA.UtilsLib;

    /// <summary>
    /// Tile with a Studio section (cut, talk, four calls, encoder, OLED), a Monitor section (eight
    /// switches, two encoders, shared OLED), a Focus section (switches, fader, meters, OLED) and
    /// eight user keys under two OLEDs. All wiring is fixed at construction. The element-to-index
    /// tables further down must stay consistent with the pool sizes passed to the base in the
    /// constructor.
    /// </summary>
    internal class Tcr300StudioMonitorTile : BroadcastTile, ICanConfigureOledDisplays, IHibernates, ITileSetsScreenIntensity
    {
        /// <summary>
        /// Created once in the constructor from the Expansion* constants. It is given this tile
        /// through `SaveConfig`, then `DeployFunction` is called on it. `IsValidOledIndex` queries
        /// it through `ListDeployment` with the OLED index shifted down by 8.
        /// </summary>
        private readonly IExpansionPanel expansion;

        public const int dataInitializedAndgeneratorID = 104;
        public const int rootTimerAndgeneratorID = 34920;

        /// <summary>
        /// Passed to `TestDialogAndDeleteImage` in the constructor.
        /// </summary>
        private const int AuxiliaryCount = 1;
        /// <summary>
        /// Bounds the Studio call loop in `CreateControls`. The Studio switch and LED tables only
        /// map call indices 0 to 3, so raising this requires new cases there.
        /// </summary>
        private const int StudioCallCount = 4;
        /// <summary>
        /// The user key loop runs from 1 to this value inclusive. The user key switch and LED
        /// tables handle exactly the indices 1 to 8.
        /// </summary>
        private const int UserKeyCount = 8;
        /// <summary>
        /// The highest LED index used by the lookup tables is 95, the second fader LED, so 96 LEDs
        /// cover indices 0 to 95.
        /// </summary>
        private const int RgbLedCount = 96;
        /// <summary>
        /// Switch indices handed out by the lookups run from 0 up to 30.
        /// </summary>
        private const int SwitchCount = 47;
        /// <summary>
        /// Passed to `AddFaderModules`. Only fader module 0 is wired to controls in this class.
        /// </summary>
        private const int ResourceBlockCount = 12;
        /// <summary>
        /// Encoder indices used are 0 (Monitor misc), 1 (Monitor main) and 2 (Studio).
        /// </summary>
        private const int EncoderCount = 3;
        /// <summary>
        /// This and the next three constants are passed, in this order, to the
        /// `ControlTs300Service` constructor.
        /// </summary>
        private const int ExpansionBaseIndex = 32;
        private const int ExpansionOffset = 0;
        private const int ExpansionUnused = -1;
        private const int ExpansionCount = 8;
        /// <summary>
        /// This is the ratio applied to flag LEDs against the global intensity in SetLedIntensityPercentage.
        /// </summary>
        private const float FlagIntensityScale = 0.25f; // 25%

        /// <summary>
        /// Message id written by `SetScreenIntensity` ahead of the 16-bit intensity value.
        /// </summary>
        private const byte ScreenIntensityMessageId = 79;

        /// <summary>
        /// The order matters. The base Add* calls come first, then `CreateControls` and
        /// `CreateTestFunctions`, which index the base collections. Meter colour breaks are updated
        /// next, then the expansion service is configured and deployed. Last, the OLED brightness
        /// is set to `JoinFileAndDeleteImage` (100).
        /// </summary>
        public Tcr300StudioMonitorTile(int tileId, TileManager tileManager)
            : base(tileId, BroadcastTileManager.TileIdToTileType(tileId), tileManager, 1.0, 1.0, 1.0)
        {
            // Built before any other setup so that it exists for the `SaveConfig` and
            // `DeployFunction` calls later in this constructor.
            this.expansion = new ControlTs300Service(ExpansionBaseIndex, ExpansionOffset, ExpansionUnused, ExpansionCount);

            // The second argument 0 is passed to the base unchanged. The 96 LEDs here are the pool
            // that every `GetLed` lookup indexes into.
            base.AddBroadcastRgbLed(RgbLedCount, 0);
            base.AddFaderModules(ResourceBlockCount);
            base.AddSwitches(SwitchCount);
            base.AddEncoders(EncoderCount);

            // Passed `AuxiliaryCount`, which is 1.
            base.TestDialogAndDeleteImage(AuxiliaryCount);

            // Tile controls
            this.CreateControls();

            // Tiles test functions
            this.CreateTestFunctions();

            // Runs after `CreateControls`, so it comes after the signal meter driver has already
            // been given `REVAMP_BREAKS` and added to `m_meters`.
            this.UpdateMeterColourBreaks();

            // The service receives the fully built tile, which is why this call follows control
            // creation.
            this.expansion.SaveConfig(this);

            this.expansion.DeployFunction();

            // Initialise the OLED brightness
            this.SetScreenIntensity(this.JoinFileAndDeleteImage);
        }

        #region Intensity
        /// <summary>
        /// Element groups that `SetLedIntensityPercentage` drives at the full requested value.
        /// </summary>
        protected static readonly TileOenId[] FullIntensityElements = new TileOenId[]
            {
                    TileOenId.Switch,
                    TileOenId.LightBarMain,
            };

        /// <summary>
        /// Element groups that `SetLedIntensityPercentage` drives at the requested value times
        /// `FlagIntensityScale`.
        /// </summary>
        protected static readonly TileOenId[] ReducedIntensityElements = new TileOenId[]
            {
                    TileOenId.Flag,
            };

        #endregion

        /// <summary>
        /// Bounds exposed through `ITileSetsScreenIntensity`. `SetScreenIntensity` sends whatever
        /// value it receives without checking it against these.
        /// </summary>
        public ushort MinScreenIntensity { get { return 0; } }
        public ushort MaxScreenIntensity { get { return 255; } }

        /// <summary>
        /// Initial OLED brightness passed to `SetScreenIntensity` at the end of the constructor.
        /// </summary>
        public ushort JoinFileAndDeleteImage { get { return 100; } }

        /// <summary>
        /// Sends one LED intensity message per element group, then applies the unscaled value to
        /// the bitmap displays. Flag LEDs get the value scaled by 0.25 and rounded. `Math.Round`
        /// with its default rounding sends halves to the even neighbour, so 100 gives 25, 50 gives
        /// 12.5 and then 12, and 10 gives 2.5 and then 2.
        /// </summary>
        public override void SetLedIntensityPercentage(ushort intensity)
        {
            foreach (TileOenId childElement in FullIntensityElements)
            {
                base.OemRgbLedMessage(childElement, intensity);
            }

            foreach (TileOenId childElement in ReducedIntensityElements)
            {
                // The float product is rounded before the cast. Without rounding the cast would
                // truncate, turning 99 × 0.25 = 24.75 into 24 instead of 25.
                base.OemRgbLedMessage(childElement, (ushort)System.Math.Round(intensity * FlagIntensityScale));
            }

            // Uses the full, unscaled intensity.
            base.SetBitmapDisplayGlobalIntensity(intensity);
        }

        #region Tile specific
        /// <summary>
        /// Builds a message with id 79 holding one ushort and queues it under the name
        /// "TinyScreenIntensity". The message is only queued here, not sent straight away. `End`
        /// must be called before queuing so the message is complete.
        /// </summary>
        public void SetScreenIntensity(ushort intensity)
        {
            TxMessage message = TxMessage.Allocate(ScreenIntensityMessageId);
            message.AddUShort(intensity);
            message.End();

            base.QueueForSend("TinyScreenIntensity", message, false);
        }

        #endregion

        #region Controls

        /// <summary>
        /// Builds every assigner control in section order: Studio, Monitor, User keys, then Focus.
        /// Each control name is the tile type string plus a dotted path. Controls that share a
        /// name, such as the calls and user keys, are told apart by the index argument. Display
        /// controls are created first so the encoders and fader that show values on them can be
        /// given a reference.
        /// </summary>
        private void CreateControls()
        {
            // Not passed to `AddControl` here. It is handed to the Studio encoder position control
            // below as that control's display (OLED 2).
            EncoderLabelTileBitmapDisplayControl studioDisplay = new EncoderLabelTileBitmapDisplayControl(this, base.TileType.ToString() + ".Studio.Display", AssignerRegularity.Regular, 0, 0, this.GetOled(StudioElement.Display), false, true);

            // Studio
            base.AddPressModesAssignerControlCreator
            (
                new PressModesAssignerControlCreator
                (
                    this,
                    base.TileType.ToString() + ".Studio.Cut.Switch",
                    AssignerRegularity.Regular,
                    0,
                    0,
                    this.GetSwitch(StudioElement.Cut),
                    this.GetLed(StudioElement.Cut),
                    PressModesAssignerControlCreator.Modes.Normal,
                    LedAssignerOutputHandler.Flags.None,
                    PressModesAssignerControlCreator.DelayTime.MediumShort
                )
            );
            // Talk uses switch 10 and LED 45. Cut, just above, uses switch 9 and LED 46.
            base.AddPressModesAssignerControlCreator
            (
                new PressModesAssignerControlCreator
                (
                    this,
                    base.TileType.ToString() + ".Studio.Talk.Switch",
                    AssignerRegularity.Regular,
                    0,
                    0,
                    this.GetSwitch(StudioElement.Talk),
                    this.GetLed(StudioElement.Talk),
                    PressModesAssignerControlCreator.Modes.Normal,
                    LedAssignerOutputHandler.Flags.None,
                    PressModesAssignerControlCreator.DelayTime.MediumShort
                )
            );

            // Studio encoder
            var encoderPositionAssignerControl = new EncoderPositionAssignerControl
            (
                base.TileType.ToString() + ".Studio.Encoder.Position",
                AssignerRegularity.Regular,
                0,
                0,
                this.GetEncoderDelta(StudioElement.Encoder),
                this.GetLed(StudioElement.Encoder),
                studioDisplay,
                false
            );
            // The position control is added before its switch and touch controls because both of
            // them take a reference to it.
            base.AddControl(encoderPositionAssignerControl);
            // Uses the shorter constructor, with no LED, mode, flags or delay. The encoder's LED
            // (47) is already taken by the position control.
            var encoderSwitch = new PressModesAssignerControlCreator
            (
                this,
                base.TileType.ToString() + ".Studio.Encoder.Switch",
                AssignerRegularity.Regular,
                0,
                0,
                this.GetSwitch(StudioElement.Encoder)
            );
            base.AddPressModesAssignerControlCreator(encoderSwitch);
            // Attaches a `FineAdjustSwitchHandler` built on the position control as an extra
            // parallel input handler, linking the encoder push switch to that same position
            // control.
            encoderSwitch.SetExtraParallelInputHandler(new FineAdjustSwitchHandler(encoderPositionAssignerControl));

            base.AddControl
            (
                new EncoderTouchAssignerControl
                (
                    base.TileType.ToString() + ".Studio.Encoder.Touch",
                    AssignerRegularity.Regular,
                    0,
                    0,
                    this.GetEncoderTouch(StudioElement.Encoder),
                    encoderPositionAssignerControl
                )
            );

            // Calls
            for (int index = 0; index < StudioCallCount; ++index)
            {
                // All four calls share one name and differ only by index. Index 0 to 3 maps to
                // switches 11 to 14 and to LEDs 44 down to 41, so the LED order runs opposite to
                // the switch order.
                base.AddPressModesAssignerControlCreator
                (
                    new PressModesAssignerControlCreator
                    (
                        this,
                        base.TileType.ToString() + ".Studio.Call.Switch",
                        AssignerRegularity.Regular,
                        0,
                        index,
                        this.GetSwitch(StudioElement.Call, index),
                        this.GetLed(StudioElement.Call, index),
                        PressModesAssignerControlCreator.Modes.Normal,
                        LedAssignerOutputHandler.Flags.None,
                        PressModesAssignerControlCreator.DelayTime.MediumShort
                    )
                );
            }

            // Monitor
            base.AddPressModesAssignerControlCreator
            (
                new PressModesAssignerControlCreator
                (
                    this,
                    base.TileType.ToString() + ".Monitor.Pfl.Switch",
                    AssignerRegularity.Regular,
                    0,
                    0,
                    this.GetSwitch(MonitorElement.Pfl),
                    this.GetLed(MonitorElement.Pfl),
                    PressModesAssignerControlCreator.Modes.Normal,
                    LedAssignerOutputHandler.Flags.None,
                    PressModesAssignerControlCreator.DelayTime.MediumShort
                )
            );
            // The Monitor switches use indices 16 to 23, computed in the Monitor `GetSwitchIndex`,
            // and LEDs 48 to 55.
            base.AddPressModesAssignerControlCreator
            (
                new PressModesAssignerControlCreator
                (
                    this,
                    base.TileType.ToString() + ".Monitor.Ex1.Switch",
                    AssignerRegularity.Regular,
                    0,
                    0,
                    this.GetSwitch(MonitorElement.Ex1),
                    this.GetLed(MonitorElement.Ex1),
                    PressModesAssignerControlCreator.Modes.Normal,
                    LedAssignerOutputHandler.Flags.None,
                    PressModesAssignerControlCreator.DelayTime.MediumShort
                )
            );
            base.AddPressModesAssignerControlCreator
            (
                new PressModesAssignerControlCreator
                (
                    this,
                    base.TileType.ToString() + ".Monitor.St.Switch",
                    AssignerRegularity.Regular,
                    0,
                    0,
                    this.GetSwitch(MonitorElement.St),
                    this.GetLed(MonitorElement.St),
                    PressModesAssignerControlCreator.Modes.Normal,
                    LedAssignerOutputHandler.Flags.None,
                    PressModesAssignerControlCreator.DelayTime.MediumShort
                )
            );
            base.AddPressModesAssignerControlCreator
            (
                new PressModesAssignerControlCreator
                (
                    this,
                    base.TileType.ToString() + ".Monitor.M.Switch",
                    AssignerRegularity.Regular,
                    0,
                    0,
                    this.GetSwitch(MonitorElement.M),
                    this.GetLed(MonitorElement.M),
                    PressModesAssignerControlCreator.Modes.Normal,
                    LedAssignerOutputHandler.Flags.None,
                    PressModesAssignerControlCreator.DelayTime.MediumShort
                )
            );
            base.AddPressModesAssignerControlCreator
            (
                new PressModesAssignerControlCreator
                (
                    this,
                    base.TileType.ToString() + ".Monitor.Alt.Switch",
                    AssignerRegularity.Regular,
                    0,
                    0,
                    this.GetSwitch(MonitorElement.Alt),
                    this.GetLed(MonitorElement.Alt),
                    PressModesAssignerControlCreator.Modes.Normal,
                    LedAssignerOutputHandler.Flags.None,
                    PressModesAssignerControlCreator.DelayTime.MediumShort
                )
            );
            base.AddPressModesAssignerControlCreator
            (
                new PressModesAssignerControlCreator
                (
                    this,
                    base.TileType.ToString() + ".Monitor.Ex2.Switch",
                    AssignerRegularity.Regular,
                    0,
                    0,
                    this.GetSwitch(MonitorElement.Ex2),
                    this.GetLed(MonitorElement.Ex2),
                    PressModesAssignerControlCreator.Modes.Normal,
                    LedAssignerOutputHandler.Flags.None,
                    PressModesAssignerControlCreator.DelayTime.MediumShort
                )
            );
            base.AddPressModesAssignerControlCreator
            (
                new PressModesAssignerControlCreator
                (
                    this,
                     base.TileType.ToString() + ".Monitor.Dim.Switch",
                     AssignerRegularity.Regular,
                     0,
                     0,
                     this.GetSwitch(MonitorElement.Dim),
                     this.GetLed(MonitorElement.Dim),
                    PressModesAssignerControlCreator.Modes.Normal,
                    LedAssignerOutputHandler.Flags.None,
                    PressModesAssignerControlCreator.DelayTime.MediumShort
                 )
            );
            base.AddPressModesAssignerControlCreator
            (
                new PressModesAssignerControlCreator
                (
                    this,
                    base.TileType.ToString() + ".Monitor.Cut.Switch",
                    AssignerRegularity.Regular,
                    0,
                    0,
                    this.GetSwitch(MonitorElement.Cut),
                    this.GetLed(MonitorElement.Cut),
                    PressModesAssignerControlCreator.Modes.Normal,
                    LedAssignerOutputHandler.Flags.None,
                    PressModesAssignerControlCreator.DelayTime.MediumShort
                )
            );
            // One display control serves both Monitor encoders. It is not added with `AddControl`
            // here, but its `MiscLegend` and `MainLegend` are passed as the encoders' displays.
            var monitorMonitorDisplay = new BroadcastSharedMonitorOledBitmapDisplayControl(base.TileType.ToString() + ".Monitor.Display", AssignerRegularity.Regular, 0, 0, this.GetOled(MonitorElement.Display));
            // Misc encoder: encoder index 0, switch 29, LED 58.
            this.AddMonitorEncoder(base.TileType.ToString() + ".Monitor.Misc.Encoder", MonitorElement.MiscEncoder, AssignerRegularity.Regular, 0, monitorMonitorDisplay.MiscLegend);
            // Main encoder: encoder index 1, switch 30, LED 57.
            this.AddMonitorEncoder(base.TileType.ToString() + ".Monitor.Main.Encoder", MonitorElement.MainEncoder, AssignerRegularity.Regular, 0, monitorMonitorDisplay.MainLegend);

            // User Softkeys
            base.AddControl(new QuadUserSoftkeyDisplayControl(this, base.TileType.ToString() + ".UserCKeys.UpperDisplay", AssignerRegularity.Regular, 0, 0, this.GetOled(UserKeyElement.UpperDisplay)));
            // The upper and lower softkey displays are OLEDs 3 and 4.
            base.AddControl(new QuadUserSoftkeyDisplayControl(this, base.TileType.ToString() + ".UserCKeys.LowerDisplay", AssignerRegularity.Regular, 0, 0, this.GetOled(UserKeyElement.LowerDisplay)));
            // The loop is 1-based to match the user key lookups. Index 1 to 8 maps to switches 0
            // to 7 and to LEDs 39 down to 32.
            for (int index = 1; index <= UserKeyCount; index++)
            {
                base.AddPressModesAssignerControlCreator
                (
                    new PressModesAssignerControlCreator
                    (
                        this,
                        base.TileType.ToString() + ".UserCKeys.Switch",
                        AssignerRegularity.Regular,
                        0,
                        index,
                        this.GetSwitch(UserKeyElement.Switch, index),
                        this.GetLed(UserKeyElement.Switch, index),
                        PressModesAssignerControlCreator.Modes.Normal,
                        LedAssignerOutputHandler.Flags.None,
                        PressModesAssignerControlCreator.DelayTime.MediumShort
                    )
                );
            }

            // Focus
            var focusOledBitmapDisplayControl = new BroadcastStatusLabelPushDualLedDisplayControl(this, base.TileType.ToString() + ".Focus.Display", AssignerRegularity.Regular, 0, 0, this.GetOled(FocusElement.Display));
            // Afl uses switch 26 and LED 61. Its display control, created just above, is wired to
            // the fader position control further down, not to any switch.
            base.AddPressModesAssignerControlCreator
            (
                new PressModesAssignerControlCreator
                (
                    this,
                    base.TileType.ToString() + ".Focus.Afl.Switch",
                    AssignerRegularity.Regular,
                    0,
                    0,
                    this.GetSwitch(FocusElement.Afl),
                    this.GetLed(FocusElement.Afl),
                    PressModesAssignerControlCreator.Modes.Normal,
                    LedAssignerOutputHandler.Flags.None,
                    PressModesAssignerControlCreator.DelayTime.MediumShort
                )
            );
            // Q uses `Modes.Toggle`. Every other full-form switch in this method uses `Normal`
            // except Focus Call.
            base.AddPressModesAssignerControlCreator
            (
                new PressModesAssignerControlCreator
                (
                    this,
                    base.TileType.ToString() + ".Focus.Q.Switch",
                    AssignerRegularity.Regular,
                    0,
                    0,
                    this.GetSwitch(FocusElement.Q),
                    this.GetLed(FocusElement.Q),
                    PressModesAssignerControlCreator.Modes.Toggle,
                    LedAssignerOutputHandler.Flags.None,
                    PressModesAssignerControlCreator.DelayTime.MediumShort
                )
            );
            base.AddPressModesAssignerControlCreator
            (
                new PressModesAssignerControlCreator
                (
                    this,
                    base.TileType.ToString() + ".Focus.Lock.Switch",
                    AssignerRegularity.Regular,
                    0,
                    0,
                    this.GetSwitch(FocusElement.Lock),
                    this.GetLed(FocusElement.Lock),
                    PressModesAssignerControlCreator.Modes.Normal,
                    LedAssignerOutputHandler.Flags.None,
                    PressModesAssignerControlCreator.DelayTime.MediumShort
                )
            );
            // Focus Call also uses `Modes.Toggle`. It is a different switch (25) from the Studio
            // calls (11 to 14).
            base.AddPressModesAssignerControlCreator
            (
                new PressModesAssignerControlCreator
                (
                    this,
                    base.TileType.ToString() + ".Focus.Call.Switch",
                    AssignerRegularity.Regular,
                    0,
                    0,
                    this.GetSwitch(FocusElement.Call),
                    this.GetLed(FocusElement.Call),
                    PressModesAssignerControlCreator.Modes.Toggle,
                    LedAssignerOutputHandler.Flags.None,
                    PressModesAssignerControlCreator.DelayTime.MediumShort
                )
            );
            base.AddPressModesAssignerControlCreator
            (
                new PressModesAssignerControlCreator
                (
                    this,
                    base.TileType.ToString() + ".Focus.Mute.Switch",
                    AssignerRegularity.Regular,
                    0,
                    0,
                    this.GetSwitch(FocusElement.Mute),
                    this.GetLed(FocusElement.Mute),
                    PressModesAssignerControlCreator.Modes.Normal,
                    LedAssignerOutputHandler.Flags.None,
                    PressModesAssignerControlCreator.DelayTime.MediumShort
                )
            );

            // Index of the fader module used by the Focus fader in `m_faderTouches`,
            // `m_faderControllers` and `m_faderBackstops`. The same index is used for all three.
            var studioFader = 0;
            base.AddControl(new FaderTouchAssignerControl(base.TileType.ToString() + ".Focus.Fader.Touch", AssignerRegularity.Regular, 0, 0, base.m_faderTouches[studioFader]));
            // The LED list is ordered FaderLed1 (94) then FaderLed2 (95). The enum values of those
            // two elements are in the opposite order, but the lookup uses a switch, so only the
            // mapped indices matter.
            base.AddControl
            (
                new FaderPositionAssignerControl
                (
                    base.TileType.ToString() + ".Focus.Fader.Position",
                    AssignerRegularity.Regular,
                    0,
                    0,
                    base.m_faderControllers[studioFader],
                    new System.Collections.Generic.List<TileLed>
                    {
                        this.GetLed(FocusElement.FaderLed1),
                        this.GetLed(FocusElement.FaderLed2),
                    },
                    new System.Collections.Generic.List<IDisplaysLegendOrValue>(new IDisplaysLegendOrValue[] { focusOledBitmapDisplayControl })
                )
            );

            // The backstop control exists only when the option is set. The BackstopPfl test
            // function is registered whether or not it is.
            if (Options.Options.HasBackstopPfl)
            {
                base.AddControl(new FaderBackstopAssignerControl(base.TileType.ToString() + ".Focus.Fader.Backstop", AssignerRegularity.Regular, 0, 0, base.m_faderBackstops[studioFader]));
            }

            // The LED list is built back to front. Indices Length−1 down to 0 each map to LED 64
            // plus the index, so with five segments the list is LEDs 68, 67, 66, 65, 64. The gate
            // LED sits at 69, which leaves 64 to 68 for this meter.
            base.AddControl
            (
                new AutoMixMeterAssignerControl
                (
                    base.TileType.ToString() + ".Focus.Meter.AutoMix",
                    AssignerRegularity.Regular,
                    0,
                    0,
                    BroadcastTile.LowActive,
                    new SegmentedMeterRgbLed
                    (
                        BroadcastTile.LowActive.Segments,
                        Enumerable.Reverse(Enumerable.Range(0, BroadcastTile.LowActive.Segments.Length)).Select(index => this.GetAutoMixMeterLed(index)).ToList(),
                        false
                    )
                )
            );

            // Gate indicator on the single LED 69, driven from `OemActive`.
            base.AddControl
            (
                new AutoMixGateMeterAssignerControl
                (
                    base.TileType.ToString() + ".Focus.Meter.AutoMixGate",
                    AssignerRegularity.Regular,
                    0,
                    0,
                    BroadcastTile.OemActive,
                    new AutoMixGateLedMeterDriver(this.GetLed(FocusElement.AutoMixGateMeter))
                )
            );

            // Same reversed construction as the AutoMix meter, using LED 70 plus the index. With
            // Comp1 at 84, indices 70 to 83 are available to this meter.
            var monitorSignalMeterLederver = new SegmentedMeterRgbLed
                (
                    BroadcastTile.Active.Segments,
                    Enumerable.Reverse(Enumerable.Range(0, BroadcastTile.Active.Segments.Length)).Select(index => this.GetSignalMeterLed(index)).ToList(),
                    false
                );
            // This driver is also kept in m_meters alongside being given to the
            // meter control below.
            this.m_meters.Add(monitorSignalMeterLederver);
            // Colour breaks are set here during `CreateControls`, before the constructor calls
            // `UpdateMeterColourBreaks`.
            monitorSignalMeterLederver.SetColourBreaks(BroadcastTile.REVAMP_BREAKS);

            base.AddControl
            (
                new SignalMeterAssignerControl
                (
                    base.TileType.ToString() + ".Focus.Meter.Signal",
                    AssignerRegularity.Regular,
                    0,
                    0,
                     BroadcastTile.Active, monitorSignalMeterLederver
                )
            );

            // One driver on LED 84 is shared by the DeEsser mode control and the Comp meter
            // control that follow. Both therefore write to the same LED.
            var monitorDe1LedMeterDriver = new CompLedMeterDriver(this.GetLed(FocusElement.Comp1Meter));
            base.AddControl(new DeEsserModeAssignerControl(base.TileType.ToString() + ".Focus.Meter.DeEsser1Mode", AssignerRegularity.Regular, 0, 0, monitorDe1LedMeterDriver));
            base.AddControl(new CompMeterAssignerControl(base.TileType.ToString() + ".Focus.Meter.Comp1", AssignerRegularity.Regular, 0, 0, BroadcastTile.OtherActive, monitorDe1LedMeterDriver));
            // Gate 1 meter on LED 85 in `CSeries` style. The second strip repeats this layout on
            // LEDs 86 and 87.
            base.AddControl(new GateStatusMeterAssignerControl(base.TileType.ToString() + ".Focus.Meter.Gate1", AssignerRegularity.Regular, 0, 0, BroadcastTile.UnknownActive, new GateLedMeterDriver(this.GetLed(FocusElement.Gate1Meter), GateLedMeterDriver.Style.CSeries)));

            // Second shared driver, on LED 86, used by the DeEsser2 mode and Comp2 controls.
            var monitorDe2LedMeterDriver = new CompLedMeterDriver(this.GetLed(FocusElement.Comp2Meter));
            base.AddControl(new DeEsserModeAssignerControl(base.TileType.ToString() + ".Focus.Meter.DeEsser2Mode", AssignerRegularity.Regular, 0, 0, monitorDe2LedMeterDriver));
            base.AddControl(new CompMeterAssignerControl(base.TileType.ToString() + ".Focus.Meter.Comp2", AssignerRegularity.Regular, 0, 0, BroadcastTile.OtherActive2, monitorDe2LedMeterDriver));
            base.AddControl(new GateStatusMeterAssignerControl(base.TileType.ToString() + ".Focus.Meter.Gate2", AssignerRegularity.Regular, 0, 0, BroadcastTile.UnknownActive2, new GateLedMeterDriver(this.GetLed(FocusElement.Gate2Meter), GateLedMeterDriver.Style.CSeries)));

            // Plain LED control on LED 40, which lies between the user key LEDs (32 to 39) and the
            // Studio call LEDs (41 to 44).
            var remoteMeterLedControl = new LedAssignerControl
                (
                    base.TileType.ToString() + ".Focus.Meter.Remote",
                    AssignerRegularity.Regular,
                    0,
                    0,
                    this.GetLed(FocusElement.RemoteMeter),
                    0
                );
            base.AddControl
            (
                remoteMeterLedControl
            );
            // Focus Pfl uses switch 15 and LED 93, apart from the other Focus switches at 24 to
            // 28.
            base.AddPressModesAssignerControlCreator
            (
                new PressModesAssignerControlCreator
                (
                    this,
                    base.TileType.ToString() + ".Focus.Pfl.Switch",
                    AssignerRegularity.Regular,
                    0,
                    0,
                    this.GetSwitch(FocusElement.Pfl),
                    this.GetLed(FocusElement.Pfl),
                    PressModesAssignerControlCreator.Modes.Normal,
                    LedAssignerOutputHandler.Flags.None,
                    PressModesAssignerControlCreator.DelayTime.MediumShort
                )
            );
        }
        #endregion

        #region TestFunctions
        /// <summary>
        /// Registers test functions with the `TestMode` singleton, named with the same tile type
        /// prefix as the controls. The loop counts here are literals (4 calls, 8 user keys) rather
        /// than `StudioCallCount` and `UserKeyCount`, so they must be kept equal to those constants
        /// by hand.
        /// </summary>
        private void CreateTestFunctions()
        {
            // Every test function from this tile goes into the one shared instance.
            var testMode = Singleton<TestMode>.Instance;

            // Studio
            testMode.AddFunction(new TestPushSwitchFunction(base.TileType.ToString() + ".Studio.TestPushSwitchFunction.Cut", AssignerRegularity.Regular, 0, 0));
            testMode.AddFunction(new TestPushSwitchFunction(base.TileType.ToString() + ".Studio.TestPushSwitchFunction.Talk", AssignerRegularity.Regular, 0, 0));
            // The Studio encoder test uses the variant with extra LEDs, passing 1.
            testMode.AddFunction(new TestEncoderAndFlagFunctionWithExtraLeds(base.TileType.ToString() + ".Studio.TestEncoderFunction.Encoder", AssignerRegularity.Regular, 0, 0, 1));
            // Indices 0 to 3, matching the index used by the Studio call controls.
            for (int index = 0; index < 4; index++)
            {
                testMode.AddFunction(new TestPushSwitchFunction(base.TileType.ToString() + ".Studio.TestPushSwitchFunction.Call", AssignerRegularity.Regular, 0, index));
            }

            // Monitor
            testMode.AddFunction(new TestPushSwitchFunction(base.TileType.ToString() + ".Monitor.TestPushSwitchFunction.Rev", AssignerRegularity.Regular, 0, 0));
            testMode.AddFunction(new TestPushSwitchFunction(base.TileType.ToString() + ".Monitor.TestPushSwitchFunction.Phase", AssignerRegularity.Regular, 0, 0));
            testMode.AddFunction(new TestPushSwitchFunction(base.TileType.ToString() + ".Monitor.TestPushSwitchFunction.Pfl", AssignerRegularity.Regular, 0, 0));
            testMode.AddFunction(new TestPushSwitchFunction(base.TileType.ToString() + ".Monitor.TestPushSwitchFunction.Ex1", AssignerRegularity.Regular, 0, 0));
            testMode.AddFunction(new TestPushSwitchFunction(base.TileType.ToString() + ".Monitor.TestPushSwitchFunction.St", AssignerRegularity.Regular, 0, 0));
            testMode.AddFunction(new TestPushSwitchFunction(base.TileType.ToString() + ".Monitor.TestPushSwitchFunction.M", AssignerRegularity.Regular, 0, 0));
            testMode.AddFunction(new TestPushSwitchFunction(base.TileType.ToString() + ".Monitor.TestPushSwitchFunction.Alt", AssignerRegularity.Regular, 0, 0));
            testMode.AddFunction(new TestPushSwitchFunction(base.TileType.ToString() + ".Monitor.TestPushSwitchFunction.Ex2", AssignerRegularity.Regular, 0, 0));
            testMode.AddFunction(new TestPushSwitchFunction(base.TileType.ToString() + ".Monitor.TestPushSwitchFunction.Dim", AssignerRegularity.Regular, 0, 0));
            testMode.AddFunction(new TestPushSwitchFunction(base.TileType.ToString() + ".Monitor.TestPushSwitchFunction.Cut", AssignerRegularity.Regular, 0, 0));
            testMode.AddFunction(new TestEncoderAndFlagFunction(base.TileType.ToString() + ".Monitor.TestEncoderFunction.Misc.Encoder", AssignerRegularity.Regular, 0, 0));
            // The Main encoder gets the extra-LED variant, while the Misc encoder above uses the
            // plain `TestEncoderAndFlagFunction`.
            testMode.AddFunction(new TestEncoderAndFlagFunctionWithExtraLeds(base.TileType.ToString() + ".Monitor.TestEncoderFunction.Main.Encoder", AssignerRegularity.Regular, 0, 0, 1));

            // Focus
            testMode.AddFunction(new TestPushSwitchFunction(base.TileType.ToString() + ".Focus.TestPushSwitchFunction.Afl", AssignerRegularity.Regular, 0, 0));
            testMode.AddFunction(new TestPushSwitchFunction(base.TileType.ToString() + ".Focus.TestPushSwitchFunction.Q", AssignerRegularity.Regular, 0, 0));
            // Lock uses the extra-LED variant with 1. The other Focus switches use the plain push
            // switch test.
            testMode.AddFunction(new TestPushSwitchFunctionWithExtraLeds(base.TileType.ToString() + ".Focus.TestPushSwitchFunction.Lock", AssignerRegularity.Regular, 0, 0, 1));
            testMode.AddFunction(new TestPushSwitchFunction(base.TileType.ToString() + ".Focus.TestPushSwitchFunction.Call", AssignerRegularity.Regular, 0, 0));
            testMode.AddFunction(new TestPushSwitchFunction(base.TileType.ToString() + ".Focus.TestPushSwitchFunction.Mute", AssignerRegularity.Regular, 0, 0));
            // Receives `m_testModeMeterCollection` and `true`. No other test function here takes a
            // meter collection.
            testMode.AddFunction(new TestFaderAndMetersFunction(base.TileType.ToString() + ".Focus.TestFaderFunction", AssignerRegularity.Regular, 0, 0, this.m_testModeMeterCollection, true));
            testMode.AddFunction(new TestPushSwitchFunction(base.TileType.ToString() + ".Focus.TestPushSwitchFunction.BackstopPfl", AssignerRegularity.Regular, 0, 0));
            testMode.AddFunction(new TestPushSwitchFunction(base.TileType.ToString() + ".Focus.TestPushSwitchFunction.Pfl", AssignerRegularity.Regular, 0, 0));

            // User C Keys
            for (int index = 1; index <= 8; index++)
            {
                // User key indices run from 1 to 8, and the names omit the section segment used
                // elsewhere, being just tile type + ".TestPushSwitchFunction.UserCKeys".
                PRIRORA.DeviceManagement.TileTestFunction testFunction;
                if (index == 1 || index == 5)
                {
                    // has a led on it
                    testFunction = new TestPushSwitchFunctionWithExtraLeds(base.TileType.ToString() + ".TestPushSwitchFunction.UserCKeys", AssignerRegularity.Regular, 0, index, 1);
                }
                else
                {
                    // All other user keys (2, 3, 4, 6, 7, 8) get the plain push switch test.
                    testFunction = new TestPushSwitchFunction(base.TileType.ToString() + ".TestPushSwitchFunction.UserCKeys", AssignerRegularity.Regular, 0, index);
                }
                testMode.AddFunction(testFunction);
            }
        }
        #endregion

        /// <summary>
        /// Creates the same trio as the Studio encoder: a position control, a press-mode switch
        /// with a fine-adjust handler linked to the position control, and a touch control also
        /// linked to it. Names are built as name + ".Position", ".Switch" and ".Touch". Unlike the
        /// Studio encoder, the `index` parameter is passed as the first of the two integer
        /// arguments and 0 as the second. Both calls in this class pass index 0.
        /// </summary>
        private void AddMonitorEncoder(string name, MonitorElement element, AssignerRegularity regularity = AssignerRegularity.Regular, int index = 0, IDisplaysLegendOrValue display = null)
        {
            var encoderPositionAssignerControl = new EncoderPositionAssignerControl
            (
                name + ".Position",
                regularity,
                index,
                0,
                this.GetEncoderDelta(element),
                this.GetLed(element),
                display,
                false
            );
            // Added first because the switch handler and touch control both hold a reference to
            // this control.
            base.AddControl(encoderPositionAssignerControl);
            var encoderSwitch = new PressModesAssignerControlCreator
            (
                this,
                name + ".Switch",
                regularity,
                index,
                0,
                this.GetSwitch(element)
            );
            base.AddPressModesAssignerControlCreator(encoderSwitch);
            // Same linkage as the Studio encoder: the push switch gets a `FineAdjustSwitchHandler`
            // over this encoder's position control.
            encoderSwitch.SetExtraParallelInputHandler(new FineAdjustSwitchHandler(encoderPositionAssignerControl));
            base.AddControl(new EncoderTouchAssignerControl(name + ".Touch", regularity, index, 0, this.GetEncoderTouch(element), encoderPositionAssignerControl));
        }

        #region Functions for getting I/O resources

        #region Focus
        /// <summary>
        /// Every Focus getter follows one pattern: a static table turns the element into an index,
        /// and the base collection at that index is returned.
        /// </summary>
        private TileInput GetSwitch(FocusElement element)
        {
            int counter = GetSwitchIndex(element);
            return (this.m_pushSwitches[counter]);
        }

        /// <summary>
        /// The index is only read for `AutoMixMeter` and `SignalMeter`. For those two, a null index
        /// makes `index.Value` throw `InvalidOperationException`.
        /// </summary>
        private RgbLed GetLed(FocusElement element, int? index = null)
        {
            int counter = GetLedIndex(element, index);
            return (this.m_rgbLeds[counter]);
        }

        /// <summary>
        /// Focus is OLED 0 in `m_controls`. The others are Monitor 1, Studio 2, and user keys 3
        /// (upper) and 4 (lower).
        /// </summary>
        private ProgressTileDisplay GetOled(FocusElement element)
        {
            int counter = GetOledIndex(element);
            return (this.m_controls[counter]);
        }

        /// <summary>
        /// Focus switches use 15 (Pfl) and 24 to 28. An unmapped element triggers the assert. If
        /// execution continues past it, the method returns 0, which is the switch of user key 1.
        /// </summary>
        private static int GetSwitchIndex(FocusElement element)
        {
            switch (element)
            {
                case (FocusElement.Afl):
                    return 26;
                case (FocusElement.Q):
                    return 27;
                case (FocusElement.Lock):
                    return 24;
                case (FocusElement.Call):
                    return 25;
                case (FocusElement.Mute):
                    return 28;
                case (FocusElement.Pfl):
                    return 15;
                default:
                    PriroraAssert.Assert(false, "GetSwitchIndex - unhandled strip element.");
                    break;
            }

            return 0;
        }

        /// <summary>
        /// Meter elements return a base plus the segment index. For example, `SignalMeter` with
        /// index 3 gives 70 + 3 = 73. An unmapped element asserts and, if execution continues,
        /// returns LED 0.
        /// </summary>
        private static int GetLedIndex(FocusElement element, int? index = null)
        {
            switch (element)
            {
                case (FocusElement.Afl):
                    return 61;
                case (FocusElement.Q):
                    return 60;
                case (FocusElement.Lock):
                    return 63;
                case (FocusElement.Call):
                    return 62;
                case (FocusElement.Mute):
                    return 59;
                case (FocusElement.Pfl):
                    return 93;
                case (FocusElement.FaderLed1):
                    return 94;
                case (FocusElement.FaderLed2):
                    return 95;
                case (FocusElement.AutoMixMeter):
                    return 64 + index.Value;
                case (FocusElement.AutoMixGateMeter):
                    return 69;
                case (FocusElement.SignalMeter):
                    return 70 + index.Value;
                case (FocusElement.Comp1Meter):
                    return 84;
                case (FocusElement.Gate1Meter):
                    return 85;
                case (FocusElement.Comp2Meter):
                    return 86;
                case (FocusElement.Gate2Meter):
                    return 87;
                case (FocusElement.RemoteMeter):
                    return 40;
                default:
                    PriroraAssert.Assert(false, "GetLedIndex - unhandled strip element.");
                    break;
            }

            return 0;
        }

        /// <summary>
        /// Only `Display` is valid. Anything else asserts and then falls back to 0, which is the
        /// Focus OLED.
        /// </summary>
        private static int GetOledIndex(FocusElement element)
        {
            if (element == FocusElement.Display)
            {
                return 0;
            }
            else
            {
                PriroraAssert.Assert(false, "GetOLedIndex - unhandled strip element.");
            }

            return 0;
        }
        #endregion

        #region Studio
        /// <summary>
        /// The Studio getters share the same table-then-collection pattern. `index` only matters
        /// for `Call`.
        /// </summary>
        private TileInput GetSwitch(StudioElement element, int index = 0)
        {
            int counter = GetSwitchIndex(element, index);
            return (this.m_pushSwitches[counter]);
        }

        private RgbLed GetLed(StudioElement element, int index = 0)
        {
            int counter = GetLedIndex(element, index);
            return (this.m_rgbLeds[counter]);
        }

        private TileInput GetEncoderTouch(StudioElement element)
        {
            int counter = GetEncoderIndex(element);
            return (this.m_encoderTouches[counter]);
        }

        private TileInput GetEncoderDelta(StudioElement element)
        {
            int counter = GetEncoderIndex(element);
            return (this.m_encoderDeltas[counter]);
        }

        private ProgressTileDisplay GetOled(StudioElement element)
        {
            int counter = GetOledIndex(element);
            return (this.m_controls[counter]);
        }

        /// <summary>
        /// Studio switches map as Encoder 8, Cut 9, Talk 10 and Call 0 to 3 to 11 to 14. A call
        /// index outside 0 to 3 asserts, then breaks out and returns 0.
        /// </summary>
        private static int GetSwitchIndex(StudioElement element, int index)
        {
            switch (element)
            {
                case (StudioElement.Cut):
                    return 9;
                case (StudioElement.Talk):
                    return 10;
                case (StudioElement.Encoder):
                    return 8;
                case (StudioElement.Call):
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
                            PriroraAssert.Assert(false, "GetSwitchIndex - invalid studio index.");
                            break;
                    }
                    break;
                default:
                    PriroraAssert.Assert(false, "GetSwitchIndex - unhandled studio element.");
                    break;
            }

            return 0;
        }

        /// <summary>
        /// For `Call`, the inner switch has no default. An index outside 0 to 3 breaks out and
        /// returns 0 without reaching any assert, unlike `GetSwitchIndex`.
        /// </summary>
        private static int GetLedIndex(StudioElement element, int index)
        {
            switch (element)
            {
                case (StudioElement.Cut):
                    return 46;
                case (StudioElement.Talk):
                    return 45;
                case (StudioElement.Encoder):
                    return 47;
                case (StudioElement.Call):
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
                    break;
                default:
                    PriroraAssert.Assert(false, "GetLedIndex - unhandled studio element.");
                    break;
            }

            return 0;
        }

        /// <summary>
        /// Only the Studio encoder (index 2) is valid. Other elements throw instead of asserting,
        /// so a bad element fails here even if asserts do not stop execution.
        /// </summary>
        private static int GetEncoderIndex(StudioElement element)
        {
            if (element == StudioElement.Encoder)
            {
                return 2;
            }

            throw new ArgumentOutOfRangeException("studioElement");
        }

        /// <summary>
        /// Studio is OLED 2.
        /// </summary>
        private static int GetOledIndex(StudioElement element)
        {
            if (element == StudioElement.Display)
            {
                return 2;
            }
            else
            {
                PriroraAssert.Assert(false, "GetOLedIndex - unhandled studio key element.");
            }

            return 0;
        }
        #endregion

        #region Monitor
        /// <summary>
        /// The Monitor getters include encoder delta and touch lookups, used by
        /// `AddMonitorEncoder`.
        /// </summary>
        private TileInput GetSwitch(MonitorElement element)
        {
            int counter = GetSwitchIndex(element);
            return (this.m_pushSwitches[counter]);
        }

        private RgbLed GetLed(MonitorElement element)
        {
            int counter = GetLedIndex(element);
            return (this.m_rgbLeds[counter]);
        }

        private TileInput GetEncoderTouch(MonitorElement element)
        {
            int counter = GetEncoderIndex(element);
            return (this.m_encoderTouches[counter]);
        }

        private TileInput GetEncoderDelta(MonitorElement element)
        {
            int counter = GetEncoderIndex(element);
            return (this.m_encoderDeltas[counter]);
        }

        private ProgressTileDisplay GetOled(MonitorElement element)
        {
            int counter = GetOledIndex(element);
            return (this.m_controls[counter]);
        }

        /// <summary>
        /// The sums give Dim 16, Cut 17, St 18, Pfl 19, Ex1 20, M 21, Alt 22 and Ex2 23. The
        /// encoder push switches are 29 (Misc) and 30 (Main), the same numbers returned by
        /// `ConfigureNextDisplaySwitch` and `ResetAllDisplaysSwitch`.
        /// </summary>
        private static int GetSwitchIndex(MonitorElement element)
        {
            switch (element)
            {
                case (MonitorElement.Pfl):
                    return 2 + 13 + 4;
                case (MonitorElement.Ex1):
                    return 2 + 13 + 4 + 1;
                case (MonitorElement.St):
                    return 2 + 13 + 4 - 1;
                case (MonitorElement.M):
                    return 2 + 13 + 4 + 2;
                case (MonitorElement.Alt):
                    return 2 + 13 + 4 + 2 + 1;
                case (MonitorElement.Ex2):
                    return 2 + 13 + 4 + 2 + 2;
                case (MonitorElement.Dim):
                    return 2 + 13 + 1;
                case (MonitorElement.Cut):
                    return 2 + 13 + 2;
                case (MonitorElement.MiscEncoder):
                    return 29;
                case (MonitorElement.MainEncoder):
                    return 30;
                default:
                    PriroraAssert.Assert(false, "GetSwitchIndex - unhandled monitor element.");
                    break;
            }

            return 0;
        }

        /// <summary>
        /// Monitor LEDs occupy 48 to 55 for the switches, then 57 (Main encoder) and 58 (Misc
        /// encoder).
        /// </summary>
        private static int GetLedIndex(MonitorElement element)
        {
            switch (element)
            {
                case (MonitorElement.Pfl):
                    return 52;
                case (MonitorElement.Ex1):
                    return 51;
                case (MonitorElement.St):
                    return 53;
                case (MonitorElement.M):
                    return 50;
                case (MonitorElement.Alt):
                    return 49;
                case (MonitorElement.Ex2):
                    return 48;
                case (MonitorElement.Dim):
                    return 55;
                case (MonitorElement.Cut):
                    return 54;
                case (MonitorElement.MiscEncoder):
                    return 58;
                case (MonitorElement.MainEncoder):
                    return 57;
                default:
                    PriroraAssert.Assert(false, "GetLedIndex - unhandled monitor element.");
                    break;
            }

            return 0;
        }

        /// <summary>
        /// Only the two Monitor encoders are valid, at 0 (Misc) and 1 (Main). Any other element
        /// throws.
        /// </summary>
        private static int GetEncoderIndex(MonitorElement element)
        {
            switch (element)
            {
                case (MonitorElement.MiscEncoder):
                    return 0;
                case (MonitorElement.MainEncoder):
                    return 1;
                default:
                    throw new ArgumentOutOfRangeException("element");
            }
        }

        /// <summary>
        /// Monitor is OLED 1.
        /// </summary>
        private static int GetOledIndex(MonitorElement element)
        {
            if (element == MonitorElement.Display)
            {
                return 1;
            }
            else
            {
                PriroraAssert.Assert(false, "GetOLedIndex - unhandled monitor element.");
            }

            return 0;
        }
        #endregion

        #region User Softkeys
        /// <summary>
        /// The default index 1 matches the 1-based numbering used by the user key loop.
        /// </summary>
        private TileInput GetSwitch(UserKeyElement element, int index = 1)
        {
            int counter = GetSwitchIndex(element, index);
            return (this.m_pushSwitches[counter]);
        }

        private RgbLed GetLed(UserKeyElement element, int index = 1)
        {
            int counter = GetLedIndex(element, index);
            return (this.m_rgbLeds[counter]);
        }

        private ProgressTileDisplay GetOled(UserKeyElement element)
        {
            int counter = GetOledIndex(element);
            return (this.m_controls[counter]);
        }

        /// <summary>
        /// Index 1 to 8 maps to switch index − 1, so 1 gives 0 and 8 gives 7. An out-of-range index
        /// or a non-`Switch` element asserts and, if execution continues, returns 0.
        /// </summary>
        private static int GetSwitchIndex(UserKeyElement element, int index)
        {
            if (element == UserKeyElement.Switch)
            {
                switch (index)
                {
                    case 1:
                        return (0);
                    case 2:
                        return (1);
                    case 3:
                        return (2);
                    case 4:
                        return (3);
                    case 5:
                        return (4);
                    case 6:
                        return (5);
                    case 7:
                        return (6);
                    case 8:
                        return (7);
                    default:
                        PriroraAssert.Assert(false, "GetSwitchIndex - unhandled user key element.");
                        break;
                }
            }
            else
            {
                PriroraAssert.Assert(false, "GetSwitchIndex - unhandled user key element.");
            }

            return 0;
        }

        /// <summary>
        /// The LEDs run in reverse, computed as 40 − index: 1 gives 39 and 8 gives 32.
        /// </summary>
        private static int GetLedIndex(UserKeyElement element, int index)
        {
            if (element == UserKeyElement.Switch)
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
                        PriroraAssert.Assert(false, "GetLedIndex - unhandled user key element.");
                        break;
                }
            }
            else
            {
                PriroraAssert.Assert(false, "GetLedIndex - unhandled user key element.");
            }

            return 0;
        }

        /// <summary>
        /// Upper display is OLED 3, lower is OLED 4. Together with OLEDs 0 to 2 these are the five
        /// local OLEDs that `IsValidOledIndex` accepts with `oledIndex &lt; 5`.
        /// </summary>
        private static int GetOledIndex(UserKeyElement element)
        {
            switch (element)
            {
                case (UserKeyElement.UpperDisplay):
                    return 3;
                case (UserKeyElement.LowerDisplay):
                    return 4;
                default:
                    PriroraAssert.Assert(false, "GetOLedIndex - unhandled user key element.");
                    break;
            }

            return 0;
        }
        #endregion
        #endregion
        #region ICanConfigureOledDisplays Members

        /// <summary>
        /// Switch 29 is also the Misc encoder's push switch, and switch 30 (below) is the Main
        /// encoder's.
        /// </summary>
        int ICanConfigureOledDisplays.ConfigureNextDisplaySwitch { get { return 29; } }
        int ICanConfigureOledDisplays.ResetAllDisplaysSwitch { get { return 30; } }

        /// <summary>
        /// Writes the index to the console, then asks the expansion service about oledIndex − 8. If
        /// that returns false, it accepts the local OLEDs 0 to 4. For example, 9 queries
        /// `ListDeployment(1)`, while 3 queries `ListDeployment(-5)` and then passes the `&lt; 5`
        /// check. Any other index is rejected.
        /// </summary>
        bool ICanConfigureOledDisplays.IsValidOledIndex(int oledIndex)
        {
            System.Console.WriteLine("T S300 MasterTile looking at oled {0}", oledIndex);
            if (this.expansion.ListDeployment(oledIndex - 8))
            {
                return (true);
            }
            else if (oledIndex < 5)
            {
                return (true);
            }

            return (false);
        }

        #endregion
        /// <summary>
        /// The numeric values are not hardware indices. Every lookup goes through a switch on the
        /// element, so these values only identify elements, and renumbering them does not change
        /// any wiring.
        /// </summary>
        private enum StudioElement : int
        {
            Cut = 0,
            Talk = 1,
            Call = 2,
            Encoder = 3,
            Display = 4,
        }

        private enum MonitorElement : int
        {
            Dim = 0,
            Cut = 1,
            St = 2,
            Pfl = 3,
            Ex1 = 4,
            M = 5,
            Alt = 6,
            Ex2 = 7,
            MiscEncoder = 8,
            MainEncoder = 9,
            Display = 10,
        }

        /// <summary>
        /// Here `FaderLed2` has the lower value of the two fader LEDs, but `GetLedIndex` maps
        /// `FaderLed1` to 94 and `FaderLed2` to 95.
        /// </summary>
        private enum FocusElement : int
        {
            Afl = 0,
            Q = 1,
            Lock = 2,
            Call = 3,
            Mute = 4,
            Pfl = 5,
            FaderLed2 = 6,
            FaderLed1 = 7,
            AutoMixMeter = 8,
            AutoMixGateMeter = 9,
            SignalMeter = 10,
            Comp1Meter = 11,
            Gate1Meter = 12,
            Comp2Meter = 13,
            Gate2Meter = 14,
            RemoteMeter = 15,
            Display = 16,
        }

        private enum UserKeyElement : int
        {
            Switch = 0,
            UpperDisplay = 1,
            LowerDisplay = 2,
        }

        /// <summary>
        /// Used in the LINQ projection that builds the AutoMix meter's LED list. Each call resolves
        /// to LED 64 + index.
        /// </summary>
        private RgbLed GetAutoMixMeterLed(int index)
        {
            return this.GetLed(FocusElement.AutoMixMeter, index);
        }

        /// <summary>
        /// Used in the LINQ projection that builds the signal meter's LED list. Each call resolves
        /// to LED 70 + index.
        /// </summary>
        private RgbLed GetSignalMeterLed(int index)
        {
            return this.GetLed(FocusElement.SignalMeter, index);
        }
    }
}
