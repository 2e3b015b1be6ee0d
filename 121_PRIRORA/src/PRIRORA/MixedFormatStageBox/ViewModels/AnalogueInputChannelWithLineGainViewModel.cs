/*
 * One analogue input channel whose gain lives in a line-gain part. Its constructor creates name,
 * label, reset, ownership, mute, meter, clip-flag and line-gain children and registers them all.
 * ChannelNumber is set afterwards by the channel list that creates it. The gain-related properties
 * at the end hold no state of their own; each one reads through LineViewModel every time it is
 * accessed.
 */
using System;
using System.ComponentModel;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using ControlInfo = global::MixedFormatStageBox.ViewModels.AnalogueInputWithLineAssignableControlAttribute;


namespace PRIRORA.MixedFormatStageBox.ViewModels
{
  [ScopeNamePrefix("AnalogueInput.")]
  public class AnalogueInputChannelWithLineGainViewModel :
    ContainerViewModel,
    IOwnable,
    INotifyPropertyChanged,
    IInputChannelVm
  {
    /// <summary>
    /// Stays zero until the creator's object initializer assigns the channel number.
    /// </summary>
    private Int32 channelNumber;

    public AnalogueInputChannelWithLineGainViewModel() {
      // Ownership and LineViewModel are typed as interfaces, so each new object is cast back to a
      // ViewModel-derived type for AddChildren. Each assignment sets the property and registers
      // that same object.
      AddChildren (
                   Name = new LabelDisplayViewModel(),
                   Label = new ValueDisplayStringViewModel(),
                   ResetLabel = new LedSwitchAssignerControlViewModel(),
                   (Ownership = new AnalogueInputChannelWithLineGainOwnershipViewModel()) as ContainerViewModel,
                   Mute = new LedSwitchAssignerControlViewModel(),
                   SignalLevel = new MeterViewModel(),
                   SignalLevelClipFlag = new LedSwitchAssignerControlViewModel(),
                   (LineViewModel = new AnalogueInputChannelWithLineGainLineViewModel()) as AnalogueInputChannelWithLineGainLineViewModel,
		               UncompensatedSignalClipFlag = new LedSwitchAssignerControlViewModel()
        );
    }


    #region Public Properties
    /// <summary>
    /// Marked as the scope index specifier; the channel list assigns it values from 1 to the input
    /// count.
    /// </summary>
    [ScopeIndexSpecifierProperty]
    public Int32 ChannelNumber
    {
      get { return channelNumber; }
      set { channelNumber = value; }
    }

    [ControlInfo("Name")]
    public LabelDisplayViewModel Name { get; private set; }

    [ControlInfo("Label")]
    public ValueDisplayStringViewModel Label { get; private set; }

    [ControlInfo("ResetLabel")]
    public LedSwitchAssignerControlViewModel ResetLabel { get; private set; }

    [AssignableComponent("Ownership")]
    public IOwnership Ownership { get; private set; }

    [ControlInfo("Mute")]
    public LedSwitchAssignerControlViewModel Mute { get; private set; }


    [ControlInfo("SignalLevel", "Level")]
    public MeterViewModel SignalLevel { get; private set; }

    [ControlInfo("SignalLevelClipFlag", "LevelClipFlag")]
    public LedSwitchAssignerControlViewModel SignalLevelClipFlag { get; private set; }


    /// <summary>
    /// The control name "SignalClipFlag" differs from the property name, so search by either name
    /// when tracing bindings.
    /// </summary>
    [ControlInfo("SignalClipFlag")]
    public LedSwitchAssignerControlViewModel UncompensatedSignalClipFlag { get; private set; }

    [AssignableComponent("Line")]
    public IChannelGainVm LineViewModel { get; private set; }


    #region IHasGain implementation


    /// <summary>
    /// Follows LineViewModel, then Gain, then RealValueViewModel, then Value on each access. With
    /// the line-gain part set in the constructor, every link before Value is non-null.
    /// </summary>
    public RealValueViewModel RealValVm {
      get { return this.LineViewModel.Gain.RealValueViewModel.Value; }
    }

    /// <summary>
    /// Returns the line part's gain object itself, so changes made through it act on the same
    /// instance as LineViewModel.Gain.
    /// </summary>
    public ISelectableRealValue CurrentGain { get { return this.LineViewModel.Gain; } }

    public ValueDisplayStringViewModel CurrentGainLabel { get { return this.LineViewModel.GainLabel; } }

    #endregion

    #endregion
  }
}
