/*
 * Defines a broadcast control tile: its controls, index maps, test functions and intensity
 * settings. The constructor first adds the tile's OLED display modules, push switches and
 * encoders. It then wires each physical element to named assigner controls, and registers matching
 * test functions in the shared TestMode instance. Private lookup switches turn each Element value
 * into an index into the base-class collections for switches, RGB LEDs, encoder deltas, encoder
 * touches and displays, so a hardware remap only touches those switches. The intensity methods and
 * the ICanConfigureOledDisplays members are separate entry points that callers use once the tile
 * exists.
 */
namespace USBTiles.Broadcast {
    using PRIRORA.AssignerLib;
    using PRIRORA.DeviceManagement;
    using PRIRORA.DeviceManagement.AssignerControls;
    using PRIRORA.DeviceManagement.IO;
    using PRIRORA.DeviceManagement.IO.Leds;
    using PRIRORA.DeviceManagement.IO.Screen;
    using static PRIRORA.DeviceManagement.LedAssignerOutputHandler;
    using PRIRORA.NetworkTypes;
    using PRIRORA.RalneRen.Hibernation;
    using PRIRORA.ValdaRio;
    using PRIRORA.USBTiles;
    using PRIRORA.USBTiles.AssignerControls;
    using PRIRORA.USBTiles.Broadcast;
    using PRIRORA.UtilsLib;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    //================================================================
    internal class Ts300ControlTile : BroadcastTile, ICanConfigureOledDisplays, IHibernates, ITileSetsScreenIntensity {
        //=================================
        // Members
        enum Element { InputSolo, InputPhase, InputAtt, InputSelect, InputEncoder, TimeIn, TimeSelect,
                                    PanSelect, PathConfigSelect, ConsoleRedundancy, ConsolePower,
                                    PowerStatusA, PowerStatusB,
                                    BrightnessScreen, BrightnessSurface,
                                    Aux, StemMaster, MixMinusTracks, Fader, VcaMg,
                                    Lhs1, Lhs2, Lhs3, Lhs4, Lhs5, Lhs6,
                                    Rhs1, Rhs2, Rhs3, Rhs4, Rhs5, Rhs6,
                                    Bottom1, Bottom2, Bottom3,
                                    Home, Mon, ContextDisplay,
                                    ContextTopLeft, ContextEncoder,
                                    ContextBottomLeft, ContextBottomRight,
                                    EqIn, EqFiltersIn, EqSelect,
                                    DynPk, DynAuto,
                                    DynCompSolo, DynDeEss,
                                    DynCompIn, DynSelect, DynExp, DynGateSolo, DynGateIn, DynDyn2, InsertUp, InsertDown, InsertIn, InsertSelect,
                                    UserKeyDisplay, UserKeySwitch};

        /// <summary>
        /// Passed to AddBroadcastRgbLed in the constructor together with 0.
        /// </summary>
        public const int dataInitializedAndgeneratorID               = 128;
        /// <summary>
        /// Only used to derive other values: InvalidOledIndices becomes {4, 5, 6},
        /// ConfigureNextDisplaySwitch is 4 * 8 = 32 and ResetAllDisplaysSwitch is 33.
        /// </summary>
        const int UnusedOledIndexBase              = 4;

        /// <summary>
        /// LED indices returned by GetLedIndex range from 35 (user key 4) to 127 (InputSolo),
        /// inside a 128-slot range.
        /// </summary>
        const int RgbLedCount               = 128;
        /// <summary>
        /// Passed to AddSwitches. GetSwitchIndex returns values from 0 (Mon) to 71
        /// (PathConfigSelect), so every mapped switch fits in 72 slots.
        /// </summary>
        const int SwitchCount                = 72;
        /// <summary>
        /// Passed to AddFaderModules. GetOledIndex only ever returns 0, 1, 2, 3 or 7 out of these 8
        /// positions.
        /// </summary>
        const int OledDisplayCount                = 8;

        /// <summary>
        /// Passed to AddEncoders. GetEncoderIndex fills slots 0 to 18 with no gaps, one per encoder
        /// element.
        /// </summary>
        const int EncoderCount                = 19;

        //=================================
        // Properties
        // Interface contract - ITileSetsScreenIntensity
        public ushort MinScreenIntensity {
            // Lower bound reported through ITileSetsScreenIntensity. SetScreenIntensity does not
            // clamp to it, so callers must keep within 17..132 themselves.
            get { return 17; }
        }
        /// <summary>
        /// Upper bound of the screen intensity range reported to callers.
        /// </summary>
        public ushort MaxScreenIntensity {
            get { return 132; }
        }

        //=================================
        // Methods

        //-----------------------------------
        // Construction
        //
        public Ts300ControlTile(int tileId, TileManager tileManager) : base(tileId, (TileType)10, tileManager, 1.0, 1.0, 1.0) {
            AddBroadcastRgbLed(dataInitializedAndgeneratorID, 0);

            // The displays, switches and encoders are added before AddControls, because its Get*
            // helpers index into those collections by position.
            AddFaderModules(OledDisplayCount);
            base.AddSwitches(SwitchCount);
            base.AddEncoders(EncoderCount);

            // Every physical element gets its named assigner control here. The names, together
            // with the regularity and sub-index values, are how the rest of the system addresses
            // them.
            AddControls();
            // Test functions go into the TestMode instance returned by
            // Singleton<TestMode>.Instance, not into this tile. Their names mirror the control
            // names set up above.
            AddTestFunctions();
        }

