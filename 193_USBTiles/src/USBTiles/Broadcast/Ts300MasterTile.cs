/*
 * Describes one hardware master tile and binds each of its physical parts to a named assigner
 * control. The constructor sizes fixed pools of RGB LEDs, display slots, push switches and
 * encoders. CreateControls then wires every switch, LED, encoder and display into controls, and
 * CreateTestFunctions registers matching hardware-test entries with the shared TestMode singleton.
 * Each part is fetched in two steps: a wrapper such as GetSwitch, GetLed, GetDisplay,
 * GetEncoderDelta or GetEncoderTouch takes an element enum (section, studio, user key, monitor or
 * automation), asks a static index method for the fixed slot, and reads that slot from the
 * matching pool. SetLedIntensityPercentage sends one scaled brightness per output group, and the
 * ICanConfigureOledDisplays members report which switch slots and display slots the
 * display-configuration code should use.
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
using PRIRORA.RalneRen.Hibernation;
using PRIRORA.USBTiles;
using PRIRORA.USBTiles.AssignerControls;
using PRIRORA.USBTiles.Broadcast;
using PRIRORA.UtilsLib;

using AssignerRegularity = PRIRORA.NetworkTypes.AssignerRegularity;
using USBTilesTileType = PRIRORA.NetworkTypes.TileType;

namespace USBTiles.Broadcast
{
    internal class Ts300MasterTile : BroadcastTile, ICanConfigureOledDisplays, IHibernates
    {
        #region Constants

        public const int dataInitializedAndgeneratorID = 96;

        /// <summary>
        ///     Intensity multiplier for the main light bar.
        /// </summary>
        private const float MainLightBarIntensityFactor = 1.5f;

        /// <summary>
        ///     Intensity multiplier for the light bars.
        /// </summary>
        private const float LightBarIntensityFactor = 0.8f;

        /// <summary>
        ///     Intensity multiplier for the PFL leds.
        /// </summary>
        private const float PflIntensityFactor = 0.25f;

        /// <summary>
        ///     Number of fader sections (Focus and Master).
        /// </summary>
        private const int FaderSectionCount = 2;

        /// <summary>
        ///     Number of studio encoders.
        /// </summary>
        private const int StudioEncoderCount = 4;

        /// <summary>
        ///     Number of user key encoders.
        /// </summary>
        private const int UserKeyEncoderCount = 5;

        /// <summary>
        /// Size of the RGB LED pool. The highest index any LED lookup returns is 281 (the Master
        /// section's Pfl LED), so every mapped LED falls inside 0 to 281.
        /// </summary>
        private const int LedCount = 282;

        /// <summary>
        /// Size of the push-switch pool. The highest switch index any lookup returns is 145 (the
        /// Master section's Pfl switch), so every mapped switch falls inside 0 to 145.
        /// </summary>
        private const int SwitchCount = 146;

        /// <summary>
        /// Number of display slots, 0 to 15. Every slot except 12 is returned by some GetOledIndex
        /// mapping, which matches the rule in IsValidOledIndex.
        /// </summary>
        private const int OledCount = 16;

        /// <summary>
        /// Encoder slots 0 to 10. Studio encoders take slots 0 to 3, the monitor misc and main
        /// encoders take 4 and 5, and user-key encoders 1 to 5 map to slots 6 to 10.
        /// </summary>
        private const int EncoderCount = 11;

        /// <summary>
        ///     Number of group switches.
        /// </summary>
        private const int GroupSwitchCount = 10;

        /// <summary>
        /// Tile type handed to the base constructor. It is written as a cast from a raw value of
        /// the network tile-type enum.
        /// </summary>
        private const USBTilesTileType BroadcastTileType = (USBTilesTileType)9;

        /// <summary>
        /// Delay value passed only to the user-key encoder push switches in AddUserKeyEncoder.
        /// Every other switch creator in this class is built without a delay argument.
        /// </summary>
        private const PressModesAssignerControlCreator.DelayTime SwitchDelayTime =
            (PressModesAssignerControlCreator.DelayTime)900;

        #endregion

        #region Constructors

        /// <summary>
        /// Builds the tile in a fixed order. Lights, displays, switches and encoders are allocated
        /// first because CreateControls and the index helpers read straight from m_rgbLeds,
        /// m_pushSwitches, m_controls and the encoder arrays. If controls were
        /// created before those calls, every lookup would index into collections that are not yet
        /// filled.
        /// </summary>
        public Ts300MasterTile(int tileId, TileManager tileManager)
            : base(tileId, BroadcastTileType, tileManager, 1d, 1d, 1d)
        {
            // Allocates the LED pool first. Every GetLed wrapper indexes m_rgbLeds directly, and
            // CreateControls asks for indices up to 281, so this pool must hold at least LedCount
            // entries before any control is built.
            AddBroadcastRgbLed(LedCount, 0);

            // Called with the display count. CreateControls later reads m_controls at display
            // slots 0 to 15, and reads m_faderTouches, m_faderControllers and m_faderBackstops at
            // sections 0 and 1, so those collections must be filled before it runs.
            AddFaderModules(OledCount);

            // The switch lookups return slots from 0 up to 145. All of them must exist in
            // m_pushSwitches before CreateControls indexes them.
            AddSwitches(SwitchCount);

            // Encoder lookups return slots 0 to 10 into m_encoderDeltas and m_encoderTouches. A
            // smaller count would make the user-key encoder lookups (5 + index) fall outside the
            // pool.
            AddEncoders(EncoderCount);

            // Misc stuff
            TestDialogAndDeleteImage(2);
            // Wires every physical part to its control. It must follow the four allocation calls
            // above and precede UpdateMeterColourBreaks, because it is what adds both section
            // signal meters to m_meters.
            CreateControls();
            // Registers this tile's hardware-test entries with the TestMode singleton. It needs
            // m_testModeMeterCollection, which the fader and meter test entries receive by
            // reference.
            CreateTestFunctions();
            // Runs last, after CreateControls has put the Focus and Master signal meters into
            // m_meters.
            UpdateMeterColourBreaks();
        }

        #endregion

        #region Properties

        /// <summary>
        ///     The outputs set to the full intensity.
        /// </summary>
        protected static readonly TileOenId[] childCategoryAndgeneratorID =
        {
            TileOenId.Switch,
            TileOenId.Flag,
            TileOenId.Bargraph1To8,
            TileOenId.Bargraph9To16
        };

        /// <summary>
        ///     The main light bar output.
        /// </summary>
        protected static readonly TileOenId[] fontMapAndgeneratorID =
        {
            TileOenId.LightBarMain
        };

        /// <summary>
        ///     The light bar outputs.
        /// </summary>
        protected static readonly TileOenId[] outputTokenAndgeneratorID =
        {
            TileOenId.LightBar1To8
        };

        /// <summary>
        ///     The PFL outputs.
        /// </summary>
        protected static readonly TileOenId[] nextSessionAndgeneratorID =
        {
            TileOenId.Pfl1To8
        };

        #endregion

        #region Public Methods

        /// <summary>
        /// Sends one brightness per output group. Switches, flags and both bargraph groups get the
        /// value unchanged. The main light bar gets it times 1.5, the light bars times 0.8 and the
        /// PFL LEDs times 0.25, each rounded by Math.Round and cast to ushort. Example with 50:
        /// full group 50, main bar 75, light bars 40, PFL 12.5 which rounds to 12. The bitmap
        /// displays then get the unscaled value.
        /// </summary>
        public override void SetLedIntensityPercentage(ushort intensity)
        {
            // Each group is an array of output ids, so adding an id to one of the static arrays
            // gives it that group's factor without touching this method.
            foreach (TileOenId fullOutput in childCategoryAndgeneratorID)
            {
                OemRgbLedMessage(fullOutput, intensity);
            }

            foreach (TileOenId mainLightBarOutput in fontMapAndgeneratorID)
            {
                // The factor is above 1, so the result can exceed the input. An input of 100 is
                // sent as 150, and nothing here limits it to 100.
                OemRgbLedMessage(mainLightBarOutput, (ushort)Math.Round(intensity * MainLightBarIntensityFactor));
            }

            foreach (TileOenId lightBarOutput in outputTokenAndgeneratorID)
            {
                // Example: 75 × 0.8 = 60, and 33 × 0.8 = 26.4, which rounds to 26.
                OemRgbLedMessage(lightBarOutput, (ushort)Math.Round(intensity * LightBarIntensityFactor));
            }

            foreach (TileOenId pflOutput in nextSessionAndgeneratorID)
            {
                // Math.Round with no mode argument rounds a midpoint to the even neighbour. So 50
                // × 0.25 = 12.5 is sent as 12, while 30 × 0.25 = 7.5 is sent as 8.
                OemRgbLedMessage(pflOutput, (ushort)Math.Round(intensity * PflIntensityFactor));
            }

            // Displays take the raw percentage, not any of the LED factors above.
            SetBitmapDisplayGlobalIntensity(intensity);
        }

        #endregion

        #region Private Methods

        private void CreateControls()
        {
            // Broadcast Displays
            for (int iEncoder = 0; iEncoder < StudioEncoderCount; ++iEncoder)
            {
                // Make Broadcast Display
                var encoder = new EncoderLabelTileBitmapDisplayControl(this, "MasterTile.Studio.Display",
                                                                       AssignerRegularity.arOncePerFrame, 0, iEncoder,
                                                                       GetDisplay(
                                                                           StudioElement.Display,
                                                                           iEncoder),
                                                                       false, true);

                // Add cut and talk switches
                AddPressModesAssignerControlCreator(
                    new PressModesAssignerControlCreator(this, "MasterTile.Studio.Cut.Switch",
                                                         AssignerRegularity.arOncePerFrame, 0, iEncoder,
                                                         GetSwitch(StudioElement.Cut,
                                                                   iEncoder),
                                                         GetLed(StudioElement.Cut,
                                                                iEncoder)));
                // Talk switch for the same studio strip. Cut uses switch 64 + i and LED 127 − i,
                // and Talk uses switch 68 + i and LED 123 − i. For strip 2 that gives Cut switch
                // 66 with LED 125, and Talk switch 70 with LED 121. The strip is told apart by the
                // element index iEncoder, since all four strips share one control name.
                AddPressModesAssignerControlCreator(
                    new PressModesAssignerControlCreator(this, "MasterTile.Studio.Talk.Switch",
                                                         AssignerRegularity.arOncePerFrame, 0, iEncoder,
                                                         GetSwitch(StudioElement.Talk,
                                                                   iEncoder),
                                                         GetLed(StudioElement.Talk,
                                                                iEncoder)));

                // Make Broadcast Encoder
                var encoderControl = new EncoderPositionAssignerControl("MasterTile.Studio.Encoder.Position",
                                                                        AssignerRegularity.arOncePerFrame, 0, iEncoder,
                                                                        GetEncoderDelta(
                                                                            StudioElement.Encoder, iEncoder),
                                                                        GetLed(
                                                                            StudioElement.Encoder, iEncoder),
                                                                        encoder, false);
                // The encoder reads delta slot i, lights LED 63 − i, and is given the strip's
                // display created above as its displayer. That display object is not itself passed
                // to AddControl here; the encoder control holds it. The encoder must exist before
                // the switch and touch controls below, since both take it as an argument.
                AddControl(encoderControl);

                // Add encoder switch
                var encoderSwitch =
                    new PressModesAssignerControlCreator(this, "MasterTile.Studio.Encoder.Switch",
                                                         AssignerRegularity.arOncePerFrame, 0, iEncoder,
                                                         GetSwitch(StudioElement.Encoder,
                                                                   iEncoder));
                // Push switch under the encoder at slot 8 + i, created without an LED. Slots 8 and
                // 9, the first two studio encoder pushes, are also the slots reported by
                // ConfigureNextDisplaySwitch and ResetAllDisplaysSwitch.
                AddPressModesAssignerControlCreator(encoderSwitch);
                // Attaches a fine-adjust handler alongside the switch's normal press handling. It
                // wraps encoderControl, which is why the encoder is built first.
                encoderSwitch.SetExtraParallelInputHandler(
                    new FineAdjustSwitchHandler(encoderControl));

                // Add encoder touch (has to come after the encoder)
                AddControl(new EncoderTouchAssignerControl("MasterTile.Studio.Encoder.Touch",
                                                           AssignerRegularity.arOncePerFrame, 0, iEncoder,
                                                           GetEncoderTouch(
                                                               StudioElement.Encoder, iEncoder),
                                                           encoderControl));
            }

            // Monitor switches
            AddPressModesAssignerControlCreator(
                new PressModesAssignerControlCreator(this, "MasterTile.Monitor.Rev.Switch",
                                                     AssignerRegularity.arOncePerFrame, 0, 0,
                                                     GetSwitch(MonitorElement.Rev),
                                                     GetLed(MonitorElement.Rev)));
            // Monitor switches in enum order Rev, Phase, Pfl, Ex1, St, M, Alt, Ex2 use switch
            // slots 56 to 63, with LEDs descending from 119 to 112. All use element index 0, so
            // the control name is the only thing that tells them apart.
            AddPressModesAssignerControlCreator(
                new PressModesAssignerControlCreator(this, "MasterTile.Monitor.Phase.Switch",
                                                     AssignerRegularity.arOncePerFrame, 0, 0,
                                                     GetSwitch(MonitorElement.Phase),
                                                     GetLed(MonitorElement.Phase)));
            AddPressModesAssignerControlCreator(
                new PressModesAssignerControlCreator(this, "MasterTile.Monitor.Pfl.Switch",
                                                     AssignerRegularity.arOncePerFrame, 0, 0,
                                                     GetSwitch(MonitorElement.Pfl),
                                                     GetLed(MonitorElement.Pfl)));
            AddPressModesAssignerControlCreator(
                new PressModesAssignerControlCreator(this, "MasterTile.Monitor.Ex1.Switch",
                                                     AssignerRegularity.arOncePerFrame, 0, 0,
                                                     GetSwitch(MonitorElement.Ex1),
                                                     GetLed(MonitorElement.Ex1)));
            AddPressModesAssignerControlCreator(
                new PressModesAssignerControlCreator(this, "MasterTile.Monitor.St.Switch",
                                                     AssignerRegularity.arOncePerFrame, 0, 0,
                                                     GetSwitch(MonitorElement.St),
                                                     GetLed(MonitorElement.St)));
            AddPressModesAssignerControlCreator(
                new PressModesAssignerControlCreator(this, "MasterTile.Monitor.M.Switch",
                                                     AssignerRegularity.arOncePerFrame, 0, 0,
                                                     GetSwitch(MonitorElement.M),
                                                     GetLed(MonitorElement.M)));
            AddPressModesAssignerControlCreator(
                new PressModesAssignerControlCreator(this, "MasterTile.Monitor.Alt.Switch",
                                                     AssignerRegularity.arOncePerFrame, 0, 0,
                                                     GetSwitch(MonitorElement.Alt),
                                                     GetLed(MonitorElement.Alt)));
            AddPressModesAssignerControlCreator(
                new PressModesAssignerControlCreator(this, "MasterTile.Monitor.Ex2.Switch",
                                                     AssignerRegularity.arOncePerFrame, 0, 0,
                                                     GetSwitch(MonitorElement.Ex2),
                                                     GetLed(MonitorElement.Ex2)));
            // Dim and Cut leave the 56 to 63 switch block and use slots 48 and 49. Their LEDs, 111
            // and 110, continue the descending LED run.
            AddPressModesAssignerControlCreator(
                new PressModesAssignerControlCreator(this, "MasterTile.Monitor.Dim.Switch",
                                                     AssignerRegularity.arOncePerFrame, 0, 0,
                                                     GetSwitch(MonitorElement.Dim),
                                                     GetLed(MonitorElement.Dim)));
            AddPressModesAssignerControlCreator(
                new PressModesAssignerControlCreator(this, "MasterTile.Monitor.Cut.Switch",
                                                     AssignerRegularity.arOncePerFrame, 0, 0,
                                                     GetSwitch(MonitorElement.Cut),
                                                     GetLed(MonitorElement.Cut)));

            // Add Monitor Misc Enc (Broadcast Display and Encoder)
            var miscDisplayer = new EncoderLabelTileBitmapDisplayControl(this,
                                                                        "MasterTile.Monitor.Misc.Display",
                                                                        AssignerRegularity.arOncePerFrame, 0, 0,
                                                                        GetDisplay(
                                                                            MonitorElement.MiscDisplay),
                                                                        true, false);
            // The misc encoder uses encoder slot 4, push switch 12 and LED 59. Its display, built
            // just above, sits in display slot 5.
            AddMonitorEncoder("MasterTile.Monitor.Misc.Encoder", MonitorElement.MiscEncoder,
                              AssignerRegularity.arOncePerFrame, 0, miscDisplayer);

            // Add Monitor Main Enc (Broadcast Display and Encoder)
            var mainDisplayer = new EncoderLabelTileBitmapDisplayControl(this,
                                                                         "MasterTile.Monitor.Main.Display",
                                                                         AssignerRegularity.arOncePerFrame, 0, 0,
                                                                         GetDisplay(
                                                                             MonitorElement.MainDisplay),
                                                                         false, true);
            // The main encoder uses encoder slot 5, push switch 13 and LED 58. Its display sits in
            // slot 4, which is reversed relative to the encoder slot order.
            AddMonitorEncoder("MasterTile.Monitor.Main.Encoder", MonitorElement.MainEncoder,
                              AssignerRegularity.arOncePerFrame, 0, mainDisplayer);

            // Automation switches
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this,
                                                                       "MasterTile.Automation.Group.Switch",
                                                                       AssignerRegularity.arOncePerFrame, 0, 0,
                                                                       GetSwitch(
                                                                           AutomationElement.Group, 1),
                                                                       GetLed(
                                                                           AutomationElement.Group, 1),
                                                                       PressModesAssignerControlCreator.Modes.
                                                                           stShowPressAndHoldIfRequired));
            // The Group switch above is the only automation switch built with
            // stShowPressAndHoldIfRequired. From here on, the automation switches use the
            // creator's shorter form. Each one passes index 1, which the automation lookups ignore
            // for every element except GroupSwitch.
            AddPressModesAssignerControlCreator(
                new PressModesAssignerControlCreator(this, "MasterTile.Automation.Abs.Switch",
                                                     AssignerRegularity.arOncePerFrame, 0, 0,
                                                     GetSwitch(
                                                         AutomationElement.Abs, 1),
                                                     GetLed(AutomationElement.Abs,
                                                            1)));
            // Rel is at switch 32 with LED 95, while its neighbours Group and Abs use 40/103 and
            // 41/102. The automation slots are not contiguous, so each must be read from
            // GetSwitchIndex and GetLedIndex rather than computed.
            AddPressModesAssignerControlCreator(
                new PressModesAssignerControlCreator(this, "MasterTile.Automation.Rel.Switch",
                                                     AssignerRegularity.arOncePerFrame, 0, 0,
                                                     GetSwitch(
                                                         AutomationElement.Rel, 1),
                                                     GetLed(AutomationElement.Rel, 1)));
            // Preview uses switch 43 and LED 100. New, below, uses 42 and 101, so the switch order
            // and the LED order swap for this pair.
            AddPressModesAssignerControlCreator(
                new PressModesAssignerControlCreator(this, "MasterTile.Automation.Preview.Switch",
                                                     AssignerRegularity.arOncePerFrame, 0, 0,
                                                     GetSwitch(
                                                         AutomationElement.Preview, 1),
                                                     GetLed(
                                                         AutomationElement.Preview, 1)));
            AddPressModesAssignerControlCreator(
                new PressModesAssignerControlCreator(this, "MasterTile.Automation.New.Switch",
                                                     AssignerRegularity.arOncePerFrame, 0, 0,
                                                     GetSwitch(
                                                         AutomationElement.New, 1),
                                                     GetLed(
                                                         AutomationElement.New, 1)));
            // Auto uses switch 32's neighbour 33 and LED 94. Store uses 34 and 93, grouping with
            // Rel in the 32 to 34 switch run.
            AddPressModesAssignerControlCreator(
                new PressModesAssignerControlCreator(this, "MasterTile.Automation.Auto.Switch",
                                                     AssignerRegularity.arOncePerFrame, 0, 0,
                                                     GetSwitch(
                                                         AutomationElement.Auto, 1),
                                                     GetLed(AutomationElement.Auto,
                                                            1)));
            AddPressModesAssignerControlCreator(
                new PressModesAssignerControlCreator(this, "MasterTile.Automation.Home.Switch",
                                                     AssignerRegularity.arOncePerFrame, 0, 0,
                                                     GetSwitch(
                                                         AutomationElement.Home, 1),
                                                     GetLed(
                                                         AutomationElement.Home, 1)));
            AddPressModesAssignerControlCreator(
                new PressModesAssignerControlCreator(this, "MasterTile.Automation.Store.Switch",
                                                     AssignerRegularity.arOncePerFrame, 0, 0,
                                                     GetSwitch(
                                                         AutomationElement.Store, 1),
                                                     GetLed(
                                                         AutomationElement.Store, 1)));
            // Undo, Up and Down use switches 45, 46 and 47, with LEDs 98, 97 and 96.
            AddPressModesAssignerControlCreator(
                new PressModesAssignerControlCreator(this, "MasterTile.Automation.Undo.Switch",
                                                     AssignerRegularity.arOncePerFrame, 0, 0,
                                                     GetSwitch(
                                                         AutomationElement.Undo, 1),
                                                     GetLed(AutomationElement.Undo,
                                                            1)));
            AddPressModesAssignerControlCreator(
                new PressModesAssignerControlCreator(this, "MasterTile.Automation.Up.Switch",
                                                     AssignerRegularity.arOncePerFrame, 0, 0,
                                                     GetSwitch(
                                                         AutomationElement.Up, 1),
                                                     GetLed(AutomationElement.Up,
                                                            1)));
            // Down is the last element of the 40 to 47 switch run. Go follows at switch 29 with
            // LED 82, after the automation display in slot 13 and the bar LED 68.
            AddPressModesAssignerControlCreator(
                new PressModesAssignerControlCreator(this, "MasterTile.Automation.Down.Switch",
                                                     AssignerRegularity.arOncePerFrame, 0, 0,
                                                     GetSwitch(
                                                         AutomationElement.Down, 1),
                                                     GetLed(AutomationElement.Down,
                                                            1)));

            // Automation display
            AddControl(new AutomationTileBitmapDisplayControl("MasterTile.Automation.Display",
                                                   AssignerRegularity.arOncePerFrame, 0, 0,
                                                   GetDisplay(
                                                       AutomationElement.Display)));

            // Automation bar lights
            AddControl(new LedAssignerControl("MasterTile.Automation.BarLed",
                                              AssignerRegularity.arOncePerFrame, 0, 0,
                                              GetLed(
                                                  AutomationElement.BarLed, 1)));

            // Automation go switch
            AddPressModesAssignerControlCreator(
                new PressModesAssignerControlCreator(this, "MasterTile.Automation.Go.Switch",
                                                     AssignerRegularity.arOncePerFrame, 0, 0,
                                                     GetSwitch(AutomationElement.Go, 1),
                                                     GetLed(AutomationElement.Go, 1)));

            // Add Groups switches
            for (int iButton = 1; iButton <= GroupSwitchCount; iButton++)
            {
                // Builds the ten group switches with one shared name, told apart by iButton. The
                // loop starts at 1 because the lookups only map 1 to 10; any other value reaches
                // their assert. Buttons 1 to 5 use switches 35 to 39 and buttons 6 to 10 use 24 to
                // 28, while the LEDs run down from 92 to 83. Example: button 7 gives switch 25 and
                // LED 86.
                AddPressModesAssignerControlCreator(
                    new PressModesAssignerControlCreator(this, "MasterTile.Groups.Switch",
                                                         AssignerRegularity.arOncePerFrame, 0, iButton,
                                                         GetSwitch(
                                                             AutomationElement.GroupSwitch, iButton),
                                                         GetLed(
                                                             AutomationElement.GroupSwitch, iButton),
                                                         PressModesAssignerControlCreator.Modes.
                                                             stShowPressAndHoldIfRequired));
            }

            // UserKeys

            // Add UserLayer display (Broadcast LED Bitmap)
            AddControl(new BroadcastSoftkeyOledBitmapDisplayControl(this, "MasterTile.UserKeys.UserKeyLayerDisplay",
                                            AssignerRegularity.arOncePerFrame, 0, 0,
                                            GetDisplay(
                                                UserKeyElement.LayerDisplay, 1)));

            // Add UserLayer bar (Broadcast LED)
            AddControl(new LedAssignerControl("MasterTile.UserKeys.BarLed",
                                              AssignerRegularity.arOncePerFrame, 0, 0,
                                              GetLed(
                                                  UserKeyElement.BarLed, 1)));

            // Add UserLayer left, right switchs (Broadcast switch)
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this,
                                                                       "MasterTile.UserKeys.ArrowLeft.Switch",
                                                                       AssignerRegularity.arOncePerFrame, 0, 0,
                                                                       GetSwitch(
                                                                           UserKeyElement.ArrowLeft, 1),
                                                                       GetLed(
                                                                           UserKeyElement.ArrowLeft, 1)));
            // Right arrow uses switch 17 and LED 78; the left arrow above uses 16 and 79. The
            // user-key layer display is slot 7 and its bar LED is 71.
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this,
                                                                       "MasterTile.UserKeys.ArrowRight.Switch",
                                                                       AssignerRegularity.arOncePerFrame, 0, 0,
                                                                       GetSwitch(
                                                                           UserKeyElement.ArrowRight, 1),
                                                                       GetLed(
                                                                           UserKeyElement.ArrowRight, 1)));

            // Add User Encoders (Broadcast OLED display, Broadcast encoder)
            for (int iEncoder = 1; iEncoder <= UserKeyEncoderCount; iEncoder++)
            {
                // Make Broadcast Display
                var encoder = new BroadcastSoftkeyOledBitmapDisplayControl(this, "MasterTile.UserKeys.UserKeyDisplay",
                                               AssignerRegularity.arOncePerFrame, 0, iEncoder,
                                               GetDisplay(
                                                   UserKeyElement.KeyDisplay, iEncoder));
                // Each key display is registered here and then handed to the encoder built by
                // AddUserKeyEncoder, which shows its legend on it. Keys 1, 2 and 3 map to display
                // slots 10, 9 and 8, and keys 4 and 5 map to 15 and 14.
                AddControl(encoder);

                // Make Broadcast Encoder
                AddUserKeyEncoder("MasterTile.UserKeys.Encoder",
                                  UserKeyElement.Encoder,
                                  AssignerRegularity.arOncePerFrame, 0, iEncoder, encoder);
            }

            // Add Focus and Master groups
            for (int iSection = 0; iSection < FaderSectionCount; ++iSection)
            {
                // Section 0 is Focus and section 1 is Master. Every control in a section passes 0
                // for both indices, so this prefix is the only thing separating the two sections'
                // control names. iSection itself is used only for the hardware lookups.
                string displayName = iSection == 0
                                         ? "MasterTile.Focus"
                                         : "MasterTile.Master";

                // Add display (Broadcast IPS display)
                var sectionDisplay = new BroadcastStatusLabelPushDualLedDisplayControl(this, displayName + ".Display",
                                                               AssignerRegularity.arOncePerFrame, 0, 0,
                                                               GetDisplay(
                                                                   SectionElement.Display,
                                                                   iSection));
                // Display slot 6 for Focus and 11 for Master. It is created before the fader
                // because the fader takes it as its legend or value display. The Afl, Q, Lock,
                // Call and Mute switches that follow use slots 50 to 54 for Focus and 18 to 22 for
                // Master, with LEDs descending 109 to 105 and 77 to 73.
                AddControl(sectionDisplay);

                // Add AFL switch (Broadcast switch)
                AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this,
                                                                           displayName + ".Afl.Switch",
                                                                           AssignerRegularity.arOncePerFrame, 0, 0,
                                                                           GetSwitch(
                                                                               SectionElement.Afl,
                                                                               iSection),
                                                                           GetLed(
                                                                               SectionElement.Afl,
                                                                               iSection)));

                // Q enabled (Broadcast switch)
                AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this,
                                                                           displayName + ".Q.Switch",
                                                                           AssignerRegularity.arOncePerFrame, 0, 0,
                                                                           GetSwitch(
                                                                               SectionElement.Q,
                                                                               iSection),
                                                                           GetLed(
                                                                               SectionElement.Q,
                                                                               iSection),
                                                                           PressModesAssignerControlCreator.Modes.
                                                                               stShowPressAndHoldIfRequired));

                // Lock switch (Broadcast switch)
                AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this,
                                                                           displayName + ".Lock.Switch",
                                                                           AssignerRegularity.arOncePerFrame, 0, 0,
                                                                           GetSwitch(
                                                                               SectionElement.Lock,
                                                                               iSection),
                                                                           GetLed(
                                                                               SectionElement.Lock,
                                                                               iSection)));

                // Add Call lock switch (Broadcast switch)
                AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this,
                                                                           displayName + ".Call.Switch",
                                                                           AssignerRegularity.arOncePerFrame, 0, 0,
                                                                           GetSwitch(
                                                                               SectionElement.Call,
                                                                               iSection),
                                                                           GetLed(
                                                                               SectionElement.Call,
                                                                               iSection),
                                                                           PressModesAssignerControlCreator.Modes.
                                                                               stShowPressAndHoldIfRequired));

                // Add Mute switch (Broadcast switch)
                AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this,
                                                                           displayName + ".Mute.Switch",
                                                                           AssignerRegularity.arOncePerFrame, 0, 0,
                                                                           GetSwitch(
                                                                               SectionElement.Mute,
                                                                               iSection),
                                                                           GetLed(
                                                                               SectionElement.Mute,
                                                                               iSection)));

                // Add fader touch switch (Broadcast switch)
                AddControl(new FaderTouchAssignerControl(displayName + ".Fader.Touch",
                                                         AssignerRegularity.arOncePerFrame, 0, 0,
                                                         m_faderTouches[iSection]));

                // Add fader (Broadcast fader)
                AddControl(new FaderPositionAssignerControl(displayName + ".Fader.Position",
                                                            AssignerRegularity.arOncePerFrame, 0, 0,
                                                            m_faderControllers[iSection],
                                                            new List<TileLed>
                                                            {
                                                                GetLed(
                                                                    SectionElement.FaderLedUpper,
                                                                    iSection),
                                                                GetLed(
                                                                    SectionElement.FaderLedLower,
                                                                    iSection)
                                                            },
                                                            new List<IDisplaysLegendOrValue>
                                                            {
                                                                sectionDisplay
                                                            }));

                // Add PFL backstop switch (Broadcast switch)
                if (Options.Options.HasBackstopPfl)
                {
                    // Added only when the backstop option is on. The fader touch, controller and
                    // backstop arrays are indexed directly by iSection, so each needs entries for
                    // sections 0 and 1. The fader control just above lists its LEDs upper first,
                    // then lower: 248 and 70 for Focus, 249 and 69 for Master.
                    AddControl(new FaderBackstopAssignerControl(displayName + ".Fader.Backstop",
                                                                AssignerRegularity.arOncePerFrame, 0, 0,
                                                                m_faderBackstops[iSection]));
                }

                // Add AutoMix gain reduction meter (Broadcast LED Meter)
                AddControl(new AutoMixMeterAssignerControl(displayName + ".Meter.AutoMix",
                                                           AssignerRegularity.arOncePerFrame, 0, 0,
                                                           LowActive,
                                                           new SegmentedMeterRgbLed(LowActive.Segments,
                                                                                    Enumerable.Range(
                                                                                        0,
                                                                                        LowActive.Segments
                                                                                            .Length)
                                                                                              .Reverse()
                                                                                              .Select(segment =>
                                                                                               GetLed(
                                                                                                   SectionElement
                                                                                                       .AutoMixMeter,
                                                                                                   iSection, segment))
                                                                                              .ToList(), false)));

                // Add AutoMix Gate meter (Broadcast LED Meter)
                AddControl(new AutoMixGateMeterAssignerControl(displayName + ".Meter.AutoMixGate",
                                                               AssignerRegularity.arOncePerFrame, 0, 0,
                                                               OemActive,
                                                               new AutoMixGateLedMeterDriver(
                                                                   GetLed(
                                                                       SectionElement.AutoMixGate, iSection))));

                // Add signal meter (Broadcast LED meter)
                var signalMeter = new SegmentedMeterRgbLed(Active.Segments,
                                                                  Enumerable.Range(0,
                                                                                   Active.Segments.Length)
                                                                            .Reverse()
                                                                            .Select(segment =>
                                                                             GetLed(
                                                                                 SectionElement.SignalMeter,
                                                                                 iSection, segment)).ToList(), false);
                // The meter is kept in m_meters as well as being passed to its
                // control, so code elsewhere can reach every signal meter.
                m_meters.Add(signalMeter);
                // Applied to the signal meter as soon as it is built. The LED list above comes
                // from Range(0, n).Reverse(), so its first entry is the highest-offset LED. With 3
                // segments in section 0 the list is LEDs 200, 199, 198. ToList runs the query
                // inside this iteration, so the lambda reads iSection for this section even though
                // a for-loop variable is one variable shared across iterations.
                signalMeter.SetColourBreaks(REVAMP_BREAKS);

                // The control gets the same Active segment set that sized the LED list, so the
                // segment count and the LED count agree.
                AddControl(new SignalMeterAssignerControl(displayName + ".Meter.Signal",
                                                          AssignerRegularity.arOncePerFrame, 0, 0,
                                                          Active, signalMeter));

                // Gate 1 meter (Broadcast LED Meter)
                var dynComp1 = new CompLedMeterDriver(GetLed(
                                                       SectionElement.Comp1, iSection));
                // One compressor LED driver, on LED 212 for Focus or 244 for Master, is shared by
                // this de-esser mode control and the Comp1 meter control below. Both therefore
                // drive the same LED.
                AddControl(new DeEsserModeAssignerControl(displayName + ".Meter.DeEsser1Mode",
                                                          AssignerRegularity.arOncePerFrame, 0, 0, dynComp1));
                // Comp1 is fed from OtherActive. The second compressor pair uses OtherActive2 with
                // its own driver.
                AddControl(new CompMeterAssignerControl(displayName + ".Meter.Comp1", AssignerRegularity.arOncePerFrame,
                                                        0, 0, OtherActive, dynComp1));
                // Gate1 uses LED 213 or 245 in the CSeries style and is fed from UnknownActive.
                AddControl(new GateStatusMeterAssignerControl(displayName + ".Meter.Gate1",
                                                               AssignerRegularity.arOncePerFrame, 0, 0,
                                                               UnknownActive, new GateLedMeterDriver(
                                                                GetLed(
                                                                    SectionElement.Gate1, iSection),
                                                                GateLedMeterDriver.Style.CSeries)));

                // Gate 2 meter (Broadcast LED Meter) 
                var dynComp2 = new CompLedMeterDriver(GetLed(
                                                       SectionElement.Comp2, iSection));
                // The second shared driver sits on LED 214 for Focus or 246 for Master. It is
                // again used by both the de-esser mode control and the Comp2 meter.
                AddControl(new DeEsserModeAssignerControl(displayName + ".Meter.DeEsser2Mode",
                                                          AssignerRegularity.arOncePerFrame, 0, 0, dynComp2));
                // Uses OtherActive2, where the first pair used
                // OtherActive.
                AddControl(new CompMeterAssignerControl(displayName + ".Meter.Comp2", AssignerRegularity.arOncePerFrame,
                                                        0, 0, OtherActive2, dynComp2));
                // Gate2 uses LED 215 or 247 and UnknownActive2. The remote LED added next uses 216
                // or 217, and the section PFL switch uses switch 144 or 145 with LED 280 or 281.
                AddControl(new GateStatusMeterAssignerControl(displayName + ".Meter.Gate2",
                                                               AssignerRegularity.arOncePerFrame, 0, 0,
                                                               UnknownActive2, new GateLedMeterDriver(
                                                                GetLed(
                                                                    SectionElement.Gate2, iSection),
                                                                GateLedMeterDriver.Style.CSeries)));

                // Remote PFL enabled led (Broadcast LED)
                AddControl(new LedAssignerControl(displayName + ".Meter.Remote", AssignerRegularity.arOncePerFrame,
                                                  0, 0, GetLed(
                                                           SectionElement.Remote, iSection), 0));

                // PFL loopback switch (Broadcast switch) 
                AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this,
                                                                           displayName + ".Pfl.Switch",
                                                                           AssignerRegularity.arOncePerFrame, 0, 0,
                                                                           GetSwitch(
                                                                               SectionElement.Pfl,
                                                                               iSection),
                                                                           GetLed(
                                                                               SectionElement.Pfl,
                                                                               iSection)));
            }
        }

        /// <summary>
        ///     Broadcast Encoder Creation Helper.
        /// </summary>
        /// <param name="controlName">Main Control Name.</param>
        /// <param name="element">User key element.</param>
        /// <param name="regularity">Assigner Regularity.</param>
        /// <param name="assignerIndex">Index Assigner.</param>
        /// <param name="encoderIndex">Encoder Index In Control.</param>
        /// <param name="displayer">The displayer.</param>
        private void AddUserKeyEncoder(string controlName, UserKeyElement element,
                                       AssignerRegularity regularity = AssignerRegularity.arOncePerFrame,
                                       int assignerIndex = 0, int encoderIndex = 0,
                                       IDisplaysLegendOrValue displayer = null)
        {
            // Make Broadcast Encoder And Display HandyControl
            var encoderControl = new DualDisplayEncoderPositionAssignerControl(controlName + ".Position",
                                                                       regularity,
                                                                       assignerIndex, encoderIndex,
                                                                       GetEncoderDelta(element,
                                                                                       encoderIndex),
                                                                       GetLed(element,
                                                                              encoderIndex),
                                                                       displayer);
            // The position control reads encoder slot 5 + index and lights LED 58 − index.
            // Example: user key 3 uses encoder slot 8, LED 55 and push switch 0.
            AddControl(encoderControl);

            // Add encoder switch
            var encoderSwitch = new PressModesAssignerControlCreator(this,
                                                                     controlName + ".Switch",
                                                                     regularity, assignerIndex,
                                                                     encoderIndex,
                                                                     GetSwitch(element,
                                                                               encoderIndex),
                                                                     null, 0, 0, SwitchDelayTime,
                                                                     encoderControl);


            // The push switch is created with no LED and gets the SwitchDelayTime delay and the
            // encoder control as arguments. It is registered first and then given a fine-adjust
            // handler wrapping the same encoder.
            AddPressModesAssignerControlCreator(encoderSwitch);
            // The handler wraps encoderControl, so the encoder must be built before this line.
            encoderSwitch.SetExtraParallelInputHandler(
                new FineAdjustSwitchHandler(encoderControl));

            // Add encoder touch (has to come after the encoder)
            AddControl(new EncoderTouchAssignerControl(controlName + ".Touch", regularity,
                                             assignerIndex, encoderIndex,
                                             GetEncoderTouch(element,
                                                             encoderIndex), encoderControl));
        }

        /// <summary>
        /// Shared helper for the two monitor encoders. The element index is always 0, so the two
        /// are told apart only by controlName. element must be MiscEncoder or MainEncoder: for any
        /// other value GetEncoderDelta throws ArgumentOutOfRangeException before any control is
        /// added.
        /// </summary>
        private void AddMonitorEncoder(string controlName, MonitorElement element,
                                       AssignerRegularity regularity = AssignerRegularity.arOncePerFrame, int assignerIndex = 0,
                                       IDisplaysLegendOrValue displayer = null)
        {
            // Make the the encoder and display
            var encoderControl = new EncoderPositionAssignerControl(controlName + ".Position", regularity,
                                                            assignerIndex, 0,
                                                            GetEncoderDelta(element),
                                                            GetLed(element), displayer, false);
            // Position control on encoder slot 4 or 5 with LED 59 or 58. It uses the same non-dual
            // encoder type as the studio strips, whereas the user keys use the dual-display type.
            AddControl(encoderControl);

            // Add switch input
            var encoderSwitch = new PressModesAssignerControlCreator(this, controlName + ".Switch", regularity,
                                                                     assignerIndex, 0,
                                                                     GetSwitch(element));


            // The push switch (slot 12 or 13) is created without an LED or delay. It is registered
            // before the fine-adjust handler is attached.
            AddPressModesAssignerControlCreator(encoderSwitch);
            // The handler wraps encoderControl, so the encoder must be built before this line.
            encoderSwitch.SetExtraParallelInputHandler(
                new FineAdjustSwitchHandler(encoderControl));

            // Add touch input
            AddControl(new EncoderTouchAssignerControl(controlName + ".Touch", regularity, assignerIndex, 0,
                                             GetEncoderTouch(element), encoderControl));
        }

        /// <summary>
        /// Registers a test entry for each switch, encoder and fader group, using the same index
        /// scheme as CreateControls: studio 0 to 3, user keys 1 to 5, group buttons 1 to 10, and 0
        /// elsewhere. The trailing integer on the WithExtraLeds variants, 1 or 2, is passed through
        /// unchanged.
        /// </summary>
        private void CreateTestFunctions()
        {
            // One instance is fetched, and every registration below goes through it.
            TestMode defaultTestMode = Singleton<TestMode>.Instance;

            // Broadcast Status Sw Test Functions
            for (int i = 0; i < StudioEncoderCount; i++)
            {
                // Cut and Talk test entries for studio strip i. Both share a name pattern and are
                // told apart by the index argument, as the controls are.
                defaultTestMode.AddFunction(
                    new TestPushSwitchFunction("MasterTile.Studio.TestPushSwitchFunction.Cut",
                                               AssignerRegularity.arOncePerFrame, 0, i));
                defaultTestMode.AddFunction(
                    new TestPushSwitchFunction("MasterTile.Studio.TestPushSwitchFunction.Talk",
                                               AssignerRegularity.arOncePerFrame, 0, i));

                // Test encoders
                defaultTestMode.AddFunction(
                    new TestEncoderAndFlagFunctionWithExtraLeds("MasterTile.Studio.TestEncoderFunction.Encoder",
                                               AssignerRegularity.arOncePerFrame, 0, i, 1));
            }

            // UserKeys
            defaultTestMode.AddFunction(
                new TestPushSwitchFunction("MasterTile.UserKeys.TestPushSwitchFunction.ArrowLeft",
                                           AssignerRegularity.arOncePerFrame, 0, 0));
            // The right arrow uses the extra-LED variant with 2, while the left arrow above uses
            // the plain push-switch test.
            defaultTestMode.AddFunction(
                new TestPushSwitchFunctionWithExtraLeds("MasterTile.UserKeys.TestPushSwitchFunction.ArrowRight",
                                           AssignerRegularity.arOncePerFrame, 0, 0, 2));
            // Starts at 1 to match the user-key encoder numbering; the lookups only map 1 to 5.
            for (int nEncoderNum = 1; nEncoderNum <= UserKeyEncoderCount; nEncoderNum++)
            {
                // Each user-key encoder test passes its number as the index and 1 as the extra-LED
                // value.
                defaultTestMode.AddFunction(
                    new TestEncoderAndFlagFunctionWithExtraLeds("MasterTile.UserKeys.TestEncoderFunction.Encoder",
                                               AssignerRegularity.arOncePerFrame, 0, nEncoderNum, 1));
            }

            // Monitor Switches
            defaultTestMode.AddFunction(
                new TestPushSwitchFunction("MasterTile.Monitor.TestPushSwitchFunction.Rev",
                                           AssignerRegularity.arOncePerFrame, 0, 0));
            // Monitor switch tests follow the same ten-switch order used in CreateControls, all at
            // index 0.
            defaultTestMode.AddFunction(
                new TestPushSwitchFunction("MasterTile.Monitor.TestPushSwitchFunction.Phase",
                                           AssignerRegularity.arOncePerFrame, 0, 0));
            defaultTestMode.AddFunction(
                new TestPushSwitchFunction("MasterTile.Monitor.TestPushSwitchFunction.Pfl",
                                           AssignerRegularity.arOncePerFrame, 0, 0));
            defaultTestMode.AddFunction(
                new TestPushSwitchFunction("MasterTile.Monitor.TestPushSwitchFunction.Ex1",
                                           AssignerRegularity.arOncePerFrame, 0, 0));
            defaultTestMode.AddFunction(
                new TestPushSwitchFunction("MasterTile.Monitor.TestPushSwitchFunction.St",
                                           AssignerRegularity.arOncePerFrame, 0, 0));
            defaultTestMode.AddFunction(
                new TestPushSwitchFunction("MasterTile.Monitor.TestPushSwitchFunction.M",
                                           AssignerRegularity.arOncePerFrame, 0, 0));
            defaultTestMode.AddFunction(
                new TestPushSwitchFunction("MasterTile.Monitor.TestPushSwitchFunction.Alt",
                                           AssignerRegularity.arOncePerFrame, 0, 0));
            defaultTestMode.AddFunction(
                new TestPushSwitchFunction("MasterTile.Monitor.TestPushSwitchFunction.Ex2",
                                           AssignerRegularity.arOncePerFrame, 0, 0));
            defaultTestMode.AddFunction(
                new TestPushSwitchFunction("MasterTile.Monitor.TestPushSwitchFunction.Dim",
                                           AssignerRegularity.arOncePerFrame, 0, 0));
            defaultTestMode.AddFunction(
                new TestPushSwitchFunction("MasterTile.Monitor.TestPushSwitchFunction.Cut",
                                           AssignerRegularity.arOncePerFrame, 0, 0));

            // Monitor encoders
            defaultTestMode.AddFunction(
                new TestEncoderAndFlagFunctionWithExtraLeds("MasterTile.Monitor.TestEncoderFunction.Misc.Encoder",
                                           AssignerRegularity.arOncePerFrame, 0, 0, 1));
            // Misc and main encoder tests differ only by name, since both use index 0.
            defaultTestMode.AddFunction(
                new TestEncoderAndFlagFunctionWithExtraLeds("MasterTile.Monitor.TestEncoderFunction.Main.Encoder",
                                           AssignerRegularity.arOncePerFrame, 0, 0, 1));


            // Automation switches
            defaultTestMode.AddFunction(
                new TestPushSwitchFunction("MasterTile.Automation.TestPushSwitchFunction.Group",
                                           AssignerRegularity.arOncePerFrame, 0, 0));
            // Automation tests mirror the switch list, all at index 0.
            defaultTestMode.AddFunction(
                new TestPushSwitchFunction("MasterTile.Automation.TestPushSwitchFunction.Abs",
                                           AssignerRegularity.arOncePerFrame, 0, 0));
            defaultTestMode.AddFunction(
                new TestPushSwitchFunction("MasterTile.Automation.TestPushSwitchFunction.Rel",
                                           AssignerRegularity.arOncePerFrame, 0, 0));
            defaultTestMode.AddFunction(
                new TestPushSwitchFunction("MasterTile.Automation.TestPushSwitchFunction.Preview",
                                           AssignerRegularity.arOncePerFrame, 0, 0));
            defaultTestMode.AddFunction(
                new TestPushSwitchFunction("MasterTile.Automation.TestPushSwitchFunction.New",
                                           AssignerRegularity.arOncePerFrame, 0, 0));
            defaultTestMode.AddFunction(
                new TestPushSwitchFunction("MasterTile.Automation.TestPushSwitchFunction.Auto",
                                           AssignerRegularity.arOncePerFrame, 0, 0));
            defaultTestMode.AddFunction(
                new TestPushSwitchFunction("MasterTile.Automation.TestPushSwitchFunction.Home",
                                           AssignerRegularity.arOncePerFrame, 0, 0));
            defaultTestMode.AddFunction(
                new TestPushSwitchFunction("MasterTile.Automation.TestPushSwitchFunction.Store",
                                           AssignerRegularity.arOncePerFrame, 0, 0));
            defaultTestMode.AddFunction(
                new TestPushSwitchFunction("MasterTile.Automation.TestPushSwitchFunction.Undo",
                                           AssignerRegularity.arOncePerFrame, 0, 0));
            defaultTestMode.AddFunction(
                new TestPushSwitchFunction("MasterTile.Automation.TestPushSwitchFunction.Up",
                                           AssignerRegularity.arOncePerFrame, 0, 0));
            defaultTestMode.AddFunction(
                new TestPushSwitchFunction("MasterTile.Automation.TestPushSwitchFunction.Down",
                                           AssignerRegularity.arOncePerFrame, 0, 0));
            // Go is the only automation test that uses the extra-LED variant, with 2.
            defaultTestMode.AddFunction(new TestPushSwitchFunctionWithExtraLeds("MasterTile.Automation.TestPushSwitchFunction.Go",
                                           AssignerRegularity.arOncePerFrame, 0, 0, 2));

            // Add Groups switches
            for (int nButton = 1; nButton <= GroupSwitchCount; nButton++)
            {
                // One test per group button, numbered 1 to 10 like the controls.
                defaultTestMode.AddFunction(
                    new TestPushSwitchFunction("MasterTile.Groups.TestPushSwitchFunction.Group",
                                               AssignerRegularity.arOncePerFrame, 0, nButton));
            }

            // Test Focus and Master groups
            for (int iSide = 0; iSide < FaderSectionCount; iSide++)
            {
                // Same Focus or Master prefix rule as in CreateControls; the side is carried only
                // by the name.
                string sSideDisplayName = iSide == 0
                                              ? "MasterTile.Focus"
                                              : "MasterTile.Master";
                defaultTestMode.AddFunction(new TestPushSwitchFunction(sSideDisplayName + ".TestPushSwitchFunction.Afl",
                                           AssignerRegularity.arOncePerFrame, 0, 0));
                // Q uses the extra-LED variant with 1, and the other section switch tests are
                // plain.
                defaultTestMode.AddFunction(new TestPushSwitchFunctionWithExtraLeds(sSideDisplayName + ".TestPushSwitchFunction.Q",
                                           AssignerRegularity.arOncePerFrame, 0, 0, 1));
                defaultTestMode.AddFunction(new TestPushSwitchFunction(sSideDisplayName + ".TestPushSwitchFunction.Lock",
                                           AssignerRegularity.arOncePerFrame, 0, 0));
                defaultTestMode.AddFunction(new TestPushSwitchFunction(sSideDisplayName + ".TestPushSwitchFunction.Call",
                                           AssignerRegularity.arOncePerFrame, 0, 0));
                defaultTestMode.AddFunction(new TestPushSwitchFunction(sSideDisplayName + ".TestPushSwitchFunction.Mute",
                                           AssignerRegularity.arOncePerFrame, 0, 0));
                // The fader and meter test is told which segment set to use through
                // m_testModeMeterCollection.
                defaultTestMode.AddFunction(new TestFaderAndMetersFunction(sSideDisplayName + ".TestFaderFunction",
                                           AssignerRegularity.arOncePerFrame, 0, 0, m_testModeMeterCollection, true));
                // The backstop test entry is added for both sections.
                defaultTestMode.AddFunction(new TestPushSwitchFunction(sSideDisplayName + ".TestPushSwitchFunction.BackstopPfl",
                                           AssignerRegularity.arOncePerFrame, 0, 0));
                // Section PFL switch test, the last entry for each side.
                defaultTestMode.AddFunction(new TestPushSwitchFunction(sSideDisplayName + ".TestPushSwitchFunction.Pfl",
                                           AssignerRegularity.arOncePerFrame, 0, 0));
            }
        }

        #endregion

        #region Index Methods

        /// <summary>
        /// section 0 selects Focus. Every other value selects Master, because each mapping only
        /// tests section == 0. Example: section 5 resolves like section 1.
        /// </summary>
        private TileInput GetSwitch(SectionElement element, int section)
        {
            int index = GetSwitchIndex(element, section);
            return m_pushSwitches[index];
        }

        /// <summary>
        /// segment is required for AutoMixMeter and SignalMeter, where GetLedIndex reads
        /// segment.Value. Leaving it null for those elements throws InvalidOperationException. For
        /// every other element it is ignored.
        /// </summary>
        private RgbLed GetLed(SectionElement element, int section,
                              int? segment = null)
        {
            int index = GetLedIndex(element, section, segment);
            return m_rgbLeds[index];
        }

        /// <summary>
        /// Only SectionElement.Display maps to a display slot. Other elements reach the assert in
        /// GetOledIndex.
        /// </summary>
        private ProgressTileDisplay GetDisplay(SectionElement element,
                                                       int section)
        {
            int index = GetOledIndex(element, section);
            return m_controls[index];
        }

        /// <summary>
        ///     Obtains the correct switch index for the supplied section element and section.
        /// </summary>
        private static int GetSwitchIndex(SectionElement element, int section)
        {
            // Focus uses switches 50 to 54 and Master uses 18 to 22, in the order Afl, Q, Lock,
            // Call, Mute. Example: Master Call gives 21.
            if (element == SectionElement.Afl)
            {
                return section == 0 ? 50 : 18;
            }

            if (element == SectionElement.Q)
            {
                return section == 0 ? 51 : 19;
            }

            if (element == SectionElement.Lock)
            {
                return section == 0 ? 52 : 20;
            }

            if (element == SectionElement.Call)
            {
                return section == 0 ? 53 : 21;
            }

            if (element == SectionElement.Mute)
            {
                return section == 0 ? 54 : 22;
            }

            if (element == SectionElement.Pfl)
            {
                // These are the last two slots of the 146-switch pool.
                return section == 0 ? 144 : 145;
            }

            // Elements with no switch, such as the LED and meter elements, land here. If execution
            // continues past the assert, 0 is returned, and switch 0 is also user key 3's encoder
            // push.
            PriroraAssert.Assert(false, "GetSwitchIndex - unhandled strip element.");

            return 0;
        }

        /// <summary>
        ///     Obtains the correct led index for the supplied section element and section.
        /// </summary>
        private static int GetLedIndex(SectionElement element, int section,
                                       int? segment = null)
        {
            // Focus LEDs run 109 down to 105 and Master LEDs 77 down to 73, for Afl through Mute.
            // This is the reverse of the ascending switch order.
            if (element == SectionElement.Afl)
            {
                return section == 0 ? 109 : 77;
            }

            if (element == SectionElement.Q)
            {
                return section == 0 ? 108 : 76;
            }

            if (element == SectionElement.Lock)
            {
                return section == 0 ? 107 : 75;
            }

            if (element == SectionElement.Call)
            {
                return section == 0 ? 106 : 74;
            }

            if (element == SectionElement.Mute)
            {
                return section == 0 ? 105 : 73;
            }

            if (element == SectionElement.Pfl)
            {
                // These are the last two slots of the 282-LED pool.
                return section == 0 ? 280 : 281;
            }

            if (element == SectionElement.FaderLedLower)
            {
                // Lower fader LED: 70 for Focus, 69 for Master.
                return section == 0 ? 70 : 69;
            }

            if (element == SectionElement.FaderLedUpper)
            {
                // Upper fader LED: 248 for Focus, 249 for Master.
                return section == 0 ? 248 : 249;
            }

            if (element == SectionElement.AutoMixMeter)
            {
                // Base plus segment: 192 for Focus, 224 for Master. Example: Master segment 2
                // gives 226. For most meter and dynamics LEDs here, the Master value is the Focus
                // value plus 32.
                return section == 0 ? 192 + segment.Value : 224 + segment.Value;
            }

            if (element == SectionElement.AutoMixGate)
            {
                // The gate LED sits just after the AutoMix base, at 197 or 229.
                return section == 0 ? 197 : 229;
            }

            if (element == SectionElement.SignalMeter)
            {
                // Base plus segment: 198 for Focus, 230 for Master. Example: Focus segment 4 gives
                // 202.
                return section == 0 ? 198 + segment.Value : 230 + segment.Value;
            }

            if (element == SectionElement.Comp1)
            {
                // Comp1 is 212 or 244. Gate1, Comp2 and Gate2 follow at consecutive slots with the
                // same 32 offset.
                return section == 0 ? 212 : 244;
            }

            if (element == SectionElement.Gate1)
            {
                return section == 0 ? 213 : 245;
            }

            if (element == SectionElement.Comp2)
            {
                return section == 0 ? 214 : 246;
            }

            if (element == SectionElement.Gate2)
            {
                return section == 0 ? 215 : 247;
            }

            if (element == SectionElement.Remote)
            {
                // Remote breaks the 32 offset: the two sections use adjacent slots 216 and 217.
                return section == 0 ? 216 : 217;
            }

            // Elements with no LED, such as Display, land here. If execution continues past the
            // assert, index 0 is returned.
            PriroraAssert.Assert(false, "GetLedIndex - unhandled strip element.");

            return 0;
        }

        /// <summary>
        ///     Obtains the correct display index for the supplied section.
        /// </summary>
        private static int GetOledIndex(SectionElement element, int section)
        {
            // Focus uses display slot 6 and Master uses slot 11.
            if (element == SectionElement.Display)
            {
                return section == 0 ? 6 : 11;
            }

            PriroraAssert.Assert(false, "GetOLedIndex - unhandled strip element.");

            return 0;
        }

        /// <summary>
        /// index is the studio strip number, 0 to 3.
        /// </summary>
        private TileInput GetSwitch(StudioElement element, int index)
        {
            int switchIndex = GetSwitchIndex(element, index);
            return m_pushSwitches[switchIndex];
        }

        private RgbLed GetLed(StudioElement element, int index)
        {
            int ledIndex = GetLedIndex(element, index);
            return m_rgbLeds[ledIndex];
        }

        private TileInput GetEncoderTouch(StudioElement element, int index)
        {
            int encoderIndex = GetEncoderIndex(element, index);
            return m_encoderTouches[encoderIndex];
        }

        private TileInput GetEncoderDelta(StudioElement element, int index)
        {
            int encoderIndex = GetEncoderIndex(element, index);
            return m_encoderDeltas[encoderIndex];
        }

        private ProgressTileDisplay GetDisplay(StudioElement element,
                                                       int index)
        {
            int oledIndex = GetOledIndex(element, index);
            return m_controls[oledIndex];
        }

        /// <summary>
        ///     Obtains the correct switch index for the supplied studio element and index.
        /// </summary>
        private static int GetSwitchIndex(StudioElement element, int index)
        {
            // Cut uses 64 to 67, Talk 68 to 71 and the encoder push 8 to 11. Display has no switch
            // and reaches the assert.
            switch (element)
            {
                case StudioElement.Cut:
                    return 64 + index;
                case StudioElement.Talk:
                    return 68 + index;
                case StudioElement.Encoder:
                    return 8 + index;
            }

            PriroraAssert.Assert(false, "GetSwitchIndex - unhandled studio element.");
            return 0;
        }

        /// <summary>
        ///     Obtains the correct led index for the supplied studio element and index.
        /// </summary>
        private static int GetLedIndex(StudioElement element, int index)
        {
            // Studio LEDs count down as the index rises: Cut 127 to 124, Talk 123 to 120, encoder
            // 63 to 60. Example: strip 1 Talk is LED 122.
            switch (element)
            {
                case StudioElement.Cut:
                    return 127 - index;
                case StudioElement.Talk:
                    return 123 - index;
                case StudioElement.Encoder:
                    return 63 - index;
            }

            PriroraAssert.Assert(false, "GetLedIndex - unhandled studio element.");

            return 0;
        }

        /// <summary>
        /// Studio encoders occupy slots 0 to 3, so the index is returned unchanged. Any other
        /// element throws, where the switch, LED and display lookups assert instead.
        /// </summary>
        private static int GetEncoderIndex(StudioElement element, int index)
        {
            if (element == StudioElement.Encoder)
            {
                return index;
            }

            throw new ArgumentOutOfRangeException("element");
        }

        /// <summary>
        ///     Obtains the correct display index for the supplied studio element and index.
        /// </summary>
        private static int GetOledIndex(StudioElement element, int index)
        {
            // The display order is reversed relative to the strips: strip 0 uses slot 3 and strip
            // 3 uses slot 0. Only 0 to 3 give a studio display slot.
            if (element == StudioElement.Display)
            {
                return 3 - index;
            }

            PriroraAssert.Assert(false, "GetOLedIndex - unhandled studio key element.");
            return 0;
        }

        /// <summary>
        /// index defaults to 1, matching the 1-based user-key numbering; the arrow elements ignore
        /// it.
        /// </summary>
        private TileInput GetSwitch(UserKeyElement element, int index = 1)
        {
            int switchIndex = GetSwitchIndex(element, index);
            return m_pushSwitches[switchIndex];
        }

        private RgbLed GetLed(UserKeyElement element, int index = 1)
        {
            int ledIndex = GetLedIndex(element, index);
            return m_rgbLeds[ledIndex];
        }

        private TileInput GetEncoderTouch(UserKeyElement element, int index = 1)
        {
            int encoderIndex = GetEncoderIndex(element, index);
            return m_encoderTouches[encoderIndex];
        }

        private TileInput GetEncoderDelta(UserKeyElement element, int index = 1)
        {
            int encoderIndex = GetEncoderIndex(element, index);
            return m_encoderDeltas[encoderIndex];
        }

        private ProgressTileDisplay GetDisplay(UserKeyElement element, int index = 1)
        {
            int oledIndex = GetOledIndex(element, index);
            return m_controls[oledIndex];
        }

        /// <summary>
        ///     Obtains the correct switch index for the supplied user key element and index.
        /// </summary>
        private static int GetSwitchIndex(UserKeyElement element, int index)
        {
            // The arrows use fixed slots 16 and 17. Encoder pushes 1 and 2 use 14 and 15, and 3, 4
            // and 5 wrap to 0, 1 and 2.
            switch (element)
            {
                case UserKeyElement.ArrowLeft:
                    return 16;
                case UserKeyElement.ArrowRight:
                    return 17;
                case UserKeyElement.Encoder:
                    switch (index)
                    {
                        case 1:
                            return 14;
                        case 2:
                            return 15;
                        case 3:
                            // Key 3 gives switch 0, the same slot the failing asserts fall back
                            // to.
                            return 0;
                        case 4:
                            return 1;
                        case 5:
                            return 2;
                        // Any key number outside 1 to 5 asserts and falls through to return 0.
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
        ///     Obtains the correct led index for the supplied user key element and index.
        /// </summary>
        private static int GetLedIndex(UserKeyElement element, int index)
        {
            // BarLed is 71 and the arrows are 79 (left) and 78 (right). Encoder LEDs are 58 −
            // index: key 1 gives 57 and key 5 gives 53, just below the monitor encoders' 58 and
            // 59.
            switch (element)
            {
                case UserKeyElement.BarLed:
                    return 71;
                case UserKeyElement.ArrowLeft:
                    return 79;
                case UserKeyElement.ArrowRight:
                    return 78;
                case UserKeyElement.Encoder:
                    return 58 - index;
                default:
                    PriroraAssert.Assert(false, "GetLedIndex - unhandled user key element.");
                    break;
            }

            return 0;
        }

        /// <summary>
        ///     Obtains the correct display index for the supplied user key element and index.
        /// </summary>
        private static int GetOledIndex(UserKeyElement element, int index)
        {
            // LayerDisplay is slot 7. Keys 1 to 3 count down through 10, 9, 8, and keys 4 and 5
            // use 15 and 14.
            switch (element)
            {
                case UserKeyElement.LayerDisplay:
                    return 7;
                case UserKeyElement.KeyDisplay:
                    switch (index)
                    {
                        case 1:
                            return 10;
                        case 2:
                            return 9;
                        case 3:
                            return 8;
                        case 4:
                            return 15;
                        case 5:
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
        /// User-key encoder slots follow the six studio and monitor encoders: key 1 gives 6 and key
        /// 5 gives 10. An index of 0 would give slot 5, the monitor main encoder. Any other element
        /// throws.
        /// </summary>
        private int GetEncoderIndex(UserKeyElement element, int index)
        {
            if (element == UserKeyElement.Encoder)
            {
                return 5 + index;
            }

            throw new ArgumentOutOfRangeException("element");
        }

        /// <summary>
        /// Monitor elements each name a single part, so these wrappers take no index.
        /// </summary>
        private TileInput GetSwitch(MonitorElement element)
        {
            int index = GetSwitchIndex(element);
            return m_pushSwitches[index];
        }

        private RgbLed GetLed(MonitorElement element)
        {
            int index = GetLedIndex(element);
            return m_rgbLeds[index];
        }

        private TileInput GetEncoderTouch(MonitorElement element)
        {
            int index = GetEncoderIndex(element);
            return m_encoderTouches[index];
        }

        private TileInput GetEncoderDelta(MonitorElement element)
        {
            int index = GetEncoderIndex(element);
            return m_encoderDeltas[index];
        }

        private ProgressTileDisplay GetDisplay(MonitorElement element)
        {
            int index = GetOledIndex(element);
            return m_controls[index];
        }

        /// <summary>
        ///     Obtains the correct switch index for the supplied monitor element.
        /// </summary>
        private static int GetSwitchIndex(MonitorElement element)
        {
            // Rev to Ex2 map to 56 to 63 in enum order, Dim and Cut to 48 and 49, and the encoder
            // pushes to 12 and 13. The display elements have no switch and reach the assert.
            switch (element)
            {
                case MonitorElement.Rev:
                    return 56;
                case MonitorElement.Phase:
                    return 57;
                case MonitorElement.Pfl:
                    return 58;
                case MonitorElement.Ex1:
                    return 59;
                case MonitorElement.St:
                    return 60;
                case MonitorElement.M:
                    return 61;
                case MonitorElement.Alt:
                    return 62;
                case MonitorElement.Ex2:
                    return 63;
                case MonitorElement.Dim:
                    return 48;
                case MonitorElement.Cut:
                    return 49;
                case MonitorElement.MiscEncoder:
                    return 12;
                case MonitorElement.MainEncoder:
                    return 13;
            }

            PriroraAssert.Assert(false, "GetSwitchIndex - unhandled monitor element.");

            return 0;
        }

        /// <summary>
        ///     Obtains the correct led index for the supplied monitor element.
        /// </summary>
        private static int GetLedIndex(MonitorElement element)
        {
            // Rev to Cut count down from 119 to 110 in enum order, and the misc and main encoders
            // use 59 and 58.
            switch (element)
            {
                case MonitorElement.Rev:
                    return 119;
                case MonitorElement.Phase:
                    return 118;
                case MonitorElement.Pfl:
                    return 117;
                case MonitorElement.Ex1:
                    return 116;
                case MonitorElement.St:
                    return 115;
                case MonitorElement.M:
                    return 114;
                case MonitorElement.Alt:
                    return 113;
                case MonitorElement.Ex2:
                    return 112;
                case MonitorElement.Dim:
                    return 111;
                case MonitorElement.Cut:
                    return 110;
                case MonitorElement.MiscEncoder:
                    return 59;
                case MonitorElement.MainEncoder:
                    return 58;
            }

            PriroraAssert.Assert(false, "GetLedIndex - unhandled monitor element.");
            return 0;
        }

        /// <summary>
        ///     Obtains the correct encoder index for the supplied monitor element.
        /// </summary>
        private static int GetEncoderIndex(MonitorElement element)
        {
            // Only the two encoders have encoder slots, 4 and 5. Every other element throws.
            switch (element)
            {
                case MonitorElement.MiscEncoder:
                    return 4;
                case MonitorElement.MainEncoder:
                    return 5;
            }

            throw new ArgumentOutOfRangeException("element");
        }

        /// <summary>
        ///     Obtains the correct display index for the supplied monitor element.
        /// </summary>
        private static int GetOledIndex(MonitorElement element)
        {
            // Misc uses display slot 5 and main uses slot 4.
            switch (element)
            {
                case MonitorElement.MiscDisplay:
                    return 5;
                case MonitorElement.MainDisplay:
                    return 4;
            }

            PriroraAssert.Assert(false, "GetOLedIndex - unhandled monitor element.");

            return 0;
        }

        /// <summary>
        ///     Obtains the switch for the supplied automation element and index.
        /// </summary>
        private TileInput GetSwitch(AutomationElement element, int index = 1)
        {
            // index only matters for GroupSwitch; the other elements ignore it.
            int switchIndex = GetSwitchIndex(element, index);
            return m_pushSwitches[switchIndex];
        }

        /// <summary>
        ///     Obtains the led for the supplied automation element and index.
        /// </summary>
        private RgbLed GetLed(AutomationElement element, int index = 1)
        {
            // index only matters for GroupSwitch; the other elements, BarLed included, ignore it.
            int ledIndex = GetLedIndex(element, index);
            return m_rgbLeds[ledIndex];
        }

        /// <summary>
        /// Only the automation display has a display slot, 13.
        /// </summary>
        private ProgressTileDisplay GetDisplay(AutomationElement element)
        {
            int index = GetOledIndex(element);
            return m_controls[index];
        }

        /// <summary>
        ///     Obtains the correct switch index for the supplied automation element and index.
        /// </summary>
        private static int GetSwitchIndex(AutomationElement element, int index)
        {
            // The automation switches are spread over 29 and 32 to 47. Example: Store is 34 while
            // its neighbour Home is 44, so the values must come from this table.
            switch (element)
            {
                case AutomationElement.Group:
                    return 40;
                case AutomationElement.Abs:
                    return 41;
                case AutomationElement.Rel:
                    return 32;
                case AutomationElement.Preview:
                    return 43;
                case AutomationElement.New:
                    return 42;
                case AutomationElement.Auto:
                    return 33;
                case AutomationElement.Home:
                    return 44;
                case AutomationElement.Store:
                    return 34;
                case AutomationElement.Undo:
                    return 45;
                case AutomationElement.Up:
                    return 46;
                case AutomationElement.Down:
                    return 47;
                case AutomationElement.Go:
                    return 29;
                case AutomationElement.GroupSwitch:
                    switch (index)
                    {
                        case 1:
                            return 35;
                        case 2:
                            return 36;
                        case 3:
                            return 37;
                        case 4:
                            return 38;
                        case 5:
                            return 39;
                        case 6:
                            // Group buttons 6 to 10 leave the 35 to 39 run and use 24 to 28.
                            return 24;
                        case 7:
                            return 25;
                        case 8:
                            return 26;
                        case 9:
                            return 27;
                        case 10:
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
        ///     Obtains the correct led index for the supplied automation element and index.
        /// </summary>
        private static int GetLedIndex(AutomationElement element, int index = 1)
        {
            // The LEDs use 82 to 103 plus the bar LED at 68. Group buttons count down from 92 for
            // button 1 to 83 for button 10.
            switch (element)
            {
                case AutomationElement.Group:
                    return 103;
                case AutomationElement.Abs:
                    return 102;
                case AutomationElement.Rel:
                    return 95;
                case AutomationElement.Preview:
                    return 100;
                case AutomationElement.New:
                    return 101;
                case AutomationElement.Auto:
                    return 94;
                case AutomationElement.Home:
                    return 99;
                case AutomationElement.Store:
                    return 93;
                case AutomationElement.Undo:
                    return 98;
                case AutomationElement.Up:
                    return 97;
                case AutomationElement.Down:
                    return 96;
                case AutomationElement.Go:
                    return 82;
                case AutomationElement.BarLed:
                    return 68;
                case AutomationElement.GroupSwitch:
                    switch (index)
                    {
                        case 1:
                            return 92;
                        case 2:
                            return 91;
                        case 3:
                            return 90;
                        case 4:
                            return 89;
                        case 5:
                            return 88;
                        case 6:
                            return 87;
                        case 7:
                            return 86;
                        case 8:
                            return 85;
                        case 9:
                            return 84;
                        case 10:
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
        ///     Obtains the correct display index for the supplied automation element.
        /// </summary>
        private static int GetOledIndex(AutomationElement element)
        {
            // Display is the only automation element with a display slot. Every other element
            // asserts and falls through to slot 0.
            switch (element)
            {
                case AutomationElement.Display:
                    return 13;
                default:
                    PriroraAssert.Assert(false, "GetOLedIndex - unhandled automation element.");
                    break;
            }

            return 0;
        }

        #endregion

        #region Private Enums

        /// <summary>
        ///     Focus and Master section element type.
        /// </summary>
        private enum SectionElement
        {
            /// <summary>
            /// These values only select cases in the lookups; no lookup uses them as offsets or
            /// indices.
            /// </summary>
            Afl = 0,
            Q = 1,
            Lock = 2,
            Call = 3,
            Mute = 4,
            Pfl = 5,
            FaderLedLower = 6,
            FaderLedUpper = 7,
            AutoMixMeter = 8,
            AutoMixGate = 9,
            SignalMeter = 10,
            Comp1 = 11,
            Gate1 = 12,
            Comp2 = 13,
            Gate2 = 14,
            Remote = 15,
            Display = 16
        }

        /// <summary>
        ///     Monitor element type.
        /// </summary>
        private enum MonitorElement
        {
            /// <summary>
            /// Enum values only select cases; the switch slots for Rev to Ex2 happen to follow this
            /// order.
            /// </summary>
            Rev = 0,
            Phase = 1,
            Pfl = 2,
            Ex1 = 3,
            St = 4,
            M = 5,
            Alt = 6,
            Ex2 = 7,
            Dim = 8,
            Cut = 9,
            MiscEncoder = 10,
            MainEncoder = 11,
            MiscDisplay = 12,
            MainDisplay = 13
        }

        /// <summary>
        ///     Automation element type.
        /// </summary>
        private enum AutomationElement
        {
            /// <summary>
            /// Only GroupSwitch takes a meaningful index in the automation lookups.
            /// </summary>
            Group = 0,
            Abs = 1,
            Rel = 2,
            Preview = 3,
            New = 4,
            Auto = 5,
            Home = 6,
            Store = 7,
            Undo = 8,
            Up = 9,
            Down = 10,
            Go = 11,
            BarLed = 12,
            Display = 13,
            GroupSwitch = 14
        }

        /// <summary>
        ///     Studio element type.
        /// </summary>
        private enum StudioElement
        {
            /// <summary>
            /// Each studio element is repeated per strip through the 0 to 3 index.
            /// </summary>
            Cut = 0,
            Talk = 1,
            Encoder = 2,
            Display = 3
        }

        /// <summary>
        ///     User key element type.
        /// </summary>
        private enum UserKeyElement
        {
            /// <summary>
            /// Encoder and KeyDisplay take the 1 to 5 key number; the others are single parts.
            /// </summary>
            BarLed = 0,
            ArrowLeft = 1,
            ArrowRight = 2,
            Encoder = 3,
            LayerDisplay = 4,
            KeyDisplay = 5
        }

        #endregion

        #region ICanConfigureOledDisplays Members

        /// <summary>
        /// Switch slot 8 is also the push switch of studio encoder 0 (8 + 0).
        /// </summary>
        int ICanConfigureOledDisplays.ConfigureNextDisplaySwitch
        {
            get { return 8; }
        }

        /// <summary>
        /// Switch slot 9 is also the push switch of studio encoder 1 (8 + 1).
        /// </summary>
        int ICanConfigureOledDisplays.ResetAllDisplaysSwitch
        {
            get { return 9; }
        }

        bool ICanConfigureOledDisplays.IsValidOledIndex(int oledIndex)
        {
            // Slot 12 is the only slot from 0 to 15 that no GetOledIndex mapping returns.
            return oledIndex != 12;
        }

        #endregion
    }
}
