/*
 * Describes a channel tile made of 16 strips and one bay section, and binds each physical switch,
 * RGB LED, encoder, fader and bitmap display on it to an assigner control addressed by regularity,
 * id and sub-regular. The constructor first runs the base setup calls, then AddAssignerControls
 * and AddTestFunctions, which both derive the same 1-based strip ids from the bay regular. The
 * private index helpers turn a logical strip or bay element into a position in the base arrays
 * m_pushSwitches and m_rgbLeds, so the binding code never handles raw hardware numbers. At
 * runtime, UncheckActivator spreads one intensity over the light groups, and the value event args
 * are filled with the bay and strip range this tile covers.
 */
using PRIRORA.DeviceManagement;
using PRIRORA.DeviceManagement.AssignerControls;
using PRIRORA.DeviceManagement.IO;
using PRIRORA.DeviceManagement.IO.Leds;
using PRIRORA.Severity;
using EncoderTouchAssignerControl = PRIRORA.DeviceManagement.AssignerControls.EncoderTouchAssignerControl;
using FaderTouchAssignerControl = PRIRORA.DeviceManagement.AssignerControls.FaderTouchAssignerControl;
using PRIRORA.UtilsLib;
using PRIRORA.USBTiles.AssignerControls;
using PRIRORA.USBTiles;
using PRIRORA.USBTiles.Broadcast;
using LayerTileBitmapDisplayControl = PRIRORA.USBTiles.LayerTileBitmapDisplayControl;
using MenuTileBitmapDisplayControl = PRIRORA.USBTiles.MenuTileBitmapDisplayControl;
using MultiStripMenuTileBitmapDisplayControlWrapper = PRIRORA.USBTiles.MultiStripMenuTileBitmapDisplayControlWrapper;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.RalneRen.Hibernation;
namespace USBTiles.Broadcast
{
    /// <summary>
    /// Channel tile that uses <see cref="ChanTileValueEventArgs"/> for its <see cref="TileValueEventArgs"/>.
    /// </summary>
    class Ts300ChanTile : VectorScopeRegistryStream, ICanConfigureOledDisplays, IHibernates
    {
        /// <summary>
        /// Public count; this class itself does not read it.
        /// </summary>
        public const int MaxChannelTiles = 40;
        /// <summary>
        /// Strips per tile: it sets the loop bounds and the stride between bays when strip ids are
        /// numbered (bay offset × 16 + 1).
        /// </summary>
        private const int Ts300StripMaxRegulars = 16;
        private const int NumEncoders = 16;
        /// <summary>
        /// These counts match the literals the constructor passes to the base setup calls (200, 3,
        /// 160, 16, 16).
        /// </summary>
        private const int NumRgbLeds = 200;
        private const int NumSwitches = 160;
        private const int NumBitmapDisplays = 3;
        /// <summary>
        /// Flag lights get a quarter of the requested intensity, e.g. 1000 becomes 250.
        /// </summary>
        private const float ReducedIntensityFactor = 0.25f;

        /// <summary>
        /// Logical parts of one strip; the enum order is not the hardware order, which
        /// GetSwitchIndex and GetLedIndex define on their own. FaderLed has an LED but no switch.
        /// </summary>
        private enum StripElement
        {
            TopLeftFPSwitch = 0,
            EncoderSwitch,
            BottomLeftFPSwitch,
            BottomRightFPSwitch,
            AflSwitch,
            QSwitch,
            SelectSwitch,
            MuteSwitch,
            PflSwitch,
            FaderLed,
        }

        /// <summary>
        /// Logical parts of the bay section; Menu2Bar has an LED but no switch, and BankCall is the
        /// only element that uses the regular argument.
        /// </summary>
        private enum BayElement
        {
            Menu1ArrowLeft = 0,
            Menu1ArrowRight,
            Menu1Enter,
            Menu1Flip,
            Menu2ArrowLeft,
            Menu2ArrowRight,
            Menu2Menu,
            Menu2User,
            Menu2Bar,
            Swap,
            Screen,
            BankCall
        }

