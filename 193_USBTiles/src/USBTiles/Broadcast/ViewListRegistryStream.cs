/*
 * Configures one tile of type MasterTile812 on top of VectorScopeRegistryStream. The constructor
 * sizes the base collections of LEDs, OLED displays, push switches, encoders and faders, then
 * builds assigner controls for the studio, monitor, automation, groups, user-key and two
 * fader-strip sections, and registers matching test-mode functions. Each section has its own
 * element enum and its own overloads of GetSwitch, GetLed, GetOled, GetEncoderTouch and
 * GetEncoderDelta. These overloads turn an element and an index into a fixed slot in the shared
 * collections m_pushSwitches, m_rgbLeds, m_encoderTouches, m_encoderDeltas and
 * addressDisposedAndcurrentWindow. UncheckActivator scales one intensity per LED group, and the
 * explicit ICanConfigureOledDisplays members report fixed numbers for OLED configuration.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PRIRORA.AssignerLib;
using PRIRORA.DeviceManagement;
using PRIRORA.DeviceManagement.AssignerControls;
using PRIRORA.DeviceManagement.IO;
using PRIRORA.DeviceManagement.IO.Leds;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.RalneRen.Hibernation;
using PRIRORA.USBTiles;
using PRIRORA.USBTiles.AssignerControls;
using PRIRORA.USBTiles.Broadcast;

namespace USBTiles.Broadcast {
    /// <summary>
    /// Every hardware reference here is an integer slot into a base-class collection. The slot
    /// numbers live only in the static Get*Index tables further down, so moving a control to
    /// another physical position means editing the matching case there; the SetUpControls calls
    /// stay unchanged.
    /// </summary>
    internal class ViewListRegistryStream : VectorScopeRegistryStream, ICanConfigureOledDisplays, IHibernates {
        public const int pathHeaderAndcurrentWindow = 96;
        /// <summary>
        /// Used in UncheckActivator: an intensity of 100 gives 150 for the main light bar.
        /// </summary>
        private const float LightBarMainIntensityScale = 1.5f;
        /// <summary>
        /// Used in UncheckActivator: an intensity of 100 gives 80 for the 1-to-8 light bar.
        /// </summary>
        private const float LightBar1To8IntensityScale = 0.8f;
        /// <summary>
        /// Used in UncheckActivator: an intensity of 100 gives 25 for the 1-to-8 PFL LEDs.
        /// </summary>
        private const float Pfl1To8IntensityScale = 0.25f;
        /// <summary>
        /// Drives both strip loops, in SetUpControls and in SetUpTestFunctions, with strip 0 named
        /// "MasterTile.Focus" and every other strip "MasterTile.Master". The strip lookup tables
        /// only test strip == 0, so any strip above 1 would resolve to the same slots as strip 1.
        /// </summary>
        private const int NumFaders = 2;
        /// <summary>
        /// Equals the value GetEncoderIndex(MonitorElement) returns for MiscEncoder.
        /// </summary>
        private const int MiscEncoderIndex = 4;
        /// <summary>
        /// Equals the value GetEncoderIndex(MonitorElement) returns for MainEncoder.
        /// </summary>
        private const int MainEncoderIndex = 5;
        /// <summary>
        /// Must exceed the highest LED slot the tables return, which is 281 (strip 1 PFL), so 282
        /// covers slots 0 to 281.
        /// </summary>
        private const int NumLeds = 282;
        /// <summary>
        /// Must exceed the highest switch slot the tables return, which is 145 (strip 1 PFL
        /// switch).
        /// </summary>
        private const int NumSwitches = 146;
        /// <summary>
        /// OLED slots returned by the tables run from 0 to 15, with 12 never returned; see
        /// IsValidOledIndex.
        /// </summary>
        private const int NumOledDisplays = 16;
        /// <summary>
        /// Encoder slots in use: studio 0 to 3, monitor 4 and 5, user keys 6 to 10, which adds up
        /// to 11.
        /// </summary>
        private const int NumEncoders = 11;
        /// <summary>
        /// Matches the ten GroupsSwitch cases (1 to 10) in the automation tables. An index outside
        /// that range hits the assert there.
        /// </summary>
        private const int NumGroups = 10;

        /// <summary>
        /// Elements of one fader strip. Every value is resolved together with a strip number (0 or
        /// 1). Display resolves only through GetOledIndex, and the two meter entries also take a
        /// segment number.
        /// </summary>
        enum StripElement {
            AflSwitch,
            QSwitch,
            LockSwitch,
            CallSwitch,
            MuteSwitch,
            PflSwitch,
            FaderLed2,
            FaderLed1,
            AutoMixMeter,
            AutoMixGateLed,
            SignalMeter,
            Comp1Meter,
            Gate1Meter,
            Comp2Meter,
            Gate2Meter,
            RemoteLed,
            Display
        }

        /// <summary>
        /// Elements of the four studio units. They are indexed 0 to 3, and each index shifts the
        /// slot arithmetically in the studio tables.
        /// </summary>
        enum StudioElement {
            CutSwitch,
            TalkSwitch,
            Encoder,
            Display
        }


        /// <summary>
        /// User-key elements. BarLed, the arrow switches and LayerDisplay are single elements that
        /// ignore the index. Encoder and KeyDisplay take an index from 1 to 5.
        /// </summary>
        enum UserKeyElement {
            BarLed,
            ArrowLeftSwitch,
            ArrowRightSwitch,
            Encoder,
            LayerDisplay,
            KeyDisplay
        }

        /// <summary>
        /// Monitor elements. None of them takes an index, because each maps to exactly one slot.
        /// </summary>
        enum MonitorElement {
            RevSwitch,
            PhaseSwitch,
            PflSwitch,
            Ex1Switch,
            StSwitch,
            MSwitch,
            AltSwitch,
            Ex2Switch,
            DimSwitch,
            CutSwitch,
            MiscEncoder,
            MainEncoder,
            MiscDisplay,
            MainDisplay
        }

        /// <summary>
        /// Automation elements. Only GroupsSwitch uses its index (1 to NumGroups); every other
        /// element has a single slot, whatever index is passed.
        /// </summary>
        enum AutomationElement {
            GroupSwitch,
            AbsSwitch,
            RelSwitch,
            PreviewSwitch,
            NewSwitch,
            AutoSwitch,
            HomeSwitch,
            StoreSwitch,
            UndoSwitch,
            UpSwitch,
            DownSwitch,
            GoSwitch,
            BarLed,
            Display,
            GroupsSwitch,
        }

        /// <summary>
        /// The sizing calls come before SetUpControls because the controls it builds read slots
        /// from the collections those counts describe. Each count has to stay above the largest
        /// index the lookup tables return, or the lookups would fall outside the collections.
        /// </summary>
        public ViewListRegistryStream(int index, TileManager tileManager) : base(index, TileType.MasterTile812, tileManager) {
            ConnectAspectAndSplitFunction(NumLeds);
            PublishDomainAndSplitFunction(NumOledDisplays);
            AddSwitches(NumSwitches);
            AddEncoders(NumEncoders);
            FreeOutlineAndSplitFunction(NumFaders);
            // Builds and registers every assigner control. Strip 0 and strip 1 read
            // m_faderTouches, m_faderControllers and m_faderBackstops directly by strip number, so
            // NumFaders must match the count given to FreeOutlineAndSplitFunction.
            SetUpControls();
            // Adds entries to the process-wide TestMode singleton rather than to this tile's own
            // control set.
            SetUpTestFunctions();
            IncreaseImageAndSplitFunction();
        }

        /// <summary>
        /// Groups that get the intensity unscaled in UncheckActivator.
        /// </summary>
        protected static readonly TileOenId[] FullIntensityOenIds = {
            TileOenId.Switch, TileOenId.Flag, TileOenId.Bargraph1To8, TileOenId.Bargraph9To16,
        };

        /// <summary>
        /// Group scaled by LightBarMainIntensityScale.
        /// </summary>
        protected static readonly TileOenId[] LightBarMainOenIds = {
            TileOenId.LightBarMain,
        };

        /// <summary>
        /// Group scaled by LightBar1To8IntensityScale.
        /// </summary>
        protected static readonly TileOenId[] LightBar1To8OenIds = {
            TileOenId.LightBar1To8,
        };

        /// <summary>
        /// Group scaled by Pfl1To8IntensityScale.
        /// </summary>
        protected static readonly TileOenId[] Pfl1To8OenIds = {
            TileOenId.Pfl1To8,
        };

        /// <summary>
        /// Sends one intensity to each LED group through CleanAssemblyAndSplitFunction, scaling it
        /// per group, and then passes the unscaled value to the bitmap displays. For intensity 40,
        /// Switch, Flag and both bargraph groups get 40, the main light bar gets 60, the 1-to-8
        /// light bar gets 32 and the 1-to-8 PFL LEDs get 10.
        /// </summary>
        public override void UncheckActivator(ushort intensity) {
            foreach (TileOenId element in FullIntensityOenIds) {
                CleanAssemblyAndSplitFunction(element, intensity);
            }

            foreach (TileOenId element in LightBarMainOenIds) {
                // The ushort is multiplied by a float and rounded with Math.Round, which by
                // default rounds halves to even. For example, intensity 3 gives 4.5 here, which
                // rounds to 4, not 5.
                CleanAssemblyAndSplitFunction(element, (ushort)Math.Round(intensity * LightBarMainIntensityScale));
            }

            foreach (TileOenId element in LightBar1To8OenIds) {
                CleanAssemblyAndSplitFunction(element, (ushort)Math.Round(intensity * LightBar1To8IntensityScale));
            }

            foreach (TileOenId element in Pfl1To8OenIds) {
                // Halves round to even here too: intensity 10 gives 2.5, which becomes 2, and
                // intensity 2 gives 0.5, which becomes 0, so low settings can switch these LEDs
                // off completely.
                CleanAssemblyAndSplitFunction(element, (ushort)Math.Round(intensity * Pfl1To8IntensityScale));
            }

            // The bitmap displays get the raw value, with none of the LED scale factors applied.
            SetBitmapDisplayGlobalIntensity(intensity);
        }

        /// <summary>
        /// Creates controls section by section. Each control gets a dotted name,
        /// AssignerRegularity.Normal, context 0 and an index, and its hardware is fetched through
        /// the typed lookup overloads. Encoder position controls must exist before the switch
        /// handler and touch control that take them as arguments.
        /// </summary>
        void SetUpControls() {
            // Studio units 0 to 3. Unit 0 uses cut switch 64, talk switch 68, encoder switch 8,
            // LEDs 127, 123 and 63, encoder 0 and OLED 3. Unit 3 uses 67, 71, 11, LEDs 124, 120
            // and 60, encoder 3 and OLED 0.
            for (int index = 0; index < 4; index++) {
                // This display is not passed to AddControl; it goes only to the encoder position
                // control built below.
                EncoderLabelTileBitmapDisplayControl display = new EncoderLabelTileBitmapDisplayControl(this, "MasterTile.Studio.Display", AssignerRegularity.Normal, 0, index, GetOled(StudioElement.Display, index), false, true);
                AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "MasterTile.Studio.Cut.Switch", AssignerRegularity.Normal, 0, index, GetSwitch(StudioElement.CutSwitch, index), GetLed(StudioElement.CutSwitch, index), PressModesAssignerControlCreator.Modes.Momentary, LedAssignerOutputHandler.Flags.None, PressModesAssignerControlCreator.DelayTime.Long));
                AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "MasterTile.Studio.Talk.Switch", AssignerRegularity.Normal, 0, index, GetSwitch(StudioElement.TalkSwitch, index), GetLed(StudioElement.TalkSwitch, index), PressModesAssignerControlCreator.Modes.Momentary, LedAssignerOutputHandler.Flags.None, PressModesAssignerControlCreator.DelayTime.Long));
                // The position control gets the encoder delta input, the encoder LED and the
                // studio display created above.
                EncoderPositionAssignerControl encoderPositionControl = new EncoderPositionAssignerControl("MasterTile.Studio.Encoder.Position", AssignerRegularity.Normal, 0, index, GetEncoderDelta(StudioElement.Encoder, index), GetLed(StudioElement.Encoder, index), display);
                AddControl(encoderPositionControl);
                // The encoder's push switch has no LED of its own (null), so it owns no LED
                // output.
                PressModesAssignerControlCreator encoderSwitchControlCreator = new PressModesAssignerControlCreator(this, "MasterTile.Studio.Encoder.Switch", AssignerRegularity.Normal, 0, index, GetSwitch(StudioElement.Encoder, index), null, PressModesAssignerControlCreator.Modes.Momentary, LedAssignerOutputHandler.Flags.None, PressModesAssignerControlCreator.DelayTime.Long);
                AddPressModesAssignerControlCreator(encoderSwitchControlCreator);
                // Pressing the encoder switch also drives FineAdjustSwitchHandler on the same
                // position control, in parallel with the switch's own assignable function.
                encoderSwitchControlCreator.SetExtraParallelInputHandler(new FineAdjustSwitchHandler(encoderPositionControl));
                // The touch input is tied to the same position control, so one unit's position,
                // switch and touch all point at one EncoderPositionAssignerControl.
                AddControl(new EncoderTouchAssignerControl("MasterTile.Studio.Encoder.Touch", AssignerRegularity.Normal, 0, index, GetEncoderTouch(StudioElement.Encoder, index), encoderPositionControl));
            }
            // The ten monitor switches are all momentary with long delay. Rev to Ex2 use switch
            // slots 56 to 63 and LEDs 119 down to 112.
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "MasterTile.Monitor.Rev.Switch", AssignerRegularity.Normal, 0, 0, GetSwitch(MonitorElement.RevSwitch), GetLed(MonitorElement.RevSwitch), PressModesAssignerControlCreator.Modes.Momentary, LedAssignerOutputHandler.Flags.None, PressModesAssignerControlCreator.DelayTime.Long));
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "MasterTile.Monitor.Phase.Switch", AssignerRegularity.Normal, 0, 0, GetSwitch(MonitorElement.PhaseSwitch), GetLed(MonitorElement.PhaseSwitch), PressModesAssignerControlCreator.Modes.Momentary, LedAssignerOutputHandler.Flags.None, PressModesAssignerControlCreator.DelayTime.Long));
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "MasterTile.Monitor.Pfl.Switch", AssignerRegularity.Normal, 0, 0, GetSwitch(MonitorElement.PflSwitch), GetLed(MonitorElement.PflSwitch), PressModesAssignerControlCreator.Modes.Momentary, LedAssignerOutputHandler.Flags.None, PressModesAssignerControlCreator.DelayTime.Long));
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "MasterTile.Monitor.Ex1.Switch", AssignerRegularity.Normal, 0, 0, GetSwitch(MonitorElement.Ex1Switch), GetLed(MonitorElement.Ex1Switch), PressModesAssignerControlCreator.Modes.Momentary, LedAssignerOutputHandler.Flags.None, PressModesAssignerControlCreator.DelayTime.Long));
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "MasterTile.Monitor.St.Switch", AssignerRegularity.Normal, 0, 0, GetSwitch(MonitorElement.StSwitch), GetLed(MonitorElement.StSwitch), PressModesAssignerControlCreator.Modes.Momentary, LedAssignerOutputHandler.Flags.None, PressModesAssignerControlCreator.DelayTime.Long));
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "MasterTile.Monitor.M.Switch", AssignerRegularity.Normal, 0, 0, GetSwitch(MonitorElement.MSwitch), GetLed(MonitorElement.MSwitch), PressModesAssignerControlCreator.Modes.Momentary, LedAssignerOutputHandler.Flags.None, PressModesAssignerControlCreator.DelayTime.Long));
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "MasterTile.Monitor.Alt.Switch", AssignerRegularity.Normal, 0, 0, GetSwitch(MonitorElement.AltSwitch), GetLed(MonitorElement.AltSwitch), PressModesAssignerControlCreator.Modes.Momentary, LedAssignerOutputHandler.Flags.None, PressModesAssignerControlCreator.DelayTime.Long));
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "MasterTile.Monitor.Ex2.Switch", AssignerRegularity.Normal, 0, 0, GetSwitch(MonitorElement.Ex2Switch), GetLed(MonitorElement.Ex2Switch), PressModesAssignerControlCreator.Modes.Momentary, LedAssignerOutputHandler.Flags.None, PressModesAssignerControlCreator.DelayTime.Long));
            
            // Dim and Cut use switch slots 48 and 49 and LEDs 111 and 110, apart from the other
            // monitor switches.
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "MasterTile.Monitor.Dim.Switch", AssignerRegularity.Normal, 0, 0, GetSwitch(MonitorElement.DimSwitch), GetLed(MonitorElement.DimSwitch), PressModesAssignerControlCreator.Modes.Momentary, LedAssignerOutputHandler.Flags.None, PressModesAssignerControlCreator.DelayTime.Long));
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "MasterTile.Monitor.Cut.Switch", AssignerRegularity.Normal, 0, 0, GetSwitch(MonitorElement.CutSwitch), GetLed(MonitorElement.CutSwitch), PressModesAssignerControlCreator.Modes.Momentary, LedAssignerOutputHandler.Flags.None, PressModesAssignerControlCreator.DelayTime.Long));
            // The misc and main displays pass opposite boolean pairs, (true, false) here and
            // (false, true) for main. Like the studio displays, they go only to their encoder's
            // controls.
            EncoderLabelTileBitmapDisplayControl miscDisplay = new EncoderLabelTileBitmapDisplayControl(this, "MasterTile.Monitor.Misc.Display", AssignerRegularity.Normal, 0, 0, GetOled(MonitorElement.MiscDisplay), true, false);
            // Misc encoder: encoder slot 4, switch 12, LED 59, OLED 5.
            SetUpEncoderControls("MasterTile.Monitor.Misc.Encoder", MonitorElement.MiscEncoder, AssignerRegularity.Normal, 0, miscDisplay);
            EncoderLabelTileBitmapDisplayControl mainDisplay = new EncoderLabelTileBitmapDisplayControl(this, "MasterTile.Monitor.Main.Display", AssignerRegularity.Normal, 0, 0, GetOled(MonitorElement.MainDisplay), false, true);
            // Main encoder: encoder slot 5, switch 13, LED 58, OLED 4.
            SetUpEncoderControls("MasterTile.Monitor.Main.Encoder", MonitorElement.MainEncoder, AssignerRegularity.Normal, 0, mainDisplay);

            // Group is the only automation switch in toggle mode. The index 1 given to the lookups
            // is ignored for every single-slot automation element.
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "MasterTile.Automation.Group.Switch", AssignerRegularity.Normal, 0, 0, GetSwitch(AutomationElement.GroupSwitch, 1), GetLed(AutomationElement.GroupSwitch, 1), PressModesAssignerControlCreator.Modes.Toggle, LedAssignerOutputHandler.Flags.None, PressModesAssignerControlCreator.DelayTime.Long));
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "MasterTile.Automation.Abs.Switch", AssignerRegularity.Normal, 0, 0, GetSwitch(AutomationElement.AbsSwitch, 1), GetLed(AutomationElement.AbsSwitch, 1), PressModesAssignerControlCreator.Modes.Momentary, LedAssignerOutputHandler.Flags.None, PressModesAssignerControlCreator.DelayTime.Long));
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "MasterTile.Automation.Rel.Switch", AssignerRegularity.Normal, 0, 0, GetSwitch(AutomationElement.RelSwitch, 1), GetLed(AutomationElement.RelSwitch, 1), PressModesAssignerControlCreator.Modes.Momentary, LedAssignerOutputHandler.Flags.None, PressModesAssignerControlCreator.DelayTime.Long));
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "MasterTile.Automation.Preview.Switch", AssignerRegularity.Normal, 0, 0, GetSwitch(AutomationElement.PreviewSwitch, 1), GetLed(AutomationElement.PreviewSwitch, 1), PressModesAssignerControlCreator.Modes.Momentary, LedAssignerOutputHandler.Flags.None, PressModesAssignerControlCreator.DelayTime.Long));
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "MasterTile.Automation.New.Switch", AssignerRegularity.Normal, 0, 0, GetSwitch(AutomationElement.NewSwitch, 1), GetLed(AutomationElement.NewSwitch, 1), PressModesAssignerControlCreator.Modes.Momentary, LedAssignerOutputHandler.Flags.None, PressModesAssignerControlCreator.DelayTime.Long));
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "MasterTile.Automation.Auto.Switch", AssignerRegularity.Normal, 0, 0, GetSwitch(AutomationElement.AutoSwitch, 1), GetLed(AutomationElement.AutoSwitch, 1), PressModesAssignerControlCreator.Modes.Momentary, LedAssignerOutputHandler.Flags.None, PressModesAssignerControlCreator.DelayTime.Long));
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "MasterTile.Automation.Home.Switch", AssignerRegularity.Normal, 0, 0, GetSwitch(AutomationElement.HomeSwitch, 1), GetLed(AutomationElement.HomeSwitch, 1), PressModesAssignerControlCreator.Modes.Momentary, LedAssignerOutputHandler.Flags.None, PressModesAssignerControlCreator.DelayTime.Long));
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "MasterTile.Automation.Store.Switch", AssignerRegularity.Normal, 0, 0, GetSwitch(AutomationElement.StoreSwitch, 1), GetLed(AutomationElement.StoreSwitch, 1), PressModesAssignerControlCreator.Modes.Momentary, LedAssignerOutputHandler.Flags.None, PressModesAssignerControlCreator.DelayTime.Long));
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "MasterTile.Automation.Undo.Switch", AssignerRegularity.Normal, 0, 0, GetSwitch(AutomationElement.UndoSwitch, 1), GetLed(AutomationElement.UndoSwitch, 1), PressModesAssignerControlCreator.Modes.Momentary, LedAssignerOutputHandler.Flags.None, PressModesAssignerControlCreator.DelayTime.Long));
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "MasterTile.Automation.Up.Switch", AssignerRegularity.Normal, 0, 0, GetSwitch(AutomationElement.UpSwitch, 1), GetLed(AutomationElement.UpSwitch, 1), PressModesAssignerControlCreator.Modes.Momentary, LedAssignerOutputHandler.Flags.None, PressModesAssignerControlCreator.DelayTime.Long));
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "MasterTile.Automation.Down.Switch", AssignerRegularity.Normal, 0, 0, GetSwitch(AutomationElement.DownSwitch, 1), GetLed(AutomationElement.DownSwitch, 1), PressModesAssignerControlCreator.Modes.Momentary, LedAssignerOutputHandler.Flags.None, PressModesAssignerControlCreator.DelayTime.Long));
            // The automation display uses OLED slot 13 and the automation bar LED uses LED slot
            // 68, each added as a plain control.
            AddControl(new AutomationTileBitmapDisplayControl("MasterTile.Automation.Display", AssignerRegularity.Normal, 0, 0, GetOled(AutomationElement.Display)));
            AddControl(new LedAssignerControl("MasterTile.Automation.BarLed", AssignerRegularity.Normal, 0, 0, GetLed(AutomationElement.BarLed, 1), LedAssignerOutputHandler.Flags.None));
            // Go uses switch slot 29 and LED 82, set apart from the other automation switches in
            // slots 32 to 47.
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "MasterTile.Automation.Go.Switch", AssignerRegularity.Normal, 0, 0, GetSwitch(AutomationElement.GoSwitch, 1), GetLed(AutomationElement.GoSwitch, 1), PressModesAssignerControlCreator.Modes.Momentary, LedAssignerOutputHandler.Flags.None, PressModesAssignerControlCreator.DelayTime.Long));

            // Group switches 1 to 10 share one control name and differ only by index. Indices 1 to
            // 5 use switch slots 35 to 39 and 6 to 10 use slots 24 to 28, with LEDs running from
            // 92 down to 83.
            for (int element = 1; element <= NumGroups; element++) {
                AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "MasterTile.Groups.Switch", AssignerRegularity.Normal, 0, element, GetSwitch(AutomationElement.GroupsSwitch, element), GetLed(AutomationElement.GroupsSwitch, element), PressModesAssignerControlCreator.Modes.Toggle, LedAssignerOutputHandler.Flags.None, PressModesAssignerControlCreator.DelayTime.Long));
            }

            // The layer display is the single user-key display at OLED slot 7; the index 1 passed
            // to GetOled is ignored for LayerDisplay.
            AddControl(new FileStreamRegistryStream(this, "MasterTile.UserKeys.UserKeyLayerDisplay", AssignerRegularity.Normal, 0, 0, GetOled(UserKeyElement.LayerDisplay, 1)));

            // User-key bar LED at slot 71, with arrow-left LED 79 and arrow-right LED 78 below.
            AddControl(new LedAssignerControl("MasterTile.UserKeys.BarLed", AssignerRegularity.Normal, 0, 0, GetLed(UserKeyElement.BarLed, 1), LedAssignerOutputHandler.Flags.None));
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "MasterTile.UserKeys.ArrowLeft.Switch", AssignerRegularity.Normal, 0, 0, GetSwitch(UserKeyElement.ArrowLeftSwitch, 1), GetLed(UserKeyElement.ArrowLeftSwitch, 1), PressModesAssignerControlCreator.Modes.Momentary, LedAssignerOutputHandler.Flags.None, PressModesAssignerControlCreator.DelayTime.Long));
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "MasterTile.UserKeys.ArrowRight.Switch", AssignerRegularity.Normal, 0, 0, GetSwitch(UserKeyElement.ArrowRightSwitch, 1), GetLed(UserKeyElement.ArrowRightSwitch, 1), PressModesAssignerControlCreator.Modes.Momentary, LedAssignerOutputHandler.Flags.None, PressModesAssignerControlCreator.DelayTime.Long));
            // User keys 1 to 5. Each display is added as a control and also handed to its encoder.
            // Key 1 uses OLED 10, switch 14, LED 57 and encoder 6; key 5 uses OLED 14, switch 2,
            // LED 53 and encoder 10.
            for (var index = 1; index <= 5; index++) {
                var display = new FileStreamRegistryStream(this, "MasterTile.UserKeys.UserKeyDisplay", AssignerRegularity.Normal, 0, index, GetOled(UserKeyElement.KeyDisplay, index));
                AddControl(display);
                SetUpDualDisplayEncoderControls("MasterTile.UserKeys.Encoder", UserKeyElement.Encoder, AssignerRegularity.Normal, 0, index, display);
            }

            // Set up all of the channel strip controls
            for (int element = 0; element < NumFaders; element++) {
                // Strip 0 becomes "MasterTile.Focus" and strip 1 "MasterTile.Master". This prefix
                // is what keeps the two strips' controls apart, because every strip control uses
                // index 0.
                string stripName = element == 0 ? "MasterTile.Focus" : "MasterTile.Master";

                // Strip display at OLED slot 6 for strip 0 and 11 for strip 1. Besides being
                // added, it is given to the fader position control below as its only legend/value
                // display.
                ActivityTableRegistryStream stripDisplay = new ActivityTableRegistryStream(this, stripName + ".Display", AssignerRegularity.Normal, 0, 0, GetOled(StripElement.Display, element));
                AddControl(stripDisplay);

                AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, stripName + ".Afl.Switch", AssignerRegularity.Normal, 0, 0, GetSwitch(StripElement.AflSwitch, element), GetLed(StripElement.AflSwitch, element), PressModesAssignerControlCreator.Modes.Momentary, LedAssignerOutputHandler.Flags.None, PressModesAssignerControlCreator.DelayTime.Long));
                // Q and Call are toggles; Afl, Lock, Mute and Pfl stay momentary.
                AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, stripName + ".Q.Switch", AssignerRegularity.Normal, 0, 0, GetSwitch(StripElement.QSwitch, element), GetLed(StripElement.QSwitch, element), PressModesAssignerControlCreator.Modes.Toggle, LedAssignerOutputHandler.Flags.None, PressModesAssignerControlCreator.DelayTime.Long));
                AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, stripName + ".Lock.Switch", AssignerRegularity.Normal, 0, 0, GetSwitch(StripElement.LockSwitch, element), GetLed(StripElement.LockSwitch, element), PressModesAssignerControlCreator.Modes.Momentary, LedAssignerOutputHandler.Flags.None, PressModesAssignerControlCreator.DelayTime.Long));
                AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, stripName + ".Call.Switch", AssignerRegularity.Normal, 0, 0, GetSwitch(StripElement.CallSwitch, element), GetLed(StripElement.CallSwitch, element), PressModesAssignerControlCreator.Modes.Toggle, LedAssignerOutputHandler.Flags.None, PressModesAssignerControlCreator.DelayTime.Long));
                AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, stripName + ".Mute.Switch", AssignerRegularity.Normal, 0, 0, GetSwitch(StripElement.MuteSwitch, element), GetLed(StripElement.MuteSwitch, element), PressModesAssignerControlCreator.Modes.Momentary, LedAssignerOutputHandler.Flags.None, PressModesAssignerControlCreator.DelayTime.Long));

                // Fader touch, position and backstop are read straight from the base fader
                // collections by strip number, not through a lookup table.
                AddControl(new FaderTouchAssignerControl(stripName + ".Fader.Touch", AssignerRegularity.Normal, 0, 0, m_faderTouches[element]));

                // The LED list order is FaderLed1 then FaderLed2: slots 248 and 70 for strip 0,
                // 249 and 69 for strip 1. The last argument is null.
                AddControl(new FaderPositionAssignerControl(stripName + ".Fader.Position", AssignerRegularity.Normal, 0, 0, m_faderControllers[element], new List<TileLed> { GetLed(StripElement.FaderLed1, element), GetLed(StripElement.FaderLed2, element) }, new List<IDisplaysLegendOrValue> { stripDisplay }, null));

                // The backstop control exists only when the HasBackstopPfl option is set when the
                // tile is built; the matching test function is registered either way.
                if (Options.Options.HasBackstopPfl) {
                    AddControl(new FaderBackstopAssignerControl(stripName + ".Fader.Backstop", AssignerRegularity.Normal, 0, 0, m_faderBackstops[element]));
                }

                // The LED list is built from segment 0 upward and then reversed, so the list
                // starts with the highest segment. With three segments, strip 0 gets LEDs 194,
                // 193, 192 in that order.
                AddControl(new AutoMixMeterAssignerControl(stripName + ".Meter.AutoMix", AssignerRegularity.Normal, 0, 0, valuesInitializedAndcurrentWindow, new SegmentedMeterRgbLed(valuesInitializedAndcurrentWindow.Segments, Enumerable.Range(0, valuesInitializedAndcurrentWindow.Segments.Length).Select(segment => GetLed(StripElement.AutoMixMeter, element, segment)).Reverse().ToList(), false)));
                AddControl(new AutoMixGateMeterAssignerControl(stripName + ".Meter.AutoMixGate", AssignerRegularity.Normal, 0, 0, rootManagerAndcurrentWindow, new AutoMixGateLedMeterDriver(GetLed(StripElement.AutoMixGateLed, element))));
                // Built like the auto-mix meter, with the LEDs reversed. It is also stored in
                // variablePositionAndcurrentWindow and given colour breaks before it is wrapped in
                // its control.
                var sigMeter = new SegmentedMeterRgbLed(syncObjectAndcurrentWindow.Segments, Enumerable.Range(0, syncObjectAndcurrentWindow.Segments.Length).Select(segment => GetLed(StripElement.SignalMeter, element, segment)).Reverse().ToList(), false);
                variablePositionAndcurrentWindow.Add(sigMeter);
                sigMeter.SetColourBreaks(currentAddressAndcurrentWindow);
                AddControl(new SignalMeterAssignerControl(stripName + ".Meter.Signal", AssignerRegularity.Normal, 0, 0, syncObjectAndcurrentWindow, sigMeter));
                // One CompLedMeterDriver is shared by the DeEsser mode control and the compressor
                // meter control, so both write to the same LED (212 for strip 0, 244 for strip 1).
                var deEsser1 = new CompLedMeterDriver(GetLed(StripElement.Comp1Meter, element));
                AddControl(new DeEsserModeAssignerControl(stripName + ".Meter.DeEsser1Mode", AssignerRegularity.Normal, 0, 0, deEsser1));
                AddControl(new CompMeterAssignerControl(stripName + ".Meter.Comp1", AssignerRegularity.Normal, 0, 0, addressHeaderAndcurrentWindow, deEsser1));
                // Gate LEDs use the CSeries style: slot 213 or 245 for gate 1 and 215 or 247 for
                // gate 2.
                AddControl(new GateStatusMeterAssignerControl(stripName + ".Meter.Gate1", AssignerRegularity.Normal, 0, 0, activeUserDataAndcurrentWindow, new GateLedMeterDriver(GetLed(StripElement.Gate1Meter, element), GateLedMeterDriver.Style.CSeries)));
                // Second compressor/DeEsser pair, on LED 214 for strip 0 and 246 for strip 1; it
                // shares its driver the same way.
                var deEsser2 = new CompLedMeterDriver(GetLed(StripElement.Comp2Meter, element)); 
                AddControl(new DeEsserModeAssignerControl(stripName + ".Meter.DeEsser2Mode", AssignerRegularity.Normal, 0, 0, deEsser2));
                AddControl(new CompMeterAssignerControl(stripName + ".Meter.Comp2", AssignerRegularity.Normal, 0, 0, optionsCacheAndcurrentWindow, deEsser2));
                AddControl(new GateStatusMeterAssignerControl(stripName + ".Meter.Gate2", AssignerRegularity.Normal, 0, 0, logEnabledAndcurrentWindow, new GateLedMeterDriver(GetLed(StripElement.Gate2Meter, element), GateLedMeterDriver.Style.CSeries)));
                AddControl(new LedAssignerControl(stripName + ".Meter.Remote", AssignerRegularity.Normal, 0, 0, GetLed(StripElement.RemoteLed, element), LedAssignerOutputHandler.Flags.None));
                // The strip PFL switch and LED sit at the top of their ranges: switches 144 and
                // 145, LEDs 280 and 281.
                AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, stripName + ".Pfl.Switch", AssignerRegularity.Normal, 0, 0, GetSwitch(StripElement.PflSwitch, element), GetLed(StripElement.PflSwitch, element), PressModesAssignerControlCreator.Modes.Momentary, LedAssignerOutputHandler.Flags.None, PressModesAssignerControlCreator.DelayTime.Long));
            }
        }

        /// <summary>
        /// Same wiring as SetUpEncoderControls, but for user keys with an explicit index. It uses
        /// DualDisplayEncoderPositionAssignerControl and also passes the position control to the
        /// switch creator as its final argument.
        /// </summary>
        void SetUpDualDisplayEncoderControls(string name, UserKeyElement element, AssignerRegularity regularity = AssignerRegularity.Normal, int context = 0, int index = 0, IDisplaysLegendOrValue display = null) {
            DualDisplayEncoderPositionAssignerControl encoderPosition = new DualDisplayEncoderPositionAssignerControl(name + ".Position", regularity, context, index, GetEncoderDelta(element, index), GetLed(element, index), display);
            AddControl(encoderPosition);
            // The switch LED is null, so the user-key encoder switch drives no LED of its own.
            PressModesAssignerControlCreator encoderSwitch = new PressModesAssignerControlCreator(this, name + ".Switch", regularity, context, index, GetSwitch(element, index), null, PressModesAssignerControlCreator.Modes.Momentary, LedAssignerOutputHandler.Flags.None, PressModesAssignerControlCreator.DelayTime.Long, encoderPosition);
            AddPressModesAssignerControlCreator(encoderSwitch);
            encoderSwitch.SetExtraParallelInputHandler(new FineAdjustSwitchHandler(encoderPosition));
            AddControl(new EncoderTouchAssignerControl(name + ".Touch", regularity, context, index, GetEncoderTouch(element, index), encoderPosition));
        }

        /// <summary>
        /// Wires one monitor encoder as position, switch and touch, always with index 0, since
        /// monitor elements have no index. The display may be null, the default.
        /// </summary>
        void SetUpEncoderControls(string name, MonitorElement element, AssignerRegularity regularity = AssignerRegularity.Normal, int context = 0, IDisplaysLegendOrValue display = null) {
            EncoderPositionAssignerControl encoderPosition = new EncoderPositionAssignerControl(name + ".Position", regularity, context, 0, GetEncoderDelta(element), GetLed(element), display);
            AddControl(encoderPosition);
            PressModesAssignerControlCreator encoderSwitch = new PressModesAssignerControlCreator(this, name + ".Switch", regularity, context, 0, GetSwitch(element), null, PressModesAssignerControlCreator.Modes.Momentary, LedAssignerOutputHandler.Flags.None, PressModesAssignerControlCreator.DelayTime.Long);
            AddPressModesAssignerControlCreator(encoderSwitch);
            // Same pairing as the studio encoders: the switch also drives fine adjust on this
            // position control.
            encoderSwitch.SetExtraParallelInputHandler(new FineAdjustSwitchHandler(encoderPosition));
            AddControl(new EncoderTouchAssignerControl(name + ".Touch", regularity, context, 0, GetEncoderTouch(element), encoderPosition));
        }

        /// <summary>
        /// Registers test functions on the TestMode singleton, mostly following SetUpControls
        /// section by section. Each call constructs a new function, so building a second tile adds
        /// another set.
        /// </summary>
        void SetUpTestFunctions() {
            TestMode testMode = Singleton<TestMode>.Instance;
            for (int element = 0; element < 4; element++) {
                testMode.AddFunction(new TestPushSwitchFunction("MasterTile.Studio.TestPushSwitchFunction.Cut", AssignerRegularity.Normal, 0, element));
                testMode.AddFunction(new TestPushSwitchFunction("MasterTile.Studio.TestPushSwitchFunction.Talk", AssignerRegularity.Normal, 0, element));
                // Each studio index 0 to 3 gets Cut and Talk switch tests and an encoder test with
                // one extra LED.
                testMode.AddFunction(new TestEncoderAndFlagFunctionWithExtraLeds("MasterTile.Studio.TestEncoderFunction.Encoder", AssignerRegularity.Normal, 0, element, 1));
            }

            testMode.AddFunction(new TestPushSwitchFunction("MasterTile.UserKeys.TestPushSwitchFunction.ArrowLeft", AssignerRegularity.Normal, 0, 0));
            // Arrow-right uses the extra-LED variant with 2, while arrow-left uses the plain
            // switch test; both use index 0.
            testMode.AddFunction(new TestPushSwitchFunctionWithExtraLeds("MasterTile.UserKeys.TestPushSwitchFunction.ArrowRight", AssignerRegularity.Normal, 0, 0, 2));

            for (int element = 1; element <= 5; element++) {
                // Indices 1 to 5 match the user-key encoder control indices in SetUpControls.
                testMode.AddFunction(new TestEncoderAndFlagFunctionWithExtraLeds("MasterTile.UserKeys.TestEncoderFunction.Encoder", AssignerRegularity.Normal, 0, element, 1));
            }

            testMode.AddFunction(new TestPushSwitchFunction("MasterTile.Monitor.TestPushSwitchFunction.Rev", AssignerRegularity.Normal, 0, 0));
            testMode.AddFunction(new TestPushSwitchFunction("MasterTile.Monitor.TestPushSwitchFunction.Phase", AssignerRegularity.Normal, 0, 0));
            testMode.AddFunction(new TestPushSwitchFunction("MasterTile.Monitor.TestPushSwitchFunction.Pfl", AssignerRegularity.Normal, 0, 0));
            testMode.AddFunction(new TestPushSwitchFunction("MasterTile.Monitor.TestPushSwitchFunction.Ex1", AssignerRegularity.Normal, 0, 0));
            testMode.AddFunction(new TestPushSwitchFunction("MasterTile.Monitor.TestPushSwitchFunction.St", AssignerRegularity.Normal, 0, 0));
            testMode.AddFunction(new TestPushSwitchFunction("MasterTile.Monitor.TestPushSwitchFunction.M", AssignerRegularity.Normal, 0, 0));
            testMode.AddFunction(new TestPushSwitchFunction("MasterTile.Monitor.TestPushSwitchFunction.Alt", AssignerRegularity.Normal, 0, 0));
            testMode.AddFunction(new TestPushSwitchFunction("MasterTile.Monitor.TestPushSwitchFunction.Ex2", AssignerRegularity.Normal, 0, 0));
            testMode.AddFunction(new TestPushSwitchFunction("MasterTile.Monitor.TestPushSwitchFunction.Dim", AssignerRegularity.Normal, 0, 0));
            testMode.AddFunction(new TestPushSwitchFunction("MasterTile.Monitor.TestPushSwitchFunction.Cut", AssignerRegularity.Normal, 0, 0));
            // Monitor misc and main encoder tests are told apart only by name, both at index 0.
            testMode.AddFunction(new TestEncoderAndFlagFunctionWithExtraLeds("MasterTile.Monitor.TestEncoderFunction.Misc.Encoder", AssignerRegularity.Normal, 0, 0, 1));
            testMode.AddFunction(new TestEncoderAndFlagFunctionWithExtraLeds("MasterTile.Monitor.TestEncoderFunction.Main.Encoder", AssignerRegularity.Normal, 0, 0, 1));

            testMode.AddFunction(new TestPushSwitchFunction("MasterTile.Automation.TestPushSwitchFunction.Group", AssignerRegularity.Normal, 0, 0));
            testMode.AddFunction(new TestPushSwitchFunction("MasterTile.Automation.TestPushSwitchFunction.Abs", AssignerRegularity.Normal, 0, 0));
            testMode.AddFunction(new TestPushSwitchFunction("MasterTile.Automation.TestPushSwitchFunction.Rel", AssignerRegularity.Normal, 0, 0));
            testMode.AddFunction(new TestPushSwitchFunction("MasterTile.Automation.TestPushSwitchFunction.Preview", AssignerRegularity.Normal, 0, 0));
            testMode.AddFunction(new TestPushSwitchFunction("MasterTile.Automation.TestPushSwitchFunction.New", AssignerRegularity.Normal, 0, 0));
            testMode.AddFunction(new TestPushSwitchFunction("MasterTile.Automation.TestPushSwitchFunction.Auto", AssignerRegularity.Normal, 0, 0));
            testMode.AddFunction(new TestPushSwitchFunction("MasterTile.Automation.TestPushSwitchFunction.Home", AssignerRegularity.Normal, 0, 0));
            testMode.AddFunction(new TestPushSwitchFunction("MasterTile.Automation.TestPushSwitchFunction.Store", AssignerRegularity.Normal, 0, 0));
            testMode.AddFunction(new TestPushSwitchFunction("MasterTile.Automation.TestPushSwitchFunction.Undo", AssignerRegularity.Normal, 0, 0));
            testMode.AddFunction(new TestPushSwitchFunction("MasterTile.Automation.TestPushSwitchFunction.Up", AssignerRegularity.Normal, 0, 0));
            testMode.AddFunction(new TestPushSwitchFunction("MasterTile.Automation.TestPushSwitchFunction.Down", AssignerRegularity.Normal, 0, 0));
            // Go is the only automation test with extra LEDs (2).
            testMode.AddFunction(new TestPushSwitchFunctionWithExtraLeds("MasterTile.Automation.TestPushSwitchFunction.Go", AssignerRegularity.Normal, 0, 0, 2));

            for (int element = 1; element <= NumGroups; element++) {
                // Group tests take indices 1 to NumGroups, the same as the group switch controls.
                testMode.AddFunction(new TestPushSwitchFunction("MasterTile.Groups.TestPushSwitchFunction.Group", AssignerRegularity.Normal, 0, element));
            }

            for (int strip = 0; strip < NumFaders; strip++) {
                string stripName = strip == 0 ? "MasterTile.Focus" : "MasterTile.Master";
                // Strip tests use index 0 for both strips and are told apart by the Focus/Master
                // prefix only.
                testMode.AddFunction(new TestPushSwitchFunction(stripName + ".TestPushSwitchFunction.Afl", AssignerRegularity.Normal, 0, 0));
                testMode.AddFunction(new TestPushSwitchFunctionWithExtraLeds(stripName + ".TestPushSwitchFunction.Q", AssignerRegularity.Normal, 0, 0, 1));
                testMode.AddFunction(new TestPushSwitchFunction(stripName + ".TestPushSwitchFunction.Lock", AssignerRegularity.Normal, 0, 0));
                testMode.AddFunction(new TestPushSwitchFunction(stripName + ".TestPushSwitchFunction.Call", AssignerRegularity.Normal, 0, 0));
                testMode.AddFunction(new TestPushSwitchFunction(stripName + ".TestPushSwitchFunction.Mute", AssignerRegularity.Normal, 0, 0));
                // The fader test receives nameIDAndcurrentWindow and true.
                testMode.AddFunction(new TestFaderAndMetersFunction(stripName + ".TestFaderFunction", AssignerRegularity.Normal, 0, 0, nameIDAndcurrentWindow, true));
                // Registered for both strips no matter what HasBackstopPfl is set to.
                testMode.AddFunction(new TestPushSwitchFunction(stripName + ".TestPushSwitchFunction.BackstopPfl", AssignerRegularity.Normal, 0, 0));
                testMode.AddFunction(new TestPushSwitchFunction(stripName + ".TestPushSwitchFunction.Pfl", AssignerRegularity.Normal, 0, 0));
            }
        }

        /// <summary>
        /// Strip wrappers: each resolves a slot through the static table and indexes the matching
        /// base collection.
        /// </summary>
        TileInput GetSwitch(StripElement element, int strip) {
            int switchIndex = GetSwitchIndex(element, strip);
            return m_pushSwitches[switchIndex];
        }

        /// <summary>
        /// The segment is required for AutoMixMeter and SignalMeter and ignored for every other
        /// element.
        /// </summary>
        RgbLed GetLed(StripElement element, int strip, int? segment = null) {
            int index = GetLedIndex(element, strip, segment);
            return m_rgbLeds[index];
        }

        ToolboxOptionsRegistryStream GetOled(StripElement element, int strip) {
            int index = GetOledIndex(element, strip);
            return addressDisposedAndcurrentWindow[index];
        }

        /// <summary>
        /// The switch slot for a strip element. Strip 0 maps higher than strip 1 for the first five
        /// switches (AflSwitch: 50 vs 18), and any non-zero strip is treated as strip 1.
        /// </summary>
        static int GetSwitchIndex(StripElement element, int strip) {
            switch (element) {
                case StripElement.AflSwitch:
                    return strip == 0 ? 50 : 18;
                case StripElement.QSwitch:
                    return strip == 0 ? 51 : 19;
                case StripElement.LockSwitch:
                    return strip == 0 ? 52 : 20;
                case StripElement.CallSwitch:
                    return strip == 0 ? 53 : 21;
                case StripElement.MuteSwitch:
                    return strip == 0 ? 54 : 22;
                case StripElement.PflSwitch:
                    return strip == 0 ? 144 : 145;
                default:
                    // After the assert the method returns 0, so an unhandled element (FaderLed,
                    // meter or Display entries) resolves to switch slot 0 if the assert returns.
                    PriroraAssert.Assert(false, "GetSwitchIndex - unhandled strip element.");
                    break;
            }
            return 0;
        }

        /// <summary>
        /// Most strip-1 meter slots are strip-0 slots plus 32 (AutoMix 192/224, Gate LED 197/229,
        /// Signal 198/230, Comp1 212/244); Afl and the other switch LEDs are 32 apart the other way
        /// (109/77).
        /// </summary>
        static int GetLedIndex(StripElement element, int strip, int? segment = null) {
            switch (element) {
                case StripElement.AflSwitch:
                    return strip == 0 ? 109 : 77;
                case StripElement.QSwitch:
                    return strip == 0 ? 108 : 76;
                case StripElement.LockSwitch:
                    return strip == 0 ? 107 : 75;
                case StripElement.CallSwitch:
                    return strip == 0 ? 106 : 74;
                case StripElement.MuteSwitch:
                    return strip == 0 ? 105 : 73;
                case StripElement.PflSwitch:
                    return strip == 0 ? 280 : 281;
                case StripElement.FaderLed2:
                    return strip == 0 ? 70 : 69;
                case StripElement.FaderLed1:
                    return strip == 0 ? 248 : 249;
                // Auto-mix segments start at 192 (strip 0) or 224, just below the gate LED at 197
                // or 229, so up to five segments stay clear of it. Example: strip 1, segment 4
                // gives 228.
                case StripElement.AutoMixMeter:
                    if (strip == 0) {
                        // segment.Value throws InvalidOperationException when no segment was
                        // passed.
                        return 192 + segment.Value;
                    }
                    return 224 + segment.Value;
                case StripElement.AutoMixGateLed:
                    return strip == 0 ? 197 : 229;
                // Signal segments start at 198 or 230 and stay below Comp1 at 212 or 244 for up to
                // fourteen segments. Example: strip 0, segment 13 gives 211.
                case StripElement.SignalMeter:
                    if (strip == 0) {
                        return 198 + segment.Value;
                    }
                    return 230 + segment.Value;
                case StripElement.Comp1Meter:
                    return strip == 0 ? 212 : 244;
                case StripElement.Gate1Meter:
                    return strip == 0 ? 213 : 245;
                case StripElement.Comp2Meter:
                    return strip == 0 ? 214 : 246;
                case StripElement.Gate2Meter:
                    return strip == 0 ? 215 : 247;
                case StripElement.RemoteLed:
                    return strip == 0 ? 216 : 217;
                default:
                    PriroraAssert.Assert(false, "GetLedIndex - unhandled strip element.");
                    break;
            }
            return 0;
        }

        /// <summary>
        /// Only Display has an OLED slot: 6 for strip 0 and 11 otherwise. Every other element
        /// asserts and returns 0.
        /// </summary>
        static int GetOledIndex(StripElement element, int strip) {
            if (element == StripElement.Display) {
                return strip == 0 ? 6 : 11;
            }

            PriroraAssert.Assert(false, "GetOLedIndex - unhandled strip element.");
            return 0;
        }


        /// <summary>
        /// Studio wrappers: they pass the studio index 0 to 3 to the static tables and index the
        /// base collections.
        /// </summary>
        TileInput GetSwitch(StudioElement element, int index) {
            int switchIndex = GetSwitchIndex(element, index);
            return m_pushSwitches[switchIndex];
        }

        RgbLed GetLed(StudioElement element, int index) {
            int ledIndex = GetLedIndex(element, index);
            return m_rgbLeds[ledIndex];
        }

        TileInput GetEncoderTouch(StudioElement element, int index) {
            int encoderIndex = GetEncoderIndex(element, index);
            return m_encoderTouches[encoderIndex];
        }

        TileInput GetEncoderDelta(StudioElement element, int index) {
            int encoderIndex = GetEncoderIndex(element, index);
            return m_encoderDeltas[encoderIndex];
        }

        ToolboxOptionsRegistryStream GetOled(StudioElement element, int index) {
            int oledIndex = GetOledIndex(element, index);
            return addressDisposedAndcurrentWindow[oledIndex];
        }

        /// <summary>
        /// Studio switch slots rise with the index: cut 64 to 67, talk 68 to 71, encoder 8 to 11.
        /// For Display the method asserts and returns 0.
        /// </summary>
        static int GetSwitchIndex(StudioElement element, int index) {
            switch (element) {
                case StudioElement.CutSwitch:
                    return 64 + index;
                case StudioElement.TalkSwitch:
                    return 68 + index;
                case StudioElement.Encoder:
                    return 8 + index;
                default:
                    PriroraAssert.Assert(false, "GetSwitchIndex - unhandled studio element.");
                    break;
            }
            return 0;
        }

        /// <summary>
        /// Studio LED slots fall as the index rises. For index 2: cut 125, talk 121, encoder LED
        /// 61.
        /// </summary>
        static int GetLedIndex(StudioElement element, int index) {
            switch (element) {
                case StudioElement.CutSwitch:
                    return 127 - index;
                case StudioElement.TalkSwitch:
                    return 123 - index;
                case StudioElement.Encoder:
                    return 63 - index;
                default:
                    PriroraAssert.Assert(false, "GetLedIndex - unhandled studio element.");
                    break;
            }
            return 0;
        }

        /// <summary>
        /// Only the Encoder element has an encoder slot, equal to the studio index 0 to 3. Other
        /// elements throw instead of returning 0, unlike the switch, LED and OLED tables.
        /// </summary>
        static int GetEncoderIndex(StudioElement element, int index) {
            if (element == StudioElement.Encoder) {
                return index;
            }
            throw new ArgumentOutOfRangeException("element");
        }

        /// <summary>
        /// Studio OLEDs are reversed: index 0 gets OLED 3 and index 3 gets OLED 0.
        /// </summary>
        static int GetOledIndex(StudioElement element, int index) {
            switch (element) {
                case StudioElement.Display: 
                    return 3 - index;
                default:
                    PriroraAssert.Assert(false, "GetOLedIndex - unhandled studio key element.");
                    break;
            }
            return 0;
        }


        /// <summary>
        /// User-key wrappers default the index to 1, which the single elements ignore.
        /// </summary>
        TileInput GetSwitch(UserKeyElement element, int index = 1) {
            int switchIndex = GetSwitchIndex(element, index);
            return m_pushSwitches[switchIndex];
        }

        RgbLed GetLed(UserKeyElement element, int index = 1) {
            int ledIndex = GetLedIndex(element, index);
            return m_rgbLeds[ledIndex];
        }

        TileInput GetEncoderTouch(UserKeyElement element, int index = 1) {
            int encoderIndex = GetEncoderIndex(element, index);
            return m_encoderTouches[encoderIndex];
        }

        TileInput GetEncoderDelta(UserKeyElement element, int index = 1) {
            int encoderIndex = GetEncoderIndex(element, index);
            return m_encoderDeltas[encoderIndex];
        }

        ToolboxOptionsRegistryStream GetOled(UserKeyElement element, int index = 1) {
            int oledIndex = GetOledIndex(element, index);
            return addressDisposedAndcurrentWindow[oledIndex];
        }

        /// <summary>
        /// Arrow switches have fixed slots 16 and 17. Encoder switches for keys 1 to 5 are 14, 15,
        /// 0, 1, 2, so they don't follow key order.
        /// </summary>
        static int GetSwitchIndex(UserKeyElement element, int index) {
            switch (element) {
                case UserKeyElement.ArrowLeftSwitch:
                    return 16;
                case UserKeyElement.ArrowRightSwitch:
                    return 17;
                case UserKeyElement.Encoder:
                    switch (index) {
                        // An index outside 1 to 5 asserts, breaks out of both switches and returns
                        // 0.
                        case 0x1: 
                            return 14;
                        case 0x2: 
                            return 15;
                        case 0x3: 
                            return 0;
                        case 0x4: 
                            return 1;
                        case 0x5: 
                            return 2;
                        default:
                            PriroraAssert.Assert(false, "GetSwitchIndex - unhandled user key index.");
                            break;
                    }
                    break;
                default:
                    PriroraAssert.Assert(false, "GetSwitchIndex - unhandled soft key element.");
                    break;
            }
            return 0;
        }

        /// <summary>
        /// Encoder LEDs are 0x3A minus the key number: key 1 gives 57 and key 5 gives 53.
        /// </summary>
        static int GetLedIndex(UserKeyElement element, int index) {
            switch (element) {
                case UserKeyElement.BarLed:
                    return 71;
                case UserKeyElement.ArrowLeftSwitch:
                    return 79;
                case UserKeyElement.ArrowRightSwitch:
                    return 78;
                case UserKeyElement.Encoder:
                    return 0x3A - index;
                default:
                    PriroraAssert.Assert(false, "GetLedIndex - unhandled user key element.");
                    break;
            }
            return 0;
        }

        /// <summary>
        /// Key displays 1 to 3 use OLEDs 10, 9, 8 and keys 4 and 5 use 15 and 14. LayerDisplay is
        /// fixed at 7.
        /// </summary>
        static int GetOledIndex(UserKeyElement element, int index) {
            switch (element) {
                case UserKeyElement.LayerDisplay:
                    return 7;
                case UserKeyElement.KeyDisplay:
                    switch (index) {
                        case 0x1:
                            return 10;
                        case 0x2:
                            return 9;
                        case 0x3:
                            return 8;
                        case 0x4:
                            return 15;
                        case 0x5:
                            return 14;
                        default:
                            PriroraAssert.Assert(false, "GetOLedIndex - unhandled user key element.");
                            break;
                    }
                    break;
                default:
                    PriroraAssert.Assert(false, "GetOLedIndex - unhandled user key element.");
                    break;
            }
            return 0;
        }

        /// <summary>
        /// User-key encoder slots start right after the monitor encoders: key 1 gives 6 and key 5
        /// gives 10. Any element other than Encoder throws.
        /// </summary>
        int GetEncoderIndex(UserKeyElement element, int index) {
            if (element == UserKeyElement.Encoder) {
                return 5 + index;
            }
            throw new ArgumentOutOfRangeException("element");
        }


        /// <summary>
        /// Monitor wrappers take no index, because each monitor element has a single slot.
        /// </summary>
        TileInput GetSwitch(MonitorElement element) {
            int switchIndex = GetSwitchIndex(element);
            return m_pushSwitches[switchIndex];
        }

        RgbLed GetLed(MonitorElement element) {
            int index = GetLedIndex(element);
            return m_rgbLeds[index];
        }

        TileInput GetEncoderTouch(MonitorElement element) {
            int index = GetEncoderIndex(element);
            return m_encoderTouches[index];
        }

        TileInput GetEncoderDelta(MonitorElement element) {
            int index = GetEncoderIndex(element);
            return m_encoderDeltas[index];
        }

        ToolboxOptionsRegistryStream GetOled(MonitorElement element) {
            int index = GetOledIndex(element);
            return addressDisposedAndcurrentWindow[index];
        }

        /// <summary>
        /// Monitor switch slots: Rev to Ex2 are 56 to 63, Dim and Cut are 48 and 49, misc and main
        /// encoders are 12 and 13. Display elements assert and return 0.
        /// </summary>
        static int GetSwitchIndex(MonitorElement element) {
            switch (element) {
                case MonitorElement.RevSwitch:
                    return 56;
                case MonitorElement.PhaseSwitch:
                    return 57;
                case MonitorElement.PflSwitch:
                    return 58;
                case MonitorElement.Ex1Switch:
                    return 59;
                case MonitorElement.StSwitch:
                    return 60;
                case MonitorElement.MSwitch:
                    return 61;
                case MonitorElement.AltSwitch:
                    return 62;
                case MonitorElement.Ex2Switch:
                    return 63;
                case MonitorElement.DimSwitch:
                    return 48;
                case MonitorElement.CutSwitch:
                    return 49;
                case MonitorElement.MiscEncoder:
                    return 12;
                case MonitorElement.MainEncoder:
                    return 13;
                default:
                    PriroraAssert.Assert(false, "GetSwitchIndex - unhandled monitor element.");
                    break;
            }
            return 0;
        }

        /// <summary>
        /// Monitor LED slots fall from 119 (Rev) to 110 (Cut); the encoder LEDs are 59 for misc and
        /// 58 for main.
        /// </summary>
        static int GetLedIndex(MonitorElement element) {
            switch (element) {
                case MonitorElement.RevSwitch:
                    return 119;
                case MonitorElement.PhaseSwitch:
                    return 118;
                case MonitorElement.PflSwitch:
                    return 117;
                case MonitorElement.Ex1Switch:
                    return 116;
                case MonitorElement.StSwitch:
                    return 115;
                case MonitorElement.MSwitch:
                    return 114;
                case MonitorElement.AltSwitch:
                    return 113;
                case MonitorElement.Ex2Switch:
                    return 112;
                case MonitorElement.DimSwitch:
                    return 111;
                case MonitorElement.CutSwitch:
                    return 110;
                case MonitorElement.MiscEncoder:
                    return 59;
                case MonitorElement.MainEncoder:
                    return 58;
                default:
                    PriroraAssert.Assert(false, "GetLedIndex - unhandled monitor element.");
                    break;
            }
            return 0;
        }

        /// <summary>
        /// Only the two encoders resolve, to slots 4 and 5. Other monitor elements throw.
        /// </summary>
        static int GetEncoderIndex(MonitorElement element) {
            switch (element) {
                case MonitorElement.MiscEncoder: return 4;
                case MonitorElement.MainEncoder: return 5;
                default:
                    throw new ArgumentOutOfRangeException("element");
            }
        }

        /// <summary>
        /// Misc display maps to OLED 5 and main to 4. Any other element reaches the assert after
        /// the switch, which has no default case.
        /// </summary>
        static int GetOledIndex(MonitorElement element) {
            switch (element) {
                case MonitorElement.MiscDisplay: return 5;
                case MonitorElement.MainDisplay: return 4;
            }

            PriroraAssert.Assert(false, "GetOLedIndex - unhandled monitor element.");

            return 0;
        }

        /// <summary>
        /// Automation wrappers default the index to 1, which only GroupsSwitch uses.
        /// </summary>
        TileInput GetSwitch(AutomationElement element, int index = 1) {
            int switchIndex = GetSwitchIndex(element, index);
            return m_pushSwitches[switchIndex];
        }

        RgbLed GetLed(AutomationElement element, int index = 1) {
            int ledIndex = GetLedIndex(element, index);
            return m_rgbLeds[ledIndex];
        }

        ToolboxOptionsRegistryStream GetOled(AutomationElement element) {
            int index = GetOledIndex(element);
            return addressDisposedAndcurrentWindow[index];
        }

        /// <summary>
        /// Single automation switches sit in 29 and 32 to 47. BarLed and Display have no switch and
        /// hit the assert, returning 0.
        /// </summary>
        static int GetSwitchIndex(AutomationElement element, int index) {
            switch (element) {
                case AutomationElement.GroupSwitch:
                    return 40;
                case AutomationElement.AbsSwitch:
                    return 41;
                case AutomationElement.RelSwitch:
                    return 32;
                case AutomationElement.PreviewSwitch:
                    return 43;
                case AutomationElement.NewSwitch:
                    return 42;
                case AutomationElement.AutoSwitch:
                    return 33;
                case AutomationElement.HomeSwitch:
                    return 44;
                case AutomationElement.StoreSwitch:
                    return 34;
                case AutomationElement.UndoSwitch:
                    return 45;
                case AutomationElement.UpSwitch:
                    return 46;
                case AutomationElement.DownSwitch:
                    return 47;
                case AutomationElement.GoSwitch:
                    return 29;
                case AutomationElement.GroupsSwitch:
                    // Groups 1 to 5 use 35 to 39 and groups 6 to 10 use 24 to 28. Example: group 7
                    // gives 25.
                    switch (index) {
                        case 0x1:
                            return 35;
                        case 0x2:
                            return 36;
                        case 0x3:
                            return 37;
                        case 0x4:
                            return 38;
                        case 0x5:
                            return 39;
                        case 0x6:
                            return 24;
                        case 0x7:
                            return 25;
                        case 0x8:
                            return 26;
                        case 0x9:
                            return 27;
                        case 0xA:
                            return 28;
                        default:
                            PriroraAssert.Assert(false, "GetSwitchIndex - unhandled group index.");
                            break;
                    }
                    break;
                default:
                    PriroraAssert.Assert(false, "GetSwitchIndex - unhandled automation element.");
                    break;
            }
            return 0;
        }

        /// <summary>
        /// Automation LEDs: single switches in 93 to 103 plus Go at 82, bar LED at 68, and group
        /// LEDs below.
        /// </summary>
        static int GetLedIndex(AutomationElement element, int index = 1) {
            switch (element) {
                case AutomationElement.GroupSwitch:
                    return 103;
                case AutomationElement.AbsSwitch:
                    return 102;
                case AutomationElement.RelSwitch:
                    return 95;
                case AutomationElement.PreviewSwitch:
                    return 100;
                case AutomationElement.NewSwitch:
                    return 101;
                case AutomationElement.AutoSwitch:
                    return 94;
                case AutomationElement.HomeSwitch:
                    return 99;
                case AutomationElement.StoreSwitch:
                    return 93;
                case AutomationElement.UndoSwitch:
                    return 98;
                case AutomationElement.UpSwitch:
                    return 97;
                case AutomationElement.DownSwitch:
                    return 96;
                case AutomationElement.GoSwitch:
                    return 82;
                case AutomationElement.BarLed:
                    return 68;
                case AutomationElement.GroupsSwitch:
                    // Group LEDs are 93 minus the group number: group 1 gives 92 and group 10
                    // gives 83.
                    switch (index) {
                        case 0x1:
                            return 92;
                        case 0x2:
                            return 91;
                        case 0x3:
                            return 90;
                        case 0x4:
                            return 89;
                        case 0x5:
                            return 88;
                        case 0x6:
                            return 87;
                        case 0x7:
                            return 86;
                        case 0x8:
                            return 85;
                        case 0x9:
                            return 84;
                        case 0xA:
                            return 83;
                        default:
                            PriroraAssert.Assert(false, "GetLedIndex - unhandled groups element.");
                            break;
                    }
                    break;
                default:
                    PriroraAssert.Assert(false, "GetLedIndex - unhandled automation element.");
                    break;
            }
            return 0;
        }

        /// <summary>
        /// Display is the only automation element with an OLED, at slot 13.
        /// </summary>
        static int GetOledIndex(AutomationElement element) {
            if (element == AutomationElement.Display) {
                return 13;
            }
            PriroraAssert.Assert(false, "GetOLedIndex - unhandled automation element.");
            return 0;
        }


        #region ICanConfigureOledDisplays implementation

        /// <summary>
        /// Returns 8, the same number GetSwitchIndex gives the studio encoder at index 0.
        /// </summary>
        int ICanConfigureOledDisplays.ConfigureNextDisplaySwitch {
            get {
                return 8;
            }
        }

        /// <summary>
        /// Returns 9, the same number GetSwitchIndex gives the studio encoder at index 1.
        /// </summary>
        int ICanConfigureOledDisplays.ResetAllDisplaysSwitch {
            get {
                return 9;
            }
        }

        /// <summary>
        /// Rejects only 0x0C (12). Across all the GetOledIndex tables, 12 is the one value from 0
        /// to 15 that is never returned, so every OLED slot this tile uses passes.
        /// </summary>
        bool ICanConfigureOledDisplays.IsValidOledIndex(int index) {
            return index != 0x0C;
        }
        #endregion ICanConfigureOledDisplays implementation
    }
}