        //-----------------------------------
        // Types...
        protected static readonly TileOenId[] IntensityOenIds = { TileOenId.Switch, TileOenId.Flag };

        /// <summary>
        /// Array order sets each left-hand encoder's 1-based sub-index in AddControls, so Lhs1 is
        /// registered as sub-index 1 and Lhs6 as 6.
        /// </summary>
        private static readonly Element[] LhsEncoders = {
              Element.Lhs1, Element.Lhs2, Element.Lhs3,
              Element.Lhs4, Element.Lhs5, Element.Lhs6
        };

        /// <summary>
        /// Same ordering rule as LhsEncoders, for the right-hand group registered under "Rhs".
        /// </summary>
        private static readonly Element[] RhsEncoders = {
              Element.Rhs1, Element.Rhs2, Element.Rhs3, Element.Rhs4,
              Element.Rhs5, Element.Rhs6
        };

        /// <summary>
        /// Three-element group registered under "Bottom", with sub-indices 1 to 3.
        /// </summary>
        private static readonly Element[] BottomEncoders = {
              Element.Bottom1, Element.Bottom2, Element.Bottom3
        };

        /// <summary>
        /// Holds 6 + 6 + 3 = 15 elements. AddTestFunctions only reads its Count, producing strip
        /// test functions 0 to 14.
        /// </summary>
        static private readonly List<Element> AllStripEncoders = LhsEncoders.Concat(RhsEncoders).Concat(BottomEncoders).ToList<Element>();
        /// <summary>
        /// Evaluates to {4, 5, 6}. GetOledIndex never returns these, so every display this tile
        /// binds passes IsValidOledIndex.
        /// </summary>
        static readonly List<int> InvalidOledIndices = new List<int> { UnusedOledIndexBase, UnusedOledIndexBase + 1, UnusedOledIndexBase + 2 };

        //-----------------------------------
        // Interface contract - ITileSetsScreenIntensity
        public override void SetLedIntensityPercentage(ushort intensity) {
            // The same percentage goes to every TileOenId group in IntensityOenIds (Switch and
            // Flag), so both kinds of LEDs dim together.
            foreach (TileOenId choice in IntensityOenIds) {
                OemRgbLedMessage(choice, intensity);
            }
            // The bitmap displays get the same value, so one call sets LED and display brightness
            // together.
            SetBitmapDisplayGlobalIntensity(intensity);
        }

        public void SetScreenIntensity(ushort intensity) {
            // Builds one serial message that carries only the intensity as an unsigned short.
            // End() closes it before it is queued for the device.
            PRIRORA.TempestSerialProtocol.TxMessage message = PRIRORA.TempestSerialProtocol.TxMessage.Allocate(79);
            message.AddUShort(intensity);
            message.End();
            // The message is queued under the label "SetScreenIntensity" rather than sent at once.
            // The value goes out exactly as passed, with no range check.
            base.QueueForSend("SetScreenIntensity", message, false);
        }

        //-----------------------------------
        // Private Methods
        //
        private ProgressTileDisplay GetOledDisplay(Element element, int userKey = 1) {
            // Looks up the display through GetOledIndex. For example, UserKeyDisplay with userKey
            // 2 gives index 1, so m_controls[1] is returned.
            int index = GetOledIndex(element, userKey);
            return m_controls[index];
        }

        /// <summary>
        /// Maps display elements to display positions. ContextDisplay is 3, and user keys 1 to 3
        /// count down to 2, 1 and 0. Any other element asserts and falls through to 0.
        /// </summary>
        private static int GetOledIndex(Element element, int userKey) {
            switch (element) {
                case Element.ContextDisplay:      return 3;
                case Element.UserKeyDisplay:
                    // Key 4 is special-cased to position 7, because the countdown formula would
                    // give 3 - 4 = -1.
                    if (userKey == 4) {
                        return 7;
                    }
                    // Example: userKey 1 gives 2 and userKey 3 gives 0. A userKey of 0 would give
                    // 3, the same position as ContextDisplay.
                    return 3 - userKey;                      // Indices are in reverse order, so counting down

                // If the assertion does not stop execution, the caller receives position 0, which
                // is user key 3's display.
                default:            PriroraAssert.Assert(false, "GetOLedIndex - unhandled strip element.");      break;
            }

            return 0;
        }

        /// <summary>
        /// Builds three controls under one name prefix: a ".Switch" press creator, a ".Position"
        /// encoder control and a ".Touch" control. The press creator gets no LED; the element's LED
        /// and the optional display go to the position control. The position control must exist
        /// before the touch control and the fine-adjust handler, since both are given it.
        /// </summary>
        private void AddEncoderAndFlagAssignerControlGroup(string name, Element element, AssignerRegularity regularity = AssignerRegularity.Solo, int regularityIndex = 0, IDisplaysLegendOrValue display = null) {
            // The switch is looked up with the default userKey of 1, which only matters for
            // UserKeySwitch.
            PressModesAssignerControlCreator psh = new PressModesAssignerControlCreator(this, name + ".Switch", regularity, regularityIndex, 0, GetSwitch(element));
            base.AddPressModesAssignerControlCreator(psh);
            EncoderPositionAssignerControl enc = new EncoderPositionAssignerControl(name + ".Position", regularity, regularityIndex, 0, GetEncoderDelta(element), GetLed(element), display, false);
            base.AddControl(enc);
            // The switch also feeds a FineAdjustSwitchHandler bound to the same position control.
            // This runs in parallel with its normal press-mode handling.
            psh.SetExtraParallelInputHandler(new FineAdjustSwitchHandler(enc));
            base.AddControl(new EncoderTouchAssignerControl(name + ".Touch", regularity, regularityIndex, 0, GetEncoderTouch(element), enc));
        }

