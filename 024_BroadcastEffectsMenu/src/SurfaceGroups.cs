/*
 * Declares this menu's surface control and function groups under fixed static ids, each with Load
 * regularity and indices 0, 0. The control overrides add a FollowDetailButton control and a nested
 * PresetBrowserControls group. The function overrides add CombinedFollowDetail and a nested
 * PresetBrowserFunctions group.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;

namespace BroadcastEffectsMenu
{
  internal class SurfaceGroups : GroupBuilder
  {
    /// <summary>
    /// EffectsMenuRootViewModel assigns these ids, so changing a name string changes which groups
    /// get paired.
    /// </summary>
    public static readonly ControlGroupId SurfaceControlGroupId = new ControlGroupId("SurfaceControls", AssignerRegularity.Load, 0, 0);
    public static readonly FunctionGroupId SurfaceFunctionGroupId = new FunctionGroupId("SurfaceFunctions", AssignerRegularity.Load, 0, 0);
    /// <summary>
    /// The static ids are initialised before any instance exists, so these field initialisers can
    /// read them.
    /// </summary>
    private readonly ControlGroup surfaceControls = new ControlGroup(BroadcastEffectsMenu.SurfaceGroups.SurfaceControlGroupId, AssignerControlLocation.AssignerClientApp);
    private readonly FunctionGroup surfaceFunctions = new FunctionGroup(BroadcastEffectsMenu.SurfaceGroups.SurfaceFunctionGroupId);

    protected override void BuildControlGroups()
    {
      this.AddFollowDetailControl();
      this.AddPresetBrowserControls();
    }

    protected override void BuildFunctionGroups()
    {
      this.AddFollowDetailFunction();
      this.AddPresetBrowserFunctions();
    }

    private void AddPresetBrowserControls()
    {
      // The two control names must match those built in EffectsMenuRootViewModel.Load. Regularity,
      // indices and location are passed as empty nullables.
      this.surfaceControls.AddControlGroup(new ControlGroup("PresetBrowserControls", AssignerRegularity.Load, 0, 0, AssignerControlLocation.AssignerClientApp).AddControl("EffectsRack.FxPresetsBrowser", new AssignerRegularity?(), new int?(), new int?(), new AssignerControlLocation?()).AddControl("DrivespaceControl", new AssignerRegularity?(), new int?(), new int?(), new AssignerControlLocation?()));
    }

    private void AddPresetBrowserFunctions()
    {
      // The group is Load, but each function uses SystemStart regularity at indices 0, 0 with the
      // FxRack location. The last argument is null.
      this.surfaceFunctions.AddFunctionGroup(new FunctionGroup("PresetBrowserFunctions", AssignerRegularity.Load, 0, 0).AddFunction("Effects Page Presets Navigator", new AssignerRegularity?(AssignerRegularity.SystemStart), new int?(0), new int?(0), AssignerFunctionLocation.FxRack).AddFunction("System Drive Space", new AssignerRegularity?(AssignerRegularity.SystemStart), new int?(0), new int?(0), AssignerFunctionLocation.FxRack), (string) null);
    }

    private void AddFollowDetailControl()
    {
      this.surfaceControls.AddControl("FollowDetailButton", new AssignerRegularity?(), new int?(), new int?(), new AssignerControlLocation?());
    }

    private void AddFollowDetailFunction()
    {
      // Unlike the preset functions, this one uses InstantSysMessage regularity and the FxFlt
      // location.
      this.surfaceFunctions.AddFunction("CombinedFollowDetail", new AssignerRegularity?(AssignerRegularity.InstantSysMessage), new int?(0), new int?(0), AssignerFunctionLocation.FxFlt);
    }
  }
}
