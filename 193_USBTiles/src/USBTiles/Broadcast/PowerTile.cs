/*
 * Builds a power tile with eleven push switches, indexed RGB LEDs and one broadcast RGB LED. The
 * constructor creates the switches before the control-wiring methods run, because those methods
 * look switches up by index. Private enums name the physical elements, and static lookup methods
 * map each element to its index in m_rgbLeds or m_pushSwitches. The tile wires standby and power
 * press-mode controls, two status LED controls, a latch function for the stowed switch, and
 * test-mode push functions. The overrides send LED intensity as an OEM message and request
 * persisted control states at init.
 */
using System;

using PRIRORA.DeviceManagement;
using PRIRORA.DeviceManagement.IO.Leds;
using PRIRORA.DeviceManagement.IO;
using PRIRORA.DeviceManagement.AssignerControls;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.USBTiles;
using PRIRORA.USBTiles.Broadcast;

namespace USBTiles.Broadcast
{
    class PowerTile : BroadcastTile
    {
        private enum LedElement : int
        {
            StatusA = 0,
            StatusB = 1,
            Standby = 2,
            Power = 3,
        }

        private enum SwitchElement : int
        {
            Standby = 0,
            Power = 1,
            Stowed = 2,
        }

        public const int TileTypeId = 112;
        /// <summary>
        /// Eleven switches give indices 0..10, so StowedSwitchIndex 10 is the last one.
        /// </summary>
        private const int SwitchCount = 11;
        private const int StowedSwitchIndex = 10;
        private const int ConnectionId = 118;

        #region "Private functions"

        public PowerTile(int id, TileManager tileManager) :
            base(id, TileType.Operational, tileManager, 1, 1, 1)
        {
            // The broadcast RGB LED is created at the same index as the stowed switch, 10.
            AddBroadcastRgbLed(StowedSwitchIndex, ConnectionId);
            AddSwitches(SwitchCount);

            // AddSwitches must run first: these three methods call GetSwitch, which indexes
            // m_pushSwitches.
            CreateConsoleControls();
            CreateStowedFunction();
            CreateTestFunctions();
        }

        private void CreateStowedFunction()
        {
            // The stowed switch acts as a latch reported as Off/On.
            new TileLatchSwitchAssignerFunction("TileIsScreenStowedFunction", AssignerRegularity.Constant, 0, 0, GetSwitch(SwitchElement.Stowed), DisplayAs.OffOn);
        }

        private void CreateTestFunctions()
        {
            TestMode testMode = Singleton<TestMode>.Instance;

            testMode.AddFunction(new TestPushSwitchFunction("TcrPowerTile.TestPushSwitchFunction.Standby.Switch", AssignerRegularity.Constant, 0, 0));
            testMode.AddFunction(new TestPushSwitchFunctionWithExtraLeds("TcrPowerTile.TestPushSwitchFunction.Power.Switch", AssignerRegularity.Constant, 0, 0, 1));
            // The stowed test push function is also wrapped in a latch-switch adaptor, so test
            // mode can drive it as a latch.
            TestPushSwitchFunction powerStowedTestPushButon = new TestPushSwitchFunction("TcrPowerTile.TestPushSwitchFunction.Stowed.Function", AssignerRegularity.Constant, 0, 0);
            testMode.AddFunction(powerStowedTestPushButon);
            new TestModeLatchSwitchControlAdaptor("TcrPowerTile.TestLatchSwitch.Stowed.Control", AssignerRegularity.Constant, 0, 0, powerStowedTestPushButon);
        }

        private void CreateConsoleControls()
        {
            // Standby latches with a short delay; power toggles with a medium-short delay. Each
            // pairs its switch with its own LED.
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "TcrPowerTile.Console.Standby.Switch", AssignerRegularity.Constant, 0, 0, GetSwitch(SwitchElement.Standby), GetLed(LedElement.Standby), PressModesAssignerControlCreator.Modes.Latching, LedAssignerOutputHandler.Flags.None, PressModesAssignerControlCreator.DelayTime.ShortTime));
            AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "TcrPowerTile.Console.Power.Switch", AssignerRegularity.Constant, 0, 0, GetSwitch(SwitchElement.Power), GetLed(LedElement.Power), PressModesAssignerControlCreator.Modes.Toggle, LedAssignerOutputHandler.Flags.None, PressModesAssignerControlCreator.DelayTime.MediumShortTime));
            AddControl(new LedAssignerControl("TcrPowerTile.Console.Power.StatusA", AssignerRegularity.Constant, 0, 0, GetLed(LedElement.StatusA), LedAssignerOutputHandler.Flags.None));
            AddControl(new LedAssignerControl("TcrPowerTile.Console.Power.StatusB", AssignerRegularity.Constant, 0, 0, GetLed(LedElement.StatusB), LedAssignerOutputHandler.Flags.None));
        }



        /// <summary>
        /// Maps Power to 0, Standby to 1, StatusB to 8 and StatusA to 9, so m_rgbLeds needs at
        /// least ten entries. An unhandled element asserts and falls back to index 0.
        /// </summary>
        private static int GetLedIndex(LedElement element)
        {
            switch (element)
            {
                case LedElement.Power: return 0;
                case LedElement.Standby: return 1;
                case LedElement.StatusB: return 8;
                case LedElement.StatusA: return 9;
                default: PriroraAssert.Assert(false, "GetLedIndex - unhandled led element."); break;
            }
            return 0;
        }

        private RgbLed GetLed(LedElement element)
        {
            int index = GetLedIndex(element);
            return m_rgbLeds[index];
        }


        /// <summary>
        /// Maps Standby to 8, Power to 9 and Stowed to 10. An unhandled element asserts and falls
        /// back to index 0.
        /// </summary>
        private static int GetSwitchIndex(SwitchElement element)
        {
            switch (element)
            {
                case SwitchElement.Standby: return 8;
                case SwitchElement.Power: return 9;
                case SwitchElement.Stowed: return StowedSwitchIndex;
                default: PriroraAssert.Assert(false, "GetSwitchIndex - unhandled switch element."); break;
            }

            return 0;
        }

        private TileInput GetSwitch(SwitchElement element)
        {
            int index = GetSwitchIndex(element);
            return m_pushSwitches[index];
        }
        #endregion

        #region Overriden methods
        /// <summary>
        /// The caption set value is passed unchanged to OemRgbLedMessage, addressed with
        /// TileOenId.Switch.
        /// </summary>
        public override void SetLedIntensityPercentage(ushort captionSet)
        {
            OemRgbLedMessage(TileOenId.Switch, captionSet);
        }

        public override void PerformTileSpecificInit()
        {
            // Asks for the current control states as a persistence request during tile-specific
            // initialisation.
            GetControlStates(PriroraDevice.RequestControlStates.PersistenceRequest);
        }
        #endregion
    }
}