        //-------------------
        // Tile IO
        //
        private void AddControls() {
            // Most plain buttons follow this pattern: Solo regularity, indices 0 and 0, and the
            // element's switch and LED with the default press mode.
            base.AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.Input.Solo.Switch",     AssignerRegularity.Solo, 0, 0, GetSwitch(Element.InputSolo), GetLed(Element.InputSolo)));
            base.AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.Input.Phase.Switch",    AssignerRegularity.Solo, 0, 0, GetSwitch(Element.InputPhase), GetLed(Element.InputPhase)));
            base.AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.Input.Att.Switch",      AssignerRegularity.Solo, 0, 0, GetSwitch(Element.InputAtt), GetLed(Element.InputAtt)));
            // The input encoder gets the full switch, position and touch group with no display
            // attached.
            AddEncoderAndFlagAssignerControlGroup("ControlTile.Input.Encoder", Element.InputEncoder, AssignerRegularity.Solo, 0, null);
            base.AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.Input.Select.Switch",   AssignerRegularity.Solo, 0, 0, GetSwitch(Element.InputSelect), GetLed(Element.InputSelect)));
            base.AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.Time.In.Switch",        AssignerRegularity.Solo, 0, 0, GetSwitch(Element.TimeIn), GetLed(Element.TimeIn)));
            base.AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.Time.Select.Switch",    AssignerRegularity.Solo, 0, 0, GetSwitch(Element.TimeSelect), GetLed(Element.TimeSelect)));
            base.AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.Pan.Select.Switch",     AssignerRegularity.Solo, 0, 0, GetSwitch(Element.PanSelect), GetLed(Element.PanSelect)));
            base.AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.PathConfig.Select.Switch",     AssignerRegularity.Solo, 0, 0, GetSwitch(Element.PathConfigSelect), GetLed(Element.PathConfigSelect)));

            base.AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.Console.Redundancy.Switch", AssignerRegularity.Solo, 0, 0, GetSwitch(Element.ConsoleRedundancy), GetLed(Element.ConsoleRedundancy)));
            base.AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.Console.Power.Switch",     AssignerRegularity.Solo, 0, 0, GetSwitch(Element.ConsolePower), GetLed(Element.ConsolePower)));
            // The two power status LEDs are output-only and have no switch, so they get
            // LedAssignerControl instead of a press creator.
            base.AddControl(new LedAssignerControl("ControlTile.Console.Power.StatusA", AssignerRegularity.Solo, 0, 0, GetLed(Element.PowerStatusA)));
            base.AddControl(new LedAssignerControl("ControlTile.Console.Power.StatusB", AssignerRegularity.Solo, 0, 0, GetLed(Element.PowerStatusB)));
            // Each tuple pairs a name prefix with an element, so the loop below builds the same
            // controls for both brightness encoders.
            var screenBrightnessMap  = new Tuple<string, Element>("ControlTile.Console.Brightness.Screen.", Element.BrightnessScreen);
            var surfaceBrightnessMap = new Tuple<string, Element>("ControlTile.Console.Brightness.Surface.", Element.BrightnessSurface);

            foreach (var brightnessMap in new Tuple<string, Element>[] { screenBrightnessMap, surfaceBrightnessMap }) {
                // The brightness switches are momentary and get no LED, which matches GetLedIndex
                // having no case for either brightness element.
                base.AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, brightnessMap.Item1 + "Switch", AssignerRegularity.Solo, 0, 0, GetSwitch(brightnessMap.Item2), null, PressModesAssignerControlCreator.Modes.Momentary));
                // The position control gets neither an LED nor a display. The touch control below
                // is bound to it.
                EncoderPositionAssignerControl scale = new EncoderPositionAssignerControl(brightnessMap.Item1 + "Position", AssignerRegularity.Solo, 0, 0, GetEncoderDelta(brightnessMap.Item2));
                base.AddControl(scale);
                base.AddControl(new EncoderTouchAssignerControl(brightnessMap.Item1 + "Touch", AssignerRegularity.Solo, 0, 0, GetEncoderTouch(brightnessMap.Item2), scale));
            }

