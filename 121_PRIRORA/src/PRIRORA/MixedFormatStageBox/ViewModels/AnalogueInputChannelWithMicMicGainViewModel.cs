/*
 * Mic gain exposed as a selectable real value: an LED select switch paired with a real-valued
 * control. The constructor creates both, registers them as children, and sets them through private
 * setters. No secondary value exists: that property is fixed at null.
 */
using System.ComponentModel;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using ControlInfo = global::MixedFormatStageBox.ViewModels.AnalogueInputWithMicAssignableControlAttribute;

namespace PRIRORA.MixedFormatStageBox.ViewModels
{
  public class AnalogueInputChannelWithMicMicGainViewModel :
    ContainerViewModel,
    ISelectableRealValue,
    INotifyPropertyChanged
  {
    #region Construction

    public AnalogueInputChannelWithMicMicGainViewModel() {
      AddChildren(
                  SelectViewModel = new LedSwitchAssignerControlViewModel(),
                  RealValueViewModel = new RealAssignerControlViewModel()
        );
    }

    #endregion

    #region Properties

    #region ISelectable(Real Value) support

    [AssignableControl("Select")]
    public LedSwitchAssignerControlViewModel SelectViewModel { get; private set; }

    /// <summary>
    /// Returns null on every call, so any caller that reads a secondary value from this gain must
    /// handle null.
    /// </summary>
    public RealAssignerControlViewModel SecondaryRealValueViewModel {
      get { return null; }
    }

    [ControlInfo("Value", "MicGain")]
    public RealAssignerControlViewModel RealValueViewModel { get; private set; }

    #endregion

    #endregion
  }
}
