/*
 * Mic part of a mic-input channel. It holds a phantom-power switch, a gain label, and a mic gain.
 * The constructor creates all three, registers them as children, and sets them through private
 * setters. Gain is exposed only through its ISelectableRealValue interface.
 */
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using ControlInfo = global::MixedFormatStageBox.ViewModels.AnalogueInputWithMicAssignableControlAttribute;

namespace PRIRORA.MixedFormatStageBox.ViewModels
{
  [ScopeNamePrefix("Mic.")]
  public class AnalogueInputChannelWithMicMicViewModel :
    ContainerViewModel,
    IChannelGainVm,
    IHasPhantomPower
  {
    #region Construction

    public AnalogueInputChannelWithMicMicViewModel() {
      // Gain is typed as the interface, so it is cast back to the concrete type for AddChildren.
      // The cast of the new instance cannot yield null.
      AddChildren(
        PhantomPower = new LedSwitchAssignerControlViewModel(),
        GainLabel    = new ValueDisplayStringViewModel(),
        (Gain        = new AnalogueInputChannelWithMicMicGainViewModel()) as AnalogueInputChannelWithMicMicGainViewModel
        );
    }

    #endregion

    #region Public Properties

    [AssignableComponent("Gain")]
    public ISelectableRealValue Gain { get; private set; }

    [ControlInfo("GainLabel", "MicGain")]
    public ValueDisplayStringViewModel GainLabel { get; private set; }

    [ControlInfo("PhantomPower")]
    public LedSwitchAssignerControlViewModel PhantomPower { get; private set; }

    #endregion
  }
}
