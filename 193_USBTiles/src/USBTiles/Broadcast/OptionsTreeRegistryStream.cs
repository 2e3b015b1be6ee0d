/*
 * Builds the assigner controls and test-mode functions for one control tile's console switches,
 * status LEDs, two user key groups and two OLED displays. The four offsets given at construction
 * are the only per-instance state. ResolveDevice looks up each hardware object on the tile through
 * GetSwitch, GetLed and GetOled. Those helpers turn an Element, plus a 1-based key number, into an
 * offset-relative index and fetch the object from the tile. RegisterAddin registers push-switch
 * test functions for the same keys on the TestMode singleton and does not use the offsets.
 * ViewMemory tells whether a hardware generation value is one of the two it accepts.
 */
using System;

using PRIRORA.AssignerLib;
using PRIRORA.DeviceManagement;
using PRIRORA.DeviceManagement.AssignerControls;
using PRIRORA.DeviceManagement.IO;
using PRIRORA.DeviceManagement.Indicators;
using PRIRORA.DeviceManagement.IO.Leds;
using PRIRORA.Hardware;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.USBTiles;

namespace USBTiles.Broadcast
{
    internal class OptionsTreeRegistryStream : ContextTableRegistryStream
    {
        /// <summary>
        /// Each value names one kind of physical element; UserAKey and UserBKey stand for a whole
        /// group and need a key number to select one member, while the rest are single elements.
        /// </summary>
        enum Element
        {
            RedundancySwitch,
            PowerSwitch,
            PowerStatusA,
            PowerStatusB,
            UserAKey,
            UserBKey,
            UpperDisplay,
            LowerDisplay,
        }


        public const int valuesDisposed = 136;
        /// <summary>
        /// Equals the number of UserAKey cases in GetSwitchIndex and GetLedIndex and the loop bound
        /// of 5 used in ResolveDevice and RegisterAddin.
        /// </summary>
        private const int NumUserAKeys = 5;
        /// <summary>
        /// Equals the number of UserBKey cases in the index methods and the loop bound of 8 used in
        /// ResolveDevice and RegisterAddin.
        /// </summary>
        private const int NumUserBKeys = 8;

        /// <summary>
        /// Base indices into the tile's numbering of switches, LEDs, encoders and OLEDs; every
        /// index computed below is one of these plus a fixed step, and encoderOffset is only stored
        /// and exposed here.
        /// </summary>
        private readonly int switchOffset;
        private readonly int ledOffset;
        private readonly int encoderOffset;
        private readonly int oledOffset;
        /// <summary>
        /// Stores the offsets as given, with no range check, so a wrong offset shifts every lookup
        /// for this tile by the same amount.
        /// </summary>
        public OptionsTreeRegistryStream(int switchOffset, int ledOffset, int encoderOffset, int oledOffset)
        {
            this.switchOffset = switchOffset;
            this.ledOffset = ledOffset;
            this.encoderOffset = encoderOffset;
            this.oledOffset = oledOffset;
        }

        public int SwitchOffset
        {
            get { return switchOffset; }
        }

        public int LedOffset
        {
            get { return ledOffset; }
        }

        public int EncoderOffset
        {
            get { return encoderOffset; }
        }

        public int OledOffset
        {
            get { return oledOffset; }
        }

