/*
 * Holds the delay widget's four controls, created in the constructor, and binds each to a named
 * slot in an assigner scope when LoadInScope is called.
 */
using System.Collections.Generic;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.Effects.ViewModels.Other
{
  public class DelayControlGraphViewModel : ContainerViewModel, ILoadsInAssignerScope
  {
    public DelayControlGraphViewModel()
    {
      AddChildren(Delay = new SelectableRealAssignerControlData(), DelayLabel = new LabelDisplayViewModel(), DelayIn = new LedSwitchAssignerControlViewModel(), DelayInLed = new LedAssignerControlViewModel());
    }

    public SelectableRealAssignerControlData Delay { get; private set; }
    public LabelDisplayViewModel DelayLabel { get; private set; }
    public LedSwitchAssignerControlViewModel DelayIn { get; private set; }
    public LedAssignerControlViewModel DelayInLed { get; private set; }

    public void LoadInScope(AssignerScope assignerScope)
    {
      // Delay is registered as "DelayThumb", not under its property name. The string is what
      // reaches the scope, and the other three entries reuse their property names.
      assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
      {
        {Delay, "DelayThumb"}, {DelayLabel, "DelayLabel"}, {DelayIn, "DelayIn"}, {DelayInLed, "DelayInLed"}
      });
    }
  }
}