        /// <summary>
        /// bayRegular fixes which strip ids this tile owns and which LAYER2 regular its bay
        /// controls answer to.
        /// </summary>
        public Ts300ChanTile(int tileId, TileManager tileManager, int bayRegular)
            : base(tileId, TileType.Ts300ChanTile, tileManager, 1.0, 1.0, 1.0)
        {
            // The setup calls run before AddAssignerControls, which indexes base collections up to
            // switch 159, LED 191, bitmap display 2 and strip 15, so those collections must be
            // that large by the time it runs.
            ConnectAspectAndSplitFunction(200, 0);
            PublishDomainAndSplitFunction(3);
            AddSwitches(160);
            AddEncoders(16);
            FreeOutlineAndSplitFunction(16);
            // Controls come first, then test functions; both walk the same 16 strips and the same
            // bay elements.
            AddAssignerControls(bayRegular);
            AddTestFunctions(bayRegular);
            wrapperAndcurrentWindow = true;
        }

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("Ts300 ChanTile");
        /// <summary>
        /// Lights in these groups get the full requested intensity.
        /// </summary>
        protected static readonly TileOenId[] s_fullIntensityOenIds = new TileOenId[] { TileOenId.Switch, TileOenId.LightBarMain };
        /// <summary>
        /// Lights in this group get the intensity scaled by ReducedIntensityFactor.
        /// </summary>
        protected static readonly TileOenId[] s_reducedIntensityOenIds = new TileOenId[] { TileOenId.Flag };

        /// <summary>
        /// Set the intensity of each light on this tile.
        /// </summary>
        /// <param name="intensity">New intensity of lights</param>
        public override void UncheckActivator(ushort intensity)
        {
            // Regular switches
            foreach (TileOenId oenId in s_fullIntensityOenIds)
            {
                CleanAssemblyAndSplitFunction(oenId, intensity);
            }

            // Reduced intensity switches, like Flag
            foreach (TileOenId oenId in s_reducedIntensityOenIds)
            {
                // Math.Round rounds a midpoint to even, so 10 gives 2.5 and then 2; the largest
                // ushort, 65535, gives 16384, which still fits.
                CleanAssemblyAndSplitFunction(oenId, (ushort)Math.Round(intensity * ReducedIntensityFactor));
            }

            // Bitmap displays
            base.SetBitmapDisplayGlobalIntensity(intensity);
        }

        /// <summary>
        /// Registers one set of controls per strip (HOLDING regularity, strip id) and then the
        /// bay-wide controls (LAYER2 regularity, bayRegular), taking hardware from the index
        /// helpers.
        /// </summary>
        private void AddAssignerControls(int bayRegular)
        {
            // Strip ids are 1-based and continue across bays; for a bay one above the LAYER2
            // minimum, firstStrip is 1 × 16 + 1 = 17, so its strips are 17 to 32.
            int firstStrip = (bayRegular - AssignerRegularityHelper.Min(AssignerRegularity.LAYER2)) * Ts300StripMaxRegulars + 1;

            // Bitmap display 0 serves as the Menu1 display for the whole bay; it is created once
            // and then shared out per strip by the wrapper below.
            MenuTileBitmapDisplayControl menuTileBitmapDisplayControl = new MenuTileBitmapDisplayControl(this, "Ts300ChannelTile.Bay.Menu1.BitmapDisplay",
                AssignerRegularity.LAYER2, bayRegular, 0, (TileBitmapDisplay)addressDisposedAndcurrentWindow[0], true);
            // The wrapper is sized for all 16 strips and hands each strip its own view of the one
            // Menu1 display.
            MultiStripMenuTileBitmapDisplayControlWrapper multiStripMenuTileBitmapDisplayControlWrapper =
                new MultiStripMenuTileBitmapDisplayControlWrapper(Ts300StripMaxRegulars, menuTileBitmapDisplayControl);

            for (int stripRegular = 0; stripRegular < Ts300StripMaxRegulars; stripRegular++)
            {
                int stripId = firstStrip + stripRegular;
                // The per-strip view drives the three button labels, the group label and the
                // encoder position display for this strip.
                IMenuTileBitmapDisplayControl mtdb = multiStripMenuTileBitmapDisplayControlWrapper.GetStripWrapperControl(stripRegular);

                // strip (channel) regular specific controls
                AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this,
                    "Ts300ChannelTile.Strip.TopLeftFPSwitch", AssignerRegularity.HOLDING, stripId, 0,
                    GetSwitch(StripElement.TopLeftFPSwitch, stripRegular),
                    GetLed(StripElement.TopLeftFPSwitch, stripRegular), PressModesAssignerControlCreator.Modes.HoldPressImmediatePress,
                    LedAssignerOutputHandler.Flags.None, PressModesAssignerControlCreator.BktsHoldRxDelay, null));

                AddControl(new FPButtonLabelAssignerControl("Ts300ChannelTile.Strip.TopLeftFPSwitch.Label",
                    AssignerRegularity.HOLDING, stripId, 0, mtdb, FPButtonLabelAssignerControl.Location.TopLeft));

