using System;

namespace PRIRORA.GraphicsAssignerLib.Groups {
  using AssignerGroups;
  using NetworkTypes;
  using UIConfig;
  using Query;
  using AssignerLib;
  using DisplayUtils;
  using Functions;
  using UtilsLib;
  /// <summary>
  /// Responsible for the functions with a regularity of
  /// Query.
  /// These now map the current query function group based on query results.
  /// </summary>
  public class QueryFunctionGroup : FunctionGroup
  {
    /// <summary>
    /// The regular to replace with the accordingly named data point from QueriedPath.
    /// </summary>
    public const int ReplaceIndex = -1;


    /// <summary>
    /// Replace index with index from QueriedPath and prefix function list name with name of regularity from QueriedPath.
    /// </summary>
    public const int ReplaceIndexAndPrefixName = -2;


    /// <summary>
    /// Prefix function list name with name of regularity from QueriedPath.
    /// </summary>
    public const int PrefixName = -3;


    /// <summary>
    /// The regular to replace with the associated regular of QueriedPath.
    /// </summary>
    public const int ReplaceRegular = -1;


    /// <summary>
    /// The regularity to replace with the regularity of the other path in the query result.
    /// </summary>
    public const AssignerRegularity ReplaceRegularity = AssignerRegularity.ASSIGNER_REG_NONE;

    /// <summary>
    /// Value indicating whether the source bank is the active bank.
    /// </summary>
    private static bool _isSourceActive;

    /// <summary>
    /// Value indicating whether the dest bank is the active bank.
    /// </summary>
    private static bool _isDestActive;

    /// <summary>
    /// Value indicating if the UI has been registered.
    /// </summary>
    private static bool _uiRegistered;

    /// <summary>
    /// Raised when a VCA mode control changes the shared source or dest flags.
    /// </summary>
    private static event Action VcaModeChanged;

    /// <summary>
    /// The path which is the source.
    /// </summary>
    private RegularAndRegularity _queryResultSource;


    /// <summary>
    /// The path which is the dest.
    /// </summary>
    private RegularAndRegularity _queryResultDest;


    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="functionGroupId">
    /// The function group ID.
    /// </param>
    /// <param name="queryEvents">
    /// Interface on which we expect to receive query events.
    /// </param>
    public QueryFunctionGroup(FunctionGroupId functionGroupId, IHandlesQueryEvents queryEvents)
      : base(functionGroupId)
    {
      // This subscription is never removed, so the query events source keeps this group alive.
      queryEvents.OnQueryResultEvent += this.HandleQueryResult;
      VcaModeChanged += () => { lock (GroupManager.GroupContentLock) { this.ApplyContainedFunctionsToAllControlGroups(); } };
      RegisterDockingPane();
    }


    /// <summary>
    /// Register the docking pane holding the F and F switches.
    /// </summary>
    private void RegisterDockingPane()
    {
      // The static flag makes sure the two VCA mode controls are created only once, however many
      // query groups are built.
      if (!_uiRegistered)
      {
        _uiRegistered = true;
        var vcaButtons = new[]
                           {
                             AssignerRegularity.ASSIGNER_REG_MAIN_OUT,
                             AssignerRegularity.ASSIGNER_REG_AUX_OUT
                           };

        // Create a pair of VCA controls which each send one of the regulars of the query function 
        // group to become active.
        for (int i = 0; i < vcaButtons.Length; ++i)
        {
          var allowedRegularity = vcaButtons[i];
          var controlId = $"QueryFunctionGroup.VcaControl.{allowedRegularity}";
          var fnName = $"VcaQueryMode{allowedRegularity}";

          var ctrl = new AutoEventAssignerControl(controlId, AssignerRegularity.ASSIGNER_REG_VCA_MODE, 0, 0);
          // The lambda captures this first instance, but it writes only static fields, so the
          // source and destination flags are shared by every query group.
          ctrl.DisplayChanged += (s, e) => { this.UpdateActiveState(e, allowedRegularity); };

          // The control is bound by function name at ASSIGN regularity, regular 0, index 0.
          AssignerLib.Assigner.TheAssigner.AssignByName(ctrl, fnName, AssignerRegularity.ASSIGNER_REG_ASSIGN, 0, 0, AssignerFunctionLocation.ASSIGNER_CURRENT_APP);
        }
      }
    }


