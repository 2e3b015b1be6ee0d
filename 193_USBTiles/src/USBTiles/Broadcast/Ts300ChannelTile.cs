/*
 * Builds a sixteen-strip channel tile and wires its hardware to assigner controls and to test-mode
 * functions. The constructor first adds the hardware inputs, LEDs and encoders to the base class,
 * then binds them. Each strip gets switches, an encoder, a fader and display labels, and each bay
 * gets menu, bank and display controls. A matching set of test-mode functions is registered under
 * the same strip and bay regulars. The private index helpers translate logical strip and bay
 * elements into positions in the base class's flat m_pushSwitches and m_rgbLeds arrays. Strip
 * regulars and the StripOffset reported in FillTileValueEventArgs both come from (bayRegular -
 * Min(S16)) * 16 + 1.
 */
using System.Collections.Generic;

using PRIRORA.DeviceManagement;
using PRIRORA.DeviceManagement.AssignerControls;
using PRIRORA.DeviceManagement.IO;
using PRIRORA.DeviceManagement.IO.Leds;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.RalneRen.Hibernation;
using PRIRORA.UtilsLib;
using PRIRORA.USBTiles;
using PRIRORA.USBTiles.AssignerControls;
using PRIRORA.USBTiles.Broadcast;

namespace USBTiles.Broadcast
{
    /// <summary>
    /// Sixteen Channel Tile Firmware. 
    /// </summary>
    internal class Ts300ChannelTile : BroadcastTile, ICanConfigureOledDisplays, IHibernates
    {
        /// <summary>
        /// Used only by FillTileValueEventArgs, to report a tile ID that has no bay regular.
        /// </summary>
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("Ts300 ChanTile");

        public const int dataInitializedAndgeneratorID = 40;

        /// <summary>
        /// These enum values are logical names, not hardware positions. GetSwitchIndex and
        /// GetLedIndex map each one per strip. Fader has an LED mapping but no switch mapping, so
        /// GetSwitchIndex asserts if given Fader.
        /// </summary>
        private enum StripElement
        {
            TopLeftFPSwitch = 0,
            EncoderSwitch = 1,
            BottomLeftFPSwitch = 2,
            BottomRightFPSwitch = 3,
            AflSwitch = 4,
            QSwitch = 5,
            SelectSwitch = 6,
            MuteSwitch = 7,
            PflSwitch = 8,
            Fader = 9
        };
        /// <summary>
        /// Elements that exist once per bay, except BankCall, which is indexed by an S16Bank
        /// regular. Menu2Bar has an LED mapping but no switch mapping.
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
            BankCall = 11
        };

        private const int NumStrips = 16; //number of strips
        private const int NumFaders = 16;
        private const int NumLeds = 200;
        /// <summary>
        /// Strip switches take indices 0..127 (eight per strip), bay switches start at 128, and the
        /// PFL switches take 144..159.
        /// </summary>
        private const int NumSwitches = 160;
        /// <summary>
        /// Matches the three bitmap displays read as m_controls[0] (Menu1), m_controls[1] (Menu2)
        /// and m_controls[2] (bank quad display) when the controls are wired.
        /// </summary>
        private const int NumBitmapDisplays = 3;
        /// <summary>
        /// Flag LEDs get a quarter of the global intensity; see SetLedIntensityPercentage.
        /// </summary>
        private const float FlagIntensityScale = 0.25f;

        /// <summary>
        /// these switch press types have their output-value set directly from the global-value
        /// </summary>
        protected static readonly TileOenId[] childCategoryAndgeneratorID = new TileOenId[] { TileOenId.Switch ,
                                                                        TileOenId.LightBarMain
                                                                                                           };
        /// <summary>
        /// these switch press types have their output-value set from the global-value divided by 4
        /// </summary>
        protected static readonly TileOenId[] nextSessionAndgeneratorID = new TileOenId[] { TileOenId.Flag };

