/*
 * Builds three static tile group assigners, one each for the user A keys, the user B keys and the
 * system keys. Each is given three name strings (Controls, Functions and TestFunctions), all at
 * every regularity with the minimum regular and index, and all three share one enable-state
 * object. DoAssignment pushes a single test-mode flag to all three, and the constructor calls it
 * with false, so the groups start out of test mode.
 */
using PRIRORA.Frontpanel.Broadcast;
using PRIRORA.GraphicsAssignerLib;
using PRIRORA.GraphicsAssignerLib.GroupAssigners;
using PRIRORA.NetworkTypes;

namespace Frontpanel.Broadcast
{
  /// <summary>
  /// Grouping the user keys based on usage: User A , User B and System controls
  /// </summary>
  internal class UserKeyTileAssignment : IExtensionTileAssignment
  {
    /// <summary>
    /// Each assigner takes its three names in the same order: controls, then functions, then test
    /// functions.
    /// </summary>
    readonly TileStaticGroupAssigner _userAKeysAssigner;

    readonly TileStaticGroupAssigner _userBKeysAssigner;

    readonly TileStaticGroupAssigner _systemKeysAssigner;

    public UserKeyTileAssignment(IHasGroupAssignmentEnableState enableState)
    {
      _userAKeysAssigner = new TileStaticGroupAssigner(
        "ControlTileTs300.UserAKeyControls", AssignerRegularity.All, AssignerRegularityHelper.MinimumRegular,
        AssignerRegularityHelper.MinimumIndex,
        "ControlTileTs300.UserAKeyFunctions", AssignerRegularity.All, AssignerRegularityHelper.MinimumRegular,
        AssignerRegularityHelper.MinimumIndex,
        "ControlTileTs300.UserAKeyTestFunctions", AssignerRegularity.All, AssignerRegularityHelper.MinimumRegular,
        AssignerRegularityHelper.MinimumIndex,
        enableState);

      _userBKeysAssigner = new TileStaticGroupAssigner(
        "ControlTileTs300.UserBKeyControls", AssignerRegularity.All, AssignerRegularityHelper.MinimumRegular,
        AssignerRegularityHelper.MinimumIndex,
        "ControlTileTs300.UserBKeyFunctions", AssignerRegularity.All, AssignerRegularityHelper.MinimumRegular,
        AssignerRegularityHelper.MinimumIndex,
        "ControlTileTs300.UserBKeyTestFunctions", AssignerRegularity.All, AssignerRegularityHelper.MinimumRegular,
        AssignerRegularityHelper.MinimumIndex,
        enableState);

      _systemKeysAssigner = new TileStaticGroupAssigner(
        "ControlTileTs300.SystemControls", AssignerRegularity.All, AssignerRegularityHelper.MinimumRegular,
        AssignerRegularityHelper.MinimumIndex,
        "ControlTileTs300.SystemFunctions", AssignerRegularity.All, AssignerRegularityHelper.MinimumRegular,
        AssignerRegularityHelper.MinimumIndex,
        "ControlTileTs300.SystemTestFunctions", AssignerRegularity.All, AssignerRegularityHelper.MinimumRegular,
        AssignerRegularityHelper.MinimumIndex,
        enableState);

      // This runs only after all three assigners exist, so each one receives the initial non-test
      // mode.
      DoAssignment(false);
    }

    /// <summary>
    /// Call this again to move all three groups into or out of test mode together, because every
    /// assigner receives the same flag.
    /// </summary>
    public void DoAssignment(bool inTestMode = false)
    {
      _userAKeysAssigner?.SetTestMode(inTestMode);
      _userBKeysAssigner?.SetTestMode(inTestMode);
      _systemKeysAssigner?.SetTestMode(inTestMode);
    }
  }
}