    /// <summary>
    /// Update active state of source or dest regular.
    /// </summary>
    /// <param name="value">
    /// Value report by the control, LED usually.
    /// </param>
    /// <param name="regularityToSet">
    /// The regularity to set as active.
    /// </param>
    private void UpdateActiveState(ValueEventArgs value, AssignerRegularity regularityToSet)
    {
      // Only LED values change the state. Other value types are ignored.
      var ledValue = value as LedValueEventArgs;
      if (null == ledValue)
      {
        return;
      }

      // Any LED state other than off counts as active.
      var val = ledValue.LedStatus != LedStatus.LED_OFF;

      switch (regularityToSet)
      {
        // The MAIN_OUT button drives the source flag and the AUX_OUT button drives the destination
        // flag, even though both checks below test the source regularity.
        case AssignerRegularity.ASSIGNER_REG_MAIN_OUT:
          _isSourceActive = val;
          break;
        case AssignerRegularity.ASSIGNER_REG_AUX_OUT:
          _isDestActive = val;
          break;
        default:
          PriroraAssert.Assert(false, "Unexpected regularity for F&F Vca Control changed");
          break;
      }

      VcaModeChanged?.Invoke();
    }


    /// <summary>
    /// Respond to query result event.
    /// </summary>
    /// <param name="queryResult">
    /// The result of the query.
    /// </param>
    private void HandleQueryResult(QueryResult queryResult)
    {
      // The paths are cleared and refilled under the group content lock, so that mapping never
      // sees a half-updated source and destination pair.
      lock (GroupManager.GroupContentLock)
      {
        this._queryResultSource = null;
        this._queryResultDest = null;

        var fgReg = new RegularAndRegularity(this.Id.Regularity, this.Id.Regular);

        // A null result or an unroutable pair leaves both paths null. MapFunctionId then yields
        // NoFunctionId for every function.
        QueryUtils.DetermineSourceAndDestination(queryResult, fgReg, out _queryResultSource, out _queryResultDest);
        this.ApplyContainedFunctionsToAllControlGroups();
      }
    }


    /// <summary>
    /// Obtain the mapped regularity and regular for the old main and aux pan and level functions.
    /// </summary>
    /// <param name="sourcePath">
    /// The source regularity and regular.
    /// </param>
    /// <param name="destPath">
    /// The dest regularity and regular.
    /// </param>
    /// <param name="functionLocation">
    /// The location.
    /// </param>
    /// <returns>
    /// The mapped <see cref="NetworkFunctionId"/>.
    /// </returns>
    private NetworkFunctionId GetMainAndAuxFunctionId(RegularAndRegularity sourcePath, RegularAndRegularity destPath, AssignerFunctionLocation functionLocation)
    {
      // Only called when the destination is a VCA, so the fallback is that VCA's fader gain.
      PriroraAssert.Assert(destPath.Regularity == AssignerRegularity.ASSIGNER_REG_VCA, "Vca control is only applicable for vca paths");
      var functionName = "FaderGain";
      if ((_isSourceActive && sourcePath.Regularity == AssignerRegularity.ASSIGNER_REG_MAIN_OUT)
        || (_isDestActive && sourcePath.Regularity == AssignerRegularity.ASSIGNER_REG_AUX_OUT))
      {
        // Uses the query result fields rather than the parameters. For example, a MAIN_OUT source
        // gives "ASSIGNER_REG_MAIN_OUTRouteGain", addressed at the destination, with the source
        // regular as the index.
        functionName = $"{_queryResultSource.Regularity}RouteGain";

        return new NetworkFunctionId(functionName, 
          _queryResultDest.Regularity, _queryResultDest.Regular, _queryResultSource.Regular, functionLocation);
      }

      return new NetworkFunctionId(functionName, destPath.Regularity, destPath.Regular, 0, functionLocation);
    }


    /// <summary>
    /// Obtain a value indicating whether this regularity should use the main and aux regular functions for the source path.
    /// </summary>
    /// <param name="regularity">
    /// The regularity to check.
    /// </param>
    /// <returns>
    /// A value indicating whether the regularity should be mapped using the main and aux function logic.
    /// </returns>
    private bool ShouldReplaceWithMainAndAuxFunction(AssignerRegularity regularity)
    {
      // Without the VCA control option, VCA destinations use the normal gain mapping.
      if (!Options.Options.HasVcaControl)
      {
        return false;
      }

      return regularity == AssignerRegularity.ASSIGNER_REG_VCA;
    }


