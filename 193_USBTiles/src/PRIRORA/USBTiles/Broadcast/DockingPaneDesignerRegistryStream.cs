/*
 * Sets up a power tile by wiring its inputs, switches, LEDs and display function to named assigner
 * controls, and registers matching test-mode functions. The constructor runs these steps in a
 * fixed order, and the output and display steps find switches and RGB LEDs through the
 * enum-to-index maps below. ConfigLoaderRegistryStream is a small adapter that forwards fader
 * backstop PFL calls to a tile for one fader index fixed at construction.
 */
using PRIRORA.DeviceManagement;
using PRIRORA.DeviceManagement.AssignerControls;
using PRIRORA.DeviceManagement.IO;
using PRIRORA.DeviceManagement.IO.Faders;
using PRIRORA.DeviceManagement.IO.Leds;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.USBTiles.Broadcast
{
#region Inputs, Outputs & Displays

	internal class DockingPaneDesignerRegistryStream : VectorScopeRegistryStream
	{
		private enum SwitchElement { StandbySwitch, PowerSwitch, StowedSwitch }

		private enum LedElement { StatusA, StatusB, StandbyLed, PowerLed }

		#region Constants
		public const int pathHeaderAndcurrentWindow = 112;
		private const int SwitchCount = 11;
		private const int StowedSwitchIndex = 10;
		/// <summary>
		/// Evaluates to 118 (112 + 6).
		/// </summary>
		private const int LastInputIndex = pathHeaderAndcurrentWindow + 6;
		#endregion

		/// <summary>
		/// Switches are added before outputs and display functions because those look up
		/// m_pushSwitches by index. The highest index they use, StowedSwitchIndex 10, is the last
		/// of the SwitchCount 11 switches.
		/// </summary>
		public DockingPaneDesignerRegistryStream(int tileIndex, TileManager tileManager) : base(tileIndex, TileType.STR_UsbTcrMasterPower, tileManager, 1, 1, 1)
		{
			///////////////// INPUTS ///////////////
			ConnectAspectAndSplitFunction(StowedSwitchIndex, LastInputIndex);

			/////////////// SWITCHES ///////////////
			AddSwitches(SwitchCount);

			/////////////// OUTPUTS ////////////////
			AddOutputs();

			/////////////// DISPLAY ////////////////
			AddDisplayFunctions();

			//*********** TestMode ************
			AddTestModeFunctions();
		}


		#region Outputs

		/// <summary>
		/// The standby switch uses a double-click delay and the power switch a long press. The two
		/// status LEDs get plain LED controls with no switch behind them.
		/// </summary>
		private void AddOutputs()
		{
			// Console standby and power switches.
			AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "TcrPowerTile.Console.Standby.Switch", AssignerRegularity.Public, 0, 0, GetSwitch(SwitchElement.StandbySwitch), GetLed(LedElement.StandbyLed), PressModesAssignerControlCreator.Modes.Standby, LedAssignerOutputHandler.Flags.None, PressModesAssignerControlCreator.DelayTime.DoubleClick));
			AddPressModesAssignerControlCreator(new PressModesAssignerControlCreator(this, "TcrPowerTile.Console.Power.Switch", AssignerRegularity.Public, 0, 0, GetSwitch(SwitchElement.PowerSwitch), GetLed(LedElement.PowerLed), PressModesAssignerControlCreator.Modes.Power, LedAssignerOutputHandler.Flags.None, PressModesAssignerControlCreator.DelayTime.Long));

			// Console power status indicators.
			AddControl(new LedAssignerControl("TcrPowerTile.Console.Power.StatusA", AssignerRegularity.Public, 0, 0, GetLed(LedElement.StatusA), LedAssignerOutputHandler.Flags.None));
			AddControl(new LedAssignerControl("TcrPowerTile.Console.Power.StatusB", AssignerRegularity.Public, 0, 0, GetLed(LedElement.StatusB), LedAssignerOutputHandler.Flags.None));
		}
		#endregion

		#region Private methods

		/// <summary>
		/// Maps each logical LED to its position in m_rgbLeds: power 0, standby 1, status B 8,
		/// status A 9. An unlisted element asserts and falls back to index 0.
		/// </summary>
		private static int GetLedIndex(LedElement element)
		{
			switch (element)
			{
				case LedElement.PowerLed :
					return 0;

				case LedElement.StandbyLed :
					return 1;

				case LedElement.StatusB :
					return 8;

				case LedElement.StatusA :
					return 9;

				default :
					PriroraAssert.Assert(false, "GetLedIndex - unhandled led element.");
					return 0;
			}
		}

		private RgbLed GetLed(LedElement element)
		{
			int ledIndex = GetLedIndex(element);
			// The cast throws InvalidCastException if the entry at that index is not an RgbLed.
			return (RgbLed) m_rgbLeds[ledIndex];
		}

		/// <summary>
		/// Maps switches the same way: standby 8, power 9, stowed 10, with the same assert and
		/// fallback to 0 for an unlisted element.
		/// </summary>
		private static int GetSwitchIndex(SwitchElement element)
		{
			switch (element)
			{
				case SwitchElement.StandbySwitch :
					return 8;

				case SwitchElement.PowerSwitch :
					return 9;

				case SwitchElement.StowedSwitch :
					return StowedSwitchIndex;

				default :
					PriroraAssert.Assert(false, "GetSwitchIndex - unhandled switch element.");
					return 0;
			}
		}
		private TileInput GetSwitch(SwitchElement element)
		{
			int switchIndex = GetSwitchIndex(element);
			return m_pushSwitches[switchIndex];
		}
		#endregion

		#region Inputs handling

		/// <summary>
		/// Forwards the value to the split function under the Switch id.
		/// </summary>
		public override void UncheckActivator(ushort value)
		{
			CleanAssemblyAndSplitFunction(TileOenId.Switch, value);
		}

		#endregion


		#region Device specifics, communications with SW to carry out Serial and/or Ethernet

		/// <summary>
		/// Fader control states are the only ones requested at init.
		/// </summary>
		public override void PeformTileSpecificInit()
		{
			GetControlStates(RequestControlStates.Fader);
		}
		#endregion

		#region Display


		private void AddDisplayFunctions()
		{
			new TileLatchSwitchAssignerFunction("TileIsScreenStowedFunction", AssignerRegularity.Public, 0, 0, GetSwitch(SwitchElement.StowedSwitch), DisplayAs.Task);
		}
		#endregion

		//********* Test Mode **********

		private void AddTestModeFunctions()
		{
			TestMode testMode = Singleton<TestMode>.Instance;

			testMode.AddFunction(new TestPushSwitchFunction("TcrPowerTile.TestPushSwitchFunction.Standby.Switch", AssignerRegularity.Public, 0, 0));
			// The power test function uses the extra-LEDs variant, which is given 1 as its last
			// argument.
			testMode.AddFunction(new TestPushSwitchFunctionWithExtraLeds("TcrPowerTile.TestPushSwitchFunction.Power.Switch", AssignerRegularity.Public, 0, 0, 1));

			var stowedFunction = new TestPushSwitchFunction("TcrPowerTile.TestPushSwitchFunction.Stowed.Function", AssignerRegularity.Public, 0, 0);
			testMode.AddFunction(stowedFunction);
			// The stowed test function is also wrapped in a latch-switch control adaptor. The
			// adaptor itself is not stored.
			new TestModeLatchSwitchControlAdaptor("TcrPowerTile.TestLatchSwitch.Stowed.Control", AssignerRegularity.Public, 0, 0, stowedFunction);
		}
	}

#endregion

	internal class ConfigLoaderRegistryStream : IControlsFaderBackstopPfl
	{
		private readonly VectorScopeRegistryStream tile;
		private readonly int faderIndex;

		public ConfigLoaderRegistryStream(VectorScopeRegistryStream tile, int faderIndex)
		{
			this.tile = tile;
			this.faderIndex = faderIndex;
		}

		public void SetFaderBackstopPflEnable(bool enable)
		{
			// faderIndex is narrowed to a byte, so only values from 0 to 255 pass through
			// unchanged.
			tile.EnableControlAndSplitFunction((byte)faderIndex, enable);
		}

		public void SetFaderBackstopPflNotchPosition(int position)
		{
			// position is narrowed to ushort, so negative values wrap; e.g. -1 becomes 65535.
			tile.DisposeImageAndSplitFunction((byte)faderIndex, (ushort)position);
		}
	}
}