        /// <summary>
        /// Console elements use group index 0, and user keys use their 1-based number as group
        /// index, so all keys of a group share one control name and differ only by group index.
        /// </summary>
        public void ResolveDevice(VectorScopeRegistryStream tile)
        {
            tile.AddPressModesAssignerControlCreator(
                new PressModesAssignerControlCreator(
                    tile,
                    "ControlTileTs300.Console.Redundancy.Switch",
                    AssignerRegularity.Physical,
                    0,
                    0,
                    GetSwitch(tile, Element.RedundancySwitch),  // pressSwitch
                    GetLed(tile, Element.RedundancySwitch),    // flashLed
                    PressModesAssignerControlCreator.Modes.ModeLedFlash,   // modes
                    LedAssignerOutputHandler.Flags.NormalBlinkPattern,   // flags
                    PressModesAssignerControlCreator.DelayTime.DelayModeLongFlash
                )
            );

            tile.AddPressModesAssignerControlCreator(
                new PressModesAssignerControlCreator(
                    tile,
                    "ControlTileTs300.Console.Power.Switch",
                    AssignerRegularity.Physical,
                    0,
                    0,
                    GetSwitch(tile, Element.PowerSwitch),  // pressSwitch
                    GetLed(tile, Element.PowerSwitch),    // flashLed
                    PressModesAssignerControlCreator.Modes.ModeLedFlash,   // modes
                    LedAssignerOutputHandler.Flags.NormalBlinkPattern,   // flags
                    PressModesAssignerControlCreator.DelayTime.DelayModeLongFlash
                )
            );

            // The status LEDs have no switch, so they get a plain LED control rather than a
            // press-modes creator, and the same blink flag as the keys.
            tile.AddControl(
                new LedAssignerControl(
                    "ControlTileTs300.Console.Power.StatusA",
                    AssignerRegularity.Physical,
                    0, // pollSlot
                    0, // groupIndex
                    GetLed(tile, Element.PowerStatusA),    // led
                    LedAssignerOutputHandler.Flags.NormalBlinkPattern
                )
            );

            tile.AddControl(
                new LedAssignerControl(
                    "ControlTileTs300.Console.Power.StatusB",
                    AssignerRegularity.Physical,
                    0, // pollSlot
                    0, // groupIndex
                    GetLed(tile, Element.PowerStatusB),    // led
                    LedAssignerOutputHandler.Flags.NormalBlinkPattern
                )
            );

            // Numbering starts at 1 because GetSwitchIndex and GetLedIndex only map 1 to 5 for
            // UserAKey; a 0 would fall through to the bare offsets, which belong to UserBKey 1.
            for (int i = 1; i <= 5; ++i)
            {
                tile.AddPressModesAssignerControlCreator(
                    new PressModesAssignerControlCreator(
                        tile,
                        "ControlTileTs300.UserAKeys.Switch",
                        AssignerRegularity.Physical,
                        0,
                        i,
                        GetSwitch(tile, Element.UserAKey, i),
                        GetLed(tile, Element.UserAKey, i),
                        PressModesAssignerControlCreator.Modes.ModeLedFlash,   // modes
                        LedAssignerOutputHandler.Flags.NormalBlinkPattern,   // flags
                        PressModesAssignerControlCreator.DelayTime.DelayModeLongFlash
                    )
                );

                // Each UserA key also gets a label event control under the same group index i as
                // its switch creator; the UserB keys get no label control here.
                tile.AddControl(
                    new EventAssignerControl(
                        "ControlTileTs300.UserAKeys.Switch.Label",
                        AssignerRegularity.Physical,
                        0, // pollSlot
                        i // groupIndex
                    )
                );

            }

            for (int i = 1; i <= 8; ++i)
            {
                tile.AddPressModesAssignerControlCreator(
                    new PressModesAssignerControlCreator(
                        tile,
                        "ControlTileTs300.UserBKeys.Switch",
                        AssignerRegularity.Physical,
                        0,
                        i,
                        GetSwitch(tile, Element.UserBKey, i),
                        GetLed(tile, Element.UserBKey, i),
                        PressModesAssignerControlCreator.Modes.ModeLedFlash,   // modes
                        LedAssignerOutputHandler.Flags.NormalBlinkPattern,   // flags
                        PressModesAssignerControlCreator.DelayTime.DelayModeLongFlash
                    )
                );
            }

            // Both displays share group index 0 and are told apart by their control names and by
            // the OLED index GetOledIndex gives each.
            tile.AddControl(
                new QuadUserSoftkeyDisplayControl(
                    tile,
                    "ControlTileTs300.UserBKeys.UpperDisplay",
                    AssignerRegularity.Physical,
                    0,
                    0,
                    GetOled(tile, Element.UpperDisplay)
                )
            );

            tile.AddControl(
                new QuadUserSoftkeyDisplayControl(
                    tile,
                    "ControlTileTs300.UserBKeys.LowerDisplay",
                    AssignerRegularity.Physical,
                    0,
                    0,
                    GetOled(tile, Element.LowerDisplay)
                )
            );
        }

