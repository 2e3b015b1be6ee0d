using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;
using Options;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlSurfaceInfo;

/// <summary>
/// Singleton class encapsulating test mode (often referred to as Whack a Mole) for intelligent tiles. 
/// </summary>
public class TileTestMode : Singleton<TileTestMode>
{
    private readonly TestModeFunction _testModeFunction;

    public TileTestMode()
    {
        // Created before the switches and commands so the command handlers always have a function
        // to send to.
        _testModeFunction = new TestModeFunction("TileTestMode", AssignerRegularity.Tenth, 0, 0);
        ConfigureTestModeSwitches(AssignerRegularity.Tenth, 0);

        CmdLevel level = new CmdLevel("TEST", "Tile test mode commands");
        level.AddCmd(new Cmd("Off", "Disable Test Mode", TestModeOffCmd));
        level.AddCmd(new Cmd("Test", "Enable Interactive Test Mode", TestModeTestCmd));
        level.AddCmd(new Cmd("Soak", "Enable Soak Test Mode", TestModeSoakCmd));
        level.AddCmd(new Cmd("Mole", "Enable Whack-A-Mole Test Mode", TestModeMoleCmd));

        // Nested under TileConfig, a level that is found or created, so the commands sit beside
        // other tile configuration diagnostics.
        Singleton<Interp>.Instance.FindOrAddLevel("TileConfig", "Tile config diagnostics").AddCmd(level);
    }

    private static readonly SeverityTraceSource _trace = new("TileTestMode", SourceLevels.Information);

    #region Enumerated values

    /// <summary>
    /// Configure the input/output relations to allow changes in the test mode logic to cascade through intelligent logic protocols.
    /// </summary>
    private void ConfigureTestModeSwitches(AssignerRegularity regularity, int index)
    {
        // Each switch links one switch name to one TileTestModeType value on the shared
        // TileTestMode function, so setting a switch sets the mode.
        new EnumToSwitch<TileTestModeType>("TileTestMode", regularity, index, 0, "TileTestOff", new[] { @"Off" }, TileTestModeType.Off,
            AssignerFunctionLocation.CircuitCard);

        new EnumToSwitch<TileTestModeType>("TileTestMode", regularity, index, 0, "TileTestOn", new[] { @"Test" }, TileTestModeType.Test,
            AssignerFunctionLocation.CircuitCard);

        new EnumToSwitch<TileTestModeType>("TileTestMode", regularity, index, 0, "TileTestSoak", new[] { @"Soak" }, TileTestModeType.Soak, AssignerFunctionLocation.CircuitCard);

        // Whack a Mole accepts three display labels, while each other mode has one.
        new EnumToSwitch<TileTestModeType>("TileTestMode", regularity, index, 0, "TileTestMole", new[] { @"Mole", @"WhckMole", @"Whack a Mole" },
            TileTestModeType.WhackAMole,
            AssignerFunctionLocation.CircuitCard);
    }

    #endregion

    /// <summary>
    /// Dummy method called to force creation of the singleton.
    /// </summary>
    public void Init() { }

    #region Command interpreter command support

    /// <summary>
    /// Handles the 'OFF' command to switch off tile test mode.
    /// Sends a 'Off' quality type to the appropriate 'TileTestMode' indicator, indicator will then initiate
    /// required functions for Tile Test mode control
    /// </summary>
    private void TestModeOffCmd()
    {
        // Set in the constructor and never cleared, so this check never fails once the object
        // exists.
        if(_testModeFunction != null)
        {
            _testModeFunction.SendToDisplays(new EnumValueEventArgs<TileTestModeType>(TileTestModeType.Off));
        }
    }

    /// <summary>
    /// Handles the 'TEST' command to switch into tile test mode.
    /// Sends a 'Test' quality type to the appropriate 'TileTestMode' indicator, indicator will then initiate
    /// required functions for Tile Test mode control
    /// </summary>
    private void TestModeTestCmd()
    {
        if(_testModeFunction != null)
        {
            _testModeFunction.SendToDisplays(new EnumValueEventArgs<TileTestModeType>(TileTestModeType.Test));
        }
    }

    /// <summary>
    /// Handles the 'SOAK' command to switch into tile test mode.
    /// Sends a 'Soak' quality type to the appropriate 'TileTestMode' indicator, indicator will then initiate
    /// required functions for Tile Test mode control
    /// </summary>
    private void TestModeSoakCmd()
    {
        if(_testModeFunction != null)
        {
            _testModeFunction.SendToDisplays(new EnumValueEventArgs<TileTestModeType>(TileTestModeType.Soak));
        }
    }

    /// <summary>
    /// Handles the 'MOLE' command to switch into tile test mode.
    /// Sends a 'WhackAMole' quality type to the appropriate 'TileTestMode' indicator, indicator will then initiate
    /// required functions for Tile Test mode control
    /// </summary>
    private void TestModeMoleCmd()
    {
        if(_testModeFunction != null)
        {
            _testModeFunction.SendToDisplays(new EnumValueEventArgs<TileTestModeType>(TileTestModeType.WhackAMole));
        }
    }
    #endregion

    /// <summary>
    /// Internal class supports the protocol logic for all of the test mode commands that assigns a enumerated type based on the test mode.
    /// </summary>
    private class TestModeFunction(string name, AssignerRegularity regularity, int index, int tileId) : AssignerFunction(name, regularity, index, tileId,
        DisplayAs.Quality, new EnumValueEventArgs<TileTestModeType>(TileTestModeType.Off), InputValidity.Valid, OutputValidity.Valid, DisplayUnits.Off, LedColourType.White, true)
    {
        /// <summary>
        /// Input that is not a TileTestModeType value is logged and dropped, leaving the current
        /// mode unchanged.
        /// </summary>
        protected override void Input(ValueEventArgs e)
        {
            if(e is not EnumValueEventArgs<TileTestModeType> testModeValueEventArgs)
            {
                _trace.TraceEvent(TraceEventType.Error, 0, @"Input received value of unsupported type {0}", e.GetType());
                return;
            }

            _trace.TraceEvent(TraceEventType.Information, 0, @"About to apply tile test mode: {0}.", testModeValueEventArgs.EnumValueName);
            // Passing the value to the displays is what reaches each TileAssignment monitor and
            // triggers its test mode handling.
            SendToDisplays(testModeValueEventArgs);
        }
    }
}