        /// <summary>
        /// The hardware Add calls run before ConnectNetworkAndDeleteImage, because that method
        /// reads the switch, LED, encoder and fader collections by index.
        /// </summary>
        public Ts300ChannelTile(int tileId, TileManager tileManager, int bayRegular) :
            base(tileId, TileType.Strip16, tileManager, 1.0, 1.0, 1.0)
        {
            AddBroadcastRgbLed(NumLeds, (byte)0);
            AddFaderModules((byte)3);

            AddSwitches(NumSwitches);

            AddEncoders(NumStrips);

            TestDialogAndDeleteImage(NumFaders);

            ConnectNetworkAndDeleteImage(bayRegular);

            ExtractStreamAndDeleteImage(bayRegular);

            m_isLightweight = true;

        }

        /// <summary>
        /// Switch and LightBarMain LEDs get the intensity unchanged, and Flag LEDs get it scaled by
        /// FlagIntensityScale. Math.Round uses banker's rounding here, so 50 gives 12.5, which
        /// becomes 12, while 30 gives 7.5, which becomes 8. The bitmap displays then get the
        /// unscaled value.
        /// </summary>
        public override void SetLedIntensityPercentage(ushort intensity)
        {
            foreach (TileOenId key in childCategoryAndgeneratorID)
            {
                OemRgbLedMessage(key, intensity);
            }
            foreach (TileOenId key in nextSessionAndgeneratorID)
            {
                OemRgbLedMessage(key, (ushort)System.Math.Round((double)(intensity * FlagIntensityScale) ) );
            }
            base.SetBitmapDisplayGlobalIntensity(intensity);

        }

        /// <summary>
        /// Wires all sixteen strips to per-strip (S1) controls, then adds the bay-wide (S16) menu,
        /// display and bank controls. Every switch and LED is fetched through the index helpers
        /// below.
        /// </summary>
        private void ConnectNetworkAndDeleteImage(int bayRegular)
        {
            // One-based regular of this bay's first strip. For example, a bayRegular two above
            // Min(S16) gives 2 * 16 + 1 = 33, so the strips are 33..48.
            int num = (bayRegular - AssignerRegularityHelper.Min(AssignerRegularity.S16)) * 16 + 1;
            //menu adjustable items
            MenuTileBitmapDisplayControl bitmapDisplayControl = new MenuTileBitmapDisplayControl(
                this, "Ts300ChannelTile.Bay.Menu1.BitmapDisplay", AssignerRegularity.S16, bayRegular, 0, m_controls[0], true);
            // Splits the single Menu1 display into sixteen per-strip views. Each strip's button
            // labels, group label and encoder position draw into its own view.
            var channelStripBitmapDisplayControls = new MultiStripMenuTileBitmapDisplayControlWrapper(16, bitmapDisplayControl);

            for (int loop = 0; loop < 16; loop++)
            {
                // Strip regular shared by every per-strip control created in this iteration.
                int capacity = num + loop;

                var tileSwitch = GetPushSwitch(StripElement.TopLeftFPSwitch, loop);
                var tileLed = GetLed(StripElement.TopLeftFPSwitch, loop);
                var channelStripBitmapDisplayControl = channelStripBitmapDisplayControls.GetStripWrapperControl(loop);
                
                AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "Ts300ChannelTile.Strip.TopLeftFPSwitch", AssignerRegularity.S1, capacity, 0, tileSwitch, tileLed));
                // The label shares the strip's display view with the other labels; only the
                // Location differs.
                AddControl(new FPButtonLabelAssignerControl("Ts300ChannelTile.Strip.TopLeftFPSwitch.Label", AssignerRegularity.S1, capacity, 0, channelStripBitmapDisplayControl, FPButtonLabelAssignerControl.Location.TopLeft));
                
                var encoderSwitch = GetPushSwitch(StripElement.EncoderSwitch, loop);
                // No LED is passed for the encoder switch. The encoder's LED goes to
                // EncoderPositionAssignerControl instead.
                var encoderSwitchHandler = new PressModesAssignerControlCreator(this, "Ts300ChannelTile.Strip.Encoder.Switch", AssignerRegularity.S1, capacity, 0, encoderSwitch);
                AddPressModesAssignerControlCreator(encoderSwitchHandler);