        public void RegisterAddin()
        {
            // Test functions are added to the process-wide TestMode instance, so each call of this
            // method adds another full set of functions.
            TestMode testMode = Singleton<TestMode>.Instance;

            testMode.AddFunction(
                new TestPushSwitchFunction(
                    "ControlTileTs300.TestPushSwitchFunction.Redundancy.OCP",
                    AssignerRegularity.Physical,
                    0,
                    0
                )
            );

            // Unlike the redundancy switch, the power switch test uses the extra-LED variant, with
            // 2 as its last argument.
            testMode.AddFunction(
                new TestPushSwitchFunctionWithExtraLeds(
                    "ControlTileTs300.TestPushSwitchFunction.Power.On",
                    AssignerRegularity.Physical,
                    0,
                    0,
                    2
                )
            );

            // no power off test for ts300

            for (int i = 1; i <= 5; ++i)
            {
                testMode.AddFunction(
                    new TestPushSwitchFunction(
                        "ControlTileTs300.TestPushSwitchFunction.UserAKeys",
                        AssignerRegularity.Physical,
                        0,
                        i
                    )
                );
            }

            // UserB keys are different (labeled 1-4 and 5-8)
            // the first key of each group needs an extra LED

            for (int i = 1; i <= 8; ++i)
            {
                TileTestFunction testFunction;
                // Both branches produce a TileTestFunction, so one AddFunction call below covers
                // the extra-LED variant and the plain one.
                if ((i == 1) || (i == 5))
                {
                    testFunction = new TestPushSwitchFunctionWithExtraLeds(
                        "ControlTileTs300.TestPushSwitchFunction.UserBKeys",
                        AssignerRegularity.Physical,
                        0,
                        i,
                        1
                    );
                }
                else
                {
                    testFunction = new TestPushSwitchFunction(
                        "ControlTileTs300.TestPushSwitchFunction.UserBKeys",
                        AssignerRegularity.Physical,
                        0,
                        i
                    );
                }
                testMode.AddFunction(testFunction);
            }
        }

        /// <summary>
        /// Resolves the display index first, then asks the tile for the object at that index.
        /// </summary>
        private ToolboxOptionsRegistryStream GetOled(GroupStreamRegistryStream tile, Element element)
        {
            int index = GetOLedIndex(element);
            return tile.OrderReference(index);
        }

        /// <summary>
        /// Number defaults to 1 and is ignored for single elements such as the power switch; only
        /// the two key groups read it.
        /// </summary>
        private TileInput GetSwitch(GroupStreamRegistryStream tile, Element element, int number = 1)
        {
            int index = GetSwitchIndex(element, number);
            return tile.SplitAddin(index);
        }

        private RgbLed GetLed(GroupStreamRegistryStream tile, Element element, int number = 1)
        {
            int index = GetLedIndex(element, number);
            return tile.JoinLine(index);
        }

        /// <summary>
        /// Upper and lower displays sit at consecutive indices; with an oledOffset of 4, upper
        /// gives 4 and lower gives 5.
        /// </summary>
        private int GetOLedIndex(Element element)
        {
            switch (element)
            {
                case Element.UpperDisplay:
                    return OledOffset;
                case Element.LowerDisplay:
                    return OledOffset + 1;
                default:
                    // Any other element asserts and then returns the upper display's index, so the
                    // lookup still yields a valid slot.
                    PriroraAssert.Assert(false, "GetOLedIndex - unhandled oled element.");
                    return OledOffset;
            }
        }

