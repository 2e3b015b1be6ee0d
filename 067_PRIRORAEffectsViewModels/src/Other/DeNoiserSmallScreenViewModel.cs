/*
 * Builds the view model for a small de-noiser panel. The constructor creates each control and
 * display once and registers it as a child. LoadInScope later hands each one to an assigner scope
 * under a string name, so it relies on the properties already holding the constructor's instances.
 * There are three kinds of control: LED switches for the attack, release and range choices,
 * real-valued controls for the threshold and six gains, and a label display paired with each real
 * control.
 */
using System.Collections.Generic;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.Effects.ViewModels.Other
{
  public class DeNoiserSmallScreenViewModel : ContainerViewModel, ILoadsInAssignerScope
  {
    public DeNoiserSmallScreenViewModel()
    {
      // Each assignment inside the argument list both stores the new instance in its property and
      // passes it to AddChildren, so the child list and the properties refer to the same objects.
      AddChildren(FastAttack = new LedSwitchAssignerControlViewModel(), SlowAttack = new LedSwitchAssignerControlViewModel(), FastRelease = new LedSwitchAssignerControlViewModel(), SlowRelease = new LedSwitchAssignerControlViewModel(), Threshold = new RealAssignerControlViewModel(), ThresholdDisplay = new LabelDisplayViewModel(), Gain1 = new RealAssignerControlViewModel(), Gain1Display = new LabelDisplayViewModel(), Gain2 = new RealAssignerControlViewModel(), Gain2Display = new LabelDisplayViewModel(), Gain3 = new RealAssignerControlViewModel(), Gain3Display = new LabelDisplayViewModel(), Gain4 = new RealAssignerControlViewModel(), Gain4Display = new LabelDisplayViewModel(), Gain5 = new RealAssignerControlViewModel(), Gain5Display = new LabelDisplayViewModel(), Gain6 = new RealAssignerControlViewModel(), Gain6Display = new LabelDisplayViewModel(), RangeFull = new LedSwitchAssignerControlViewModel(), RangeHigh = new LedSwitchAssignerControlViewModel(), RangeMidHigh = new LedSwitchAssignerControlViewModel(), RangeMid = new LedSwitchAssignerControlViewModel(), RangeLowMid = new LedSwitchAssignerControlViewModel(), RangeLow = new LedSwitchAssignerControlViewModel());
    }

    /// <summary>
    /// A fixed relative path with backslash separators, the same for every instance.
    /// </summary>
    public string DeNoiserImage => "Other\\DeNoiser\\DeNois-visual-57.png";

    /// <summary>
    /// The setters are private, so outside code cannot replace a control after construction, and
    /// the dictionary in LoadInScope always gets the same objects that were added as children.
    /// </summary>
    public LedSwitchAssignerControlViewModel FastAttack { get; private set; }
    public LedSwitchAssignerControlViewModel SlowAttack { get; private set; }
    public LedSwitchAssignerControlViewModel FastRelease { get; private set; }
    public LedSwitchAssignerControlViewModel SlowRelease { get; private set; }
    public LedSwitchAssignerControlViewModel RangeFull { get; private set; }
    public LedSwitchAssignerControlViewModel RangeHigh { get; private set; }
    public LedSwitchAssignerControlViewModel RangeMidHigh { get; private set; }
    public LedSwitchAssignerControlViewModel RangeMid { get; private set; }
    public LedSwitchAssignerControlViewModel RangeLowMid { get; private set; }
    public LedSwitchAssignerControlViewModel RangeLow { get; private set; }
    public RealAssignerControlViewModel Threshold { get; private set; }
    public LabelDisplayViewModel ThresholdDisplay { get; private set; }
    public RealAssignerControlViewModel Gain1 { get; private set; }
    public LabelDisplayViewModel Gain1Display { get; private set; }
    public RealAssignerControlViewModel Gain2 { get; private set; }
    public LabelDisplayViewModel Gain2Display { get; private set; }
    public RealAssignerControlViewModel Gain3 { get; private set; }
    public LabelDisplayViewModel Gain3Display { get; private set; }
    public RealAssignerControlViewModel Gain4 { get; private set; }
    public LabelDisplayViewModel Gain4Display { get; private set; }
    public RealAssignerControlViewModel Gain5 { get; private set; }
    public LabelDisplayViewModel Gain5Display { get; private set; }
    public RealAssignerControlViewModel Gain6 { get; private set; }
    public LabelDisplayViewModel Gain6Display { get; private set; }

    public void LoadInScope(AssignerScope assignerScope)
    {
      // The dictionary is keyed by control instance, and Dictionary.Add throws on a null or
      // repeated key, so every property must be set and distinct before this runs. All 24 entries
      // use the property's own name as the string.
      assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
      {
        {FastAttack, "FastAttack"}, {SlowAttack, "SlowAttack"}, {FastRelease, "FastRelease"}, {SlowRelease, "SlowRelease"}, {Threshold, "Threshold"}, {ThresholdDisplay, "ThresholdDisplay"}, {Gain1, "Gain1"}, {Gain1Display, "Gain1Display"}, {Gain2, "Gain2"}, {Gain2Display, "Gain2Display"}, {Gain3, "Gain3"}, {Gain3Display, "Gain3Display"}, {Gain4, "Gain4"}, {Gain4Display, "Gain4Display"}, {Gain5, "Gain5"}, {Gain5Display, "Gain5Display"}, {Gain6, "Gain6"}, {Gain6Display, "Gain6Display"}, {RangeFull, "RangeFull"}, {RangeHigh, "RangeHigh"}, {RangeMidHigh, "RangeMidHigh"}, {RangeMid, "RangeMid"}, {RangeLowMid, "RangeLowMid"}, {RangeLow, "RangeLow"}
      });
    }
  }
}
