using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.ControlSurfaceInfo;

/// <summary>
/// Encapsulates logic for tile controls and indicators
/// </summary>
public abstract class TileAssignment
{
    #region Assigner

    /// <summary>
    /// Each instance subscribes its own monitor control, so every tile reacts to test mode changes
    /// without TileInfo relaying them.
    /// </summary>
    protected TileAssignment(int tileId)
    {
        _tileId = tileId;

        EventAssignerControl control = new EventAssignerControl(@"TileAssignment Test Mode Monitor", AssignerRegularity.Tenth, 0, tileId);
        control.DisplayChanged += OnTestModeChanged;
        // Control room core family systems take the test mode from the circuit card; others use
        // hybrid test point 3.
        AssignerFunctionLocation functionLocation = Options.Options.IsControlRoomCoreFamily ? AssignerFunctionLocation.CircuitCard : AssignerFunctionLocation.HybridTestPoint3;
        AssignerLib.Assigner.TheAssigner.AssignByName(control, @"TileTestMode", AssignerRegularity.Tenth, 0, 0, functionLocation);
    }

    #endregion

    #region Private members

    private static readonly SeverityTraceSource _trace = new("TileAssignment", SourceLevels.Information);

    private bool _inTestMode;

    private readonly int _tileId;

    #endregion

    #region Test mode support

    /// <summary>
    /// True if the tile is in test mode.
    /// </summary>
    protected bool InTestMode
    {
        get => _inTestMode;
        private set
        {
            _inTestMode = value;
        }
    }

    /// <summary>
    /// Event handler registered by the constructor on the tile test mode control. When the test mode changes,
    /// the tile goes into or out of test mode and its assignment is done again.
    /// </summary>
    private void OnTestModeChanged(object sender, ValueEventArgs e)
    {
        if (e is EnumValueEventArgs<TileTestModeType> testModeValueEventArgs)
        {
            bool goingIntoTestMode = testModeValueEventArgs.EnumValue != TileTestModeType.Off;
            // Moving between two non-Off modes, such as Test to Soak, does not change InTestMode,
            // so no reassignment happens then.
            if (goingIntoTestMode != InTestMode)
            {
                InTestMode = goingIntoTestMode;

                _trace.TraceEvent(TraceEventType.Information, $@"Tile 0x{_tileId:x4} going {(goingIntoTestMode ? @"into" : @"out of")} test mode.");

                // Runs after InTestMode is updated so the subclass sees the new state while it
                // configures the tile.
                DoAssignment();
            }
        }
    }

    #endregion

    /// <summary>
    /// Abstract method subclasses use for configuration.
    /// </summary>
    protected abstract void DoAssignment();
}
