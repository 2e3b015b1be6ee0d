/*
 * Ownership part of a mic input channel. It has the same three controls as the line-gain ownership
 * model: owner-name label, OwnershipState enum control and LED switch. Here the controls are
 * tagged through the mic-input attribute alias. The constructor creates all three, registers them
 * as children, and sets them through private setters.
 */
using System.ComponentModel;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.DraneNo.PriroraVendor.Ownership;
using PRIRORA.UIFramework.Assigner;
using ControlInfo = global::MixedFormatStageBox.ViewModels.AnalogueInputWithMicAssignableControlAttribute;

namespace PRIRORA.MixedFormatStageBox.ViewModels
{
  public sealed class AnalogueInputChannelWithMicOwnershipViewModel : 
              ContainerViewModel, 
              IOwnership, 
              INotifyPropertyChanged
  {
    #region Construction

    public AnalogueInputChannelWithMicOwnershipViewModel () {
      // The assignments in the argument list make each property and its registered child the same
      // object. The private setters are not called anywhere else, so these references stay fixed
      // after construction.
      AddChildren (OwnerName             = new LabelDisplayViewModel (), 
                   LocalOwnership        = new EnumAssignerControlViewModel<OwnershipState>(), 
                   LocalOwnershipSwitch  = new LedSwitchAssignerControlViewModel()
      );
    }

    #endregion

    #region public Properties
    [ControlInfo("OwnerName")]
    public LabelDisplayViewModel OwnerName { get; private set; }

    [ControlInfo ("LocalOwnership")]
    public EnumAssignerControlViewModel<OwnershipState> LocalOwnership { get; private set; }

    [ControlInfo ("LocalOwnershipSwitch", "LocalOwnership.Switch")]
    public LedSwitchAssignerControlViewModel LocalOwnershipSwitch { get; private set; }

    #endregion
  }
}
