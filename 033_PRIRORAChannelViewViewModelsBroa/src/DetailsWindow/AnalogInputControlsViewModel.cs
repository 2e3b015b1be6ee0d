/*
 * Groups the gain control and five LED switch controls of an analog input into one container. The
 * constructor creates every control and passes the same instances to AddChildren. LoadInScope
 * later binds each control in the caller's assigner scope under a fixed name. Which gain control
 * gets built depends on whether the constructor is given a secondary real-value view model.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;
using System.Collections.Generic;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.DetailsWindow
{
  public class AnalogInputControlsViewModel : ContainerViewModel, ILoadsInAssignerScope
  {
    private SelectableRealAssignerControlData gain;
    private LedSwitchAssignerControlViewModel attentionClearAll;
    private LedSwitchAssignerControlViewModel attention;
    private LedSwitchAssignerControlViewModel phantomPower;
    private LedSwitchAssignerControlViewModel pad;
    private LedSwitchAssignerControlViewModel line;

    public SelectableRealAssignerControlData Gain
    {
      get { return gain; }
      private set { gain = value; }
    }

    public LedSwitchAssignerControlViewModel AttentionClearAll
    {
      get { return attentionClearAll; }
      private set { attentionClearAll = value; }
    }

    public LedSwitchAssignerControlViewModel Attention
    {
      get { return attention; }
      private set { attention = value; }
    }

    public LedSwitchAssignerControlViewModel PhantomPower
    {
      get { return phantomPower; }
      private set { phantomPower = value; }
    }

    public LedSwitchAssignerControlViewModel Pad
    {
      get { return pad; }
      private set { pad = value; }
    }

    public LedSwitchAssignerControlViewModel Line
    {
      get { return line; }
      private set { line = value; }
    }
    /// <summary>
    /// Each control is a key paired with the assigner name it is built under. Because the keys are
    /// control instances, all six properties must already be set, and the constructor does this. A
    /// null key would make the dictionary initializer throw before BuildAssignerControls runs. Keys
    /// must also be distinct instances, or the initializer throws on the duplicate.
    /// </summary>
    public void LoadInScope(AssignerScope assignerScope)
    {
      Extensions.BuildAssignerControls(assignerScope, new Dictionary<IBuildsAssignerControl, string>
      {
        { Gain, "Gain" },
        { AttentionClearAll, "AttentionClearAll" },
        { Attention, "Attention" },
        { PhantomPower, "PhantomPower" },
        { Pad, "Pad" },
        { Line, "Line" }
      });
    }

    /// <summary>
    /// With no argument (null), Gain uses the parameterless constructor. Otherwise Gain is built
    /// with false and the given view model.
    /// </summary>
    public AnalogInputControlsViewModel(RealAssignerControlViewModel secondaryRealValueViewModel = null)
    {
      if (secondaryRealValueViewModel == null)
      {
        Gain = new SelectableRealAssignerControlData();
      }
      else
      {
        Gain = new SelectableRealAssignerControlData(false, secondaryRealValueViewModel);
      }
      // Each assignment inside the argument list sets a property and also yields the same instance
      // as an argument. The properties and the registered children are therefore the same objects.
      // Gain is already set above, so it is passed as it is.
      AddChildren(Gain, AttentionClearAll = new LedSwitchAssignerControlViewModel(), Attention = new LedSwitchAssignerControlViewModel(), PhantomPower = new LedSwitchAssignerControlViewModel(), Pad = new LedSwitchAssignerControlViewModel(), Line = new LedSwitchAssignerControlViewModel());
    }
  }
}
