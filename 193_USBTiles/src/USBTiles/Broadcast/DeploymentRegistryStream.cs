/*
 * Builds the controls of one control tile and answers its intensity and OLED-configuration
 * queries. The constructor hands LED, OLED, switch and encoder counts to base methods. It then
 * registers press-mode switches, encoder position and touch controls, LED controls and OLED-backed
 * display controls, and adds test functions to the TestMode singleton. Each physical element is
 * named by the private ControlElement enum. The switch tables GetSwitchIndex, GetLedIndex,
 * GetEncoderIndex and GetOLedIndex turn it into a position in the base collections, and small
 * getters wrap those tables. Those collections must already hold those positions when the Add*
 * steps run, which is why the count calls come first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.TempestSerialProtocol;
using PRIRORA.DeviceManagement;
using PRIRORA.DeviceManagement.AssignerControls;
using PRIRORA.DeviceManagement.IO;
using PRIRORA.DeviceManagement.IO.Leds;
using PRIRORA.DeviceManagement.IO.Screen;
using PRIRORA.NetworkTypes;
using PRIRORA.RalneRen.Hibernation;
using PRIRORA.UtilsLib;
using PRIRORA.USBTiles;
using PRIRORA.USBTiles.AssignerControls;
using PRIRORA.USBTiles.Broadcast;

namespace USBTiles.Broadcast
{
    internal partial class DeploymentRegistryStream : VectorScopeRegistryStream, PRIRORA.USBTiles.AssignerControls.ICanConfigureOledDisplays, IHibernates, ITileSetsScreenIntensity
    {
#region Constructor

        /// <summary>
        /// Passes the device id and owning TileManager to the base constructor, together with
        /// TileType.ControlTile and three values of 1.0.
        /// </summary>
        public DeploymentRegistryStream(int deviceId, TileManager manager)
            : base(deviceId, TileType.ControlTile, manager, 1.0, 1.0, 1.0)
        {
            // The four calls before the Add* steps pass NumLeds, NumOleds, NumSwitches and
            // NumEncoders to base methods. The Add* steps then read m_rgbLeds,
            // addressDisposedAndcurrentWindow, m_pushSwitches, m_encoderDeltas and
            // m_encoderTouches at fixed positions, so these calls must stay first. Their counts
            // must also cover the highest positions used: LED 127 of 128, OLED 7 of 8, switch 71
            // of 72, encoder 18 of 19.
            ConnectAspectAndSplitFunction(NumLeds, 0);
            PublishDomainAndSplitFunction(NumOleds);
            base.AddSwitches(NumSwitches);
            base.AddEncoders(NumEncoders);
            // Each Add* step builds its own controls straight from the index tables and does not
            // depend on controls made by another step.
            AddInputControls();
            AddBrightnessControls();
            AddConsoleButtons();
            AddModKeyEncoders();
            AddContextControls();
            AddUserKeys();
            // AddTestFunctions only adds entries to the TestMode singleton; from this tile it
            // reads nothing but m_rgModKeyEncoders.Count.
            AddTestFunctions();
        }

#endregion Constructor

#region Fields

        /// <summary>
        /// LED count handed to the base in the constructor; GetLedIndex returns values from 35 up
        /// to 127 for handled elements, all inside it.
        /// </summary>
        public const int NumLeds = 128;
        /// <summary>
        /// User keys are numbered 1 to NumUserKeys, not from 0. That number is the instance id, the
        /// switch position from GetSwitchIndex and the input to the OLED and LED formulas.
        /// </summary>
        private const int NumUserKeys = 4;
        private const int NumRgbLeds = 128;
        /// <summary>
        /// Switch count; GetSwitchIndex uses positions 0 to 71, with 1 to 4 taken by the user keys.
        /// </summary>
        private const int NumSwitches = 72;
        /// <summary>
        /// OLED count; GetOLedIndex uses slots 0 to 3 and 7 for the context display and user keys,
        /// and slots 4 to 6 are the ones m_rgOledLcdIndexes lists.
        /// </summary>
        private const int NumOleds = 8;
        /// <summary>
        /// Encoder count; GetEncoderIndex maps its 19 encoder elements one-to-one onto positions 0
        /// to 18.
        /// </summary>
        private const int NumEncoders = 19;

        /// <summary>
        /// Regularity passed to every control and test function created in this file, and the
        /// default of the regularity parameter of AddEncoderControls.
        /// </summary>
        private const AssignerRegularity OperationMode = AssignerRegularity.Tile;

        /// <summary>
        /// Tile ids that UncheckActivator walks in this order, calling
        /// CleanAssemblyAndSplitFunction for each before it sets the bitmap display intensity.
        /// </summary>
        protected static readonly TileOenId[] m_rgFlankMeteringTiles = { TileOenId.Switch, TileOenId.Flag };

        /// <summary>
        /// The Lhs, Rhs and Bottom arrays fix the order within each encoder group.
        /// AddModKeyEncoders numbers instances from 1 in this order, so reordering an array changes
        /// which physical encoder receives which instance id.
        /// </summary>
        private static readonly ControlElement[] m_rgLhsEncoders =
        {
            ControlElement.Lhs1,
            ControlElement.Lhs2,
            ControlElement.Lhs3,
            ControlElement.Lhs4,
            ControlElement.Lhs5,
            ControlElement.Lhs6,
        };

        private static readonly ControlElement[] m_rgRhsEncoders =
        {
            ControlElement.Rhs1,
            ControlElement.Rhs2,
            ControlElement.Rhs3,
            ControlElement.Rhs4,
            ControlElement.Rhs5,
            ControlElement.Rhs6,
        };

        private static readonly ControlElement[] m_rgBottomEncoders =
        {
            ControlElement.Bottom1,
            ControlElement.Bottom2,
            ControlElement.Bottom3,
        };

        /// <summary>
        /// All 15 group encoders, in Lhs, Rhs, Bottom order. AddTestFunctions reads its Count to
        /// create one encoder test function per entry.
        /// </summary>
        private static readonly List<ControlElement> m_rgModKeyEncoders =
            System.Linq.Enumerable.ToList<ControlElement>(m_rgLhsEncoders.Concat(m_rgRhsEncoders).Concat(m_rgBottomEncoders));

        /// <summary>
        /// OLED slots that IsValidOledIndex rejects. None of the slots GetOLedIndex returns for the
        /// context display or user keys 1 to 4 (0, 1, 2, 3 and 7) is in this list.
        /// </summary>
        private static readonly List<int> m_rgOledLcdIndexes = new List<int>()
        {
            4,
            5,
            6
        };

#endregion Fields

#region Properties

        // ITileSetsScreenIntensity

        public ushort MinScreenIntensity
        {
            // The fixed range 17 to 132 is reported through ITileSetsScreenIntensity.
            // SetScreenIntensity does not clamp to it and sends whatever value it receives.
            get { return 17; }
        }

        public ushort MaxScreenIntensity
        {
            get { return 132; }
        }

        /// <summary>
        /// Applies one intensity value to both m_rgFlankMeteringTiles entries through
        /// CleanAssemblyAndSplitFunction, then calls SetBitmapDisplayGlobalIntensity with the same
        /// value. Because this is an override, callers going through the base type reach this
        /// version.
        /// </summary>
        public override void UncheckActivator(ushort intensity)
        {
            foreach (TileOenId flankMeteringTile in m_rgFlankMeteringTiles)
            {
                CleanAssemblyAndSplitFunction(flankMeteringTile, intensity);
            }
            SetBitmapDisplayGlobalIntensity(intensity);
        }

        public void SetScreenIntensity(ushort intensity) 
        {
            // The message carries a single ushort payload. End closes it before QueueForSend takes
            // it under the label SetScreenIntensity with false as the last argument.
            TxMessage msg = TxMessage.Allocate(79);
            msg.AddUShort((ushort)intensity);
            msg.End();
            QueueForSend("SetScreenIntensity", msg, false);
        }
#endregion Properties

#region Methods

        /// <summary>
        /// Resolves an OLED element to the display object stored in
        /// addressDisposedAndcurrentWindow. Index only matters for UserKeyDisplay, so the context
        /// display can be fetched with the default.
        /// </summary>
        private ToolboxOptionsRegistryStream GetOledDisplay(ControlElement element, int index = 1)
        {
            int oledIndex = GetOLedIndex(element, index);
            return addressDisposedAndcurrentWindow[oledIndex];
        }

        /// <summary>
        /// Maps an OLED element to its slot. The context display is slot 3, and user keys count
        /// down from slot 2: key 1 gives 3 - 1 = 2, key 2 gives 1 and key 3 gives 0. Key 4 is
        /// special-cased to 7 because 3 - 4 would be -1. Index is not range-checked, so 0 would
        /// give 3, the context display's slot.
        /// </summary>
        private static int GetOLedIndex(ControlElement element, int index)
        {
            switch (element)
            {
                case ControlElement.ContextDisplay:
                    return 3;

                case ControlElement.UserKeyDisplay:

                    if (index == 4) return 7;

                    return 3 - index;
                default:

                    // Every switch, LED and encoder element falls through to here. If the assert
                    // returns, slot 0, user key 3's display, is used.
                    PriroraAssert.Assert(false, "GetOLedIndex - unhandled strip element.");
                    return 0;
            }
        }

        /// <summary>
        /// Creates the three controls of a push encoder under one name prefix: a press-mode switch
        /// with no LED, a position control that drives the element's LED and the optional display,
        /// and a touch control bound to that position control. The position control must exist
        /// before the touch control is built and before a FineAdjustSwitchHandler wrapping it is
        /// attached to the switch as an extra parallel input handler.
        /// </summary>
        private void AddEncoderControls(string name, ControlElement element, AssignerRegularity regularity = OperationMode, int instanceId = 0, IDisplaysLegendOrValue display = null)
        {
            // The element is looked up in GetSwitchIndex, GetEncoderIndex and GetLedIndex, so an
            // element passed here needs a case in all three tables.
            var encoderSwitch = new PressModesAssignerControlCreator(this, name + ".Switch", regularity, instanceId, 0, GetInput(element), null, PressModesAssignerControlCreator.Modes.VGA, 0, PressModesAssignerControlCreator.DelayTime.LongDelay);
            AddPressModesAssignerControlCreator(encoderSwitch);

            var encoder = new EncoderPositionAssignerControl(name + ".Position", regularity, instanceId, 0, GetEncoderDelta(element), GetOutput(element), display, false);
            AddControl(encoder);
            encoderSwitch.SetExtraParallelInputHandler(new FineAdjustSwitchHandler(encoder));
            AddControl(new EncoderTouchAssignerControl(name + ".Touch", regularity, instanceId, 0, GetEncoderTouch(element), encoder));
        }

        /// <summary>
        /// Registers the input, time, pan, path-config and console switches in VGA mode with a long
        /// delay. Each switch reads its own push switch and drives its own LED. The input encoder
        /// goes through AddEncoderControls with no display.
        /// </summary>
        private void AddInputControls()
        {
            // Each plain switch pairs GetInput and GetOutput for the same element, so that element
            // must appear in both GetSwitchIndex and GetLedIndex.
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.Input.Solo.Switch", OperationMode, 0, 0, GetInput(ControlElement.InputSolo), GetOutput(ControlElement.InputSolo), PressModesAssignerControlCreator.Modes.VGA, 0, PressModesAssignerControlCreator.DelayTime.LongDelay));
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.Input.Phase.Switch", OperationMode, 0, 0, GetInput(ControlElement.InputPhase), GetOutput(ControlElement.InputPhase), PressModesAssignerControlCreator.Modes.VGA, 0, PressModesAssignerControlCreator.DelayTime.LongDelay));
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.Input.Att.Switch", OperationMode, 0, 0, GetInput(ControlElement.InputAtt), GetOutput(ControlElement.InputAtt), PressModesAssignerControlCreator.Modes.VGA, 0, PressModesAssignerControlCreator.DelayTime.LongDelay));

            // With the tables below, the input encoder reads switch 32, rotation and touch
            // position 0, and drives LED 79.
            AddEncoderControls("ControlTile.Input.Encoder", ControlElement.InputEncoder, OperationMode, 0, null);
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.Input.Select.Switch", OperationMode, 0, 0, GetInput(ControlElement.InputSelect), GetOutput(ControlElement.InputSelect), PressModesAssignerControlCreator.Modes.VGA, 0, PressModesAssignerControlCreator.DelayTime.LongDelay));

            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.Time.In.Switch", OperationMode, 0, 0, GetInput(ControlElement.TimeIn), GetOutput(ControlElement.TimeIn), PressModesAssignerControlCreator.Modes.VGA, 0, PressModesAssignerControlCreator.DelayTime.LongDelay));
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.Time.Select.Switch", OperationMode, 0, 0, GetInput(ControlElement.TimeSelect), GetOutput(ControlElement.TimeSelect), PressModesAssignerControlCreator.Modes.VGA, 0, PressModesAssignerControlCreator.DelayTime.LongDelay));

            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.Pan.Select.Switch", OperationMode, 0, 0, GetInput(ControlElement.PanSelect), GetOutput(ControlElement.PanSelect), PressModesAssignerControlCreator.Modes.VGA, 0, PressModesAssignerControlCreator.DelayTime.LongDelay));

            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.PathConfig.Select.Switch", OperationMode, 0, 0, GetInput(ControlElement.PathConfigSelect), GetOutput(ControlElement.PathConfigSelect), PressModesAssignerControlCreator.Modes.VGA, 0, PressModesAssignerControlCreator.DelayTime.LongDelay));

            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.Console.Redundancy.Switch", OperationMode, 0, 0, GetInput(ControlElement.Redundancy), GetOutput(ControlElement.Redundancy), PressModesAssignerControlCreator.Modes.VGA, 0, PressModesAssignerControlCreator.DelayTime.LongDelay));

            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.Console.Power.Switch", OperationMode, 0, 0, GetInput(ControlElement.Power), GetOutput(ControlElement.Power), PressModesAssignerControlCreator.Modes.VGA, 0, PressModesAssignerControlCreator.DelayTime.LongDelay));
            // StatusA and StatusB are LED-only controls on LEDs 95 and 94. They have no switch,
            // which is why their elements appear only in GetLedIndex.
            AddControl(new LedAssignerControl("ControlTile.Console.Power.StatusA", OperationMode, 0, 0, GetOutput(ControlElement.PowerStatusA), 0));
            AddControl(new LedAssignerControl("ControlTile.Console.Power.StatusB", OperationMode, 0, 0, GetOutput(ControlElement.PowerStatusB), 0));
        }

        /// <summary>
        /// Screen and surface brightness each get a switch, a position control and a touch control.
        /// The names come from appending Switch, Position or Touch to the group prefix.
        /// </summary>
        private void AddBrightnessControls()
        {
            var groups = new[] 
            { 
                new Tuple<string, ControlElement>("ControlTile.Console.Brightness.Screen.", ControlElement.ScreenBrightness), 
                new Tuple<string, ControlElement>("ControlTile.Console.Brightness.Surface.", ControlElement.SurfaceBrightness)
            };

            for (int i = 0; i < groups.Length; ++i)
            {
                var group = groups[i];
                // Unlike AddEncoderControls, this switch uses VGAToggle, and no
                // FineAdjustSwitchHandler is attached to it.
                AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, group.Item1 + "Switch", OperationMode, 0, 0, GetInput(group.Item2), null, PressModesAssignerControlCreator.Modes.VGAToggle, 0, PressModesAssignerControlCreator.DelayTime.LongDelay));

                var eName = group.Item1 + "Position";
                var delta = GetEncoderDelta(group.Item2);

                // The position control gets no LED and no display. It is built with the longer
                // constructor form, with four false values followed by 1.0.
                var encoder = new EncoderPositionAssignerControl(eName, OperationMode, 0, 0, delta, null, null, null, false, false, false, false, 1.0);

                AddControl(encoder);
                AddControl(new EncoderTouchAssignerControl(group.Item1 + "Touch", OperationMode, 0, 0, GetEncoderTouch(group.Item2), encoder));
            }
        }

        /// <summary>
        /// Registers seven console buttons, each reading its own switch and driving its own LED.
        /// Home alone uses VGAToggle; the rest use plain VGA.
        /// </summary>
        private void AddConsoleButtons()
        {
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.Aux.Switch", OperationMode, 0, 0, GetInput(ControlElement.Aux), GetOutput(ControlElement.Aux), PressModesAssignerControlCreator.Modes.VGA, 0, PressModesAssignerControlCreator.DelayTime.LongDelay));
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.StemMaster.Switch", OperationMode, 0, 0, GetInput(ControlElement.StemMaster), GetOutput(ControlElement.StemMaster), PressModesAssignerControlCreator.Modes.VGA, 0, PressModesAssignerControlCreator.DelayTime.LongDelay));

            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.MixMinusTracks.Switch", OperationMode, 0, 0, GetInput(ControlElement.MixMinusTracks), GetOutput(ControlElement.MixMinusTracks), PressModesAssignerControlCreator.Modes.VGA, 0, PressModesAssignerControlCreator.DelayTime.LongDelay));
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.Fader.Switch", OperationMode, 0, 0, GetInput(ControlElement.Fader), GetOutput(ControlElement.Fader), PressModesAssignerControlCreator.Modes.VGA, 0, PressModesAssignerControlCreator.DelayTime.LongDelay));

            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.VcaMg.Switch", OperationMode, 0, 0, GetInput(ControlElement.VcaMg), GetOutput(ControlElement.VcaMg), PressModesAssignerControlCreator.Modes.VGA, 0, PressModesAssignerControlCreator.DelayTime.LongDelay));

            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.Home.Switch", OperationMode, 0, 0, GetInput(ControlElement.Home), GetOutput(ControlElement.Home), PressModesAssignerControlCreator.Modes.VGAToggle, 0, PressModesAssignerControlCreator.DelayTime.LongDelay));

            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.Mon.Switch", OperationMode, 0, 0, GetInput(ControlElement.Mon), GetOutput(ControlElement.Mon), PressModesAssignerControlCreator.Modes.VGA, 0, PressModesAssignerControlCreator.DelayTime.LongDelay));
        }
        
        /// <summary>
        /// For each group and each encoder in it, creates a dual-display position control, a touch
        /// control and a press-mode switch. All are named ControlTile.&lt;group&gt;.Encoder.* and
        /// are told apart by instance index 1 to 6, or 1 to 3 for Bottom. The 15 encoders therefore
        /// share three name sets and differ only by index.
        /// </summary>
        private void AddModKeyEncoders()
        {
            var encoderGroups = new Dictionary<string, ControlElement[]> { { "Lhs", m_rgLhsEncoders }, 
                                                                           { "Rhs", m_rgRhsEncoders }, 
                                                                           { "Bottom", m_rgBottomEncoders } };
            foreach (var k in encoderGroups)
            {
                var eName = k.Key;
                var group = k.Value;
                for (int i = 0; i < group.Length; ++i)
                {
                    // Instance indexes start at 1, so Lhs1 is instance 1 and Bottom3 is instance 3
                    // of the Bottom names.
                    var index = i + 1;
                    var element = group[i];
                    // The position control is built first because both later controls receive it.
                    // The touch control takes it as its target, and the switch takes it as its
                    // last constructor argument and again wrapped in a FineAdjustSwitchHandler.
                    var position = new DualDisplayEncoderPositionAssignerControl("ControlTile." + eName + ".Encoder.Position",
                                                                                OperationMode, 0, index,
                                                                                GetEncoderDelta(element),
                                                                                GetOutput(element),
                                                                                null);
                    AddControl(position);
                    AddControl(new EncoderTouchAssignerControl("ControlTile." + eName + ".Encoder.Touch", OperationMode, 0, 
                                                               index, GetEncoderTouch(element), position));
                    // The switch gets no LED (null) and VGAToggle mode; the encoder's LED is given
                    // to the position control instead.
                    var encoder = new PressModesAssignerControlCreator(this, "ControlTile." + eName + ".Encoder.Switch", OperationMode, 0, 
                                                                       index, GetInput(element), null, 
                                                                       PressModesAssignerControlCreator.Modes.VGAToggle, 0, 
                                                                       PressModesAssignerControlCreator.DelayTime.LongDelay, position);
                    AddPressModesAssignerControlCreator(encoder);
                    encoder.SetExtraParallelInputHandler(new FineAdjustSwitchHandler(position));
                }
            }
        }

        /// <summary>
        /// Builds the context area around one MenuTileBitmapDisplayControl on OLED slot 3. The
        /// group label, three switch labels and the context encoder all receive this same display
        /// object, so it is created first. The EQ, dynamics and insert switches that follow are
        /// plain switch-plus-LED controls without a display.
        /// </summary>
        private void AddContextControls()
        {
            var contextDisplay = new MenuTileBitmapDisplayControl(this, "ControlTile.Context.Display", OperationMode, 0, 0, GetOledDisplay(ControlElement.ContextDisplay), false);
            AddControl(new FPGroupLabelAssignerControl("ControlTile.Context.Label", OperationMode, 0, 0, contextDisplay));
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.Context.TopLeftSwitch", OperationMode, 0, 0, GetInput(ControlElement.ContextTopLeft), GetOutput(ControlElement.ContextTopLeft), PressModesAssignerControlCreator.Modes.VGA, 0, PressModesAssignerControlCreator.DelayTime.LongDelay));
            // TopLeft, BottomLeft and BottomRight are the only FPButtonLabelAssignerControl
            // locations assigned on the shared display.
            AddControl(new FPButtonLabelAssignerControl("ControlTile.Context.TopLeftSwitch.Label", OperationMode, 0, 0, contextDisplay, FPButtonLabelAssignerControl.Location.TopLeft));
            // This is the only AddEncoderControls call in the file that passes a display; the
            // context encoder's position control receives contextDisplay.
            AddEncoderControls("ControlTile.Context.Encoder", ControlElement.ContextEncoder, OperationMode, 0, contextDisplay);

            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.Context.BottomLeftSwitch", OperationMode, 0, 0, GetInput(ControlElement.ContextBottomLeft), GetOutput(ControlElement.ContextBottomLeft), PressModesAssignerControlCreator.Modes.VGA, 0, PressModesAssignerControlCreator.DelayTime.LongDelay));
            AddControl(new FPButtonLabelAssignerControl("ControlTile.Context.BottomLeftSwitch.Label", OperationMode, 0, 0, contextDisplay, FPButtonLabelAssignerControl.Location.BottomLeft));
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.Context.BottomRightSwitch", OperationMode, 0, 0, GetInput(ControlElement.ContextBottomRight), GetOutput(ControlElement.ContextBottomRight), PressModesAssignerControlCreator.Modes.VGA, 0, PressModesAssignerControlCreator.DelayTime.LongDelay));
            AddControl(new FPButtonLabelAssignerControl("ControlTile.Context.BottomRightSwitch.Label", OperationMode, 0, 0, contextDisplay, FPButtonLabelAssignerControl.Location.BottomRight));

            // EQ, dynamics and insert switches follow the same pattern as AddInputControls: VGA
            // mode, long delay, and the element's own switch and LED.
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.Eq.EqIn.Switch", OperationMode, 0, 0, GetInput(ControlElement.EqIn), GetOutput(ControlElement.EqIn), PressModesAssignerControlCreator.Modes.VGA, 0, PressModesAssignerControlCreator.DelayTime.LongDelay));
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.Eq.FiltersIn.Switch", OperationMode, 0, 0, GetInput(ControlElement.EqFiltersIn), GetOutput(ControlElement.EqFiltersIn), PressModesAssignerControlCreator.Modes.VGA, 0, PressModesAssignerControlCreator.DelayTime.LongDelay));
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.Eq.Select.Switch", OperationMode, 0, 0, GetInput(ControlElement.EqSelect), GetOutput(ControlElement.EqSelect), PressModesAssignerControlCreator.Modes.VGA, 0, PressModesAssignerControlCreator.DelayTime.LongDelay));

            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.Dynamics.Pk.Switch", OperationMode, 0, 0, GetInput(ControlElement.DynamicsPk), GetOutput(ControlElement.DynamicsPk), PressModesAssignerControlCreator.Modes.VGA, 0, PressModesAssignerControlCreator.DelayTime.LongDelay));
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.Dynamics.Auto.Switch", OperationMode, 0, 0, GetInput(ControlElement.DynamicsAuto), GetOutput(ControlElement.DynamicsAuto), PressModesAssignerControlCreator.Modes.VGA, 0, PressModesAssignerControlCreator.DelayTime.LongDelay));
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.Dynamics.CompSolo.Switch", OperationMode, 0, 0, GetInput(ControlElement.DynamicsCompSolo), GetOutput(ControlElement.DynamicsCompSolo), PressModesAssignerControlCreator.Modes.VGA, 0, PressModesAssignerControlCreator.DelayTime.LongDelay));
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.Dynamics.DeEss.Switch", OperationMode, 0, 0, GetInput(ControlElement.DynamicsDeEss), GetOutput(ControlElement.DynamicsDeEss), PressModesAssignerControlCreator.Modes.VGA, 0, PressModesAssignerControlCreator.DelayTime.LongDelay));
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.Dynamics.CompIn.Switch", OperationMode, 0, 0, GetInput(ControlElement.DynamicsCompIn), GetOutput(ControlElement.DynamicsCompIn), PressModesAssignerControlCreator.Modes.VGA, 0, PressModesAssignerControlCreator.DelayTime.LongDelay));
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.Dynamics.Select.Switch", OperationMode, 0, 0, GetInput(ControlElement.DynamicsSelect), GetOutput(ControlElement.DynamicsSelect), PressModesAssignerControlCreator.Modes.VGA, 0, PressModesAssignerControlCreator.DelayTime.LongDelay));
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.Dynamics.Exp.Switch", OperationMode, 0, 0, GetInput(ControlElement.DynamicsExp), GetOutput(ControlElement.DynamicsExp), PressModesAssignerControlCreator.Modes.VGA, 0, PressModesAssignerControlCreator.DelayTime.LongDelay));
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.Dynamics.GateSolo.Switch", OperationMode, 0, 0, GetInput(ControlElement.DynamicsGateSolo), GetOutput(ControlElement.DynamicsGateSolo), PressModesAssignerControlCreator.Modes.VGA, 0, PressModesAssignerControlCreator.DelayTime.LongDelay));
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.Dynamics.GateIn.Switch", OperationMode, 0, 0, GetInput(ControlElement.DynamicsGateIn), GetOutput(ControlElement.DynamicsGateIn), PressModesAssignerControlCreator.Modes.VGA, 0, PressModesAssignerControlCreator.DelayTime.LongDelay));
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.Dynamics.Dyn2.Switch", OperationMode, 0, 0, GetInput(ControlElement.DynamicsDyn2), GetOutput(ControlElement.DynamicsDyn2), PressModesAssignerControlCreator.Modes.VGA, 0, PressModesAssignerControlCreator.DelayTime.LongDelay));

            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.Insert.ArrowUp.Switch", OperationMode, 0, 0, GetInput(ControlElement.InsertUp), GetOutput(ControlElement.InsertUp), PressModesAssignerControlCreator.Modes.VGA, 0, PressModesAssignerControlCreator.DelayTime.LongDelay));
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.Insert.ArrowDown.Switch", OperationMode, 0, 0, GetInput(ControlElement.InsertDown), GetOutput(ControlElement.InsertDown), PressModesAssignerControlCreator.Modes.VGA, 0, PressModesAssignerControlCreator.DelayTime.LongDelay));
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.Insert.In.Switch", OperationMode, 0, 0, GetInput(ControlElement.InsertIn), GetOutput(ControlElement.InsertIn), PressModesAssignerControlCreator.Modes.VGA, 0, PressModesAssignerControlCreator.DelayTime.LongDelay));
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.Insert.Select.Switch", OperationMode, 0, 0, GetInput(ControlElement.InsertSelect), GetOutput(ControlElement.InsertSelect), PressModesAssignerControlCreator.Modes.VGA, 0, PressModesAssignerControlCreator.DelayTime.LongDelay));
        }

        // here we add the user keys
        private void AddUserKeys()
        {
            // Key k gets a FileStreamRegistryStream on the OLED slot from GetOLedIndex (2, 1, 0, 7
            // for k = 1 to 4). It also gets a switch on position k whose LED is 39 - k (38, 37,
            // 36, 35). Both controls share their names across keys and carry k as the instance id.
            for (int i = 1; i <= NumUserKeys; ++i)
            {
                int userKey = i;
                AddControl(new FileStreamRegistryStream(this, "ControlTile.UserKeys.Display", OperationMode, 0, userKey, GetOledDisplay(ControlElement.UserKeyDisplay, userKey)));
                AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "ControlTile.UserKeys.Switch", OperationMode, 0, userKey, GetInput(ControlElement.UserKeySwitch, userKey), GetOutput(ControlElement.UserKeySwitch, userKey), PressModesAssignerControlCreator.Modes.VGA, 0, PressModesAssignerControlCreator.DelayTime.LongDelay));
            }
        }

        private void AddTestFunctions()
        {
            // All test functions go into the one TestMode instance from Singleton<TestMode>. They
            // are identified by name and instance id only; nothing here passes them this tile's
            // inputs or LEDs.
            var testMode = Singleton<TestMode>.Instance;

            testMode.AddFunction(new TestPushSwitchFunction("ControlTile.TestPushSwitchFunction.Input.Solo", OperationMode, 0, 0));
            testMode.AddFunction(new TestPushSwitchFunction("ControlTile.TestPushSwitchFunction.Input.Phase", OperationMode, 0, 0));
            testMode.AddFunction(new TestPushSwitchFunction("ControlTile.TestPushSwitchFunction.Input.Att", OperationMode, 0, 0));

            testMode.AddFunction(new TestEncoderAndFlagFunction("ControlTile.TestEncoderFunction.Input.Encoder", OperationMode, 0, 0));
            testMode.AddFunction(new TestPushSwitchFunction("ControlTile.TestPushSwitchFunction.Input.Select", OperationMode, 0, 0));
            testMode.AddFunction(new TestPushSwitchFunction("ControlTile.TestPushSwitchFunction.Time.In", OperationMode, 0, 0));
            testMode.AddFunction(new TestPushSwitchFunction("ControlTile.TestPushSwitchFunction.Time.Select", OperationMode, 0, 0));
            testMode.AddFunction(new TestPushSwitchFunction("ControlTile.TestPushSwitchFunction.Pan.Select", OperationMode, 0, 0));
            testMode.AddFunction(new TestPushSwitchFunction("ControlTile.TestPushSwitchFunction.PathConfig.Select", OperationMode, 0, 0));
            testMode.AddFunction(new TestPushSwitchFunction("ControlTile.TestPushSwitchFunction.Redundancy.OCP", OperationMode, 0, 0));
            // Power.On uses the extra-LED variant with 2, while Context.TopLeft and each user key
            // pass 1.
            testMode.AddFunction(new TestPushSwitchFunctionWithExtraLeds("ControlTile.TestPushSwitchFunction.Power.On", OperationMode, 0, 0, 2));

            testMode.AddFunction(new TestPushSwitchFunction("ControlTile.TestPushSwitchFunction.Aux", OperationMode, 0, 0));
            testMode.AddFunction(new TestPushSwitchFunction("ControlTile.TestPushSwitchFunction.StemMaster", OperationMode, 0, 0));

            testMode.AddFunction(new TestPushSwitchFunction("ControlTile.TestPushSwitchFunction.MixMinusTracks", OperationMode, 0, 0));
            testMode.AddFunction(new TestPushSwitchFunction("ControlTile.TestPushSwitchFunction.Fader", OperationMode, 0, 0));

            testMode.AddFunction(new TestPushSwitchFunction("ControlTile.TestPushSwitchFunction.VcaMg", OperationMode, 0, 0));
            testMode.AddFunction(new TestPushSwitchFunction("ControlTile.TestPushSwitchFunction.Home", OperationMode, 0, 0));
            testMode.AddFunction(new TestPushSwitchFunction("ControlTile.TestPushSwitchFunction.Monitor", OperationMode, 0, 0));

            // One encoder test function per group encoder, 15 in all, under a single name with
            // instance ids 0 to 14.
            for (int i = 0; i < m_rgModKeyEncoders.Count; ++i)
            {
                testMode.AddFunction(new TestEncoderAndFlagFunction("ControlTile.TestEncoderFunction", OperationMode, 0, i));
            }
            testMode.AddFunction(new TestPushSwitchFunctionWithExtraLeds("ControlTile.TestPushSwitchFunction.Context.TopLeft", OperationMode, 0, 0, 1));
            testMode.AddFunction(new TestEncoderAndFlagFunction("ControlTile.TestEncoderFunction.Context.Encoder", OperationMode, 0, 0));
            testMode.AddFunction(new TestPushSwitchFunction("ControlTile.TestPushSwitchFunction.Context.BottomLeft", OperationMode, 0, 0));
            testMode.AddFunction(new TestPushSwitchFunction("ControlTile.TestPushSwitchFunction.Context.BottomRight", OperationMode, 0, 0));

            testMode.AddFunction(new TestPushSwitchFunction("ControlTile.TestPushSwitchFunction.Eq.EqIn", OperationMode, 0, 0));
            testMode.AddFunction(new TestPushSwitchFunction("ControlTile.TestPushSwitchFunction.Eq.FiltersIn", OperationMode, 0, 0));
            testMode.AddFunction(new TestPushSwitchFunction("ControlTile.TestPushSwitchFunction.Eq.Select", OperationMode, 0, 0));
            testMode.AddFunction(new TestPushSwitchFunction("ControlTile.TestPushSwitchFunction.Dynamics.Pk", OperationMode, 0, 0));
            testMode.AddFunction(new TestPushSwitchFunction("ControlTile.TestPushSwitchFunction.Dynamics.Auto", OperationMode, 0, 0));
            testMode.AddFunction(new TestPushSwitchFunction("ControlTile.TestPushSwitchFunction.Dynamics.CompSolo", OperationMode, 0, 0));
            testMode.AddFunction(new TestPushSwitchFunction("ControlTile.TestPushSwitchFunction.Dynamics.DeEss", OperationMode, 0, 0));
            testMode.AddFunction(new TestPushSwitchFunction("ControlTile.TestPushSwitchFunction.Dynamics.Comp.In", OperationMode, 0, 0));
            testMode.AddFunction(new TestPushSwitchFunction("ControlTile.TestPushSwitchFunction.Dynamics.Select", OperationMode, 0, 0));
            testMode.AddFunction(new TestPushSwitchFunction("ControlTile.TestPushSwitchFunction.Dynamics.Exp", OperationMode, 0, 0));
            testMode.AddFunction(new TestPushSwitchFunction("ControlTile.TestPushSwitchFunction.Dynamics.Gate.Solo", OperationMode, 0, 0));
            testMode.AddFunction(new TestPushSwitchFunction("ControlTile.TestPushSwitchFunction.Dynamics.Gate.In", OperationMode, 0, 0));
            // Dynamics.Select is registered a second time here, with instance id 1.
            testMode.AddFunction(new TestPushSwitchFunction("ControlTile.TestPushSwitchFunction.Dynamics.Select", OperationMode, 0, 1));

            testMode.AddFunction(new TestPushSwitchFunction("ControlTile.TestPushSwitchFunction.Insert.Up", OperationMode, 0, 0));
            testMode.AddFunction(new TestPushSwitchFunction("ControlTile.TestPushSwitchFunction.Insert.Down", OperationMode, 0, 0));
            testMode.AddFunction(new TestPushSwitchFunction("ControlTile.TestPushSwitchFunction.Insert.In", OperationMode, 0, 0));
            testMode.AddFunction(new TestPushSwitchFunction("ControlTile.TestPushSwitchFunction.Insert.Select", OperationMode, 0, 0));

            // User-key test functions use instance ids 1 to 4, the same ids the user-key controls
            // carry.
            for (int i = 1; i <= NumUserKeys; ++i)
            {
                int userKey = i;
                testMode.AddFunction(new TestPushSwitchFunctionWithExtraLeds("ControlTile.TestPushSwitchFunction.User", OperationMode, 0, userKey, 1));
            }
        }

        /// <summary>
        /// Returns the push switch for an element from m_pushSwitches. Index defaults to 1 and only
        /// changes the result for UserKeySwitch.
        /// </summary>
        private TileInput GetInput(ControlElement element, int index = 1)
        {
            int iIndex = GetSwitchIndex(element, index);

            return m_pushSwitches[iIndex];
        }

        /// <summary>
        /// Returns the element's RGB LED from m_rgbLeds. As with GetInput, index only matters for
        /// UserKeySwitch.
        /// </summary>
        private RgbLed GetOutput(ControlElement element, int index = 1)
        {
            int iIndex = GetLedIndex(element, index);

            return m_rgbLeds[iIndex];
        }

        /// <summary>
        /// Touch and rotation share GetEncoderIndex, so one encoder's touch and delta inputs sit at
        /// the same position in m_encoderTouches and m_encoderDeltas.
        /// </summary>
        private TileInput GetEncoderTouch(ControlElement element)
        {
            int iIndex = GetEncoderIndex(element);
            return m_encoderTouches[iIndex];
        }

        private TileInput GetEncoderDelta(ControlElement element)
        {
            int iIndex = GetEncoderIndex(element);
            return m_encoderDeltas[iIndex];
        }

        /// <summary>
        /// Maps an element to its push-switch position. Positions 5 to 7, 22, 23, 31, 43 to 47 and
        /// 63 are used by no element here. Dynamics and insert switches interleave from 8 to 15:
        /// Exp 8, InsertUp 9, GateSolo 10, and so on.
        /// </summary>
        private static int GetSwitchIndex(ControlElement element, int index = 1)
        {
            switch (element)
            {
                case ControlElement.InputSolo: return 64;
                case ControlElement.InputPhase: return 65;
                case ControlElement.InputAtt: return 66;

                case ControlElement.InputSelect: return 68;
                case ControlElement.InputEncoder: return 32;

                case ControlElement.TimeIn: return 67;
                case ControlElement.TimeSelect: return 69;
                case ControlElement.PanSelect: return 70;
                case ControlElement.PathConfigSelect: return 71;

                case ControlElement.Redundancy: return 61;
                case ControlElement.Power: return 62;

                case ControlElement.ScreenBrightness: return 48;
                case ControlElement.SurfaceBrightness: return 49;

                case ControlElement.Aux: return 56;
                case ControlElement.StemMaster: return 57;
                case ControlElement.MixMinusTracks: return 58;
                case ControlElement.Fader: return 59;
                case ControlElement.VcaMg: return 60;

                case ControlElement.Lhs1: return 33;
                case ControlElement.Lhs2: return 34;
                case ControlElement.Lhs3: return 35;
                case ControlElement.Lhs4: return 36;
                case ControlElement.Lhs5: return 37;
                case ControlElement.Lhs6: return 38;

                case ControlElement.Rhs1: return 50;
                case ControlElement.Rhs2: return 51;
                case ControlElement.Rhs3: return 52;
                case ControlElement.Rhs4: return 53;
                case ControlElement.Rhs5: return 54;
                case ControlElement.Rhs6: return 55;

                case ControlElement.Bottom1: return 40;
                case ControlElement.Bottom2: return 41;
                case ControlElement.Bottom3: return 42;

                case ControlElement.Home: return 24;
                case ControlElement.Mon: return 0;

                case ControlElement.ContextTopLeft: return 25;
                case ControlElement.ContextEncoder: return 39;
                case ControlElement.ContextBottomLeft: return 29;
                case ControlElement.ContextBottomRight: return 30;

                case ControlElement.EqIn: return 26;
                case ControlElement.EqFiltersIn: return 27;
                case ControlElement.EqSelect: return 28;

                case ControlElement.DynamicsPk: return 16;
                case ControlElement.DynamicsAuto: return 17;
                case ControlElement.DynamicsCompSolo: return 18;
                case ControlElement.DynamicsDeEss: return 19;
                case ControlElement.DynamicsCompIn: return 20;
                case ControlElement.DynamicsSelect: return 21;
                case ControlElement.DynamicsExp: return 8;
                case ControlElement.DynamicsGateSolo: return 10;
                case ControlElement.DynamicsGateIn: return 12;
                case ControlElement.DynamicsDyn2: return 14;

                case ControlElement.InsertUp: return 9;
                case ControlElement.InsertDown: return 11;
                case ControlElement.InsertIn: return 13;
                case ControlElement.InsertSelect: return 15;

                // User key k reads switch k, so keys 1 to 4 use positions 1 to 4; an index of 0
                // would land on Mon's position 0.
                case ControlElement.UserKeySwitch: return index;

                default:

                    // Elements without a switch, such as PowerStatusA and the two display
                    // elements, end up here. If the assert returns, position 0, the Mon switch, is
                    // used.
                    PriroraAssert.Assert(false, "GetSwitchIndex - unhandled element.");
                    return 0;
            }
        }

        /// <summary>
        /// Maps an element to its RGB LED position, from 35 to 127. Many groups run downward where
        /// their switches run upward. InputSolo, InputPhase and InputAtt sit on switches 64 to 66
        /// but LEDs 127 to 125, and Lhs1 to Lhs6 sit on switches 33 to 38 but LEDs 78 to 73.
        /// </summary>
        private static int GetLedIndex(ControlElement element, int index = 1)
        {
            switch (element)
            {
                case ControlElement.InputSolo: return 127;
                case ControlElement.InputPhase: return 126;
                case ControlElement.InputAtt: return 125;

                case ControlElement.InputSelect: return 123;
                case ControlElement.InputEncoder: return 79;

                case ControlElement.TimeIn: return 124;
                case ControlElement.TimeSelect: return 122;
                case ControlElement.PanSelect: return 121;
                case ControlElement.PathConfigSelect: return 120;

                case ControlElement.Redundancy: return 114;
                case ControlElement.Power: return 113;
                case ControlElement.PowerStatusA: return 95;
                case ControlElement.PowerStatusB: return 94;

                case ControlElement.Aux: return 119;
                case ControlElement.StemMaster: return 118;
                case ControlElement.MixMinusTracks: return 117;
                case ControlElement.Fader: return 116;
                case ControlElement.VcaMg: return 115;

                case ControlElement.Lhs1: return 78;
                case ControlElement.Lhs2: return 77;
                case ControlElement.Lhs3: return 76;
                case ControlElement.Lhs4: return 75;
                case ControlElement.Lhs5: return 74;
                case ControlElement.Lhs6: return 73;

                case ControlElement.Rhs1: return 93;
                case ControlElement.Rhs2: return 92;
                case ControlElement.Rhs3: return 91;
                case ControlElement.Rhs4: return 90;
                case ControlElement.Rhs5: return 89;
                case ControlElement.Rhs6: return 88;

                case ControlElement.Bottom1: return 87;
                case ControlElement.Bottom2: return 86;
                case ControlElement.Bottom3: return 85;

                case ControlElement.Home: return 63;
                case ControlElement.Mon: return 39;

                case ControlElement.ContextTopLeft: return 62;
                case ControlElement.ContextEncoder: return 72;
                case ControlElement.ContextBottomLeft: return 58;
                case ControlElement.ContextBottomRight: return 57;

                case ControlElement.EqIn: return 61;
                case ControlElement.EqFiltersIn: return 60;
                case ControlElement.EqSelect: return 59;

                case ControlElement.DynamicsPk: return 55;
                case ControlElement.DynamicsAuto: return 54;
                case ControlElement.DynamicsCompSolo: return 53;
                case ControlElement.DynamicsDeEss: return 52;
                case ControlElement.DynamicsCompIn: return 51;
                case ControlElement.DynamicsSelect: return 50;
                case ControlElement.DynamicsExp: return 47;
                case ControlElement.DynamicsGateSolo: return 45;
                case ControlElement.DynamicsGateIn: return 43;
                case ControlElement.DynamicsDyn2: return 41;

                case ControlElement.InsertUp: return 46;
                case ControlElement.InsertDown: return 44;
                case ControlElement.InsertIn: return 42;
                case ControlElement.InsertSelect: return 40;

                // User key k lights LED 39 - k: key 1 is 38 and key 4 is 35, just below Mon's 39.
                // An index of 0 would give 39, Mon's LED.
                case ControlElement.UserKeySwitch: return 39 - index;

                default:

                    // If the assert returns, LED 0 is used; no handled element maps to it.
                    PriroraAssert.Assert(false, "GetLedIndex - unhandled element.");
                    return 0;
            }
        }

        /// <summary>
        /// Encoder positions 0 to 18 for the 19 encoder-backed elements. Rhs1 to Rhs6 come last at
        /// 13 to 18, after the context, bottom and brightness encoders, so the order differs from
        /// the enum order.
        /// </summary>
        private static int GetEncoderIndex(ControlElement element)
        {
            switch (element)
            {
                case ControlElement.InputEncoder: return 0;
                case ControlElement.Lhs1: return 1;
                case ControlElement.Lhs2: return 2;
                case ControlElement.Lhs3: return 3;
                case ControlElement.Lhs4: return 4;
                case ControlElement.Lhs5: return 5;
                case ControlElement.Lhs6: return 6;

                case ControlElement.ContextEncoder: return 7;
                case ControlElement.Bottom1: return 8;
                case ControlElement.Bottom2: return 9;
                case ControlElement.Bottom3: return 10;

                case ControlElement.ScreenBrightness: return 11;
                case ControlElement.SurfaceBrightness: return 12;

                case ControlElement.Rhs1: return 13;
                case ControlElement.Rhs2: return 14;
                case ControlElement.Rhs3: return 15;
                case ControlElement.Rhs4: return 16;
                case ControlElement.Rhs5: return 17;
                case ControlElement.Rhs6: return 18;

                default:

                    // If the assert returns, position 0, the input encoder's, is used.
                    PriroraAssert.Assert(false, "GetSwitchIndex - unhandled element.");
                    return 0;
            }
        }
        #region ICanConfigureOledDisplays

        /// <summary>
        /// Both switch numbers are fixed; 32 and 33 are also the values GetSwitchIndex returns for
        /// InputEncoder and Lhs1.
        /// </summary>
        int ICanConfigureOledDisplays.ConfigureNextDisplaySwitch
        {
            get { return 32; }
        }

        int ICanConfigureOledDisplays.ResetAllDisplaysSwitch
        {
            get { return 33; }
        }

        /// <summary>
        /// Returns true for any index not in m_rgOledLcdIndexes. Only 4, 5 and 6 are rejected, and
        /// any other value, including negative ones or ones at or above NumOleds, is accepted.
        /// </summary>
        bool ICanConfigureOledDisplays.IsValidOledIndex(int oledIndex)
        {
            return !m_rgOledLcdIndexes.Contains(oledIndex);
        }

        #endregion ICanConfigureOledDisplays

#endregion Methods

        /// <summary>
        /// Private names for the tile's physical elements. The tables above map them by explicit
        /// case, not by numeric value. A new member needs a case in every table it is looked up in,
        /// or it reaches the asserting default.
        /// </summary>
        private enum ControlElement
        {
            InputSolo,
            InputPhase,
            InputAtt,
            InputSelect,
            InputEncoder,
            TimeIn,
            TimeSelect,
            PanSelect,
            PathConfigSelect,
            Redundancy,
            Power,
            /// <summary>
            /// PowerStatusA and PowerStatusB are handled only by GetLedIndex.
            /// </summary>
            PowerStatusA,
            PowerStatusB,
            ScreenBrightness,
            SurfaceBrightness,
            Aux,
            StemMaster,
            MixMinusTracks,
            Fader,
            VcaMg,
            Lhs1,
            Lhs2,
            Lhs3,
            Lhs4,
            Lhs5,
            Lhs6,
            Rhs1,
            Rhs2,
            Rhs3,
            Rhs4,
            Rhs5,
            Rhs6,
            Bottom1,
            Bottom2,
            Bottom3,
            Home,
            Mon,
            /// <summary>
            /// ContextDisplay is handled only by GetOLedIndex, as is UserKeyDisplay below.
            /// UserKeySwitch is the separate element used for the keys' switches and LEDs.
            /// </summary>
            ContextDisplay,
            ContextTopLeft,
            ContextEncoder,
            ContextBottomLeft,
            ContextBottomRight,
            EqIn,
            EqFiltersIn,
            EqSelect,
            DynamicsPk,
            DynamicsAuto,
            DynamicsCompSolo,
            DynamicsDeEss,
            DynamicsCompIn,
            DynamicsSelect,
            DynamicsExp,
            DynamicsGateSolo,
            DynamicsGateIn,
            DynamicsDyn2,
            InsertUp,
            InsertDown,
            InsertIn,
            InsertSelect,
            UserKeyDisplay,
            UserKeySwitch,
        }
    }
}