                var encoderPosition = new EncoderPositionAssignerControl("Ts300ChannelTile.Strip.Encoder.Position", AssignerRegularity.S1, capacity, 0, m_encoderDeltas[loop], GetLed(StripElement.EncoderSwitch, loop), new List<IMenuTileBitmapDisplayControl> { channelStripBitmapDisplayControl });
                AddControl(encoderPosition);
                
                // Must come after encoderPosition is created, because the extra parallel handler
                // wraps it. The encoder switch therefore drives a FineAdjustSwitchHandler on the
                // position control as well as its own press modes.
                encoderSwitchHandler.SetExtraParallelInputHandler(new FineAdjustSwitchHandler(encoderPosition));
                
                // The touch control is linked to the same encoderPosition instance as the
                // fine-adjust handler.
                AddControl(new EncoderTouchAssignerControl("Ts300ChannelTile.Strip.Encoder.Touch", AssignerRegularity.S1, capacity, 0, m_encoderTouches[loop], encoderPosition));

                AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "Ts300ChannelTile.Strip.BottomLeftFPSwitch", AssignerRegularity.S1, capacity, 0, 
                    GetPushSwitch(StripElement.BottomLeftFPSwitch, loop), GetLed(StripElement.BottomLeftFPSwitch, loop)));
                AddControl(new FPButtonLabelAssignerControl("Ts300ChannelTile.Strip.BottomLeftFPSwitch.Label", AssignerRegularity.S1, capacity, 0, channelStripBitmapDisplayControl, FPButtonLabelAssignerControl.Location.BottomLeft));

                AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "Ts300ChannelTile.Strip.BottomRightFPSwitch", AssignerRegularity.S1, capacity, 0, 
                    GetPushSwitch(StripElement.BottomRightFPSwitch, loop), GetLed(StripElement.BottomRightFPSwitch, loop)));
                AddControl(new FPButtonLabelAssignerControl("Ts300ChannelTile.Strip.BottomRightFPSwitch.Label", AssignerRegularity.S1, capacity, 0, channelStripBitmapDisplayControl, FPButtonLabelAssignerControl.Location.BottomRight));

                AddControl(new FPGroupLabelAssignerControl("Ts300ChannelTile.Strip.FPLabel", AssignerRegularity.S1, capacity, 0, channelStripBitmapDisplayControl));

                AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "Ts300ChannelTile.Strip.AflSwitch", AssignerRegularity.S1, capacity, 0,
                    GetPushSwitch(StripElement.AflSwitch, loop), GetLed(StripElement.AflSwitch, loop)));

                // The Q switch is the only strip switch created with Modes.Hold; the other strip
                // switches use the creator's default mode.
                AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "Ts300ChannelTile.Strip.QSwitch", AssignerRegularity.S1, capacity, 0,
                    GetPushSwitch(StripElement.QSwitch, loop), GetLed(StripElement.QSwitch, loop), PressModesAssignerControlCreator.Modes.Hold));

                AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "Ts300ChannelTile.Strip.SelectSwitch", AssignerRegularity.S1, capacity, 0,
                    GetPushSwitch(StripElement.SelectSwitch, loop), GetLed(StripElement.SelectSwitch, loop)));

                AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "Ts300ChannelTile.Strip.MuteSwitch", AssignerRegularity.S1, capacity, 0,
                    GetPushSwitch(StripElement.MuteSwitch, loop), GetLed(StripElement.MuteSwitch, loop)));

                AddControl(new FaderTouchAssignerControl("Ts300ChannelTile.Strip.Fader.Touch", AssignerRegularity.S1, capacity, 0, m_faderTouches[loop]));
                // The fader position control also owns the fader's LED. The remaining two
                // arguments are null.
                AddControl(new FaderPositionAssignerControl("Ts300ChannelTile.Strip.Fader.Position", AssignerRegularity.S1, capacity, 0, m_faderControllers[loop], new List<TileLed> { GetLed(StripElement.Fader, loop) }, null, null));
                // The backstop control is added only when this option is set. The test-mode
                // function for the backstop is registered regardless.
                if (Options.Options.HasBackstopPfl)
                {
                    AddControl(new FaderBackstopAssignerControl("Ts300ChannelTile.Strip.Fader.Backstop", AssignerRegularity.S1, capacity, 0, m_faderBackstops[loop]));
                }

                AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "Ts300ChannelTile.Strip.PflSwitch", AssignerRegularity.S1, capacity, 0,
                    GetPushSwitch(StripElement.PflSwitch, loop), GetLed(StripElement.PflSwitch, loop)));
            }
            // The Menu1 arrows, like the bank-call switches, use Hold mode with
            // TreatMomentaryAsTimed and a Delayed press time. The other bay switches use Hold
            // alone or the default mode.
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "Ts300ChannelTile.Bay.Menu1.ArrowLeft", AssignerRegularity.S16, bayRegular, 0, GetPushSwitch(BayElement.Menu1ArrowLeft), GetLed(BayElement.Menu1ArrowLeft), PressModesAssignerControlCreator.Modes.Hold, LedAssignerOutputHandler.Flags.TreatMomentaryAsTimed, PressModesAssignerControlCreator.DelayTime.Delayed));
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "Ts300ChannelTile.Bay.Menu1.ArrowRight", AssignerRegularity.S16, bayRegular, 0, GetPushSwitch(BayElement.Menu1ArrowRight), GetLed(BayElement.Menu1ArrowRight), PressModesAssignerControlCreator.Modes.Hold, LedAssignerOutputHandler.Flags.TreatMomentaryAsTimed, PressModesAssignerControlCreator.DelayTime.Delayed));
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "Ts300ChannelTile.Bay.Menu1.Enter", AssignerRegularity.S16, bayRegular, 0, GetPushSwitch(BayElement.Menu1Enter), GetLed(BayElement.Menu1Enter)));
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "Ts300ChannelTile.Bay.Menu1.Flip", AssignerRegularity.S16, bayRegular, 0, GetPushSwitch(BayElement.Menu1Flip), GetLed(BayElement.Menu1Flip), PressModesAssignerControlCreator.Modes.Hold));

            // The Menu2 display is bound as one bay-level control and is not split per strip.
            AddControl(new LayerTileBitmapDisplayControl("Ts300ChannelTile.Bay.Menu2.BitmapDisplay", AssignerRegularity.S16, bayRegular, 0, m_controls[1]));

            //Menu2 / bank controls
            AddControl(new LedAssignerControl("Ts300ChannelTile.Bay.Menu2.Bar", AssignerRegularity.S16, bayRegular, 0, GetLed(BayElement.Menu2Bar), LedAssignerOutputHandler.Flags.None));
            // Menu2 arrows, Menu and User all use Hold mode with the default flags.
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "Ts300ChannelTile.Bay.Menu2.ArrowLeft", AssignerRegularity.S16, bayRegular, 0, GetPushSwitch(BayElement.Menu2ArrowLeft), GetLed(BayElement.Menu2ArrowLeft), PressModesAssignerControlCreator.Modes.Hold));
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "Ts300ChannelTile.Bay.Menu2.ArrowRight", AssignerRegularity.S16, bayRegular, 0, GetPushSwitch(BayElement.Menu2ArrowRight), GetLed(BayElement.Menu2ArrowRight), PressModesAssignerControlCreator.Modes.Hold));
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "Ts300ChannelTile.Bay.Menu2.Menu", AssignerRegularity.S16, bayRegular, 0, GetPushSwitch(BayElement.Menu2Menu), GetLed(BayElement.Menu2Menu), PressModesAssignerControlCreator.Modes.Hold));
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "Ts300ChannelTile.Bay.Menu2.User", AssignerRegularity.S16, bayRegular, 0, GetPushSwitch(BayElement.Menu2User), GetLed(BayElement.Menu2User), PressModesAssignerControlCreator.Modes.Hold));

            //bay buttons
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "Ts300ChannelTile.Bay.Swap", AssignerRegularity.S16, bayRegular, 0, GetPushSwitch(BayElement.Swap), GetLed(BayElement.Swap), PressModesAssignerControlCreator.Modes.Hold));
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "Ts300ChannelTile.Bay.Screen", AssignerRegularity.S16, bayRegular, 0, GetPushSwitch(BayElement.Screen), GetLed(BayElement.Screen), PressModesAssignerControlCreator.Modes.Hold));
            
            //Bank bitmap display

            AddControl(new QuadBankBitmapDisplayControl(this, "Ts300ChannelTile.Bay.Bank.QuadBitmapDisplay", AssignerRegularity.S16, bayRegular, 0, m_controls[2]));
            // Creates one bank-call control per S16Bank regular. That regular is passed as the
            // control's sub-index and also selects the switch and LED.
            foreach (int capacity3 in AssignerRegularityHelper.AllRegulars(AssignerRegularity.S16Bank))
            {
                AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "Ts300ChannelTile.Bay.Bank.Call", AssignerRegularity.S16, bayRegular, capacity3, GetPushSwitch(BayElement.BankCall, capacity3), GetLed(BayElement.BankCall, capacity3), PressModesAssignerControlCreator.Modes.Hold, LedAssignerOutputHandler.Flags.TreatMomentaryAsTimed, PressModesAssignerControlCreator.DelayTime.Delayed));
            }
        }

        /// <summary>
        /// Registers test-mode functions on the TestMode singleton, using the same element names
        /// and regulars as the wiring above. The strip numbering is computed with the same formula.
        /// </summary>
        private void ExtractStreamAndDeleteImage(int bayRegular)
        {
            int num = (bayRegular - AssignerRegularityHelper.Min(AssignerRegularity.S16)) * 16 + 1;

            TestMode instance = Singleton<TestMode>.Instance;
            for (int loop = 0; loop < 16; loop++)
            {
                int Context = num + loop;
                instance.AddFunction(new TestPushSwitchFunction("Ts300ChannelTile.Strip.TestPushSwitchFunction.TopLeftFPSwitch", AssignerRegularity.S1, Context, 0));
                instance.AddFunction(new TestEncoderAndFlagFunction("Ts300ChannelTile.Strip.TestEncoderFunction", AssignerRegularity.S1, Context, 0));
                instance.AddFunction(new TestPushSwitchFunction("Ts300ChannelTile.Strip.TestPushSwitchFunction.BottomLeftFPSwitch", AssignerRegularity.S1, Context, 0));
                instance.AddFunction(new TestPushSwitchFunction("Ts300ChannelTile.Strip.TestPushSwitchFunction.BottomRightFPSwitch", AssignerRegularity.S1, Context, 0));
                instance.AddFunction(new TestPushSwitchFunction("Ts300ChannelTile.Strip.TestPushSwitchFunction.AflSwitch", AssignerRegularity.S1, Context, 0));
                instance.AddFunction(new TestPushSwitchFunction("Ts300ChannelTile.Strip.TestPushSwitchFunction.QSwitch", AssignerRegularity.S1, Context, 0));
                instance.AddFunction(new TestPushSwitchFunction("Ts300ChannelTile.Strip.TestSelectSwitchFunction.SelectSwitch", AssignerRegularity.S1, Context, 0));
                instance.AddFunction(new TestPushSwitchFunction("Ts300ChannelTile.Strip.TestPushSwitchFunction.MuteSwitch", AssignerRegularity.S1, Context, 0));
                // loop + num equals Context. The fader test also receives the tile's meter
                // collection.
                instance.AddFunction(new TestFaderAndMetersFunction("Ts300ChannelTile.Strip.TestFaderFunction", AssignerRegularity.S1, loop + num, 0, m_testModeMeterCollection, true));
                // Registered for every strip, whether or not HasBackstopPfl is set.
                instance.AddFunction(new TestPushSwitchFunction("Ts300ChannelTile.Strip.TestPushSwitchFunction.BackstopPflSwitch", AssignerRegularity.S1, Context, 0));
                instance.AddFunction(new TestPushSwitchFunction("Ts300ChannelTile.Strip.TestPushSwitchFunction.PflSwitch", AssignerRegularity.S1, Context, 0));
            }
            // Only Menu1.ArrowLeft, Menu2.ArrowLeft, Menu2.ArrowRight and Bay.Screen use the
            // WithExtraLeds variant, each with an extra argument of 1.
            instance.AddFunction(new TestPushSwitchFunctionWithExtraLeds("Ts300ChannelTile.Bay.TestPushSwitchFunction.Menu1.ArrowLeft", AssignerRegularity.S16, bayRegular, 0, 1));
            instance.AddFunction(new TestPushSwitchFunction("Ts300ChannelTile.Bay.TestPushSwitchFunction.Menu1.ArrowRight", AssignerRegularity.S16, bayRegular, 0));
            instance.AddFunction(new TestPushSwitchFunction("Ts300ChannelTile.Bay.TestPushSwitchFunction.Menu1.Enter", AssignerRegularity.S16, bayRegular, 0));
            instance.AddFunction(new TestPushSwitchFunction("Ts300ChannelTile.Bay.TestPushSwitchFunction.Menu1.Flip", AssignerRegularity.S16, bayRegular, 0));

            instance.AddFunction(new TestPushSwitchFunctionWithExtraLeds("Ts300ChannelTile.Bay.TestPushSwitchFunction.Menu2.ArrowLeft", AssignerRegularity.S16, bayRegular, 0, 1));
            instance.AddFunction(new TestPushSwitchFunctionWithExtraLeds("Ts300ChannelTile.Bay.TestPushSwitchFunction.Menu2.ArrowRight", AssignerRegularity.S16, bayRegular, 0, 1));
            instance.AddFunction(new TestPushSwitchFunction("Ts300ChannelTile.Bay.TestPushSwitchFunction.Menu2.Menu", AssignerRegularity.S16, bayRegular, 0));
            instance.AddFunction(new TestPushSwitchFunction("Ts300ChannelTile.Bay.TestPushSwitchFunction.Menu2.User", AssignerRegularity.S16, bayRegular, 0));

            instance.AddFunction(new TestPushSwitchFunction("Ts300ChannelTile.Bay.TestPushSwitchFunction.Bay.Swap", AssignerRegularity.S16, bayRegular, 0));
            instance.AddFunction(new TestPushSwitchFunctionWithExtraLeds("Ts300ChannelTile.Bay.TestPushSwitchFunction.Bay.Screen", AssignerRegularity.S16, bayRegular, 0, 1));

            // One test function per S16Bank regular, mirroring the bank-call controls.
            foreach (int capacity in AssignerRegularityHelper.AllRegulars(AssignerRegularity.S16Bank))
            {
                instance.AddFunction(new TestPushSwitchFunction("Ts300ChannelTile.Bay.TestPushSwitchFunction.Bank.Call", AssignerRegularity.S16, bayRegular, capacity));
            }


        }

        /// <summary>
        /// The base class gets its event-args instance from here, so FillTileValueEventArgs can
        /// expect a ChanTileValueEventArgs.
        /// </summary>
        protected override TileValueEventArgs CreateTileValueEventArgs()
        {
            return new ChanTileValueEventArgs();
        }

        /// <summary>
        /// Adds bay details after the base fields are filled. If tvea is not a
        /// ChanTileValueEventArgs, nothing is added.
        /// </summary>
        protected override void FillTileValueEventArgs(TileValueEventArgs tvea)
        {
            base.FillTileValueEventArgs(tvea);
            ChanTileValueEventArgs chanTileValueEventArgs = tvea as ChanTileValueEventArgs;
            if (chanTileValueEventArgs != null)
            {
                // The bay regular is looked up from the stored hardware configuration by TileId;
                // it is not kept from the constructor's argument.
                int? bayRegularFromTileId = PRIRORA.RalneRen.Platform.ConsoleHardwareConfiguration.ConsoleHardwareConfigStore.GetBayRegularFromTileId(base.TileId);
                if (bayRegularFromTileId.HasValue)
                {
                    int min = AssignerRegularityHelper.Min(AssignerRegularity.S16);
                    int num = bayRegularFromTileId.Value - min;
                    chanTileValueEventArgs.BayRegular = bayRegularFromTileId.Value;
                    chanTileValueEventArgs.NumStrips = 16;
                    // Same numbering as the wiring step. A bay regular equal to Min(S16) gives
                    // offset 1, and Min + 1 gives 17.
                    chanTileValueEventArgs.StripOffset = num * 16 + 1;
                    return;
                }
                // When the lookup returns null, BayRegular, NumStrips and StripOffset are left
                // unset. The error shows TileId as four hex digits, so 26 prints as 0x001a.
                trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "FillTileValueEventArgs: Failed to fill in info as cannot find bay regular for tile ID 0x{0:x4}", new object[]
				{
					base.TileId
				});
            }
        }

        /// <summary>
        /// No range check is done. A strip outside 0..15 indexes past the strip blocks, and Fader
        /// falls through the assert to index 0.
        /// </summary>
        private TileInput GetPushSwitch(StripElement element, int strip)
        {
            int index = GetSwitchIndex(element, strip);
            return m_pushSwitches[index];
        }

        private RgbLed GetLed(StripElement element, int strip)
        {
            int index = GetLedIndex(element, strip);
            return m_rgbLeds[index];
        }

        /// <summary>
        /// Each strip owns eight consecutive switch indices starting at strip * 8. Their order
        /// within the block differs from the enum: Select is at +4, Afl at +5 and Q at +6. For
        /// example, strip 3 Mute gives 24 + 7 = 31.
        /// </summary>
        private static int GetSwitchIndex(StripElement element, int strip)
        {
            int num = strip * 8;
            switch (element)
            {
                case StripElement.TopLeftFPSwitch:
                    return num;
                case StripElement.EncoderSwitch:
                    return num + 1;
                case StripElement.BottomLeftFPSwitch:
                    return num + 2;
                case StripElement.BottomRightFPSwitch:
                    return num + 3;
                case StripElement.SelectSwitch:
                    return num + 4;
                case StripElement.AflSwitch:
                    return num + 5;
                case StripElement.QSwitch:
                    return num + 6;
                case StripElement.MuteSwitch:
                    return num + 7;
                case StripElement.PflSwitch:
                    // PFL switches sit outside the strip blocks and run in descending order within
                    // each half. Strips 0..7 map to 151..144, and strips 8..15 map to 159..152.
                    if (strip < 8)
                    {
                        return 151 - strip;
                    }

                    return 167 - strip;
                default:
                    PriroraAssert.Assert(false, "GetSwitchIndex - unhandled strip element.");
                    return 0;
            }
        }
        /// <summary>
        /// Each strip owns eight LEDs, but strips are reversed within each group of four. Strip 0
        /// starts at 24, strip 3 at 0, strip 4 at 56 and strip 5 at 48. Within a block the order is
        /// Mute, Q, Afl, Select, BottomRight, BottomLeft, Encoder, TopLeft, so strip 5 Select gives
        /// 48 + 3 = 51.
        /// </summary>
        private static int GetLedIndex(StripElement element, int strip)
        {
            //LED ordering is inverted in even/odd banks, so this calc is a bit tricky
            int num = (3 - strip % 4) * 8 + 32 * (strip / 4);

            switch (element)
            {
                case StripElement.MuteSwitch:
                    return num;
                case StripElement.SelectSwitch:
                    return num + 3;
                case StripElement.QSwitch:
                    return num + 1;
                case StripElement.AflSwitch:
                    return num + 2;
                case StripElement.TopLeftFPSwitch:
                    return num + 7;
                case StripElement.EncoderSwitch:
                    return num + 6;
                case StripElement.BottomLeftFPSwitch:
                    return num + 5;
                case StripElement.BottomRightFPSwitch:
                    return num + 4;
                case StripElement.PflSwitch:
                    // PFL LEDs rise with strip number. Strips 0..7 map to 136..143, and strips
                    // 8..15 map to 128..135.
                    if (strip < 8)
                    {
                        return 136 + strip;
                    }

                    return 120 + strip;
                case StripElement.Fader:
                    // Fader LEDs run downward from 191, so strip 0 maps to 191 and strip 15 to
                    // 176.
                    return 191 - strip;
                default:
                    PriroraAssert.Assert(false, "GetLedIndex - unhandled strip element.");
                    return 0;
            }
        }
        
        /// <summary>
        /// The regular argument matters only for BankCall; every other bay element ignores it.
        /// </summary>
        private TileInput GetPushSwitch(BayElement element, int regular = 1)
        {
            int index = GetSwitchIndex(element, regular);
            return m_pushSwitches[index];
        }

        private RgbLed GetLed(BayElement element, int regular = 1)
        {
            int index = GetLedIndex(element, regular);
            return m_rgbLeds[index];
        }

        /// <summary>
        /// Bay switches take fixed indices 128..137. Bank calls follow from 138 upward, so regular
        /// 1 maps to 138 and regular 2 to 139.
        /// </summary>
        private static int GetSwitchIndex(BayElement element, int regular = 1)
        {
            switch (element)
            {
                case BayElement.Menu1ArrowLeft:
                    return 128;
                case BayElement.Menu1ArrowRight:
                    return 129;
                case BayElement.Menu1Enter:
                    return 130;
                case BayElement.Menu1Flip:
                    return 131;
                case BayElement.Menu2ArrowLeft:
                    return 132;
                case BayElement.Menu2ArrowRight:
                    return 133;
                case BayElement.Menu2Menu:
                    return 134;
                case BayElement.Menu2User:
                    return 135;
                case BayElement.Swap:
                    return 136;
                case BayElement.Screen:
                    return 137;
                case BayElement.BankCall:
                    return 138 + (regular - 1);
                default:
                    PriroraAssert.Assert(false, "GetSwitchIndex - unhandled bay element.");
                    return 0;
            }
        }

        /// <summary>
        /// Bay LEDs run downward from 159 (Menu1ArrowLeft) to 150 (Screen), and Menu2Bar sits apart
        /// at 175. Bank-call LEDs descend from 149: the regular equal to Min(S16Bank) maps to 149,
        /// and the next regular to 148.
        /// </summary>
        private static int GetLedIndex(BayElement element, int regular = 1)
        {
            switch (element)
            {
                case BayElement.Menu1ArrowLeft:
                    return 159;
                case BayElement.Menu1ArrowRight:
                    return 158;
                case BayElement.Menu1Enter:
                    return 157;
                case BayElement.Menu1Flip:
                    return 156;
                case BayElement.Menu2ArrowLeft:
                    return 155;
                case BayElement.Menu2ArrowRight:
                    return 154;
                case BayElement.Menu2Menu:
                    return 153;
                case BayElement.Menu2User:
                    return 152;
                case BayElement.Menu2Bar:
                    return 175;
                case BayElement.Swap:
                    return 151;
                case BayElement.Screen:
                    return 150;
                case BayElement.BankCall:
                    return 149 + AssignerRegularityHelper.Min(AssignerRegularity.S16Bank) - regular;
                default:
                    PriroraAssert.Assert(false, "GetLedIndex - unhandled bay element.");
                    return 0;
            }
        }

        #region ICanConfigureOledDisplays Members

        int ICanConfigureOledDisplays.ConfigureNextDisplaySwitch => 1;

        int ICanConfigureOledDisplays.ResetAllDisplaysSwitch => 9;

        /// <summary>
        /// Returns true for any index, so no OLED index is rejected.
        /// </summary>
        bool ICanConfigureOledDisplays.IsValidOledIndex(int index)
        {
            return true;
        }
        #endregion
    }
}
