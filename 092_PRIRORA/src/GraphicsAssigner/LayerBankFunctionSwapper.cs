namespace GraphicsAssigner
{
  using System;
  using System.Diagnostics;
  using PRIRORA.NetworkTypes;
  using PRIRORA.Severity;
  using PRIRORA.RalneRen.Platform.ConsoleHardwareConfiguration;
  using PRIRORA.RalneRen.Platform.SettingsViewer;

  /// <summary>
  /// Assigns the layer bank setting function of a bay to its selected layer bank control,
  /// depending on the application network mode.
  /// </summary>
  internal class LayerBankFunctionSwapper
  {
    /// <summary>
    /// Severity trace source for this class.
    /// </summary>
    private static readonly SeverityTraceSource TraceLog = new SeverityTraceSource("LayerBankFunctionSwapper", SourceLevels.Information);

    /// <summary>
    /// The bay regular of the control.
    /// </summary>
    private readonly int _bayRegular;

    /// <summary>
    /// The selected layer bank control.
    /// </summary>
    private readonly ControlId _controlId;

    /// <summary>
    /// The current application network mode.
    /// </summary>
    private AppNetworkMode _appMode;

    /// <summary>
    /// The index of the function to assign.
    /// </summary>
    private int _functionIndex;

    /// <summary>
    /// The bay regular of the function to assign.
    /// </summary>
    private int _assignedBayRegular;

    /// <summary>
    /// The connection index reported by the application mode data.
    /// </summary>
    private int? _connectionIndex;


    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="bayRegular">
    /// The bay regular of the control.
    /// </param>
    public LayerBankFunctionSwapper(int bayRegular)
    {
      // The assigned bay starts as the control's own bay until UpdateTileId moves it to another
      // bay.
      _bayRegular = bayRegular;
      _assignedBayRegular = bayRegular;
      // The control always belongs to this bay at regular 0. Only the function side changes with
      // the mode or the tile.
      _controlId = new ControlId("SelectedLayerBankCtrl", AssignerRegularity.ASSIGNER_REG_BAY, _bayRegular, 0);
      // The swapper subscribes first and then applies the current mode at once, so it is correct
      // from construction onward. The handler is never unsubscribed, so the settings viewer keeps
      // this instance alive.
      AppNetworkModeSettingsViewer.TheSettingsViewer.AppModeData.ValueChanged += HandleAppModeChanged;
      HandleAppModeChanged(this, EventArgs.Empty);
    }


    /// <summary>
    /// Respond to a change of the application mode data.
    /// </summary>
    /// <param name="sender">
    /// Unused.
    /// </param>
    /// <param name="e">
    /// Unused.
    /// </param>
    private void HandleAppModeChanged(object sender, EventArgs e)
    {
      // Null mode data is ignored, and the previous mode and assignment stay in place.
      var modeData = AppNetworkModeSettingsViewer.TheSettingsViewer.AppModeData.ModeDataValue;
      if (modeData != null)
      {
        _connectionIndex = modeData.ConnectionIndex;
        _appMode = modeData.Mode;
        // This trace runs before UpdateAssignment, so the function index it prints is the previous
        // one, not the one about to be assigned.
        TraceLog.TraceEvent(TraceEventType.Information, 0, "Set AppMode to {0} for bay {1}. Server function index is {2}", modeData.Mode, _bayRegular, _functionIndex);
        UpdateAssignment();
      }
    }


    /// <summary>
    /// Assign the function of the bay which holds the given tile.
    /// </summary>
    /// <param name="tileId">
    /// The tile ID.
    /// </param>
    public void UpdateTileId(int tileId)
    {
      // An unknown tile leaves the current assignment unchanged and only logs an error.
      int? bayRegular = ConsoleHardwareConfigStore.GetBayRegularFromTileId(tileId);
      if (!bayRegular.HasValue)
      {
        TraceLog.TraceEvent(TraceEventType.Error, 0, "LayerBankFunctionSwapper: Cannot create for tile with ID 0x{0:x4} as cannot find bay regular!", tileId);
        return;
      }

      TraceLog.TraceEvent(TraceEventType.Verbose, 0, $"UpdateTileId bay {_bayRegular} is assigning {bayRegular.Value}");
      _assignedBayRegular = bayRegular.Value;
      UpdateAssignment();
    }


    /// <summary>
    /// Assign the layer bank setting function appropriate to the current mode.
    /// </summary>
    private void UpdateAssignment()
    {
      // With no connection index the default is 1. For example, a missing index in networked mode
      // gives index 1001.
      _functionIndex = _connectionIndex ?? 1;

      if (_appMode == AppNetworkMode.APP_MODE_STANDALONE)
      {
        AssignFunction(new FunctionId("LayerBankSetting", AssignerRegularity.ASSIGNER_REG_BAY, _assignedBayRegular, _functionIndex));
        return;
      }

      // Networked functions use index 1000 higher than standalone ones. For example, connection
      // index 2 gives function index 1002.
      if (_appMode == AppNetworkMode.APP_MODE_NETWORKED)
      {
        _functionIndex += 1000;
        AssignFunction(new FunctionId("LayerBankSetting", AssignerRegularity.ASSIGNER_REG_BAY, _assignedBayRegular, _functionIndex));
        return;
      }

      // In any other mode the control is cleared by assigning NoFunction from the current app.
      PRIRORA.AssignerLib.Assigner.TheAssigner.AssignById(
        _controlId,
        AssignerControlLocation.ASSIGNER_CONTROL_CURRENT_APP,
        PRIRORA.AssignerLib.Assigner.TheAssigner.NoFunction.Id,
        AssignerFunctionLocation.ASSIGNER_CURRENT_APP);
    }


    /// <summary>
    /// Assign the given function to the selected layer bank control.
    /// </summary>
    /// <param name="functionId">
    /// The function to assign.
    /// </param>
    private void AssignFunction(FunctionId functionId)
    {
      TraceLog.TraceEvent(TraceEventType.Verbose, 0, $"Assigning LayerBankSetting regular {functionId.Regular}, to {_controlId.Name} regular {_bayRegular}");
      // The control is local (current app), but the function is looked up in the server app.
      PRIRORA.AssignerLib.Assigner.TheAssigner.AssignById(
        _controlId,
        AssignerControlLocation.ASSIGNER_CONTROL_CURRENT_APP,
        functionId,
        AssignerFunctionLocation.ASSIGNER_SERVER_APP);
    }
  }
}