    /// <summary>
    /// Maps a function id from the group onto the paths of the current query result.
    /// </summary>
    /// <param name="functionIdFromGroup">The raw function Id.</param>
    /// <returns>The mapped function id</returns>
    protected override NetworkFunctionId MapFunctionId(NetworkFunctionId functionIdFromGroup)
    {
      // With no resolved source and destination, every query function maps to nothing.
      if (null == _queryResultSource || null == _queryResultDest)
      {
        return NoFunctionId;
      }

      var functionName = functionIdFromGroup.Name;
      var regularity = _queryResultSource.Regularity;
      var regular = _queryResultSource.Regular;
      var index = functionIdFromGroup.Index;
      // The index may be changed by the cases below. The original index stays in this variable so
      // the final checks can detect the magic markers.
      var magicIndex = functionIdFromGroup.Index;

      switch (functionIdFromGroup.Name)
      {
        case "QueryGainFunction()":
          // A VCA destination with VCA control enabled takes the main or aux route gain path
          // instead of the per-bus check.
          if (this.ShouldReplaceWithMainAndAuxFunction(_queryResultDest.Regularity))
          {
            return this.GetMainAndAuxFunctionId(_queryResultSource, _queryResultDest, functionIdFromGroup.Location);
          }

          if (PathRegularityConfig.HasPerBusLevelAsBusRoutingDest(_queryResultDest.Regularity))
          {
            functionName = "RouteGain";
          }
          else
          {
            // A destination without per-bus level shows only its regularity colour, so the gain
            // control displays colour and no value.
            return new NetworkFunctionId(CommonTempestFunctionStore.GetColourFunctionId(ColourConstants.GetRegularityColour(_queryResultDest.Regularity)), AssignerFunctionLocation.ASSIGNER_CURRENT_APP);
          }

          break;
        case "QueryRouteInFunction()":
          if (PathRegularityConfig.IsVca(_queryResultDest.Regularity))
          {
            functionName = "FaderGrouping";
            // Fader grouping on a VCA is parameterised by the VCA regular, which is filled into
            // the index below.
            magicIndex = QueryFunctionGroup.ReplaceIndex;
          }
          else
          {
            functionName = "RouteIn";
          }

          break;
        case "QueryPanLeftRightFunction()":
          if (!PathRegularityConfig.HasPerBusPanAsBusRoutingDest(_queryResultDest.Regularity))
          {
            return NoFunctionId;
          }

          // The pan functions use the destination-specific name and index. For example, an AUX_OUT
          // destination at regular 3 gives "ASSIGNER_REG_AUX_OUTPanLeftRight" with index 3 on the
          // source path.
          magicIndex = QueryFunctionGroup.ReplaceIndexAndPrefixName;
          functionName = "PanLeftRight";

          break;
        case "QueryPanWidthFunction()":
          if (!PathRegularityConfig.HasPerBusPanAsBusRoutingDest(_queryResultDest.Regularity))
          {
            return NoFunctionId;
          }

          magicIndex = QueryFunctionGroup.ReplaceIndexAndPrefixName;
          functionName = "PanWidth";

          break;
        case "Colour.PanPage.QueryPanLeftRightFunction()":
        case "Colour.GainPage.QueryPanLeftRightFunction()":
        case "Colour.PanPage.QueryPanWidthFunction()":
        case "Colour.GainPage.QueryPanWidthFunction()":
          if (!PathRegularityConfig.HasPerBusPanAsBusRoutingDest(_queryResultDest.Regularity))
          {
            return NoFunctionId;
          }

          // Colour variants are global functions at ASSIGN regularity, regular 0, index 0. The
          // group's own name is kept.
          regular = 0;
          regularity = AssignerRegularity.ASSIGNER_REG_ASSIGN;
          index = 0;

          break;
      }

      // Functions with a concrete regularity, a concrete regular and no magic index are passed
      // through unchanged. Note that ReplaceIndex and ReplaceRegular share the value -1.
      if (functionIdFromGroup.Regularity != AssignerRegularity.ASSIGNER_REG_NONE &&
          functionIdFromGroup.Regular != QueryFunctionGroup.ReplaceRegular &&
          magicIndex != QueryFunctionGroup.ReplaceIndex &&
          magicIndex != QueryFunctionGroup.ReplaceIndexAndPrefixName &&
          magicIndex != QueryFunctionGroup.PrefixName)
      {
        // This isn't a magic function from the query, so just return whatever it was.
        return functionIdFromGroup;
      }

      // Fill out details from the query
      if (magicIndex == QueryFunctionGroup.ReplaceIndex || magicIndex == QueryFunctionGroup.ReplaceIndexAndPrefixName)
      {
        // The function or mapping is parameterised by the index.
        index = _queryResultDest.Regular;
      }

      // The prefix is the enum's ToString name, so renaming an enum member changes the function
      // name that is looked up.
      if (magicIndex == QueryFunctionGroup.ReplaceIndexAndPrefixName || magicIndex == QueryFunctionGroup.PrefixName)
      {
        // The function name is prefixed by the specific regularity
        functionName = _queryResultDest.Regularity.ToString() + functionName;
      }

      // The address is the source path unless a case above overrode it. The location always comes
      // from the group's function.
      return new NetworkFunctionId(functionName, regularity, regular, index, functionIdFromGroup.Location);
    }
  }
}
