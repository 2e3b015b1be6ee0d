/*
 * Sends press events on two Spec-regularity event controls that choose which section the bay
 * shows. At start-up it assigns the hardware Eyeconix-selector control to a bay function. The
 * public static control ids are the only link between sending and assigning: the private event
 * controls are built from them, and MakeInitialAssignments assigns by the same id.
 */
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.DetailsWindow
{
  /// <summary>
  /// Represents view model that handles selecting which section is shown in the bay.
  /// </summary>
  public class BaySectionSelectorViewModel : UIFramework.ViewModel, IMakesInitialAssignments
  {
    /// <summary>
    /// Both control ids are Spec, while the details window uses Regularity2.
    /// </summary>
    public static readonly ControlId SelectChannelViewSectionIntoBayCtrlId =
      new ControlId("SelectChannelViewSectionIntoBay", AssignerRegularity.Spec);
    public static readonly ControlId SelectEyeconixSectionIntoBayCtrlId =
      new ControlId("SelectEyeconixSectionIntoBay", AssignerRegularity.Spec);
    /// <summary>
    /// Both event controls are created at field initialization from the static ids above. A Send
    /// therefore goes to exactly the control id that assignments refer to.
    /// </summary>
    private readonly EventAssignerControl selectChannelViewSectionIntoBay = new EventAssignerControl(SelectChannelViewSectionIntoBayCtrlId);
    private readonly EventAssignerControl selectEyeconixSectionIntoBay = new EventAssignerControl(SelectEyeconixSectionIntoBayCtrlId);

    public BaySectionSelectorViewModel() { }

    /// <summary>
    /// Sends a single Press value and nothing else; the next method does the same on the other
    /// control.
    /// </summary>
    public void SelectChannelViewSectionIntoBay()
    {
      selectChannelViewSectionIntoBay.Send(SwitchValueEventArgs.Press);
    }

    public void SelectEyeconixSectionIntoBay()
    {
      selectEyeconixSectionIntoBay.Send(SwitchValueEventArgs.Press);
    }

    /// <summary>
    /// Only the Eyeconix control gets an initial assignment here. The channel view control is left
    /// unassigned by this method. Control and function both use hardware locations, and the
    /// function id "Bay.SelectEyeconix" is Spec regularity.
    /// </summary>
    public void MakeInitialAssignments()
    {
      // Select the Eyeconix section initially.
      AssignerLib.Assigner.TheAssigner.AssignById(SelectEyeconixSectionIntoBayCtrlId,
                                      AssignerControlLocation.HardwareControl,
                                      new FunctionId("Bay.SelectEyeconix", AssignerRegularity.Spec),
                                      AssignerFunctionLocation.Hardware);
    }
  }
}