        /// <summary>
        /// UserB keys 1 to 8 take steps 0 to 7 in order, UserA keys take steps 8 to 12, redundancy
        /// takes 13 and power takes 14, so one tile spans fifteen switch slots from SwitchOffset.
        /// </summary>
        private int GetSwitchIndex(Element element, int number = 1)
        {
            switch (element)
            {
                case Element.RedundancySwitch:
                    return SwitchOffset + 13;
                case Element.PowerSwitch:
                    return SwitchOffset + 14;
                case Element.UserAKey:
                    // UserA steps are not in key order: key 3 is at +12, while keys 4 and 5 are at
                    // +10 and +11. With switchOffset 16, UserAKey 3 resolves to 28.
                    switch (number)
                    {
                        case 1: return SwitchOffset + 8;
                        case 2: return SwitchOffset + 9;
                        case 3: return SwitchOffset + 12;
                        case 4: return SwitchOffset + 10;
                        case 5: return SwitchOffset + 11;
                    }
                    // An unmatched key number breaks out of the switch without asserting and ends
                    // at the shared fallback below.
                    break;
                case Element.UserBKey:
                    switch (number)
                    {
                        case 1: return SwitchOffset;
                        case 2: return SwitchOffset + 1;
                        case 3: return SwitchOffset + 2;
                        case 4: return SwitchOffset + 3;
                        case 5: return SwitchOffset + 4;
                        case 6: return SwitchOffset + 5;
                        case 7: return SwitchOffset + 6;
                        case 8: return SwitchOffset + 7;
                    }
                    break;
                default:
                    PriroraAssert.Assert(false, "GetSwitchIndex - unhandled element.");
                    break;
            }
            // Fallback for unknown numbers and unhandled elements such as the status LEDs or
            // displays; it equals the UserBKey 1 index.
            return SwitchOffset;
        }

        /// <summary>
        /// LED steps follow their own layout: the console elements take 10 to 13, UserA keys take
        /// 19 to 23 and UserB keys take 24 to 31, so a switch and its LED never share a step.
        /// </summary>
        private int GetLedIndex(Element element, int number = 1)
        {
            switch (element)
            {
                case Element.RedundancySwitch:
                    return LedOffset + 11;
                case Element.PowerSwitch:
                    return LedOffset + 10;
                case Element.PowerStatusA:
                    return LedOffset + 13;
                case Element.PowerStatusB:
                    return LedOffset + 12;
                case Element.UserAKey:
                    switch (number)
                    {
                        // UserA LED steps run out of key order: with ledOffset 0, keys 1 to 5 give
                        // 23, 22, 19, 21 and 20.
                        case 1: return LedOffset + 23;
                        case 2: return LedOffset + 22;
                        case 3: return LedOffset + 19;
                        case 4: return LedOffset + 21;
                        case 5: return LedOffset + 20;
                    }
                    break;
                case Element.UserBKey:
                    switch (number)
                    {
                        // UserB LEDs run in reverse, with key 1 at +31 and key 8 at +24; with
                        // ledOffset 8, UserBKey 8 resolves to 32.
                        case 1: return LedOffset + 31;
                        case 2: return LedOffset + 30;
                        case 3: return LedOffset + 29;
                        case 4: return LedOffset + 28;
                        case 5: return LedOffset + 27;
                        case 6: return LedOffset + 26;
                        case 7: return LedOffset + 25;
                        case 8: return LedOffset + 24;
                    }
                    // As in GetSwitchIndex, an unmatched key number returns the bare LedOffset
                    // without asserting, while unhandled elements such as the displays assert
                    // first.
                    break;
                default:
                    PriroraAssert.Assert(false, "GetLedIndex - unhandled element.");
                    break;
            }
            return LedOffset;
        }

        /// <summary>
        /// Compares the raw integer with the two generation values, so any other number, including
        /// one outside the enum, gives false.
        /// </summary>
        public bool ViewMemory(int hardwareGeneration)
        {
            if ((hardwareGeneration == (int)HardwareGenerationContext.Hardware_V1)
                || (hardwareGeneration == (int)HardwareGenerationContext.Hardware_V2))
            {
                return true;
            }
            return false;
        }
    }
}