            base.AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.Aux.Switch", AssignerRegularity.Solo, 0, 0, GetSwitch(Element.Aux), GetLed(Element.Aux)));
            base.AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.StemMaster.Switch", AssignerRegularity.Solo, 0, 0, GetSwitch(Element.StemMaster), GetLed(Element.StemMaster)));
            base.AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.MixMinusTracks.Switch", AssignerRegularity.Solo, 0, 0, GetSwitch(Element.MixMinusTracks), GetLed(Element.MixMinusTracks)));
            base.AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.Fader.Switch", AssignerRegularity.Solo, 0, 0, GetSwitch(Element.Fader), GetLed(Element.Fader)));
            base.AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.VcaMg.Switch", AssignerRegularity.Solo, 0, 0, GetSwitch(Element.VcaMg), GetLed(Element.VcaMg)));
            // Home is the only plain button in this block set to Momentary. The buttons around it
            // use the default mode.
            base.AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.Home.Switch", AssignerRegularity.Solo, 0, 0, GetSwitch(Element.Home), GetLed(Element.Home), PressModesAssignerControlCreator.Modes.Momentary));
            base.AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.Mon.Switch", AssignerRegularity.Solo, 0, 0, GetSwitch(Element.Mon), GetLed(Element.Mon)));
            // Every encoder in a group shares one control name, such as
            // "ControlTile.Rhs.Encoder.Position". Only the sub-index passed as ssw tells them
            // apart.
            var encoderInputMap = new Dictionary<string, Element[]> { { "Lhs", LhsEncoders }, { "Rhs", RhsEncoders }, { "Bottom", BottomEncoders } };
            foreach (var pair in encoderInputMap) {
                var group = pair.Key;
                for (int i = 0; i < pair.Value.Length; ++i) {
                    // Sub-indices are 1-based within each group. For example, Bottom3 is
                    // registered as "Bottom" with ssw 3.
                    var ssw = i + 1;
                    var element = pair.Value[i];
                    // A dual-display position control is created with the element's LED and a null
                    // display.
                    DualDisplayEncoderPositionAssignerControl enc = new DualDisplayEncoderPositionAssignerControl("ControlTile." + group + ".Encoder.Position", AssignerRegularity.Solo, 0, ssw, GetEncoderDelta(element), GetLed(element), (IDisplaysLegendOrValue)null);
                    base.AddControl(enc);
                    base.AddControl(new EncoderTouchAssignerControl("ControlTile." + group + ".Encoder.Touch", AssignerRegularity.Solo, 0, ssw, GetEncoderTouch(element), enc));
                    // Unlike the helper method, this press creator receives the position control
                    // as its last argument, as well as getting a fine-adjust handler below. It is
                    // momentary and gets no LED.
                    var psh = new PressModesAssignerControlCreator(this, "ControlTile." + group + ".Encoder.Switch", AssignerRegularity.Solo, 0, ssw, GetSwitch(element), null, PressModesAssignerControlCreator.Modes.Momentary, Flags.None, PressModesAssignerControlCreator.DefaultDelayTime, enc);
                    base.AddPressModesAssignerControlCreator(psh);
                    psh.SetExtraParallelInputHandler(new FineAdjustSwitchHandler(enc));
                }
            }

            // Built on display position 3. It is shared as the target of the context group label,
            // the three button labels and the context encoder group.
            MenuTileBitmapDisplayControl ctxDisplay = new MenuTileBitmapDisplayControl(this, "ControlTile.Context.Display", AssignerRegularity.Solo, 0, 0, GetOledDisplay(Element.ContextDisplay));
            base.AddControl(new FPGroupLabelAssignerControl("ControlTile.Context.Label", AssignerRegularity.Solo, 0, 0, ctxDisplay));
            base.AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.Context.TopLeftSwitch", AssignerRegularity.Solo, 0, 0, GetSwitch(Element.ContextTopLeft), GetLed(Element.ContextTopLeft)));
            // Each context switch has a label control with a matching location (TopLeft,
            // BottomLeft, BottomRight) on the shared context display.
            base.AddControl(new FPButtonLabelAssignerControl("ControlTile.Context.TopLeftSwitch.Label", AssignerRegularity.Solo, 0, 0, ctxDisplay, FPButtonLabelAssignerControl.Location.TopLeft));
            // The context encoder group gets ctxDisplay as its display, unlike the input encoder
            // group, which gets none.
            AddEncoderAndFlagAssignerControlGroup("ControlTile.Context.Encoder", Element.ContextEncoder, AssignerRegularity.Solo, 0, ctxDisplay);
            base.AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.Context.BottomLeftSwitch", AssignerRegularity.Solo, 0, 0, GetSwitch(Element.ContextBottomLeft), GetLed(Element.ContextBottomLeft)));
            base.AddControl(new FPButtonLabelAssignerControl("ControlTile.Context.BottomLeftSwitch.Label", AssignerRegularity.Solo, 0, 0, ctxDisplay, FPButtonLabelAssignerControl.Location.BottomLeft));
            base.AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.Context.BottomRightSwitch", AssignerRegularity.Solo, 0, 0, GetSwitch(Element.ContextBottomRight), GetLed(Element.ContextBottomRight)));
            base.AddControl(new FPButtonLabelAssignerControl("ControlTile.Context.BottomRightSwitch.Label", AssignerRegularity.Solo, 0, 0, ctxDisplay, FPButtonLabelAssignerControl.Location.BottomRight));

            // The EQ, dynamics and insert buttons all use the plain switch-plus-LED pattern.
            base.AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.Eq.EqIn.Switch", AssignerRegularity.Solo, 0, 0, GetSwitch(Element.EqIn), GetLed(Element.EqIn)));
            base.AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.Eq.FiltersIn.Switch", AssignerRegularity.Solo, 0, 0, GetSwitch(Element.EqFiltersIn), GetLed(Element.EqFiltersIn)));
            base.AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.Eq.Select.Switch", AssignerRegularity.Solo, 0, 0, GetSwitch(Element.EqSelect), GetLed(Element.EqSelect)));

