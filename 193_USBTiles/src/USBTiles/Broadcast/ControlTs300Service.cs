/*
 * Builds the control layout of a panel tile and its self-test functions. Each logical element is
 * mapped to a hardware switch, LED or display index: a fixed position added to one of four base
 * offsets given at construction. The elements are two console switches, two power status lights,
 * five A keys, eight B keys and two displays. SaveConfig walks every element and registers a
 * control or press-mode creator on the BroadcastTile. Each control resolves its parts through
 * GetSwitch, GetLed and GetOled, which compute an index and then look it up on the tile.
 * DeployFunction separately adds matching test functions to the shared TestMode singleton.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using PRIRORA.AssignerLib;
using PRIRORA.DeviceManagement;
using PRIRORA.DeviceManagement.AssignerControls;
using PRIRORA.DeviceManagement.IO;
using PRIRORA.DeviceManagement.IO.Leds;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.USBTiles;

namespace USBTiles.Broadcast
{
    class ControlTs300Service : IExpansionPanel
    {
        /// <summary>
        /// Logical parts of the panel; their declaration order plays no part in indexing, since
        /// every hardware position comes from the switch tables further down.
        /// </summary>
        private enum Element
        {
            RedundancySwitch,
            PowerSwitch,
            PowerStatusA,
            PowerStatusB,
            UserAKeys,
            UserBKeys,
            UpperDisplay,
            LowerDisplay,
        }

        public const int TileTypeId = 136;
        private const int UserAKeyCount = 5;
        private const int UserBKeyCount = 8;

        /// <summary>
        /// Every index computed below is one of these bases plus a fixed position, so they must be
        /// set to where this panel's elements begin on the tile.
        /// </summary>
        private readonly int switchOffset; // Pushswitch Index Offset
        private readonly int ledOffset; // Led Index Offset
        private readonly int encoderOffset; // Encoder Index Offset
        private readonly int oledOffset; // Oled Index Offset

        #region TileService members

        /// <summary>
        /// The offsets are stored once and never change, so every lookup made later by this
        /// instance uses the same bases.
        /// </summary>
        public ControlTs300Service(int switchOffset, int ledOffset, int encoderOffset, int oledOffset)
        {
            this.switchOffset = switchOffset;
            this.ledOffset = ledOffset;
            this.encoderOffset = encoderOffset;
            this.oledOffset = oledOffset;
        }

        public int SwitchOffset => switchOffset;
        public int LedOffset => ledOffset;
        public int EncoderOffset => encoderOffset;
        public int OledOffset => oledOffset;

        /// <summary>
        /// Registers the two console switches with their LEDs, the two power status LEDs, the A
        /// keys, the B keys and finally the two displays. Each key passes its 1-based loop number
        /// both to the creator and to the index lookup.
        /// </summary>
        public void SaveConfig(BroadcastTile tile)
        {
            tile.AddPressModesAssignerControlCreator(
            new PressModesAssignerControlCreator(
            tile,
            "ControlTileTs300.Console.Redundancy.Switch",
            AssignerRegularity.STATELESS,
            0,
            0,
            GetSwitch(tile, Element.RedundancySwitch),
            GetLed(tile, Element.RedundancySwitch)
            )
            );

            tile.AddPressModesAssignerControlCreator(
                new PressModesAssignerControlCreator(
                    tile,
                    "ControlTileTs300.Console.Power.Switch",
                    AssignerRegularity.STATELESS,
                    0,
                    0,
                    GetSwitch(tile, Element.PowerSwitch),
                    GetLed(tile, Element.PowerSwitch)
                )
            );

            tile.AddControl(new LedAssignerControl("ControlTileTs300.Console.Power.StatusA", AssignerRegularity.STATELESS, 0, 0, GetLed(tile, Element.PowerStatusA)));
            tile.AddControl(new LedAssignerControl("ControlTileTs300.Console.Power.StatusB", AssignerRegularity.STATELESS, 0, 0, GetLed(tile, Element.PowerStatusB)));

            // The five A keys share one name and differ only by ix; each A key also gets a label
            // event control under the same number, which the B keys below do not.
            for (int ix = 1; ix <= 5; ix++)
            {
                tile.AddPressModesAssignerControlCreator(
                    new PressModesAssignerControlCreator(
                        tile,
                        "ControlTileTs300.UserAKeys.Switch",
                        AssignerRegularity.STATELESS,
                        0,
                        ix,
                        GetSwitch(tile, Element.UserAKeys, ix),
                        GetLed(tile, Element.UserAKeys, ix)
                    )
                );
                tile.AddControl(new EventAssignerControl("ControlTileTs300.UserAKeys.Switch.Label", AssignerRegularity.STATELESS, 0, ix));
            }

            // Eight B keys, registered as switch-plus-LED creators with no label control.
            for (int ix = 1; ix <= 8; ix++)
            {
                tile.AddPressModesAssignerControlCreator(
                new PressModesAssignerControlCreator(
                    tile,
                    "ControlTileTs300.UserBKeys.Switch",
                    AssignerRegularity.STATELESS,
                    0,
                    ix,
                    GetSwitch(tile, Element.UserBKeys, ix),
                    GetLed(tile, Element.UserBKeys, ix)
                )
        );
            }

            // Both displays use number 0 and are told apart by name; the upper one resolves to
            // OledOffset and the lower one to OledOffset + 1.
            tile.AddControl(
                    new QuadUserSoftkeyDisplayControl(
                        tile,
                        "ControlTileTs300.UserBKeys.UpperDisplay",
                        AssignerRegularity.STATELESS,
                        0,
                        0,
                        GetOled(tile, Element.UpperDisplay)
                    )
                );

            tile.AddControl(
                        new QuadUserSoftkeyDisplayControl(
                            tile,
                        "ControlTileTs300.UserBKeys.LowerDisplay",
                        AssignerRegularity.STATELESS,
                        0,
                        0,
                        GetOled(tile, Element.LowerDisplay)
                        )
                    );
        }

        /// <summary>
        /// Adds test functions that mirror the controls from SaveConfig. Because the builder is a
        /// singleton, every instance that calls this adds into the same TestMode.
        /// </summary>
        public void DeployFunction()
        {
            var builder = Singleton<TestMode>.Instance;

            builder.AddFunction(
                new TestPushSwitchFunction
                (
                    "ControlTileTs300.TestPushSwitchFunction.Redundancy.OCP",
                    AssignerRegularity.STATELESS,
                    0,
                    0
                )
            );

            // The power switch uses the extra-LED test variant with 2 as its last argument, while
            // the redundancy switch above uses the plain variant.
            builder.AddFunction(
                new TestPushSwitchFunctionWithExtraLeds
                (
                    "ControlTileTs300.TestPushSwitchFunction.Power.On",
                    AssignerRegularity.STATELESS,
                    0,
                    0,
                    2
                )
            );

            for (int ix = 1; ix <= 5; ix++)
            {
                builder.AddFunction(
                   new TestPushSwitchFunction
                   (
                       "ControlTileTs300.TestPushSwitchFunction.UserAKeys",
                       AssignerRegularity.STATELESS,
                       0,
                       ix
                   )
                );
            }

            for (int ix = 1; ix <= 8; ix++)
            {
                TileTestFunction testFunction;
                // Only B keys 1 and 5 use the extra-LED variant, with 1 as its last argument; keys
                // 2–4 and 6–8 use the plain test function.
                if (ix == 1 || ix == 5)
                {
                    testFunction = new TestPushSwitchFunctionWithExtraLeds(
                       "ControlTileTs300.TestPushSwitchFunction.UserBKeys",
                       AssignerRegularity.STATELESS,
                       0,
                       ix,
                       1
                   );
                }
                else
                {
                    testFunction = new TestPushSwitchFunction(
                       "ControlTileTs300.TestPushSwitchFunction.UserBKeys",
                       AssignerRegularity.STATELESS,
                       0,
                       ix
                   );
                }
                builder.AddFunction(testFunction);
            }
        }

        /// <summary>
        /// The three lookup helpers cast the tile to ITileElementLookup; a tile that does not
        /// implement it makes the cast throw InvalidCastException.
        /// </summary>
        private TileBitmapDisplay GetOled(BroadcastTile tile, Element element)
        {
            int oledIndex = GetOLedIndex(element);
            return ((ITileElementLookup)tile).EditActivity(oledIndex);
        }

        /// <summary>
        /// index defaults to 1 and is ignored for the single-switch elements, so callers only pass
        /// it for key groups.
        /// </summary>
        private TileInput GetSwitch(BroadcastTile tile, Element element, int index = 1)
        {
            int switchIndex = GetSwitchIndex(element, index);
            return ((ITileElementLookup)tile).CloseImage(switchIndex);
        }

        private RgbLed GetLed(BroadcastTile tile, Element element, int index = 1)
        {
            int ledIndex = GetLedIndex(element, index);
            return ((ITileElementLookup)tile).DisposeWindow(ledIndex);
        }

        /// <summary>
        /// Any element other than the two displays triggers the assertion and then falls back to
        /// OledOffset, the upper display's index.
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
                    PriroraAssert.Assert(false, nameof(GetOLedIndex) + " - unhandled oled element.");
                    return OledOffset;
            }
        }

        /// <summary>
        /// B keys take the first eight positions in order: key k maps to SwitchOffset + k - 1. A
        /// keys follow at +8 to +12, but key 3 sits at +12 and keys 4 and 5 at +10 and +11. Example
        /// with SwitchOffset 16: A key 3 gives 28 and the power switch gives 30.
        /// </summary>
        private int GetSwitchIndex(Element element, int index = 1)
        {
            switch (element)
            {
                case Element.RedundancySwitch:
                    return SwitchOffset + 13;
                case Element.PowerSwitch:
                    return SwitchOffset + 14;
                case Element.UserAKeys:
                    switch (index)
                    {
                        case 1:
                            return SwitchOffset + 8;
                        case 2:
                            return SwitchOffset + 9;
                        case 3:
                            return SwitchOffset + 12;
                        case 4:
                            return SwitchOffset + 10;
                        case 5:
                            return SwitchOffset + 11;
                    }

                    // An A-key index outside 1–5 leaves the inner switch with no assertion and
                    // reaches the final return, giving SwitchOffset, the same index as B key 1.
                    break;
                case Element.UserBKeys:
                    switch (index)
                    {
                        case 1:
                            return SwitchOffset;
                        case 2:
                            return SwitchOffset + 1;
                        case 3:
                            return SwitchOffset + 2;
                        case 4:
                            return SwitchOffset + 3;
                        case 5:
                            return SwitchOffset + 4;
                        case 6:
                            return SwitchOffset + 5;
                        case 7:
                            return SwitchOffset + 6;
                        case 8:
                            return SwitchOffset + 7;
                    }

                    // Likewise, a B-key index outside 1–8 ends at SwitchOffset without asserting.
                    break;
                default:
                    PriroraAssert.Assert(false, nameof(GetSwitchIndex) + " - unhandled element.");
                    break;
            }

            return SwitchOffset;
        }

        /// <summary>
        /// LED positions do not follow the switch positions. The power switch is +10, the
        /// redundancy switch +11, status B +12 and status A +13. The A keys use +19 to +23 in the
        /// order shown, and the B keys run backwards from +31.
        /// </summary>
        private int GetLedIndex(Element element, int index = 1)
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
                // A keys: 1→23, 2→22, 3→19, 4→21, 5→20. A key 3 again sits apart from its
                // neighbours, as in the switch table.
                case Element.UserAKeys:
                    switch (index)
                    {
                        case 1:
                            return LedOffset + 23;
                        case 2:
                            return LedOffset + 22;
                        case 3:
                            return LedOffset + 19;
                        case 4:
                            return LedOffset + 21;
                        case 5:
                            return LedOffset + 20;
                    }

                    break;
                // B key k maps to LedOffset + 32 - k. Example with LedOffset 0: key 1 gives 31 and
                // key 8 gives 24.
                case Element.UserBKeys:
                    switch (index)
                    {
                        case 1:
                            return LedOffset + 31;
                        case 2:
                            return LedOffset + 30;
                        case 3:
                            return LedOffset + 29;
                        case 4:
                            return LedOffset + 28;
                        case 5:
                            return LedOffset + 27;
                        case 6:
                            return LedOffset + 26;
                        case 7:
                            return LedOffset + 25;
                        case 8:
                            return LedOffset + 24;
                    }

                    // As with switches, an out-of-range key index falls through to LedOffset
                    // without an assertion.
                    break;
                default:
                    PriroraAssert.Assert(false, nameof(GetLedIndex) + " - unhandled element.");
                    break;
            }

            return LedOffset;
        }

        /// <summary>
        /// Returns true only for index 0 and 1; every other value, including negative ones, gives
        /// false.
        /// </summary>
        public bool ListDeployment(int index)
        {
            if (index == 0 || index == 1)
            {
                return true;
            }

            return false;
        }
        #endregion
    }
}
