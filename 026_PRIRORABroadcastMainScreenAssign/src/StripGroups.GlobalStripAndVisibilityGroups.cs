/*
 * Builds the per-strip group definitions for the global strip buttons and for strip visibility.
 * Rebuild makes one control group per input channel strip specifier across a surface strip range
 * worked out from the panel count, and gives every group the same list of button and indicator
 * controls. OpenResource makes the matching function groups over sixteen strips per unit of its
 * argument and binds each one to both strip-specific and global functions. AllocateSelection
 * builds a visibility function group for one specifier, holding an LED-on function and that path's
 * selected-state function. The three methods share no fields, but Rebuild must get the panel count
 * before it converts any strip numbers.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.Effects.AssignerConfig;
using PRIRORA.GraphicsAssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UIConfig;

namespace PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders {
  /// <summary>
  /// Generate control group definitions that relate to specific Channel buttons.
  /// </summary>
  public partial class StripGroups : GroupBuilder {
    #region Internal (this class' only) Methods
    /// <summary>
    /// Builds control groups for screen strips 1 to 16, changed into surface numbering; every group
    /// gets the same 31 control names, and only its id changes with the specifier.
    /// </summary>
    private void Rebuild( AssignerControlLocation captionSet ) {
      // The panel count returned here feeds both conversions below, so this call has to come
      // before them.
      int numPanels = CloneDialog( captionSet );
      // Screen strips 1 and 16 are the ends of the range; converting them with the panel count
      // gives the surface strip numbers that bound the specifier query.
      int firstStripInLinkgroup = UISizes.ScreenStripToSurfaceStrip( 1, numPanels );
      int lastStripInLinkgroup = UISizes.ScreenStripToSurfaceStrip( 16, numPanels );

      // Only channel strips may be in a link group with the first strip.
      AssignerRegularity regularity = AssignerRegularity.InputChannelStrips;
      //Each link group is a separate control group -- that's what allows them to
      // interact with one another.
      foreach ( ControlGroupSpecifier controlGroupSpecifier in GetControlGroupSpecifiers( regularity,
                                                                                        firstStripInLinkgroup,
                                                                                        lastStripInLinkgroup, 0, null ) ) {
        // The id joins the GlobalStripControls prefix with the specifier, so it changes from strip
        // to strip while the control list stays the same.
        ControlGroupId controlGroupId = controlGroupSpecifier.ToControlGroupId( "GlobalStripControls" );
        ControlGroup controlGroup = new ControlGroup( controlGroupId, captionSet );
        // These 31 entries follow the same order as the 31 functions OpenResource adds: link mode,
        // select, spill, path lock, the thirteen upper, input and lower panel selections, recall
        // protect, then the thirteen context display views. Keep the two lists in step when you
        // add or remove a feature.
        controlGroup.AddControl( "GlobalStripControls.LinkMode" );
        controlGroup.AddControl( "GlobalStripControls.SelectSwitch" );
        controlGroup.AddControl( "GlobalStripControls.SpillSwitch" );
        controlGroup.AddControl( "StripControls.PathLock" );
        controlGroup.AddControl( "GlobalStripControls.UpperPanelButtons.FadersButtonSelected");
        controlGroup.AddControl( "GlobalStripControls.UpperPanelButtons.MasterButtonSelected" );
        controlGroup.AddControl( "GlobalStripControls.UpperPanelButtons.TrackButtonSelected" );
        controlGroup.AddControl( "GlobalStripControls.UpperPanelButtons.StemButtonSelected" );
        controlGroup.AddControl( "GlobalStripControls.UpperPanelButtons.MixMinusButtonSelected" );
        controlGroup.AddControl( "GlobalStripControls.UpperPanelButtons.AuxButtonSelected" );
        controlGroup.AddControl( "GlobalStripControls.InputPanel.InputSelected" );
        controlGroup.AddControl( "GlobalStripControls.LowerPanel.EQ.Selected" );
        controlGroup.AddControl( "GlobalStripControls.LowerPanel.Pan.Selected" );
        controlGroup.AddControl( "GlobalStripControls.LowerPanel.Dyn1.Selected" );
        controlGroup.AddControl( "GlobalStripControls.LowerPanel.Dyn2.Selected" );
        controlGroup.AddControl( "GlobalStripControls.LowerPanel.Insert.Selected" );
        controlGroup.AddControl( "GlobalStripControls.LowerPanel.Delay.Selected" );
        controlGroup.AddControl( "GlobalStripControls.PathRecallProtectOn");
        controlGroup.AddControl( "GlobalStripControls.LowerContextDisplay.FadersViewSelected" );
        controlGroup.AddControl( "GlobalStripControls.LowerContextDisplay.MasterViewSelected" );
        controlGroup.AddControl( "GlobalStripControls.LowerContextDisplay.TrackViewSelected" );
        controlGroup.AddControl( "GlobalStripControls.LowerContextDisplay.StemViewSelected" );
        controlGroup.AddControl( "GlobalStripControls.LowerContextDisplay.MixMinusViewSelected" );
        controlGroup.AddControl( "GlobalStripControls.LowerContextDisplay.AuxViewSelected" );
        controlGroup.AddControl( "GlobalStripControls.LowerContextDisplay.InputViewSelected" );
        controlGroup.AddControl( "GlobalStripControls.LowerContextDisplay.EQViewSelected" );
        controlGroup.AddControl( "GlobalStripControls.LowerContextDisplay.PanViewSelected" );
        controlGroup.AddControl( "GlobalStripControls.LowerContextDisplay.Dyn1ViewSelected" );
        controlGroup.AddControl( "GlobalStripControls.LowerContextDisplay.Dyn2ViewSelected" );
        controlGroup.AddControl( "GlobalStripControls.LowerContextDisplay.InsertViewSelected" );
        controlGroup.AddControl( "GlobalStripControls.LowerContextDisplay.DelayViewSelected" );
      }
    }

    /// <summary>
    /// Builds one function group per input channel strip specifier in the range, and each group
    /// mixes functions bound to its own strip with functions that carry no strip number.
    /// </summary>
    private void OpenResource( int captionSet ) {
      AssignerRegularity regularity = AssignerRegularity.InputChannelStrips;
      // Sixteen strips per unit of captionSet, so a value of 2 covers strips 1 to 32. A value of 0
      // gives an empty range and builds no groups.
      foreach ( FunctionGroupSpecifier functionGroupSpecifier in GetFunctionGroupSpecifiers( regularity, 1, 16 * captionSet, 0, null ) ) {
        // The GlobalStripFunctions prefix matches the GlobalStripControls prefix that Rebuild uses
        // for the control groups.
        FunctionGroup functionGroup = new FunctionGroup( functionGroupSpecifier.ToFunctionGroupId( "GlobalStripFunctions" ) );
        // Link mode is the only entry here that uses Current regularity and a Virtual location, so
        // it is not tied to this group's strip number.
        functionGroup.AddFunction( "PathLink.Mode", AssignerRegularity.Current, 0, 0, AssignerFunctionLocation.Virtual );
        // Select and spill take this specifier's regular, so these two entries are addressed to
        // the group's own strip.
        functionGroup.AddFunction( "StripFunctions.SelectSwitch", regularity, functionGroupSpecifier.Regular, 0 );
        functionGroup.AddFunction( "StripFunctions.SpillSwitch", regularity, functionGroupSpecifier.Regular, 0 );
        functionGroup.AddFunction( "PathLockFunctions.PathLockedSwitchFunc" ); // not regular specific

        // The thirteen SelectOrProtect functions use the same per-strip binding, one for each
        // panel section, in the order of the matching Selected controls in Rebuild.
        functionGroup.AddFunction( "SelectOrProtectFader", regularity, functionGroupSpecifier.Regular, 0 );
        functionGroup.AddFunction( "SelectOrProtectMaster", regularity, functionGroupSpecifier.Regular, 0 );
        functionGroup.AddFunction( "SelectOrProtectTrackBus", regularity, functionGroupSpecifier.Regular, 0 );
        functionGroup.AddFunction( "SelectOrProtectStem", regularity, functionGroupSpecifier.Regular, 0 );
        functionGroup.AddFunction( "SelectOrProtectMixMinus", regularity, functionGroupSpecifier.Regular, 0 );
        functionGroup.AddFunction( "SelectOrProtectAux", regularity, functionGroupSpecifier.Regular, 0 );
        functionGroup.AddFunction( "SelectOrProtectInput", regularity, functionGroupSpecifier.Regular, 0 );
        functionGroup.AddFunction( "SelectOrProtectEQ", regularity, functionGroupSpecifier.Regular, 0 );
        functionGroup.AddFunction( "SelectOrProtectPanner", regularity, functionGroupSpecifier.Regular, 0 );
        functionGroup.AddFunction( "SelectOrProtectDynamics1", regularity, functionGroupSpecifier.Regular, 0 );
        functionGroup.AddFunction( "SelectOrProtectDynamics2", regularity, functionGroupSpecifier.Regular, 0 );
        functionGroup.AddFunction( "SelectOrProtectInsert", regularity, functionGroupSpecifier.Regular, 0 );
        functionGroup.AddFunction( "SelectOrProtectDelay", regularity, functionGroupSpecifier.Regular, 0 );
        functionGroup.AddFunction( "AutomationRecallProtectMode", AssignerRegularity.Global, 0, 0 );  // not regular specific
        // The thirteen Select functions use Global regularity with regular 0, so they carry no
        // strip number and are the same in every group the loop builds.
        functionGroup.AddFunction( "SelectFader", AssignerRegularity.Global, 0, 0 );
        functionGroup.AddFunction( "SelectMaster", AssignerRegularity.Global, 0, 0 );
        functionGroup.AddFunction( "SelectTrackBus", AssignerRegularity.Global, 0, 0 );
        functionGroup.AddFunction( "SelectStem", AssignerRegularity.Global, 0, 0 );
        functionGroup.AddFunction( "SelectMixMinus", AssignerRegularity.Global, 0, 0 );
        functionGroup.AddFunction( "SelectAux", AssignerRegularity.Global, 0, 0 );
        functionGroup.AddFunction( "SelectInput", AssignerRegularity.Global, 0, 0 );
        functionGroup.AddFunction( "SelectEQ", AssignerRegularity.Global, 0, 0 );
        functionGroup.AddFunction( "SelectPanner", AssignerRegularity.Global, 0, 0 );
        functionGroup.AddFunction( "SelectDynamics1", AssignerRegularity.Global, 0, 0 );
        functionGroup.AddFunction( "SelectDynamics2", AssignerRegularity.Global, 0, 0 );
        functionGroup.AddFunction( "SelectInsert", AssignerRegularity.Global, 0, 0 );
        functionGroup.AddFunction( "SelectDelay", AssignerRegularity.Global, 0, 0 );
      }
    }

    /// <summary>
    /// Builds the visibility function group for one given specifier; unlike the other two methods
    /// it has no loop, so a caller wanting several strips must call it once per specifier.
    /// </summary>
    private void AllocateSelection( FunctionGroupSpecifier captionSet ) {
      FunctionGroup visibilityFunctionGroup = new FunctionGroup( captionSet.ToFunctionGroupId( "StripVisibilityFunctions" ) );
      // The LED-on function goes in first, ahead of the selected-state function that is looked up
      // from this specifier's regularity and regular.
      visibilityFunctionGroup.AddFunction( GroupBuilder.LedOnId );
      //  Visibility functions are currently single-regular, and that always
      // equates to surface path -- so no need to specify any regularity or regular values.
      visibilityFunctionGroup.AddFunction( MasterSelectedPathBlock.GetBlock().GetIsSelectedFunction( captionSet.Regularity, captionSet.Regular).Id );
    }
    #endregion
  }
}
