/*
 * Holds a panel's push-button and LED controls: a selection switch, plus switches for cue-list
 * actions, operation and recall modes, group edit, and bulk enabling or disabling of inputs and
 * outputs. The constructor creates every control and registers it as a child in the same
 * expression. Load then opens an assigner scope and loads the scoped children. After that it
 * builds each control under its assigner name. Load uses the control instances as dictionary keys,
 * so it depends on the constructor having created all of them first.
 */
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner; 

namespace PRIRORA.AutomationMenu.ViewModels
{
  public class ControlsViewModel : SelectablePanelViewModel
  {
    
    public ControlsViewModel()
    {
      // Selected is kept in SelectableViewControls under "ControlsSelected" and not among the
      // children, so Load below does not build it by name.
      SelectableViewControls = new Dictionary<string, LedSwitchAssignerControlViewModel>
      {
        { "ControlsSelected", Selected = new LedSwitchAssignerControlViewModel() }
      };

      // Each argument is an assignment whose value is the new control, so every property or field
      // is set and added as a child in one step. Readonly fields such as EnableAll may be assigned
      // here only because this is the constructor.
      AddChildren(
        New = new LedSwitchAssignerControlViewModel(),
        Store = new LedSwitchAssignerControlViewModel(),
        Undo = new LedSwitchAssignerControlViewModel(),

        AutoStore = new LedSwitchAssignerControlViewModel(),
        Preview = new LedSwitchAssignerControlViewModel(),
        Home = new LedSwitchAssignerControlViewModel(),
        AutoRenumberId = new LedSwitchAssignerControlViewModel(),
        Relative = new LedSwitchAssignerControlViewModel(),
        Absolute = new LedSwitchAssignerControlViewModel(),
        Concert = new LedSwitchAssignerControlViewModel(),
        Theatre = new LedSwitchAssignerControlViewModel(),
        Hybrid = new LedSwitchAssignerControlViewModel(),
        Simple = new LedSwitchAssignerControlViewModel(),
        Accumulative = new LedSwitchAssignerControlViewModel(),
        GroupEditPress = new LedSwitchAssignerControlViewModel(),
        GroupEditHold = new LedSwitchAssignerControlViewModel(),
        GroupEditStatus = new LedAssignerControlViewModel(),
        ReorderCueList = new LedSwitchAssignerControlViewModel(),
        EnableAll = new LedSwitchAssignerControlViewModel(),
        DisableAll = new LedSwitchAssignerControlViewModel(),
        ActivateAll = new LedSwitchAssignerControlViewModel(),
        DeactivateAll = new LedSwitchAssignerControlViewModel()
    );
    }

    public LedSwitchAssignerControlViewModel Selected { get; private set; }

    public LedSwitchAssignerControlViewModel Relative { get; private set; }
    public LedSwitchAssignerControlViewModel Absolute { get; private set; }

    public LedSwitchAssignerControlViewModel GroupEdit { get; private set; }
    
    public LedSwitchAssignerControlViewModel Preview { get; private set; }

    public LedSwitchAssignerControlViewModel Home { get; private set; }

    public LedSwitchAssignerControlViewModel New { get; private set; }

    public LedSwitchAssignerControlViewModel Undo { get; private set; }

    public LedSwitchAssignerControlViewModel AutoStore { get; private set; }

    public LedSwitchAssignerControlViewModel Store { get; private set; }

    public LedSwitchAssignerControlViewModel Concert { get; private set; }

    public LedSwitchAssignerControlViewModel Theatre { get; private set; }

    public LedSwitchAssignerControlViewModel Hybrid { get; private set; }

    public LedSwitchAssignerControlViewModel Simple { get; private set; }

    public LedSwitchAssignerControlViewModel Accumulative { get; private set; }

    public LedSwitchAssignerControlViewModel AutoRenumberId { get; private set; }

    public LedSwitchAssignerControlViewModel ReorderCueList { get; private set; }

    /// <summary>
    /// The bulk controls are held in readonly fields and exposed under different public names. Load
    /// registers them by those public names, so EnableAll is built as "EnableAllInputs".
    /// </summary>
    private readonly LedSwitchAssignerControlViewModel EnableAll;
    public LedSwitchAssignerControlViewModel EnableAllInputs {
      get {
        return EnableAll;
      }
    }

    private readonly LedSwitchAssignerControlViewModel DisableAll;
    public LedSwitchAssignerControlViewModel DisableAllInputs {
      get {
        return DisableAll;
      }
    }

    /// <summary>
    /// ActivateAll backs EnableAllOutputs, and DeactivateAll below backs DisableAllOutputs.
    /// </summary>
    private readonly LedSwitchAssignerControlViewModel ActivateAll;
    public LedSwitchAssignerControlViewModel EnableAllOutputs {
      get {
        return ActivateAll;
      }
    }

    private readonly LedSwitchAssignerControlViewModel DeactivateAll;
    public LedSwitchAssignerControlViewModel DisableAllOutputs {
      get {
        return DeactivateAll;
      }
    }

    /// <summary>
    /// Press and press-hold get separate switches, named "GroupEdit.PressButton" and
    /// "GroupEdit.PressHoldButton". The status is an LED-only control, named "GroupEdit.StatusLed".
    /// </summary>
    public LedSwitchAssignerControlViewModel GroupEditPress { get; private set; }
    public LedSwitchAssignerControlViewModel GroupEditHold { get; private set; }
    public LedAssignerControlViewModel GroupEditStatus { get; private set; }


    /// <summary>
    /// The base Load runs before the scoped build below.
    /// </summary>
    public override void Load()
    {
      base.Load();

      // The using block disposes the scope once the controls are built. NamePrefix is set to
      // "Navigator.Controls." for the names given inside it.
      using (var scope = new AssignerScope { Regularity = AssignerRegularity.Irregular, Regular = 1, Index = 0, NamePrefix = "Navigator.Controls." })
      {
        // Children are loaded within the scope before their assigner controls are built.
        LoadAllScopedChildren(scope);
        // Keys are the control instances, so each must be a distinct, non-null object created by
        // the constructor, since a Dictionary rejects null or duplicate keys. Some assigner names
        // differ from the property names: Undo is "UndoFire", the mode switches carry an
        // "OperationMode" or "RecallMode" prefix, and the bulk fields use their public names.
        scope.BuildAssignerControls(
          new Dictionary<IBuildsAssignerControl, string>
            {
              { New, "New" },
              { Store, "Store" },
              { Undo, "UndoFire" },
              { AutoStore, "AutoStore" },
              { Preview, "Preview" },
              { Home, "Home" },
              { AutoRenumberId, "AutoRenumberId" },
              { Relative, "Relative" },
              { Absolute, "Absolute" },
              { Concert, "OperationModeConcert" },
              { Theatre, "OperationModeTheatre" },
              { Hybrid, "OperationModeHybrid" },
              { Simple, "RecallModeSimple" },
              { Accumulative, "RecallModeAccumulative" },
              { GroupEditPress, "GroupEdit.PressButton" },
              { GroupEditHold, "GroupEdit.PressHoldButton" },
              { GroupEditStatus, "GroupEdit.StatusLed" },
              { ReorderCueList, "ReorderCueList" },
              { EnableAllInputs, "EnableAllInputs" },
              { DisableAllInputs, "DisableAllInputs" },
              { EnableAllOutputs, "EnableAllOutputs" },
              { DisableAllOutputs, "DisableAllOutputs" }
            }
        ); 
      }

    }
  }
}
