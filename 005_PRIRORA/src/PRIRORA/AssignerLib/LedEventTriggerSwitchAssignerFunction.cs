using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib
{
  /// <summary>
  /// A disableable function which implements a simple trigger mechanism when the switch button is pressed.
  /// </summary>
  /// <remarks>
  /// This is a <see cref="EventTriggerSwitchAssignerFunction"/> which responds with an Led pulse.
  /// </remarks>
  public class LedEventTriggerSwitchAssignerFunction : EventTriggerSwitchAssignerFunction
  {
    public LedEventTriggerSwitchAssignerFunction(
      string name,
      AssignerRegularity regularity,
      int regular,
      int index,
      string[] legends,
      Action triggerAction,
      LedStatus pressedLedStatus = LedStatus.On,
      LedStatus releasedLedStatus = LedStatus.Off,
      LedColourType baseColour = LedColourType.Normal)
      : base(
        new FunctionId(name, regularity, regular, index),
        legends,
        triggerAction,
        pressedLedStatus,
        releasedLedStatus,
        null,
        baseColour)
    {
    }

    /// <summary>
    /// Single-legend form wraps the legend in a one-element array, with Normal colour.
    /// </summary>
    public LedEventTriggerSwitchAssignerFunction(
      string name,
      AssignerRegularity regularity,
      int regular,
      int index,
      string legend,
      Action triggerAction,
      LedStatus pressedLedStatus = LedStatus.On,
      LedStatus releasedLedStatus = LedStatus.Off) :
        this(name,
          regularity,
          regular,
          index,
          new []{legend},
          triggerAction,
          pressedLedStatus,
          releasedLedStatus,
          LedColourType.Normal)
    {
    }
  }
}