                // The encoder switch has no LED of its own; its LED index (strip base + 6) goes to
                // the encoder position control instead.
                PressModesAssignerControlCreator sw = new PressModesAssignerControlCreator(this,
                    "Ts300ChannelTile.Strip.Encoder.Switch", AssignerRegularity.HOLDING, stripId, 0,
                    GetSwitch(StripElement.EncoderSwitch, stripRegular), null,
                    PressModesAssignerControlCreator.Modes.HoldPressImmediatePress, LedAssignerOutputHandler.Flags.None,
                    PressModesAssignerControlCreator.BktsHoldRxDelay);
                AddPressModesAssignerControlCreator(sw);

                // Must exist before the fine-adjust handler and the touch control below, since
                // both are given a reference to it.
                EncoderPositionAssignerControl encoderPositionAssignerControl = new EncoderPositionAssignerControl("Ts300ChannelTile.Strip.Encoder.Position",
                    AssignerRegularity.HOLDING, stripId, 0, m_encoderDeltas[stripRegular],
                    GetLed(StripElement.EncoderSwitch, stripRegular), new IMenuTileBitmapDisplayControl[] { mtdb });
                AddControl(encoderPositionAssignerControl);

                // Presses of the encoder switch are also passed to the fine-adjust handler of this
                // strip's encoder position, alongside the normal press handling.
                sw.SetExtraParallelInputHandler(new FineAdjustSwitchHandler(encoderPositionAssignerControl));

                // The encoder touch input is linked to the same position control that the
                // fine-adjust handler uses.
                AddControl(new EncoderTouchAssignerControl("Ts300ChannelTile.Strip.Encoder.Touch",
                    AssignerRegularity.HOLDING, stripId, 0, m_encoderTouches[stripRegular], encoderPositionAssignerControl));

                AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this,
                    "Ts300ChannelTile.Strip.BottomLeftFPSwitch", AssignerRegularity.HOLDING, stripId, 0,
                    GetSwitch(StripElement.BottomLeftFPSwitch, stripRegular),
                    GetLed(StripElement.BottomLeftFPSwitch, stripRegular), PressModesAssignerControlCreator.Modes.HoldPressImmediatePress,
                    LedAssignerOutputHandler.Flags.None, PressModesAssignerControlCreator.BktsHoldRxDelay));

                AddControl(new FPButtonLabelAssignerControl("Ts300ChannelTile.Strip.BottomLeftFPSwitch.Label",
                    AssignerRegularity.HOLDING, stripId, 0, mtdb, FPButtonLabelAssignerControl.Location.BottomLeft));

                AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this,
                    "Ts300ChannelTile.Strip.BottomRightFPSwitch", AssignerRegularity.HOLDING, stripId, 0,
                    GetSwitch(StripElement.BottomRightFPSwitch, stripRegular),
                    GetLed(StripElement.BottomRightFPSwitch, stripRegular), PressModesAssignerControlCreator.Modes.HoldPressImmediatePress,
                    LedAssignerOutputHandler.Flags.None, PressModesAssignerControlCreator.BktsHoldRxDelay));

                AddControl(new FPButtonLabelAssignerControl("Ts300ChannelTile.Strip.BottomRightFPSwitch.Label",
                    AssignerRegularity.HOLDING, stripId, 0, mtdb, FPButtonLabelAssignerControl.Location.BottomRight));

                AddControl(new FPGroupLabelAssignerControl("Ts300ChannelTile.Strip.FPLabel",
                    AssignerRegularity.HOLDING, stripId, 0, mtdb));

                AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this,
                    "Ts300ChannelTile.Strip.AflSwitch", AssignerRegularity.HOLDING, stripId, 0,
                    GetSwitch(StripElement.AflSwitch, stripRegular),
                    GetLed(StripElement.AflSwitch, stripRegular), PressModesAssignerControlCreator.Modes.HoldPressImmediatePress,
                    LedAssignerOutputHandler.Flags.None, PressModesAssignerControlCreator.BktsHoldRxDelay));

                // Q is the only strip switch that uses TogglePress; every other strip switch uses
                // HoldPressImmediatePress.
                AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this,
                    "Ts300ChannelTile.Strip.QSwitch", AssignerRegularity.HOLDING, stripId, 0,
                    GetSwitch(StripElement.QSwitch, stripRegular),
                    GetLed(StripElement.QSwitch, stripRegular), PressModesAssignerControlCreator.Modes.TogglePress,
                    LedAssignerOutputHandler.Flags.None, PressModesAssignerControlCreator.BktsHoldRxDelay));

                AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this,
                    "Ts300ChannelTile.Strip.SelectSwitch", AssignerRegularity.HOLDING, stripId, 0,
                    GetSwitch(StripElement.SelectSwitch, stripRegular),
                    GetLed(StripElement.SelectSwitch, stripRegular), PressModesAssignerControlCreator.Modes.HoldPressImmediatePress,
                    LedAssignerOutputHandler.Flags.None, PressModesAssignerControlCreator.BktsHoldRxDelay));

                AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this,
                    "Ts300ChannelTile.Strip.MuteSwitch", AssignerRegularity.HOLDING, stripId, 0,
                    GetSwitch(StripElement.MuteSwitch, stripRegular),
                    GetLed(StripElement.MuteSwitch, stripRegular), PressModesAssignerControlCreator.Modes.HoldPressImmediatePress,
                    LedAssignerOutputHandler.Flags.None, PressModesAssignerControlCreator.BktsHoldRxDelay));

                AddControl(new FaderTouchAssignerControl("Ts300ChannelTile.Strip.Fader.Touch",
                    AssignerRegularity.HOLDING, stripId, 0, m_faderTouches[stripRegular]));

                // The fader position control gets this strip's fader LED, whose index is 191 −
                // strip index.
                AddControl(new FaderPositionAssignerControl("Ts300ChannelTile.Strip.Fader.Position",
                    AssignerRegularity.HOLDING, stripId, 0, m_faderControllers[stripRegular],
                    new List<TileLed>() { GetLed(StripElement.FaderLed, stripRegular) }));

                // The backstop control is added only when the option is set, so strips lack it
                // otherwise.
                if (Options.Options.HasBackstopPfl)
                {
                    AddControl(new FaderBackstopAssignerControl("Ts300ChannelTile.Strip.Fader.Backstop",
                        AssignerRegularity.HOLDING, stripId, 0, m_faderBackstops[stripRegular]));
                }

                AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this,
                    "Ts300ChannelTile.Strip.PflSwitch", AssignerRegularity.HOLDING, stripId, 0,
                    GetSwitch(StripElement.PflSwitch, stripRegular),
                    GetLed(StripElement.PflSwitch, stripRegular), PressModesAssignerControlCreator.Modes.HoldPressImmediatePress,
                    LedAssignerOutputHandler.Flags.None, PressModesAssignerControlCreator.BktsHoldRxDelay));
            }

            // bay regular specific controls
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this,
                "Ts300ChannelTile.Bay.Menu1.ArrowLeft", AssignerRegularity.LAYER2, bayRegular, 0,
                GetSwitch(BayElement.Menu1ArrowLeft), GetLed(BayElement.Menu1ArrowLeft), PressModesAssignerControlCreator.Modes.TogglePress,
                LedAssignerOutputHandler.Flags.KilledByLampTest, PressModesAssignerControlCreator.BktsToggleRxDelay));

            // Both Menu1 arrows use TogglePress with the KilledByLampTest flag and
            // BktsToggleRxDelay; every other bay switch uses BktsHoldRxDelay and no flag.
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this,
                "Ts300ChannelTile.Bay.Menu1.ArrowRight", AssignerRegularity.LAYER2, bayRegular, 0,
                GetSwitch(BayElement.Menu1ArrowRight), GetLed(BayElement.Menu1ArrowRight), PressModesAssignerControlCreator.Modes.TogglePress,
                LedAssignerOutputHandler.Flags.KilledByLampTest, PressModesAssignerControlCreator.BktsToggleRxDelay));

            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this,
                "Ts300ChannelTile.Bay.Menu1.Enter", AssignerRegularity.LAYER2, bayRegular, 0,
                GetSwitch(BayElement.Menu1Enter), GetLed(BayElement.Menu1Enter), PressModesAssignerControlCreator.Modes.HoldPressImmediatePress,
                LedAssignerOutputHandler.Flags.None, PressModesAssignerControlCreator.BktsHoldRxDelay));

            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this,
                "Ts300ChannelTile.Bay.Menu1.Flip", AssignerRegularity.LAYER2, bayRegular, 0,
                GetSwitch(BayElement.Menu1Flip), GetLed(BayElement.Menu1Flip), PressModesAssignerControlCreator.Modes.TogglePress,
                LedAssignerOutputHandler.Flags.None, PressModesAssignerControlCreator.BktsHoldRxDelay));

            // Bitmap display 1 serves as the Menu2 display, bound straight to the bay regular
            // without a strip wrapper.
            AddControl(new LayerTileBitmapDisplayControl("Ts300ChannelTile.Bay.Menu2.BitmapDisplay",
                AssignerRegularity.LAYER2, bayRegular, 0, (TileBitmapDisplay)addressDisposedAndcurrentWindow[1]));

            // Menu2Bar is output only: an LED control at index 175 with no switch.
            AddControl(new LedAssignerControl("Ts300ChannelTile.Bay.Menu2.Bar",
                AssignerRegularity.LAYER2, bayRegular, 0, GetLed(BayElement.Menu2Bar),
                LedAssignerOutputHandler.Flags.None));

            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this,
                "Ts300ChannelTile.Bay.Menu2.ArrowLeft", AssignerRegularity.LAYER2, bayRegular, 0,
                GetSwitch(BayElement.Menu2ArrowLeft), GetLed(BayElement.Menu2ArrowLeft), PressModesAssignerControlCreator.Modes.TogglePress,
                LedAssignerOutputHandler.Flags.None, PressModesAssignerControlCreator.BktsHoldRxDelay));

            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this,
                "Ts300ChannelTile.Bay.Menu2.ArrowRight", AssignerRegularity.LAYER2, bayRegular, 0,
                GetSwitch(BayElement.Menu2ArrowRight), GetLed(BayElement.Menu2ArrowRight), PressModesAssignerControlCreator.Modes.TogglePress,
                LedAssignerOutputHandler.Flags.None, PressModesAssignerControlCreator.BktsHoldRxDelay));

            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this,
                "Ts300ChannelTile.Bay.Menu2.Menu", AssignerRegularity.LAYER2, bayRegular, 0,
                GetSwitch(BayElement.Menu2Menu), GetLed(BayElement.Menu2Menu), PressModesAssignerControlCreator.Modes.TogglePress,
                LedAssignerOutputHandler.Flags.None, PressModesAssignerControlCreator.BktsHoldRxDelay));

            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this,
                "Ts300ChannelTile.Bay.Menu2.User", AssignerRegularity.LAYER2, bayRegular, 0,
                GetSwitch(BayElement.Menu2User), GetLed(BayElement.Menu2User), PressModesAssignerControlCreator.Modes.TogglePress,
                LedAssignerOutputHandler.Flags.None, PressModesAssignerControlCreator.BktsHoldRxDelay));

            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this,
                "Ts300ChannelTile.Bay.Swap", AssignerRegularity.LAYER2, bayRegular, 0,
                GetSwitch(BayElement.Swap), GetLed(BayElement.Swap), PressModesAssignerControlCreator.Modes.TogglePress,
                LedAssignerOutputHandler.Flags.None, PressModesAssignerControlCreator.BktsHoldRxDelay));

            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this,
                "Ts300ChannelTile.Bay.Screen", AssignerRegularity.LAYER2, bayRegular, 0,
                GetSwitch(BayElement.Screen), GetLed(BayElement.Screen), PressModesAssignerControlCreator.Modes.TogglePress,
                LedAssignerOutputHandler.Flags.None, PressModesAssignerControlCreator.BktsHoldRxDelay));

            // bank bitmap display
            AddControl(new QuadBankBitmapDisplayControl(this, "Ts300ChannelTile.Bay.Bank.QuadBitmapDisplay",
                AssignerRegularity.LAYER2, bayRegular, 0, (TileBitmapDisplay)addressDisposedAndcurrentWindow[2]));

            // call keys in the bank, regular by regular
            foreach (int regular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.BANK))
            {
                // One call key per BANK regular, told apart by passing the regular as sub-regular;
                // the switch and LED indexes come from the BankCall cases of the bay index
                // helpers.
                AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "Ts300ChannelTile.Bay.Bank.Call",
                    AssignerRegularity.LAYER2, bayRegular, regular, GetSwitch(BayElement.BankCall, regular), GetLed(BayElement.BankCall, regular),
                    PressModesAssignerControlCreator.Modes.TogglePress, LedAssignerOutputHandler.Flags.None, PressModesAssignerControlCreator.BktsHoldRxDelay));
            }

        }

        /// <summary>
        /// Registers test-mode functions that mirror the controls above: 11 per strip under
        /// HOLDING, then bay and bank-call functions under LAYER2.
        /// </summary>
        private void AddTestFunctions(int bayRegular)
        {
            // Same strip numbering as AddAssignerControls, so test functions and controls share
            // strip ids.
            int firstStrip = (bayRegular - AssignerRegularityHelper.Min(AssignerRegularity.LAYER2)) * Ts300StripMaxRegulars + 1;

            // All functions go into the single shared TestMode instance.
            TestMode testMode = Singleton<TestMode>.Instance;
            for (int stripRegular = 0; stripRegular < Ts300StripMaxRegulars; stripRegular++)
            {
                int stripId = firstStrip + stripRegular;
                testMode.AddFunction(new TestPushSwitchFunction("Ts300ChannelTile.Strip.TestPushSwitchFunction.TopLeftFPSwitch", AssignerRegularity.HOLDING, stripId, 0));
                testMode.AddFunction(new TestEncoderAndFlagFunction("Ts300ChannelTile.Strip.TestEncoderFunction", AssignerRegularity.HOLDING, stripId, 0));
                testMode.AddFunction(new TestPushSwitchFunction("Ts300ChannelTile.Strip.TestPushSwitchFunction.BottomLeftFPSwitch", AssignerRegularity.HOLDING, stripId, 0));
                testMode.AddFunction(new TestPushSwitchFunction("Ts300ChannelTile.Strip.TestPushSwitchFunction.BottomRightFPSwitch", AssignerRegularity.HOLDING, stripId, 0));
                testMode.AddFunction(new TestPushSwitchFunction("Ts300ChannelTile.Strip.TestPushSwitchFunction.AflSwitch", AssignerRegularity.HOLDING, stripId, 0));
                testMode.AddFunction(new TestPushSwitchFunction("Ts300ChannelTile.Strip.TestPushSwitchFunction.QSwitch", AssignerRegularity.HOLDING, stripId, 0));
                testMode.AddFunction(new TestPushSwitchFunction("Ts300ChannelTile.Strip.TestSelectSwitchFunction.SelectSwitch", AssignerRegularity.HOLDING, stripId, 0));
                testMode.AddFunction(new TestPushSwitchFunction("Ts300ChannelTile.Strip.TestPushSwitchFunction.MuteSwitch", AssignerRegularity.HOLDING, stripId, 0));
                // stripRegular + firstStrip is the same value as stripId.
                testMode.AddFunction(new TestFaderAndMetersFunction("Ts300ChannelTile.Strip.TestFaderFunction", AssignerRegularity.HOLDING, stripRegular + firstStrip, 0, nameIDAndcurrentWindow, true));
                // This entry is added whatever the HasBackstopPfl option is set to, unlike the
                // backstop control.
                testMode.AddFunction(new TestPushSwitchFunction("Ts300ChannelTile.Strip.TestPushSwitchFunction.BackstopPflSwitch", AssignerRegularity.HOLDING, stripId, 0));
                testMode.AddFunction(new TestPushSwitchFunction("Ts300ChannelTile.Strip.TestPushSwitchFunction.PflSwitch", AssignerRegularity.HOLDING, stripId, 0));
            }
            // bay regular specific controls
            testMode.AddFunction(new TestPushSwitchFunctionWithExtraLeds("Ts300ChannelTile.Bay.TestPushSwitchFunction.Menu1.ArrowLeft",
                AssignerRegularity.LAYER2, bayRegular, 0, 1));
            // The Menu1 left arrow, Menu2 arrows and Screen use the variant that takes an extra
            // LED count of 1; the other bay keys use the plain push-switch test.
            testMode.AddFunction(new TestPushSwitchFunction("Ts300ChannelTile.Bay.TestPushSwitchFunction.Menu1.ArrowRight",
                AssignerRegularity.LAYER2, bayRegular, 0));
            testMode.AddFunction(new TestPushSwitchFunction("Ts300ChannelTile.Bay.TestPushSwitchFunction.Menu1.Enter", AssignerRegularity.LAYER2, bayRegular, 0));
            testMode.AddFunction(new TestPushSwitchFunction("Ts300ChannelTile.Bay.TestPushSwitchFunction.Menu1.Flip", AssignerRegularity.LAYER2, bayRegular, 0));
            testMode.AddFunction(new TestPushSwitchFunctionWithExtraLeds("Ts300ChannelTile.Bay.TestPushSwitchFunction.Menu2.ArrowLeft",
                AssignerRegularity.LAYER2, bayRegular, 0, 1));
            testMode.AddFunction(new TestPushSwitchFunctionWithExtraLeds("Ts300ChannelTile.Bay.TestPushSwitchFunction.Menu2.ArrowRight",
                AssignerRegularity.LAYER2, bayRegular, 0, 1));
            testMode.AddFunction(new TestPushSwitchFunction("Ts300ChannelTile.Bay.TestPushSwitchFunction.Menu2.Menu", AssignerRegularity.LAYER2, bayRegular, 0));
            testMode.AddFunction(new TestPushSwitchFunction("Ts300ChannelTile.Bay.TestPushSwitchFunction.Menu2.User", AssignerRegularity.LAYER2, bayRegular, 0));
            testMode.AddFunction(new TestPushSwitchFunction("Ts300ChannelTile.Bay.TestPushSwitchFunction.Bay.Swap", AssignerRegularity.LAYER2, bayRegular, 0));
            testMode.AddFunction(new TestPushSwitchFunctionWithExtraLeds("Ts300ChannelTile.Bay.TestPushSwitchFunction.Bay.Screen", AssignerRegularity.LAYER2, bayRegular, 0, 1));
            // Bank call tests use the same LAYER2 addressing, with one sub-regular per BANK
            // regular, as the call key controls.
            foreach (int regular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.BANK))
            {
                testMode.AddFunction(new TestPushSwitchFunction("Ts300ChannelTile.Bay.TestPushSwitchFunction.Bank.Call", AssignerRegularity.LAYER2, bayRegular, regular));
            }
        }

        /// <summary>
        /// Makes the base class build the channel variant, so FillTileValueEventArgs below can cast
        /// to it.
        /// </summary>
        protected override TileValueEventArgs CreateTileValueEventArgs()
        {
            return new ChanTileValueEventArgs();
        }

        protected override void FillTileValueEventArgs(TileValueEventArgs tvea)
        {
            base.FillTileValueEventArgs(tvea);
            // If another args type is passed in, only the base fields are filled.
            ChanTileValueEventArgs ctvea = tvea as ChanTileValueEventArgs;
            if (ctvea != null)
            {
                // The bay regular comes from the stored hardware configuration by tile id, not
                // from the constructor argument.
                int? bayRegular = PRIRORA.RalneRen.Platform.ConsoleHardwareConfiguration.ConsoleHardwareConfigStore.GetBayRegularFromTileId(base.TileId);
                if (bayRegular.HasValue)
                {
                    // Gives the same strip numbering as AddAssignerControls: offset 2 from the
                    // LAYER2 minimum gives StripOffset 33, so the strips are 33 to 48.
                    int bayRegOffset = bayRegular.Value - AssignerRegularityHelper.Min(AssignerRegularity.LAYER2);
                    ctvea.BayRegular = bayRegular.Value;
                    ctvea.NumStrips = Ts300StripMaxRegulars;
                    ctvea.StripOffset = bayRegOffset * Ts300StripMaxRegulars + 1;
                }
                else
                {
                    // When the bay is not found, the channel fields are left unset and only an
                    // error is traced, with the tile id as four hex digits.
                    s_trace.TraceEvent(TraceEventType.Error, 0, "FillTileValueEventArgs: Failed to fill in info as cannot find "
                        + "bay regular for tile ID 0x{0:x4}", base.TileId);
                }
            }
        }

        /*
         * Utility functions
         */
        private TileInput GetSwitch(StripElement element, int stripIndex)
        {
            // Gives the push switch for a strip element; a FaderLed request hits the assert in
            // GetSwitchIndex and falls back to switch 0.
            int stripSwitchNum = GetSwitchIndex(element, stripIndex);
            return m_pushSwitches[stripSwitchNum];
        }

        /// <summary>
        /// Gives the RGB LED for a strip element; every StripElement value has an LED case.
        /// </summary>
        private RgbLed GetLed(StripElement element, int stripIndex)
        {
            int stripLedNum = GetLedIndex(element, stripIndex);
            return m_rgbLeds[stripLedNum];
        }

        /// <summary>
        /// Strip switches fill indexes 0 to 127 in blocks of eight per strip, in the order the
        /// cases list, and PFL switches sit apart in the range 144 to 159.
        /// </summary>
        private static int GetSwitchIndex(StripElement element, int stripIndex)
        {
            // E.g. strip 5 has its block at 40 to 47, with the top-left switch at 40 and mute at
            // 47.
            int switchBase = stripIndex * 8;
            switch (element)
            {
                case StripElement.TopLeftFPSwitch:      return switchBase;
                case StripElement.EncoderSwitch:        return switchBase + 1;
                case StripElement.BottomLeftFPSwitch:   return switchBase + 2;
                case StripElement.BottomRightFPSwitch:  return switchBase + 3;
                case StripElement.SelectSwitch:         return switchBase + 4;
                case StripElement.AflSwitch:            return switchBase + 5;
                case StripElement.QSwitch:              return switchBase + 6;
                case StripElement.MuteSwitch:           return switchBase + 7;
                // PFL runs downward in two halves: strips 0 to 7 map to 151 down to 144, and
                // strips 8 to 15 map to 159 down to 152.
                case StripElement.PflSwitch:            return stripIndex < 8 ? (151 - stripIndex) : (167 - stripIndex);
                default:
                    PriroraAssert.Assert(false, "GetSwitchIndex - unhandled strip element.");
                    return 0;
            }
        }

        private static int GetLedIndex(StripElement element, int stripIndex)
        {
            // Each group of four strips takes 32 LEDs in reverse order inside the group: strip 0
            // starts at 24, strip 3 at 0, and strip 5 at (3 − 1) × 8 + 32 = 48, so strips 0 to 15
            // cover LEDs 0 to 127.
            int stripLedBase = (3 - stripIndex % 4) * 8 + 32 * (stripIndex / 4);
            switch (element)
            {
                case StripElement.MuteSwitch:           return stripLedBase;
                case StripElement.SelectSwitch:         return stripLedBase + 3;
                case StripElement.QSwitch:              return stripLedBase + 1;
                case StripElement.AflSwitch:            return stripLedBase + 2;
                case StripElement.TopLeftFPSwitch:      return stripLedBase + 7;
                case StripElement.EncoderSwitch:        return stripLedBase + 6;
                case StripElement.BottomLeftFPSwitch:   return stripLedBase + 5;
                case StripElement.BottomRightFPSwitch:  return stripLedBase + 4;
                // Strips 0 to 7 map to 136 to 143 and strips 8 to 15 map to 128 to 135.
                case StripElement.PflSwitch:            return stripIndex < 8 ? 136 + stripIndex : 120 + stripIndex;
                // Fader LEDs run from 191 for strip 0 down to 176 for strip 15.
                case StripElement.FaderLed:             return 191 - stripIndex;
                default:
                    PriroraAssert.Assert(false, "GetLedIndex - unhandled strip element.");
                    return 0;
            }
        }

        private TileInput GetSwitch(BayElement element, int regular = 1)
        {
            // The regular matters only for BankCall; every other element has a fixed index.
            int bayNum = GetSwitchIndex(element, regular);
            return m_pushSwitches[bayNum];
        }

        private RgbLed GetLed(BayElement element, int regular = 1)
        {
            int bayLedNum = GetLedIndex(element, regular);
            return m_rgbLeds[bayLedNum];
        }

        private static int GetSwitchIndex(BayElement element, int regular = 1)
        {
            switch (element)
            {
                case BayElement.Menu1ArrowLeft:     return 128;
                case BayElement.Menu1ArrowRight:    return 129;
                case BayElement.Menu1Enter:         return 130;
                case BayElement.Menu1Flip:          return 131;
                case BayElement.Menu2ArrowLeft:     return 132;
                case BayElement.Menu2ArrowRight:    return 133;
                case BayElement.Menu2Menu:          return 134;
                case BayElement.Menu2User:          return 135;
                case BayElement.Swap:               return 136;
                case BayElement.Screen:             return 137;
                // Bank call switches count up from 138, with regular 1 at 138, regular 2 at 139
                // and so on.
                case BayElement.BankCall:           return 138 + (regular - 1);
                default:
                    PriroraAssert.Assert(false, "GetSwitchIndex - unhandled bay element.");
                    return 0;
            }
        }

        private static int GetLedIndex(BayElement element, int regular = 1)
        {
            switch (element)
            {
                case BayElement.Menu1ArrowLeft:     return 159;
                case BayElement.Menu1ArrowRight:    return 158;
                case BayElement.Menu1Enter:         return 157;
                case BayElement.Menu1Flip:          return 156;
                case BayElement.Menu2ArrowLeft:     return 155;
                case BayElement.Menu2ArrowRight:    return 154;
                case BayElement.Menu2Menu:          return 153;
                case BayElement.Menu2User:          return 152;
                case BayElement.Menu2Bar:           return 175;
                case BayElement.Swap:               return 151;
                case BayElement.Screen:             return 150;
                // Bank call LEDs count down from 149, starting at the lowest BANK regular; if that
                // minimum is 1, regular 1 maps to 149 and regular 3 to 147.
                case BayElement.BankCall:           return 149 + AssignerRegularityHelper.Min(AssignerRegularity.BANK) - regular;
                default:
                    PriroraAssert.Assert(false, "GetLedIndex - unhandled bay element.");
                    return 0;
            }
        }

        /// <summary>
        /// Explicit interface members, reachable only through an ICanConfigureOledDisplays
        /// reference; each returns a fixed switch number.
        /// </summary>
        int ICanConfigureOledDisplays.ConfigureNextDisplaySwitch => 1;

        int ICanConfigureOledDisplays.ResetAllDisplaysSwitch => 9;

        /// <summary>
        /// Every index counts as valid here; no range check is done.
        /// </summary>
        bool ICanConfigureOledDisplays.IsValidOledIndex(int index)
        {
            return true;
        }
    }
}
