using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;
using Options;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.ControlSurfaceInfo;

/// <summary>
/// Maintains a singleton list of tiles in the system
/// </summary>
public class TileInfo
{
    /// <summary>
    /// Delegate used to configure a newly detected tile
    /// </summary>
    public delegate TileAssignment TileAddedCallback(TileValueEventArgs tile);

    /// <summary>
    /// Fires when the tile list is received for the first time.
    /// </summary>
    public event EventHandler Configure;

    /// <summary>
    /// Called by intelligent tiles to register a delegate to create tile controls and indicators.
    /// </summary>
    /// <param name="tileType"></param>
    /// <param name="callback"></param>
    public void RegisterTileAddedCallback(TileType tileType, TileAddedCallback callback)
    {
        // Only the first callback registered for a tile type is kept; later registrations for that
        // type are silently ignored.
        lock(_syncRoot)
        {
            if(!_tileAddedCallbacks.ContainsKey(tileType))
            {
                _tileAddedCallbacks.Add(tileType, callback);
            }
        }
    }

    /// <summary>
    /// Constructor for singleton instance. 
    /// </summary>
    /// <param name="foundReturningTileAction">Action to call when a tile is found that was previously added.</param>
    public TileInfo(Action<ServerLocation> foundReturningTileAction)
    {
        // Commands and the test mode singleton are set up before any tile list can arrive, so
        // tiles assigned later find the test mode controls already present.
        InitCommands();
        // Force making the Tile Test Mode controls and indicators now
        Singleton<TileTestMode>.Instance.Init();

        _foundReturningTileAction = foundReturningTileAction;
    }

    #region Private members

    /// <summary>
    /// Keyed by tile ID. A tile stays here once added, which is how a later list marks it as
    /// returning.
    /// </summary>
    private readonly Dictionary<int, TileAssignment> _tiles = new();
    private readonly object _syncRoot = new();
    private readonly Dictionary<TileType, TileAddedCallback> _tileAddedCallbacks = new();
    private bool _configureRaised;
    private readonly Action<ServerLocation> _foundReturningTileAction;

    #endregion

    /// <summary>
    /// This trace source uses its default level, unlike the Information level set in the other
    /// classes.
    /// </summary>
    private static SeverityTraceSource _trace = new("TileInfo");

    #region Command interpreter support

    private void InitCommands()
    {
        CmdLevel level = new CmdLevel("TileInfo", "Tile info diagnostics");
        level.AddCmd(new Cmd("MONitor", "Assign the tile monitor", MonitorCmd));
        level.AddCmd(new Cmd("SHOW", "Show the tile list", ShowCmd));
        Singleton<Interp>.Instance.AddCmd(level);
    }

    private void MonitorCmd()
    {
        MonitorControlSurfaceTiles();
    }

    private void ShowCmd()
    {
        Console.WriteLine(@"TileId");
        // Reads _tiles without taking _syncRoot, so it can run while a tile list is being
        // processed.
        foreach (KeyValuePair<int, TileAssignment> kvp in _tiles)
        {
            Console.WriteLine(@$"{kvp.Key,-8}");
        }
    }
    
    #endregion

    #region Assigner

    /// <summary>
    /// Method used to assign the input that diagnostics and some other programs use to observe tiles.
    /// </summary>
    public void MonitorControlSurfaceTiles()
    {
        EventAssignerControl control = new EventAssignerControl(@"Tile Information Monitor", AssignerRegularity.Tenth, 0, 0);
        control.DisplayChanged += OnTileInformationChanged;
        // Outside the control room core family, the tile list is taken from the test location
        // instead of the circuit card.
        AssignerFunctionLocation functionLocation = Options.Options.IsControlRoomCoreFamily ? AssignerFunctionLocation.CircuitCard : AssignerFunctionLocation.Test;
        AssignerLib.Assigner.TheAssigner.AssignByName(control, @"Tile Information", AssignerRegularity.Tenth, 0, 0, functionLocation);
    }
    #endregion

    /// <summary>
    /// Handles an event from the Tile Information Monitor assigner control. When the control is triggered with tile configuration information,
    /// runs the CheckAndAddTiles method in a task to update our list of tiles.
    /// </summary>
    private void OnTileInformationChanged(object sender, ValueEventArgs e)
    {
        // Tile set-up runs on a pool thread so callbacks do not block the assigner's event
        // delivery; _syncRoot keeps overlapping lists from being processed at once.
        Task.Run(() => CheckAndAddTiles(e));
    }

    /// <summary>
    /// Helper function to gather tile and other configuration information.
    /// </summary>
    private void CheckAndAddTiles(ValueEventArgs e)
    {
        try
        {
            ThreadManager.AddAndSetDebugName("CheckAndAddTilesTask");

            lock(_syncRoot)
            {
                if (e is TileListValueEventArgs tileList)
                {
                    _trace.TraceEvent(TraceEventType.Information, 0, "CHECKING FOR TILES....");
                    // Configure is raised once, on the first tile list, before any tile callback
                    // runs, so handlers can prepare before the first tiles are set up.
                    if (!_configureRaised)
                    {
                        Configure?.Invoke(this, EventArgs.Empty);
                        _configureRaised = true;
                    }
                    bool tileFound = false;
                    foreach (TileValueEventArgs tileInfo in tileList.TileList)
                    {
                        // A tile whose callback failed or had no registered callback is never
                        // added, so it is tried again on every later list.
                        if (!_tiles.ContainsKey(tileInfo.TileId))
                        {
                            if (_tileAddedCallbacks.ContainsKey(tileInfo.TileType))
                            {
                                _trace.TraceEvent(TraceEventType.Information, 0, @"Configuring tile ID:{0} Type:{1}...", tileInfo.TileId, tileInfo.TileType);
                                TileAssignment tileAssignment = _tileAddedCallbacks[tileInfo
                                    .TileType].Invoke(tileInfo);
                                // A null result from a callback means set-up failed; the tile is
                                // not recorded.
                                if (tileAssignment != null)
                                {
                                    _tiles.Add(tileInfo.TileId, tileAssignment);
                                }
                                else
                                {
                                    _trace.TraceEvent(TraceEventType.Error, 0, "Configuring tile ID:{0} Type:{1} failed.", tileInfo.TileId, tileInfo.TileType);
                                }
                            }
                            else
                            {
                                _trace.TraceEvent(TraceEventType.Information, 0, "No method registered to configure tile Type:{0}", tileInfo.TileType);
                            }
                        }
                        else
                        {
                            _trace.TraceEvent(TraceEventType.Information, 0, "Tile ID:{0} Type{1} returns.", tileInfo.TileId, tileInfo.TileType);
                            // Several returning tiles in one list still cause only one call to the
                            // returning tile action.
                            tileFound = true;
                        }
                    }

                    if (tileFound)
                    {
                        // Runs while _syncRoot is held, so this action must not block waiting on
                        // another tile list.
                        _foundReturningTileAction?.Invoke(ServerLocation.LocationManager);
                    }

                    _trace.TraceEvent(TraceEventType.Information, 0, @"TILE CHECKING DONE.");
                }
            }
        }
        catch(Exception ex)
        {
            _trace.TraceEvent(TraceEventType.Error, 0, "CheckAndAddTilesTask {0}", ex);
            // The exception is always logged, but it is rethrown only when unhandled exceptions
            // are set to end the process; otherwise the task ends quietly.
            if(ProcessUtil.UnhandledExceptionsTerminateProcess) throw;
        }
        finally
        {
            // Runs on every path, including a rethrow, so the pool thread never keeps this debug
            // name.
            ThreadManager.ClearDebugName();
        }
    }
}