            base.AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.Dynamics.Pk.Switch", AssignerRegularity.Solo, 0, 0, GetSwitch(Element.DynPk), GetLed(Element.DynPk)));
            base.AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.Dynamics.Auto.Switch", AssignerRegularity.Solo, 0, 0, GetSwitch(Element.DynAuto), GetLed(Element.DynAuto)));
            base.AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.Dynamics.CompSolo.Switch", AssignerRegularity.Solo, 0, 0, GetSwitch(Element.DynCompSolo), GetLed(Element.DynCompSolo)));
            base.AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.Dynamics.DeEss.Switch", AssignerRegularity.Solo, 0, 0, GetSwitch(Element.DynDeEss), GetLed(Element.DynDeEss)));
            base.AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.Dynamics.CompIn.Switch", AssignerRegularity.Solo, 0, 0, GetSwitch(Element.DynCompIn), GetLed(Element.DynCompIn)));
            base.AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.Dynamics.Select.Switch", AssignerRegularity.Solo, 0, 0, GetSwitch(Element.DynSelect), GetLed(Element.DynSelect)));
            base.AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.Dynamics.Exp.Switch", AssignerRegularity.Solo, 0, 0, GetSwitch(Element.DynExp), GetLed(Element.DynExp)));
            base.AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.Dynamics.GateSolo.Switch", AssignerRegularity.Solo, 0, 0, GetSwitch(Element.DynGateSolo), GetLed(Element.DynGateSolo)));
            base.AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.Dynamics.GateIn.Switch", AssignerRegularity.Solo, 0, 0, GetSwitch(Element.DynGateIn), GetLed(Element.DynGateIn)));
            base.AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.Dynamics.Dyn2.Switch", AssignerRegularity.Solo, 0, 0, GetSwitch(Element.DynDyn2), GetLed(Element.DynDyn2)));

            base.AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.Insert.ArrowUp.Switch", AssignerRegularity.Solo, 0, 0, GetSwitch(Element.InsertUp), GetLed(Element.InsertUp)));
            base.AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.Insert.ArrowDown.Switch", AssignerRegularity.Solo, 0, 0, GetSwitch(Element.InsertDown), GetLed(Element.InsertDown)));
            base.AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.Insert.In.Switch", AssignerRegularity.Solo, 0, 0, GetSwitch(Element.InsertIn), GetLed(Element.InsertIn)));
            base.AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.Insert.Select.Switch", AssignerRegularity.Solo, 0, 0, GetSwitch(Element.InsertSelect), GetLed(Element.InsertSelect)));

