/*
 * Pairs a label display with a multi-switch of three switches. The constructor creates both and
 * adds them as children. LoadInScope builds the label's assigner control under "Label", then loads
 * the multi-switch through what that call returns.
 */
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.DetailsWindow
{
  /// <summary>
  /// Represents the filter type selection of an EQ band in the details window.
  /// </summary>
  public class BandFilterTypeViewModel : ContainerViewModel, ILoadsInAssignerScope
  {
    private LabelDisplayViewModel label;
    private AutoIndexedMultiSwitchViewModel filterTypes;

    #region BandFilterTypeProperties

    public LabelDisplayViewModel Label
    {
      get { return label; }
      private set { label = value; }
    }
    public AutoIndexedMultiSwitchViewModel FilterTypes
    {
      get { return filterTypes; }
      private set { filterTypes = value; }
    }
    #endregion
    public BandFilterTypeViewModel()
    {
      // NumSwitches is set to 3 literally here, the same count as the NumFilterTypes constant
      // declared below.
      AddChildren(Label = new LabelDisplayViewModel(),
       FilterTypes = new AutoIndexedMultiSwitchViewModel { NumSwitches = 3 });
    }

    public void LoadInScope(AssignerScope assignerScope)
    {
      // FilterTypes is loaded through the object returned by building the Label control, not
      // directly through assignerScope.
      assignerScope.BuildAssignerControl(Label, "Label").Load(FilterTypes);
    }

    private const int NumFilterTypes = 3;

  }
}
