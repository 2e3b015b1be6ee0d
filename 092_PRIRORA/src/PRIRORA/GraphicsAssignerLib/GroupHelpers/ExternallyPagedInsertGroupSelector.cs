using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GraphicsAssignerLib.GroupHelpers
{
  /// <summary>
  /// A version of the insert-a-b group selector which isn't paged by the external t board control;
  /// it must be stomped by another object as well.
  /// </summary>
  public class ExternallyPagedInsertGroupSelector : InsertGroupSelector
  {
    /// <summary>
    /// The effect function group to be presented.
    /// </summary>
    private string _effectFunctionGroup;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="insertGroupSpecifiers">
    /// Group specifiers to test in order for a match.
    /// </param>
    /// <param name="insertAActiveFunctionId">
    /// Function ID to replace - provided by insert A.
    /// </param>
    /// <param name="insertBActiveFunctionId">
    /// Function ID to replace - provided by insert B.
    /// </param>
    /// <param name="parentGroupName">
    /// The parent group from which the function must come.
    /// </param>
    /// <param name="swapPoint">
    /// The swap point to use.
    /// </param>
    /// <param name="blankGroup">
    /// The blank group to which we switch when there is no group to switch to for a slot.
    /// </param>
    /// <param name="effectPageEntries">
    /// Maps selection functions with function group IDs.
    /// </param>
    public ExternallyPagedInsertGroupSelector(
      FunctionGroupSpecifier[] insertGroupSpecifiers,
      NetworkFunctionId insertAActiveFunctionId, 
      NetworkFunctionId insertBActiveFunctionId, 
      string parentGroupName, 
      string swapPoint, 
      FunctionGroupId blankGroup,
      System.Collections.Generic.IEnumerable<EffectPageEntry> effectPageEntries)
      : base(insertGroupSpecifiers, insertAActiveFunctionId, insertBActiveFunctionId, parentGroupName, swapPoint, blankGroup)
    {
      // Create the selection functions.
      foreach (var fnDetail in effectPageEntries)
      {
        // Each function is held only through its registration, and it calls back into this
        // selector when pressed.
        new PageSelectionFunction(fnDetail.SelectionFunctionName, fnDetail.EffectFunctionGroup, this);
      }
    }


    /// <summary>
    /// Set the effect function group.
    /// </summary>
    /// <param name="effectFunctionGroup">
    /// The effect function group.
    /// </param>
    private void SelectPage(string effectFunctionGroup)
    {
      // Set the function group.
      this._effectFunctionGroup = effectFunctionGroup;

      // Apply it.
      this.ApplyGroup(null);
    }


    /// <summary>
    /// Finds the "correct" group for the specific SpecifierList entry and the current slot.
    /// </summary>
    /// <param name="pathFunctionGroupSpecifier">
    /// The function group specifier from the function manager with which to make a group name
    /// </param>
    /// <returns>
    /// The target function group.
    /// </returns>
    protected override string GetGroupName(FunctionGroupSpecifier pathFunctionGroupSpecifier)
    {
      // The specifier is ignored, so the group shown is whichever page was last selected. Until a
      // page is selected this is null.
      return this._effectFunctionGroup;
    }


    /// <summary>
    /// Respond to a new slot.
    /// </summary>
    /// <param name="insertFunctionGroupSpecifier">
    /// The insert function group specifier to apply.
    /// </param>
    /// <param name="rackSlotId">
    /// The newly changed rack slot ID.
    /// </param>
    protected override void SlotChanged(FunctionGroupSpecifier insertFunctionGroupSpecifier, EffectsRackSlotIdValueEventArgs rackSlotId)
    {
      // Changing the slot re-applies the currently selected page and does not pick a new page from
      // the slot.
      this.ApplyGroup(insertFunctionGroupSpecifier);
    }

    /// <summary>
    /// Maps a group with a selection function.
    /// </summary>
    public class EffectPageEntry
    {
      /// <summary>
      /// Backing store for the selection function name.
      /// </summary>
      private string _selectionFunctionName;


      /// <summary>
      /// Backing store for the effect function group.
      /// </summary>
      private string _effectFunctionGroup;

      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="selectionFunctionName">
      /// The name of the selection function.
      /// </param>
      /// <param name="effectFunctionGroup">
      /// The name of the effect function group.
      /// </param>
      public EffectPageEntry(string selectionFunctionName, string effectFunctionGroup)
      {
        this.SelectionFunctionName = selectionFunctionName;
        this.EffectFunctionGroup = effectFunctionGroup;
      }


      /// <summary>
      /// Gets the function name which will cause the page to change.
      /// </summary>
      public string SelectionFunctionName
      {
        get
        {
          return this._selectionFunctionName;
        }

        private set
        {
          this._selectionFunctionName = value;
        }
      }


      /// <summary>
      /// Gets the function group to which to switch when the selection function name is invoked.
      /// </summary>
      public string EffectFunctionGroup
      {
        get
        {
          return this._effectFunctionGroup;
        }

        private set
        {
          this._effectFunctionGroup = value;
        }
      }
    }

    /// <summary>
    /// A function which causes the blank function group to switch to the associated effect area group.
    /// </summary>
    private class PageSelectionFunction : AssignerFunction
    {
      /// <summary>
      /// Backing store property.
      /// </summary>
      private readonly string _functionGroupToSet;

      /// <summary>
      /// Backing store property.
      /// </summary>
      private readonly ExternallyPagedInsertGroupSelector _effectAreaPager;

      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="name">
      /// The name of the function.
      /// </param>
      /// <param name="functionGroupToSet">
      /// The function group to set when this function is invoked.
      /// </param>
      /// <param name="effectAreaPager">
      /// The object to invoke for a particular activation.
      /// </param>
      public PageSelectionFunction(string name, string functionGroupToSet, ExternallyPagedInsertGroupSelector effectAreaPager)
        : base(
          name,
          AssignerRegularity.ASSIGNER_REG_MODE_METER,
          0,
          0,
          DisplayAs.DISPLAY_AS_SWITCH,
          null,
          InputValidity.WRITE_VALID,
          OutputValidity.NOT_VALID,
          DisplayUnits.NO_UNITS,
          LedColourType.LED_COLOUR_DEFAULT,
          true)
      {
        this._functionGroupToSet = functionGroupToSet;
        this._effectAreaPager = effectAreaPager;
      }


      /// <summary>
      /// Abstract method which specific implementations can override.
      /// </summary>
      /// <param name="e">
      /// The event of which the input method is notified.
      /// </param>
      protected override void Input(ValueEventArgs e)
      {
        // Input that is not a switch value is logged as an error and ignored.
        var switchValue = e as SwitchValueEventArgs;

        // Report malformed request
        if (null == switchValue)
        {
          InsertGroupSelector.Trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "PageSelectionFunction received input of wrong type: {0}", e);
          return;
        }

        // Check the request was a 'set' or 'toggle', and push through to command handlers, otherwise, ignore.
        if (switchValue.SwitchValue == SwitchEventType.BUTTON_FUNCTION_SET
            || switchValue.SwitchValue == SwitchEventType.TOGGLE_FUNCTION_TOGGLE)
        {
          // Both set and toggle select the page, so a toggle never deselects it. All other switch
          // events are ignored.
          this._effectAreaPager.SelectPage(_functionGroupToSet);
        }
      }
    }
  }
}