            // User keys 1 to 4 share the names "ControlTile.UserKeys.Display" and
            // "ControlTile.UserKeys.Switch" and differ by sub-index. For example, key 2 gets
            // display position 1, switch 2 and LED 37.
            for (int sswKeypad = 1; sswKeypad <= 4; ++sswKeypad) {
                base.AddControl(new BroadcastSoftkeyOledBitmapDisplayControl(this, "ControlTile.UserKeys.Display", AssignerRegularity.Solo, 0, sswKeypad, GetOledDisplay(Element.UserKeyDisplay, sswKeypad)));
                base.AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.UserKeys.Switch", AssignerRegularity.Solo, 0, sswKeypad, GetSwitch(Element.UserKeySwitch, sswKeypad), GetLed(Element.UserKeySwitch, sswKeypad)));
            }

        }

        //-------------------
        //
        private void AddTestFunctions() {
            TestMode tm = Singleton<TestMode>.Instance;
            // Test functions use the same Solo regularity as the controls. Nearly all use indices
            // 0 and 0, and the loops below supply the exceptions.
            tm.AddFunction(new TestPushSwitchFunction("ControlTile.TestPushSwitchFunction.Input.Solo", AssignerRegularity.Solo, 0, 0));
            tm.AddFunction(new TestPushSwitchFunction("ControlTile.TestPushSwitchFunction.Input.Phase", AssignerRegularity.Solo, 0, 0));
            tm.AddFunction(new TestPushSwitchFunction("ControlTile.TestPushSwitchFunction.Input.Att", AssignerRegularity.Solo, 0, 0));
            tm.AddFunction(new TestEncoderAndFlagFunction("ControlTile.TestEncoderFunction.Input.Encoder", AssignerRegularity.Solo, 0, 0));
            tm.AddFunction(new TestPushSwitchFunction("ControlTile.TestPushSwitchFunction.Input.Select", AssignerRegularity.Solo, 0, 0));
            tm.AddFunction(new TestPushSwitchFunction("ControlTile.TestPushSwitchFunction.Time.In", AssignerRegularity.Solo, 0, 0));
            tm.AddFunction(new TestPushSwitchFunction("ControlTile.TestPushSwitchFunction.Time.Select", AssignerRegularity.Solo, 0, 0));
            tm.AddFunction(new TestPushSwitchFunction("ControlTile.TestPushSwitchFunction.Pan.Select", AssignerRegularity.Solo, 0, 0));
            tm.AddFunction(new TestPushSwitchFunction("ControlTile.TestPushSwitchFunction.PathConfig.Select", AssignerRegularity.Solo, 0, 0));

            tm.AddFunction(new TestPushSwitchFunction("ControlTile.TestPushSwitchFunction.Redundancy.OCP", AssignerRegularity.Solo, 0, 0));
            // This is the power test entry and uses the variant that takes an extra LED argument,
            // here 2.
            tm.AddFunction(new TestPushSwitchFunctionWithExtraLeds("ControlTile.TestPushSwitchFunction.Power.On", AssignerRegularity.Solo, 0, 0, 2));
            tm.AddFunction(new TestPushSwitchFunction("ControlTile.TestPushSwitchFunction.Aux", AssignerRegularity.Solo, 0, 0));
            tm.AddFunction(new TestPushSwitchFunction("ControlTile.TestPushSwitchFunction.StemMaster", AssignerRegularity.Solo, 0, 0));
            tm.AddFunction(new TestPushSwitchFunction("ControlTile.TestPushSwitchFunction.MixMinusTracks", AssignerRegularity.Solo, 0, 0));
            tm.AddFunction(new TestPushSwitchFunction("ControlTile.TestPushSwitchFunction.Fader", AssignerRegularity.Solo, 0, 0));
            tm.AddFunction(new TestPushSwitchFunction("ControlTile.TestPushSwitchFunction.VcaMg", AssignerRegularity.Solo, 0, 0));
            tm.AddFunction(new TestPushSwitchFunction("ControlTile.TestPushSwitchFunction.Home", AssignerRegularity.Solo, 0, 0));
            tm.AddFunction(new TestPushSwitchFunction("ControlTile.TestPushSwitchFunction.Monitor", AssignerRegularity.Solo, 0, 0));

            // Adds one function per strip encoder with ssw running 0 to 14 under a single name.
            // The controls use 1-based sub-indices within three separately named groups.
            for (int ssw = 0; ssw < AllStripEncoders.Count; ++ssw) {
                tm.AddFunction(new TestEncoderAndFlagFunction("ControlTile.TestEncoderFunction", AssignerRegularity.Solo, 0, ssw));
            }

            // The context top-left test also uses the extra-LED variant, with an argument of 1.
            tm.AddFunction(new TestPushSwitchFunctionWithExtraLeds("ControlTile.TestPushSwitchFunction.Context.TopLeft", AssignerRegularity.Solo, 0, 0, 1));
            tm.AddFunction(new TestEncoderAndFlagFunction("ControlTile.TestEncoderFunction.Context.Encoder", AssignerRegularity.Solo, 0, 0));
            tm.AddFunction(new TestPushSwitchFunction("ControlTile.TestPushSwitchFunction.Context.BottomLeft", AssignerRegularity.Solo, 0, 0));
            tm.AddFunction(new TestPushSwitchFunction("ControlTile.TestPushSwitchFunction.Context.BottomRight", AssignerRegularity.Solo, 0, 0));
            tm.AddFunction(new TestPushSwitchFunction("ControlTile.TestPushSwitchFunction.Eq.EqIn", AssignerRegularity.Solo, 0, 0));
            tm.AddFunction(new TestPushSwitchFunction("ControlTile.TestPushSwitchFunction.Eq.FiltersIn", AssignerRegularity.Solo, 0, 0));
            tm.AddFunction(new TestPushSwitchFunction("ControlTile.TestPushSwitchFunction.Eq.Select", AssignerRegularity.Solo, 0, 0));

            tm.AddFunction(new TestPushSwitchFunction("ControlTile.TestPushSwitchFunction.Dynamics.Pk", AssignerRegularity.Solo, 0, 0));
            tm.AddFunction(new TestPushSwitchFunction("ControlTile.TestPushSwitchFunction.Dynamics.Auto", AssignerRegularity.Solo, 0, 0));
            tm.AddFunction(new TestPushSwitchFunction("ControlTile.TestPushSwitchFunction.Dynamics.CompSolo", AssignerRegularity.Solo, 0, 0));
            tm.AddFunction(new TestPushSwitchFunction("ControlTile.TestPushSwitchFunction.Dynamics.DeEss", AssignerRegularity.Solo, 0, 0));
            tm.AddFunction(new TestPushSwitchFunction("ControlTile.TestPushSwitchFunction.Dynamics.Comp.In", AssignerRegularity.Solo, 0, 0));
            tm.AddFunction(new TestPushSwitchFunction("ControlTile.TestPushSwitchFunction.Dynamics.Select", AssignerRegularity.Solo, 0, 0));
            tm.AddFunction(new TestPushSwitchFunction("ControlTile.TestPushSwitchFunction.Dynamics.Exp", AssignerRegularity.Solo, 0, 0));
            tm.AddFunction(new TestPushSwitchFunction("ControlTile.TestPushSwitchFunction.Dynamics.Gate.Solo", AssignerRegularity.Solo, 0, 0));
            tm.AddFunction(new TestPushSwitchFunction("ControlTile.TestPushSwitchFunction.Dynamics.Gate.In", AssignerRegularity.Solo, 0, 0));
            // The Dynamics.Select name appears a second time here, with sub-index 1; the earlier
            // entry uses 0.
            tm.AddFunction(new TestPushSwitchFunction("ControlTile.TestPushSwitchFunction.Dynamics.Select", AssignerRegularity.Solo, 0, 1));

            tm.AddFunction(new TestPushSwitchFunction("ControlTile.TestPushSwitchFunction.Insert.Up", AssignerRegularity.Solo, 0, 0));
            tm.AddFunction(new TestPushSwitchFunction("ControlTile.TestPushSwitchFunction.Insert.Down", AssignerRegularity.Solo, 0, 0));
            tm.AddFunction(new TestPushSwitchFunction("ControlTile.TestPushSwitchFunction.Insert.In", AssignerRegularity.Solo, 0, 0));
            tm.AddFunction(new TestPushSwitchFunction("ControlTile.TestPushSwitchFunction.Insert.Select", AssignerRegularity.Solo, 0, 0));

            // Uses sub-indices 1 to 4, matching the sub-indices given to the user key controls in
            // AddControls.
            for (int sswUserKey = 1; sswUserKey <= 4; ++sswUserKey) {
                tm.AddFunction(new TestPushSwitchFunctionWithExtraLeds("ControlTile.TestPushSwitchFunction.User", AssignerRegularity.Solo, 0, sswUserKey, 1));
            }
        }

        /// <summary>
        /// Returns the push switch at the slot mapped by GetSwitchIndex. userKey only changes the
        /// result for UserKeySwitch.
        /// </summary>
        private TileInput GetSwitch(Element element, int userKey = 1) {
            var index = GetSwitchIndex(element, userKey);
            return m_pushSwitches[index];
        }

        /// <summary>
        /// Returns the RGB LED at the slot mapped by GetLedIndex. userKey only matters for
        /// UserKeySwitch.
        /// </summary>
        private RgbLed GetLed(Element element, int userKey = 1) {
            var index = GetLedIndex(element, userKey);
            return m_rgbLeds[index];
        }

        /// <summary>
        /// The touch and delta lookups share GetEncoderIndex, so an encoder's touch sensing and
        /// rotation always come from the same slot.
        /// </summary>
        private TileInput GetEncoderTouch(Element element) {
            var index = GetEncoderIndex(element);
            return m_encoderTouches[index];
        }

        /// <summary>
        /// Rotation input for the encoder. It uses the same slot number as GetEncoderTouch for the
        /// same element.
        /// </summary>
        private TileInput GetEncoderDelta(Element element) {
            var index = GetEncoderIndex(element);
            return m_encoderDeltas[index];
        }

        /// <summary>
        /// Fixed map from element to switch slot (0 to 71), ordered by hardware layout rather than
        /// by group. Elements without a switch assert and return 0, such as PowerStatusA/B and both
        /// display elements.
        /// </summary>
        private static int GetSwitchIndex(Element element, int userKey = 1) {
            switch (element) {
                case Element.InputSolo:          return 64;
                case Element.InputPhase:          return 65;
                case Element.InputAtt:         return 66;
                case Element.InputSelect:        return 68;
                case Element.InputEncoder:          return 32;
                case Element.TimeIn:         return 67;
                case Element.TimeSelect: return 69;
                case Element.PanSelect:    return 70;
                case Element.PathConfigSelect:      return 71;

                case Element.ConsoleRedundancy:      return 61;
                case Element.ConsolePower:      return 62;

                // The two brightness encoders' push switches sit next to each other, at 48 and 49.
                case Element.BrightnessScreen:    return 48;
                case Element.BrightnessSurface:   return 49;

                case Element.Aux:      return 56;
                case Element.StemMaster:      return 57;
                case Element.MixMinusTracks:         return 58;
                case Element.Fader:      return 59;
                case Element.VcaMg:      return 60;

                // Strip encoder push switches: Lhs at 33 to 38, ContextEncoder at 39, Bottom at 40
                // to 42 and Rhs at 50 to 55.
                case Element.Lhs1:    return 33;
                case Element.Lhs2:    return 34;
                case Element.Lhs3:   return 35;
                case Element.Lhs4:   return 36;
                case Element.Lhs5:   return 37;
                case Element.Lhs6:   return 38;
                case Element.Rhs1:   return 50;
                case Element.Rhs2:   return 51;
                case Element.Rhs3:   return 52;
                case Element.Rhs4:   return 53;
                case Element.Rhs5:   return 54;
                case Element.Rhs6:   return 55;

                case Element.Bottom1:   return 40;
                case Element.Bottom2:   return 41;
                case Element.Bottom3:   return 42;

                case Element.Home:  return 24;
                case Element.Mon:  return 0;
                case Element.ContextTopLeft:   return 25;
                case Element.ContextEncoder:   return 39;

                case Element.ContextBottomLeft:   return 29;
                case Element.ContextBottomRight:   return 30;
                case Element.EqIn:   return 26;
                case Element.EqFiltersIn:   return 27;
                case Element.EqSelect:   return 28;
                case Element.DynPk:    return 16;
                case Element.DynAuto:    return 17;
                case Element.DynCompSolo:    return 18;
                case Element.DynDeEss:    return 19;
                case Element.DynCompIn:    return 20;
                case Element.DynSelect:    return 21;
                // From here the dynamics and insert switches interleave. DynExp, DynGateSolo,
                // DynGateIn and DynDyn2 take the even slots 8 to 14, and the insert switches take
                // the odd slots 9 to 15.
                case Element.DynExp:    return 8;
                case Element.DynGateSolo:   return 10;
                case Element.DynGateIn:    return 12;
                case Element.DynDyn2:     return 14;
                case Element.InsertUp:     return 9;
                case Element.InsertDown:    return 11;
                case Element.InsertIn:     return 13;
                case Element.InsertSelect:     return 15;

                // User keys 1 to 4 map directly to switch slots 1 to 4. A userKey of 0 would land
                // on Mon's slot 0.
                case Element.UserKeySwitch:      return userKey;              // UserKeys

                // On a failed assertion that does not halt, the fallback 0 is the Mon switch.
                default:            PriroraAssert.Assert(false, "GetSwitchIndex - unhandled element.");      break;
            }

            return 0;
        }

        /// <summary>
        /// Fixed map from element to LED slot. Most blocks count down from 127. The brightness and
        /// display elements have no case, so they reach the assertion.
        /// </summary>
        private static int GetLedIndex(Element element, int userKey = 1) {
            switch (element) {
                case Element.InputSolo:    return 127;
                case Element.InputPhase:    return 126;
                case Element.InputAtt:   return 125;
                case Element.InputSelect:  return 123;
                case Element.InputEncoder:    return 79;
                case Element.TimeIn:   return 124;
                case Element.TimeSelect:   return 122;
                case Element.PanSelect:  return 121;
                case Element.PathConfigSelect:    return 120;

                case Element.ConsoleRedundancy:   return 114;
                case Element.ConsolePower:   return 113;

                // These are the LEDs behind the two output-only power status controls.
                case Element.PowerStatusA:  return 95;
                case Element.PowerStatusB:  return 94;

                case Element.Aux:  return 119;
                case Element.StemMaster:  return 118;
                case Element.MixMinusTracks:   return 117;
                case Element.Fader:  return 116;
                case Element.VcaMg:  return 115;

                // Encoder ring LEDs: Lhs counts down from 78 to 73, and Rhs from 93 to 88. Bottom
                // runs 87 to 85, InputEncoder is 79 and ContextEncoder is 72.
                case Element.Lhs1:   return 78;
                case Element.Lhs2:   return 77;
                case Element.Lhs3:   return 76;
                case Element.Lhs4:   return 75;
                case Element.Lhs5:   return 74;
                case Element.Lhs6:   return 73;

                case Element.Rhs1:   return 93;
                case Element.Rhs2:   return 92;
                case Element.Rhs3:   return 91;
                case Element.Rhs4:   return 90;
                case Element.Rhs5:   return 89;
                case Element.Rhs6:   return 88;

                case Element.Bottom1:   return 87;
                case Element.Bottom2:   return 86;
                case Element.Bottom3:   return 85;

                case Element.Home:  return 63;
                case Element.Mon:  return 39;
                case Element.ContextTopLeft:   return 62;
                case Element.ContextEncoder:   return 72;

                case Element.ContextBottomLeft:   return 58;
                case Element.ContextBottomRight:   return 57;
                case Element.EqIn:   return 61;
                case Element.EqFiltersIn:   return 60;
                case Element.EqSelect:   return 59;
                case Element.DynPk:    return 55;
                case Element.DynAuto:    return 54;
                case Element.DynCompSolo:    return 53;
                case Element.DynDeEss:    return 52;
                case Element.DynCompIn:    return 51;
                case Element.DynSelect:    return 50;
                // These LEDs interleave like the switches: DynExp, DynGateSolo, DynGateIn and
                // DynDyn2 count down the odd slots 47 to 41, and the insert LEDs take the even
                // slots 46 to 40.
                case Element.DynExp:    return 47;
                case Element.DynGateSolo:   return 45;
                case Element.DynGateIn:    return 43;
                case Element.DynDyn2:     return 41;
                case Element.InsertUp:     return 46;
                case Element.InsertDown:    return 44;
                case Element.InsertIn:     return 42;
                case Element.InsertSelect:     return 40;

                // Computes 39 - userKey. Key 1 gives 38 and key 4 gives 35, just below Mon at 39.
                case Element.UserKeySwitch:     return 40 - 1 - userKey;            // UserKeys are in reverse order

                // If execution continues past the assertion, the fallback slot 0 is returned.
                default:            PriroraAssert.Assert(false, "GetLedIndex - unhandled element.");      break;
            }

            return 0;
        }

        //-------------------
        //
        private static int GetEncoderIndex(Element element) {
            // Maps encoder elements to slots 0 to 18: input 0, Lhs 1 to 6, context 7, Bottom 8 to
            // 10, brightness 11 and 12, and Rhs 13 to 18.
            switch (element) {
                case Element.InputEncoder:                        return 0;

                case Element.Lhs1:              return 1;
                case Element.Lhs2:              return 2;
                case Element.Lhs3:             return 3;
                case Element.Lhs4:             return 4;
                case Element.Lhs5:             return 5;
                case Element.Lhs6:             return 6;
                case Element.ContextEncoder:             return 7;

                case Element.Bottom1:             return 8;
                case Element.Bottom2:             return 9;
                case Element.Bottom3:             return 10;

                case Element.BrightnessScreen:              return 11;
                case Element.BrightnessSurface:             return 12;

                case Element.Rhs1:             return 13;
                case Element.Rhs2:             return 14;
                case Element.Rhs3:             return 15;
                case Element.Rhs4:             return 16;
                case Element.Rhs5:             return 17;
                case Element.Rhs6:             return 18;

                // If execution continues past the assertion, an unmapped element gets slot 0,
                // which belongs to the input encoder.
                default: PriroraAssert.Assert(false, "GetSwitchIndex - unhandled element.");         break;
            }

            return 0;
        }

        //-------------------
        // ICanConfigureOledDisplays interface
        int ICanConfigureOledDisplays.ConfigureNextDisplaySwitch => UnusedOledIndexBase * 8;
        /// <summary>
        /// Both switch numbers come from UnusedOledIndexBase: 4 * 8 = 32 for
        /// ConfigureNextDisplaySwitch and 32 + 1 = 33 for this one.
        /// </summary>
        int ICanConfigureOledDisplays.ResetAllDisplaysSwitch =>UnusedOledIndexBase * 8 + 1;

        /// <summary>
        /// Only checks membership in InvalidOledIndices. For example, 3 and 7 pass while 4, 5 and 6
        /// fail.
        /// </summary>
        bool ICanConfigureOledDisplays.IsValidOledIndex(int index) {
            return !InvalidOledIndices.Contains(index);
        }

    }
}
